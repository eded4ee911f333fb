/*
 * Wraps the Ethernet link to one panel. The constructor chooses a listener class from the model
 * code: one for the Dimension series, another for the Flex series. For Flex models a dev setting
 * can add an IP-check listener on the next port. All listeners share the process's message queue
 * and wait handle. The constructor also builds a handshaker for the panel's IP address, client
 * port and protocol PIN. Start starts the listeners and marks the module connected. The handshake
 * methods hand their calls to the handshaker, and the timer property passes through to the events
 * listener.
 */
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.Interfaces;
using TORDABEX.Galaxy.Communication.ListenerCommunication;
using TORDABEX.Galaxy.Communication.Processes;

using System;

namespace TORDABEX.Galaxy.Communication.CommModules.EthernetModules
{
    /// <summary>
    /// Implements the logic for Ethernet communications.
    /// </summary>
    internal class EthernetModule : ICommunicationModule, IGalaxyListener, IHandshaker
    {
        #region Definitions

        /// <summary>
        /// Becomes true only after Start has started the listeners.
        /// </summary>
        public bool IsConnected { get; private set; }
        private IGalaxyListener eventsListener;
        /// <summary>
        /// Stays null unless the model is a Flex one and the dev IP-check option is on.
        /// </summary>
        private IGalaxyListener ipCheckListener;
        /// <summary>
        /// Used for the outgoing handshake calls, separate from the listeners that receive events.
        /// </summary>
        private IHandshaker handshaker;
        #endregion Definitions

        #region IGalaxyListener interface implementarions

        /// <summary>
        /// GalaxyTimer managed by the events listener.
        /// </summary>
        public GalaxyTimer GalaxyTimer
        {
            // Returns null when no listener exists, instead of throwing.
            get { return eventsListener == null ? null : eventsListener.GalaxyTimer; }
            set 
            {
                // The timer lives on the events listener, so it cannot be stored anywhere before
                // the listener exists.
                if (eventsListener == null)
                    throw new Exception("It can't set timer before listener");

                eventsListener.GalaxyTimer = value; 
            }
        }
        #endregion IGalaxyListener interface implementarions

        #region Construtor

        /// <summary>
        /// Constructor that receives the Galaxy parallel process with the shared outputMessagesQueue. All Event messages handled by the Ethenet Listener will be put in outputMessagesQueue.
        /// </summary>
        /// <param name="galaxyId"></param>
        /// <param name="settings"></param>
        /// <param name="galaxyProcess"></param>
        public EthernetModule(string galaxyId,
                              GalaxySettings settings, 
                              GalaxyProcess galaxyProcess)
        {
            IsConnected = false;

            // An unknown model code throws NotImplementedException, so no module is built for it.
            switch (settings.ModelCode)
            {
                // Dimension series
                case GalaxyModelsConfigurations.GalaxyModelCodes.Galaxy500:
                case GalaxyModelsConfigurations.GalaxyModelCodes.Galaxy1000:
                case GalaxyModelsConfigurations.GalaxyModelCodes.Galaxy2000:
                case GalaxyModelsConfigurations.GalaxyModelCodes.Galaxy3000:
                    LogInfo("Running Ethernet listener for Dimension series");

                    // Events from the panel go into the process's shared queue, and the process's
                    // wait handle is passed to the listener as well.
                    eventsListener = new EthernetListenerForDimensionsSeries(galaxyId, galaxyProcess.MessagesQueue, galaxyProcess.EventWaitHandler, settings, settings.Ethernet_ListenerPort);

                    break;

                // Flex series
                case GalaxyModelsConfigurations.GalaxyModelCodes.Flex8:
                case GalaxyModelsConfigurations.GalaxyModelCodes.Flex20:
                case GalaxyModelsConfigurations.GalaxyModelCodes.Flex50:
                    {
                        LogInfo("Running Ethernet listener for Flex series");

                        eventsListener = new EthernetListenerForFlexSeries(galaxyId, galaxyProcess.MessagesQueue, galaxyProcess.EventWaitHandler, settings, settings.Ethernet_ListenerPort);

                        // IP Check Ethernet listener
                        if (settings.DevMode_IncludeIPCheckListener)
                        {
                            LogInfo("Running IP Check Ethernet listener for Flex series");

                            // Uses the port after the events port; for example, listener port
                            // 10001 gives an IP-check port of 10002.
                            int ipCheckListenerPort = settings.Ethernet_ListenerPort + 1;

                            ipCheckListener = new EthernetListenerForIPCheck(galaxyId, galaxyProcess.MessagesQueue, galaxyProcess.EventWaitHandler, settings, ipCheckListenerPort);
                        }

                        break;
                    }
                default:
                    throw new NotImplementedException(String.Format("There is no listener for Galaxy={0}", settings.ModelCode));
            }
            // handshaker
            this.handshaker = new EthernetHandshaker(settings.Ethernet_GalaxyIP, settings.Ethernet_ClientPort, settings.ProtocolPIN);
        }

        #endregion Construtor

        #region Methods

        /// <summary>
        /// Returns whatever the handshaker returns; the callback receives the outcome, a text and
        /// the step-by-step Handshake record.
        /// </summary>
        public bool DoHandShakeAsync(SIA.Constants.BlockCodes blockCode, string data, Action<bool, string, Handshake> callback)
        {
            return this.handshaker.DoHandShakeAsync(blockCode, data, callback);
        }

        /// <summary>
        /// The synchronous form returns the Handshake record through the out parameter.
        /// </summary>
        public bool DoHandShakeSync(SIA.Constants.BlockCodes blockCode, string data, out Handshake handshakeMessages)
        {
            return this.handshaker.DoHandShakeSync(blockCode, data, out handshakeMessages);
        }

        /// <summary>
        /// The events listener is started first, then the optional IP-check listener.
        /// </summary>
        public void Start()
        {
            eventsListener.Start();

            if (ipCheckListener != null)
                ipCheckListener.Start();

            // Set only after both Start calls return without throwing.
            IsConnected = true;
        }

        /// <summary>
        /// Only the events listener is stopped here.
        /// </summary>
        public void Stop()
        {
            eventsListener.Stop();
        }

        private void LogInfo(string message)
        {
            Logger.LogInfo(LoggerDefinitions.LogSources.EthernetProcess, message);
        }

        #endregion // Methods

        #region Unimplemented methods

        /// <summary>
        /// The interfaces require these two members, but calling either one throws
        /// NotImplementedException.
        /// </summary>
        public bool ProcessMessageReceived(SIA.SIAMessage message)
        {
            throw new NotImplementedException();
        }
        public bool Send(SIA.Constants.BlockCodes blockCode, string data, out SIA.SIAMessage sentMessage, out string errorMessage)
        {
            throw new NotImplementedException();
        }
        #endregion Unimplemented methods
    }
}
