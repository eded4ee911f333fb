using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TORDABEX.Common;
using TORDABEX.Common.Entities;
using TORDABEX.Core;
using TORDABEX.Tests.RESTfull;
using Xunit;

namespace TORDABEX.Tests.Core
{
    public class CommunicatorTests
    {
        private static string Receive(NetworkStream stream)
        {
            var buffer = new byte[256];
            return Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
        }

        [Fact]
        public void ServerAnswersCommandsFromItsInputAndStopsOnTheEndCommand()
        {
            int port = APITests.FreePort();
            var input = new Generic().Add("PING", "PONG").Add("EndCommand", "BYE");
            var server = new Communicator(port, "127.0.0.1", input) { JobCheckIn = job => job.EndOfTransmision = job.Data.Count > 0 };
            Globals.CallingAssembly = GetType().Assembly;          // its config binds Listen to MyIP 127.0.0.1
            try
            {
                server.Listen();
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    stream.Write(Encoding.ASCII.GetBytes("PING"), 0, 4);
                    Assert.Equal("PONG", Receive(stream));
                    Assert.False(server.Done);
                    stream.Write(Encoding.ASCII.GetBytes("BYE"), 0, 3);
                    for (int i = 0; i < 50 && !server.Done; i++) Thread.Sleep(100);
                    Assert.True(server.Done);
                }
            }
            finally
            {
                Globals.CallingAssembly = null;
                server.StopListening();
            }
        }

        [Fact]
        public void ClientSendsOnConnectAndHandsEachReplyToItsParser()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var replies = new BlockingCollection<Transmission>();
            var client = new Communicator(port, "127.0.0.1", t => replies.Add(t))
            {
                JobCheckIn = job => job.EndOfTransmision = job.Data.Count > 0
            };
            client.OnConnect = () => client.Send("HELLO");
            try
            {
                client.Listen(new IPEndPoint(IPAddress.Loopback, port));
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    stream.ReadTimeout = 5000;
                    Assert.Equal("HELLO", Receive(stream));
                    stream.Write(Encoding.ASCII.GetBytes("WORLD"), 0, 5);
                    Assert.True(replies.TryTake(out Transmission reply, 5000));
                    Assert.Equal("WORLD", reply.Data);
                    Assert.Equal(port, reply.Port);
                }
            }
            finally
            {
                client.StopListening();
                listener.Stop();
            }
        }
    }
}
