using System.Net.Sockets;
using System.Threading;

namespace TORDABEX.Utils.Network
{
    /// <summary>
    /// Estructura donde guardar la información de un cliente
    /// </summary>
    internal struct InfoDeUnCliente
    {
        /// <summary>
        /// Because this is a struct, a modified copy must be stored back to keep its changes.
        /// </summary>
        public Socket socket;
        public Thread thread;
        public string UltimosDatosRecibidos;
    }
}
