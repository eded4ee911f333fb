using System;
using TORDABEX.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.SIA;
using TORDABEX.SIA.SIACommands;

namespace TORDABEX.Galaxy.Common.Definitions
{
    /// <summary>Whether a zone's alarm is on or has been solved.</summary>
    public enum ZoneAlarmStatus
    {
        Alarm,
        Solved,
    }

    /// <summary>
    /// Kinds of the panel's items and their map icons. As in the plug-in base, a kind's id is the
    /// UID of its name and an icon's key the UID of its name and "_icon".
    /// </summary>
    public static class GalaxyMonitorCommonDefinitions
    {
        public static readonly Guid ZoneKind = Globals.GetUIDFromString("GalaxyZone");
        public static readonly Guid GroupKind = Globals.GetUIDFromString("GalaxyGroup");
        public static readonly Guid OutputKind = Globals.GetUIDFromString("GalaxyOutput");

        /// <summary>Icons named Group_{state}, Output_{state} and Zone_{detector}_{state}.</summary>
        public static class Icons
        {
            /// <summary>The detector of each ZoneType, in its order.</summary>
            private static readonly string[] detectors = { "Volume", "GlassBreak", "MagneticContact", "PanicButton", "SeismicDetector" };

            public static readonly Guid Group_Set = GetIconKey(GroupStates.Set);
            public static readonly Guid Group_Unset = GetIconKey(GroupStates.Unset);
            public static readonly Guid Group_Partialset = GetIconKey(GroupStates.Partialset);

            public static Guid GetIconKey(GroupStates state)
            {
                return Key("Group_" + state);
            }

            public static Guid GetIconKey(OuputStates state)
            {
                return Key("Output_" + state);
            }

            public static Guid GetIconKey(ZoneAlarmStatus status, ZoneType zoneType)
            {
                return Key($"Zone_{detectors[(int)zoneType]}_{status}");
            }

            /// <summary>An omitted or disconnected zone shows that; any other shows open or closed.</summary>
            public static Guid GetIconKey(ZoneStates_OmittedNotomitted omitted, ZoneStates_OpenClose openClose, ZoneType zoneType)
            {
                bool shownAsOmitted = omitted == ZoneStates_OmittedNotomitted.Omitted || omitted == ZoneStates_OmittedNotomitted.Disconnected;
                return Key($"Zone_{detectors[(int)zoneType]}_{(shownAsOmitted ? omitted.ToString() : openClose.ToString())}");
            }

            private static Guid Key(string icon)
            {
                return Globals.GetUIDFromString(icon + "_icon");
            }
        }
    }

    public static class GalaxyEventTypes
    {
        /// <summary>Only the SIA events the plug-in knows are raised.</summary>
        public static bool HasToSendEvent(string eventCode)
        {
            return SIAEventHelper.GetEventType(eventCode) != SIAEvent.Unknown;
        }
    }
}
