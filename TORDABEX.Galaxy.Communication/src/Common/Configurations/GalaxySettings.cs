using System;
using System.Collections.Generic;
using System.IO.Ports;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;

namespace TORDABEX.Galaxy.Common.Configurations
{
    /// <summary>How the program reaches a panel.</summary>
    public enum CommunicationModuleType
    {
        Ethernet,
        RS232Directly,
        /// <summary>RS232 through a TCP gateway.</summary>
        RS232WithSocket,
    }

    /// <summary>The detector behind a zone, which chooses its map icons.</summary>
    public enum ZoneType
    {
        Departamental_de_Volume,
        Departamental_de_Auditiva,
        Departamental_de_Contato,
        Departamental_de_Pânico,
        Perímetrica,
    }

    /// <summary>Names of the properties of the panel, zone, group and output items and of the panel settings.</summary>
    public enum GalaxyItemPropertiesKeys
    {
        Id,
        Address,
        ZoneType,
        ModelType,
        IsOutputsStartIn000,
        COMMUNICATION_MODULE,
        GALAXY_IP,
        LISTENER_PORT,
        CLIENT_PORT,
        COM_PORT,
        COM_BAUDRATE,
        COM_PARITY,
        COM_DATABITS,
        COM_STOPBITS,
        COM_HANDSHAKE,
        COM_READ_TIMEOUT_IN_MILLISECONDS,
        COM_WRITE_TIMEOUT_IN_MILLISECONDS,
        SOCKET_IP,
        SOCKET_PORT,
        SOCKET_READ_TIMEOUT_IN_MILLISECONDS,
        SOCKET_WRITE_TIMEOUT_IN_MILLISECONDS,
        PROTOCOL_PIN,
        MODEL_CODE,
        CHANNEL,
        ACTIVATE_INSTANTANEOUS_MAP,
        READ_STATUS_INTERVAL_ATTEMPT,
        READ_VAS_STATUS_INTERVAL_ATTEMPT,
        READ_STATUS_AFTER_CONTROL_ATTEMPT_INTERVAL,
        CONNECT_GALAXY_ON_INIT,
        SET_CLOCK_ON_CONNECTION,
    }

    /// <summary>
    /// The settings of one panel link, and in Default those that all links share (formats of the
    /// events' texts and developer switches).
    /// </summary>
    public class GalaxySettings
    {
        public static GalaxySettings Default { get; } = new GalaxySettings();

        /// <summary>The panel's id, under which the manager keeps its link.</summary>
        public string GalaxyId { get; set; }
        public CommunicationModuleType CommunicationModuleType { get; set; }
        public GalaxyModelCodes ModelCode { get; set; }
        public string ProtocolPIN { get; set; } = "543210";
        /// <summary>The panel numbers its zones and outputs from 0 instead of 1.</summary>
        public bool SwithRIO { get; set; }

        public string Ethernet_GalaxyIP { get; set; }
        /// <summary>Where this program listens for the panel's events.</summary>
        public int Ethernet_ListenerPort { get; set; } = 10002;
        /// <summary>Where the panel takes commands.</summary>
        public int Ethernet_ClientPort { get; set; } = 10001;

        public string RS232_PortName { get; set; } = "COM1";
        public int RS232_BaudRate { get; set; } = 9600;
        public Parity RS232_Parity { get; set; } = Parity.None;
        public int RS232_Databits { get; set; } = 8;
        public StopBits RS232_StopBits { get; set; } = StopBits.One;
        public Handshake RS232_Handshake { get; set; } = Handshake.None;
        public int RS232_Com_ReadTimeout_InMilliseconds { get; set; } = 2000;
        public int RS232_Com_WriteTimeout_InMilliseconds { get; set; } = 2000;

        public string RS232_Socket_IP { get; set; }
        public int RS232_Socket_Port { get; set; }
        public int RS232_Socket_ReadTimeout_InMilliseconds { get; set; } = 2000;

        /// <summary>0 panel id, 1 panel name, 2 event code, 3 SIA event, 4 group, 5 zone, 6 user, 7 descriptor, 8 block code, 9 command and data.</summary>
        public string CustomTagFormat_ForSIAMessage { get; set; } = "Galaxy={0};Event={2};Group={4};Zone={5};User={6};Descriptor={7}";
        /// <summary>0 item name, 1 its address.</summary>
        public string CustomTagFormat_ForSourceMessageDescription { get; set; } = "{0} ({1})";
        /// <summary>0 panel id, 1 panel name, 2 time.</summary>
        public string CustomTagFormat_ForGalaxyDisconnected { get; set; } = "Galaxy={0};Name={1};Disconnected={2}";

