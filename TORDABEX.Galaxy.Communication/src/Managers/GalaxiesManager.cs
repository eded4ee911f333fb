/*
 * Keeps one GalaxyProcess per galaxy id in a process-wide singleton and routes start, stop,
 * command and status calls to it. Starting builds the process, picks the communication module from
 * the settings' module type, registers the process, then calls Start repeatedly until the process
 * reports connected. The full start then adds a message processor fed by the process's queue and a
 * connection timer stored on the module. Commands and status reads look the process up by id and
 * go through its commander and model. Stop stops each registered process and its timer and removes
 * it from the map.
 */
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;
using static TORDABEX.Galaxy.Common.LoggerDefinitions;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.CommModules;
using TORDABEX.Galaxy.Communication.CommModules.EthernetModules;
using TORDABEX.Galaxy.Communication.CommModules.RS232.RS232Directly;
using TORDABEX.Galaxy.Communication.CommModules.RS232.RS232WithSocket;
using TORDABEX.Galaxy.Communication.Interfaces;
using TORDABEX.Galaxy.Communication.ListenerCommunication;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA.Constants;
using TORDABEX.SIA.SIACommands;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using VideoOS.Platform;

namespace TORDABEX.Galaxy.Communication.Managers
{
    /// <summary>
    /// Manages begining and ending of galaxy communications, as well
    ///  as the comm orders.
    /// </summary>
    public class GalaxiesManager : IGalaxiesManager
    {
        /// <summary>
        /// Created eagerly on first use of the type; with the private constructor, Instance is the
        /// only way in, so all callers share one process map.
        /// </summary>
        private static readonly IGalaxiesManager instance = new GalaxiesManager();

        /// <summary>
        /// Keyed by GalaxyId with the default case-sensitive string comparison. An entry exists
        /// from just before the first connection attempt until Stop removes it.
        /// </summary>
        private readonly ConcurrentDictionary<string, GalaxyProcess> galaxyProcesses;

        public static IGalaxiesManager Instance
        {
            get
            {
                return instance;
            }
        }

        private GalaxiesManager()
        {
            galaxyProcesses = new ConcurrentDictionary<string, GalaxyProcess>();
        }

