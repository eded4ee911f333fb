/*
 * Converts alarm-panel events into Milestone analytics events and publishes them to the event
 * server as NewEventCommand messages through EnvironmentManager, using one shared singleton. One
 * overload sends straight from a given item and carries the galaxy data as JSON in the
 * description. The other takes an InterProcessMessage: it drops event codes not configured for
 * sending, builds one custom tag, and resolves the zone and group child items under the galaxy
 * item. It then sends one event per resolved item, updates that item's map icon, and refreshes
 * zone statuses after a group icon change. A message with neither zone nor group is sent from the
 * galaxy item itself.
 */
using System;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using Newtonsoft.Json;
using TORDABEX.SIA;
using TORDABEX.Galaxy.Common.Definitions;
using TORDABEX.Galaxy.Communication.Utils;
using static TORDABEX.Galaxy.Common.LoggerDefinitions;

namespace TORDABEX.Galaxy.Communication.Milestone
{
	internal class MilestoneEventSender
	{
		/// <summary>
		/// Created eagerly by the static initializer; with the private constructor this is the only
		/// instance.
		/// </summary>
		static readonly MilestoneEventSender _instance = new MilestoneEventSender();

		#region Constructor and Instances

		public static MilestoneEventSender Instance
		{
			get { return _instance; }
		}

		private MilestoneEventSender()
		{
		}

		#endregion Constructor and Instances

		/// <summary>
		/// Header type stamped on every event built by the private overload; the public overload
		/// that takes an SIAEvent sets its own placeholder type instead.
		/// </summary>
		public const string EVENT_HEADER_TYPE = "Galaxy event Type";
		#region internal methods

		/// <summary>
		/// Sends one event from the caller's item with no event-type filtering, then calls
		/// ItemStatusChanged on that item so the event server sees a status change.
		/// </summary>
		internal void SendMessageToMilestone(Item source, SIAEvent messageId, string customTag, GalaxyData galaxyData)
		{
			AnalyticsEvent analyticsEvent = new AnalyticsEvent();

			analyticsEvent.EventHeader = new EventHeader();
			analyticsEvent.EventHeader.Name = source.Name;
			analyticsEvent.EventHeader.Source = new EventSource
			{
				FQID = source.FQID,
				Name = source.Name
			};

			//To view them on Event Server Log, we need SIAMessage description
			analyticsEvent.EventHeader.Message = messageId.ToString();
			// A new Guid per call keeps each event distinct, even when the same source repeats the
			// same message.
			analyticsEvent.EventHeader.ID = Guid.NewGuid();

			analyticsEvent.EventHeader.Class = "EventHeader Class - TBD";

			analyticsEvent.EventHeader.Type = "EventHeader Type - TBD";

			// Local time, not UTC.
			analyticsEvent.EventHeader.Timestamp = DateTime.Now;
			analyticsEvent.EventHeader.CustomTag = customTag;

			// Newtonsoft serialization of the whole payload; a null galaxyData produces the text
			// "null".
			analyticsEvent.Description = JsonConvert.SerializeObject(galaxyData);

			var message = new Message(MessageId.Server.NewEventCommand)
			{
				Data = analyticsEvent
			};

			EnvironmentManager.Instance.SendMessage(message);

			// Runs after the event is sent, so the event is published even if the status
			// notification fails.
			EventServerControl.Instance.ItemStatusChanged(source);			
		}

