// Stand-in for a Galaxy intrusion panel (a device, not rebuilt): it keeps the state of its groups,
// zones and outputs and speaks the SIA blocks of the panel link (a header byte with the data length,
// the block code, ASCII data and a checksum byte). It answers the link's command handshakes (PIN,
// configuration, control or extended block, then Ack, Reject or an extended answer) and sends its
// events (account id, new or old event, ASCII descriptor, each acknowledged by the link) either over
// Ethernet, to the link's listener port, or through the one connection of an RS232-to-TCP gateway.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GalaxyPanel
{
    public class Panel : IDisposable
    {
        public const int Groups = 32, Zones = 512, Outputs = 256;
        private const int MaxData = 0x3F;

        private readonly string pin;
        private readonly string account;
        private readonly char[] groups = Enumerable.Repeat('0', Groups + 1).ToArray();
        private readonly HashSet<int> openZones = new HashSet<int>(), omittedZones = new HashSet<int>(), outputsOn = new HashSet<int>();
        private readonly List<string> events = new List<string>();
        private readonly BlockingCollection<bool> gatewayAcks = new BlockingCollection<bool>();
        private readonly object sync = new object(), writeLock = new object();
        private TcpListener listener;
        private int eventPort;
        private bool viaGateway;
        private Stream gateway;
        private Timer poll;

        public Panel(string pin, string account)
        {
            this.pin = pin;
            this.account = account;
        }

        /// <summary>Where a line of what the panel does is written.</summary>
        public Action<string> Log { get; set; } = Console.WriteLine;

        /// <summary>The port the panel took (handshakes, or the gateway's).</summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Ethernet: a connection to clientPort (0: a free one) per handshake; events go to eventPort.</summary>
        public void StartEthernet(int clientPort, int eventPort)
        {
            this.eventPort = eventPort;
            Listen(clientPort, stream => Serve(stream));
        }

        /// <summary>RS232 through a TCP gateway: the link connects to port and that connection carries everything.</summary>
        public void StartGateway(int port)
        {
            viaGateway = true;
            Listen(port, stream =>
            {
                gateway = stream;
                try
                {
                    Serve(stream);
                }
                finally
                {
                    gateway = null;
                }
            });
        }

        /// <summary>Sends an automatic test event (SIA "RP") every interval, as a panel shows that it is there.</summary>
        public void StartPolling(TimeSpan interval)
        {
            poll = new Timer(_ => SendEvent('N', "RP", "Automatic test"), null, interval, interval);
        }

        public void SetZoneOpen(int number, bool open)
        {
            lock (sync)
            {
                if (open) openZones.Add(number); else openZones.Remove(number);
            }
        }

        public string State()
        {
            lock (sync)
            {
                return $"groups {new string(groups, 1, Groups)}; open zones [{string.Join(",", openZones)}]; " +
                       $"omitted zones [{string.Join(",", omittedZones)}]; outputs on [{string.Join(",", outputsOn)}]";
            }
        }

        /// <summary>Sends an event (block code N new or O old, its SIA data and its descriptor); false when the link didn't take it.</summary>
        public bool SendEvent(char blockCode, string data, string descriptor)
        {
            lock (sync) events.Add(data);
            try
            {
                bool delivered;
                Stream link = gateway;
                if (viaGateway)
                {
                    delivered = Deliver(link ?? throw new IOException("the link is not connected"), blockCode, data, descriptor, () => gatewayAcks.TryTake(out bool ack, 10000) && ack);
                }
                else
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, eventPort);
                        client.ReceiveTimeout = 10000;
                        NetworkStream stream = client.GetStream();
                        delivered = Deliver(stream, blockCode, data, descriptor, () => Read(stream)?[1] == '8');
                    }
                }
                Log($"[panel] event {blockCode} {data} ({descriptor}) {(delivered ? "delivered" : "not acknowledged")}");
                return delivered;
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
                Log($"[panel] event {blockCode} {data} not delivered: {ex.Message}");
                return false;
            }
        }

        public void Dispose()
        {
            poll?.Dispose();
            listener?.Stop();
            gateway?.Dispose();
        }

        private void Listen(int port, Action<Stream> serve)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() =>
                        {
                            using (client)
                            {
                                try { serve(client.GetStream()); }
                                catch (IOException) { }
                            }
                        }) { IsBackground = true }.Start();
                    }
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    // Stopped.
                }
            }) { IsBackground = true }.Start();
        }

        private bool Deliver(Stream stream, char blockCode, string data, string descriptor, Func<bool> acknowledged)
        {
            return Send(stream, '#', account) && acknowledged()
                && Send(stream, blockCode, data) && acknowledged()
                && Send(stream, 'A', descriptor) && acknowledged();
        }

        /// <summary>
        /// Answers the link's blocks until it closes the connection: a request (control or extended
        /// block) is taken only right after the right PIN; Ack and Reject answer the panel's events.
        /// </summary>
        private void Serve(Stream stream)
        {
            bool pinTaken = false;
            byte[] block;
            while ((block = Read(stream)) != null)
            {
                char code = (char)block[1];
                string data = Encoding.ASCII.GetString(block, 2, block.Length - 3);
                char replyCode = '9';
                string reply = "";
                if (block.Take(block.Length - 1).Aggregate((byte)0xFF, (sum, b) => (byte)(sum ^ b)) != block[block.Length - 1])
                {
                    Log($"[panel] bad checksum in {code}{data}");
                }
                else if (code == '8' || code == '9')
                {
                    gatewayAcks.Add(code == '8');
                    continue;
                }
                else if (code == '?')
                {
                    pinTaken = data == pin;
                    replyCode = pinTaken ? '@' : '9';
                }
                else if (pinTaken)
                {
                    pinTaken = false;
                    lock (sync)
                    {
                        if (code == 'C' && Control(data))
                            replyCode = '8';
                        else if (code == 'X' && (reply = Extended(data)) != null)
                            (replyCode, reply) = ('X', data + reply);
                    }
                }
                Log($"[panel] {code}{data} -> {replyCode}{reply}");
                Send(stream, replyCode, reply ?? "");
            }
        }

        /// <summary>
        /// A control request: "SA", "UA" or "RA" and a group (none: all) set, unset or reset; a set
        /// is refused while a zone is open and not omitted. "OZ" or "UZ" and a zone omit or unomit it,
        /// "ON" or "OF" and an output switch it.
        /// </summary>
        private bool Control(string data)
        {
            string command = data.Length < 2 ? "" : data.Substring(0, 2), target = data.Length < 2 ? "" : data.Substring(2);
            bool numbered = int.TryParse(target, out int number) && number >= 0;
            switch (command)
            {
                case "SA":
                case "UA":
                case "RA":
                    if (target != "" && !(numbered && number >= 1 && number <= Groups) || command == "SA" && !Ready())
                        return false;
                    foreach (int group in target == "" ? Enumerable.Range(1, Groups) : new[] { number })
                        groups[group] = command == "SA" ? '1' : command == "UA" ? '0' : groups[group];
                    return true;
                case "OZ":
                case "UZ":
                    return numbered && number <= Zones && Switch(omittedZones, number, command == "OZ");
                case "ON":
                case "OF":
                    return numbered && number <= Outputs && Switch(outputsOn, number, command == "ON");
                default:
                    return false;
            }
        }

        /// <summary>
        /// An extended request and its answer: "G" the groups' states (0 unset, 1 set); "R" the groups
        /// ready to set (1); "T" date and time; "V" version; "Z", "O" or "P" and a first number, from it
        /// as many zones (1 open) or zones (1 omitted) or outputs (1 on) as the block holds; "E" and n,
        /// the data of the n-th event counted from the last. Null (Reject) for anything else.
        /// </summary>
        private string Extended(string data)
        {
            switch (data)
            {
                case "G": return new string(groups, 1, Groups);
                case "R": return new string(Enumerable.Range(1, Groups).Select(g => groups[g] == '0' && Ready() ? '1' : '0').ToArray());
                case "T": return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                case "V": return "GalaxyPanel stand-in 1.0";
            }
            if (data.Length < 2 || !int.TryParse(data.Substring(1), out int first) || first < 0)
                return null;
            switch (data[0])
            {
                case 'Z': return States(data, first, Zones, openZones);
                case 'O': return States(data, first, Zones, omittedZones);
                case 'P': return States(data, first, Outputs, outputsOn);
                case 'E': return first >= 1 && first <= events.Count ? events[events.Count - first] : null;
                default: return null;
            }
        }

        private bool Ready()
        {
            return !openZones.Except(omittedZones).Any();
        }

        private static bool Switch(HashSet<int> on, int number, bool value)
        {
            if (value) on.Add(number); else on.Remove(number);
            return true;
        }

        private static string States(string request, int first, int last, HashSet<int> on)
        {
            int count = Math.Max(0, Math.Min(MaxData - request.Length, last - first + 1));
            return new string(Enumerable.Range(first, count).Select(n => on.Contains(n) ? '1' : '0').ToArray());
        }

        private bool Send(Stream stream, char code, string data)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(data.Length > MaxData ? data.Substring(0, MaxData) : data);
            var block = new byte[bytes.Length + 3];
            block[0] = (byte)(0x40 | bytes.Length);
            block[1] = (byte)code;
            bytes.CopyTo(block, 2);
            block[block.Length - 1] = block.Take(block.Length - 1).Aggregate((byte)0xFF, (sum, b) => (byte)(sum ^ b));
            lock (writeLock) stream.Write(block, 0, block.Length);
            return true;
        }

        /// <summary>The next block (its header gives the data length); null when the connection ended.</summary>
        private static byte[] Read(Stream stream)
        {
            int header = stream.ReadByte();
            if (header < 0)
                return null;
            var block = new byte[(header & MaxData) + 3];
            block[0] = (byte)header;
            for (int read = 1, n; read < block.Length; read += n)
            {
                if ((n = stream.Read(block, read, block.Length - read)) <= 0)
                    return null;
            }
            return block;
        }
    }
}
