/*
 * Declares the panel commands and status reads that GalaxyCommander runs, each as one or more
 * handshakes with the panel, with states and answers returned through out parameters.
 */
using System.Collections.Generic;
using TORDABEX.SIA.SIACommands;

namespace TORDABEX.Galaxy.Communication.ClientCommunication
{
    /// <summary>The commands and status reads of one panel; zones, groups and outputs go by their ids.</summary>
    public interface IGalaxyCommander
    {
        bool SetGroupSetUnsetReset(GroupCommands command, out CommandState state, string groupId = null);

        bool SetZoneOmitUnomit(bool omit, out CommandState state, string zoneId);

        bool SetOutputOnOff(string outputId, bool on, out CommandState state);

        bool GetGroupsStatus(out SortedList<int, GroupStates> states);

        bool GetGroupStatus(string groupId, out GroupStates state);

        /// <summary>
        /// States are keyed by zone number, from 1, or from 0 when SwithRIO is set; a refused block
        /// gives false with a Rejected state.
        /// </summary>
        bool GetZonesState(out CommandState state, out Dictionary<int, ZoneStates_OpenClose> states);

        bool GetZonesOmitUnomitStatus(out CommandState state, out Dictionary<int, ZoneStates_OmittedNotomitted> states);

        bool GetZoneState(string zoneId, out CommandState state, out ZoneStates_OpenClose stateOpenClose);

        bool GetZoneOmitUnomitStatus(string zoneId, out ZoneStates_OmittedNotomitted state);

        /// <summary>
        /// errorMessage is empty on success; otherwise it names the rejected request or gives the
        /// last handshake step's text.
        /// </summary>
        bool GetOutputStates(out SortedList<int, OuputStates> states, out string errorMessage);

        bool GetGroupsReadyToSet(out Handshake handshakeMessages);

        bool GetDateTime(out Handshake handshakeMessages);

        bool GetPanelVersion(out Handshake handshakeMessages);

        /// <summary>
        /// yValue is appended to "E" to pick one event of the panel's log.
        /// </summary>
        bool GetEventUpdate(string yValue, out Handshake handshakeMessages);

        bool DoHandShake(string blockCodeCommandAndData, out Handshake handshakeMessages);
    }
}
