/*
 * Resolves where one Galaxy panel is reached from its settings: the constructor keeps the settings
 * and fills IP and Port from the fields that match the configured communication module type.
 */
using TORDABEX.Galaxy.Common.Configurations;

namespace TORDABEX.Galaxy.Communication.Processes
{
    public class GalaxyData
    {
        private GalaxySettings settings;

        public GalaxyData(GalaxySettings settings)
        {
            this.settings = settings;

            // For RS232Directly, IP holds a serial port name and Port stays 0. A type with no case
            // leaves IP null and Port 0. ID and Name are never set here.
            switch (settings.CommunicationModuleType)
            {
                case CommunicationModuleType.Ethernet:
                    IP = settings.Ethernet_GalaxyIP;
                    Port = settings.Ethernet_ListenerPort;
                    break;

                case CommunicationModuleType.RS232Directly:
                    IP = settings.RS232_PortName;
                    break;

                case CommunicationModuleType.RS232WithSocket:
                    IP = settings.RS232_Socket_IP;
                    Port = settings.RS232_Socket_Port;
                    break;
            }
        }

        public string ID { get; set; }
        public string IP { get; set; }
        public string Name { get; set; }
        public int Port { get; set; }
    }
}
