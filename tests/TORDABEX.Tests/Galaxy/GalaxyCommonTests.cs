using System.Collections.Generic;
using System.IO.Ports;
using TORDABEX.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Common.Definitions;
using TORDABEX.SIA.SIACommands;
using Xunit;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;

namespace TORDABEX.Tests.Galaxy
{
    public class GalaxyCommonTests
    {
        [Fact]
        public void SettingsAreReadFromThePanelsKeysAndAMissingKeyKeepsItsDefault()
        {
            var values = new Dictionary<string, string>
            {
                { "Id", "panel-7" }, { "COMMUNICATION_MODULE", "RS232WithSocket" }, { "MODEL_CODE", "Flex20" },
                { "PROTOCOL_PIN", "112233" }, { "IsOutputsStartIn000", "true" }, { "GALAXY_IP", "127.0.0.1" },
                { "LISTENER_PORT", "9200" }, { "CLIENT_PORT", "9201" }, { "COM_PORT", "COM4" }, { "COM_BAUDRATE", "19200" },
                { "COM_PARITY", "Even" }, { "COM_DATABITS", "7" }, { "COM_STOPBITS", "Two" }, { "COM_HANDSHAKE", "XOnXOff" },
                { "COM_READ_TIMEOUT_IN_MILLISECONDS", "300" }, { "COM_WRITE_TIMEOUT_IN_MILLISECONDS", "400" },
                { "SOCKET_IP", "127.0.0.2" }, { "SOCKET_PORT", "9202" }, { "SOCKET_READ_TIMEOUT_IN_MILLISECONDS", "500" },
                { "CHANNEL", "Flex20" },
            };
            // Keys are the names a panel record stores them under, not the property names.
            GalaxySettings full = GalaxySettings.From(values);

            Assert.Equal("panel-7", full.GalaxyId);
            Assert.Equal(CommunicationModuleType.RS232WithSocket, full.CommunicationModuleType);
            Assert.Equal(GalaxyModelCodes.Flex20, full.ModelCode);
            Assert.Equal("112233", full.ProtocolPIN);
            // IsOutputsStartIn000 is read into SwithRIO.
            Assert.True(full.SwithRIO);
            Assert.Equal(("127.0.0.1", 9200, 9201), (full.Ethernet_GalaxyIP, full.Ethernet_ListenerPort, full.Ethernet_ClientPort));
            Assert.Equal(("COM4", 19200, Parity.Even, 7, StopBits.Two, Handshake.XOnXOff, 300, 400),
                (full.RS232_PortName, full.RS232_BaudRate, full.RS232_Parity, full.RS232_Databits, full.RS232_StopBits,
                 full.RS232_Handshake, full.RS232_Com_ReadTimeout_InMilliseconds, full.RS232_Com_WriteTimeout_InMilliseconds));
            Assert.Equal(("127.0.0.2", 9202, 500), (full.RS232_Socket_IP, full.RS232_Socket_Port, full.RS232_Socket_ReadTimeout_InMilliseconds));

            // A removed key and a key with a null value both fall back to Default; the keys that
            // are still there are still read.
            values.Remove("LISTENER_PORT");
            values["PROTOCOL_PIN"] = null;                                   // as a panel record without a PIN writes it
            GalaxySettings missing = GalaxySettings.From(values);
            Assert.Equal(GalaxySettings.Default.Ethernet_ListenerPort, missing.Ethernet_ListenerPort);
            Assert.Equal(GalaxySettings.Default.ProtocolPIN, missing.ProtocolPIN);
            Assert.Equal(9201, missing.Ethernet_ClientPort);
        }

