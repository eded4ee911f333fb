using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using TORDABEX.Common;
using TORDABEX.Common.Entities;
using VideoOS.Platform;
using VideoOS.Platform.Proxy.Alarm;

namespace TORDABEX.PluginBase
{
    /// <summary>
    /// Base of the plug-ins: the definition that the host creates. A plug-in sets its Inputs and its
    /// Task in its constructor; at Init the device events of the plug-in are read and alarm changes
    /// handled, and the host then starts the Task with the Inputs as the plug-in's background work.
    /// </summary>
    public abstract class Definition : PluginDefinition
    {
        protected Definition()
        {
            PluginId = Id;
        }

        /// <summary>
        /// Id of the plug-in created last, under which EventManager and the plug-in read their items.
        /// </summary>
        public static Guid PluginId { get; private set; }

        /// <summary>
        /// The event names of each device kind, by the kind's name (the kind's id is the name's UID),
        /// read at Init from DeviceEvents.json beside the plug-in.
        /// </summary>
        public static Generic DeviceEvents { get; private set; } = new Generic();

        /// <summary>The plug-in's items at any depth.</summary>
        public static List<Item> MyItems
        {
            get { return Configuration.Instance.GetItemConfigurations(PluginId); }
        }

        /// <summary>The id of the plug-in, from the name of its class.</summary>
        public override Guid Id
        {
            get { return Globals.GetUIDFromString(GetType().FullName); }
        }

        public Generic Inputs { get; set; }

        public Action<Generic> Task { get; set; }

        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get { return new List<BackgroundPlugin> { new TaskPlugin(this) }; }
        }

        /// <summary>The server's alarms raised on the plug-in's items.</summary>
        public static List<AlarmLine> MyAlarms()
        {
            var mine = new HashSet<Guid>(MyItems.Select(i => i.FQID.ObjectId));
            return AlarmClient.Instance.GetAlarmLines().Where(a => mine.Contains(a.SourceId)).ToList();
        }

        /// <summary>
        /// The icon of an item of the kind with no alarm, named after the kind as an event's icon is
        /// named after the event (name + "_icon").
        /// </summary>
        public static Guid DefaultKindIcon(Guid kind)
        {
            string name = DeviceEvents.Keys.FirstOrDefault(k => Globals.GetUIDFromString(k) == kind) ?? kind.ToString();
            return Globals.GetUIDFromString(name + "_icon");
        }

        /// <summary>
        /// The picture of each icon key: the default of each device kind and the icon of each of its
        /// events, from the plug-in's pictures of the same name.
        /// </summary>
        public static Dictionary<Guid, Icon> GetStatesDictionary()
        {
            var states = new Dictionary<Guid, Icon>();
            foreach (var kind in DeviceEvents)
            {
                states[Globals.GetUIDFromString(kind.Key + "_icon")] = Globals.GetPic(kind.Key + "_icon", SystemIcons.Information);
                foreach (string ev in (List<object>)kind.Value)
                {
                    states[Globals.GetUIDFromString(ev + "_icon")] = Globals.GetPic(ev + "_icon", SystemIcons.Warning);
                }
            }
            return states;
        }

        public override void Init()
        {
            DeviceEvents = Generic.FromFile("DeviceEvents.json");
            EventManager.HandleEvents();
        }

        /// <summary>Runs the plug-in's Task with its Inputs in a thread of its own.</summary>
        private class TaskPlugin : BackgroundPlugin
        {
            private readonly Definition definition;

            public TaskPlugin(Definition definition)
            {
                this.definition = definition;
            }

            public override void Init()
            {
                new Thread(() => definition.Task?.Invoke(definition.Inputs)) { IsBackground = true }.Start();
            }

            /// <summary>The Task has no stop: its thread ends with the host.</summary>
            public override void Close()
            {
            }
        }
    }
}
