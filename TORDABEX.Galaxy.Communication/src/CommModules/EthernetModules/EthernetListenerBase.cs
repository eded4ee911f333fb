using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using static TORDABEX.Galaxy.Common.LoggerDefinitions;
using TORDABEX.Galaxy.Communication.ListenerCommunication;
using TORDABEX.Galaxy.Communication.Processes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace TORDABEX.Galaxy.Communication.CommModules.EthernetModules
{
    /// <summary>
    /// Implementation of a communication module that can receive messages from galaxy
    /// using a ethernet connection.
    /// </summary>
    internal abstract class EthernetListenerBase : IGalaxyListener
    {
        /// <summary>
        /// The galaxy identifier.
        /// </summary>
        protected readonly string galaxyId;
        /// <summary>
        /// The backlog. The maximum length of the pending connections queue.
        /// </summary>
        private const int BACKLOG = int.MaxValue;
        /// <summary>
        /// The listening task.
        /// </summary>
        private Task task;
        /// <summary>
        /// The listen once. Marked as true when it showed a message once.
        /// </summary>
        private bool showedFirstTime = false;

        /// <summary>
        /// The settings loaded.
        /// </summary>
        protected GalaxySettings settings;

        /// <summary>
        /// The MRE that coordinates the communication between EthernetListenerBase and GalaxyProcess instances.
        /// </summary>
        protected ManualResetEvent mre;
        /// <summary>
        /// The cancellation token source that stops the listening task.
        /// Once listening task is stopped, Galaxy won't be able to connect ping this server.
        /// </summary>
        protected CancellationTokenSource cts;

        /// <summary>
        /// Gets the shared queue.
        /// </summary>
        /// <value>
        /// The shared queue.
        /// </value>
        public ConcurrentQueue<InterProcessMessage> SharedQueue { get; private set; }
        /// <summary>
        /// Gets the MRE used to coordinate with processor thread.
        /// </summary>
        /// <value>
        /// The MRE listener and processor.
        /// </value>
        public EventWaitHandle MREListenerAndProcessor { get; private set; }
        /// <summary>
        /// Gets the listening port.
        /// </summary>
        /// <value>
        /// The listening port.
        /// </value>
        public int ListeningPort { get; private set; }
        /// <summary>
        /// Gets or sets the galaxy timer.
        /// This resolves the problem in version 1.0 where Galaxy loses connection with server.
        /// </summary>
        /// <value>
        /// The galaxy timer.
        /// </value>
        public GalaxyTimer GalaxyTimer { get; set; }



        /// <summary>
        /// The start locker
        /// </summary>
        protected readonly object startLocker = new Object();



        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetListenerBase" /> class.
        /// </summary>
        /// <param name="galaxyId">The galaxy identifier.</param>
        /// <param name="sharedQueue">The shared queue.</param>
        /// <param name="mreListenerAndProcessor">The MRE listener and processor.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="listenerPort">The listener port.</param>
        /// <exception cref="InvalidConfigurationException">GalaxyListener can't run without SharedQueue and MREListenerAndProcessor</exception>
        public EthernetListenerBase(string galaxyId, ConcurrentQueue<InterProcessMessage> sharedQueue, EventWaitHandle mreListenerAndProcessor, GalaxySettings settings, int listenerPort)
        {
            this.galaxyId = galaxyId;
            if (sharedQueue == null || mreListenerAndProcessor == null)
                throw new InvalidConfigurationException("GalaxyListener can't run without SharedQueue and MREListenerAndProcessor");
            this.SharedQueue = sharedQueue;
            this.MREListenerAndProcessor = mreListenerAndProcessor;
            this.ListeningPort = listenerPort;
            this.settings = settings;
        }

        /// <summary>
        /// Starts this instance is needed.
        /// </summary>
        public void Start()
        {
            // One token source is enough to cancel all listeners,
            // but the socket and all socket listeners must close after cancelling the CTS
            if (cts != null)
            {
                LogInfo($"Starting process for Galaxy '{galaxyId}' already started");
                return;
            }

            lock (startLocker)
            {
                if (cts == null)
                {
                    cts = new CancellationTokenSource();
                    task = Task.Factory.StartNew(BeginAccepts, cts.Token);
                }
            }
        }
        
        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            if(cts != null)
            {
                cts.Cancel();
            }

            if(mre != null)
                mre.Set();
        }

        /// <summary>
        /// Begins the accepts listening for incoming messages.
        /// </summary>
        private void BeginAccepts()
        {
            try
            {
                List<IPAddress> ipList = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(i => !i.IsReceiveOnly)
                    .SelectMany(i => i.GetIPProperties().UnicastAddresses)
                    .Select(addr => addr.Address)
                    .ToList();


                ipList = ipList.Where(address => address.AddressFamily == AddressFamily.InterNetwork || address.AddressFamily == AddressFamily.InterNetworkV6).ToList();
                // Some computers configured the Galaxy IP address as a virtual IP address, so it has to be added 
                // to listen in Galaxy IP address too.                
                var addressGalaxy = ConvertIPAddress(settings.Ethernet_GalaxyIP);
                if (!ipList.Contains(addressGalaxy))
                {
                    ipList.Add(addressGalaxy);
                }

                List<Socket> sockets = new List<Socket>();
                string msg = $"Listening in port=[{ListeningPort}]: {Environment.NewLine}";
                foreach (IPAddress address in ipList)
                {
                    try
                    {
                        Socket sock = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        IPEndPoint endPoint = new IPEndPoint(address, ListeningPort);
                        sock.Bind(endPoint);
                        sock.Listen(BACKLOG);
                        sockets.Add(sock);
                        msg += $"\tSocket info - LocalEndPoint: {sock.LocalEndPoint}, AddressFamily: {sock.AddressFamily}, ProtocolType: {sock.ProtocolType}. {Environment.NewLine}";
                    }
                    catch (SocketException)
                    {
                        LogError($"Can't bind or listen in address '{address}'");
                        // Maybe it could not create this socket because AddressFamily or ProtocolType is not 
                        // available in this machine, so just catch this exception and don't create this listener. 
                    }
                    catch (Exception ex)
                    {
                        LogException(new Exception($"Can't bind or listen in address '{address}'", ex));
                    }
                }

                LogInfo(msg);
                
                mre = new ManualResetEvent(false);
                LogInfo("Starting endless loop");
                msg = "";
                Dictionary<Socket, IAsyncResult> pendingAccepts = new Dictionary<Socket, IAsyncResult>();
                while (!cts.IsCancellationRequested)
                {
                    mre.Reset();

                    msg += $"Accepting connections for sockets: {Environment.NewLine}";
                    if (showedFirstTime)
                    {
                        msg += "\t";
                    }

                    foreach (Socket socket in sockets)
                    {
                        // Only a socket whose last accept has completed is armed again.
                        if (pendingAccepts.ContainsKey(socket) && !pendingAccepts[socket].IsCompleted)
                            continue;
                        pendingAccepts[socket] = socket.BeginAccept(AcceptAsyncCallback, new StateForAsyncCallbacks(socket));
                        if (showedFirstTime)
                        {
                            msg += $"{socket.LocalEndPoint}; ";
                        }
                        else
                        {
                            msg += $"\tSocket {socket.LocalEndPoint} is ready to accept connections (Hashcode: {socket.GetHashCode()}).{Environment.NewLine}";
                        }
                    }

                    LogInfo(msg);
                    LogInfo("Wait until a connection is made and processed before continuing.");
                    msg = "";
                    showedFirstTime = true;
                    mre.WaitOne();
                }

                LogInfo("Listener - closing sockets due stop requested.");
                foreach (Socket socket in sockets)
                {
                    bool closedFine = false;
                    string socketInfo = $"LocalEndPoint: {socket.LocalEndPoint}, AddressFamily: {socket.AddressFamily}, ProtocolType: {socket.ProtocolType}";
                    try
                    {
                        if (socket.Connected)
                        {
                            LogInfo($"\tSocket shutting down - {socketInfo}.");
                            socket.Shutdown(SocketShutdown.Both);
                        }
                        LogInfo($"\tSocket closing - {socketInfo}.");
                        socket.Close();
                        closedFine = true;
                        LogInfo($"\tSocket closed - {socketInfo}.");

                    }
                    catch (SocketException soEx)
                    {
                        LogError($"Socket closed or shutted down with errors: ErrorMessage={soEx.Message}, ErrorCode={soEx.ErrorCode}, SocketErrorCode={soEx.SocketErrorCode}, ErrorType={soEx.GetType()}, SocketData={socketInfo}");
                    }
                    catch (Exception ex)
                    {
                        LogException(ex);
                    }
                    finally
                    {
                        try
                        {
                            if (!closedFine) socket.Close();
                        }
                        catch (Exception ex)
                        {
                            LogException(ex);
                        }
                    }
                }
                LogInfo("Listener - sockets closed, finished normally.");
                return;
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }


        /// <summary>
        /// Invoked when listener accepts a connection but this method is implemented by the specific module if required.
        /// </summary>
        /// <param name="ar">The ar.</param>
        protected abstract void AcceptAsyncCallback(IAsyncResult ar);

        /// <summary>
        /// Converts the ip.
        /// </summary>
        /// <param name="ip">The ip.</param>
        /// <returns></returns>
        private IPAddress ConvertIPAddress(string ip)
        {
            List<byte> bytes = new List<byte>();
            foreach (var item in ip.Split('.'))
            {
                bytes.Add(byte.Parse(item));
            }
            return new IPAddress(bytes.ToArray());            
        }

        /// <summary>
        /// Resets the check connection timer.
        /// This method can be called from specific listener module implementation IF IT OVERRIDES AcceptAsyncCallback method.
        /// </summary>
        /// <param name="galaxyIp">The galaxy ip.</param>
        protected void ResetCheckConnectionTimer(string galaxyIp)
        {
            if (GalaxyTimer == null)
            {
                LogError("Timer is not configured for galaxy '" + galaxyIp + "'");
                return;
            }
            GalaxyTimer.Reset();
        }

        /// <summary>
        /// Enqueues the specified galaxy identifier received in <paramref name="siaMessage"/>.
        /// </summary>
        /// <param name="galaxyId">The galaxy identifier.</param>
        /// <param name="siaMessage">The message.</param>
        /// <returns></returns>
        protected virtual bool Enqueue(string galaxyId, SIA.SIAMessage siaMessage)
        {
            InterProcessMessage ipm = new InterProcessMessage(siaMessage);
            SharedQueue.Enqueue(ipm);
            MREListenerAndProcessor.Set();
            return true;
        }

        protected void LogDebug(string message)
        {
            Logger.LogDebug(LogSources.ListenerModules, message);
        }
        protected void LogInfo(string message)
        {
            Logger.LogInfo(LogSources.ListenerModules, message);
        }
        protected void LogError(string message)
        {
            Logger.LogError(LogSources.ListenerModules, message);
        }
        protected void LogException(string message, Exception ex)
        {
            Logger.LogException(LogSources.ListenerModules, message, ex);
        }
        protected void LogException(Exception ex)
        {
            Logger.LogException(LogSources.ListenerModules, $"Exception: Type={ex.GetType()}, Message={ex.Message}", ex);
        }
    }
}
