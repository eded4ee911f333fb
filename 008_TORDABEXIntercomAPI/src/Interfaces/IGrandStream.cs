namespace TORDABEX.Intercom.API.Interfaces
{
    /// <summary>
    /// Operations of the exchange client, one per command.
    /// </summary>
    internal interface IGrandStream
    {
        void Challenge();
        void Login();
        void GetSystemStatus();
        void GetSystemGeneralStatus();
        /// <summary>
        /// The reprocess flag lets the caller ask for the operation to run again; it defaults to
        /// false.
        /// </summary>
        void GetListAccount(bool reprocess = false);
        void GetSIPAccount(bool reprocess = false);
        void UpdateSIPAccount(string _extension);
        void ListOutboundRoute();
        void ListPaginggroup(bool reprocess = false);
        void MulticastPaging();
        void GetPaginggroup(bool reprocess = false);
        /// <summary>
        /// The extension defaults to an empty string, not null.
        /// </summary>
        void UpdatePaginggroup(string _extension = "");
        void MulticastPagingHangup();
        void AddPaginggroup();
        void PlayPromptByOrg();
        void ListBridgedChannels(bool reprocess = false);
        void ListUnBridgedChannels(bool reprocess = false);
        void Hangup();
        void Hold();
        void Unhold();
        void DialRinggroup(bool reprocess = false);
        void DialOutboundTwo();
        void RefuseCall();
        void AcceptCall();
        void DialExtension(bool reprocess = false);
        void DialOutbound();
        void Mute();
        void Unmute();
        void ApplyChanges();
        void ListExtensionGroup();
        void ListPinSets();
    }
}
