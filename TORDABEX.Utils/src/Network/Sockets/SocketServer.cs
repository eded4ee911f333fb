/*
 * Runs a TCP server on a single configured IP and port using a TcpListener and dedicated threads.
 * Escuchar starts the listener and a thread running EsperarCliente. That thread blocks in
 * AcceptSocket, registers each client in clientes under the static locker keyed by remote
 * endpoint, raises NuevaConexion and starts a LeerSocket thread for it. LeerSocket concatenates
 * everything received until the peer closes. It then raises DatosRecibidos once with the whole
 * text, followed by ConexionTerminada, so data is delivered only when the connection ends.
 * Diagnostics from the reader threads go to the Windows event log through EscribirEvento, and
 * CerrarTodo closes the clients and stops the listener.
 */
using TORDABEX.Utils.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TORDABEX.Utils.Network.Sockets
{
    public class SocketServer : ISocketServer
    {
        private string m_ipDeEscucha;
        /// <summary>
        /// The port is kept as text and parsed on every read of PuertoDeEscucha. Non-numeric text
        /// throws FormatException there, first during Escuchar.
        /// </summary>
        private string m_puertoDeEscucha;
        /// <summary>
        /// Because this lock is static, it is shared by every SocketServer instance, so separate
        /// servers also wait on one another when touching their client tables.
        /// </summary>
        private static object locker = new object();
        private bool VamosACerrar = false;

        /// <summary>
        /// Populated by EsperarCliente, updated and emptied by the reader threads, and enumerated
        /// by CerrarTodo. Each of those code paths uses locker when it changes or enumerates the
        /// table.
        /// </summary>
        private Dictionary<IPEndPoint, InfoDeUnCliente> clientes = new Dictionary<IPEndPoint, InfoDeUnCliente>();

        private TcpListener tcpLsn;
        private Thread tcpThd;

        public SocketServer(string ip, string puerto)
        {
            m_ipDeEscucha = ip;
            m_puertoDeEscucha = puerto;
        }

        #region Eventos y delegados
        public event NuevaConexionEvent NuevaConexion;
        public event DatosRecibidosEvent DatosRecibidos;
        public event ConexionTerminadaEvent ConexionTerminada;
        #endregion

        public int PuertoDeEscucha
        {
            get
            {
                return int.Parse(m_puertoDeEscucha);
            }
        }
        public string IPDeEscucha
        {
            get
            {
                return m_ipDeEscucha;
            }
        }

        /// <summary>
        /// Escuchar
        /// </summary>
        public void Escuchar()
        {
            try
            {
                VamosACerrar = false;
                IPAddress IPaEscuchar = IPAddress.Parse(m_ipDeEscucha);

                // Both the address and the port are parsed before the listener is created, so bad
                // text throws a FormatException out of Escuchar.
                tcpLsn = new TcpListener(IPaEscuchar, PuertoDeEscucha);
                // Start binds and begins listening. A port already in use raises a
                // SocketException, which reaches the caller.
                tcpLsn.Start();

                tcpThd = new Thread(new ThreadStart(EsperarCliente));
                tcpThd.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Cerrar(IPEndPoint IdCliente)
        {
            clientes[IdCliente].socket.Close();
        }

        /// <summary>
        /// Readers that remove their entry take the same locker, so they wait while the keys are
        /// enumerated. After the flag is set, Stop makes the blocked AcceptSocket throw;
        /// EsperarCliente logs that exception and then sees the flag and leaves its loop.
        /// </summary>
        public void CerrarTodo()
        {
            lock (locker)
            {
                foreach (var cliente in clientes.Keys)
                {
                    Cerrar(cliente);
                }
            }

            VamosACerrar = true;

            tcpLsn?.Stop();
            tcpThd?.Abort();
        }

        /// <summary>
        /// On first use, an event source and a log with the same name are registered, and then the
        /// entry is written. Registering a source requires administrative rights.
        /// </summary>
        public void EscribirEvento(string DescripcionEvento, EventLogEntryType type)
        {
            string sSource = "TORDABEX_CRA";
            string sLog = "TORDABEX_CRA";

            if (!EventLog.SourceExists(sSource)) EventLog.CreateEventSource(sSource, sLog);

            EventLog.WriteEntry(sSource, DescripcionEvento, type);
        }

        //Gestión de la conexión

        private void EsperarCliente()
        {
            // A single struct variable is reused for every client. Because it is a value type,
            // clientes.Add stores a copy, so later assignments do not change entries already
            // added.
            InfoDeUnCliente InfoClienteActual;
            InfoClienteActual = new InfoDeUnCliente();

            while (!VamosACerrar)
            {
                try
                {
                    // If a request for connection exists, accept it
                    InfoClienteActual.socket = tcpLsn.AcceptSocket();

                    // The add, the event and the thread start all happen under locker. The new
                    // reader's own lookup waits until this block ends, so its entry is always
                    // present, and NuevaConexion handlers run while holding the lock.
                    lock (locker)
                    {
                        var IdReal = (IPEndPoint)InfoClienteActual.socket.RemoteEndPoint;
                        InfoClienteActual.thread = new Thread(new ParameterizedThreadStart(LeerSocket));
                        InfoClienteActual.socket.ReceiveBufferSize = 32 * 1024; //32.768 Bytes (32KB)

                        // Log has to be before the Start of the thread.
                        // Because in the Close method you can have a KeyNotFoundException since
                        // the dictionary couldn't have the key yet, for example in a quick close.
                        clientes.Add(IdReal, InfoClienteActual);

                        NuevaConexion?.Invoke(IdReal);

                        InfoClienteActual.thread.Start(IdReal);
                    }
                }
                catch (ThreadAbortException)
                {
                    tcpLsn.Stop();
                }
                catch (Exception ex)
                {
                    // Other failures, such as the exception thrown when CerrarTodo stops the
                    // listener, are logged, and the loop goes back to check VamosACerrar.
                    Logger.LogException(GetType(), ex, true);
                }
                finally
                {
                   
                }

            }
        }

        /// <summary>
        /// Body of each client's thread. Normally it makes one pass: it reads until the peer
        /// closes, delivers the collected text, and removes the client. A failed Receive on a
        /// still-connected socket causes another pass.
        /// </summary>
        private void LeerSocket(object IdClienteActual)
        {
            IPEndPoint ipIdClienteActual = null;
            byte[] buffer;
            InfoDeUnCliente infoClienteActual;
            int iNumBytesLeidos = 0;
            bool terminar = false;

            try
            {
                ipIdClienteActual = (IPEndPoint)IdClienteActual;
                lock (locker)
                {
                    // The entry is copied out because InfoDeUnCliente is a struct; changes to the
                    // copy are written back under the lock.
                    infoClienteActual = clientes[ipIdClienteActual];
                }

                while (!terminar)
                {
                    if (infoClienteActual.socket.Connected)
                    {
                        buffer = new byte[32 * 1024];

                        try
                        {
                            string bufferData = "";
                            bool hasData = false;
                            iNumBytesLeidos = infoClienteActual.socket.Receive(buffer, buffer.Length, SocketFlags.None);

                            // Receive keeps blocking and appending until it returns zero, which
                            // happens when the peer shuts down sending. For example, chunks AB
                            // then CD followed by a close give bufferData ABCD, one
                            // DatosRecibidos(ABCD) and then ConexionTerminada.
                            while (iNumBytesLeidos > 0) //Hay valores en el buffer, hay comunicación
                            {
                                hasData = true;
                                bufferData += System.Text.Encoding.ASCII.GetString(buffer).Substring(0, iNumBytesLeidos);

                                infoClienteActual.UltimosDatosRecibidos = bufferData;
                                lock (locker)
                                {
                                    // The write-back means UltimosDatosRecibidos in the table
                                    // always holds the text accumulated so far, not just the last
                                    // chunk.
                                    clientes[ipIdClienteActual] = infoClienteActual;
                                }

                                iNumBytesLeidos = infoClienteActual.socket.Receive(buffer, buffer.Length, SocketFlags.None);
                            } //Fin del while dentro del try

                            // If the peer closed without sending anything, only ConexionTerminada
                            // is raised.
                            if (hasData) DatosRecibidos?.Invoke(ipIdClienteActual, bufferData);
                            ConexionTerminada?.Invoke(ipIdClienteActual);
                            terminar = true;
                        }
                        catch (Exception ex) /*Catch de infoClienteActual.socket.Receive(buffer)*/
                        {
                            //Desconexión del cliente
                            EscribirEvento(" SocketServer.LeerSocket " + Environment.NewLine +
                                " - IPEndPoint = " + ipIdClienteActual.Address.ToString() + ":" + ipIdClienteActual.Port.ToString() +
                                " - Excepción = " + ex.GetType().ToString() + Environment.NewLine + 
                                " - Mensaje = " + ex.Message + Environment.NewLine +
                                " - StackTrace = " + ex.StackTrace, EventLogEntryType.Error);

                            // A disconnected or disposed socket, for example after Cerrar or
                            // CerrarTodo, ends the loop with only ConexionTerminada. Otherwise the
                            // exception is just logged and the while loop calls Receive again.
                            if (!infoClienteActual.socket.Connected || ex is ObjectDisposedException)
                            {
                                EscribirEvento(" SocketServer.LeerSocket -> NotConnected. Sending 'Conexión Terminada' event" + Environment.NewLine +
                                    "IPEndPoint = " + ipIdClienteActual.Address.ToString() + ":" + ipIdClienteActual.Port.ToString(),
                                    EventLogEntryType.Information);
                                ConexionTerminada?.Invoke(ipIdClienteActual);
                                terminar = true;
                            }

                            EscribirEvento(" - IPEndPoint = " + ipIdClienteActual.Address.ToString() + ":" + ipIdClienteActual.Port.ToString() + 
                                " SocketServer.LeerSocket -> Catch finalizado ", EventLogEntryType.Information);
                        } /*Fin del catch de infoClienteActual.socket.Receive(buffer)*/
                    }
                    else
                    {
                        //Desconexión del cliente
                        EscribirEvento(" - IPEndPoint = " + ipIdClienteActual.Address.ToString() + ":" + ipIdClienteActual.Port.ToString() +
                            " SocketServer.LeerSocket -> Entra en el else (InfoClienteActual.socket.Connected == false).",
                            EventLogEntryType.Information);

                        // The socket was already disconnected before a read, so it is closed and
                        // removed without raising an event.
                        infoClienteActual.socket.Close();
                        lock (locker)
                        {
                            clientes.Remove(ipIdClienteActual);
                        }
                        terminar = true;

                        EscribirEvento(" - IPEndPoint = " + ipIdClienteActual.Address.ToString() + ":" + ipIdClienteActual.Port.ToString() +
                            " SocketServer.LeerSocket -> Termina el else. Hemos hecho InfoclienteActual.socket.Close() y clientes.Remove(IdReal).",
                            EventLogEntryType.Information);
                    }
                } /*Fin del while*/

                // 17/5/2015 Mantis # 3520 Como nos deja de mandar la señal CloseConnection, el recolector de basura no  puede eliminar los recursos del socket y muchas
                //            veces se queda abierto (por eso no recupera la comunicación e incluso cambiarlo de puerto no hace efecto).
                //            He creado este if y el código para forzar el socket.close.
                //            Porque el close que se hace habitualmente se hace dentro del if en el buffer "0"
                if (infoClienteActual.socket != null)
                    infoClienteActual.socket.Close();

                lock (locker)
                {
                    // The ContainsKey check covers the else branch above, which may already have
                    // removed the entry.
                    if (clientes.ContainsKey(ipIdClienteActual))
                        clientes.Remove(ipIdClienteActual);
                }

                EscribirEvento(" - IPEndPoint = " + ipIdClienteActual.Address.ToString() + ":" + ipIdClienteActual.Port.ToString() + 
                    " SocketServer.LeerSocket -> El método del hilo termina correctamente",
                    EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                // Catches failures outside the receive loop, such as a missing entry at lookup. If
                // the thread argument was not an IPEndPoint, ipIdClienteActual is still null and
                // the message reports No IPEndPoint.
                EscribirEvento("LeerSocket Thread Error - " + (ipIdClienteActual == null ? "No IPEndPoint" : ipIdClienteActual.Address.ToString()) + " - " + ex.GetType().ToString() +
                    Environment.NewLine + ex.Message + " - " + ex.StackTrace, EventLogEntryType.Error);
            }
        } /*Fin del método LeerSocket*/

        private void CerrarThread(IPEndPoint IdCliente)
        {
            if (clientes.Keys.Contains(IdCliente))
            {
                var info = clientes[IdCliente];
                try
                {
                }
                catch (Exception) //Ha estado bloqueado en una operación de E/S (como acceso a red), lo que ha generado excepción!
                {
                    if (clientes.ContainsKey(IdCliente))
                        clientes.Remove(IdCliente);
                }
            }
        }
    }
}