        /// <summary>
        /// Light start: it creates only the process and its communication module, with no message
        /// processor and no connection timer, so Stop finds no timer to stop for it. For an id that
        /// is already registered, it returns true without touching the existing process.
        /// </summary>
        public bool StartGalaxy(GalaxySettings settings, out string message)
        {
            try
            {
                GalaxyProcess galaxyProcess;
                StartGalaxyProcess(settings, out galaxyProcess);

                message = @"ok";
                return true;
            }
            catch (Exception ex)
            {
                // The message carries both the full exception text and its Message; the exception
                // is not rethrown, so callers only see false.
                message = "Failed to start galaxy " + settings.GalaxyId + ":"
                             + Environment.NewLine + "\t" + ex.ToString()
                             + Environment.NewLine + "\t" + ex.Message;
                LogError(message);
                LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Full start: connection, then message processor, then connection timer. For a process that
        /// already existed, StartGalaxyProcess returns the running module and the process refuses a
        /// second processor, so the start fails before its processor or timer runs.
        /// </summary>
        public bool StartGalaxy(Item galaxyItem, GalaxySettings settings, out string message)
        {
            try
            {
                string galaxyId = settings.GalaxyId;

                GalaxyProcess galaxyProcess;
                // For a new galaxy this call blocks until the connection succeeds, so the
                // processor and timer are only ever created for a connected process.
                ICommunicationModule communicationModule = StartGalaxyProcess(settings, out galaxyProcess);

                // 1) Start listening Manager
                LogInfo("Galaxy " + galaxyId + " - creating message processor");
                // The processor consumes the process's queue and wait handle, so it must be
                // created after the process exists. It starts only once the process has taken it,
                // as a process that already has one refuses it.
                GalaxyMessageProcessor messageProcessor = new GalaxyMessageProcessor(galaxyId, galaxyItem, galaxyProcess.MessagesQueue, galaxyProcess.EventWaitHandler);
                galaxyProcess.Add(messageProcessor);
                messageProcessor.Start();

                // 2) Start connection timer
                LogInfo("Galaxy " + galaxyId + " - creating connection timer");
                // The timer is stored on the communication module, which is how Stop later reaches
                // it through the process.
                GalaxyTimer connectionTimer = new GalaxyTimer(galaxyId, galaxyItem, settings);
                connectionTimer.Start();
                communicationModule.GalaxyTimer = connectionTimer;

                //for future extensions. For the moment, one galaxy start one galaxyprocess, one comm orders creator and one listening manager.

                LogInfo("Galaxy " + galaxyId + " - started.");
                message = @"ok";
                return true;
            }
            catch (Exception ex)
            {
                message = "Failed to start galaxy " + settings.GalaxyId + ":"
                             + Environment.NewLine + "\t" + ex.ToString()
                             + Environment.NewLine + "\t" + ex.Message;
                LogError(message);
                LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the process's communication module, creating and connecting the process only
        /// when the id is new. For an existing id, the settings argument is ignored.
        /// </summary>
        private ICommunicationModule StartGalaxyProcess(GalaxySettings settings, out GalaxyProcess galaxyProcess)
        {
            string galaxyId = settings.GalaxyId;
            if (galaxyProcesses.ContainsKey(galaxyId))
            {
                // The process is already created and started.
                galaxyProcess = galaxyProcesses[galaxyId];
                return galaxyProcess.CommunicationModule;
            }

            LogInfo("Galaxy " + galaxyId + " - starting");

            // 1) Create process
            IGalaxyModel galaxyModel = GalaxyModel.GetModel(settings.ModelCode);
            galaxyProcess = new GalaxyProcess(galaxyId, galaxyModel, settings);

            // 2) Create commander and listening manager 
            LogInfo("Galaxy " + galaxyProcess.GalaxyId + " - creating commander and listener");
            CommunicationModuleType carrierType = settings.CommunicationModuleType;
            ICommunicationModule communicationModule;
            // An unknown module type throws before the process is registered, so this failure
            // leaves nothing in the map.
            switch (carrierType)
            {
                case CommunicationModuleType.Ethernet:
                    communicationModule = new EthernetModule(galaxyId, settings, galaxyProcess);
                    break;

                case CommunicationModuleType.RS232Directly:
                    communicationModule = new RS232ComModuleSync(galaxyId, settings, galaxyProcess);
                    break;

                case CommunicationModuleType.RS232WithSocket:
                    communicationModule = new RS232SocketModuleSync(galaxyId, settings, galaxyProcess);
                    break;

                default:
                    throw new NotImplementedException();
            }


            // 3) Start comm order system before comenzing other updates.
            galaxyProcesses.TryAdd(galaxyId, galaxyProcess);

            // Start is retried with no delay and no attempt limit until IsConnected is true,
            // holding the calling thread here until then. An ApplicationException is logged by
            // message only and any other exception with its stack; neither ends the loop. The
            // counter i only feeds the failure log.
            int i = 0;
            while (!galaxyProcess.IsConnected)
            {
                try
                {
                    galaxyProcess.Start(communicationModule);
                }
                catch (ApplicationException ex)
                {
                    LogError($"Connection failed to Galaxy '{galaxyId}': {ex.Message}");
                }
                catch (Exception ex) // Log but not throw exceptions since we want to wait until the Galaxy Timer shows up...
                {
                    LogException($"Connection failed to Galaxy '{galaxyId}'", ex);
                }

                if (!galaxyProcess.IsConnected)
                {
                    LogError($"Connection failed to Galaxy '{galaxyId}' after {i} attempts");
                }

                i++;
            }

            LogInfo("Communication with galaxy id=" + galaxyId + " started ok (Module=" + carrierType.ToString() + ")");

            return communicationModule;
        }

        /// <summary>
        /// Each galaxy is handled on its own. A failure is logged and the loop moves on, but
        /// TryRemove is then skipped for it, so that entry stays registered.
        /// </summary>
        public void Stop()
        {
            // To avoid excepcion "Collection was modified; enumeration operation may not execute" we transform the source enumerable to a list
            foreach (string galaxyId in galaxyProcesses.Keys.ToList())
            {
                try
                {
                    // Re-checked because the entry may have been removed since the key snapshot
                    // was taken.
                    if (galaxyProcesses.ContainsKey(galaxyId))
                    {
                        GalaxyProcess galaxyProcess = galaxyProcesses[galaxyId];
                        galaxyProcess.Stop();
                        // The connection timer of a full start stops with its galaxy.
                        galaxyProcess.CommunicationModule.GalaxyTimer?.Stop();
                        galaxyProcesses.TryRemove(galaxyId, out galaxyProcess);
                    }
                }
                catch (Exception ex)
                {
                    GalaxyProcessException stopGalaxyException = new GalaxyProcessException("Fail stopping process for galaxy '" + galaxyId + "'", ex) { GalaxyId = galaxyId };
                    Logger.LogException(LogSources.Communication, ex);
                }
            }
        }

        /// <summary>
        /// A command to an unknown galaxy returns false with NoResult; one without a commander throws
        /// GalaxyProcessException, as every status read below does for an unknown galaxy too.
        /// </summary>
        public bool SendCommandToGroup(string galaxyId, GroupCommands command, out CommandState state, string groupId = null)
        {
            state = CommandState.NoResult;
            if (!galaxyProcesses.ContainsKey(galaxyId)) return false;
            // A null groupId is passed through to the commander unchanged.
            return GetCommander(galaxyId).SetGroupSetUnsetReset(command, out state, groupId);
        }

        public bool SendCommandToZone(string galaxyId, ZoneCommands command, string zoneId, out CommandState state)
        {
            state = CommandState.NoResult;
            if (!galaxyProcesses.ContainsKey(galaxyId)) return false;
            IGalaxyCommander commander = GetCommander(galaxyId);
            // Only Omit and Unomit map to commander calls, as true and false for the omit flag.
            // Any other value returns false with state left at NoResult.
            switch (command)
            {
                case ZoneCommands.Unomit:
                    return commander.SetZoneOmitUnomit(false, out state, zoneId);

                case ZoneCommands.Omit:
                    return commander.SetZoneOmitUnomit(true, out state, zoneId);

                default:
                    return false;
            }
        }

        public bool SendCommandToOutput(string galaxyId, OuputCommands command, string outputId, out CommandState state)
        {
            state = CommandState.NoResult;
            if (!galaxyProcesses.ContainsKey(galaxyId)) return false;
            IGalaxyCommander commander = GetCommander(galaxyId);
            // Only On and Off map to commander calls, as true and false. Any other value returns
            // false with state left at NoResult.
            switch (command)
            {
                case OuputCommands.On:
                    return commander.SetOutputOnOff(outputId, true, out state);

                case OuputCommands.Off:
                    return commander.SetOutputOnOff(outputId, false, out state);

                default:
                    return false;
            }
        }

        /// <summary>
        /// The empty list assigned first is replaced by the commander's out value. An unregistered
        /// galaxy makes GetCommander throw rather than return false.
        /// </summary>
        public bool GetStatusOfGroups(string galaxyId, out SortedList<int, GroupStates> states)
        {
            states = new SortedList<int, GroupStates>();
            return GetCommander(galaxyId).GetGroupsStatus(out states);
        }

        public bool GetStatusOfGroup(string galaxyId, string groupId, out GroupStates state)
        {
            state = GroupStates.NotFound;
            return GetCommander(galaxyId).GetGroupStatus(groupId, out state);
        }

        /// <summary>
        /// Reads all open/close states and all omit states in two calls and returns false as soon
        /// as either fails, leaving states empty. Zones are listed from the galaxyModel argument,
        /// but each id is turned into a panel number with the registered process's model and RIO
        /// switch. A zone missing from a map gets NotAvailable or Unknown; for example, a zone
        /// found only in the open/close map returns its state paired with Unknown.
        /// </summary>
        public bool GetStatusOfZones(string galaxyId, IGalaxyModel galaxyModel, out Dictionary<string, Tuple<ZoneStates_OpenClose, ZoneStates_OmittedNotomitted>> states)
        {
            states = new Dictionary<string, Tuple<ZoneStates_OpenClose, ZoneStates_OmittedNotomitted>>();
            IGalaxyCommander commander = GetCommander(galaxyId);
            bool swithRIO = GetStatusSwitchRIO(galaxyId);

            bool ok;
            CommandState state;
            Dictionary<int, ZoneStates_OpenClose> openCloseStates;
            ok = commander.GetZonesState(out state, out openCloseStates);
            if (ok == false)
                return false;

            CommandState stateOmitUnomit;
            Dictionary<int, ZoneStates_OmittedNotomitted> omitUnomitStates;
            ok = commander.GetZonesOmitUnomitStatus(out stateOmitUnomit, out omitUnomitStates);
            if (ok == false)
                return false;

            IGalaxyModel currentGalaxyModel = GetModel(galaxyId);
            foreach (string zoneId in galaxyModel.GetZones())
            {
                ZoneStates_OpenClose openCloseState = ZoneStates_OpenClose.NotAvailable;
                ZoneStates_OmittedNotomitted omittedNotOmittedState = ZoneStates_OmittedNotomitted.Unknown;

                int zoneIdAsNumber = currentGalaxyModel.ConvertZoneIdToNumber(zoneId, swithRIO);
                if (openCloseStates.ContainsKey(zoneIdAsNumber))
                    openCloseState = openCloseStates[zoneIdAsNumber];

                if (omitUnomitStates.ContainsKey(zoneIdAsNumber))
                    omittedNotOmittedState = omitUnomitStates[zoneIdAsNumber];

                // Add throws on a duplicate zone id from GetZones, ending the call with an
                // exception rather than false.
                states.Add(zoneId,
                    new Tuple<ZoneStates_OpenClose, ZoneStates_OmittedNotomitted>(openCloseState, omittedNotOmittedState));
            }

            return true;
        }

        /// <summary>
        /// Both reads always run, even when the first fails, and the result is true only if both
        /// succeed. The out values are whatever the commander left, including on failure.
        /// </summary>
        public bool GetStatusOfZone(string galaxyId, string zoneId, out ZoneStates_OpenClose stateOpenClose, out ZoneStates_OmittedNotomitted stateOmitUnomit)
        {
            stateOpenClose = ZoneStates_OpenClose.NotAvailable;
            stateOmitUnomit = ZoneStates_OmittedNotomitted.Unknown;

            IGalaxyCommander commander = GetCommander(galaxyId);

            bool okOpenClose;
            CommandState state;
            okOpenClose = commander.GetZoneState(zoneId, out state, out stateOpenClose);

            bool okOmitUnomit;
            okOmitUnomit = commander.GetZoneOmitUnomitStatus(zoneId, out stateOmitUnomit);

            return okOpenClose && okOmitUnomit;
        }

        public bool GetStatusOfOutputs(string galaxyId, out SortedList<int, OuputStates> states, out string errorMessage)
        {
            states = new SortedList<int, OuputStates>();
            errorMessage = "";
            return GetCommander(galaxyId).GetOutputStates(out states, out errorMessage);
        }

        /// <summary>
        /// Converts the id with the process's model and RIO switch, then looks it up in the full
        /// output list. A found output returns the read's own result with its state. A missing one
        /// returns false with OffOrDontApply, even if the read succeeded.
        /// </summary>
        public bool GetStatusOfOutput(string galaxyId, string outputId, out OuputStates state, out string errorMessage)
        {
            bool ok;
            SortedList<int, OuputStates> states;
            ok = GetCommander(galaxyId).GetOutputStates(out states, out errorMessage);

            bool switchRIO = GetStatusSwitchRIO(galaxyId);
            int outputIdAsNumber = GetModel(galaxyId).ConvertOutputIdToNumber(outputId, switchRIO);
            if (states.ContainsKey(outputIdAsNumber))
            {
                state = states[outputIdAsNumber];
                return ok;
            }
            state = OuputStates.OffOrDontApply;
            return false;
        }

        public bool GetGroupsReadyToSet(string galaxyId, out Handshake handshakeMessages)
        {
            return GetCommander(galaxyId).GetGroupsReadyToSet(out handshakeMessages);
        }

        public bool GetDateTime(string galaxyId, out Handshake handshakeMessages)
        {
            return GetCommander(galaxyId).GetDateTime(out handshakeMessages);
        }

        public bool GetPanelVersion(string galaxyId, out Handshake handshakeMessages)
        {
            return GetCommander(galaxyId).GetPanelVersion(out handshakeMessages);
        }

        public bool GetEventUpdate(string galaxyId, string yValue, out Handshake handshakeMessages)
        {
            return GetCommander(galaxyId).GetEventUpdate(yValue, out handshakeMessages);
        }

        public bool SendRawMessage(string galaxyId, string blockCodeCommandAndData, out Handshake handshakeMessages)
        {
            return GetCommander(galaxyId).DoHandShake(blockCodeCommandAndData, out handshakeMessages);
        }

        /// <summary>
        /// Returns defaultValue, which is false unless given, when the galaxy is not registered or
        /// its process has no settings.
        /// </summary>
        private bool GetStatusSwitchRIO(string galaxyId, bool defaultValue = false)
        {
            if (galaxyProcesses.ContainsKey(galaxyId))
            {
                GalaxyProcess galaxyProcess = galaxyProcesses[galaxyId];
                if (galaxyProcess.Settings != null)
                    return galaxyProcess.Settings.SwithRIO;
                else
                    return defaultValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Every public command and status method goes through here. Instead of returning null, it
        /// throws GalaxyProcessException carrying the id, either for an unregistered galaxy or for
        /// a process with no commander.
        /// </summary>
        private IGalaxyCommander GetCommander(string galaxyId)
        {
            if (galaxyProcesses.ContainsKey(galaxyId))
            {
                GalaxyProcess galaxyProcess = galaxyProcesses[galaxyId];
                if (galaxyProcess.GalaxyCommander == null)
                    throw new GalaxyProcessException($"Process for galaxyId='{galaxyId}' has no commander", null) { GalaxyId = galaxyId };
                return galaxyProcess.GalaxyCommander;
            }
            throw new GalaxyProcessException($"There is no started process for galaxyId='{galaxyId}'.", null) { GalaxyId = galaxyId };
        }

        /// <summary>
        /// Same contract as GetCommander, but for the process's model, which turns zone and output
        /// ids into panel numbers.
        /// </summary>
        private IGalaxyModel GetModel(string galaxyId)
        {
            if (galaxyProcesses.ContainsKey(galaxyId))
            {
                GalaxyProcess galaxyProcess = galaxyProcesses[galaxyId];
                if (galaxyProcess.GalaxyModel == null)
                    throw new GalaxyProcessException($"Process for galaxyId='{galaxyId}' has no model configurated", null) { GalaxyId = galaxyId };
                return galaxyProcess.GalaxyModel;
            }
            throw new GalaxyProcessException($"There is no started process for galaxyId='{galaxyId}'.", null) { GalaxyId = galaxyId };
        }

        private void LogInfo(string message)
        {
            TORDABEX.Galaxy.Common.Logger.LogInfo(LogSources.Communication, message);
        }

        private void LogError(string message)
        {
            TORDABEX.Galaxy.Common.Logger.LogError(LogSources.Communication, message);
        }

        /// <summary>
        /// Uses the exception's Message as the log text.
        /// </summary>
        private void LogException(Exception ex)
        {
            Logger.LogException(LogSources.Communication, ex.Message, ex);
        }

        private void LogException(string message, Exception ex)
        {
            Logger.LogException(LogSources.Communication, message, ex);
        }
    }
}