		/// <summary>
		/// Zone and group are handled independently: a message with ZoneNumber "1001" and
		/// GroupNumber "2" yields two events, one per found item. The galaxy item is the source
		/// only when both numbers are empty.
		/// </summary>
		internal void SendMessageToMilestone(string galaxyId, VideoOS.Platform.Item galaxyItem, InterProcessMessage message)
		{
			// Event codes not enabled by GalaxyEventTypes are only logged.
			if (GalaxyEventTypes.HasToSendEvent(message.EventCode))
			{
				SIAEvent siaEvent = SIAEventHelper.GetEventType(message.EventCode);
				string messageId = siaEvent.ToString();

				// Built once and shared by every event sent for this message.
				string customTag = GetCustomTag(galaxyId, galaxyItem, message, siaEvent);

				Item item;
				Item zoneItem = null;
				string description;

				// Only the group and galaxy branches can set this; the zone branch never does.
				bool updateStatusOfZones = false;
				if (!String.IsNullOrEmpty(message.ZoneNumber))
				{
					// May return the galaxy item itself through the fallback rules.
					// ChangeIconStatusZone then fails its kind check and only logs.
					zoneItem = FindZoneITem(galaxyItem, message.ZoneNumber, out description);
					if (zoneItem == null)
					{
						Logger.LogInfo(LogSources.MessageSending, "Message " + messageId + " for zone " + message.ZoneNumber + " will NOT SEND due configuration.");
					}
					else
					{
						SendMessageToMilestone(galaxyId, zoneItem, message, messageId, customTag, description);
						ChangeIconStatusZone(galaxyId, message.ZoneNumber, zoneItem, message.SIAEvent);

						Logger.LogInfo(LogSources.MessageSending, "Message " + messageId + " sent for zone " + message.ZoneNumber);
					}
				}

				if (!String.IsNullOrEmpty(message.GroupNumber))
				{
					item = FindGroupITem(galaxyItem, message.GroupNumber, out description);
					if (item == null)
					{
						Logger.LogInfo(LogSources.MessageSending, "It can't send message because it didn't find group '" + message.GroupNumber + "'; Message: [[" + messageId + "]].");
					}
					else
					{
						SendMessageToMilestone(galaxyId, item, message, messageId, customTag, description);
						// The out value overwrites the flag, so the last branch that ran decides
						// whether zones are refreshed.
						ChangeIconStatusGroup(item, message.SIAEvent, out updateStatusOfZones);
						Logger.LogInfo(LogSources.MessageSending, "Message " + messageId + " sent for group " + message.GroupNumber);
					}
				}

				if (String.IsNullOrEmpty(message.ZoneNumber) && String.IsNullOrEmpty(message.GroupNumber))
				{
					description = "";
					SendMessageToMilestone(galaxyId, galaxyItem, message, messageId, customTag, description);
					ChangeIconStatusGalaxy(galaxyItem, message.SIAEvent, out updateStatusOfZones);
					Logger.LogInfo(LogSources.MessageSending, "Message " + messageId + " sent for group " + message.GroupNumber);
				}

				// Runs once after all events for the message, and only when a group icon was
				// changed.
				if (updateStatusOfZones)
					MilestoneItemUpdater.Instance.UpdateStatusOfZonesAsync(galaxyId, galaxyItem);
			}
			else
			{
				Logger.LogInfo(LogSources.MessageSending, "Event code " + message.EventCode + " from galaxy " + galaxyId + " will not send to milestone due configuration (HasToRaisEvent is false) ");
			}
		}
		#endregion internal methods

		#region private functions

		/// <summary>
		/// A per-event property "Format_" plus the event name on the galaxy item overrides the
		/// default format. Placeholders {0}..{9} are galaxy id, galaxy name, event code, SIA event,
		/// group, zone, user, descriptor, block code and command data. For example, "{0}-{3}-Z{5}"
		/// with id "G1", event BA and zone "1001" gives "G1-BA-Z1001".
		/// </summary>
		string GetCustomTag(string galaxyId, VideoOS.Platform.Item galaxyItem, TORDABEX.Galaxy.Communication.Processes.InterProcessMessage message, SIAEvent siaEvent)
		{
			try
			{
				string format;
				//The format can be customized per event in the properties of the galaxy item
				string key = "Format_" + siaEvent.ToString();
				if (galaxyItem.Properties.ContainsKey(key))
				{
					format = galaxyItem.Properties[key];
				}
				else
				{
					format = GalaxySettings.Default.CustomTagFormat_ForSIAMessage;
				}
				return string.Format(format, galaxyId, galaxyItem.Name, message.EventCode, siaEvent.ToString(), message.GroupNumber, message.ZoneNumber, message.UserNumber, message.EventDescriptor, message.BlockCode.ToString(), message.MessageCommandAndData);
			}
			catch (Exception ex)
			{
				// A format error in a custom format lands here and the default format is used
				// instead. If the default also fails, the exception escapes the catch.
				Logger.LogException(LogSources.MessageSending, "Error getting custom tag (check configuration), " + ex.ToString() + ": " + ex.Message, ex);
				return string.Format(GalaxySettings.Default.CustomTagFormat_ForSIAMessage, galaxyId, galaxyItem.Name, message.EventCode, siaEvent.ToString(), message.GroupNumber, message.ZoneNumber, message.UserNumber, message.EventDescriptor, message.BlockCode.ToString(), message.MessageCommandAndData);
			}

		}

		/// <summary>
		/// The first parameter receives the galaxy id and is used only in the log text. Source name
		/// prefers the description and falls back to the item name. No Description or status
		/// notification is set here; the icon methods notify separately.
		/// </summary>
		void SendMessageToMilestone(string galaxyIp, VideoOS.Platform.Item item, InterProcessMessage message, string messageId, string customTag, string description)
		{
			if (item != null)
			{
				var source = new VideoOS.Platform.Data.EventSource()
				{
					FQID = item.FQID,
					Name = String.IsNullOrEmpty(description) ? item.Name : description
				};

				var eventHeader = new VideoOS.Platform.Data.EventHeader()
				{
					ID = Guid.NewGuid(),
					Type = EVENT_HEADER_TYPE,
					Timestamp = DateTime.Now,
					Message = messageId,
					Source = source,
					CustomTag = customTag
				};

				var analyticsEvent = new AnalyticsEvent() { EventHeader = eventHeader };

				var result = new Message(MessageId.Server.NewEventCommand) { Data = analyticsEvent };
				EnvironmentManager.Instance.SendMessage(result);
			}
			else
			{
				Logger.LogInfo(LogSources.MessageSending, "Event code " + message.EventCode + " from galaxy " + galaxyIp + " will not send to milestone because item doesn't exists or it is disabled");
			}

		}

