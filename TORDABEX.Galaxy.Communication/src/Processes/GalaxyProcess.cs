/*
 * Holds the state for one Galaxy panel: its id, model and settings, an auto-reset wait handle and
 * a concurrent queue of InterProcessMessage that threads can share, plus the commander and
 * communication module created by Start. CommunicationModule stays null until Start runs. Before
 * that, IsConnected reports false and Stop cannot be called. At most one message processor can be
 * attached, through Add.
 */
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;
using static TORDABEX.Galaxy.Common.LoggerDefinitions;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.CommModules;
using TORDABEX.Galaxy.Communication.Interfaces;
using TORDABEX.Galaxy.Communication.ListenerCommunication;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using System;
using System.Collections.Concurrent;
using System.Threading;
using VideoOS.Platform.SystemHealthExtension;
using VideoOS.Platform.Config;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;

namespace TORDABEX.Galaxy.Communication.Processes
{
    public class GalaxyProcess
    {
        private readonly string galaxyId;
        private readonly IGalaxyModel galaxyModel;
        private GalaxyMessageProcessor messageProcessor;
        private GalaxyTimer timer;

        public string GalaxyId
        {
            get
            {
                return galaxyId;
            }
        }

        public IGalaxyModel GalaxyModel
        {
            get
            {
                return galaxyModel;
            }
        }

        public GalaxySettings Settings { get; private set; }

        public EventWaitHandle EventWaitHandler { get; private set; }

        public ConcurrentQueue<InterProcessMessage> MessagesQueue { get; private set; }

        public IGalaxyCommander GalaxyCommander { get; private set; }

        public ICommunicationModule CommunicationModule { get; private set; }

        /// <summary>
        /// The null-conditional check makes this false before Start has assigned a module, instead
        /// of throwing.
        /// </summary>
        public bool IsConnected => CommunicationModule?.IsConnected == true;

        public GalaxyProcess(string galaxyId, IGalaxyModel galaxyModel, GalaxySettings settings)
        {
            this.galaxyId = galaxyId;
            this.galaxyModel = galaxyModel;
            this.Settings = settings;

            // This handle starts unsignalled. Each Set releases a single waiting thread, and the
            // handle then resets itself.
            this.EventWaitHandler = new AutoResetEvent(false);
            this.MessagesQueue = new ConcurrentQueue<InterProcessMessage>();
        }

        internal void Start(ICommunicationModule communicationModule)
        {
            this.CommunicationModule = communicationModule;

            // The commander gets the same settings, model and module instance this process keeps.
            // It is built before the module is started.
            this.GalaxyCommander = new GalaxyCommander(Settings, galaxyModel, communicationModule);

            communicationModule.Start();            
        }

        internal void Add(GalaxyMessageProcessor messageProcessor)
        {
            // A second Add on the same process throws. Nothing shown clears the field, so Stop
            // followed by another Add still throws.
            if (this.messageProcessor == null)
            {
                this.messageProcessor = messageProcessor;
            }
            else
            {
                throw new ApplicationException("Process " + galaxyId + " already have a message processor.");
            }
        }

        internal void Stop()
        {
            // Start must have run first: CommunicationModule is null until then, so this call
            // would throw a NullReferenceException.
            CommunicationModule.Stop();
        }

        private void LogInfo(string message) { Logger.LogInfo(LogSources.DashboardService, message); }

        private void LogError(string message) { Logger.LogError(LogSources.DashboardService, message); }
    }
}
