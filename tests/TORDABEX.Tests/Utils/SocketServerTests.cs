using System;
using System.Collections.Concurrent;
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
