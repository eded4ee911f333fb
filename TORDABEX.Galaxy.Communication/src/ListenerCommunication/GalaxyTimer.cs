using System;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.Milestone;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA;

namespace TORDABEX.Galaxy.Communication.ListenerCommunication
{
   /// <summary>
   /// Each timer raises a disconnection event to the video system when its panel has not connected
   /// for the configured interval.
   /// </summary>
   public class GalaxyTimer
   {
      private readonly string galaxyIP;
        private readonly VideoOS.Platform.Item galaxyItem;
        private readonly GalaxySettings settings;
        private System.Timers.Timer timer;
        private volatile bool stopped;

        public GalaxyTimer(string galaxyIP, VideoOS.Platform.Item galaxyItem, GalaxySettings settings)
        {
            this.galaxyIP = galaxyIP;
            this.galaxyItem = galaxyItem;
            this.settings = settings;
        }

        /// <summary>
        /// Calling Start again replaces any previous timer, so only one timer per panel fires.
        /// </summary>
        internal void Start()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            stopped = false;
            timer = new System.Timers.Timer();
            timer.Enabled = true;
            timer.Interval = TORDABEX.Galaxy.Common.Configurations.GalaxySettings.Default.DevMode_CheckGalaxyConnectionInterval.TotalMilliseconds;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
        }

        /// <summary>
        /// A stopped timer stays stopped: an event being sent at that moment doesn't restart it.
        /// </summary>
        internal void Stop()
      {
         lock (this)
         {
            stopped = true;
            timer.Stop();
         }
        }

        /// <summary>
        /// The timer is stopped while the event is sent so that a slow send cannot overlap the next
        /// tick.
        /// </summary>
        void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            timer.Stop();
            if (stopped)
                return;

            string customDataEvent = String.Format(TORDABEX.Galaxy.Common.Configurations.GalaxySettings.Default.CustomTagFormat_ForGalaxyDisconnected,
                galaxyIP,
                galaxyItem.Name,
                DateTime.Now);

            GalaxyData sourceObject = new GalaxyData(settings) { ID = galaxyIP, Name = galaxyItem.Name };
            // The disconnection is reported using the RemoteLogon event type.
            MilestoneEventSender.Instance.SendMessageToMilestone(galaxyItem, SIAEvent.RemoteLogon, customDataEvent, sourceObject);

            // The restart means the event repeats every interval for as long as the panel stays
            // silent, until the timer is stopped.
            lock (this)
            {
                if (!stopped)
                    timer.Start();
            }
        }

        /// <summary>
        /// Restarting the timer resets its countdown to the full interval. Before Start has been
        /// called, or once stopped, this does nothing.
        /// </summary>
        internal void Reset()
        {
            lock (this)
            {
                if (timer!=null && !stopped)
                {
                    timer.Stop();
                    timer.Start();
                }
            }
        }
    }
}