		/// <summary>
		/// Acts only on items of zone kind. The first event set resets the icon to Solved for the
		/// zone's type. The second set asks MilestoneItemUpdater to recompute that zone's status.
		/// Every other event is only logged.
		/// </summary>
		void ChangeIconStatusZone(string galaxyId, string zoneId, Item zoneItem, SIAEvent siaEvent)
		{
			if (zoneItem.FQID.Kind == GalaxyMonitorCommonDefinitions.ZoneKind)
			{
				switch (siaEvent)
				{
					case SIAEvent.NC:
					case SIAEvent.KH:
					case SIAEvent.KX:
					case SIAEvent.QH:
					case SIAEvent.XJ:
					case SIAEvent.XW:
					case SIAEvent.Xe:
					case SIAEvent.YZ:
						// The zone type stored in the item's properties picks the icon variant
						// that goes with the Solved status.
						ZoneType zoneType = zoneItem.GetProperty<ZoneType>(GalaxyItemPropertiesKeys.ZoneType);
						zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(ZoneAlarmStatus.Solved, zoneType);
						EventServerControl.Instance.ItemStatusChanged(zoneItem);
						break;
					case SIAEvent.BA:
					case SIAEvent.BV:
					case SIAEvent.BR:
					case SIAEvent.JA:
					case SIAEvent.JR:
					case SIAEvent.OP:
					case SIAEvent.OQ:
					case SIAEvent.TA:
					case SIAEvent.TR:
						MilestoneItemUpdater.Instance.UpdateStatusOfZone(galaxyId, zoneItem);
						break;
					case SIAEvent.CI:
					case SIAEvent.CE:
					case SIAEvent.CP:
					case SIAEvent.JX:
					case SIAEvent.JT:
					default:
						Logger.LogInfo(LogSources.MessageSending, "It is not implemented yet the change of icon of zone for event " + siaEvent.ToString());
						break;
				}
			}
			else
			{
				Logger.LogInfo(LogSources.MessageSending, string.Format("It is not implemented yet the change of icon of zone '{0}' (kind: {1}) for event {2}", zoneItem.Name, zoneItem.FQID.Kind, siaEvent.ToString()));
			}
		}
		/// <summary>
		/// The flag starts false and becomes true only when one of the four events changes the
		/// group icon. The caller uses it to refresh all zones of the galaxy.
		/// </summary>
		void ChangeIconStatusGroup(Item item, SIAEvent siaEvent, out bool updateStatusOfZones)
		{
			updateStatusOfZones = false;
			if (item.FQID.Kind == GalaxyMonitorCommonDefinitions.GroupKind)
			{
				switch (siaEvent)
				{
					case SIAEvent.CG:
						item.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Group_Set;
						EventServerControl.Instance.ItemStatusChanged(item);
						updateStatusOfZones = true;
						break;
					case SIAEvent.OG:
					case SIAEvent.OI:
						item.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Group_Unset;
						EventServerControl.Instance.ItemStatusChanged(item);
						updateStatusOfZones = true;
						break;
					case SIAEvent.CL:
						item.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.Group_Partialset;
						EventServerControl.Instance.ItemStatusChanged(item);
						updateStatusOfZones = true;
						break;
					default:
						Logger.LogInfo(LogSources.MessageSending, "It is not implemented yet the change of icon of group for event " + siaEvent.ToString());
						break;
				}
			}
			else
			{
				Logger.LogInfo(LogSources.MessageSending, string.Format("It is not implemented yet the change of icon of group '{0}' (kind: {1}) for event {2}", item.Name, item.FQID.Kind, siaEvent.ToString()));
			}
		}
		/// <summary>
		/// Changes no icon, so galaxy-level events never trigger a zone refresh.
		/// </summary>
		void ChangeIconStatusGalaxy(Item galaxyItem, SIAEvent siaEvent, out bool updateStatusOfZones)
		{
			updateStatusOfZones = false;
			Logger.LogInfo(LogSources.MessageSending, "It is not implemented yet the change of icon of galaxy '" + galaxyItem.Name + "' for event " + siaEvent.ToString());
		}