        [Fact]
        public void ZoneAndOutputIdsConvertToThePanelsNumbers()
        {
            IGalaxyModel flex = GalaxyModel.GetModel(GalaxyModelCodes.Flex20);
            // The numbers below fit eight zones and four outputs for each tens digit of the id.
            // Zone 1021: 2 × 8 + 1 = 17. Output 1014: 1 × 4 + 4 = 8.
            Assert.Equal(24, flex.GetZones().Count);
            Assert.Equal(12, flex.GetOutputs().Count);
            Assert.Equal(1, flex.ConvertZoneIdToNumber("1001", false));
            Assert.Equal(17, flex.ConvertZoneIdToNumber("1021", false));
            Assert.Equal(16, flex.ConvertZoneIdToNumber("1021", true));      // the panel counts from 0
            Assert.Equal(8, flex.ConvertOutputIdToNumber("1014", false));
            // An id outside the model gives 0, not an error.
            Assert.Equal(0, flex.ConvertZoneIdToNumber("1031", false));      // not on this model

            // A model can be looked up by its name string as well as by its code.
            IGalaxyModel dimension = GalaxyModel.GetModel("Galaxy500");
            Assert.Equal(504, dimension.GetZones().Count);
            // The list is 0-based: index 127 is the 128th zone, the last one under 1xxx, which has
            // 16 tens of 8 zones.
            Assert.Equal("1158", dimension.GetZones()[127]);
            Assert.Equal(129, dimension.ConvertZoneIdToNumber("2001", false));
            Assert.Equal(65, dimension.ConvertOutputIdToNumber("2001", false));
            // Outputs: each thousand holds 64. 4144 gives 3 × 64 + 14 × 4 + 4 = 252.
            Assert.Equal(252, dimension.ConvertOutputIdToNumber("4144", false));
        }

        [Fact]
        public void IconKeysForGroupStatesAndZoneAlarmsAreNamedAfterThem()
        {
            // An icon key is the UID of "<name>_icon".
            Assert.Equal(Globals.GetUIDFromString("Group_Set_icon"), GalaxyMonitorCommonDefinitions.Icons.GetIconKey(GroupStates.Set));
            Assert.Equal(GalaxyMonitorCommonDefinitions.Icons.Group_Partialset, GalaxyMonitorCommonDefinitions.Icons.GetIconKey(GroupStates.Partialset));
            Assert.NotEqual(GalaxyMonitorCommonDefinitions.Icons.Group_Set, GalaxyMonitorCommonDefinitions.Icons.Group_Unset);

            // The zone type picks the icon family: Departamental_de_Auditiva gives GlassBreak,
            // Perímetrica gives SeismicDetector.
            Assert.Equal(Globals.GetUIDFromString("Zone_GlassBreak_Alarm_icon"),
                GalaxyMonitorCommonDefinitions.Icons.GetIconKey(ZoneAlarmStatus.Alarm, ZoneType.Departamental_de_Auditiva));
            Assert.Equal(Globals.GetUIDFromString("Zone_SeismicDetector_Solved_icon"),
                GalaxyMonitorCommonDefinitions.Icons.GetIconKey(ZoneAlarmStatus.Solved, ZoneType.Perímetrica));
            // Omitted wins over Open; only a zone that is not omitted shows the Open icon.
            Assert.Equal(Globals.GetUIDFromString("Zone_Volume_Omitted_icon"),
                GalaxyMonitorCommonDefinitions.Icons.GetIconKey(ZoneStates_OmittedNotomitted.Omitted, ZoneStates_OpenClose.Open, ZoneType.Departamental_de_Volume));
            Assert.Equal(Globals.GetUIDFromString("Zone_Volume_Open_icon"),
                GalaxyMonitorCommonDefinitions.Icons.GetIconKey(ZoneStates_OmittedNotomitted.Notomitted, ZoneStates_OpenClose.Open, ZoneType.Departamental_de_Volume));
        }

        [Fact]
        public void OnlyKnownSIAEventsAreRaised()
        {
            // The check is case-sensitive: "Xe" is known but "XE" is not.
            Assert.True(GalaxyEventTypes.HasToSendEvent("BA"));
            Assert.True(GalaxyEventTypes.HasToSendEvent("Xe"));
            Assert.False(GalaxyEventTypes.HasToSendEvent("XE"));
            Assert.False(GalaxyEventTypes.HasToSendEvent("12"));
            // null gives false rather than throwing.
            Assert.False(GalaxyEventTypes.HasToSendEvent(null));
        }
    }
}
