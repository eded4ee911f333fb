/*
 * Names the commands that IGrandStreamManager.CallMethod accepts, spelled exactly as the members
 * stand.
 */
namespace TORDABEX.Intercom.API.Definitions
{
    /// <summary>
    /// Members get implicit values counting up from 0 in declaration order, so inserting or moving
    /// one renumbers every later member and changes any stored or compared numeric value.
    /// </summary>
    public enum PBXCommands
    {
        login,
        challenge,
        getSystemStatus,
        getSystemGeneralStatus,
        listAccount,
        getSIPAccount,
        updateSIPAccount,
        listOutboundRoute,
        listPaginggroup,
        MulticastPaging,
        getPaginggroup,
        updatePaginggroup,
        MulticastPagingHangup,
        addPaginggroup,
        playPromptByOrg,
        listExtensionGroup,
        listPinSets,
        listBridgedChannels,
        listUnBridgedChannels,
        Hangup,
        hold,
        unhold,
        dialRinggroup,
        dialOutboundTwo,
        refuseCall,
        acceptCall,
        dialExtension,
        dialOubound,
        mute,
        unmute,
        applyChanges
    }
}
