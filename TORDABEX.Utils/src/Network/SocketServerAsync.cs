/*
 * Runs a TCP server on one port across all local unicast IPv4 and IPv6 addresses of interfaces
 * that aren't receive-only, plus the configured IP. Escuchar starts a task running BeginAccepts.
 * BeginAccepts binds one listener per address, then loops: it calls BeginAccept on every listener
 * and blocks on a ManualResetEvent until AcceptAsyncCallback or CerrarTodo sets it. Each accepted
 * client is stored in clientes, keyed by its remote endpoint, under lock(this) before its own
 * LeerSocket thread starts. That thread turns each received chunk into a DatosRecibidos event and
 * raises ConexionTerminada when the peer goes away. CerrarTodo closes every client socket, sets
 * the stop flag and wakes the accept loop, which then closes the listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using NetworkInterface = System.Net.NetworkInformation.NetworkInterface;
using TORDABEX.Utils.Log;

namespace TORDABEX.Utils.Network
{
    public class SocketServerAsync : ISocketServer
    {
        /// <summary>
        /// Passed to Listen as the length of the queue of pending connections for each listener.
        /// </summary>
        private const int BACKLOG = int.MaxValue;
        /// <summary>
        /// Stop flag: Escuchar clears it, CerrarTodo sets it, and the accept loop checks it after
        /// each wake-up.
        /// </summary>
        private bool VamosACerrar;
        private string m_ipDeEscucha;
        private int m_puertoDeEscucha;
        private SimpleLogger m_simpleLog;

        public int PuertoDeEscucha { get => m_puertoDeEscucha; }

        public event NuevaConexionEvent NuevaConexion;
        public event DatosRecibidosEvent DatosRecibidos;
        public event ConexionTerminadaEvent ConexionTerminada;


        /// <summary>
        /// Shared by the accept callbacks on pool threads, the per-client reader threads and
        /// CerrarTodo. Those code paths add, replace, remove and enumerate entries under
        /// lock(this).
        /// </summary>
        private Dictionary<IPEndPoint, InfoDeUnCliente> clientes = new Dictionary<IPEndPoint, InfoDeUnCliente>();

        public SocketServerAsync(string ip, string puerto, SimpleLogger sLog)
        {
            m_ipDeEscucha = ip;
            // int.Parse throws for text that is not numeric or is out of range, so a bad port
            // fails here at construction rather than when listening starts.
            m_puertoDeEscucha = int.Parse(puerto);
            m_simpleLog = sLog;
        }

        #region Datos del socket Listener
        /// <summary>
        /// Created by BeginAccepts and reset at the start of each loop pass. Each accept callback
        /// sets it so the loop re-arms, and CerrarTodo sets it so the loop can see the stop flag.
        /// </summary>
        private ManualResetEvent mre;
        private Task task;
        private CancellationTokenSource cts;
        #endregion

        /// <summary>
        /// Passed as the AsyncState of BeginAccept so that AcceptAsyncCallback knows which listener
        /// completed. The listener's family, protocol and local endpoint are copied at creation for
        /// logging.
        /// </summary>
        private class StateForAsyncCallbacks
        {
            public AddressFamily AddressFamily { get; }
            public ProtocolType ProtocolType { get; }
            public EndPoint LocalEndPoint { get; }
            public Socket ListenerSocket { get; internal set; }
            public StateForAsyncCallbacks(Socket listenerSocket)
            {
                ListenerSocket = listenerSocket;
                AddressFamily = listenerSocket.AddressFamily;
                ProtocolType = listenerSocket.ProtocolType;
                LocalEndPoint = listenerSocket.LocalEndPoint;
            }
        }
        
        public void Escuchar()
        {
            VamosACerrar = false;
            cts = new CancellationTokenSource();
            // The accept loop runs on a separate task, so Escuchar returns at once and binding
            // errors only appear in the log.
            task = Task.Factory.StartNew(BeginAccepts, cts.Token);
        }

       

        private void BeginAccepts()
        {
            try
            {
                // Collects the unicast addresses of every network interface that is not flagged as
                // receive-only.
                List<IPAddress> localIPsToListen = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(i => !i.IsReceiveOnly)
                    .SelectMany(i => i.GetIPProperties().UnicastAddresses)
                    .Select(addr => addr.Address).ToList();

                // Only IPv4 and IPv6 addresses are kept.
                localIPsToListen = localIPsToListen.Where(address => address.AddressFamily == AddressFamily.InterNetwork || address.AddressFamily == AddressFamily.InterNetworkV6).ToList();

                // The configured IP is added last. If it is already one of the local addresses,
                // binding it a second time on the same port throws a SocketException, which the
                // loop below logs before skipping it.
                localIPsToListen.Add(IPAddress.Parse(m_ipDeEscucha));

                List<Socket> listeners = new List<Socket>();

                #region B) Por cada IP pongo a escuchar a un Socket

                string message = $"Listening in: {Environment.NewLine}";
                // A failed address is logged and skipped, so listening goes on with the rest. If
                // none bind, listeners stays empty and the loop below simply waits until
                // CerrarTodo sets mre.
                foreach (var item in localIPsToListen)
                {
                    try
                    {
                        //Creamos un socket a la escucha del puerto indicado por cada uno de los IPs locales
                        var listenerSocket = new Socket(item.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        // Every listener uses the same port, PuertoDeEscucha, and differs only in
                        // its address.
                        IPEndPoint personalIPEndPoint = new IPEndPoint(item, PuertoDeEscucha);
                        listenerSocket.Bind(personalIPEndPoint);
                        listenerSocket.Listen(BACKLOG);

                        //El Listener (listenerSocket) está preparado para empezar a leer
                        listeners.Add(listenerSocket);

                        message += $"\tSocket info - LocalEndPoint: {listenerSocket.LocalEndPoint}, AddressFamily: {listenerSocket.AddressFamily}, ProtocolType: {listenerSocket.ProtocolType}. {Environment.NewLine}";
                    }
                    catch (SocketException)
                    {
                        LogError($"Can't bind or listen in address '{item}'");
                    }
                    catch (Exception ex)
                    {
                        LogException(new Exception($"Can't bind or listen in address '{item}'", ex));
                    }
                }

                LogInfo(message);
                #endregion

                #region C) Configuración del Listener.

                /*
                 * To allow multiple simultaneous connections we have to call
                 * BeginAccept each time a connection is accepted. We will also be
                 * using AsyncState to keep track of the actual listener that accepts.
                 *
                 * Because we're using the async versions of Accept here we must be
                 * mindful of safe threading.
                 */
                mre = new ManualResetEvent(false);

                // Loop until a stop is requested
                LogInfo("Starting endless loop");

                message = "";
                while (!VamosACerrar)
                {
                    // The event is reset before the accepts are armed, so a callback that
                    // completes during this pass still releases the WaitOne below.
                    mre.Reset();

                    foreach (var listenerSocket in listeners)
                    {
                        // BeginAccept returns immediately; AcceptAsyncCallback runs on a pool
                        // thread when a client connects to this listener.
                        listenerSocket.BeginAccept(AcceptAsyncCallback, new StateForAsyncCallbacks(listenerSocket));
                        message += string.Format("\tSocket {0} is ready to accept connections (Hashcode: {1}).{2}", listenerSocket.LocalEndPoint, listenerSocket.GetHashCode(), Environment.NewLine);
                    }

                    LogInfo(message);

                    LogInfo("Wait until a connection is made and processed before continuing.");
                    message = "";
                    // Blocks until one accept callback or CerrarTodo signals. The loop then checks
                    // the stop flag and, if not stopping, arms the listeners again.
                    mre.WaitOne();
                }

                LogInfo("Listener - closing sockets due stop requested.");
                // If Shutdown or Close throws, the catch logs it and calls Close again, so each
                // listener is still released.
                foreach (var listener in listeners)
                {
                    try
                    {
                        LogInfo($"\tSocket shutting down - LocalEndPoint: {listener.LocalEndPoint}, AddressFamily: {listener.AddressFamily}, ProtocolType: {listener.ProtocolType}.");
                        listener.Shutdown(SocketShutdown.Both);
                        LogInfo($"\tSocket closing - LocalEndPoint: {listener.LocalEndPoint}, AddressFamily: {listener.AddressFamily}, ProtocolType: {listener.ProtocolType}.");
                        listener.Close();
                        LogInfo($"\tSocket closed - LocalEndPoint: {listener.LocalEndPoint}, AddressFamily: {listener.AddressFamily}, ProtocolType: {listener.ProtocolType}.");
                    }
                    catch (Exception ex)
                    {
                        LogException(ex);
                        listener.Close();
                    }
                }

                LogInfo("Listener - sockets closed, finished normally.");
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure outside the per-address binding, such as enumerating interfaces, is
                // logged and ends the task without listening.
                LogException(ex);
            }
        }

        /// <summary>
        /// mre is set first, so the accept loop re-arms even if EndAccept or the registration below
        /// throws.
        /// </summary>
        private void AcceptAsyncCallback(IAsyncResult ar)
        {
            StateForAsyncCallbacks info = null;

            if (mre != null)
            {
                //Indicates to the calling thread that the event has occured
                LogDebug("\tSending signal to accept new connections." + Environment.NewLine);
                mre.Set();
            }

            try
            {
                info = (StateForAsyncCallbacks)ar.AsyncState;
                Socket listener = info.ListenerSocket;
                LogDebug(string.Format("\tAcceptAsyncCallback started for socket {0}.{1}", info.LocalEndPoint, Environment.NewLine));

                byte[] buffer;
                int bufferSize;
                var state = new InfoDeUnCliente();
                // EndAccept completes the accept started by BeginAccepts and returns the socket
                // for the new client.
                state.socket = listener.EndAccept(out buffer, out bufferSize, ar);

                LogDebug(string.Format("\tConnection accepted from: {0}{1}", state.socket.RemoteEndPoint, Environment.NewLine));
                // The remote endpoint is the client's identity: it is the dictionary key and the
                // argument of every event for this client.
                var remoteEndPoint = (IPEndPoint)state.socket.RemoteEndPoint;

                state.thread = new Thread(new ParameterizedThreadStart(LeerSocket));

                state.socket.ReceiveBufferSize = 5 * 1024; //5.120 Bytes (5KB)

                // Log has to be before the Start of the thread.
                // Because in the Close method you can have a KeyNotFoundException since
                // the dictionary couldn't have the key yet, for example in a quick close.
                lock (this)
                {
                    // If this remote endpoint is already a key, Add throws; the catch logs it, and
                    // no reader thread starts for this socket.
                    clientes.Add(remoteEndPoint, state);
                }

                // Raised on the pool thread before the reader starts, so handlers see the
                // connection before any DatosRecibidos for it.
                NuevaConexion?.Invoke(remoteEndPoint);

                // The endpoint is passed as the thread argument, and LeerSocket uses it to look up
                // this entry.
                state.thread.Start(remoteEndPoint);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Closing each client socket makes its reader's Receive fail or return zero, which ends
        /// that reader. Readers take the same lock before removing their entry, so they wait while
        /// the keys are being enumerated here.
        /// </summary>
        public void CerrarTodo()
        {
            lock (this)
            {
                foreach (var cliente in clientes.Keys)
                {
                    Cerrar(cliente);
                }
            }

            // Setting the flag and then the event lets the accept loop wake, leave, and close all
            // listeners.
            VamosACerrar = true;
            mre?.Set();
        }

        /// <summary>
        /// Body of each client's thread. It keeps receiving until the peer closes or the socket
        /// fails, raising one DatosRecibidos per non-empty Receive, with no message framing, so
        /// text sent together may arrive split or merged.
        /// </summary>
        private void LeerSocket(object IdClienteActual)
        {
            IPEndPoint ipIdClienteActual;
            byte[] buffer;
            InfoDeUnCliente infoClienteActual;
            int iNumBytesLeidos = 0;
            bool terminar = false;

            ipIdClienteActual = (IPEndPoint)IdClienteActual;
            lock (this)
            {
                // InfoDeUnCliente is a struct, so this is a copy of the entry; changes to it must
                // be written back to the dictionary.
                infoClienteActual = clientes[ipIdClienteActual];
            }

            while (!terminar)
            {
                if (infoClienteActual.socket.Connected)
                {
                    buffer = new byte[5 * 1024];

                    try
                    {
                        iNumBytesLeidos = infoClienteActual.socket.Receive(buffer);

                        if (iNumBytesLeidos > 0) //Hay valores en el buffer, hay comunicación
                        {
                            // ASCII gives one character per byte, so the first iNumBytesLeidos
                            // characters are exactly the bytes received; for example, 3 bytes ABC
                            // give ABC. Bytes above 127 decode as ?.
                            var ultimosDatosRecibidos = Encoding.ASCII.GetString(buffer).Substring(0, iNumBytesLeidos);
                            infoClienteActual.UltimosDatosRecibidos = ultimosDatosRecibidos;

                            //Update our infoDeUnCliente element
                            lock (this)
                            {
                                // The updated copy is written back so the entry's
                                // UltimosDatosRecibidos holds the latest chunk.
                                clientes[ipIdClienteActual] = infoClienteActual;
                            }

                            // The handler runs on this reader thread outside the lock, and no
                            // further data is read until it returns.
                            DatosRecibidos?.Invoke(ipIdClienteActual, ultimosDatosRecibidos);

                        }
                        else
                        {
                            // A zero-byte read means the peer closed its side of the connection.
                            ConexionTerminada?.Invoke(ipIdClienteActual);
                            terminar = true;
                        }
                    }
                    catch (Exception ex) /*Catch de infoClienteActual.socket.Receive(buffer)*/
                    {
                        //Desconexión del cliente
                        if (!infoClienteActual.socket.Connected || ex is ObjectDisposedException)
                        {
                            // Only a disconnected socket or a disposed one ends the loop. Any
                            // other exception on a still-connected socket is swallowed, and
                            // Receive is tried again.
                            ConexionTerminada?.Invoke(ipIdClienteActual);
                            terminar = true;
                        }
                    } /*Fin del catch de infoClienteActual.socket.Receive(buffer)*/
                }
                else
                {
                    //Desconexión del cliente
                    infoClienteActual.socket.Close();
                    // This path runs when the socket was already disconnected before a read; the
                    // entry is removed without raising ConexionTerminada.
                    lock (this)
                    {
                        clientes.Remove(ipIdClienteActual);
                    }
                    terminar = true;
                }
            } //Fin del while

            infoClienteActual.socket.Close();

            CerrarThread(ipIdClienteActual);

            lock (this)
            {
                // Dictionary.Remove returns false for a missing key, so removal here is harmless
                // if the else branch already removed the entry.
                clientes.Remove(ipIdClienteActual);
            }
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown endpoint. Closing the socket
        /// makes that client's reader thread finish.
        /// </summary>
        public void Cerrar(IPEndPoint IdCliente)
        {
            clientes[IdCliente].socket.Close();
        }

        private void CerrarThread(IPEndPoint IdCliente)
        {
            try
            {
                if (clientes.Keys.Contains(IdCliente))
                {
                    var info = clientes[IdCliente];
                    try
                    {
                        info.thread.Abort();
                    }
                    catch (Exception) //Ha estado bloqueado en una operación de E/S (como acceso a red), lo que ha generado excepción!
                    {
                        lock (this)
                        {
                            clientes.Remove(IdCliente);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        private void LogDebug(string message)
        {
            m_simpleLog.Debug(message);
        }
        private void LogError(string message)
        {
            m_simpleLog.Error(message);
        }
        /// <summary>
        /// Inner exceptions are logged first, recursively, and null ends the recursion. For
        /// example, a wrapper around a SocketException logs the socket message first and then Can't
        /// bind or listen in address.
        /// </summary>
        private void LogException(Exception exception)
        {
            if (exception != null)
            {
                LogException(exception.InnerException);
                m_simpleLog.Fatal(exception.Message);
            }
        }
        private void LogInfo(string message)
        {
            m_simpleLog.Info(message);
        }
    }
}
