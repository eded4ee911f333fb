namespace TORDABEX.Galaxy.Communication
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using Common;
    using Milestone;
    using SIA;
    using VideoOS.Platform;

    /// <summary>
    /// Class for processing GalaxyClient messages
    /// </summary>
    internal class GalaxyMessageProcessor
    {
        /// <summary>
        /// Gets the galaxy ip.
        /// </summary>
        /// <value>
        /// The galaxy ip.
        /// </value>
        public string GalaxyIp { get; private set; }

        /// <summary>
        /// Gets the galaxy item.
        /// </summary>
        /// <value>
        /// The galaxy item.
        /// </value>
        public Item GalaxyItem { get; private set; }

        /// <summary>
        /// Gets the shared queue.
        /// </summary>
        /// <value>
        /// The shared queue.
        /// </value>
        public ConcurrentQueue<Processes.InterProcessMessage> SharedQueue { get; private set; }

        /// <summary>
        /// Gets the MRE listener and processor.
        /// </summary>
        public EventWaitHandle MREListenerAndProcessor { get; private set; }

        /// <summary>
        /// Cancellation token source
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// The task.
        /// </summary>
        private Task task;

        /// <summary>
        /// Initializes a new instance of the <see cref="GalaxyMessageProcessor"/> class.
        /// </summary>
        /// <param name="galaxyIp">The galaxy ip.</param>
        /// <param name="galaxyItem">The galaxy item.</param>
        /// <param name="queues">The queues.</param>
        /// <param name="mreListenerAndProcessor">The MRE listener and processor.</param>
        public GalaxyMessageProcessor(string galaxyIp, Item galaxyItem, ConcurrentQueue<Processes.InterProcessMessage> queues, EventWaitHandle mreListenerAndProcessor)
        {
            this.GalaxyIp = galaxyIp;
            this.GalaxyItem = galaxyItem;
            this.SharedQueue = queues;
            this.MREListenerAndProcessor = mreListenerAndProcessor;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        /// <exception cref="InvalidConfigurationException">GalaxyMessageProcessor can't run without SharedQueue and MREListenerAndProcessor</exception>
        public void Start()
        {
            // Both are required because Run spins on the queue and blocks on the event.
            if (this.SharedQueue == null || this.MREListenerAndProcessor == null)
            {
                throw new InvalidConfigurationException("GalaxyMessageProcessor can't run without SharedQueue and MREListenerAndProcessor");
            }

            this.cts = new CancellationTokenSource();
            // The token only stops a task that has not started; once running, Run checks it itself
            // after each wake-up.
            this.task = Task.Factory.StartNew(Run, cts.Token);
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            if (this.cts != null)
            {
                this.cts.Cancel();
            }

            if (this.MREListenerAndProcessor != null)
            {
                // Wakes Run from WaitOne so it can see the cancellation; without this Stop would
                // leave the task blocked.
                this.MREListenerAndProcessor.Set();
            }
        }

        /// <summary>
        /// Processing messages.
        /// </summary>
        private void Run()
        {
            while (!cts.IsCancellationRequested)
            {
                // Drains everything queued before waiting, so one signal can cover several
                // messages.
                while (!SharedQueue.IsEmpty)
                {
                    if (SharedQueue.TryDequeue(out Processes.InterProcessMessage msg))
                    {
                        // A failing message is logged and skipped so the loop keeps processing the
                        // rest.
                        try
                        {
                            if (msg.Parse(out string error))
                            {
                                MilestoneEventSender.Instance.SendMessageToMilestone(GalaxyIp, GalaxyItem, msg);
                            }
                            else
                            {
                                Logger.LogError(Common.LoggerDefinitions.LogSources.MessageProcessor, "Error parsing: " + error);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(Common.LoggerDefinitions.LogSources.MessageProcessor, string.Format("Error sending message {0} to galaxy {1}", msg, GalaxyIp), ex);
                        }
                    }
                    else
                    {
                        Logger.LogError(Common.LoggerDefinitions.LogSources.MessageProcessor, string.Format("Can't dequeue message, items in queue: {0}", SharedQueue.Count));
                    }
                }

                // The process's handle resets itself when it lets Run through, so Run blocks
                // here again until the next message is signalled.
                this.MREListenerAndProcessor.WaitOne();
            }

            Logger.LogInfo(Common.LoggerDefinitions.LogSources.MessageProcessor, "Finished normally");
        }
    }
}
