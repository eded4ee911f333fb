namespace TORDABEX.Galaxy.Communication
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using ClientCommunication;
    using Common;
    using Common.Configurations;
    using CommModules;
    using ListenerCommunication;
    using Milestone;
    using SIA;
    using SIA.SIACommands;
    using Utils;
    using VideoOS.Platform;

    /// <summary>
    /// Class for managing all Galaxy Panels.
    /// </summary>
    public class GalaxiesManager : IGalaxiesManager
    {
        /// <summary>
        /// Singleton property to get instance.
        /// </summary>
        public static IGalaxiesManager Instance
        {
            // Lazily created on first access with no lock, so two threads reading this at the same
            // moment can each build a manager; callers are expected to touch it from one thread
            // first.
            get
            {
                if (_instance == null)
                {
                    _instance = new GalaxiesManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Dictionary with clients for Galaxy communication.
        /// </summary>
        private readonly Dictionary<string, IGalaxyClient> clients = new Dictionary<string, IGalaxyClient>();

        /// <summary>
        /// Listener for Galaxy communication through Ethernet.
        /// </summary>
        private IGalaxyListener listenerForEthernet = null;

        /// <summary>
        /// Listener for Galaxy communication through RS232.
        /// Only one for port.
        /// </summary>
        private readonly Dictionary<string, IGalaxyListener> listenersForRS232 = new Dictionary<string, IGalaxyListener>();

        /// <summary>
        /// Milestone Message Processors.
        /// </summary>
        private readonly Dictionary<string, GalaxyMessageProcessor> messageProcessors = new Dictionary<string, GalaxyMessageProcessor>();

        /// <summary>
        /// Queues.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentQueue<SIAMessage>> queues = new ConcurrentDictionary<string, ConcurrentQueue<SIAMessage>>();

        /// <summary>
        /// ManualResetEvents to communicate listeners and Message Processors.
        /// </summary>
        private readonly Dictionary<string, ManualResetEvent> mreListenerAndProcessors = new Dictionary<string, ManualResetEvent>();

        /// <summary>
        /// All current configuration settings.
        /// </summary>
        private readonly Dictionary<string, GalaxySettings> allCurrentSettings = new Dictionary<string, GalaxySettings>();

        /// <summary>
        /// Timer to detect when connection with galaxies are lost.
        /// </summary>
        private readonly Dictionary<string, GalaxyTimer> connTimers = new Dictionary<string, GalaxyTimer>();

        /// <summary>
        /// Singleton.
        /// </summary>
        private static IGalaxiesManager _instance = null;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        private GalaxiesManager()
        {
        }

        #endregion

        #region Start / Stop

        /// <summary>
        /// Starts the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public bool StartListener(GalaxySettings settings, out string message)
        {
            // Any failure while building or starting a listener is logged and reported through
            // message and a false return rather than thrown.
            try
            {
                CommunicationModuleType moduleType = settings.CommunicationModuleType;
                switch (moduleType)
                {
                    case CommunicationModuleType.Ethernet:
                        // One Ethernet listener serves every Ethernet galaxy; it is shared by all
                        // of them and must be stopped before another can be created.
                        if(listenerForEthernet == null)
                        {
                            Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Listener for module {0} for all galaxies - Init", moduleType.ToString()));
                            // The listener gets the same queue and event dictionaries that
                            // StartGalaxy fills, so a galaxy added later is still reached through
                            // these shared references.
                            listenerForEthernet = new GalaxyListener(queues, mreListenerAndProcessors, settings);
                            // The listener gets the connection timers dictionary itself, so timers
                            // added later by StartGalaxy are visible to it.
                            listenerForEthernet.AddTimers(connTimers);
                            Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Listener for module {0} for all galaxies - Starting", moduleType.ToString()));
                            listenerForEthernet.Start();
                            Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Listener for module {0} for all galaxies - Started", moduleType.ToString()));
                            message = "ok";
                            return true;
                        }
                        else{
                            message = "Listener for all galaxies - It's running, stop it before restart.";
                            Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, message);
                            return false;
                        }

                    case CommunicationModuleType.RS232:
                        // RS232 panels need a listener per serial port, so listener start goes
                        // through the same path as client creation.
                        return AddClientAndListenerForRS232(settings, out message);

                    default:
                        // Thrown here, this is caught below and becomes a false return with the
                        // exception text as message.
                        throw new NotImplementedException();
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                Logger.LogException(Common.LoggerDefinitions.LogSources.GalaxiesManager, ex);
                return false;
            }
        }

        /// <summary>
        /// Starts the specified communication module.
        /// </summary>
        /// <param name="settings">Galaxy settings.</param>
        /// <param name="message">Any message.</param>
        /// <returns>True if start is ok, otherwise False</returns>
        public bool StartGalaxy(GalaxySettings settings, out string message)
        {
            string galaxyId = settings.GalaxyId;
            Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Galaxy {0} - starting", galaxyId));

            // Settings are replaced for a galaxy that is started again, so the latest
            // configuration always wins.
            if (allCurrentSettings.ContainsKey(galaxyId))
            {
                allCurrentSettings[galaxyId] = settings;
            }
            else
            {
                allCurrentSettings.Add(galaxyId, settings);
            }

            Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Galaxy {0} - creating client", galaxyId));
            CommunicationModuleType moduleType = settings.CommunicationModuleType;
            switch (moduleType)
            {
                // Ethernet clients are keyed by galaxy id, and a restart replaces the client,
                // event and queue, so the old objects are no longer reached through these
                // dictionaries.
                case CommunicationModuleType.Ethernet:
                    ICommModule commModuleForEthernet = new EthernetModule(settings.Ethernet_GalaxyIP, settings.Ethernet_ClientPort, settings.ProtocolPIN);
                    IGalaxyClient galaxyClientForEthernet = new GalaxyClient(settings, commModuleForEthernet);

                    if (clients.ContainsKey(galaxyId))
                    {
                        clients[galaxyId] = galaxyClientForEthernet;
                    }
                    else
                    {
                        clients.Add(galaxyId,  galaxyClientForEthernet);
                    }

                    // ManualResetEvent
                    Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Galaxy {0} - creating ManualResetEvent", galaxyId));
                    // Created unsignalled so the processor blocks until the listener signals new
                    // messages.
                    ManualResetEvent mre = new ManualResetEvent(false);
                    if (mreListenerAndProcessors.ContainsKey(galaxyId))
                    {
                        mreListenerAndProcessors[galaxyId] = mre;
                    }
                    else
                    {
                        mreListenerAndProcessors.Add(galaxyId, mre);
                    }

                    // Queue
                    Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Galaxy {0} - creating queue for messages", galaxyId));
                    ConcurrentQueue<SIAMessage> queue = new ConcurrentQueue<SIAMessage>();
                    // The indexer is used on an existing key because TryAdd would keep the old
                    // queue and leave the new processor reading a queue nobody fills.
                    if (queues.ContainsKey(galaxyId))
                    {
                        queues[galaxyId] = queue;
                    }
                    else
                    {
                        queues.TryAdd(galaxyId, queue);
                    }

                    message = "ok";
                    return true;
                case CommunicationModuleType.RS232:
                    // RS232 clients are keyed by port name rather than galaxy id, so commands for
                    // an RS232 galaxy are looked up by that port name. Its event and queue are
                    // keyed by galaxy id, as the message processor looks them up.
                    mreListenerAndProcessors[galaxyId] = new ManualResetEvent(false);
                    queues[galaxyId] = new ConcurrentQueue<SIAMessage>();
                    return AddClientAndListenerForRS232(settings, out message);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Starts controllers and Milestone Message Processor for Galaxy panel.
        /// </summary>
        /// <param name="galaxyItem">The galaxy item.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="message">The message.</param>
        /// <returns>
        /// True: Galaxy is ok. False: Can't start Galaxy.
        /// </returns>
        public bool StartGalaxy(Item galaxyItem, GalaxySettings settings, out string message)
        {
            try
            {
                string galaxyId = settings.GalaxyId;

                // Start Galaxy (GalaxyClient)
                StartGalaxy(settings, out message);

                // Processor
                Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Galaxy {0} - creating message processor", galaxyId));
                // These lookups need StartGalaxy to have run for this galaxy id.
                ManualResetEvent mre = mreListenerAndProcessors[galaxyId];
                ConcurrentQueue<SIAMessage> queue = queues[galaxyId];
                GalaxyMessageProcessor msgProcessor = new GalaxyMessageProcessor(galaxyId, galaxyItem, queue, mre);
                // The new processor is started before the old one is stopped, and both wait on the
                // same event until the old one sees its cancellation.
                msgProcessor.Start();

                if(messageProcessors.ContainsKey(galaxyId))
                {
                    messageProcessors[galaxyId].Stop();
                    messageProcessors[galaxyId] = msgProcessor;
                }
                else
                {
                    messageProcessors.Add(galaxyId, msgProcessor);
                }

                // Detect if connection is lost
                Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Galaxy {0} - creating connection timer", galaxyId));
                GalaxyTimer connTimer = new GalaxyTimer(galaxyId, galaxyItem);
                connTimer.Start();
                // A restarted galaxy's old timer is stopped and replaced, as its processor is.
                if (connTimers.ContainsKey(galaxyId))
                {
                    connTimers[galaxyId].Stop();
                    connTimers[galaxyId] = connTimer;
                }
                else
                {
                    connTimers.Add(galaxyId, connTimer);
                }
                Logger.LogInfo(Common.LoggerDefinitions.LogSources.GalaxiesManager, string.Format("Galaxy {0} - started.", galaxyId));
                message = "ok";
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(Common.LoggerDefinitions.LogSources.GalaxiesManager, ex);
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Adds the client and RS232 listener.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="message">Message.</param>
        /// <returns>True if add was ok, False otherwise.</returns>
        private bool AddClientAndListenerForRS232(GalaxySettings settings, out string message)
        {
            try
            {
                // Client and listener
                RS232Module rs232Module = new RS232Module(settings);
                IGalaxyClient galaxyClient = new GalaxyClient(settings, rs232Module);
                bool startListener = false;
                // Only the first client on a port is kept; a later galaxy on the same port reuses
                // it and its listener is not started.
                if (!clients.ContainsKey(settings.RS232_PortName))
                {
                    clients.Add(settings.RS232_PortName, galaxyClient);
                    startListener = true;
                }

                if(!listenersForRS232.ContainsKey(settings.RS232_PortName))
                {
                    // The cast needs RS232Module to also implement IGalaxyListener; the same
                    // object is both the client transport and the listener for its port.
                    listenersForRS232.Add(settings.RS232_PortName, (IGalaxyListener)rs232Module);
                }

                // Start is only called for a port seen for the first time, so the existing
                // listener of a known port is left running.
                if(startListener)
                {
                    rs232Module.Start();
                }

                message = "ok";
                return true;
            }
            catch (Exception ex)
            {
                // Unlike StartListener, failures here are returned without being logged.
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            // Ethernet
            if (listenerForEthernet != null)
            {
                listenerForEthernet.Stop();
                listenerForEthernet = null;
            }

            // RS232
            List<string> ips = listenersForRS232.Keys.ToList();
            foreach (string ip in ips)
            {
                try
                {
                    if (listenersForRS232.ContainsKey(ip))
                    {
                        listenersForRS232[ip].Stop();
                        listenersForRS232.Remove(ip);
                    }
                }
                catch (Exception ex)
                {
                    // The wrapping exception is built but only the inner one is logged, so the
                    // galaxy id appears nowhere in the log.
                    GalaxyProcessException gex = new GalaxyProcessException("Fail stopping process for galaxy " + ip, ex);
                    gex.GalaxyIP = ip;
                    Logger.LogException(Common.LoggerDefinitions.LogSources.GalaxiesManager, ex);
                }
            }

            // Message Processors
            foreach (string galaxyIp in messageProcessors.Keys)
            {
                try
                {
                    // Stop already sets the event; the extra Set wakes the processor again in case
                    // it began waiting after the first signal.
                    messageProcessors[galaxyIp].Stop();
                    mreListenerAndProcessors[galaxyIp].Set();
                }
                catch (Exception ex)
                {
                    GalaxyProcessException gex = new GalaxyProcessException("Fail stopping process for galaxy " + galaxyIp, ex);
                    gex.GalaxyIP = galaxyIp;
                    Logger.LogException(Common.LoggerDefinitions.LogSources.GalaxiesManager, ex);
                }
            }

            // Connection timers
            foreach (GalaxyTimer connTimer in connTimers.Values)
            {
                connTimer.Stop();
            }
            connTimers.Clear();
        }

        #endregion

        #region Send message to Galaxy

        /// <summary>
        /// Sends the command to a group.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="command">The command.</param>
        /// <param name="state">The command state.</param>
        /// <param name="groupId">The group id. If it's null, then command is sent to all groups.</param>
        /// <returns>
        /// True if resp is ok. False otherwise.
        /// </returns>
        public bool SendCommandToGroup(string galaxyId, GroupCommands command, out CommandState state, string groupId = null)
        {
            state = CommandState.Error;
            if (!clients.ContainsKey(galaxyId))
            {
                return false;
            }

            // A null groupId sends the command to every group.
            return clients[galaxyId].SetGroupSetUnsetReset(command, out state, groupId);
        }

        /// <summary>
        /// Sends the command to a zone.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="command">The command.</param>
        /// <param name="zoneId">The zone id.</param>
        /// <param name="state">The command state.</param>
        /// <returns>
        /// True if resp is ok. False otherwise.
        /// </returns>
        public bool SendCommandToZone(string galaxyId, ZoneCommands command, string zoneId, out CommandState state)
        {
            state = CommandState.Error;
            if (!clients.ContainsKey(galaxyId))
            {
                return false;
            }

            IGalaxyClient client = clients[galaxyId];
            switch (command)
            {
                case ZoneCommands.Omit: return client.SetZoneOmitUnomit(true, out state, zoneId);
                case ZoneCommands.Unomit: return client.SetZoneOmitUnomit(false, out state, zoneId);
                // Any command other than Omit or Unomit is rejected without contacting the panel.
                default: return false;
            }
        }

        /// <summary>
        /// Sends the command to a output.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="command">The command.</param>
        /// <param name="outputId">The output id.</param>
        /// <param name="state">The command state.</param>
        /// <returns>
        /// True if resp is ok. False otherwise.
        /// </returns>
        public bool SendCommandToOutput(string galaxyId, OuputCommands command, string outputId, out CommandState state)
        {
            state = CommandState.Error;
            if (!clients.ContainsKey(galaxyId))
            {
                return false;
            }

            IGalaxyClient client = clients[galaxyId];
            switch (command)
            {
                case OuputCommands.On: return client.SetOutputOnOff(outputId, true, out state);
                case OuputCommands.Off: return client.SetOutputOnOff(outputId, false, out state);
                default: return false;
            }
        }

        /// <summary>
        /// Gets the status of groups.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="states">The states.</param>
        /// <returns>
        /// True if resp is ok. False otherwise
        /// </returns>
        public bool GetStatusOfGroups(string galaxyId, out SortedList<int, GroupStates> states)
        {
            // Callers always get a non-null, empty list when the galaxy is unknown.
            states = new SortedList<int, GroupStates>();
            if (!clients.ContainsKey(galaxyId))
            {
                return false;
            }

            return clients[galaxyId].GetGroupsStatus(out states, null);
        }

        /// <summary>
        /// Gets the status of group.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// True if resp is ok. False otherwise.
        /// </returns>
        public bool GetStatusOfGroup(string galaxyId, string groupId, out GroupStates state)
        {
            state = GroupStates.Error;
            if (!clients.ContainsKey(galaxyId))
            {
                return false;
            }

            SortedList<int, GroupStates> dynState;
            bool retVal = clients[galaxyId].GetGroupsStatus(out dynState, groupId);
            // The list is keyed by group number, as in GetStatusOfGroups; it throws when the
            // client's list lacks the group.
            state = dynState[int.Parse(GalaxyGroupUtils.ConvertCharacterAndNumberToNumber(groupId))];
            return retVal;
        }

        /// <summary>
        /// Gets the status of zones.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="galaxyModel">The galaxy model.</param>
        /// <param name="states">The states.</param>
        /// <returns>
        /// True if resp is ok. False otherwise.
        /// </returns>
        public bool GetStatusOfZones(string galaxyId, IGalaxyModel galaxyModel, out Dictionary<string, Tuple<ZoneStates_OpenClose, ZoneStates_OmitUnomit>> states)
        {
            states = new Dictionary<string, Tuple<ZoneStates_OpenClose, ZoneStates_OmitUnomit>>();
            if (!clients.ContainsKey(galaxyId))
            {
                return false;
            }

            // One for all zones
            IGalaxyClient client = clients[galaxyId];
            Dictionary<int, ZoneStates_OpenClose> dynStatesOpenClose;
            // The command states of both queries are discarded; a zone absent from either reply
            // falls back to the defaults below.
            client.GetZonesState(out CommandState state, out dynStatesOpenClose);

            Dictionary<int, ZoneStates_OmitUnomit> dynStatesOmitUnomit;
            client.GetZonesOmitUnomitStatus(out CommandState omitUnomitState, out dynStatesOmitUnomit);

            // Iterate model zones for decoding
            List<string> galaxyZones = galaxyModel.GetZones();
            foreach (string galaxyZone in galaxyZones)
            {
                ZoneStates_OpenClose stateOpenClose = ZoneStates_OpenClose.Unknown;
                // A zone with no omit data is reported as unomitted, not unknown.
                ZoneStates_OmitUnomit stateOmitUnomit = ZoneStates_OmitUnomit.Unomit;
                int zoneNumber = GalaxyZoneUtils.ConvertIdToNumber(galaxyZone);
                if (dynStatesOpenClose.ContainsKey(zoneNumber))
                {
                    stateOpenClose = dynStatesOpenClose[zoneNumber];
                }

                if (dynStatesOmitUnomit.ContainsKey(zoneNumber))
                {
                    stateOmitUnomit = dynStatesOmitUnomit[zoneNumber];
                }

                // Add throws if the model lists the same zone twice.
                states.Add(galaxyZone, new Tuple<ZoneStates_OpenClose, ZoneStates_OmitUnomit>(stateOpenClose, stateOmitUnomit));
            }

            // Always true once the galaxy exists, even if both panel queries failed.
            return true;
        }

        /// <summary>
        /// Gets the status of a zone.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="zoneId">The zone id.</param>
        /// <param name="stateOpenClose">The state open close.</param>
        /// <param name="stateOmitUnomit">The state omit unomit.</param>
        /// <returns>
        /// True if resp is ok. False otherwise.
        /// </returns>
        public bool GetStatusOfZone(string galaxyId, string zoneId, out ZoneStates_OpenClose stateOpenClose, out ZoneStates_OmitUnomit stateOmitUnomit)
        {
            stateOpenClose = ZoneStates_OpenClose.Unknown;
            stateOmitUnomit = ZoneStates_OmitUnomit.Unomit;
            if (!clients.ContainsKey(galaxyId))
            {
                return false;
            }

            IGalaxyClient client = clients[galaxyId];
            bool retValOpenClose = client.GetZoneState(zoneId, out CommandState state, out stateOpenClose);
            bool retValOmitUnomit = client.GetZoneOmitUnomitStatus(zoneId, out stateOmitUnomit);

            // Both queries are always sent; the result is true only if both succeeded.
            return retValOpenClose && retValOmitUnomit;
        }

        /// <summary>
        /// Gets the status of outputs.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="states">The states.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>
        /// True if resp is ok. False otherwise.
        /// </returns>
        public bool GetStatusOfOutputs(string galaxyId, out SortedList<int, OuputStates> states, out string errorMessage)
        {
            states = new SortedList<int, OuputStates>();
            errorMessage = "";
            if (!clients.ContainsKey(galaxyId))
            {
                return false;
            }

            return clients[galaxyId].GetOutputStates(out states, out errorMessage);
        }

        /// <summary>
        /// Gets the status of output.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="outputId">The output id.</param>
        /// <param name="state">The state.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>
        /// True if resp is ok. False otherwise
        /// </returns>
        public bool GetStatusOfOutput(string galaxyId, string outputId, out OuputStates state, out string errorMessage)
        {
            if (!clients.ContainsKey(galaxyId))
            {
                state = OuputStates.Unknown;
                errorMessage = "Galaxy '" + galaxyId + "' is not initialized";
                return false;
            }

            bool retVal = clients[galaxyId].GetOutputStates(out SortedList<int, OuputStates> states, out errorMessage);
            int oId = GalaxyOutputUtils.ConvertIdToNumber(outputId);
            if(states.ContainsKey(oId))
            {
                state = states[oId];
            }
            else
            {
                state = OuputStates.Unknown;
                return false;
            }

            return retVal;
        }

        /// <summary>
        /// Gets the groups ready to set.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="handshakeMessages">The handshake messages.</param>
        /// <returns>
        /// True if resp is ok. False otherwise.
        /// </returns>
        public bool GetGroupsReadyToSet(string galaxyId, out Dictionary<int, Tuple<SIAMessage, string>> handshakeMessages)
        {
            // Unlike the status methods, these pass-throughs have no known-galaxy check and throw
            // KeyNotFoundException for an unknown id.
            return clients[galaxyId].GetGroupsReadyToSet(out handshakeMessages);
        }

        /// <summary>
        /// Gets the date time.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="handshakeMessages">The handshake messages.</param>
        /// <returns>
        /// True if resp is ok. False otherwise
        /// </returns>
        public bool GetDateTime(string galaxyId, out Dictionary<int, Tuple<SIAMessage, string>> handshakeMessages)
        {
            return clients[galaxyId].GetDateTime(out handshakeMessages);
        }

        /// <summary>
        /// Gets the panel version.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="handshakeMessages">The handshake messages.</param>
        /// <returns>
        /// True if resp is ok. False otherwise
        /// </returns>
        public bool GetPanelVersion(string galaxyId, out Dictionary<int, Tuple<SIAMessage, string>> handshakeMessages)
        {
            return clients[galaxyId].GetPanelVersion(out handshakeMessages);
        }

        /// <summary>
        /// Gets the event update.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="yValue">The y value.</param>
        /// <param name="handshakeMessages">The handshake messages.</param>
        /// <returns>
        /// True if resp is ok. False otherwise
        /// </returns>
        public bool GetEventUpdate(string galaxyId, string yValue, out Dictionary<int, Tuple<SIAMessage, string>> handshakeMessages)
        {
            return clients[galaxyId].GetEventUpdate(yValue, out handshakeMessages);
        }

        /// <summary>
        /// Sends the raw message.
        /// </summary>
        /// <param name="galaxyId">The galaxy id.</param>
        /// <param name="blockCodeCommandAndData">The block code command and data.</param>
        /// <param name="handshakeMessages">The handshake messages.</param>
        /// <returns>
        /// True if resp is ok. False otherwise.
        /// </returns>
        public bool SendRawMessage(string galaxyId, string blockCodeCommandAndData, out Dictionary<int, Tuple<SIAMessage, string>> handshakeMessages)
        {
            return clients[galaxyId].DoHandShake(blockCodeCommandAndData, out handshakeMessages);
        }

        #endregion
    }
}
