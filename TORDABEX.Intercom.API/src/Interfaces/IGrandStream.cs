/*
 * Declares one void method per remote PBX operation, visible only inside this assembly; because
 * every method returns void, none hands a result back to its caller. Every operation except
 * Challenge and Login takes a reprocess flag, which defaults to false.
 */
namespace TORDABEX.Intercom.API.Interfaces
{
    internal interface IGrandStream
    {
        void Challenge();
        void Login();
        /// <summary>
        /// The reprocess flag is optional throughout, so callers that leave it out pass false.
        /// </summary>
        void GetSystemStatus(bool reprocess = false);
        void GetSystemGeneralStatus(bool reprocess = false);
        void GetListAccount(bool reprocess = false);
        void GetSIPAccount(bool reprocess = false);
        /// <summary>
        /// The extension is required here, unlike UpdatePaginggroup, where it defaults to an empty
        /// string.
        /// </summary>
        void UpdateSIPAccount(string _extension, bool reprocess = false);
        void ListOutboundRoute(bool reprocess = false);
        void ListPaginggroup(bool reprocess = false);
        void MulticastPaging(bool reprocess = false);
        void GetPaginggroup(bool reprocess = false);
        /// <summary>
        /// Because _extension comes first, a caller that sets only reprocess must name the
        /// argument, as in UpdatePaginggroup(reprocess: true).
        /// </summary>
        void UpdatePaginggroup(string _extension = "", bool reprocess = false);
        void MulticastPagingHangup(bool reprocess = false);
        void AddPaginggroup(bool reprocess = false);
        void PlayPromptByOrg(bool reprocess = false);
        void ListBridgedChannels(bool reprocess = false);
        void ListUnBridgedChannels(bool reprocess = false);
        void Hangup(bool reprocess = false);
        void Hold(bool reprocess = false);
        void Unhold(bool reprocess = false);
        void DialRinggroup(bool reprocess = false);
        void DialOutboundTwo(bool reprocess = false);
        void RefuseCall(bool reprocess = false);
        void AcceptCall(bool reprocess = false);
        void DialExtension(bool reprocess = false);
        void DialOutbound(bool reprocess = false);
        void Mute(bool reprocess = false);
        void Unmute(bool reprocess = false);
        void ApplyChanges(bool reprocess = false);
        void ListExtensionGroup(bool reprocess = false);
        void ListPinSets(bool reprocess = false);
    }
}
