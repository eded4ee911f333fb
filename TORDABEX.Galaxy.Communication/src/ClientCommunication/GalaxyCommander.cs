using System;
using System.Collections.Generic;
using System.Linq;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.Utils;
using TORDABEX.SIA.Constants;
using TORDABEX.SIA.SIACommands;

namespace TORDABEX.Galaxy.Communication.ClientCommunication
{
    /// <summary>
    /// Builds the panel's requests, runs each as one handshake and reads the panel's answer. Groups
    /// go by their number (A1 is 1, D8 is 32), zones and outputs by their number in the model (from
    /// 0 when the panel counts from 0).
    /// Control blocks change the panel, which answers Ack when done and Reject when not: "SA", "UA"
    /// or "RA" and a group number (none: every group) set, unset or reset; "OZ" or "UZ" and a zone
    /// number omit or unomit it; "ON" or "OF" and an output number switch it.
    /// Extended blocks ask, and the panel answers with an extended block that repeats the request and
    /// adds its answer, states as a digit each (the state's value): "G" the groups from 1; "Z" (open
    /// or closed), "O" (omitted) and "P" (outputs) and a first number, the zones or outputs from it,
    /// as many as a block holds; "R" the groups ready to set, "T" the panel's date and time, "V" its
    /// version and "E" and a number, that event of its log counted from the last one.
    /// </summary>
    internal class GalaxyCommander : IGalaxyCommander
    {
        private readonly GalaxySettings settings;
        private readonly IGalaxyModel galaxyModel;
        private readonly IHandshaker handshaker;

        public GalaxyCommander(GalaxySettings settings, IGalaxyModel galaxyModel, IHandshaker handshaker)
        {
            this.settings = settings;
            this.galaxyModel = galaxyModel;
            this.handshaker = handshaker;
        }

        public bool SetGroupSetUnsetReset(GroupCommands command, out CommandState state, string groupId = null)
        {
            string code = command == GroupCommands.Set ? "SA" : command == GroupCommands.Unset ? "UA" : "RA";
            return Exchange(BlockCodes.Control, code + GalaxyGroupUtils.ConvertCharacterAndNumberToNumber(groupId), out _, out state, out _);
        }

        public bool SetZoneOmitUnomit(bool omit, out CommandState state, string zoneId)
        {
            return Exchange(BlockCodes.Control, (omit ? "OZ" : "UZ") + galaxyModel.ConvertZoneIdToNumber(zoneId, settings.SwithRIO), out _, out state, out _);
        }

        public bool SetOutputOnOff(string outputId, bool on, out CommandState state)
        {
            return Exchange(BlockCodes.Control, (on ? "ON" : "OF") + galaxyModel.ConvertOutputIdToNumber(outputId, settings.SwithRIO), out _, out state, out _);
        }

        public bool GetGroupsStatus(out SortedList<int, GroupStates> states)
        {
            states = new SortedList<int, GroupStates>();
            if (!Exchange(BlockCodes.Extend, "G", out string answer, out _, out _))
                return false;
            for (int i = 0; i < answer.Length; i++)
                states.Add(i + 1, ToState(answer[i], GroupStates.NotFound));
            return true;
        }

        /// <summary>NotFound for a group that the panel doesn't list.</summary>
        public bool GetGroupStatus(string groupId, out GroupStates state)
        {
            state = GroupStates.NotFound;
            if (!GetGroupsStatus(out SortedList<int, GroupStates> states)
                || !int.TryParse(GalaxyGroupUtils.ConvertCharacterAndNumberToNumber(groupId), out int number) || !states.ContainsKey(number))
                return false;
            state = states[number];
            return true;
        }

        public bool GetZonesState(out CommandState state, out Dictionary<int, ZoneStates_OpenClose> states)
        {
            return ReadStates("Z", galaxyModel.GetZones().Count, ZoneStates_OpenClose.NotAvailable, out state, out states, out _);
        }

        public bool GetZonesOmitUnomitStatus(out CommandState state, out Dictionary<int, ZoneStates_OmittedNotomitted> states)
        {
            return ReadStates("O", galaxyModel.GetZones().Count, ZoneStates_OmittedNotomitted.Unknown, out state, out states, out _);
        }

