/*
 * Checks the arguments, starts a PBXIntercomManager, which logs in and loads its lists, and prints
 * the login result. Each remaining argument then becomes either a door operation through
 * DoorSystem or a PBXCommands call through CallMethod. After a PBX call, Answer picks the property
 * in which the manager or its PBXIntercom keeps that command's reply, and Print formats the status
 * with it. Failures are counted across the run and decide the exit code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TORDABEX.Intercom.API;
using TORDABEX.Intercom.API.Classes;
using TORDABEX.Intercom.API.Definitions;
using TORDABEX.Intercom.API.Intercom;
using TORDABEX.Utils;

namespace IntercomExample
{
    /// <summary>
    /// Starts PBXIntercomManager against the PBX at ip:port (log in, load paging groups and accounts),
    /// then runs each command named on the command line and prints its status and answer.
    /// Usage: IntercomExample.exe ip port user password [command[=params]]...
    /// A command is a PBXCommands name; params are CallMethod's ';'-separated parameters.
    /// openDoor=url;user;password;pin and closeDoor=... go to the door unit through DoorSystem.
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            // The four connection arguments are required; without them the program exits with 2.
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: IntercomExample.exe ip port user password [command[=params]]...");
                return 2;
            }
            // Errors the library logs go to the host log callback; print them.
            Logger.LogInMilestone(true, (isError, where, message) => { if (isError) { Console.Error.WriteLine("[log] " + message); } });

            PBXIntercomManager manager = new PBXIntercomManager(args[0], args[1], args[2], args[3]);
            manager.Start();
            // Start logs in, then loads the paging groups and accounts; without a login the status is the login's.
            Print("login", manager.SwitchboardIsConnected ? 0 : manager.ReturnedErrorStatusValue, "connected");

            // A failed login already counts as one failure, so the exit code is 1 even if every
            // later command succeeds. The commands still run.
            int failures = manager.SwitchboardIsConnected ? 0 : 1;
            foreach (string argument in args.Skip(4))
            {
                // Splits at the first '=', as the Galaxy example does; without '=' the parameters
                // are empty.
                string name = argument.Split('=')[0], parameters = argument.Contains("=") ? argument.Substring(name.Length + 1) : String.Empty;
                if (name == "openDoor" || name == "closeDoor")
                {
                    // Door commands need four ';'-separated parts: url, user, password and pin.
                    // With fewer parts, door[3] throws.
                    string[] door = parameters.Split(';');
                    DoorSystem doorSystem = new DoorSystem(door[0], door[1], door[2]);
                    // The outcome is taken through Result before printing, so each door operation
                    // finishes before the next argument.
                    bool done = (name == "openDoor" ? doorSystem.Open(door[3]) : doorSystem.Close(door[3])).Result;
                    Console.WriteLine($"{name}: {(done ? "done" : "refused")}");
                    failures += done ? 0 : 1;
                    continue;
                }
                PBXCommands command;
                // This overload of Enum.TryParse is case-sensitive, so "login" matches but "Login"
                // is reported as unknown.
                if (!Enum.TryParse(name, out command))
                {
                    Console.WriteLine($"{name}: unknown command");
                    failures++;
                    continue;
                }
                // The reply is not returned. The manager stores it, and it is read back right
                // after the call.
                manager.CallMethod(command, parameters);
                Print(name, manager.ReturnedErrorStatusValue, Answer(manager, command));
                // Any status other than 0 counts as a failure.
                failures += manager.ReturnedErrorStatusValue == 0 ? 0 : 1;
            }
            // Exit code 0 only when the login and every command succeeded, otherwise 1.
            return failures == 0 ? 0 : 1;
        }

        /// <summary>The object in which the manager or its PBXIntercom keeps the command's answer.</summary>
        private static object Answer(PBXIntercomManager manager, PBXCommands command)
        {
            PBXIntercom pbx = manager.PbxIntercom;
            // Each entry is a lambda, so only the chosen command's property is read. The ?.
            // lookups give null when no reply item was stored. A command with no entry here makes
            // the indexer below throw KeyNotFoundException.
            Dictionary<PBXCommands, Func<object>> answers = new Dictionary<PBXCommands, Func<object>>
            {
                { PBXCommands.challenge, () => pbx.PbxChallenge },
                { PBXCommands.login, () => manager.SwitchboardIsConnected ? "connected" : "not connected" },
                { PBXCommands.listAccount, () => manager.AccountExtensionsList },
                { PBXCommands.listPaginggroup, () => manager.GroupExtensionsList },
                { PBXCommands.getPaginggroup, () => manager.ItemResponseGetPaginggroup?.response },
                { PBXCommands.getSIPAccount, () => manager.ItemResponseGetSIPAccount?.response },
                { PBXCommands.dialExtension, () => pbx.ItemResponseDialExtension?.response },
                { PBXCommands.dialRinggroup, () => pbx.ItemResponseDialRinggroup?.response },
                { PBXCommands.listBridgedChannels, () => manager.ItemResponseListBridgedChannels?.response },
                { PBXCommands.listUnBridgedChannels, () => manager.ItemResponseListUnbridgedChannels?.response },
                { PBXCommands.getSystemStatus, () => pbx.ItemResponseSystemStatus?.response },
                { PBXCommands.getSystemGeneralStatus, () => pbx.ItemResponseSystemGeneralStatus?.response },
                { PBXCommands.updateSIPAccount, () => pbx.ItemResponseUpdateSIPAccount?.response },
                { PBXCommands.listOutboundRoute, () => pbx.ItemResponseListOutboundRoute?.response },
                { PBXCommands.MulticastPaging, () => pbx.ItemResponseMulticastPaging?.response },
                { PBXCommands.MulticastPagingHangup, () => pbx.ItemResponseMulticastPagingHangup?.response },
                { PBXCommands.addPaginggroup, () => pbx.ItemResponseAddPaginggroup?.response },
                { PBXCommands.updatePaginggroup, () => pbx.ItemResponseUpdatePaginggroup?.response },
                { PBXCommands.playPromptByOrg, () => pbx.ItemResponsePlayPromptByOrg?.response },
                { PBXCommands.Hangup, () => pbx.ItemResponseHangup?.response },
                { PBXCommands.hold, () => pbx.ItemResponseHold?.response },
                { PBXCommands.unhold, () => pbx.ItemResponseUnhold?.response },
                { PBXCommands.dialOubound, () => pbx.ItemResponseDialOutbound?.response },
                { PBXCommands.dialOutboundTwo, () => pbx.ItemResponseDialOutboundTwo?.response },
                { PBXCommands.acceptCall, () => pbx.ItemResponseAcceptCall?.response },
                { PBXCommands.refuseCall, () => pbx.ItemResponseRefuseCall?.response },
                { PBXCommands.mute, () => pbx.ItemResponseMute?.response },
                { PBXCommands.unmute, () => pbx.ItemResponseUnmute?.response },
                { PBXCommands.applyChanges, () => pbx.ItemResponseApplyChanges?.response },
                { PBXCommands.listExtensionGroup, () => pbx.ItemResponseListExtensionGroup?.response },
                { PBXCommands.listPinSets, () => pbx.ItemResponseListPinSets?.response },
            };
            return answers[command]();
        }

        /// <summary>Prints the status with its text from Error and, on success, the answer as JSON.</summary>
        private static void Print(string name, int? status, object answer)
        {
            // A missing status is printed as "no answer", with no status text.
            if (!status.HasValue)
            {
                Console.WriteLine($"{name}: no answer");
                return;
            }
            // Looks up the status's decimal text in the Error table. When nothing matches,
            // "Unknown status" is used.
            string text = new Error().findErrorBy(status.Value.ToString())?.Description ?? "Unknown status";
            // On status 0 the answer is printed as JSON, so a null answer shows as "null".
            // Otherwise only the status and its text are printed.
            Console.WriteLine(status == 0 ? $"{name}: {text} {JsonConvert.SerializeObject(answer)}" : $"{name}: status {status} {text}");
        }
    }
}
