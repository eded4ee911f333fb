using System;
using System.Linq;
using System.Reflection;
using TORDABEX.Common;
using TORDABEX.Common.Entities;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.Managers;
using TORDABEX.Galaxy.Communication.Milestone;
using TORDABEX.PluginBase;
using VideoOS.Platform;

namespace TORDABEX.Galaxy.Communication
{
    /// <summary>
    /// The panel link as a plug-in of the video-management server. Its items are the panels, at the
    /// top, with their zones, groups and outputs below them. The task starts the link to each panel
    /// from the panel item's properties and then shows the panel's states on the items' map icons.
    /// </summary>
    public class GalaxyMainPlugin : Definition
    {
        public GalaxyMainPlugin()
        {
            Globals.CallingAssembly = Assembly.GetExecutingAssembly();
            // The panels' silence after which the link raises their disconnection, from the plug-in's settings.
            Inputs = new Generic().Add("checkinterval", Globals.MySetting("DevMode_CheckGalaxyConnectionInterval", GalaxySettings.Default.DevMode_CheckGalaxyConnectionInterval.ToString()));
            Task = StartGalaxies;
        }

        public override void Close()
        {
            GalaxiesManager.Instance.Stop();
        }

        private void StartGalaxies(Generic inputs)
        {
            GalaxySettings.Default.DevMode_CheckGalaxyConnectionInterval = TimeSpan.Parse((string)inputs["checkinterval"]);
            foreach (Item galaxyItem in MyItems.Where(i => i.GetParent() == null))
            {
                GalaxySettings settings = GalaxySettings.From(galaxyItem.Properties);
                bool started = GalaxiesManager.Instance.StartGalaxy(galaxyItem, settings, out string message);
                EnvironmentManager.Instance.Log(!started, GetType().Name, $"Galaxy {settings.GalaxyId} ({galaxyItem.Name}) started: {message}");
                if (started)
                {
                    MilestoneItemUpdater.Instance.UpdateStatusOfGroups(settings.GalaxyId, galaxyItem);
                    MilestoneItemUpdater.Instance.UpdateStatusOfZonesSync(settings.GalaxyId, galaxyItem);
                    MilestoneItemUpdater.Instance.UpdateStatusOfOutputs(settings.GalaxyId, galaxyItem);
                }
            }
        }
    }
}