        public bool GetZoneState(string zoneId, out CommandState state, out ZoneStates_OpenClose stateOpenClose)
        {
            bool ok = Exchange(BlockCodes.Extend, "Z" + galaxyModel.ConvertZoneIdToNumber(zoneId, settings.SwithRIO), out string answer, out state, out _) && answer.Length > 0;
            stateOpenClose = ok ? ToState(answer[0], ZoneStates_OpenClose.NotAvailable) : ZoneStates_OpenClose.NotAvailable;
            return ok;
        }

        public bool GetZoneOmitUnomitStatus(string zoneId, out ZoneStates_OmittedNotomitted state)
        {
            bool ok = Exchange(BlockCodes.Extend, "O" + galaxyModel.ConvertZoneIdToNumber(zoneId, settings.SwithRIO), out string answer, out _, out _) && answer.Length > 0;
            state = ok ? ToState(answer[0], ZoneStates_OmittedNotomitted.Unknown) : ZoneStates_OmittedNotomitted.Unknown;
            return ok;
        }

        public bool GetOutputStates(out SortedList<int, OuputStates> states, out string errorMessage)
        {
            bool ok = ReadStates("P", galaxyModel.GetOutputs().Count, OuputStates.OffOrDontApply, out _, out Dictionary<int, OuputStates> read, out errorMessage);
            states = new SortedList<int, OuputStates>(read);
            return ok;
        }

        public bool GetGroupsReadyToSet(out Handshake handshakeMessages)
        {
            return Exchange(BlockCodes.Extend, "R", out _, out _, out handshakeMessages);
        }

        public bool GetDateTime(out Handshake handshakeMessages)
        {
            return Exchange(BlockCodes.Extend, "T", out _, out _, out handshakeMessages);
        }

        public bool GetPanelVersion(out Handshake handshakeMessages)
        {
            return Exchange(BlockCodes.Extend, "V", out _, out _, out handshakeMessages);
        }

        public bool GetEventUpdate(string yValue, out Handshake handshakeMessages)
        {
            return Exchange(BlockCodes.Extend, "E" + yValue, out _, out _, out handshakeMessages);
        }

        /// <summary>The first character is the block code, the rest its data.</summary>
        public bool DoHandShake(string blockCodeCommandAndData, out Handshake handshakeMessages)
        {
            return Exchange((BlockCodes)blockCodeCommandAndData[0], blockCodeCommandAndData.Substring(1), out _, out _, out handshakeMessages);
        }

        /// <summary>
        /// Runs one request. state: Ok when the panel answered with Ack or a control or extended
        /// block, Rejected when it rejected the request, NoResult when it didn't answer (or didn't
        /// take the PIN). answer: the data of the panel's block after the request it repeats.
        /// </summary>
        private bool Exchange(BlockCodes blockCode, string data, out string answer, out CommandState state, out Handshake handshake)
        {
            answer = "";
            state = CommandState.NoResult;
            if (!handshaker.DoHandShakeSync(blockCode, data, out handshake)
                || !handshake.TryGetValue(HandshakeStep.E__Receive_ControlExtendAckOrNack, out Tuple<SIA.SIAMessage, string> reply) || reply.Item1 == null)
                return false;

            if (reply.Item1.BlockCode == BlockCodes.Reject)
            {
                state = CommandState.Rejected;
                return false;
            }

            state = CommandState.Ok;
            string text = reply.Item1.DataAsString;
            answer = text.StartsWith(data) ? text.Substring(data.Length) : text;
            return true;
        }

        /// <summary>The states of count zones or outputs from the first number, a block at a time.</summary>
        private bool ReadStates<T>(string code, int count, T unknown, out CommandState state, out Dictionary<int, T> states, out string errorMessage) where T : struct
        {
            states = new Dictionary<int, T>();
            state = CommandState.Ok;
            int first = settings.SwithRIO ? 0 : 1;
            for (int number = first; number < first + count;)
            {
                if (!Exchange(BlockCodes.Extend, code + number, out string answer, out state, out Handshake handshake))
                {
                    errorMessage = state == CommandState.Rejected ? $"Request '{code}{number}' rejected" : handshake?.Values.LastOrDefault()?.Item2;
                    return false;
                }
                if (answer.Length == 0)
                    break;
                foreach (char value in answer)
                    states[number++] = ToState(value, unknown);
            }
            errorMessage = "";
            return true;
        }

        private static T ToState<T>(char value, T unknown) where T : struct
        {
            int number = value - '0';
            return Enum.IsDefined(typeof(T), number) ? (T)Enum.ToObject(typeof(T), number) : unknown;
        }
    }
}
