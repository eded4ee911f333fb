/*
 * Drives the Galaxy panel manager against an in-process Panel from GalaxyPanel, which answers over
 * Ethernet or through an RS232 socket gateway. Connect builds an Integration.GalaxyPanel record
 * and hands it to Integration.Galaxy.Instance; its id then addresses the panel in
 * GalaxiesManager.Instance for commands and status reads. Other tests start galaxies from plug-in
 * items or from GalaxySettings directly. The static lastId gives every connection or start a new
 * id, so galaxies left in the shared singletons by earlier tests do not collide. Console output
 * and the Logger's Milestone log are captured to observe events and listener activity, and Dispose
 * stops the manager and the panel after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using GalaxyPanel;
using TORDABEX.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.Managers;
using TORDABEX.SIA.SIACommands;
using TORDABEX.Tests.RESTfull;
using VideoOS.Platform;
using Xunit;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;
using Integration = TORDABEX.Galaxy.Communication.Integration;

namespace TORDABEX.Tests.Galaxy
{
    /// <summary>The example's way: a panel record connected through Integration, driven through the manager.</summary>
    public class GalaxiesManagerTests : IDisposable
    {
        /// <summary>
        /// Static and shared with GalaxyCommModulesTests through Connect. It is pre-incremented, so
        /// the first id handed out is 101.
        /// </summary>
        private static int lastId = 100;
        /// <summary>
        /// The PIN "112233" matches Connect's default. Log discards the panel's own log lines.
        /// </summary>
        private readonly Panel panel = new Panel("112233", "1234") { Log = _ => { } };
        /// <summary>
        /// The manager is a singleton shared by all tests, and Dispose stops it after each one.
        /// </summary>
        private readonly IGalaxiesManager manager = GalaxiesManager.Instance;

        /// <summary>
        /// Connects a panel record (a Galaxy 500 unless model is given) with a new id through Integration, as the example
        /// does, over Ethernet or (port given) through the gateway at gatewayPort; no serial port name, as neither uses it.
        /// </summary>
        internal static string Connect(int clientPort, int gatewayPort = 0, string pin = "112233", GalaxyModelCodes model = GalaxyModelCodes.Galaxy500, int listenerPort = 0)
        {
            var record = new Integration.GalaxyPanel
            {
                Id = ++lastId,
                ModelCode = model,
                ProtocolPIN = pin,
                CommunicationModuleType = gatewayPort == 0 ? CommunicationModuleType.Ethernet : CommunicationModuleType.RS232WithSocket,
                Ethernet_GalaxyIP = "127.0.0.1",
                Ethernet_ClientPort = clientPort,
                Ethernet_ListenerPort = listenerPort == 0 ? APITests.FreePort() : listenerPort,
                RS232_Socket_IP = "127.0.0.1",
                RS232_Socket_Port = gatewayPort,
                RS232_Socket_ReadTimeout_InMilliseconds = 100,
            };
            Integration.Galaxy.Instance.ConnectGalaxy(record);
            // The id is returned as a string because the manager's methods take it in that form.
            return record.Id.ToString();
        }

        /// <summary>
        /// The same round of commands and reads runs over both transports. Each change is made
        /// through the manager or the panel and then read back through the manager.
        /// </summary>
        private void CommandsChangeThePanelAndTheReadsShowIt(string id)
        {
            // Setting group A2 must succeed with CommandState.Ok and then read back as Set.
            Assert.True(manager.SendCommandToGroup(id, GroupCommands.Set, out CommandState state, "A2"));
            Assert.Equal(CommandState.Ok, state);
            Assert.True(manager.GetStatusOfGroup(id, "A2", out GroupStates group));
            Assert.Equal(GroupStates.Set, group);
            Assert.True(manager.SendCommandToGroup(id, GroupCommands.Unset, out state, "A2"));
            // After Unset, the read of all groups must count exactly 32 as Unset.
            Assert.True(manager.GetStatusOfGroups(id, out SortedList<int, GroupStates> groups));
            Assert.Equal(32, groups.Count(g => g.Value == GroupStates.Unset));
            // Reset is sent without naming a group.
            Assert.True(manager.SendCommandToGroup(id, GroupCommands.Reset, out state));

            // After an Omit, zone 1011 must read back as Closed and Omitted.
            Assert.True(manager.SendCommandToZone(id, ZoneCommands.Omit, "1011", out state));
            Assert.True(manager.GetStatusOfZone(id, "1011", out ZoneStates_OpenClose open, out ZoneStates_OmittedNotomitted omitted));
            Assert.Equal((ZoneStates_OpenClose.Closed, ZoneStates_OmittedNotomitted.Omitted), (open, omitted));
            // The panel's zone 504 is opened directly. In the model-wide read it shows up as
            // address 4148, next to 1011 which is still omitted. The read holds 504 entries.
            panel.SetZoneOpen(504, true);
            Assert.True(manager.GetStatusOfZones(id, GalaxyModel.GetModel(GalaxyModelCodes.Galaxy500), out var zones));
            Assert.Equal(504, zones.Count);
            Assert.Equal(new[] { "1011", "4148" }, zones.Where(z => z.Value.Item1 == ZoneStates_OpenClose.Open || z.Value.Item2 == ZoneStates_OmittedNotomitted.Omitted).Select(z => z.Key));
            Assert.Equal(ZoneStates_OpenClose.Open, zones["4148"].Item1);
            // After Unomit, zone 1011 reads as Notomitted again.
            Assert.True(manager.SendCommandToZone(id, ZoneCommands.Unomit, "1011", out state));
            Assert.True(manager.GetStatusOfZone(id, "1011", out open, out omitted));
            Assert.Equal(ZoneStates_OmittedNotomitted.Notomitted, omitted);

            // Output 1014 switched On shows up in the list of all outputs as key 8, and is the
            // only output On. After Off it reads OffOrDontApply.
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
            // panel.Port is then the port Connect uses as the Ethernet client port.
            panel.StartEthernet(0, 0);
            CommandsChangeThePanelAndTheReadsShowIt(Connect(panel.Port));
        }

        [Fact]
        public void CommandsAndStatusReadsThroughTheRS232Gateway()
        {
            // The gateway takes the client side, so Connect gets client port 0 and panel.Port as
            // the gateway port.
            panel.StartGateway(0);
            CommandsChangeThePanelAndTheReadsShowIt(Connect(0, panel.Port));
        }

        [Fact]
        public void ThePanelsDateVersionEventsReadinessAndRawRequestsReturnItsAnswer()
        {
            // The panel gets a free listener port here, which SendEvent is used with below.
            panel.StartEthernet(0, APITests.FreePort());
            string id = Connect(panel.Port);
            // Takes the data of the panel's reply at handshake step E as a string.
            string Answer(Handshake reply) => reply[HandshakeStep.E__Receive_ControlExtendAckOrNack].Item1.DataAsString;

            Assert.True(manager.GetDateTime(id, out Handshake handshake));
            // The date answer is T followed by a date and time in yyyy-MM-dd HH:mm:ss form.
            Assert.Matches(@"^T\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", Answer(handshake));
            Assert.True(manager.GetPanelVersion(id, out handshake));
            Assert.Equal("VGalaxyPanel stand-in 1.0", Answer(handshake));
            panel.SendEvent('N', "ri1/BA1001", "");
            // After the panel sends an event, the update request for "1" returns E1 followed by
            // that event's data.
            Assert.True(manager.GetEventUpdate(id, "1", out handshake));
            Assert.Equal("E1ri1/BA1001", Answer(handshake));
            panel.SetZoneOpen(3, true);
            // With zone 3 open, the readiness answer is R followed by 32 zeros.
            Assert.True(manager.GetGroupsReadyToSet(id, out handshake));
            Assert.Equal("R" + new string('0', 32), Answer(handshake));
            // Set while a zone is open: the panel rejects it.
            Assert.False(manager.SendRawMessage(id, "CSA", out handshake));
            // The rejection shows in the reply's block code, which must be '9' when read as a
            // character.
            Assert.Equal('9', (char)handshake[HandshakeStep.E__Receive_ControlExtendAckOrNack].Item1.BlockCode);
        }

        [Fact]
        public void ACommandToAnUnknownPanelReturnsFalseWithNoResult()
        {
            // No panel is connected under this id, so the manager returns false and NoResult for
            // both a group and an output command.
            Assert.False(manager.SendCommandToGroup("no-such-panel", GroupCommands.Set, out CommandState state, "A1"));
            Assert.Equal(CommandState.NoResult, state);
            Assert.False(manager.SendCommandToOutput("no-such-panel", OuputCommands.On, "1001", out state));
            Assert.Equal(CommandState.NoResult, state);
        }

        [Fact]
        public void APanelThatRefusesThePinTakesNoCommand()
        {
            panel.StartEthernet(0, 0);
            // The wrong PIN makes both commands and reads fail. The panel's state still starts
            // with four unset groups, shown as "groups 0000".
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
            // Opening zone 1 before the Set makes the panel reject it. The group then still reads
            // Unset.
            panel.SetZoneOpen(1, true);
            Assert.False(manager.SendCommandToGroup(id, GroupCommands.Set, out CommandState state, "A1"));
            Assert.Equal(CommandState.Rejected, state);
            Assert.True(manager.GetStatusOfGroup(id, "A1", out GroupStates group));
            Assert.Equal(GroupStates.Unset, group);
        }

        [Fact]
        public void APanelThatDoesntAnswerTimesOutWithNoResult()
        {
            // The listener accepts connections but never writes, so the gateway link's reads time
            // out.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                // Client port 0 plus a gateway port selects RS232WithSocket with its 100 ms read
                // timeout.
                string id = Connect(0, ((IPEndPoint)silent.LocalEndpoint).Port);
                Assert.False(manager.SendCommandToZone(id, ZoneCommands.Omit, "1001", out CommandState state));
                Assert.Equal(CommandState.NoResult, state);
            }
            finally
            {
                silent.Stop();
            }
        }

        /// <summary>The console, read while the link writes to it.</summary>
        private class ConsoleLines : StringWriter
        {
            public override void Write(char value) { lock (GetStringBuilder()) base.Write(value); }
            public override void Write(string value) { lock (GetStringBuilder()) base.Write(value); }
            public override void Write(char[] buffer, int index, int count) { lock (GetStringBuilder()) base.Write(buffer, index, count); }
            public override string ToString() { lock (GetStringBuilder()) return base.ToString(); }
        }

        /// <summary>The plug-in's panel items (name, galaxy id, name of its zone 1001) on this panel, through the configuration.</summary>
        private List<Item> PanelItems(int listenerPort, params (string Name, string Id, string Zone)[] panels)
        {
            // Turns a name into the string of its UID.
            string Kind(string name) => Globals.GetUIDFromString(name).ToString();
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "[" + string.Join(",", panels.Select(p => $@"{{ ""Name"": ""{p.Name}"", ""ObjectId"": ""{Guid.NewGuid()}"", ""Kind"": ""{Kind("Galaxy")}"", ""PluginId"": ""{Kind(typeof(GalaxyMainPlugin).FullName)}"",
  ""Properties"": {{ ""Id"": ""{p.Id}"", ""COMMUNICATION_MODULE"": ""Ethernet"", ""MODEL_CODE"": ""Galaxy500"", ""GALAXY_IP"": ""127.0.0.1"", ""LISTENER_PORT"": ""{listenerPort}"", ""CLIENT_PORT"": ""{panel.Port}"", ""PROTOCOL_PIN"": ""112233"" }},
  ""Children"": [ {{ ""Name"": ""{p.Zone}"", ""ObjectId"": ""{Guid.NewGuid()}"", ""Kind"": ""{Kind("GalaxyZone")}"", ""Properties"": {{ ""Id"": ""1001"", ""Address"": ""1001"", ""ZoneType"": ""Departamental_de_Volume"" }} }} ] }}")) + "]");
            // The file is deleted right after loading, because nothing else reads it.
            Configuration.Instance.Load(file);
            File.Delete(file);
            // Returns the Galaxy-kind items of GalaxyMainPlugin, in the order they were written.
            return Configuration.Instance.GetItemConfigurations(Globals.GetUIDFromString(typeof(GalaxyMainPlugin).FullName), null, Globals.GetUIDFromString("Galaxy"));
        }

        [Fact]
        public void ASecondStartIsRefusedWithoutTakingEventsAndAStoppedPanelRaisesNoMoreDisconnections()
        {
            // The check interval and the console are saved so the finally block can restore both.
            TimeSpan interval = GalaxySettings.Default.DevMode_CheckGalaxyConnectionInterval;
            TextWriter console = Console.Out;
            var output = new ConsoleLines();
            int listenerPort = APITests.FreePort();
            panel.StartEthernet(0, listenerPort);
            string id = (++lastId).ToString();
            // Both items carry the same galaxy id, so the second start is for a galaxy that is
            // already running.
            List<Item> items = PanelItems(listenerPort, ("Panel A", id, "Hall PIR"), ("Panel B", id, "Hall PIR of B"));
            // A 300 ms connection check makes the disconnection event appear within the test's
            // waits.
            GalaxySettings.Default.DevMode_CheckGalaxyConnectionInterval = TimeSpan.FromMilliseconds(300);
            Console.SetOut(output);
            try
            {
                // On failure, the start's message becomes the assertion text.
                Assert.True(manager.StartGalaxy(items[0], GalaxySettings.From(items[0].Properties), out string message), message);
                // The galaxy has its processor: a second start with another item is refused.
                Assert.False(manager.StartGalaxy(items[1], GalaxySettings.From(items[1].Properties), out message));
                // Four events are sent. Each SendEvent is retried up to 50 times, 100 ms apart,
                // while it returns false. After event i the console must hold at least i matching
                // lines, and the pattern's prefix also matches B's zone name.
                for (int i = 1; i <= 4; i++)
                {
                    for (int wait = 0; wait < 50 && !panel.SendEvent('N', "ri1/id12/BA1001", "Intruder hall"); wait++) Thread.Sleep(100);
                    Printed(output, i, @"^\[event\] 'BA' from 'Hall PIR");
                }
                // No event may be attributed to the zone of the refused second item.
                Assert.DoesNotContain("from 'Hall PIR of B", output.ToString());

                // The timer raised the disconnection while the panel was silent; once stopped, it raises none.
                Printed(output, 1, @"^\[event\] 'RemoteLogon' from 'Panel A'");
                // The 200 ms pause lets a check already in progress finish before the baseline
                // count. The count must then stay unchanged for a second, more than three check
                // intervals.
                manager.Stop();
                Thread.Sleep(200);
                int raised = Regex.Matches(output.ToString(), "'RemoteLogon'").Count;
                Thread.Sleep(1000);
                Assert.Equal(raised, Regex.Matches(output.ToString(), "'RemoteLogon'").Count);
            }
            finally
            {
                Console.SetOut(console);
                GalaxySettings.Default.DevMode_CheckGalaxyConnectionInterval = interval;
            }
        }

        /// <summary>Waits until the console holds count lines that match pattern.</summary>
        private static void Printed(ConsoleLines output, int count, string pattern)
        {
            // Polls up to 100 times, 100 ms apart. Unlike the FlySense helper it fails through an
            // assertion, with the whole output as its message.
            for (int i = 0; i < 100 && Regex.Matches(output.ToString(), pattern, RegexOptions.Multiline).Count < count; i++)
                Thread.Sleep(100);
            Assert.True(Regex.Matches(output.ToString(), pattern, RegexOptions.Multiline).Count >= count, pattern + " not in:\n" + output);
        }

        [Fact]
        public void AnEventConnectionArmsTheNextAcceptOnItsOwnAddressOnly()
        {
            var log = new List<string>();
            // Every Milestone log text is collected under a lock on the list. The finally block
            // switches this logging off again.
            TORDABEX.Utils.Logger.LogInMilestone(true, (isError, where, text) => { lock (log) log.Add(text); });
            try
            {
                int port = APITests.FreePort();
                // Started from settings alone, with no plug-in item, listening on a free port.
                var settings = new GalaxySettings { GalaxyId = (++lastId).ToString(), CommunicationModuleType = CommunicationModuleType.Ethernet, ModelCode = GalaxyModelCodes.Galaxy500, Ethernet_GalaxyIP = "127.0.0.1", Ethernet_ListenerPort = port };
                Assert.True(manager.StartGalaxy(settings, out string message), message);
                // Each pass of the listener's loop logs the sockets it arms an accept on.
                List<string> Armed()
                {
                    lock (log) return log.Where(l => l.Contains("Accepting connections for sockets"))
                        .SelectMany(l => Regex.Matches(l, $@"[^\s;]+:{port}\b").Cast<Match>().Select(m => m.Value)).ToList();
                }
                for (int i = 0; i <= 4; i++)
                {
                    if (i > 0) using (var client = new TcpClient("127.0.0.1", port)) { }
                    for (int wait = 0; wait < 100 && Armed().Count(a => a == "127.0.0.1:" + port) <= i; wait++) Thread.Sleep(100);
                }

                List<string> armed = Armed();
                Assert.Equal(5, armed.Count(a => a == "127.0.0.1:" + port));
                Assert.All(armed.Where(a => a != "127.0.0.1:" + port).GroupBy(a => a), other => Assert.Single(other));
            }
            finally
            {
                TORDABEX.Utils.Logger.LogInMilestone(false, null);
            }
        }

        [Fact]
        public void EachListenerNamesAPanelThatConnectsOverIPv6ByItsAddress()
        {
            var log = new List<string>();
            TORDABEX.Utils.Logger.LogInMilestone(true, (isError, where, text) => { lock (log) log.Add(text); });
            try
            {
                // Started without a panel item, so each listener logs that its timer isn't configured, naming the panel.
                foreach (GalaxyModelCodes model in new[] { GalaxyModelCodes.Galaxy500, GalaxyModelCodes.Flex50 })
                {
                    int port = APITests.FreePort();
                    // DevMode_IncludeIPCheckListener is set and no panel item is given, so the
                    // timer message is logged.
                    var settings = new GalaxySettings { GalaxyId = (++lastId).ToString(), CommunicationModuleType = CommunicationModuleType.Ethernet, ModelCode = model, Ethernet_GalaxyIP = "127.0.0.1", Ethernet_ListenerPort = port, DevMode_IncludeIPCheckListener = true };
                    Assert.True(manager.StartGalaxy(settings, out string message), message);
                    // Flex50 listens on port and port+1, Galaxy 500 only on port. Each listener is
                    // reached over IPv6 loopback.
                    foreach (int listenerPort in model == GalaxyModelCodes.Flex50 ? new[] { port, port + 1 } : new[] { port })
                        GalaxyCommModulesTests.WaitForListener(listenerPort, IPAddress.IPv6Loopback);
                }
                List<string> Named()
                {
                    // Takes the text between the quotes after "galaxy" in each timer message.
                    lock (log) return log.Where(l => l.Contains("Timer is not configured for galaxy")).Select(l => Regex.Match(l, "galaxy '([^']*)'").Groups[1].Value).ToList();
                }
                for (int wait = 0; wait < 50 && Named().Count < 3; wait++) Thread.Sleep(100);
                // The three names are one per listener: one for Galaxy 500 and two for Flex50.
                // Each must be the IPv6 loopback address the connection came from.
                Assert.Equal(new[] { "::1", "::1", "::1" }, Named());
            }
            finally
            {
                TORDABEX.Utils.Logger.LogInMilestone(false, null);
            }
        }

        public void Dispose()
        {
            // Runs after every test, even one that never started the panel.
            manager.Stop();
            panel.Dispose();
        }
    }
}