        /// <summary>Without news from the panel for this long, its disconnection is raised.</summary>
        public TimeSpan DevMode_CheckGalaxyConnectionInterval { get; set; } = TimeSpan.FromMinutes(5);
        /// <summary>Writes each event handshake to a file in DevMode_MessagesFolder.</summary>
        public bool DevMode_Enable { get; set; }
        public string DevMode_MessagesFolder { get; set; } = "GalaxyMessages";
        public bool DevMode_IncludeIPCheckListener { get; set; }
        public int DevMode_MaxFailedRequestAttemptsBeforeLog { get; set; } = 10;
        /// <summary>Zone numbers that start with it are the panel's own, raised on the panel item.</summary>
        public string DevMode_PrefixForInternalZoneNumber { get; set; } = "000";
        public bool DevMode_SendParentItemIfCantFindChildItem { get; set; }
        public bool DevMode_UpdateStatusOfZones_OneByOne { get; set; }

        /// <summary>
        /// The settings of a panel from its properties by GalaxyItemPropertiesKeys name; a key that is
        /// missing or empty keeps its default.
        /// </summary>
        public static GalaxySettings From(IDictionary<string, string> values)
        {
            var settings = new GalaxySettings();
            T Read<T>(GalaxyItemPropertiesKeys key, T current, Func<string, T> parse) =>
                values.TryGetValue(key.ToString(), out string text) && !string.IsNullOrEmpty(text) ? parse(text) : current;
            TEnum ParseEnum<TEnum>(string text) => (TEnum)Enum.Parse(typeof(TEnum), text, true);

            settings.GalaxyId = Read(GalaxyItemPropertiesKeys.Id, settings.GalaxyId, t => t);
            settings.CommunicationModuleType = Read(GalaxyItemPropertiesKeys.COMMUNICATION_MODULE, settings.CommunicationModuleType, ParseEnum<CommunicationModuleType>);
            settings.ModelCode = Read(GalaxyItemPropertiesKeys.MODEL_CODE, settings.ModelCode, ParseEnum<GalaxyModelCodes>);
            settings.ProtocolPIN = Read(GalaxyItemPropertiesKeys.PROTOCOL_PIN, settings.ProtocolPIN, t => t);
            // The same switch that the outputs' numbering reads from the panel item.
            settings.SwithRIO = Read(GalaxyItemPropertiesKeys.IsOutputsStartIn000, settings.SwithRIO, bool.Parse);
            settings.Ethernet_GalaxyIP = Read(GalaxyItemPropertiesKeys.GALAXY_IP, settings.Ethernet_GalaxyIP, t => t);
            settings.Ethernet_ListenerPort = Read(GalaxyItemPropertiesKeys.LISTENER_PORT, settings.Ethernet_ListenerPort, int.Parse);
            settings.Ethernet_ClientPort = Read(GalaxyItemPropertiesKeys.CLIENT_PORT, settings.Ethernet_ClientPort, int.Parse);
            settings.RS232_PortName = Read(GalaxyItemPropertiesKeys.COM_PORT, settings.RS232_PortName, t => t);
            settings.RS232_BaudRate = Read(GalaxyItemPropertiesKeys.COM_BAUDRATE, settings.RS232_BaudRate, int.Parse);
            settings.RS232_Parity = Read(GalaxyItemPropertiesKeys.COM_PARITY, settings.RS232_Parity, ParseEnum<Parity>);
            settings.RS232_Databits = Read(GalaxyItemPropertiesKeys.COM_DATABITS, settings.RS232_Databits, int.Parse);
            settings.RS232_StopBits = Read(GalaxyItemPropertiesKeys.COM_STOPBITS, settings.RS232_StopBits, ParseEnum<StopBits>);
            settings.RS232_Handshake = Read(GalaxyItemPropertiesKeys.COM_HANDSHAKE, settings.RS232_Handshake, ParseEnum<Handshake>);
            settings.RS232_Com_ReadTimeout_InMilliseconds = Read(GalaxyItemPropertiesKeys.COM_READ_TIMEOUT_IN_MILLISECONDS, settings.RS232_Com_ReadTimeout_InMilliseconds, int.Parse);
            settings.RS232_Com_WriteTimeout_InMilliseconds = Read(GalaxyItemPropertiesKeys.COM_WRITE_TIMEOUT_IN_MILLISECONDS, settings.RS232_Com_WriteTimeout_InMilliseconds, int.Parse);
            settings.RS232_Socket_IP = Read(GalaxyItemPropertiesKeys.SOCKET_IP, settings.RS232_Socket_IP, t => t);
            settings.RS232_Socket_Port = Read(GalaxyItemPropertiesKeys.SOCKET_PORT, settings.RS232_Socket_Port, int.Parse);
            settings.RS232_Socket_ReadTimeout_InMilliseconds = Read(GalaxyItemPropertiesKeys.SOCKET_READ_TIMEOUT_IN_MILLISECONDS, settings.RS232_Socket_ReadTimeout_InMilliseconds, int.Parse);
            return settings;
        }
    }
}
