// Stand-in for the video-management SDK's messaging (the SDK is not served): messages sent to the
// server and the communication through which the server's indications reach the plug-ins that
// registered for them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; }

        public object Data { get; set; }

        public string Reason { get; set; }
    }

    /// <summary>Ids of the messages that the plug-ins send to the server or receive from it.</summary>
    public static class MessageId
    {
        public static class Server
        {
            public const string NewEventCommand = "Server.NewEventCommand";
            public const string NewAlarmCommand = "Server.NewAlarmCommand";
            public const string ChangedAlarmIndication = "Server.ChangedAlarmIndication";
        }
    }

    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    /// <summary>Lets through the messages with this id.</summary>
    public class CommunicationIdFilter
    {
        public CommunicationIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; }
    }

    public enum EndPointType
    {
        Grpc
    }

    /// <summary>One communication per server, started before it is got.</summary>
    public static class MessageCommunicationManager
    {
        private static readonly Dictionary<string, MessageCommunication> Started = new Dictionary<string, MessageCommunication>();

        public static void Start(ServerId serverId)
        {
            lock (Started)
            {
                if (!Started.ContainsKey(serverId.Uri)) Started.Add(serverId.Uri, new MessageCommunication());
            }
        }

        public static MessageCommunication Get(ServerId serverId)
        {
            lock (Started)
            {
                return Started[serverId.Uri];
            }
        }

        /// <summary>The server's side: hands an indication to every receiver whose filter lets it through.</summary>
        internal static void Indicate(Message message, FQID sender)
        {
            Console.WriteLine($"[message] {message.MessageId} {message.Data} ({message.Reason})");
            List<MessageCommunication> communications;
            lock (Started) communications = Started.Values.ToList();
            foreach (var communication in communications) communication.Deliver(message, sender);
        }
    }

    public class MessageCommunication
    {
        private readonly List<Tuple<MessageReceiver, CommunicationIdFilter>> receivers = new List<Tuple<MessageReceiver, CommunicationIdFilter>>();

        /// <summary>
        /// Registers the receiver for the messages the filter lets through; the stand-in has one end
        /// point and no sender filter, so the last two are taken as given.
        /// </summary>
        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter, FQID sender, EndPointType endPointType)
        {
            var registration = Tuple.Create(receiver, filter);
            lock (receivers) receivers.Add(registration);
            return registration;
        }

        internal void Deliver(Message message, FQID sender)
        {
            List<MessageReceiver> matching;
            lock (receivers) matching = receivers.Where(r => r.Item2.MessageId == message.MessageId).Select(r => r.Item1).ToList();
            foreach (var receiver in matching) receiver(message, null, sender);
        }
    }
}
