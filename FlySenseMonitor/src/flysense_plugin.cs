#region Usings

using TORDABEX.Common;
using TORDABEX.Common.Entities;
using TORDABEX.PluginBase;
using TORDABEX.RESTfull;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VPB = VideoOS.Platform.Background;
using SR = TORDABEX.RESTfull.API;
using System.Reflection;
using VPI = VideoOS.Platform.Proxy.Alarm;
using VPC = VideoOS.Platform.Client;

#endregion

namespace FlySenseMonitor
{
    public class flysense_plugin : Definition
    {
        #region Responses

        public Dictionary<string, Action<TORDABEX.Common.Entities.Generic>> responses;

        #endregion

        #region Constructor

        public flysense_plugin() : base()
        {
            // The "Actions" handler takes a posted alert: its "camera" names the camera item, and the
            // notification built for the alert's type is raised through EventManager.
            responses = new Dictionary<string, Action<TORDABEX.Common.Entities.Generic>>()
            {
                { "Actions", n =>
                    {
                        var camera = MyItems.FirstOrDefault(i => i.Name == n.Get("camera") as string);
                        var notification = camera == null ? null : GetNotificationEvent(n, camera);
                        if (notification != null) EventManager.ProcessEvent(EventIdPropName, camera, notification);
                    }
                }
            };

            // Setting the calling assembly first lets shared helpers resolve settings and
            // resources against this plugin.
            Globals.CallingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            EnvironmentManager.Instance.Log(false, this.GetType().Name, "Assembly name: " + Globals.CallingAssembly.GetName().Name);

            /* Prepare the Inputs for this plugin */
            Inputs =
                new Generic()
                .Add("handle", Id.ToString() ?? "")
                .Add("hosturl", Globals.MySetting("hosturl", "http://localhost:8091"));

            // The task runs later with the Inputs built above, so hosturl defaults to
            // localhost:8091 when unset.
            Task = Definition_Task;
        }

        #endregion

        #region Events

        #region EventIdProp creation and management

        /// <summary>
        /// Name of the EventIdProp.
        /// This prop is a variable with a fixed value for this plugin.
        /// </summary>
        private static string EventIdPropName = "EventIdProp";

        #endregion

        /// <summary>
        /// This method let you raise an event inside the System Monitor, tied to a device.
        /// </summary>
        /// <param name="data">Array with the information required for the method to work.</param>
        /// <param name="parent">Item of a camera device, where the event will be attached.</param>
        /// <returns>The notification event, or null if it can not be built.</returns>
        private static NotificationEvent GetNotificationEvent(Generic data, Item parent)
        {
            dynamic alertType = data.Get("type");

            // An empty type yields no event; any other unmatched type falls through with
            // event_type left empty.
            if (alertType == "") return null;

            string event_type = "";

            // Each known alert type maps to the key used both for the alarm device UID and the
            // DeviceEvents lookup, so the two must stay in step.
            if(alertType == "Extreme sound")
            {
                event_type = "mobber";
            }

            if (alertType == "sound")
            {
                event_type = "noiser";
            }

            if (alertType == "vape")
            {
                event_type = "vapper";
            }

            if (alertType == "tampering")
            {
                event_type = "tamper";
            }


            // Get the identifier of the event type
            Guid targetAlarmDevice = Globals.GetUIDFromString(event_type);

            try
            {
               

                // Try to get the associated device. If it don't have, will use the camera item.
                Item target = Configuration.Instance.GetItemConfigurations(Definition.PluginId, parent, targetAlarmDevice).FirstOrDefault();

                // With no configured child device for this event type, the camera item itself
                // becomes the notification source.
                if (target == null)
                {
                    // There are no devices attached as sources, so use the item of the device as possible source
                    EnvironmentManager.Instance.Log(false, "GetNotificationEvent", "Item has no childrens, parent will be used as device in this notification.");
                    target = parent;
                }

                // Continue taking the definition of the event
                var deviceEvent = Definition.DeviceEvents.Get(event_type);

     

                // Event types missing from DeviceEvents produce no notification rather than an
                // error.
                if (deviceEvent == null) return null;

                // The entry is expected to be a List<object> whose first element is the alarm
                // name; any other shape throws and is logged below.
                var eventsList = (List<object>)deviceEvent;

                var reportedAlarm = (string)eventsList.FirstOrDefault();

                

                // The description follows "target (parent-alarm) @ time" in sortable format, e.g.
                // "Mic1 (Cam3-Vape) @ 2020-01-01T10:00:00".
                return new NotificationEvent()
                {
                    Event = reportedAlarm,
                    AlarmDefinition = Globals.Traduce(reportedAlarm, ""),
                    Description = $"{target.Name} ({parent.Name}-{reportedAlarm}) @ {DateTime.Now:s}",
                    Device = target
                };
            }
            catch (Exception ex)
            {
                // Any failure during lookup or building is logged as an error and the caller
                // receives null.
                EnvironmentManager.Instance.Log(true, "GetNotificationEvent", ex.ToString());
            }

            return null;
        }

        #endregion

        #region Task

        /// <summary>
        /// Implementation of the component default task.
        /// </summary>
        private void Definition_Task(Generic inputs)
        {
            EnvironmentManager.Instance.Log(false, this.GetType().Name, "Connecting to " + inputs["hosturl"].ToString());
             // The API instance is not kept; the responses dictionary is passed so incoming
             // messages reach the handlers above.
             new API(inputs["hosturl"].ToString(), responses, "api");
        }

        #endregion
    }
}
