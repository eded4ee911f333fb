using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
            var server = new SocketServerAsync("127.0.0.1", port.ToString(), new SimpleLogger(GetType(), LogLevel.Fatal));
            var seen = Watch(server);
            server.Escuchar();
            try
            {
                using (TcpClient client = Connect(port))
                {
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
                        example.OutputDataReceived += (sender, line) => lines.Add(line.Data ?? "");
                        example.BeginOutputReadLine();
                        while (!Next(lines).StartsWith("listening")) { }
                        Thread.Sleep(1000);   // the listeners are bound on a task of their own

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
                        var sent = Enumerable.Range(0, 3 * 16).Select(i => Next(lines)).Where(line => line.Contains(" sent: "));
                        Assert.Equal(Enumerable.Range(0, 16).Select(i => "C" + i).OrderBy(t => t), sent.Select(line => line.Substring(line.IndexOf(" sent: ") + 7)).OrderBy(t => t));

                        Thread.Sleep(500);   // as in Stop
                        example.StandardInput.WriteLine();
                        Assert.True(example.WaitForExit(10000));
                        Assert.Equal(0, example.ExitCode);
                    }
                    finally
                    {
                        if (!example.HasExited) example.Kill();
                    }
                }
            }
        }

        private static void Stop(ISocketServer server)
        {
            Thread.Sleep(500);   // the reader thread forgets its client just after raising the close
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
            Assert.True(seen.TryTake(out string item, 10000), "nothing came from the server");
            return item;
        }

        private static void Send(TcpClient client, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            client.GetStream().Write(bytes, 0, bytes.Length);
            Thread.Sleep(200);
        }

        private static TcpClient Connect(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                try { return new TcpClient("127.0.0.1", port); }
                catch (SocketException) when (attempt < 50) { Thread.Sleep(100); }
            }
        }
    }
}
