/*
 * Tests for the two socket servers, SocketServer and SocketServerAsync, through ISocketServer:
 * Escuchar starts listening, CerrarTodo stops, and NuevaConexion, DatosRecibidos and
 * ConexionTerminada report a connection, its data and its close. Watch turns these events into
 * strings in a BlockingCollection, and Next takes them with a 10 second limit, so each test
 * asserts the order in which the events arrive. Stop waits 500 ms before CerrarTodo, Send pauses
 * 200 ms after each write, and Connect retries until the listener accepts. One test runs the
 * UtilsExample program under mono as a process of its own and reads its standard output.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using TORDABEX.Utils.Log;
using TORDABEX.Utils.Network;
using TORDABEX.Utils.Network.Sockets;
using TORDABEX.Tests.RESTfull;
using Xunit;

namespace TORDABEX.Tests.Utils
{
    public class SocketServerTests
    {
        [Fact]
        public void SynchronousServerDeliversTheClientsDataAndTheCloseOfTheConnection()
        {
            int port = APITests.FreePort();
            var server = new SocketServer("127.0.0.1", port.ToString());
            var seen = Watch(server);
            server.Escuchar();
            try
            {
                using (TcpClient client = Connect(port))
                {
                    Send(client, "HELLO ");
                    Send(client, "WORLD");
                }
                Assert.Equal("connected", Next(seen));
                // The two writes are expected here as a single data event, "HELLO WORLD", followed
                // by the close.
                Assert.Equal("data HELLO WORLD", Next(seen));
                Assert.Equal("closed", Next(seen));
            }
            finally
            {
                Stop(server);
            }
        }

        [Fact]
        public void AsynchronousServerDeliversEachReceive()
        {
            int port = APITests.FreePort();
            // A logger at the Fatal level keeps the server's own log output down during the test.
            var server = new SocketServerAsync("127.0.0.1", port.ToString(), new SimpleLogger(GetType(), LogLevel.Fatal));
            var seen = Watch(server);
            server.Escuchar();
            try
            {
                using (TcpClient client = Connect(port))
                {
                    // Each send is checked before the next one, and each is expected as its own
                    // data event.
                    Assert.Equal("connected", Next(seen));
                    Send(client, "ONE");
                    Assert.Equal("data ONE", Next(seen));
                    Send(client, "TWO");
                    Assert.Equal("data TWO", Next(seen));
                }
                Assert.Equal("closed", Next(seen));
            }
            finally
            {
                Stop(server);
            }
        }

        [Fact]
        public void ExamplesAsynchronousServerServesClientsThatConnectAtTheSameMoment()
        {
            // The example as the README starts it, a process of its own: in the test host the accept callbacks run one after another.
            string bin = Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath);
            for (int run = 0; run < 3; run++)   // the fault shows in most fresh starts, not in all
            {
                int asyncPort = APITests.FreePort();
                // Two free ports are passed to the example; the clients connect only to the
                // second, asyncPort.
                var start = new ProcessStartInfo("mono", $"UtilsExample.exe {APITests.FreePort()} {asyncPort}")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    WorkingDirectory = bin
                };
                using (Process example = Process.Start(start))
                {
                    try
                    {
                        var lines = new BlockingCollection<string>();
                        // Each output line goes into the collection; a null Data, which ends the
                        // stream, is added as "".
                        example.OutputDataReceived += (sender, line) => lines.Add(line.Data ?? "");
                        example.BeginOutputReadLine();
                        // Output is skipped until a line starting with "listening" shows that the
                        // example has started.
                        while (!Next(lines).StartsWith("listening")) { }
                        Thread.Sleep(1000);   // the listeners are bound on a task of their own

                        // The barrier makes all 16 clients connect at the same moment.
                        var together = new Barrier(16);
                        foreach (int i in Enumerable.Range(0, 16))
                        {
                            new Thread(() =>
                            {
                                together.SignalAndWait();
                                using (TcpClient client = Connect(asyncPort))
                                {
                                    Send(client, "C" + i);
                                }
                            }) { IsBackground = true }.Start();
                        }
                        // 48 lines, three for each client, are read, and only those with " sent: "
                        // are kept; each client must then appear exactly once, since both sorted
                        // lists must match.
                        var sent = Enumerable.Range(0, 3 * 16).Select(i => Next(lines)).Where(line => line.Contains(" sent: "));
                        // The 7 added to the index is the length of " sent: ", so a line ending in
                        // " sent: C3" gives "C3".
                        Assert.Equal(Enumerable.Range(0, 16).Select(i => "C" + i).OrderBy(t => t), sent.Select(line => line.Substring(line.IndexOf(" sent: ") + 7)).OrderBy(t => t));

                        Thread.Sleep(500);   // as in Stop
                        // An empty line on standard input ends the example, which must exit within
                        // 10 seconds with code 0.
                        example.StandardInput.WriteLine();
                        Assert.True(example.WaitForExit(10000));
                        Assert.Equal(0, example.ExitCode);
                    }
                    finally
                    {
                        // A process that is still running after a failed assertion is killed, so
                        // no example is left listening.
                        if (!example.HasExited) example.Kill();
                    }
                }
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ServerStopsAloneAndListensAgain(bool asynchronous)
        {
            // Two servers on separate ports show that stopping one leaves the other serving.
            int portA = APITests.FreePort(), portB = APITests.FreePort();
            ISocketServer a = Create(asynchronous, portA), b = Create(asynchronous, portB);
            BlockingCollection<string> seenA = Watch(a), seenB = Watch(b);
            a.Escuchar();
            b.Escuchar();
            try
            {
                ConnectAndSeeIt(portA, seenA);
                a.CerrarTodo();
                // The pause gives the stopped listener time to close before the refused connection
                // is checked.
                Thread.Sleep(500);
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", portA).Close());   // a no longer listens
                ConnectAndSeeIt(portB, seenB);   // b goes on
                ConnectAndSeeIt(portB, seenB);
                // Escuchar on a stopped server listens again on the same port.
                a.Escuchar();
                ConnectAndSeeIt(portA, seenA);
            }
            finally
            {
                Stop(a);
                Stop(b);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StopClosesEveryConnectedClient(bool asynchronous)
        {
            int port = APITests.FreePort();
            ISocketServer server = Create(asynchronous, port);
            var seen = Watch(server);
            server.Escuchar();
            // Three clients are connected before the stop, and CerrarTodo must raise a close for
            // each one.
            var clients = Enumerable.Range(0, 3).Select(i => Connect(port)).ToList();
            try
            {
                for (int i = 0; i < 3; i++)
                    Assert.Equal("connected", Next(seen));
                Stop(server);
                for (int i = 0; i < 3; i++)
                    Assert.Equal("closed", Next(seen));
            }
            finally
            {
                clients.ForEach(client => client.Close());
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReaderOfAClientClosedAsItConnectsEnds(bool asynchronous)
        {
            int port = APITests.FreePort();
            ISocketServer server = Create(asynchronous, port);
            var readers = new BlockingCollection<Thread>();
            server.NuevaConexion += client =>
            {
                // Reflection reads the private "clientes" dictionary entry for this client and its
                // "thread" field, then calls Cerrar inside the NuevaConexion handler, so the
                // client is closed before its reader has started.
                object info = ((IDictionary)server.GetType().GetField("clientes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server))[client];
                readers.Add((Thread)info.GetType().GetField("thread").GetValue(info));
                server.GetType().GetMethod("Cerrar").Invoke(server, new object[] { client });   // e.g. a client that is not allowed
            };
            server.Escuchar();
            try
            {
                using (Connect(port))
                {
                    Assert.True(readers.TryTake(out Thread reader, 10000), "no connection");
                    Thread.Sleep(500);   // the reader starts just after the event
                    // The reader thread of the closed client must end within 5 seconds.
                    Assert.True(reader.Join(5000), "the reader thread goes on");
                }
            }
            finally
            {
                Stop(server);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ServerDeliversDataWithTheDataEventAlone(bool asynchronous)
        {
            int port = APITests.FreePort();
            ISocketServer server = Create(asynchronous, port);
            var seen = new BlockingCollection<string>();
            // Only DatosRecibidos is subscribed, so the data must arrive with no connection or
            // close handler attached.
            server.DatosRecibidos += (client, data) => seen.Add(data);
            server.Escuchar();
            try
            {
                using (TcpClient client = Connect(port))
                {
                    Send(client, "ALONE");
                }
                Assert.Equal("ALONE", Next(seen));
            }
            finally
            {
                Stop(server);
            }
        }

        private ISocketServer Create(bool asynchronous, int port)
        {
            // Only the asynchronous server takes a logger; the synchronous one is built from the
            // address and the port alone.
            return asynchronous
                ? new SocketServerAsync("127.0.0.1", port.ToString(), new SimpleLogger(GetType(), LogLevel.Fatal))
                : (ISocketServer)new SocketServer("127.0.0.1", port.ToString());
        }

        private static void ConnectAndSeeIt(int port, BlockingCollection<string> seen)
        {
            Connect(port).Close();
            // Other events such as an earlier close are skipped until a connection is reported;
            // the client is closed at once after connecting.
            while (Next(seen) != "connected") { }
        }

        private static void Stop(ISocketServer server)
        {
            Thread.Sleep(500);   // each reader thread waits in its Receive by then (a client closed before that raises no close)
            server.CerrarTodo();
        }

        private static BlockingCollection<string> Watch(ISocketServer server)
        {
            var seen = new BlockingCollection<string>();
            server.NuevaConexion += ep => seen.Add("connected");
            server.DatosRecibidos += (ep, data) => seen.Add("data " + data);
            server.ConexionTerminada += ep => seen.Add("closed");
            return seen;
        }

        private static string Next(BlockingCollection<string> seen)
        {
            // A failed wait fails the test with this message instead of blocking forever.
            Assert.True(seen.TryTake(out string item, 10000), "nothing came from the server");
            return item;
        }

        private static void Send(TcpClient client, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            client.GetStream().Write(bytes, 0, bytes.Length);
            // The pause gives the server time to read each write before the test goes on.
            Thread.Sleep(200);
        }

        private static TcpClient Connect(int port)
        {
            // A refused connect is retried 50 times, 100 ms apart; after that the filter is false
            // and the SocketException reaches the test.
            for (int attempt = 0; ; attempt++)
            {
                try { return new TcpClient("127.0.0.1", port); }
                catch (SocketException) when (attempt < 50) { Thread.Sleep(100); }
            }
        }
    }
}
