/*
 * Turns the command line into a GalaxyPanel, connects it, then walks the remaining arguments one
 * by one, dispatching each by name to a GalaxiesManager call. Every case sets ok and either a
 * finished result text or, for block-level requests, a handshake from which the shared tail builds
 * the text. galaxyId is the one piece of state carried across iterations, so a panel= argument
 * changes the target of every command after it. ConnectGalaxy has to run before the first manager
 * call, and manager.Stop runs once after the last command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.Integration;
using TORDABEX.Galaxy.Communication.Managers;
using TORDABEX.SIA.SIACommands;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;

namespace GalaxyExample
{
    /// <summary>
    /// Connects to a Galaxy 500 panel with id 1 through Integration's ConnectGalaxy, over Ethernet
    /// (the panel takes commands on clientport, this program listens for its events on listenerport)
    /// or through an RS232-to-TCP gateway, then runs each command named on the command line through
    /// GalaxiesManager and prints its result.
    /// Usage: GalaxyExample.exe ethernet clientport listenerport pin [command]...
    ///        GalaxyExample.exe gateway port pin [command]...
    /// Commands: set=GROUP, unset=GROUP, reset=GROUP (GROUP as A1, or all), omit=ZONE, unomit=ZONE,
    /// on=OUTPUT, off=OUTPUT, groups, group=GROUP, zones, zone=ZONE, outputs, output=OUTPUT, ready,
    /// datetime, version, event=N, raw=BLOCKCODE+DATA, and panel=ID for the commands after it.
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            // Ethernet mode needs four arguments and gateway mode three. For example, "ethernet
            // 10001 10002 1234" selects Ethernet. "ethernet 10001" fails both checks, because
            // args[0] is not "gateway", so it prints the usage and returns 2.
            bool ethernet = args.Length >= 4 && args[0] == "ethernet";
            if (!ethernet && !(args.Length >= 3 && args[0] == "gateway"))
            {
                Console.Error.WriteLine("usage: GalaxyExample.exe ethernet clientport listenerport pin [command]...\n       GalaxyExample.exe gateway port pin [command]...");
                return 2;
            }
            // The Ethernet and RS232 fields are filled in both modes. The mode that is not chosen
            // gets fixed values (client port 10001 and listener port 10002, or socket port 0). In
            // gateway mode args[1] is the gateway port and args[2] the PIN.
            var panel = new GalaxyPanel
            {
                Id = 1,
                Name = "Panel 1",
                CommunicationModuleType = ethernet ? CommunicationModuleType.Ethernet : CommunicationModuleType.RS232WithSocket,
                ModelCode = GalaxyModelCodes.Galaxy500,
                ProtocolPIN = ethernet ? args[3] : args[2],
                Ethernet_GalaxyIP = "127.0.0.1",
                Ethernet_ClientPort = ethernet ? int.Parse(args[1]) : 10001,
                Ethernet_ListenerPort = ethernet ? int.Parse(args[2]) : 10002,
                RS232_PortName = "COM1",
                RS232_Socket_IP = "127.0.0.1",
                RS232_Socket_Port = ethernet ? 0 : int.Parse(args[1]),
                RS232_Socket_ReadTimeout_InMilliseconds = 2000,
                RS232_Socket_WriteTimeout_InMilliseconds = 2000,
            };
            Galaxy.Instance.ConnectGalaxy(panel);

            IGalaxiesManager manager = GalaxiesManager.Instance;
            // The model is only used by the zones command, which passes it to GetStatusOfZones.
            IGalaxyModel model = GalaxyModel.GetModel(panel.ModelCode);
            string galaxyId = panel.Id.ToString();
            // Skips the connection arguments, so commands start at index 4 for Ethernet and at
            // index 3 for a gateway.
            foreach (string argument in args.Skip(ethernet ? 4 : 3))
            {
                // The name ends at the first '=', and the value is everything after it.
                // "raw=X+a=b" gives name "raw" and value "X+a=b", while "groups" gives value "".
                string name = argument.Split('=')[0], value = argument.Contains("=") ? argument.Substring(name.Length + 1) : "";
                bool ok;
                string result;
                CommandState state;
                // Starts as null so that commands which never set it give a null answer in the
                // tail.
                Handshake handshake = null;
                switch (name)
                {
                    // Only retargets the later commands; continue skips the printing tail.
                    case "panel":
                        galaxyId = value;
                        continue;
                    case "set":
                    case "unset":
                    case "reset":
                        // Enum.Parse with ignoreCase maps the command name onto the GroupCommands
                        // member with the same name, and it throws if there is none. The value
                        // "all" is passed as a null group.
                        ok = manager.SendCommandToGroup(galaxyId, (GroupCommands)Enum.Parse(typeof(GroupCommands), name, true), out state, value == "all" ? null : value);
                        result = state.ToString();
                        break;
                    case "omit":
                    case "unomit":
                        ok = manager.SendCommandToZone(galaxyId, (ZoneCommands)Enum.Parse(typeof(ZoneCommands), name, true), value, out state);
                        result = state.ToString();
                        break;
                    case "on":
                    case "off":
                        ok = manager.SendCommandToOutput(galaxyId, (OuputCommands)Enum.Parse(typeof(OuputCommands), name, true), value, out state);
                        result = state.ToString();
                        break;
                    case "groups":
                        ok = manager.GetStatusOfGroups(galaxyId, out SortedList<int, GroupStates> groups);
                        // Lists only the groups whose state is not Unset and reduces the rest to a
                        // count. When every group is Unset, the joined text is empty and only the
                        // count remains.
                        result = string.Join(" ", groups.Where(g => g.Value != GroupStates.Unset).Select(g => $"{g.Key}={g.Value}")) + $" (the other {groups.Count(g => g.Value == GroupStates.Unset)} Unset)";
                        break;
                    case "group":
                        ok = manager.GetStatusOfGroup(galaxyId, value, out GroupStates groupState);
                        result = groupState.ToString();
                        break;
                    case "zones":
                        ok = manager.GetStatusOfZones(galaxyId, model, out Dictionary<string, Tuple<ZoneStates_OpenClose, ZoneStates_OmittedNotomitted>> zones);
                        // Tuple.Equals compares the items, so any zone equal to this
                        // Closed/Notomitted pair is counted rather than listed.
                        var usual = Tuple.Create(ZoneStates_OpenClose.Closed, ZoneStates_OmittedNotomitted.Notomitted);
                        result = string.Join(" ", zones.Where(z => !z.Value.Equals(usual)).Select(z => $"{z.Key}={z.Value.Item1}/{z.Value.Item2}")) + $" (the other {zones.Count(z => z.Value.Equals(usual))} Closed/Notomitted)";
                        break;
                    case "zone":
                        ok = manager.GetStatusOfZone(galaxyId, value, out ZoneStates_OpenClose openClose, out ZoneStates_OmittedNotomitted omitted);
                        result = $"{openClose}/{omitted}";
                        break;
                    case "outputs":
                        // The manager's own result text is kept and appended after the summary.
                        // Every state other than On is counted under the "Off" label.
                        ok = manager.GetStatusOfOutputs(galaxyId, out SortedList<int, OuputStates> outputs, out result);
                        result = string.Join(" ", outputs.Where(o => o.Value == OuputStates.On).Select(o => $"{o.Key}={o.Value}")) + $" (the other {outputs.Count(o => o.Value != OuputStates.On)} Off) {result}";
                        break;
                    case "output":
                        ok = manager.GetStatusOfOutput(galaxyId, value, out OuputStates outputState, out result);
                        result = outputState + " " + result;
                        break;
                    case "ready":
                        // The five handshake commands set result to null, which tells the tail to
                        // build the text from the panel's last block.
                        ok = manager.GetGroupsReadyToSet(galaxyId, out handshake);
                        result = null;
                        break;
                    case "datetime":
                        ok = manager.GetDateTime(galaxyId, out handshake);
                        result = null;
                        break;
                    case "version":
                        ok = manager.GetPanelVersion(galaxyId, out handshake);
                        result = null;
                        break;
                    case "event":
                        ok = manager.GetEventUpdate(galaxyId, value, out handshake);
                        result = null;
                        break;
                    case "raw":
                        ok = manager.SendRawMessage(galaxyId, value, out handshake);
                        result = null;
                        break;
                    default:
                        // An unknown name is reported here and skips the tail, so it prints no ok
                        // value.
                        Console.WriteLine($"{argument}: unknown command");
                        continue;
                }
                // What the panel answered: the last block of the handshake.
                TORDABEX.SIA.SIAMessage answer = handshake?.Values.LastOrDefault()?.Item1;
                // result is null only for the handshake commands. It becomes the block code as a
                // character followed by the block's data, or "" when there is no handshake or
                // block.
                if (result == null)
                    result = answer == null ? "" : (char)answer.BlockCode + answer.DataAsString;
                // Trim drops the leading space that an empty list leaves in the groups, zones and
                // outputs texts.
                Console.WriteLine($"{argument}: {ok} {result.Trim()}");
            }
            // Stops the manager once, after every command has run.
            manager.Stop();
            return 0;
        }
    }
}
