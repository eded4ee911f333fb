using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GalaxyPanel;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.Managers;
using TORDABEX.SIA.SIACommands;
using TORDABEX.Tests.RESTfull;
using Xunit;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;
using Integration = TORDABEX.Galaxy.Communication.Integration;

namespace TORDABEX.Tests.Galaxy
{
    /// <summary>The example's way: a panel record connected through Integration, driven through the manager.</summary>
    public class GalaxiesManagerTests : IDisposable
    {
        private static int lastId = 100;
        private readonly Panel panel = new Panel("112233", "1234") { Log = _ => { } };
        private readonly IGalaxiesManager manager = GalaxiesManager.Instance;

        /// <summary>Connects a Galaxy 500 record with a new id, over Ethernet or (port given) through the gateway at port.</summary>
        private static string Connect(int clientPort, int gatewayPort = 0, string pin = "112233")
        {
            var record = new Integration.GalaxyPanel
            {
                Id = ++lastId,
                ModelCode = GalaxyModelCodes.Galaxy500,
                ProtocolPIN = pin,
                CommunicationModuleType = gatewayPort == 0 ? CommunicationModuleType.Ethernet : CommunicationModuleType.RS232WithSocket,
                Ethernet_GalaxyIP = "127.0.0.1",
                Ethernet_ClientPort = clientPort,
                Ethernet_ListenerPort = APITests.FreePort(),
                RS232_PortName = "COM1",
                RS232_Socket_IP = "127.0.0.1",
                RS232_Socket_Port = gatewayPort,
                RS232_Socket_ReadTimeout_InMilliseconds = 100,
            };
            Integration.Galaxy.Instance.ConnectGalaxy(record);
            return record.Id.ToString();
        }

        private void CommandsChangeThePanelAndTheReadsShowIt(string id)
        {
            Assert.True(manager.SendCommandToGroup(id, GroupCommands.Set, out CommandState state, "A2"));
            Assert.Equal(CommandState.Ok, state);
            Assert.True(manager.GetStatusOfGroup(id, "A2", out GroupStates group));
            Assert.Equal(GroupStates.Set, group);
            Assert.True(manager.SendCommandToGroup(id, GroupCommands.Unset, out state, "A2"));
            Assert.True(manager.GetStatusOfGroups(id, out SortedList<int, GroupStates> groups));
            Assert.Equal(32, groups.Count(g => g.Value == GroupStates.Unset));
            Assert.True(manager.SendCommandToGroup(id, GroupCommands.Reset, out state));

            Assert.True(manager.SendCommandToZone(id, ZoneCommands.Omit, "1011", out state));
            Assert.True(manager.GetStatusOfZone(id, "1011", out ZoneStates_OpenClose open, out ZoneStates_OmittedNotomitted omitted));
            Assert.Equal((ZoneStates_OpenClose.Closed, ZoneStates_OmittedNotomitted.Omitted), (open, omitted));
            panel.SetZoneOpen(504, true);
            Assert.True(manager.GetStatusOfZones(id, GalaxyModel.GetModel(GalaxyModelCodes.Galaxy500), out var zones));
            Assert.Equal(504, zones.Count);
            Assert.Equal(new[] { "1011", "4148" }, zones.Where(z => z.Value.Item1 == ZoneStates_OpenClose.Open || z.Value.Item2 == ZoneStates_OmittedNotomitted.Omitted).Select(z => z.Key));
            Assert.Equal(ZoneStates_OpenClose.Open, zones["4148"].Item1);
            Assert.True(manager.SendCommandToZone(id, ZoneCommands.Unomit, "1011", out state));
            Assert.True(manager.GetStatusOfZone(id, "1011", out open, out omitted));
            Assert.Equal(ZoneStates_OmittedNotomitted.Notomitted, omitted);

            Assert.True(manager.SendCommandToOutput(id, OuputCommands.On, "1014", out state));
            Assert.True(manager.GetStatusOfOutput(id, "1014", out OuputStates output, out _));
            Assert.Equal(OuputStates.On, output);
            Assert.True(manager.GetStatusOfOutputs(id, out SortedList<int, OuputStates> outputs, out _));
            Assert.Equal(new[] { 8 }, outputs.Where(o => o.Value == OuputStates.On).Select(o => o.Key));
            Assert.True(manager.SendCommandToOutput(id, OuputCommands.Off, "1014", out state));
            Assert.True(manager.GetStatusOfOutput(id, "1014", out output, out _));
            Assert.Equal(OuputStates.OffOrDontApply, output);
        }

