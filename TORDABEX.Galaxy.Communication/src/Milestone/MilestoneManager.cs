/*
 * Turns SIA messages and other plugin notifications into Milestone analytics events, and keeps the
 * map icons of galaxy, group and zone items in step with them. The SIA overload of
 * SendMessageToMilestone does most of the work. It filters the message by event code, builds one
 * custom tag and resolves the zone and group child items of the galaxy item. It then sends one
 * event per resolved item through the private overload, changes that item's MapIconKey and calls
 * ItemStatusChanged. Group set, unset and partial-set events start a background refresh of every
 * zone icon, which reads the current states from GalaxiesManager either per zone or in one bulk
 * query. A static flag shared by all galaxies stops a second background refresh from starting
 * while one runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using Newtonsoft.Json;
using System.Threading.Tasks;
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Common.Definitions;
using TORDABEX.Galaxy.Communication.Utils;
using TORDABEX.SIA;
using TORDABEX.SIA.SIACommands;
using EventTypes = TORDABEX.SIA.SIAEvents.EventTypes;

namespace TORDABEX.Galaxy.Communication.Milestone
{
    /// <summary>
    /// Single shared instance reached through Instance. It has no instance fields, so all of its
    /// work acts on Milestone items and on GalaxiesManager.
    /// </summary>
    public class MilestoneManager
    {
        #region Constants

        /// <summary>
        /// Put in EventHeader.Type of each event that the private SIA overload builds; the generic
        /// public overload uses its own fixed text instead.
        /// </summary>
        public const string EVENT_HEADER_TYPE = "Galaxy event Type";

        #endregion

        #region Private

        /// <summary>
        /// Created once when the type is initialized; with the constructor private, this is the
        /// only instance and the one that Instance returns.
        /// </summary>
        public static readonly MilestoneManager _instance = new MilestoneManager();

        /// <summary>
        /// Static, so it is shared by every galaxy: while a zone refresh for one galaxy runs, a
        /// request for any galaxy is dropped, not queued. It is set inside the background task and
        /// cleared in that task's finally block.
        /// </summary>
        private static bool _updateStatusOfZonesTaskIsInProgress = false;

        #endregion

        #region Public

        public static MilestoneManager Instance
        {
            get { return _instance; }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Private so that callers go through Instance.
        /// </summary>
        private MilestoneManager()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sends one analytics event for any item. The event type's name becomes Message, a fresh
        /// Guid becomes ID and local time becomes Timestamp. additionalData is serialized to JSON
        /// as the Description, so a null value becomes the text "null". Afterwards
        /// ItemStatusChanged is called on the source.
        /// </summary>
        public void SendMessageToMilestone(
            Item source, 
            EventTypes messageId, 
            string customTag, 
            object additionalData)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent()
            {
                EventHeader = new EventHeader()
                {
                    Name = source.Name,
                    Source = new EventSource() { FQID = source.FQID, Name = source.Name },
                    Message = messageId.ToString(),
                    ID = Guid.NewGuid(),
                    Class = "EventHeader Class - TBD",
                    Type = "EventHeader Type - TBD",
                    Timestamp = DateTime.Now,
                    CustomTag = customTag
                },
                Description = JsonConvert.SerializeObject(additionalData),
            };

            // "Server.NewEventCommand" carries the analytics event to the event server; the SIA
            // path sends the same message type.
            EnvironmentManager.Instance.SendMessage(new Message("Server.NewEventCommand") { Data = analyticsEvent });
            EventServerControl.Instance.ItemStatusChanged(source);
        }

        /// <summary>
        /// Entry point for one decoded SIA message from a galaxy. Codes that HasToSendEvent rejects
        /// are only logged. A zone number raises an event on the zone item and a group number
        /// raises another on the group item, so both are raised when both numbers are present. Only
        /// a message with neither number raises an event on the galaxy item. Each event gets its
        /// own Guid but shares the same customTag.
        /// </summary>
        public void SendMessageToMilestone(string galaxyId, Item galaxyItem, SIAMessage message)
        {
            if (GalaxyEventTypes.HasToSendEvent(message.EventCode))
            {
                // messageId is the enum name of the event type; it becomes the Message of each
                // event and appears in the logs.
                EventTypes eventType = SIAEvents.GetEventType(message.EventCode);
                string messageId = eventType.ToString();
                // The configured format takes the ten placeholders that CustomTagFormat_ForSIAMessage
                // documents, {0} to {9}, in this order; a format with a higher index throws
                // FormatException before any event is sent.
                string customTag = string.Format(
                    GalaxySettings.Default.CustomTagFormat_ForSIAMessage,
                    galaxyId,
                    galaxyItem.Name,
                    message.EventCode,
                    messageId,
                    message.GroupNumber,
                    message.ZoneNumber,
                    message.UserNumber,
                    message.EventDescriptor,
                    message.BlockCode.ToString(),
                    (char)message.BlockCode + message.DataAsString);

                // sourceItem receives the group item; zoneItem receives the zone item, or the
                // galaxy item when FindZoneITem falls back to it.
                Item sourceItem;
                Item zoneItem = null;
                string description;
                // Only ChangeIconStatusGroup and ChangeIconStatusGalaxy assign this; the zone
                // branch never asks for a full zone refresh.
                bool updateStatusOfZones = false;

                // Send event for zone (if it exists)
                if (!string.IsNullOrEmpty(message.ZoneNumber))
                {
                    // FindZoneITem returns null for a disabled zone or for an unmatched one
                    // without fallback; the private overload then only logs, so no null check is
                    // needed before the send.
                    zoneItem = FindZoneITem(galaxyItem, message.ZoneNumber, out description);
                    SendMessageToMilestone(galaxyId, zoneItem, message, messageId, customTag, description);

                    if (zoneItem != null)
                    {
                        // The icon change follows the send and is skipped for null. A
                        // NotImplementedException for an unmapped zone type escapes from here
                        // after the zone event has gone out but before the group branch runs.
                        ChangeIconStatusZone(galaxyId, message.ZoneNumber, zoneItem, message.EventType);
                    }

                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Message " + messageId + " sent for zone " + message.ZoneNumber);
                }

                // Send event for group (if it exists)
                if (!string.IsNullOrEmpty(message.GroupNumber))
                {
                    // Unlike the zone branch, a null group item is logged as an error and no icon
                    // change follows.
                    sourceItem = FindGroupITem(galaxyItem, message.GroupNumber, out description);
                    if (sourceItem == null)
                    {
                        Logger.LogError(
                            LoggerDefinitions.LogSources.GalaxyMonitorPlugin,
                            "It can't send message because it didn't find group '" + message.GroupNumber + "'; Message: [[" + messageId + "]].");
                    }
                    else
                    {
                        SendMessageToMilestone(galaxyId, sourceItem, message, messageId, customTag, description);

                        // Only set, unset and partial-set reports turn updateStatusOfZones on,
                        // which asks for the zone refresh below.
                        ChangeIconStatusGroup(sourceItem, message.EventType, out updateStatusOfZones);

                        Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Message " + messageId + " sent for group " + message.GroupNumber);
                    }
                }

                // Send event for galaxy (if no zone or group number informed in message)
                if (string.IsNullOrEmpty(message.ZoneNumber) && string.IsNullOrEmpty(message.GroupNumber))
                {
                    // With an empty description, the private overload names the event source after
                    // the galaxy item itself.
                    description = "";

                    SendMessageToMilestone(galaxyId, galaxyItem, message, messageId, customTag, description);

                    // ChangeIconStatusGalaxy always returns false, so a galaxy-level event never
                    // triggers the zone refresh.
                    ChangeIconStatusGalaxy(galaxyItem, message.EventType, out updateStatusOfZones);

                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Message " + messageId + " sent for group " + message.GroupNumber);
                }

                // Update zones status
                if (updateStatusOfZones)
                {
                    // Runs in the background without waiting, so this method returns before any
                    // zone icon changes. The request is dropped if a refresh is already running.
                    UpdateStatusOfZonesAsync(galaxyId, galaxyItem);
                }
            }
            else
            {
                // Skipped event codes leave every icon untouched.
                Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Event code " + message.EventCode + " from galaxy " + galaxyId + " will not send to milestone due configuration (HasToRaisEvent is false) ");
            }
        }

        #endregion

        #region Private methods

        // Source received in Milestone event
        private void SendMessageToMilestone(string galaxyIp, Item item, SIAMessage message, string messageId, string customTag, string description)
        {
            // Builds the event for one resolved item; a null item is only logged. Unlike the
            // generic public overload, it sets no Description and calls no ItemStatusChanged,
            // leaving icon updates to the ChangeIconStatus methods.
            if (item != null)
            {
                // The source name is the description when FindZoneITem or FindGroupITem supplied
                // one, otherwise the item's name. For example, an empty description on an item
                // named "Galaxy 1" gives "Galaxy 1".
                EventSource source = new EventSource() { FQID = item.FQID, Name = String.IsNullOrEmpty(description) ? item.Name : description };
                EventHeader eventHeader = new EventHeader()
                {
                    ID = Guid.NewGuid(),
                    Type = EVENT_HEADER_TYPE,
                    Timestamp = DateTime.Now,
                    Message = messageId,
                    Source = source,
                    CustomTag = customTag,
                };

                AnalyticsEvent analyticsEvent = new AnalyticsEvent()
                {
                    EventHeader = eventHeader
                };

                Message msg = new Message("Server.NewEventCommand") { Data = analyticsEvent };
                EnvironmentManager.Instance.SendMessage(msg);
            }
            else
            {
                Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Event code " + message.EventCode + " from galaxy " + galaxyIp + " will not send to milestone because item doesn't exists or it is disabled");
            }
        }

        /// <summary>
        /// Sets a zone's icon from an event. Alarm, tamper, trouble and ground-fault codes in the
        /// first list map straight to the alarm icon for the zone's ZoneType, whether they are
        /// reports or restores. Bypass, opening, closing and system tamper codes re-read the zone's
        /// current state through UpdateStatusOfZone. Every other code is only logged.
        /// </summary>
        private void ChangeIconStatusZone(string galaxyId, string zoneId, Item zoneItem, EventTypes eventType)
        {
            // Only items of the zone kind are changed; a fallback parent item whose kind differs
            // is logged instead.
            if (zoneItem.FQID.Kind == GalaxyMonitorCommonDefinitions.GalaxyMonitorZoneKind)
            {
                switch (eventType)
                {
                    case EventTypes.BurglarAlarmZoneAlarmReport:
                    case EventTypes.HoldUpZoneRestore:
                    case EventTypes.ZoneTamperReport:
                    case EventTypes.ZoneTamperRestore:
                    case EventTypes.TroubleReport:
                    case EventTypes.TroubleRestore:
                    case EventTypes.GroundFaultReport:
                    case EventTypes.GroundFaultRestore:
                        {
                            // Se houver alarme ou tamper, deve prevalecer o status do alarme/tamper
                            switch(zoneItem.GetProperty<ZoneType>(GalaxyItemPropertiesKeys.ZoneType))
                            {
                                // Each handled ZoneType has its own alarm icon key.
                                case ZoneType.Departamental_de_Volume:
                                    zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Zone_Volume_Alarm;
                                    break;

                                case ZoneType.Departamental_de_Auditiva:
                                    zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Zone_GlassBreak_Alarm;
                                    break;

                                case ZoneType.Departamental_de_Contato:
                                    zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Zone_MagneticContact_Alarm;
                                    break;

                                case ZoneType.Departamental_de_Pânico:
                                    zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Zone_PanicButton_Alarm;
                                    break;

                                case ZoneType.Perímetrica:
                                    zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Zone_SeismicDetector_Alarm;
                                    break;

                                default:
                                    // Any other ZoneType throws before MapIconKey or
                                    // ItemStatusChanged is touched, and the exception reaches the
                                    // caller of the public SendMessageToMilestone.
                                    throw new NotImplementedException();
                            }

                            // Reports the changed MapIconKey through EventServerControl, as every
                            // icon change in this class does.
                            EventServerControl.Instance.ItemStatusChanged(zoneItem);
                        }
                        break;

                    // These codes choose no icon themselves. UpdateStatusOfZone synchronously
                    // queries GalaxiesManager for the zone's open/close and omit/unomit state on
                    // the calling thread and sets the icon from that.
                    case EventTypes.ZoneBypass:
                    case EventTypes.ZoneBypassRestore:
                    case EventTypes.ZoneBypassCancel:
                    case EventTypes.OpeningReport:
                    case EventTypes.ClosingReport:
                    case EventTypes.OpeningTooLateReport:
                    case EventTypes.ClosingTooLateReport:
                    case EventTypes.SystemTamperReport:
                    case EventTypes.SystemTamperRestore:
                        // Atualiza o status da zona (caso já possua informação de alarme/tamper)
                        UpdateStatusOfZone(galaxyId, zoneItem);
                        break;

                    // These labels share the default section, so they are logged exactly like
                    // unhandled codes.
                    case EventTypes.SupervisionLossReport:
                    case EventTypes.SupervisionLossRestore:
                    case EventTypes.LowBatteryReport:
                    case EventTypes.LowBatteryRestore:
                    case EventTypes.ExpansionTamperOpen:
                        // Nada a fazer
                    default:
                        Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "It is not implemented yet the change of icon of zone for event " + eventType.ToString());
                        break;
                }
            }
            else
            {
                Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, $"It is not implemented yet the change of icon of zone '{zoneItem.Name}' (kind: {zoneItem.FQID.Kind}) for event {eventType.ToString()}");
            }
        }

        /// <summary>
        /// Sets the group icon for set, unset (including unset after alarm) and partial-set
        /// reports. For those codes only, it tells the caller through updateStatusOfZones to
        /// refresh every zone. Other codes, and items not of the group kind, are only logged and
        /// leave the flag false.
        /// </summary>
        private void ChangeIconStatusGroup(Item item, EventTypes eventType, out bool updateStatusOfZones)
        {
            // An out parameter must be assigned on every path; starting at false covers the
            // logging branches.
            updateStatusOfZones = false;

            if (item.FQID.Kind == GalaxyMonitorCommonDefinitions.GalaxyMonitorGroupKind)
            {
                switch (eventType)
                {
                    case EventTypes.GroupSetReport:
                        item.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Group_Set;
                        EventServerControl.Instance.ItemStatusChanged(item);
                        updateStatusOfZones = true;
                        break;

                    case EventTypes.GroupUnsetReport:
                    case EventTypes.GroupUnsetAfterAlarmReport:
                        item.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Group_Unset;
                        EventServerControl.Instance.ItemStatusChanged(item);
                        updateStatusOfZones = true;
                        break;

                    case EventTypes.PartialSetReport:
                        item.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Group_Partialset;
                        EventServerControl.Instance.ItemStatusChanged(item);
                        updateStatusOfZones = true;
                        break;

                    default:
                        Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "It is not implemented yet the change of icon of group for event " + eventType.ToString());
                        break;
                }
            }
            else
            {
                Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, $"It is not implemented yet the change of icon of group '{item.Name}' (kind: { item.FQID.Kind}) for event { eventType.ToString()}");
            }
        }

        /// <summary>
        /// Only logs: the galaxy icon is never changed, and updateStatusOfZones is always false.
        /// </summary>
        private void ChangeIconStatusGalaxy(Item galaxyItem, EventTypes eventType, out bool updateStatusOfZones)
        {
            updateStatusOfZones = false;
            Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "It is not implemented yet the change of icon of galaxy '" + galaxyItem.Name + "' for event " + eventType.ToString());
        }

        /// <summary>
        ///     Find the child item (zone)
        /// </summary>
        /// <param name="galaxyItem">Parent item (galaxy)</param>
        /// <param name="zoneNumber">Zone number to find child item</param>
        /// <param name="description">Return the description to use</param>
        /// <returns>Child item found or null if doesn't find</returns>
        private Item FindZoneITem(Item galaxyItem, string zoneNumber, out string description)
        {
            // Matches a child of the zone kind whose full-address property equals zoneNumber as
            // text. SingleOrDefault throws InvalidOperationException if two such children exist
            // and returns null when none does.
            Item childItem = galaxyItem.GetChildren().Where(item => item.FQID.Kind == GalaxyMonitorCommonDefinitions.GalaxyMonitorZoneKind
                                                                                && item.Properties[GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString.ToString()] == zoneNumber)
                                                                                .SingleOrDefault();

            if (childItem != null)
            {
                // A disabled zone yields null and an empty description, so no event is sent and
                // the galaxy item is not used in its place.
                if (childItem.Enabled)
                {
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Child item " + zoneNumber + " found and it will send it.");
                    // When the item's name differs from its address, the description combines both
                    // through CustomTagFormat_ForSourceMessageDescription, with {0} as the name
                    // and {1} as the address. For example, name "Hall" and address "1011" fill
                    // those two slots, while a name equal to "1011" is used as it is.
                    if (childItem.Properties.ContainsKey(GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString.ToString()) &&
                            (childItem.Name != childItem.Properties[GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString.ToString()]))
                    {
                        description = string.Format(
                                        GalaxySettings.Default.CustomTagFormat_ForSourceMessageDescription,
                                        childItem.Name,
                                        childItem.Properties[GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString.ToString()]);
                    }
                    else
                    {
                        description = childItem.Name;
                    }
                    return childItem;
                }
                else
                {
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Child item zone '" + zoneNumber + "' is disabled, it will not send events.");
                    description = "";
                    return null;
                }
            }
            else
            {
                // If the first three characters equal DevMode_PrefixForInternalZoneNumber, the
                // galaxy item becomes the source whatever
                // DevMode_SendParentItemIfCantFindChildItem says. Substring(0, 3) needs at least
                // three characters, so a shorter unmatched zone number throws
                // ArgumentOutOfRangeException to the public caller.
                if (zoneNumber.Substring(0, 3) == GalaxySettings.Default.DevMode_PrefixForInternalZoneNumber)
                {
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Child item " + zoneNumber + " (group or zone) not found because it's internal of the galaxy, will send parent item as source");
                    description = galaxyItem.Name;
                    return galaxyItem;
                }
                else
                {
                    // For any other unmatched number, this setting chooses between the galaxy item
                    // as source and no event at all.
                    if (GalaxySettings.Default.DevMode_SendParentItemIfCantFindChildItem)
                    {
                        Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Child item " + zoneNumber + " (zone) not found, it will DO send parent item (as source) due configuration");
                        description = galaxyItem.Name;
                        return galaxyItem;
                    }
                    else
                    {
                        Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Child item " + zoneNumber + " (zone) not found, it will NOT send parent item (as source) due configuration");
                        description = "";
                        return null;
                    }
                }
            }
        }

        /// <summary>
        ///     Find the child item (group)
        /// </summary>
        /// <param name="galaxyItem">Parent item (galaxy)</param>
        /// <param name="groupNumber">Group number to find child item</param>
        /// <param name="description">Return the description to use</param>
        /// <returns>Child item found or null if doesn't find</returns>
        private Item FindGroupITem(Item galaxyItem, string groupNumber, out string description)
        {
            // Group items store their address in converted form, so the group number from the
            // message goes through ConvertNumberToCharacterAndNumber before comparing;
            // UpdateStatusOfGroupsSync converts its keys the same way.
            string groupId = GalaxyGroupUtils.ConvertNumberToCharacterAndNumber(groupNumber);
            // As with zones, duplicate addresses make SingleOrDefault throw, and no match gives
            // null.
            Item childItem = galaxyItem.GetChildren().Where(item => item.FQID.Kind == GalaxyMonitorCommonDefinitions.GalaxyMonitorGroupKind
                                                                                && item.Properties[GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString.ToString()] == groupId)
                                                                                .SingleOrDefault();

            if (childItem != null)
            {
                if (childItem.Enabled)
                {
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Child item " + groupId + " found and it will send it.");
                    if (childItem.Properties.ContainsKey(GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString.ToString()) &&
                            (childItem.Name != childItem.Properties[GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString.ToString()]))
                    {
                        description = string.Format(
                                        GalaxySettings.Default.CustomTagFormat_ForSourceMessageDescription, 
                                        childItem.Name, 
                                        childItem.Properties[GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString.ToString()]);
                    }
                    else
                    {
                        description = childItem.Name;
                    }
                    return childItem;
                }
                else
                {
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Child item group '" + groupId + "' is disabled, it will not send events.");
                    description = "";
                    return null;
                }
            }
            else
            {
                // Groups have no internal-prefix case; only the setting decides whether the galaxy
                // item stands in.
                if (GalaxySettings.Default.DevMode_SendParentItemIfCantFindChildItem)
                {
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Child item " + groupId + " (group) not found, it will DO send parent item (as source) due configuration");
                    description = galaxyItem.Name;
                    return galaxyItem;
                }
                else
                {
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Child item " + groupId + " (group) not found, it will NOT send parent item (as source) due configuration");
                    description = "";
                    return null;
                }
            }
        }

        /// <summary>
        /// Sets every group icon of one galaxy from the group states GalaxiesManager returns, keyed
        /// by integer group number. Each group runs in its own try block, so one failing group does
        /// not stop the rest. A failure before the loop, such as while fetching the states, is
        /// logged once and leaves all icons unchanged.
        /// </summary>
        public void UpdateStatusOfGroupsSync(string galaxyId, Item galaxyItem)
        {
            try
            {
                SortedList<int, GroupStates> statusOfGroups;
                GalaxiesManager.Instance.GetStatusOfGroups(galaxyId, out statusOfGroups);

                IEnumerable<Item> groupItems = galaxyItem.GetChildren().Where(item => item.FQID.Kind == GalaxyMonitorCommonDefinitions.GalaxyMonitorGroupKind);

                // The loop goes over the returned states rather than the items, so a group item
                // without an entry keeps its current icon.
                foreach (var groupInformation in statusOfGroups)
                {
                    try
                    {
                        // Converts the integer key to the address form stored on group items, the
                        // same form FindGroupITem compares against.
                        string groupId = GalaxyGroupUtils.ConvertNumberToCharacterAndNumber(groupInformation.Key);

                        Item groupItem = groupItems
                                        .Where(g => g.GetProperty(GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString) == groupId)
                                        .SingleOrDefault();

                        // A state with no matching item is logged as an error; disabled group
                        // items are skipped.
                        if (groupItem == null)
                        {
                            Logger.LogError(LoggerDefinitions.LogSources.GalaxyDefinition, $"It can't find item group '{groupId}' (id={groupInformation.Key}), it will not be updated");
                        }
                        else if (groupItem.Enabled)
                        {
                            // Atualiza o ícone de status do grupo
                            groupItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(groupInformation.Value);
                            EventServerControl.Instance.ItemStatusChanged(groupItem);
                        }
                        else
                        {
                            Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyDefinition, "Group " + groupItem.Name + " of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ") is disabled and it will not be updated");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(LoggerDefinitions.LogSources.GalaxyStatus, $"Error update status of zone id={groupInformation.Key} of galaxy '{galaxyItem.Name}' (Id={galaxyId})", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(LoggerDefinitions.LogSources.GalaxyStatus, "Error update status of zones of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
            }
        }

        /// <summary>
        /// Starts UpdateStatusOfZonesSync on a new task unless a refresh is already running, and
        /// logs how long the refresh took. The task is not awaited; the refresh methods catch and
        /// log their own errors.
        /// </summary>
        private void UpdateStatusOfZonesAsync(string galaxyId, Item galaxyItem)
        {
            // A request while a refresh runs, for this galaxy or any other, is logged and
            // discarded, and nothing reruns it afterwards.
            if (_updateStatusOfZonesTaskIsInProgress)
            {
                Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "UpdateStatusOfZones can't re launch, it is in progress");
                return;
            }

            Task.Factory.StartNew(() =>
            {
                try
                {
                    _updateStatusOfZonesTaskIsInProgress = true;
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "UpdateStatusOfZones - started");
                    var stopWatch = new Stopwatch();
                    stopWatch.Start();
                    UpdateStatusOfZonesSync(galaxyId, galaxyItem);
                    stopWatch.Stop();
                    // Get the elapsed time as a TimeSpan value.
                    TimeSpan ts = stopWatch.Elapsed;

                    // Format and display the TimeSpan value.
                    string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
                        ts.Hours, ts.Minutes, ts.Seconds,
                        ts.Milliseconds / 10);
                    // The format prints hours, minutes, seconds and hundredths. For example, 1.234
                    // s elapsed gives 00:00:01.23, since 234 ms / 10 = 23.
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "UpdateStatusOfZones - finished - Elapsed time: " + elapsedTime);
                }
                finally
                {
                    // Cleared even when the refresh throws, so later requests are not blocked for
                    // good.
                    _updateStatusOfZonesTaskIsInProgress = false;
                }
            });
        }

        // Update status of zones of galaxy
        public void UpdateStatusOfZonesSync(string galaxyId, Item galaxyItem)
        {
            // When DevMode_UpdateStatusOfZones_OneByOne is set, each zone gets its own
            // GalaxiesManager query; otherwise one query returns all zone states at once.
            if (GalaxySettings.Default.DevMode_UpdateStatusOfZones_OneByOne)
            {
                UpdateStatusOfZonesSync_OneByOne(galaxyId, galaxyItem);
            }
            else
            {
                UpdateStatusOfZonesSync_AllTogether(galaxyId, galaxyItem);
            }
        }

        // Update status of zones of galaxy
        private void UpdateStatusOfZonesSync_AllTogether(string galaxyId, Item galaxyItem)
        {
            // Bulk refresh: a single GetStatusOfZones call for the galaxy's model, after which
            // each enabled zone's icon is set from the dictionary entry under its full-address
            // string.
            try
            {
                IEnumerable<Item> zones = galaxyItem.GetChildren().Where(item => item.FQID.Kind == GalaxyMonitorCommonDefinitions.GalaxyMonitorZoneKind);

                // Get model
                IGalaxyModel model = GalaxyModel.GetModel(galaxyItem.GetProperty(GalaxyItemPropertiesKeys.ModelCode));

                Dictionary<string, Tuple<ZoneStates_OpenClose, ZoneStates_OmitUnomit>> states;
                // Keyed by the same full-address string stored on zone items; in each tuple, Item1
                // is the open/close state and Item2 the omit/unomit state.
                GalaxiesManager.Instance.GetStatusOfZones(galaxyId, model, out states);

                foreach (Item zoneItem in zones)
                {
                    try
                    {
                        if (zoneItem.Enabled)
                        {
                            string zoneNumberProperty = zoneItem.GetProperty(GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString);

                            // A zone absent from the returned states is logged as an error and
                            // keeps its current icon.
                            if (states.ContainsKey(zoneNumberProperty))
                            {
                                Tuple<ZoneStates_OpenClose, ZoneStates_OmitUnomit> stateOfzone = states[zoneNumberProperty];
                                ZoneType zoneType = zoneItem.GetProperty<ZoneType>(GalaxyItemPropertiesKeys.ZoneType);
                                // GetIconKey takes the omit/unomit state first and the open/close
                                // state second, the reverse of the tuple order.
                                zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(stateOfzone.Item2, stateOfzone.Item1, zoneType);
                                EventServerControl.Instance.ItemStatusChanged(zoneItem);
                            }
                            else
                            {
                                Logger.LogError(LoggerDefinitions.LogSources.GalaxyDefinition, $"Can't find zone {zoneNumberProperty} in states dictionary."); 
                            }
                        }
                        else
                        {
                            Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyDefinition, "Zone " + zoneItem.Name + " of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ") is disabled and it will no check for status");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The per-zone catch keeps one failing zone from stopping the loop over
                        // the others.
                        Logger.LogException(LoggerDefinitions.LogSources.GalaxyStatus, "Error update status of zone " + zoneItem.Name + " of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(LoggerDefinitions.LogSources.GalaxyStatus, "Error update status of zones of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")",  ex);
            }
        }

        // Update status of zones of galaxy
        private void UpdateStatusOfZonesSync_OneByOne(string galaxyId, Item galaxyItem)
        {
            // One-by-one refresh: UpdateStatusOfZone runs for each zone child and makes one
            // GetStatusOfZone call per zone.
            try
            {
                IEnumerable<Item> zones = galaxyItem.GetChildren().Where(item => item.FQID.Kind == GalaxyMonitorCommonDefinitions.GalaxyMonitorZoneKind);

                foreach (Item zoneItem in zones)
                {
                    try
                    {
                        UpdateStatusOfZone(galaxyId, zoneItem);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(LoggerDefinitions.LogSources.GalaxyStatus, "Error update status of zone " + zoneItem.Name + " of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(LoggerDefinitions.LogSources.GalaxyStatus, "Error update status of zones of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
            }
        }
        
        /// <summary>
        /// Reads the zone's current state from GalaxiesManager by its full-address string and sets
        /// the icon from it, replacing any alarm icon that ChangeIconStatusZone set earlier.
        /// Disabled zones are only logged, and errors are logged here rather than thrown to the
        /// caller.
        /// </summary>
        private void UpdateStatusOfZone(string galaxyId, Item zoneItem)
        {
            try
            {
                if (zoneItem.Enabled)
                {
                    string zoneNumberAsString = zoneItem.GetProperty(GalaxyItemPropertiesKeys.GalaxyItemFullAddressAsString);
                    ZoneType zoneType = zoneItem.GetProperty<ZoneType>(GalaxyItemPropertiesKeys.ZoneType);

                    // Get connected galaxy and status of zone
                    ZoneStates_OpenClose statusOfZoneOpenClose;
                    ZoneStates_OmitUnomit statusOfZoneOmitUnomit;
                    // Both states for this zone number are read in one call; if it throws,
                    // MapIconKey stays unchanged because the assignment comes after it.
                    GalaxiesManager.Instance.GetStatusOfZone(galaxyId, zoneNumberAsString, out statusOfZoneOpenClose, out statusOfZoneOmitUnomit);

                    // Atualiza o icone de status da zona
                    zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(statusOfZoneOmitUnomit, statusOfZoneOpenClose, zoneType);
                    EventServerControl.Instance.ItemStatusChanged(zoneItem);
                }
                else
                {
                    Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyDefinition, "Zone " + zoneItem.Name + " of GalaxyId=" + galaxyId + " is disabled and it will no check for status");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(LoggerDefinitions.LogSources.GalaxyMonitorPlugin, "Error setting status of zone " + zoneItem.Name, ex);
            }
        }

        #endregion
    }
}
