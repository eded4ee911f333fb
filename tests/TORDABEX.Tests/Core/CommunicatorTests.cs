/*
 * Runs Communicator over loopback as both a TCP server and a TCP client, checking replies, the end
 * of a session, clients that drop mid-message and the static table of sockets kept per port.
 * JobCheckIn decides when received data ends a message, and each test sets it before Listen. Each
 * test cleans up with StopListening or Close in a finally block, so no socket stays open for the
 * next test. The server tests set Globals.CallingAssembly before Listen and reset it to null
 * afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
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
            // A single Read, so each reply has to arrive as one chunk of at most 256 bytes.
            return Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
        }

        private static bool Binds(int port)
        {
            // Tries to bind the port up to 50 times, sleeping 100 ms after each failure, and
            // returns false if the port stays taken for about five seconds.
            for (int i = 0; i < 50; i++, Thread.Sleep(100))
            {
                try { var listener = new TcpListener(IPAddress.Loopback, port); listener.Start(); listener.Stop(); return true; }
                catch (SocketException) { }
            }
            return false;
        }

        [Fact]
        public void ServerAnswersCommandsFromItsInputAndStopsOnTheEndCommand()
        {
            int port = APITests.FreePort();
            // The input maps received text to replies: PING gets PONG, and the EndCommand entry
            // names the text, BYE, that ends the session.
            var input = new Generic().Add("PING", "PONG").Add("EndCommand", "BYE");
            // Any non-empty data ends a transmission, so each write is handled as a whole message.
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
                    // Done turns true only after the server has handled BYE, so the test polls for
                    // up to five seconds.
                    for (int i = 0; i < 50 && !server.Done; i++) Thread.Sleep(100);
                    Assert.True(server.Done);
                }
            }
            finally
            {
                Globals.CallingAssembly = null;
                server.StopListening();
            }
            Assert.True(Binds(port));                                    // the listening socket is released
        }

        [Fact]
        public void AClientThatClosesInTheMiddleOfAMessageDoesNotHoldUpTheNext()
        {
            int port = APITests.FreePort();
            var messages = new BlockingCollection<string>();
            // A message ends only at a newline, so the partial message PI never completes.
            var server = new Communicator(port, "127.0.0.1", t => messages.Add(t.Data)) { JobCheckIn = job => job.EndOfTransmision = job.Data.LastOrDefault() == '\n' };
            Globals.CallingAssembly = GetType().Assembly;
            try
            {
                server.Listen();
                // This client sends PI and closes at once; the next client's message must still
                // arrive whole, with nothing of PI joined to it.
                using (var client = new TcpClient("127.0.0.1", port)) client.GetStream().Write(Encoding.ASCII.GetBytes("PI"), 0, 2);
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    client.GetStream().Write(Encoding.ASCII.GetBytes("PING\n"), 0, 5);
                    Assert.True(messages.TryTake(out string message, 5000));
                    Assert.Equal("PING\n", message);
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
            // Given a handler, the communicator passes each complete reply to it as a
            // Transmission.
            var client = new Communicator(port, "127.0.0.1", t => replies.Add(t))
            {
                JobCheckIn = job => job.EndOfTransmision = job.Data.Count > 0
            };
            // OnConnect sends HELLO as soon as the connection is made, before any reply has come
            // in.
            client.OnConnect = () => client.Send("HELLO");
            try
            {
                // Given an endpoint, Listen connects out to the test's listener, which then
                // accepts the connection.
                client.Listen(new IPEndPoint(IPAddress.Loopback, port));
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    stream.ReadTimeout = 5000;
                    Assert.Equal("HELLO", Receive(stream));
                    stream.Write(Encoding.ASCII.GetBytes("WORLD"), 0, 5);
                    Assert.True(replies.TryTake(out Transmission reply, 5000));
                    Assert.Equal("WORLD", reply.Data);
                    // The Transmission also carries the port it was received on.
                    Assert.Equal(port, reply.Port);
                }
                for (int i = 0; i < 50 && !client.Done; i++) Thread.Sleep(100);
                Assert.True(client.Done);                                // the server closed the connection
            }
            finally
            {
                client.StopListening();
                listener.Stop();
            }
        }

        [Fact]
        public void AFailedConnectKeepsNoSocketSoALaterSendConnects()
        {
            int port = APITests.FreePort();
            var client = new Communicator(port, "127.0.0.1");
            Assert.False(client.Connect());                              // nothing listens yet
            // The failed connect leaves no entry in the socket table for the port.
            Assert.Null(Communicator.GetSocket(port));
            // CreateSocket throws when the connection is refused, and it also leaves no entry
            // behind.
            Assert.ThrowsAny<SocketException>(() => Communicator.CreateSocket("127.0.0.1", port));
            Assert.Null(Communicator.GetSocket(port));
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            try
            {
                // Once something listens, Send connects by itself and answers OK.
                Assert.Equal("OK", client.Send("HELLO"));
            }
            finally
            {
                // Close removes the socket that Send stored under the port.
                Communicator.Close(port);
                listener.Stop();
            }
        }

        [Fact]
        public void ReadSocketKeepsWhatItReadWhenItClosesAndCloseReleasesASocketItCannotShutDown()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                // CreateSocket connects and stores the socket under the port, where ReadSocket
                // finds it.
                Communicator.CreateSocket("127.0.0.1", port);
                using (TcpClient peer = listener.AcceptTcpClient()) peer.GetStream().Write(Encoding.ASCII.GetBytes("DATA"), 0, 4);
                // The peer wrote DATA and closed; ReadSocket still returns what it read before the
                // close, and afterwards the socket is gone from the table.
                Assert.Equal("DATA", Communicator.ReadSocket(port, true).Data);
                Assert.Null(Communicator.GetSocket(port));
                Communicator.AddSocket(port, new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
                Assert.False(Communicator.Close(port));                  // never connected, so its shutdown fails
                // Close removes the entry even when the shutdown fails.
                Assert.Null(Communicator.GetSocket(port));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
