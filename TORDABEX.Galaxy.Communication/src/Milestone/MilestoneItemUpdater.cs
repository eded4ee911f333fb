/*
 * Pushes live alarm-panel state of a galaxy onto its Milestone child items. For groups, zones and
 * outputs, the code filters the galaxy item's children by FQID.Kind and asks GalaxiesManager for
 * the current states. It then sets each matching item's MapIconKey and reports the change through
 * EventServerControl. Per-item exceptions are logged and turn the bool result false without
 * stopping the loop. Zone updates can run on a background task, guarded by a static in-progress
 * flag. The zone path chooses via a setting between one bulk request and one request per zone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using VideoOS.Platform;
using VideoOS.Platform.Background;

using TORDABEX.Galaxy;
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Common.Definitions;
using TORDABEX.Galaxy.Communication.Managers;
using TORDABEX.Galaxy.Communication.Utils;
using static TORDABEX.Galaxy.Common.Configurations.GalaxyModelsConfigurations;
using TORDABEX.SIA.SIACommands;

namespace TORDABEX.Galaxy.Communication.Milestone {
	/// <summary>
	/// Singleton: the private constructor and the static _instance field mean Instance is the only
	/// way to reach the methods.
	/// </summary>
	internal class MilestoneItemUpdater {
		#region Public attributes and properties

		public static MilestoneItemUpdater Instance { get { return _instance; } }

		#endregion

		#region Public methods

		/// <summary>
		/// Fetches every group state in one call, keyed by group number, then finds the child item
		/// whose Id property equals the converted group id. Returns false when the fetch fails or
		/// any group throws. Groups with no matching item are only logged at debug level and leave
		/// the result true.
		/// </summary>
		internal bool UpdateStatusOfGroups(string galaxyId, VideoOS.Platform.Item galaxyItem) {
			try {
				bool res;
				SortedList<int, GroupStates> newGroupsStates;
				res = GalaxiesManager.Instance.GetStatusOfGroups(galaxyId, out newGroupsStates);

				if (!res) {
					return false;
				}

				// GetChildren runs once here, but the lazy Where re-filters that child list on
				// every pass of the loop below.
				var groupsItems = galaxyItem.GetChildren().Where(item => item.FQID.Kind == GalaxyMonitorCommonDefinitions.GroupKind);

				foreach (var state in newGroupsStates) {
					try {
						var groupNumber = state.Key.ToString();
						// The numeric key, as a string, is turned by GalaxyGroupUtils into the id
						// form that group items store under their Id property.
						var groupId = GalaxyGroupUtils.ConvertNumberToCharacterAndNumber(groupNumber);
						// SingleOrDefault yields null when no item matches and throws when two
						// items share the id; that exception is caught below and marks the result
						// false.
						var groupItem = groupsItems.Where(g => g.GetProperty(GalaxyItemPropertiesKeys.Id) == groupId).SingleOrDefault();

						UpdateStatusOfGroup(galaxyId, galaxyItem, groupNumber, groupId, groupItem, state.Value);

					} catch (Exception ex) {
						Logger.LogException(LoggerDefinitions.LogSources.GalaxyMainPlugin, string.Format("Error update status of group id={0} of galaxy '{1}' (Id={2})", state.Key, galaxyItem.Name, galaxyId), ex);
						// A failing group does not stop the remaining groups from being updated.
						res = false;
					}
				}

				return res;
			} catch (Exception ex) {
				Logger.LogException(LoggerDefinitions.LogSources.GalaxyMainPlugin, "Error update status of groups of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
				return false;
			}
		}

		/// <summary>
		/// A null item only produces a debug log. A disabled item keeps its current icon and only
		/// produces an info log. An enabled item gets an icon chosen from the group state.
		/// </summary>
		internal void UpdateStatusOfGroup(string galaxyId, VideoOS.Platform.Item galaxyItem, string groupNumber, string groupId, VideoOS.Platform.Item groupItem, GroupStates state) {
			if (groupItem == null) {
				Logger.LogDebug(LoggerDefinitions.LogSources.GalaxyMainPluginItem, "It can't find item group '" + groupId + "' (id=" + groupNumber + "), it will not be updated");
				return;
			}
			if (groupItem.Enabled) {
				groupItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(state);
				// Setting MapIconKey changes only the local item; this call publishes the new
				// status so clients see it.
				EventServerControl.Instance.ItemStatusChanged(groupItem);
			} else {
				Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMainPluginItem, "Group " + groupItem.Name + " of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ") is disabled and it will not be updated");
			}
		}

		/// <summary>
		/// Fire-and-forget: returns at once and discards the bool result of
		/// UpdateStatusOfZonesSync. If the flag shows a run in progress, the call is skipped with
		/// an info log.
		/// </summary>
		internal void UpdateStatusOfZonesAsync(string galaxyId, VideoOS.Platform.Item galaxyItem) {
			if (_updateStatusOfZonesTaskIsInProgress) {
				Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyPluginManager, "UpdateStatusOfZones can't re launch, it is in progress");
				return;
			}
			Task.Factory.StartNew(() => {
				try {
					_updateStatusOfZonesTaskIsInProgress = true;

					Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyPluginManager, "UpdateStatusOfZones - started");
					
					var sw = new Stopwatch();
					sw.Start();

					UpdateStatusOfZonesSync(galaxyId, galaxyItem);

					sw.Stop();

					// Get the elapsed time as a TimeSpan value
					TimeSpan ts = sw.Elapsed;
					// Formats hours, minutes, seconds and hundredths; for example, 1 min 5.237 s
					// gives Milliseconds 237, and 237/10 is 23, so the text is "00:01:05.23".
					string processTime = string.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
					Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyPluginManager, "UpdateStatusOfZones - finished - Elapsed time: " + processTime);

				} finally {
					// Clearing in finally means an exception from the sync update cannot leave
					// later calls blocked by a stuck flag.
					_updateStatusOfZonesTaskIsInProgress = false;
				}
			});
		}

		/// <summary>
		/// When GalaxySettings.Default.DevMode_UpdateStatusOfZones_OneByOne is true, the panel is
		/// queried zone by zone; otherwise all zone states come in one request.
		/// </summary>
		internal bool UpdateStatusOfZonesSync(string galaxyId, VideoOS.Platform.Item galaxyItem) {
			bool res;
			if (TORDABEX.Galaxy.Common.Configurations.GalaxySettings.Default.DevMode_UpdateStatusOfZones_OneByOne) {
				res = UpdateStatusOfZonesSync_OneByOne(galaxyId, galaxyItem);
			} else {
				res = UpdateStatusOfZonesSync_AllTogether(galaxyId, galaxyItem);
			}
			return res;

		}

		/// <summary>
		/// Uses one request for all zone states, keyed by zone id string. The model is resolved
		/// from the galaxy item's ModelType property and passed to the manager. In each tuple,
		/// Item1 is the open/close state and Item2 the omitted state.
		/// </summary>
		private bool UpdateStatusOfZonesSync_AllTogether(string galaxyId, VideoOS.Platform.Item galaxyItem) {
			try {
				var items = galaxyItem.GetChildren().Where(item => item.FQID.Kind == GalaxyMonitorCommonDefinitions.ZoneKind);

				IGalaxyModel galaxyModel = GalaxyModel.GetModel(galaxyItem.GetProperty(GalaxyItemPropertiesKeys.ModelType));

				bool res;
				Dictionary<string, Tuple<ZoneStates_OpenClose, ZoneStates_OmittedNotomitted>> zonesStates;

				res = GalaxiesManager.Instance.GetStatusOfZones(galaxyId, galaxyModel, out zonesStates);

				if (res) {
					
					// Update all zones (enabled && disabled)
					foreach (var item in items) {
						try {
							if (item.Enabled) {

								var zoneId = item.GetProperty(GalaxyItemPropertiesKeys.Id);
								// A zone missing from the returned states is logged as an error
								// and makes the result false; the loop continues with the next
								// zone.
								if (zonesStates.ContainsKey(zoneId)) {
									var state = zonesStates[zoneId];
									var zoneType = item.GetProperty<ZoneType>(GalaxyItemPropertiesKeys.ZoneType);
									// The argument order is omitted state first, then open/close,
									// then zone type.
									item.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(state.Item2, state.Item1, zoneType);
									EventServerControl.Instance.ItemStatusChanged(item);
								} else {
									Logger.LogError(LoggerDefinitions.LogSources.GalaxyMainPluginItem, "Can't find zone " + zoneId + " in states dictionary.");
									res = false;
								}

							} else {
								// Disabled zones still get an icon, Disconnected with Undefined
								// open/close. Enum.Parse reads the raw ZoneType property again and
								// throws on a missing or unknown name; the catch below handles
								// that.
								var zoneType = item.GetProperty<ZoneType>(GalaxyItemPropertiesKeys.ZoneType);
								item.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(ZoneStates_OmittedNotomitted.Disconnected, ZoneStates_OpenClose.Undefined, (TORDABEX.Galaxy.Common.Configurations.ZoneType) Enum.Parse(typeof(ZoneType), item.Properties[GalaxyItemPropertiesKeys.ZoneType.ToString()]));
								EventServerControl.Instance.ItemStatusChanged(item);
								Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMainPluginItem, "Zone " + item.Name + " of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ") is disabled and it will no check for status");
							}
						} catch (Exception ex) {
							Logger.LogException(LoggerDefinitions.LogSources.GalaxyMainPlugin, "Error update status of zone " + item.Name + " of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
							res = false;
						}
					}
				} else {
					// When the bulk fetch fails, no zone item is touched and the method returns
					// false.
					Logger.LogError(LoggerDefinitions.LogSources.GalaxyMainPlugin, "Error requesting for status of zones of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + "), check handshakes.");
					res = false;
				}

				return res;
			} catch (Exception ex) {
				Logger.LogException(LoggerDefinitions.LogSources.GalaxyMainPlugin, "Error in update status of zones of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
				return false;
			}
		}

		/// <summary>
		/// Updates zones one at a time through UpdateStatusOfZone. That method logs its own
		/// exceptions, so a zone failing inside it leaves res true here.
		/// </summary>
		private bool UpdateStatusOfZonesSync_OneByOne(string galaxyId, VideoOS.Platform.Item galaxyItem) {
			try {
				bool res = true;
				var items = galaxyItem.GetChildren().Where(item => item.FQID.Kind == GalaxyMonitorCommonDefinitions.ZoneKind);

				foreach (var item in items) {
					try {
						UpdateStatusOfZone(galaxyId, item);
					} catch (Exception ex) {
						Logger.LogException(LoggerDefinitions.LogSources.GalaxyMainPlugin, "Error update status of zone " + item.Name + " of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
						res = false;
					}
				}
				return res;
			} catch (Exception ex) {
				Logger.LogException(LoggerDefinitions.LogSources.GalaxyMainPlugin, "Error update status of zones of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
				return false;
			}
		}

		/// <summary>
		/// Makes one GalaxiesManager request for this zone and reads the open/close and omitted
		/// states from its out parameters. Disabled zones are shown as Disconnected and are not
		/// queried. Every exception is logged here and never reaches the caller.
		/// </summary>
		internal void UpdateStatusOfZone(string galaxyId, VideoOS.Platform.Item zoneItem) {
			try {
				if (zoneItem.Enabled) {
					String zoneId = zoneItem.GetProperty(GalaxyItemPropertiesKeys.Id);
					ZoneType zoneType = zoneItem.GetProperty<ZoneType>(GalaxyItemPropertiesKeys.ZoneType);

					ZoneStates_OpenClose stateIsOpened;
					ZoneStates_OmittedNotomitted stateIsOmitted;
					GalaxiesManager.Instance.GetStatusOfZone(galaxyId, zoneId, out stateIsOpened, out stateIsOmitted);

					zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(stateIsOmitted, stateIsOpened, zoneType);
					EventServerControl.Instance.ItemStatusChanged(zoneItem);
				} else {
					ZoneType zoneType = zoneItem.GetProperty<ZoneType>(GalaxyItemPropertiesKeys.ZoneType);
					zoneItem.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(ZoneStates_OmittedNotomitted.Disconnected, ZoneStates_OpenClose.Undefined, (TORDABEX.Galaxy.Common.Configurations.ZoneType) Enum.Parse(typeof(ZoneType), zoneItem.Properties[GalaxyItemPropertiesKeys.ZoneType.ToString()]));
					EventServerControl.Instance.ItemStatusChanged(zoneItem);
					Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMainPluginItem, "Zone " + zoneItem.Name + " of GalaxyId=" + galaxyId + " is disabled and it will no check for status");
				}
			} catch (Exception ex) {
				Logger.LogException(LoggerDefinitions.LogSources.GalaxyPluginManager, "Error setting status of zone " + zoneItem.Name, ex);
			}
		}

		/// <summary>
		/// Fetches all output states in one call, keyed by output number. The model then maps each
		/// enabled item's Id to a number for the lookup. The manager's msg text is added to the
		/// error log when the fetch fails, and res is then already false.
		/// </summary>
		internal bool UpdateStatusOfOutputs(string galaxyId, VideoOS.Platform.Item galaxyItem) {
			try {
				var items = galaxyItem.GetChildren().Where(item => item.FQID.Kind == GalaxyMonitorCommonDefinitions.OutputKind);

				IGalaxyModel galaxyModel = GalaxyModel.GetModel(galaxyItem.GetProperty(GalaxyItemPropertiesKeys.ModelType));

				bool res;
				SortedList<int, OuputStates> outputsStates;
				string msg;

				res = GalaxiesManager.Instance.GetStatusOfOutputs(galaxyId, out outputsStates, out msg);

				if (res) {

					foreach (var item in items) {
						try {
							if (item.Enabled) {
								String outputId = item.GetProperty(GalaxyItemPropertiesKeys.Id);
								// The default is false.ToString(), i.e. "False". A missing or
								// unparsable property therefore means numbering does not start at
								// 000.
								var startInZero = galaxyItem.GetProperty(GalaxyItemPropertiesKeys.IsOutputsStartIn000, false.ToString());
								bool isStartIn000;
								if (!Boolean.TryParse(startInZero, out isStartIn000)) {
									isStartIn000 = false;
								}
								// How the Id becomes a number depends on the galaxy model and on
								// isStartIn000. The result must match the keys in outputsStates.
								var outputNumber = galaxyModel.ConvertOutputIdToNumber(outputId, isStartIn000);

								if (outputsStates.ContainsKey(outputNumber)) {
									var outputState = outputsStates[outputNumber];
									item.MapIconKey = GalaxyMonitorCommonDefinitions.Icons.GetIconKey(outputState);
									EventServerControl.Instance.ItemStatusChanged(item);
								} else {
									Logger.LogError(LoggerDefinitions.LogSources.GalaxyMainPluginItem, "Can't find output id=" + outputId + " in states dictionary.");
									res = false;
								}
							} else {
								// Unlike disabled zones, disabled outputs keep their current icon;
								// they are only logged.
								Logger.LogInfo(LoggerDefinitions.LogSources.GalaxyMainPluginItem, "Output '" + item.Name + "' of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ") is disabled and it will no check for status");
							}
						} catch (Exception ex) {
							Logger.LogException(LoggerDefinitions.LogSources.GalaxyMainPlugin, "Error update status of output '" + item.Name + "' of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
							res = false;
						}
					}
				} else {
					Logger.LogError(LoggerDefinitions.LogSources.GalaxyMainPlugin, "Error requesting for status of outputs of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + "), check handshakes: " + msg + ".");
				}
				return res;
			} catch (Exception ex) {
				Logger.LogException(LoggerDefinitions.LogSources.GalaxyMainPlugin, "Error in update status of outputs of galaxy '" + galaxyItem.Name + "' (Id=" + galaxyId + ")", ex);
				return false;
			}
		}

		#endregion

		#region Internal methodes

		/// <summary>
		/// Private, so the only instance is the static one created below.
		/// </summary>
		private MilestoneItemUpdater() {
		}

		#endregion

		#region Private attributes and properties

		/// <summary>
		/// Static and shared by every caller. It is set and cleared only inside the background task
		/// started by UpdateStatusOfZonesAsync.
		/// </summary>
		private static bool _updateStatusOfZonesTaskIsInProgress = false;
		/// <summary>
		/// Created when the type is initialised.
		/// </summary>
		private static readonly MilestoneItemUpdater _instance = new MilestoneItemUpdater();

		#endregion
	}
}
