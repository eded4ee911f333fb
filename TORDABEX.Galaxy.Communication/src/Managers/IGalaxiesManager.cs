/*
 * Declares what a manager of panel links offers: starting a link from a panel's settings, with or
 * without its item, stopping, and, per panel id, sending group, zone and output commands, reading
 * their states and exchanging handshakes. Each call returns whether it succeeded and gives its
 * result through out parameters; the plug-in's task starts each top-level panel item and logs the
 * returned message.
 */
using System;
using System.Collections.Generic;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.SIA.SIACommands;
using VideoOS.Platform;

namespace TORDABEX.Galaxy.Communication.Managers
{
    /// <summary>The links to the panels, by panel id, and the commands and status reads sent through them.</summary>
    public interface IGalaxiesManager
    {
        bool StartGalaxy(GalaxySettings settings, out string message);

        bool StartGalaxy(Item galaxyItem, GalaxySettings settings, out string message);

        /// <summary>
        /// Called from the plug-in's Close; it takes no panel id.
        /// </summary>
        void Stop();

        /// <summary>
        /// The groupId parameter defaults to null; state holds the panel's answer as NoResult, Ok
        /// or Rejected.
        /// </summary>
        bool SendCommandToGroup(string galaxyId, GroupCommands command, out CommandState state, string groupId = null);

        bool SendCommandToZone(string galaxyId, ZoneCommands command, string zoneId, out CommandState state);

        bool SendCommandToOutput(string galaxyId, OuputCommands command, string outputId, out CommandState state);

        bool GetStatusOfGroups(string galaxyId, out SortedList<int, GroupStates> states);

        bool GetStatusOfGroup(string galaxyId, string groupId, out GroupStates state);

        /// <summary>
        /// Zone states are keyed by zone id text, each pairing open/closed with omitted; group and
        /// output states are keyed by int instead.
        /// </summary>
        bool GetStatusOfZones(string galaxyId, IGalaxyModel galaxyModel, out Dictionary<string, Tuple<ZoneStates_OpenClose, ZoneStates_OmittedNotomitted>> states);

        bool GetStatusOfZone(string galaxyId, string zoneId, out ZoneStates_OpenClose stateOpenClose, out ZoneStates_OmittedNotomitted stateOmitUnomit);

        bool GetStatusOfOutputs(string galaxyId, out SortedList<int, OuputStates> states, out string errorMessage);

        bool GetStatusOfOutput(string galaxyId, string outputId, out OuputStates state, out string errorMessage);

        bool GetGroupsReadyToSet(string galaxyId, out Handshake handshakeMessages);

        bool GetDateTime(string galaxyId, out Handshake handshakeMessages);

        bool GetPanelVersion(string galaxyId, out Handshake handshakeMessages);

        bool GetEventUpdate(string galaxyId, string yValue, out Handshake handshakeMessages);

        bool SendRawMessage(string galaxyId, string blockCodeCommandAndData, out Handshake handshakeMessages);
    }
}
