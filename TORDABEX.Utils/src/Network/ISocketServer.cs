using System.Net;

namespace TORDABEX.Utils.Network
{
    /// <summary>
    /// All three events identify a terminal by its remote endpoint, so handlers can match a
    /// connection, its data and its termination.
    /// </summary>
    public interface ISocketServer
    {
        int PuertoDeEscucha { get; }

        event NuevaConexionEvent NuevaConexion;
        /// <summary>
        /// Received data reaches handlers as a string, not raw bytes.
        /// </summary>
        event DatosRecibidosEvent DatosRecibidos;
        event ConexionTerminadaEvent ConexionTerminada;

        void Escuchar();
        void CerrarTodo();

    }

    #region Delegados y eventos para la clase SocketServer
    /// <summary>
    /// Evento producido cuando llega una nueva conexión
    /// </summary>
    /// <param name="IdTerminal">Identificador del terminal</param>
    public delegate void NuevaConexionEvent(IPEndPoint IdTerminal);
    /// <summary>
    /// Evento producido cuando se recibe información nueva
    /// </summary>
    /// <param name="IdTerminal">Identificador del terminal</param>
    /// <param name="datos">Datos que se reciben desde el terminal</param>
    public delegate void DatosRecibidosEvent(IPEndPoint IdTerminal, string datos);

    /// <summary>
    /// Evento producido cuando se termina una conexión
    /// </summary>
    /// <param name="IdTerminal">Identificador del terminal</param>
    public delegate void ConexionTerminadaEvent(IPEndPoint IdTerminal);
    #endregion
}
