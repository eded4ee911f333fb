/*
 * Builds a connection for one alarm panel from a GalaxyPanel's configuration. The singleton Galaxy
 * copies the panel's fields into a dictionary keyed by GalaxyItemPropertiesKeys names, turns that
 * into GalaxySettings, and passes it to GalaxiesManager.StartGalaxy. It then logs whether the
 * start succeeded. GalaxyPanel is a plain property holder for the Ethernet and RS232 parameters,
 * the model data and the selected zones, groups and outputs.
 */
using System.Collections.Generic;
using System.IO.Ports;

using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.Managers;

namespace TORDABEX.Galaxy.Communication.Integration
{
    public class Galaxy
    {
        /// <summary>
        /// Created once, when the type is first used; the private constructor below stops any other
        /// instance from being made.
        /// </summary>
        private static readonly Galaxy instance = new Galaxy();
        public static Galaxy Instance => instance;
        /// <summary>
        /// Replaced on every ConnectGalaxy call, so it holds only the settings of the most recent
        /// panel; nothing else in this class reads it.
        /// </summary>
        private GalaxySettings settings;
        private Galaxy() { }
        /// <summary>
        /// The panel must not be null, or SetGalaxySettings throws a NullReferenceException on its
        /// first property read. Calling this again for another panel starts that panel through the
        /// manager as well.
        /// </summary>
        public void ConnectGalaxy(GalaxyPanel gp)
        {
            Dictionary<string, string> galaxySettingsDict = SetGalaxySettings(gp);
            settings = GalaxySettings.From(galaxySettingsDict);
            string _error;
            // Only the success flag is logged; the error text returned through _error is not used
            // here.
            bool isConnected = GalaxiesManager.Instance.StartGalaxy(settings, out _error);
            Logger.LogDebug(LoggerDefinitions.LogSources.GALAXY, "Manager initialize?" + isConnected);
        }
        /// <summary>
        /// Each key is an enum member name from ToString(), added once. Dictionary.Add throws
        /// ArgumentException on a repeated key, so any new entry must use a key not already added.
        /// Both the Ethernet and the RS232 entries are written whatever CommunicationModuleType
        /// holds.
        /// </summary>
        private Dictionary<string, string> SetGalaxySettings(GalaxyPanel gp)
        {
            Dictionary<string, string> galaxySettingsDict = new Dictionary<string, string>();

            // The manager keeps the panel's link under its id.
            galaxySettingsDict.Add(GalaxyItemPropertiesKeys.Id.ToString(), gp.Id.ToString());
            // bool.ToString() gives "True" or "False", with a capital first letter.
            galaxySettingsDict.Add(GalaxyItemPropertiesKeys.IsOutputsStartIn000.ToString(), gp.SwithRIO.ToString());
            GalaxyItemPropertiesKeys key = GalaxyItemPropertiesKeys.COMMUNICATION_MODULE;
            // An enum's ToString() gives the member name, not its numeric value; the same holds
            // for Parity, StopBits and Handshake below.
            galaxySettingsDict.Add(key.ToString(), gp.CommunicationModuleType.ToString());
            key = GalaxyItemPropertiesKeys.GALAXY_IP;
            // Strings are stored as they are, so a null IP or port name becomes a null value,
            // which Dictionary allows.
            galaxySettingsDict.Add(key.ToString(), gp.Ethernet_GalaxyIP);
            key = GalaxyItemPropertiesKeys.LISTENER_PORT;
            // Integers are stored as decimal text, for example a port of 4000 becomes "4000".
            galaxySettingsDict.Add(key.ToString(), gp.Ethernet_ListenerPort.ToString());
            key = GalaxyItemPropertiesKeys.CLIENT_PORT;
            galaxySettingsDict.Add(key.ToString(), gp.Ethernet_ClientPort.ToString());
            key = GalaxyItemPropertiesKeys.COM_PORT;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_PortName);
            key = GalaxyItemPropertiesKeys.COM_BAUDRATE;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_BaudRate.ToString());
            key = GalaxyItemPropertiesKeys.COM_PARITY;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_Parity.ToString());
            key = GalaxyItemPropertiesKeys.COM_DATABITS;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_Databits.ToString());
            key = GalaxyItemPropertiesKeys.COM_STOPBITS;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_StopBits.ToString());
            key = GalaxyItemPropertiesKeys.COM_HANDSHAKE;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_Handshake.ToString());
            key = GalaxyItemPropertiesKeys.COM_READ_TIMEOUT_IN_MILLISECONDS;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_Com_ReadTimeout_InMilliseconds.ToString());
            key = GalaxyItemPropertiesKeys.COM_WRITE_TIMEOUT_IN_MILLISECONDS;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_Com_WriteTimeout_InMilliseconds.ToString());
            key = GalaxyItemPropertiesKeys.SOCKET_IP;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_Socket_IP);
            key = GalaxyItemPropertiesKeys.SOCKET_PORT;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_Socket_Port.ToString());
            key = GalaxyItemPropertiesKeys.SOCKET_READ_TIMEOUT_IN_MILLISECONDS;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_Socket_ReadTimeout_InMilliseconds.ToString());
            key = GalaxyItemPropertiesKeys.SOCKET_WRITE_TIMEOUT_IN_MILLISECONDS;
            galaxySettingsDict.Add(key.ToString(), gp.RS232_Socket_WriteTimeout_InMilliseconds.ToString());

            key = GalaxyItemPropertiesKeys.PROTOCOL_PIN;
            galaxySettingsDict.Add(key.ToString(), gp.ProtocolPIN);
            key = GalaxyItemPropertiesKeys.MODEL_CODE;
            galaxySettingsDict.Add(key.ToString(), gp.ModelCode.ToString());
            key = GalaxyItemPropertiesKeys.CHANNEL;
            galaxySettingsDict.Add(key.ToString(), gp.ModelCode.ToString());

            // The entries from here to the end are fixed literals, the same for every panel and
            // not read from gp.
            key = GalaxyItemPropertiesKeys.ACTIVATE_INSTANTANEOUS_MAP;
            galaxySettingsDict.Add(key.ToString(), "true");
            key = GalaxyItemPropertiesKeys.READ_STATUS_INTERVAL_ATTEMPT;
            galaxySettingsDict.Add(key.ToString(), "60000");
            key = GalaxyItemPropertiesKeys.READ_VAS_STATUS_INTERVAL_ATTEMPT;
            galaxySettingsDict.Add(key.ToString(), "60000");
            key = GalaxyItemPropertiesKeys.READ_STATUS_AFTER_CONTROL_ATTEMPT_INTERVAL;
            galaxySettingsDict.Add(key.ToString(), "60000");
            key = GalaxyItemPropertiesKeys.CONNECT_GALAXY_ON_INIT;
            galaxySettingsDict.Add(key.ToString(), "false");
            key = GalaxyItemPropertiesKeys.SET_CLOCK_ON_CONNECTION;
            galaxySettingsDict.Add(key.ToString(), "true");

            return galaxySettingsDict;
        }
    }
    /// <summary>
    /// SetGalaxySettings reads only the connection and model members. Name, DefaultZoneType and the
    /// selection members are not read in this file.
    /// </summary>
    public class GalaxyPanel
    {
        #region properties
        public int Id { get; set; }
        public string Name { get; set; }
        public CommunicationModuleType CommunicationModuleType { get; set; }// RS232 or TCP
        public string ProtocolPIN { get; set; }
        public GalaxyModelsConfigurations.GalaxyModelCodes ModelCode { get; set; }
        public bool SwithRIO { get; set; }
        public int DefaultZoneType { get; set; }
        public string Ethernet_GalaxyIP { get; set; }
        public int Ethernet_ListenerPort { get; set; }
        public int Ethernet_ClientPort { get; set; }
        public string RS232_PortName { get; set; }
        public int RS232_BaudRate { get; set; }
        public Parity RS232_Parity { get; set; }
        public int RS232_Databits { get; set; }
        public StopBits RS232_StopBits { get; set; }
        public Handshake RS232_Handshake { get; set; }
        public int RS232_Com_ReadTimeout_InMilliseconds { get; set; }
        public int RS232_Com_WriteTimeout_InMilliseconds { get; set; }
        public string RS232_Socket_IP { get; set; }
        public int RS232_Socket_Port { get; set; }
        public int RS232_Socket_ReadTimeout_InMilliseconds { get; set; }
        public int RS232_Socket_WriteTimeout_InMilliseconds { get; set; }
        /// <summary>
        /// These lists have no initializer, so they stay null until a caller assigns them.
        /// </summary>
        public List<string> SelectedZones { get; set; }
        public List<string> SelectedGroups { get; set; }
        public List<string> SelectedOutputs { get; set; }
        public string SelectedZonesNames { get; set; }
        public string SelectedGroupsNames { get; set; }
        public string SelectedOutputsNames { get; set; }

        #endregion

    }
}