        [Fact]
        public void CommandsAndStatusReadsOverEthernet()
        {
            panel.StartEthernet(0, 0);
            CommandsChangeThePanelAndTheReadsShowIt(Connect(panel.Port));
        }

        [Fact]
        public void CommandsAndStatusReadsThroughTheRS232Gateway()
        {
            panel.StartGateway(0);
            CommandsChangeThePanelAndTheReadsShowIt(Connect(0, panel.Port));
        }

        [Fact]
        public void ThePanelsDateVersionEventsReadinessAndRawRequestsReturnItsAnswer()
        {
            panel.StartEthernet(0, APITests.FreePort());
            string id = Connect(panel.Port);
            string Answer(Handshake reply) => reply[HandshakeStep.E__Receive_ControlExtendAckOrNack].Item1.DataAsString;

            Assert.True(manager.GetDateTime(id, out Handshake handshake));
            Assert.Matches(@"^T\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", Answer(handshake));
            Assert.True(manager.GetPanelVersion(id, out handshake));
            Assert.Equal("VGalaxyPanel stand-in 1.0", Answer(handshake));
            panel.SendEvent('N', "ri1/BA1001", "");
            Assert.True(manager.GetEventUpdate(id, "1", out handshake));
            Assert.Equal("E1ri1/BA1001", Answer(handshake));
            panel.SetZoneOpen(3, true);
            Assert.True(manager.GetGroupsReadyToSet(id, out handshake));
            Assert.Equal("R" + new string('0', 32), Answer(handshake));
            // Set while a zone is open: the panel rejects it.
            Assert.False(manager.SendRawMessage(id, "CSA", out handshake));
            Assert.Equal('9', (char)handshake[HandshakeStep.E__Receive_ControlExtendAckOrNack].Item1.BlockCode);
        }

        [Fact]
        public void ACommandToAnUnknownPanelReturnsFalseWithNoResult()
        {
            Assert.False(manager.SendCommandToGroup("no-such-panel", GroupCommands.Set, out CommandState state, "A1"));
            Assert.Equal(CommandState.NoResult, state);
            Assert.False(manager.SendCommandToOutput("no-such-panel", OuputCommands.On, "1001", out state));
            Assert.Equal(CommandState.NoResult, state);
        }

        [Fact]
        public void APanelThatRefusesThePinTakesNoCommand()
        {
            panel.StartEthernet(0, 0);
            string id = Connect(panel.Port, pin: "000000");
            Assert.False(manager.SendCommandToGroup(id, GroupCommands.Set, out CommandState state, "A1"));
            Assert.Equal(CommandState.NoResult, state);
            Assert.False(manager.GetStatusOfGroups(id, out _));
            Assert.StartsWith("groups 0000", panel.State());
        }

        [Fact]
        public void ACommandThePanelRejectsReturnsRejected()
        {
            panel.StartEthernet(0, 0);
            string id = Connect(panel.Port);
            panel.SetZoneOpen(1, true);
            Assert.False(manager.SendCommandToGroup(id, GroupCommands.Set, out CommandState state, "A1"));
            Assert.Equal(CommandState.Rejected, state);
            Assert.True(manager.GetStatusOfGroup(id, "A1", out GroupStates group));
            Assert.Equal(GroupStates.Unset, group);
        }

        [Fact]
        public void APanelThatDoesntAnswerTimesOutWithNoResult()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string id = Connect(0, ((IPEndPoint)silent.LocalEndpoint).Port);
                Assert.False(manager.SendCommandToZone(id, ZoneCommands.Omit, "1001", out CommandState state));
                Assert.Equal(CommandState.NoResult, state);
            }
            finally
            {
                silent.Stop();
            }
        }

        public void Dispose()
        {
            manager.Stop();
            panel.Dispose();
        }
    }
}