		/// <summary>
		/// Matches the one child of zone kind whose Address property equals zoneNumber.
		/// SingleOrDefault throws InvalidOperationException if two children match.
		/// </summary>
		Item FindZoneITem(Item galaxyItem, string zoneNumber, out string description)
		{
			var item = galaxyItem.GetChildren().Where(t => t.FQID.Kind == GalaxyMonitorCommonDefinitions.ZoneKind && t.Properties[GalaxyItemPropertiesKeys.Address.ToString()] == zoneNumber).SingleOrDefault();
			if (item != null)
			{
				if (item.Enabled)
				{
					Logger.LogInfo(LogSources.MessageSending, "Child item " + zoneNumber + " found and it will send it.");
					// When the name differs from the address, both go through the description
					// format setting. With a format "{0} ({1})", name "Front door" and address
					// "1001", this gives "Front door (1001)".
					if (item.Properties.ContainsKey(GalaxyItemPropertiesKeys.Address.ToString()) && item.Name != item.Properties[GalaxyItemPropertiesKeys.Address.ToString()])
					{
						description = string.Format(GalaxySettings.Default.CustomTagFormat_ForSourceMessageDescription, item.Name, item.Properties[GalaxyItemPropertiesKeys.Address.ToString()]);
					}
					else
					{
						description = item.Name;
					}
					return item;
				}
				else
				{
					// A disabled zone returns null, so the caller sends nothing for it and changes
					// no icon.
					Logger.LogInfo(LogSources.MessageSending, "Child item zone '" + zoneNumber + "' is disabled, it will not send events.");
					description = "";
					return null;
				}
			}
			else
			{
				//Internal zone numbers has prefix number, if doesn't find child item, send from main galaxy
				if (zoneNumber.Substring(0, 3) == GalaxySettings.Default.DevMode_PrefixForInternalZoneNumber)
				{
					// Reached when the first three characters equal the internal-zone prefix
					// setting; the galaxy item becomes the source.
					Logger.LogInfo(LogSources.MessageSending, "Child item " + zoneNumber + " (group or zone) not found because it's internal of the galaxy, will send parent item as source");
					description = galaxyItem.Name;
					return galaxyItem;
				}

				// Any other unknown zone falls back to the galaxy item only when this setting is
				// on; otherwise null stops the send.
				if (GalaxySettings.Default.DevMode_SendParentItemIfCantFindChildItem)
				{
					Logger.LogInfo(LogSources.MessageSending, "Child item " + zoneNumber + " (zone) not found, it will DO send parent item (as source) due configuration");
					description = galaxyItem.Name;
					return galaxyItem;
				}
				else
				{
					Logger.LogInfo(LogSources.MessageSending, "Child item " + zoneNumber + " (zone) not found, it will NOT send parent item (as source) due configuration");
					description = "";
					return null;
				}
			}
		}

		/// <summary>
		/// Unlike zones, there is no internal-prefix fallback here; an unknown group depends only
		/// on the parent-fallback setting.
		/// </summary>
		Item FindGroupITem(Item galaxyItem, string groupNumber, out string description)
		{
			//Slash and letter must be added to convert number to number siple

			string groupId = GalaxyGroupUtils.ConvertNumberToCharacterAndNumber(groupNumber);

			// Matches against the converted group id, not the raw number, because the Address
			// values of group children are compared with the converted form.
			var item = galaxyItem.GetChildren().Where(t => t.FQID.Kind == GalaxyMonitorCommonDefinitions.GroupKind && t.Properties[GalaxyItemPropertiesKeys.Address.ToString()] == groupId).SingleOrDefault();
			if (item != null)
			{
				if (item.Enabled)
				{
					Logger.LogInfo(LogSources.MessageSending, "Child item " + groupId + " found and it will send it.");
					if (item.Properties.ContainsKey(GalaxyItemPropertiesKeys.Address.ToString()) && item.Name != item.Properties[GalaxyItemPropertiesKeys.Address.ToString()])
					{
						description = string.Format(GalaxySettings.Default.CustomTagFormat_ForSourceMessageDescription, item.Name, item.Properties[GalaxyItemPropertiesKeys.Address.ToString()]);
					}
					else
					{
						description = item.Name;
					}
					return item;
				}
				else
				{
					Logger.LogInfo(LogSources.MessageSending, "Child item group '" + groupId + "' is disabled, it will not send events.");
					description = "";
					return null;
				}
			}
			else
			{
				if (GalaxySettings.Default.DevMode_SendParentItemIfCantFindChildItem)
				{
					Logger.LogInfo(LogSources.MessageSending, "Child item " + groupId + " (group) not found, it will DO send parent item (as source) due configuration");
					description = galaxyItem.Name;
					return galaxyItem;
				}
				else
				{
					Logger.LogInfo(LogSources.MessageSending, "Child item " + groupId + " (group) not found, it will NOT send parent item (as source) due configuration");
					description = "";
					return null;
				}
			}

		}

		#endregion private functions
	}
}
