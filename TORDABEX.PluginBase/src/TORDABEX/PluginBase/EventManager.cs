/*
 * Turns device notifications into Milestone events, alarms and map icon changes, and puts icons
 * back to default as alarms close. ProcessEvent stores the event on the device, updates its icon,
 * then sends an analytics event and, unless turned off per item, an alarm. HandleEvents subscribes
 * to changed-alarm indications. Its default handler resets the icons of an item, and of the item's
 * parent, once none of them has an open alarm. The static MappedIcons dictionary is shared state:
 * UpdateIconFromEvent writes it, EnsureIconFromItem reads it, and SetDefaultMapIcon clears
 * entries. EVENT_HEADER_TYPE and ALARM_HEADER_TYPE stay null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;
using VideoOS.Platform.Background;
using VideoOS.Platform.Proxy.Alarm;
using TORDABEX.Common;
using static TORDABEX.PluginBase.Admin.ItemControl;
using TORDABEX.Common.Entities;
using System.Diagnostics;
using TORDABEX.PluginBase.ItemsManagement;
using TORDABEX.Utils;

namespace TORDABEX.PluginBase
{
    public class EventsHelper
    {
        
        /// <summary>
        /// Flattens every event name listed under any device kind in Definition.DeviceEvents. A
        /// name listed under two kinds appears twice.
        /// </summary>
        public static List<string> GetEventsToSendOrCreate()
        {
            List<string> ret = new List<string>();
            foreach (var i in Definition.DeviceEvents)
            {
                // Each value must be a List<object> whose elements are strings, or the casts
                // throw.
                foreach(string k in ((List<object>)i.Value))
                {
                    if (HasToSendEvent(k)) ret.Add(k);
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Returns true for any name, so GetEventsToSendOrCreate keeps every listed event.
        /// </summary>
        public static bool HasToSendEvent(string ev)
        {
            return true;
        }

        /// <summary>
        /// Matches ignoring case and surrounding spaces, and returns the UID of the first kind key
        /// that lists the event. For example, " Alarm " matches "alarm" under a kind K, giving
        /// GetUIDFromString(K). With no match, the result is Guid.Empty.
        /// </summary>
        public static Guid GetEventDefaultSource(string ev)
        {
            foreach (var i in Definition.DeviceEvents)
            {
                foreach (string k in ((List<object>)i.Value))
                {
                    if (k.ToLower().Trim() == ev.ToLower().Trim())
                        return Globals.GetUIDFromString(i.Key);
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// The ID comes from the event name alone, through the same function UpdateIconFromEvent
        /// uses on the name plus "_icon".
        /// </summary>
        public static Guid GetEventId(string ev)
        {
            return Globals.GetUIDFromString(ev);
        }
    }

    public class EventManager
    {
        /// <summary>
        /// Last event icon applied per device ObjectId, kept so EnsureIconFromItem can reapply it
        /// after the item is reloaded; dropped when the device goes back to its default icon.
        /// </summary>
        public static Dictionary<Guid, Guid> MappedIcons = new Dictionary<Guid, Guid>();
        public static string EVENT_HEADER_TYPE { get; set; }
        public static string ALARM_HEADER_TYPE { get; set; }
        private const string LOCATION = "EventManager";
        private static MessageCommunication _messageCommunication;
        private static Action<Message, FQID, FQID> _handler;

        /// <summary>
        /// The default handler treats an alarm as open when its State differs from this value.
        /// </summary>
        public static ushort AlarmClosed { get { return 11; } }

        /// <summary>
        /// A null handler means the default one below is used; the chosen one is stored in
        /// _handler, and ChangedAlarmMessageHandler forwards each matching message to it.
        /// </summary>
        public static void HandleEvents(Action<Message, FQID, FQID> handler = null) {
            Action<Message, FQID, FQID> defaultHandler = ((Message m, FQID s, FQID t) => {
                try
                {
                    //Handle my events
                    EnvironmentManager.Instance.Log(false, LOCATION, "Event handled: " + m.MessageId + " >>> " + m.Reason);
                    // Messages whose Data is not a ChangedAlarmData make the cast throw, and the
                    // catch below logs them.
                    ChangedAlarmData alarmData = (ChangedAlarmData)m.Data;
                    if (alarmData != null)
                    {
                        EnvironmentManager.Instance.Log(false, LOCATION, string.Format("Event handled alarmid: {0}", alarmData.AlarmId));

                        var alarms = Definition.MyAlarms();
                        var myalarm = alarms.Where(a => a.Id.Equals(alarmData.AlarmId)).FirstOrDefault();

                        if (myalarm != null)
                        {
                            var myitem = Definition.MyItems.Where(i => i.FQID.ObjectId == myalarm.SourceId).FirstOrDefault();
                            if (myitem != null)
                            {
                                // The item's icon is reset only when no alarm from
                                // Definition.MyAlarms with this item as source is still open.
                                if (alarms.Where(a => a.SourceId == myitem.FQID.ObjectId && a.State != AlarmClosed).Count() == 0)
                                {
                                    SetDefaultMapIcon(myitem);
                                }

                                var parent = myitem.GetParent();
                                if (parent != null)
                                {
                                    // The parent keeps its icon while it, or any of its children,
                                    // has an open alarm. For example, if the alarm on child A
                                    // closes while child B still has one open, A is reset and the
                                    // parent is not.
                                    var hasAlarm = alarms.Where(a => a.SourceId == parent.FQID.ObjectId && a.State != AlarmClosed).Count() > 0;
                                    if (!hasAlarm)
                                    {
                                        foreach (var child in parent.GetChildren())
                                        {
                                            if(alarms.Where(a => a.SourceId == child.FQID.ObjectId && a.State != AlarmClosed).Count() > 0)
                                            {
                                                hasAlarm = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!hasAlarm)
                                    {
                                        SetDefaultMapIcon(parent);
                                    }
                                }
                            }
                        }
                    }

                    
                }
                catch(Exception e)
                {
                    EnvironmentManager.Instance.Log(true, "Events handler", e.ToString());
                }
            });


            if (handler == null) handler = defaultHandler;
            try
            {
                _handler = handler;
                // Start must run before Get for the master site's server, since Get returns the
                // communication started here.
                MessageCommunicationManager.Start(EnvironmentManager.Instance.MasterSite.ServerId);
                _messageCommunication = MessageCommunicationManager.Get(EnvironmentManager.Instance.MasterSite.ServerId);

                // Subscribes over gRPC to changed-alarm indications only. Any failure while
                // starting or registering is logged as a non-error, and events are not handled.
                _messageCommunication.RegisterCommunicationFilter(new MessageReceiver(ChangedAlarmMessageHandler), new CommunicationIdFilter("Server.ChangedAlarmIndication"), null, EndPointType.Grpc);
              
            }
            catch(Exception e)
            {
                EnvironmentManager.Instance.Log(false, LOCATION, e.ToString() ?? "");
            }
        }
        /// <summary>
        /// Restores the kind's default icon, forgets the mapped one so EnsureIconFromItem stops
        /// reapplying it, and notifies the Event Server of the change.
        /// </summary>
        public static void SetDefaultMapIcon(Item item)
        {
            item.MapIconKey = Definition.DefaultKindIcon(item.FQID.Kind);
            MappedIcons.Remove(item.FQID.ObjectId);
            EventServerControl.Instance.ItemStatusChanged(item);
            EnvironmentManager.Instance.Log(false, LOCATION, "Icon changed to default " + item.MapIconKey.ToString() + " in " + item.Name);

        }
        /// <summary>
        /// Returns true after forwarding; with no handler stored, the message is ignored.
        /// </summary>
        private static object ChangedAlarmMessageHandler(Message message, FQID destination, FQID sender)
        {
            if (_handler != null)
                _handler(message, destination, sender);
            return true;
        }

        public static void EnsureIconFromItem(ItemData that, Item parent)
        {
            try
            {
                // Finds the configured item whose property keyed by the record's Id holds that
                // same Id. The item is looked up under the plugin, the given parent and the
                // record's kind.
                Item ent = VideoOS.Platform.Configuration.Instance.GetItemConfigurations(Definition.PluginId, parent, that.RecordKind)
                    .Where(x => (x.GetProperty(that.Id.ToString())) == that.Id.ToString()).FirstOrDefault();
                // Nothing to do when no such item exists or no icon is mapped for it.
                if (ent == null) return;
                if (MappedIcons.ContainsKey(ent.FQID.ObjectId))
                {
                    var icon = MappedIcons[ent.FQID.ObjectId];
                    // An icon missing from the states dictionary makes the indexer throw; the
                    // catch only logs it.
                    var picture = Definition.GetStatesDictionary()[icon];
                    ent.MapIconKey = icon;
                    ent.Icon = picture.ToBitmap();
                    EventServerControl.Instance.ItemStatusChanged(ent);
                    EnvironmentManager.Instance.Log(false, LOCATION, "Icon ensured to :" + icon.ToString() + " to " + ent.Name);
                }

            } catch(Exception e)
            {
                EnvironmentManager.Instance.Log(false, LOCATION, "EnsureIconFromItem (only for debug): " + e.ToString());
            }
        }


        /// <summary>
        /// Order matters: the event name is stored on the device before the icon is derived from it
        /// and before the event and the alarm are sent. n.Device is read directly here, so it must
        /// be set.
        /// </summary>
        public static void ProcessEvent(string EventIdProp, Item panel, NotificationEvent n)
        {
            //Process Events
            EnvironmentManager.Instance.Log(false, Globals.Me.FullName, "Raising EVENT:" + n.AlarmDefinition + " at " + n.Device.Name);
            // Removed first so that Add never meets an existing key, which would make it throw.
            if (n.Device.Properties.ContainsKey(EventIdProp))
                n.Device.Properties.Remove(EventIdProp);
            n.Device.Properties.Add(EventIdProp, n.Event);

            //Send Icon Status
            UpdateIconFromEvent(n);

            //Send Events
            SendToMilestone(panel, n);

            //Send Alarms
            SendAlarmToMilestone(panel, n);
        }

        public static void UpdateIconFromEvent(NotificationEvent msg)
        {
            // For example, event "Fire" maps to GetUIDFromString("Fire_icon").
            Guid icon = Globals.GetUIDFromString(msg.Event + "_icon");
            // Recorded even when the icon is Guid.Empty, so EnsureIconFromItem may later look that
            // value up.
            if (!MappedIcons.ContainsKey(msg.Device.FQID.ObjectId))
                MappedIcons.Add(msg.Device.FQID.ObjectId, icon);
            else
                MappedIcons[msg.Device.FQID.ObjectId] = icon;

            // The item is changed and the Event Server notified only for a non-empty icon that
            // differs from the current one.
            if (icon != Guid.Empty && msg.Device.MapIconKey != icon)
            {
                msg.Device.MapIconKey = icon;
                EventServerControl.Instance.ItemStatusChanged(msg.Device);
                EnvironmentManager.Instance.Log(false, LOCATION, "Icon changed to :" + icon.ToString() + " to "  + msg.Device.Name);
            }
        }

        /// <summary>
        /// Uses the device when one is set, else the panel item passed in.
        /// </summary>
        public static void SendAlarmToMilestone(Item it, NotificationEvent n)
        {
            Item mitem = it;
            if (n.Device != null)
            {
                mitem = n.Device;
                EnvironmentManager.Instance.Log(false, LOCATION, "Event for " + mitem.Name);
            }

            // A missing RaiseAlarms property means alarms are raised; a stored value other than
            // true or false makes bool.Parse throw.
            bool RaiseAlarms = bool.Parse(mitem.GetProperty("RaiseAlarms") ?? "true");
            if (!RaiseAlarms) return;

            EnvironmentManager.Instance.Log(false, LOCATION, $"Alarm from event {n.Event.ToString()} will be fired ! ");


            // Cameras are attached only when ShowCameras is set to true; a missing property means
            // none.
            bool ShowCameras = bool.Parse(mitem.GetProperty("ShowCameras") ?? "false");
            List<Item> vinculatedCameras = GetAssociatedCameras(mitem.GetProperty("AssociatedCameras") ?? "");

            EventSource source = new EventSource
            {
                FQID = mitem.FQID,
                Name = mitem.Name,
            };
            EventHeader eventHeader = new EventHeader
            {
                ID = Guid.NewGuid(),
                Type = ALARM_HEADER_TYPE,
                Timestamp = DateTime.Now,
                Message = n.AlarmDefinition,
                Source = source,
                CustomTag = n.Tags,
            };
            ReferenceList references = new ReferenceList();

            //We add just the vinculate cameras to the reference
            if (ShowCameras)
            {
                // One reference per camera; a null camera gives a reference with a null FQID.
                references.AddRange(vinculatedCameras.Select(e => new Reference() { FQID = e?.FQID }));
            }

            VideoOS.Platform.Data.Alarm alarm = new VideoOS.Platform.Data.Alarm()
            {
                EventHeader = eventHeader,
                ReferenceList = references
            };
            Message message = new Message("Server.NewAlarmCommand")
            {
                Data = alarm
            };

            // Posted as Server.NewAlarmCommand, with the alarm definition text as the message and
            // the notification tags as the custom tag.
            EnvironmentManager.Instance.SendMessage(message);
            EnvironmentManager.Instance.Log(false, LOCATION, "Alarm sent to Eevent Server: " + n.AlarmDefinition);
        }

        public static void SendToMilestone(Item it, NotificationEvent n)
        {
            // The panel name is the device ID unless a device is set, in which case the device's
            // name and item are used.
            string deviceId = it.Name;
            Item mitem = it;            
            if (n.Device != null)
            {
                mitem = n.Device;
                EnvironmentManager.Instance.Log(false, LOCATION, "Event for " + mitem.Name);
                deviceId = mitem.Name;
            }

            SendMessageToMilestone(deviceId, mitem, n.AlarmDefinition, n.Tags, n.Description);
        }

        public static void SendMessageToMilestone(string deviceId, Item item, string messageId, string customTag, string description)
        {

            // Without an item nothing is sent, and the skip is only logged.
            if (item != null)
            {
                VideoOS.Platform.Data.EventSource source = new VideoOS.Platform.Data.EventSource
                {
                    FQID = item.FQID,
                    Name = String.IsNullOrEmpty(description) ? item.Name : description
                };
                EventHeader eventHeader = new EventHeader
                {
                    ID = Guid.NewGuid(),
                    Type = EVENT_HEADER_TYPE,
                    Timestamp = DateTime.Now,
                    Message = messageId,
                    Source = source,
                    CustomTag = customTag
                };
                AnalyticsEvent analyticsEvent = new AnalyticsEvent { EventHeader = eventHeader };
                Message message = new Message("Server.NewEventCommand")
                {
                    Data = analyticsEvent
                };
                EnvironmentManager.Instance.SendMessage(message);
                EnvironmentManager.Instance.Log(false, LOCATION, "Event sent to milestone: " + message.MessageId);
            }
            else
            {
                Logger.LogInfo(typeof(EventManager), $"Event {messageId} from {deviceId} will not be sent to Milestone, because the related item does not exist.");
            }
        }
    }

    /// <summary>
    /// Data for one device notification, as passed to ProcessEvent. AlarmDefinition is both the
    /// event message and the alarm message; Tags becomes the custom tag. The send methods fall back
    /// to the panel item when Device is null.
    /// </summary>
    public class NotificationEvent
    {
        public Item Device;
        public string Event;
        public string AlarmDefinition = "";
        public string Description = "";
        public string Tags = "";
    }
}
