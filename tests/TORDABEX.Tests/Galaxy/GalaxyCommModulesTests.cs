/*
 * Tests the transports beneath the Galaxy manager. Command handshakes are run against a raw
 * listener that replies with hand-built SIA blocks. Sockets that panels reset must be released,
 * which is measured by counting /proc/self/fd entries. The gateway's socket channel is reached by
 * reflection, the gateway link must reconnect after a restart, and RS232 event pairing is driven
 * through a module subclass whose read loop is the test itself. Galaxies are connected through
 * GalaxiesManagerTests.Connect, sharing its id counter, and Dispose stops the shared manager after
 * each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GalaxyPanel;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.CommModules.RS232;
using TORDABEX.Galaxy.Communication.Managers;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using TORDABEX.SIA.SIACommands;
using TORDABEX.Tests.RESTfull;
using Xunit;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;

namespace TORDABEX.Tests.Galaxy
{
    /// <summary>The link's transports: Ethernet handshakes and event listeners, the gateway's channel, the RS232 modules' events.</summary>
    public class GalaxyCommModulesTests : IDisposable
    {
        private readonly IGalaxiesManager manager = GalaxiesManager.Instance;

        /// <summary>Waits until the link's event listener takes connections on port (of 127.0.0.1 unless address is given).</summary>
        internal static void WaitForListener(int port, IPAddress address = null)
        {
            // Without an address, the IPv4 loopback is used.
            address = address ?? IPAddress.Loopback;
            // Retries for up to ten seconds. Each attempt uses a new TcpClient of the address's
            // family, which is disposed afterwards, and a refused connection counts as not yet
            // listening.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                using (var client = new TcpClient(address.AddressFamily))
                {
                    try
                    {
                        client.Connect(address, port);
                    }
                    catch (SocketException)
                    {
                        return false;
                    }
                    return true;
                }
            }, 10000));
        }

        /// <summary>A panel on a port of its own that answers each command connection with answer, once it has read the PIN block.</summary>
        private static TcpListener FakePanel(Action<TcpClient> answer)
        {
            // Port 0 lets the system choose; callers read the chosen port from LocalEndpoint.
            var fake = new TcpListener(IPAddress.Loopback, 0);
            fake.Start();
            // The accept loop runs on a background thread and serves one connection at a time.
            // Stopping the listener ends the loop through the exception filter below.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = fake.AcceptTcpClient())
                        {
                            try
                            {
                                NetworkStream stream = client.GetStream();
                                // The low six bits of the first byte give the length, and two more
                                // bytes follow. For example, a header of 0x05 makes the loop read
                                // seven more bytes. At end of stream ReadByte returns -1, whose
                                // low bits give 63, so the loop makes 65 reads that each return
                                // -1.
                                var header = stream.ReadByte();
                                for (int left = (header & 0x3F) + 2; left > 0; left--) stream.ReadByte();
                                // The answer runs on the accept thread, so the next connection
                                // waits until it returns. An IOException from it only drops that
                                // connection.
                                answer(client);
                            }
                            catch (IOException) { }
                        }
                    }
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    // Stopped.
                }
            }) { IsBackground = true }.Start();
            return fake;
        }

        /// <summary>The process's open files and sockets.</summary>
        private static int OpenHandles() => Directory.GetFiles("/proc/self/fd").Length;

        /// <summary>
        /// Fails the test with the builder's error text if the block can't be built.
        /// </summary>
        private static byte[] Block(BlockCodes blockCode, string data)
        {
            Assert.True(SIAMessageBuilder.CreateMessage(blockCode, data, out byte[] bytes, out string error, false), error);
            return bytes;
        }

        [Fact]
        public void AReplySplitOverSegmentsOrFollowedByTheNextIsReadBlockByBlock()
        {
            // The Config block goes out in two writes with a 300 ms gap. Its remainder and the
            // whole Ack then share one write, so the link must join the split block and separate
            // the two blocks. The one-byte read waits for the command before the connection
            // closes.
            TcpListener fake = FakePanel(client =>
            {
                NetworkStream stream = client.GetStream();
                byte[] config = Block(BlockCodes.Config, ""), ack = Block(BlockCodes.Ack, "");
                stream.Write(config, 0, 1);                                          // the Config in two segments,
                Thread.Sleep(300);
                stream.Write(config.Skip(1).Concat(ack).ToArray(), 0, config.Length - 1 + ack.Length);   // the Ack right behind it
                stream.ReadByte();                                                   // the command
            });
            try
            {
                // The fake's port is used as the Ethernet client port.
                string id = GalaxiesManagerTests.Connect(((IPEndPoint)fake.LocalEndpoint).Port);
                Assert.True(manager.SendCommandToGroup(id, GroupCommands.Set, out CommandState state, "A1"));
                Assert.Equal(CommandState.Ok, state);
            }
            finally
            {
                fake.Stop();
            }
        }

        [Fact]
        public void AHandshakeThatThePanelResetsReleasesItsSocket()
        {
            TcpListener fake = FakePanel(client =>
            {
                // Linger on with a timeout of 0 makes the close send a reset instead of a normal
                // shutdown.
                client.LingerState = new LingerOption(true, 0);                     // each command ends in a reset
                client.Client.Close();
            });
            try
            {
                int listenerPort = APITests.FreePort();
                // Passing a known listener port lets the test wait until the listener is up before
                // taking the baseline count.
                string id = GalaxiesManagerTests.Connect(((IPEndPoint)fake.LocalEndpoint).Port, listenerPort: listenerPort);
                WaitForListener(listenerPort);
                // A first failing command runs before the baseline, so sockets set up once are not
                // counted as leaks.
                Assert.False(manager.SendCommandToGroup(id, GroupCommands.Set, out _, "A1"));
                int open = OpenHandles();
                for (int i = 0; i < 5; i++)
                    Assert.False(manager.SendCommandToGroup(id, GroupCommands.Set, out _, "A1"));
                // After five more resets, the process may hold at most two more descriptors than
                // before.
                Assert.InRange(OpenHandles(), 0, open + 2);
            }
            finally
            {
                fake.Stop();
            }
        }

        [Fact]
        public void AnEventListenerReleasesTheConnectionsThatPanelsReset()
        {
            foreach (GalaxyModelCodes model in new[] { GalaxyModelCodes.Galaxy500, GalaxyModelCodes.Flex20 })
            {
                using (var panel = new Panel("112233", "1234") { Log = _ => { } })
                {
                    int listenerPort = APITests.FreePort();
                    panel.StartEthernet(0, listenerPort);
                    GalaxiesManagerTests.Connect(panel.Port, model: model, listenerPort: listenerPort);
                    // The 300 ms pause lets the listener's setup finish before the baseline count.
                    WaitForListener(listenerPort);
                    Thread.Sleep(300);
                    int open = OpenHandles();
                    for (int i = 0; i < 5; i++)
                    {
                        // Each connection stays open for 200 ms, then its linger is set to 0, so
                        // disposing it resets the connection.
                        using (var reset = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                        {
                            reset.Connect(IPAddress.Loopback, listenerPort);
                            Thread.Sleep(200);                                      // the link waits for the panel's account id
                            reset.LingerState = new LingerOption(true, 0);          // and the panel resets the connection
                        }
                    }
                    Thread.Sleep(500);
                    Assert.InRange(OpenHandles(), 0, open + 2);
                    // After the resets, a real event must still reach the listener; the model name
                    // labels a failure.
                    Assert.True(panel.SendEvent('N', "ri1/BA1001", "Intruder hall"), model.ToString());
                }
            }
        }

        [Fact]
        public void TheGatewayChannelReturnsNoMessageWhenThePeerClosesBeforeItsEnd()
        {
            // The channel type is looked up by its full name and created through a non-public
            // constructor taking host, port and a 5000 value.
            Type type = typeof(RS232ModuleBase).Assembly.GetType("TORDABEX.Galaxy.Communication.CommModules.RS232.RS232WithSocket.SocketChannel.SyncSocketChannel");
            var gateway = new TcpListener(IPAddress.Loopback, 0);
            gateway.Start();
            try
            {
                // Two cases: the peer closes without sending anything, or it sends two bytes and
                // then closes.
                foreach (byte[] sent in new[] { new byte[0], new byte[] { 0x41, 0x42 } })   // nothing, then the start of a message
                {
                    object channel = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { "127.0.0.1", ((IPEndPoint)gateway.LocalEndpoint).Port, 5000 }, null);
                    // Connect returns before the accept, because the listener's backlog holds the
                    // pending connection.
                    type.GetMethod("Connect").Invoke(channel, null);
                    using (TcpClient peer = gateway.AcceptTcpClient())
                        peer.GetStream().Write(sent, 0, sent.Length);
                    byte[] message = null;
                    // Assert.Empty fails on null, so Read must have called the callback with an
                    // empty array.
                    type.GetMethod("Read", new[] { typeof(Action<byte[]>) }).Invoke(channel, new object[] { (Action<byte[]>)(m => message = m) });
                    Assert.Empty(message);
                    type.GetMethod("Close").Invoke(channel, null);
                }
            }
            finally
            {
                gateway.Stop();
            }
        }

        [Fact]
        public void TheGatewayLinkConnectsAgainWhenTheGatewayComesBack()
        {
            var panel = new Panel("112233", "1234") { Log = _ => { } };
            // Port 0 lets the panel's gateway pick a port, which is kept so the second gateway can
            // reuse it.
            panel.StartGateway(0);
            int port = panel.Port;
            GalaxiesManagerTests.Connect(0, port);
            // Waits until the link's gateway connection takes an event from the first gateway.
            Assert.True(SpinWait.SpinUntil(() => panel.SendEvent('N', "ri1/BA1001", "Intruder hall"), 10000));
            panel.Dispose();                                                         // the gateway restarts
            // The variable is reassigned, so the using disposes the second panel.
            using (panel = new Panel("112233", "1234") { Log = _ => { } })
            {
                panel.StartGateway(port);
                // An event accepted within ten seconds shows that the link reconnected to the new
                // gateway on the same port.
                Assert.True(SpinWait.SpinUntil(() => panel.SendEvent('N', "ri1/BA1002", "Office door"), 10000));
            }
        }

        /// <summary>An RS232 module whose read loop is the test: it hands the module the panel's blocks.</summary>
        private class Module : RS232ModuleBase
        {
            /// <summary>
            /// Takes the process's id and settings, and the process itself, so received events land
            /// in that process's queue.
            /// </summary>
            public Module(GalaxyProcess process) : base(process.GalaxyId, process.Settings, process) { }
            public override int ReadTimeout { get; protected set; }
            /// <summary>
            /// Builds a real SIA block and passes it to the base class's received-message handling,
            /// which must report success.
            /// </summary>
            public void Receive(BlockCodes blockCode, string data) => Assert.True(ProcessMessageReceived(new SIAMessage(Block(blockCode, data), true)));
            /// <summary>
            /// Sending, connecting and the other block handlers all succeed without doing anything.
            /// The test feeds only event and descriptor blocks, so only those reach the base
            /// class's pairing.
            /// </summary>
            public override bool Send(BlockCodes blockCode, string data, out SIAMessage messageSent, out string errorMessage)
            {
                (messageSent, errorMessage) = (null, "");
                return true;
            }
            public override bool DoHandShakeAsync(BlockCodes blockCode, string data, Action<bool, string, Handshake> callback) => false;
            protected override bool Connect(out string message)
            {
                message = "";
                return true;
            }
            protected override void ReadSerialPortTask() { }
            protected override void Disconnect() { }
            protected override bool ProcessMessageReceived_Config(SIAMessage response) => true;
            protected override bool ProcessMessageReceived_ControlExtend(SIAMessage response) => true;
            protected override bool ProcessMessageReceived_Ack(SIAMessage response) => true;
            protected override bool ProcessMessageReceived_Reject(SIAMessage response) => true;
        }

        [Fact]
        public void TwoRS232PanelsEventsArePairedWithTheirDescriptorsAndDeduplicatedEachOnItsOwn()
        {
            // Two processes share one model but have separate ids and default settings.
            GalaxyProcess[] processes = new[] { "rs232-a", "rs232-b" }.Select(id => new GalaxyProcess(id, GalaxyModel.GetModel(GalaxyModelCodes.Galaxy500), new GalaxySettings())).ToArray();
            Module a = new Module(processes[0]), b = new Module(processes[1]);
            // A's descriptor arrives only after B has received an event and its descriptor. B then
            // receives an event with the same text as A's.
            a.Receive(BlockCodes.NewEvent, "ri1/BA1001");                         // its descriptor comes after the other panel's event
            b.Receive(BlockCodes.NewEvent, "ri2/BA2001");
            b.Receive(BlockCodes.EventDescriptor, "Office");
            a.Receive(BlockCodes.EventDescriptor, "Hall");
            b.Receive(BlockCodes.NewEvent, "ri1/BA1001");                         // the first panel's event, on the second
            b.Receive(BlockCodes.EventDescriptor, "Hall");

            // A pairs its event with Hall despite the interleaving. B keeps both of its events,
            // including the one identical to A's, because duplicates are tracked for each panel
            // separately.
            Assert.Equal(new[] { "1001 Hall" }, processes[0].MessagesQueue.Select(m => m.ZoneNumber + " " + m.EventDescriptor));
            Assert.Equal(new[] { "2001 Office", "1001 Hall" }, processes[1].MessagesQueue.Select(m => m.ZoneNumber + " " + m.EventDescriptor));
        }

        public void Dispose()
        {
            // Stops galaxies the tests connected through the shared manager.
            manager.Stop();
        }
    }
}
