/*
 * Runs TCP connections for one port, keeping every open socket in a static dictionary keyed by
 * port that all instances share. Listen accepts incoming connections on a background task, and the
 * EndPoint overload of Listen connects out instead. Either way, each connection is read through a
 * series of Jobs: RecursiveRead gathers bytes, calls JobCheckIn, and when a message is complete
 * passes a Transmission to the parser. MainTask lets a loop move on once a callback has started,
 * and Receiving tells a callback that one Job has finished. Connect, Send, ReadSocket and Read
 * work synchronously on the same dictionary.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using TORDABEX.Core.Entities;
using TORDABEX.Common.Entities;
using TORDABEX.Common;

namespace TORDABEX.Core
{
    public class Communicator
    {
        #region Public Variables
        /// <summary>
        /// State of one read from a socket. Setting BufferSize allocates a fresh Buffer of that
        /// size and copies the size into ExpectedBytes; a negative size becomes 0. Data grows
        /// across repeated reads into the same Buffer. Nothing in this class sets EndOfTransmision
        /// or MayDisconnect; RecursiveRead reads them after JobCheckIn has run.
        /// </summary>
        public class Job { public int BytesRead; public int BufferSize { get { return Buffer.Length; } set { if (value < 0) value = 0; Buffer = new byte[value]; ExpectedBytes = value; } } public int ExpectedBytes = 0; public Socket Handler = null; public byte[] Buffer = new byte[0]; public List<byte> Data = new List<byte>(); public DateTime OpenDate = DateTime.UtcNow; public bool EndOfTransmision = false, MayDisconnect = true; }
        public int Port;
        public string IP;
        public bool Done = false;
        public Generic Input = new Generic();
        /// <summary>
        /// Must be assigned before any data arrives, because RecursiveRead calls it without a null
        /// check after every completed receive.
        /// </summary>
        public Action<Job> JobCheckIn = null;
        /// <summary>
        /// Used by GetParser when it is called without a parser; when this is null too, the default
        /// parser built from Input applies.
        /// </summary>
        public Action<Transmission> Parser = null;
        /// <summary>
        /// On the callback paths this runs while connectionLock is held, so it runs before any data
        /// from the new connection is read.
        /// </summary>
        public Action OnConnect = null;

        /// <summary>
        /// Buffer size given to each new Job; both Listen overloads overwrite it with their
        /// buffersize argument.
        /// </summary>
        private int JobBufferSize = 64;
        private bool continueListening = true;
        /// <summary>
        /// Reset before each BeginAccept or BeginConnect and set by the callback as soon as it
        /// starts, which lets the loop go round again.
        /// </summary>
        private ManualResetEvent MainTask = new ManualResetEvent(false);
        /// <summary>
        /// Static, so connection callbacks from every Communicator instance in the process take
        /// turns; each holds the lock for the whole life of its connection.
        /// </summary>
        private static object connectionLock = new object();
        /// <summary>
        /// Set by a running connection callback; while it is true, the listen loops go round
        /// without starting another accept or connect.
        /// </summary>
        private bool skipListening = false;
        public IPEndPoint MyEndPoint = null;
        /// <summary>
        /// The socket Listen accepts on. StopListening closes it.
        /// </summary>
        private Socket Listener = null;
        /// <summary>
        /// Set once per Job, when RecursiveRead finishes it, fails or finds the socket gone; the
        /// connection loop waits on it before starting the next Job.
        /// </summary>
        private AutoResetEvent Receiving = new AutoResetEvent(false);
        /// <summary>
        /// Shared by all instances. AddSocket replaces by default, so a second connection on the
        /// same port takes over the entry.
        /// </summary>
        public static Dictionary<int, Socket> Sockets = new Dictionary<int, Socket>();
        public DateTime LastPoll = DateTime.MinValue;
        #endregion

        public Communicator()
        {
            Globals.MyConsole.StateDefaults(ConsoleColor.Black, ConsoleColor.Black);
        }

        public Communicator(int port, string ip, Action<Transmission> parser = null)
        {
            Port = port;
            IP = ip;
            if (parser != null) Parser = parser;
        }

        public Communicator(int port, string ip, Generic input)
        {
            Port = port;
            IP = ip;
            Input = input;
        }

        /// <summary>
        /// Needs a socket registered for Port; with none, GetSocket returns null and reading
        /// Connected throws NullReferenceException.
        /// </summary>
        public bool IsConnected { get { return GetSocket(Port).Connected; } }

        #region Public Methods

        /// <summary>
        /// Clears the loop flag before closing, so the listen loop does not issue another accept
        /// once the socket is gone. Closing the listening socket ends the accept it waits on.
        /// </summary>
        public void StopListening()
        {
            continueListening = false;
            Listener?.Close();
            // Close(Port) handles the connection socket registered for Port; the listening socket
            // is never put in the dictionary, so only the line above closes it.
            if (Close(Port)) Globals.Log("Socket closed", Input);
            else
                Globals.Log("Socket error closing", Input);
        }

        /// <summary>
        /// Binds to the MyIP setting, or Globals.MyIP() when that is not set. The background task
        /// then issues one accept at a time until StopListening clears continueListening. Errors
        /// from Bind or Listen are printed and logged, not thrown.
        /// </summary>
        public void Listen(bool replace = false, bool nonstop = true, int buffersize = 64000, bool closeonfinish = true)
        {
            JobBufferSize = buffersize;
            var myIP = Globals.MySetting("MyIP", Globals.MyIP());
            IPAddress ipAddress = IPAddress.Parse(myIP);
            IPEndPoint localEndPoint = new IPEndPoint(ipAddress, Port);
            // This check comes after IPAddress.Parse, which is outside the try, so a setting that
            // does not parse throws to the caller even when the method would have returned here.
            if (GetSocket(Port) != null && !replace) return;
            try
            {
                Console.WriteLine(String.Format("Async-listening at {0}:{1}", myIP, Port));
                Socket sok = Listener = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                sok.Bind(localEndPoint);
                sok.Listen(100);

                Task.Factory.StartNew(() =>
                {
                    while (continueListening)
                    {
                        if (skipListening) continue;
                        try
                        {
                            MainTask.Reset();
                            Console.WriteLine(String.Format("Waiting for connection at {0}:{1}", myIP, Port));
                            sok.BeginAccept(Connected, sok);
                            // Connected sets skipListening before it sets MainTask, so after
                            // waking the loop spins on skipListening until that connection ends;
                            // only one connection is served at a time.
                            MainTask.WaitOne();
                            Console.WriteLine("Transmission done >> " + DateTime.Now.ToString());
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("ERROR: " + ex.ToString());
                        }
                    }
                    // This removes whatever socket is registered for Port, normally the last
                    // accepted handler.
                    if (closeonfinish) Close(Port);
                });
            }
            catch (Exception er)
            {
                Console.WriteLine("ERROR: " + er.ToString());
                Globals.Log("ERROR:" + er.ToString(), Input);
            }

        }
        /// <summary>
        /// Connects out to remoteendpoint and reads from it with the same Job loop that Connected
        /// uses. Exceptions from BeginConnect are logged, set Done and stop the loop rather than
        /// being retried.
        /// </summary>
        public void Listen(EndPoint remoteendpoint, bool nonstop = true, int buffersize = 64000, bool closeonfinish = true)
        {
            JobBufferSize = buffersize;
            Socket sok = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            bool initialized = false;
            Task.Factory.StartNew(() =>
            {
                while (continueListening)
                {
                    if (skipListening) continue;
                    // Once a connect has been started, a socket that is no longer connected ends
                    // the loop for good. This happens, for example, after ConnectRemote has closed
                    // it.
                    if (initialized && !sok.Connected)
                    {
                        Done = true;
                        continueListening = false;
                        Globals.Print("Connection closed by the remote host", ConsoleColor.Red, ConsoleColor.Black);
                        Close(Port);
                        break;
                    }
                    try
                    {
                        MainTask.Reset();
                        sok.BeginConnect(remoteendpoint, ConnectRemote, sok);
                        initialized = true;
                        MainTask.WaitOne();
                    }
                    catch (Exception ex)
                    {
                        Globals.Log("ERROR:" + ex.ToString(), Input);
                        Console.WriteLine("ERROR: " + ex.ToString());
                        continueListening = false;
                        Done = true;
                    }
                }
                if (closeonfinish) Close(Port);
            });

        }

        /// <summary>
        /// The old socket is disconnected without reuse and left to AddSocket, which replaces its
        /// entry when Connect opens a new one to IP:Port. Errors are only printed.
        /// </summary>
        public void Reconnect()
        {
            try
            {
                Socket sok = GetSocket(Port);
                IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse(IP), Port);
                if (sok == null) { Connect(endpoint, 50000); return; }
                sok.Disconnect(false);
                Connect(endpoint, 50000);
            }
            catch (Exception er) { Console.WriteLine("ERROR: " + er.ToString()); }
        }
        /// <summary>
        /// Blocking connect. An endpoint passed in is kept in MyEndPoint for later calls; if none
        /// has ever been given, one is built from IP and Port. Returns false and disposes the new
        /// socket when the connect fails.
        /// </summary>
        public bool Connect(IPEndPoint endpoint = null, int timeout = 50000)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The timeout is in milliseconds and limits only blocking receives; Connect itself
            // uses no timeout.
            socket.ReceiveTimeout = timeout;
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            if (endpoint != null) MyEndPoint = endpoint;
            if (MyEndPoint == null)
            {
                MyEndPoint = new IPEndPoint(IPAddress.Parse(IP), Port);
            }
            try
            {
                Console.WriteLine(string.Format("Connected to {0} #{1}", socket.RemoteEndPoint, DateTime.Now));
                // Port and IP are taken from the endpoint before connecting, so Send and GetSocket
                // then use the entry registered below.
                Port = MyEndPoint.Port;
                IP = MyEndPoint.Address.ToString();
                socket.Connect(MyEndPoint);
                AddSocket(Port, socket);
                if (OnConnect != null)
                {
                    OnConnect();
                }
            }
            catch (Exception er) { if (!socket.Connected) socket.Dispose(); Console.WriteLine("ERROR: " + er.ToString()); return false; }
            return true;
        }

        /// <summary>
        /// Callback for BeginConnect. It serves the whole connection while holding connectionLock:
        /// it registers the socket, runs OnConnect, then reads one Job after another until a job
        /// ends empty. The finally block clears skipListening whether the loop ended or threw.
        /// </summary>
        private void ConnectRemote(IAsyncResult ar)
        {
            try
            {
                lock (connectionLock)
                {
                    skipListening = true;
                    MainTask.Set();
                    var client = (Socket)ar.AsyncState;
                    Console.WriteLine(String.Format("Connected to {0} #{1}", client.RemoteEndPoint, DateTime.Now));
                    // An outgoing socket's local port is whatever the OS chose, so from here Port,
                    // and the dictionary key, name that port and not the remote one.
                    Port = ((IPEndPoint)client.LocalEndPoint).Port;
                    AddSocket(Port, client);
                    if (OnConnect != null)
                    {
                        OnConnect();
                    }
                    while (client != null && client.Connected)
                    {
                        Receiving.Reset();
                        Job job = new Job
                        {
                            BufferSize = JobBufferSize,
                            Handler = client
                        };
                        client.BeginReceive(job.Buffer, 0, job.BufferSize, SocketFlags.None,
                            new AsyncCallback(RecursiveRead), job);
                        Receiving.WaitOne();
                        // A job that ends with no data and MayDisconnect still true means the peer
                        // closed or the read failed at once. A job that gathered data keeps the
                        // loop going while the socket stays connected.
                        if (job.MayDisconnect && job.Data.Count == 0)
                        {
                            break;
                        }
                    }
                    // Closed here, so that the Listen loop sees the connection dropped and ends.
                    Close(Port);
                }
            }
            catch (Exception er)  { Console.WriteLine("ERROR: " + er.ToString()); }
            finally { skipListening = false; }
        }

        /// <summary>
        /// Callback for BeginAccept. It works like ConnectRemote, but when its read loop ends it
        /// leaves the handler registered; the next AddSocket for this port replaces the entry, or
        /// Close(Port) removes it.
        /// </summary>
        private void Connected(IAsyncResult ar)
        {
            try
            {
                lock (connectionLock)
                {
                    skipListening = true;
                    MainTask.Set();
                    Socket listener = (Socket)ar.AsyncState;
                    var handler = listener.EndAccept(out byte[] recivedbuffer, out int recivedbytes, ar);
                    Globals.Print(String.Format("Incoming connection from {0} #{1}", handler.RemoteEndPoint, DateTime.Now), ConsoleColor.Black, ConsoleColor.Black);
                    // An accepted socket's local port is the listening port, so Port keeps its
                    // value.
                    Port = ((IPEndPoint)handler.LocalEndPoint).Port;
                    AddSocket(Port, handler);
                    if (OnConnect != null)
                    {
                        OnConnect();
                    }
                    while (handler != null && handler.Connected)
                    {
                        Receiving.Reset();
                        Job job = new Job
                        {
                            BufferSize = JobBufferSize,
                            Handler = handler
                        };
                        handler.BeginReceive(job.Buffer, 0, job.BufferSize, SocketFlags.None,
                            new AsyncCallback(RecursiveRead), job);
                        Receiving.WaitOne();
                        if (job.MayDisconnect && job.Data.Count == 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception er) { Console.WriteLine("ERROR: " + er.ToString()); }
            finally { skipListening = false; }
        }

        /// <summary>
        /// Completes one receive for a job. It either finishes the job by setting Receiving or,
        /// when more data may come, issues the next BeginReceive with itself as the callback, so a
        /// job can span many reads.
        /// </summary>
        private void RecursiveRead(IAsyncResult ar)
        {
            Job job = (Job)ar.AsyncState;
            Socket handler = job.Handler;
            if (handler != null && handler.Connected)
            {
                try
                {
                    job.BytesRead = handler.EndReceive(ar);
                    if (job.BytesRead > 0) Console.WriteLine(String.Format("Received bytes ={0}", job.BytesRead));
                }
                catch (Exception er)
                {
                    // Data gathered so far stays in the job; after Receiving is set, the
                    // connection loop keeps going if that data is not empty.
                    Console.WriteLine(er);
                    Receiving.Set();
                    return;
                }
                if (job.BytesRead > 0)
                    job.Data.AddRange(job.Buffer.ToList().GetRange(0, job.BytesRead));
                // Empty Data here means the very first read returned 0, which is the peer closing
                // the connection.
                if (job.Data.Count == 0)
                {
                    JobCheckIn(job);
                    if (job.MayDisconnect) Console.WriteLine("Job data is Zero and may disconnect !");
                    Receiving.Set();
                }
                else
                {
                    JobCheckIn(job);
                    if (job.EndOfTransmision)
                    {
                        Globals.Print(String.Format("Finalized reception #{0}", DateTime.Now), ConsoleColor.Black, ConsoleColor.Black);
                        Globals.Print(String.Format("Bytes recieved: {0} #{1}", job.Data.Count, DateTime.Now), ConsoleColor.Black, ConsoleColor.Black);
                        // These locals hide the IP and Port fields, which keep their values; they
                        // hold the peer's address.
                        var IP = ((IPEndPoint)handler.RemoteEndPoint).Address.ToString();
                        var Port = ((IPEndPoint)handler.RemoteEndPoint).Port;
                        Transmission transmission = new Transmission("")
                        {
                            Bytes = job.Data.ToArray(),
                            IP = IP,
                            Port = Port,
                            ReceptionDate = DateTime.UtcNow,
                            RequestDate = job.OpenDate
                        };
                        // Called with no arguments, so it returns Parser or, when that is null,
                        // the default parser.
                        var sender = GetParser();
                        if (sender != null) sender(transmission);
                        Receiving.Set();
                    }
                    // The peer shut down before the message was complete: nothing more will come.
                    else if (job.BytesRead == 0) Receiving.Set();
                    else
                    {
                        Console.WriteLine(String.Format("Continue reading #{0}", DateTime.Now));
                        // Example: with a 64000-byte buffer, a 150000-byte message comes in three
                        // reads of 64000, 64000 and 22000 bytes, appended to Data until JobCheckIn
                        // marks the end.
                        handler.BeginReceive(job.Buffer, 0, job.BufferSize, SocketFlags.None,
                            new AsyncCallback(RecursiveRead), job);
                    }
                }
            }
            // A socket closed here while its receive was pending: signalled so that the connection
            // loop ends and gives the lock back.
            else Receiving.Set();
        }

        /// <summary>
        /// Null when nothing is registered for Port.
        /// </summary>
        public Socket Socket { get { return GetSocket(Port); } }

        /// <summary>
        /// The default parser compares the transmission's text with Input's EndCommand entry and
        /// sets Done when they match. Otherwise, when the text is a key of Input, it runs the logic
        /// stored under that key with pars and sends each resulting line back through Send.
        /// </summary>
        public Action<Transmission> GetParser(Action<Transmission> parser = null, params string[] pars)
        {
            Action<Transmission> defaultParser = delegate (Transmission trans)
            {
                if (trans.Data == (string)Input.Get("EndCommand", null)) { Done = true; }
                else if (Input.ContainsKey(trans.Data))
                {
                    List<string> datas = Globals.RunLogic((string)Input[trans.Data], pars);
                    foreach (string tmpdata in datas)
                    {
                        Send(tmpdata, 30000, false);
                    }
                }
                return;
            };
            if (parser == null) parser = Parser;
            return parser == null ? defaultParser : parser;
        }
        /// <summary>
        /// Encoding.ASCII turns each character outside ASCII into '?'.
        /// </summary>
        public string Send(string dataout, int timeout = 30000, bool close = false)
        {
            return Send(Encoding.ASCII.GetBytes(dataout), timeout, close);
        }

        /// <summary>
        /// Uses the socket registered for Port or, failing that, connects to IP:Port through
        /// CreateSocket, which registers the new socket. timeout matters only in that case. Errors
        /// come back as "ERROR:" followed by the exception text instead of being thrown.
        /// </summary>
        public string Send(byte[] dataout, int timeout = 30000, bool close = false)
        {
            try
            {
                Socket sok = null;
                if (Sockets.ContainsKey(Port))
                {
                    sok = Sockets[Port];
                }
                else
                {
                    sok = CreateSocket(IP, Port, timeout);
                }
                var sent = sok?.Send(dataout);
                Globals.Print("Sent to:" + String.Format("{0}", sok.RemoteEndPoint), ConsoleColor.Black, ConsoleColor.Black);
                if (close) Close(Port);
                return "OK";
            }
            catch (Exception er)
            {
                return "ERROR:" + er.ToString();
            }
        }

        /// <summary>
        /// Uses the first IPv4 address DNS returns for ip. The socket is registered under port
        /// once it has connected; a failed connect disposes it and throws.
        /// </summary>
        public static Socket CreateSocket(string ip, int port, int timeout = 30000)
        {
            IPHostEntry ipHostInfo = Dns.GetHostEntry(ip);
            IPAddress ipAddress = ipHostInfo.AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork);
            IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);
            Socket sok = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sok.ReceiveTimeout = timeout;
            sok.SendTimeout = timeout;
            try { sok.Connect(remoteEP); }
            catch { sok.Dispose(); throw; }
            AddSocket(port, sok);
            return sok;
        }

        /// <summary>
        /// The TcpListener is started but not registered in Sockets; null is returned when the
        /// address or port cannot be used.
        /// </summary>
        public static TcpListener CreateListener(int port)
        {
            try
            {
                var myIP = Globals.MySetting("MYIP", Globals.MyIP());
                TcpListener tcpListener = new TcpListener(IPAddress.Parse(myIP), port);
                tcpListener.Start();
                Console.WriteLine(String.Format("Listening at {0}:{1}", myIP, port));
                return tcpListener;
            }
            catch (Exception er)
            {
                Console.WriteLine("ERROR: " + er.ToString());
                return null;
            }
        }

        /// <summary>
        /// Blocking read of the socket registered for port, in chunks of buffersize bytes. It stops
        /// when the peer closes, when one receive returns exactly "\r\n" and nothing else, or on an
        /// error, which closes the socket. "HELLO\r\n" received in one chunk does not stop it.
        /// Returns null when nothing is registered or no bytes came.
        /// </summary>
        public static Transmission ReadSocket(int port, bool close = false, DateTime? opendate = null, int buffersize = 1536)
        {

            if (opendate == null) opendate = DateTime.UtcNow;
            Socket sok = GetSocket(port);

            if (sok == null ) return null;
            // Taken now, because closing the socket below disposes it.
            var remote = (IPEndPoint)sok.RemoteEndPoint;
            Console.WriteLine("Remote EndPoint:" + string.Format("{0}", remote));
            byte[] alldata = new byte[0];
            byte[] bytes = new byte[buffersize];
            int totalbytes = 0;
            int bytesRec = 0;
            string data = "";

            while (true)
            {
                try
                {
                    bytesRec = sok.Receive(bytes);
                    totalbytes += bytesRec;
                    if (bytesRec == 0)
                    {
                        break;
                    }
                    data = Encoding.ASCII.GetString(bytes, 0, bytesRec);
                    // Each chunk copies the whole array gathered so far into a new one.
                    alldata = alldata.Concat(bytes.Take(bytesRec)).ToArray();
                    if (data == "\r\n") break;
                }
                catch (Exception)
                {
                    // Close also removes the entry, so a later Close(port) for the close flag
                    // finds nothing and returns true.
                    Close(port);
                    break;
                }
            }
            try
            {
                if (close)
                {
                    Close(port);
                }
            }
            finally { }
            if (totalbytes == 0) return null;
            else
            {
                string receptorIP = remote.Address.ToString();
                return new Transmission("")
                {
                    Bytes = alldata,
                    IP = receptorIP,
                    Port = port,
                    ReceptionDate = DateTime.UtcNow,
                    RequestDate = opendate.Value
                };
            }
        }

        public static Socket GetSocket(int port) { try { if (!Sockets.ContainsKey(port)) return null; return Sockets[port]; } finally { } }

        /// <summary>
        /// With replace, the old entry is dropped without closing its socket; without it, the
        /// existing socket is kept and sok is ignored.
        /// </summary>
        public static void AddSocket(int port, Socket sok, bool replace = true)
        {
            if (GetSocket(port) != null)
            {
                if (replace) Sockets.Remove(port);
                else return;
            }
            Sockets.Add(port, sok);
        }

        /// <summary>
        /// Returns true even when nothing is registered for port. The socket is closed and its
        /// entry removed even when its shutdown fails, which returns false.
        /// </summary>
        public static bool Close(int port)
        {
            try
            {
                if (Sockets.ContainsKey(port))
                {
                    var socket = GetSocket(port);
                    try
                    {
                        // Disconnect(true) runs only if Shutdown succeeds; the finally block still
                        // closes, disposes and unregisters the socket.
                        socket.Shutdown(SocketShutdown.Both);
                        socket.Disconnect(true);
                    }
                    finally
                    {
                        socket.Close();
                        socket.Dispose();
                        Sockets.Remove(port);
                    }
                    Console.WriteLine(String.Format("Socket on port {0} closed #", port) + DateTime.Now.ToString());
                }
                return true;
            }
            catch (Exception) { return false; }
        }



        /// <summary>
        /// Blocking read of the socket registered for Port. It reads again only while each Receive
        /// fills the whole buffer. With the default 100000 bytes, a 250000-byte message read as
        /// 100000, 100000 and 50000 bytes stops after the third read. A message exactly 100000
        /// bytes long makes it call Receive again, which waits for more data, the timeout or a
        /// close. It returns false when no socket is registered, the last read returned 0, or an
        /// error occurred.
        /// </summary>
        public bool Read(int expectedDataSize = 100000)
        {
            try
            {

                DateTime OpenDate = DateTime.Now;
                byte[] bytes = new byte[expectedDataSize];
                List<byte> alldata = new List<byte>();
                int bytesread = 0;
                Socket sok = GetSocket(this.Port);
                if (sok == null) return false;
                do
                {
                    bytesread = sok.Receive(bytes, 0, bytes.Length, SocketFlags.None);
                    if (bytesread > 0)
                    {
                        alldata.AddRange(bytes.Take(bytesread));
                    }
                    else
                    {
                        break;
                    }
                } while (bytesread == bytes.Length);

                if (bytesread == 0)
                {
                    Globals.Print(String.Format("Zero bytes recieved #{0}", DateTime.Now), ConsoleColor.Black, ConsoleColor.Black);
                    return false;
                }
                Globals.Print(String.Format("Finalized reception #{0}", DateTime.Now), ConsoleColor.Black, ConsoleColor.Black);
                Globals.Print(String.Format("Bytes recieved: {0} #{1}", alldata.Count, DateTime.Now), ConsoleColor.Black, ConsoleColor.Black);
                var IP = ((IPEndPoint)sok.RemoteEndPoint).Address.ToString();
                // These locals hide the fields; the Transmission gets the peer's address and port.
                var Port = ((IPEndPoint)sok.RemoteEndPoint).Port;
                Transmission transmission = new Transmission("")
                {
                    Bytes = alldata.ToArray(),
                    IP = IP,
                    Port = Port,
                    ReceptionDate = DateTime.UtcNow,
                    RequestDate = OpenDate
                };
                var sender = GetParser();
                if (sender != null) sender(transmission);

            }
            catch (Exception ex)
            {
                Globals.Print(ex.ToString(), ConsoleColor.Black, ConsoleColor.Black);
                return false;
            }
            return true;
        }
        #endregion

    }
}
