using System.Linq;
using Newtonsoft.Json.Linq;
using TORDABEX.Intercom.API;
using TORDABEX.Intercom.API.Definitions;
using Xunit;

namespace TORDABEX.Tests.Intercom
{
    /// <summary>The commands whose bodies were empty, run through PBXIntercomManager.CallMethod against the PBX stand-in.</summary>
    public class PBXCommandTests
    {
        [Fact]
        public void SystemStatusAndGeneralStatusAreRead()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                manager.CallMethod(PBXCommands.getSystemStatus);
                Assert.Equal("20EZ0000SIM", manager.PbxIntercom.ItemResponseSystemStatus.response.Serial_Number);
                Assert.False(string.IsNullOrEmpty(manager.PbxIntercom.ItemResponseSystemStatus.response.Up_Time));

                manager.CallMethod(PBXCommands.getSystemGeneralStatus);
                Assert.Equal("UCM6302", manager.PbxIntercom.ItemResponseSystemGeneralStatus.response.ProductModel);
            }
        }

        [Fact]
        public void UpdateSipAccountChangesThePermissionAndApplyChangesReportsIt()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                manager.CallMethod(PBXCommands.updateSIPAccount, "1006;local");
                Assert.Equal(0, manager.ReturnedErrorStatusValue);
                Assert.Equal("local", (string)pbx.Data["accounts"].First(a => (string)a["extension"] == "1006")["permission"]);

                // applyChanges reports the pending setting left by the update just made,
                // "extension 1006".
                manager.CallMethod(PBXCommands.applyChanges);
                Assert.Equal("extension 1006", manager.PbxIntercom.ItemResponseApplyChanges.response.Settings);
            }
        }

        [Fact]
        public void OutboundRoutesExtensionGroupsAndPinSetsAreListed()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                manager.CallMethod(PBXCommands.listOutboundRoute);
                manager.CallMethod(PBXCommands.listExtensionGroup);
                manager.CallMethod(PBXCommands.listPinSets);

                // Assert.Single both requires exactly one entry and returns it, so its field can
                // be compared.
                Assert.Equal("SIPTrunk", Assert.Single(manager.PbxIntercom.ItemResponseListOutboundRoute.response.Outbound_Route).Outbound_Rt_Name);
                Assert.Equal("1006,6408", Assert.Single(manager.PbxIntercom.ItemResponseListExtensionGroup.response.Extension_Group).Members);
                Assert.Equal("Staff", Assert.Single(manager.PbxIntercom.ItemResponseListPinSets.response.Pin_Sets_Id).Pin_Sets_Name);
            }
        }

        [Fact]
        public void APaginggroupIsAddedOnceAndThenUpdated()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                // The parameters are extension, name, type and members. A first add reports
                // Need_Apply as yes.
                manager.CallMethod(PBXCommands.addPaginggroup, "6301;Doors;2way;1006,6408");
                Assert.Equal("yes", manager.PbxIntercom.ItemResponseAddPaginggroup.response.Need_Apply);
                manager.CallMethod(PBXCommands.addPaginggroup, "6301;Doors;2way;1006,6408");
                // Adding the same extension again is refused with status -44.
                Assert.Equal(-44, manager.ReturnedErrorStatusValue);

                // The update takes extension, members and type. The name is not passed and stays
                // "Doors".
                manager.CallMethod(PBXCommands.updatePaginggroup, "6301;1005;1way");
                manager.CallMethod(PBXCommands.getPaginggroup, "6301");
                // The getPaginggroup reply is kept on the manager itself, not on PbxIntercom.
                Assert.Equal("Doors", manager.ItemResponseGetPaginggroup.response.Paginggroup.Paginggroup_Name);
                Assert.Equal("1005", manager.ItemResponseGetPaginggroup.response.Paginggroup.Members);
                Assert.Equal("1way", manager.ItemResponseGetPaginggroup.response.Paginggroup.Paginggroup_Type);
            }
        }

        [Fact]
        public void MulticastPagingStartsAndItsHangupEndsIt()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                // The parameters are caller then group. The caller's channel ends up connected to
                // the group number.
                manager.CallMethod(PBXCommands.MulticastPaging, "1005;6300");
                Assert.Equal("6300", (string)pbx.Channel("1005")["connectednum"]);

                // Hanging up by the group number removes every channel.
                manager.CallMethod(PBXCommands.MulticastPagingHangup, "6300");
                Assert.Equal(0, manager.ReturnedErrorStatusValue);
                Assert.Empty(pbx.Channels);

                manager.CallMethod(PBXCommands.MulticastPagingHangup, "6300");
                // With no channels left, a second hangup of the same group returns -16.
                Assert.Equal(-16, manager.ReturnedErrorStatusValue);
            }
        }

        /// <summary>
        /// Each row gives the command, the text appended after the channel name, the field of
        /// 1005's channel, the value set first and the value expected. For playPromptByOrg the
        /// parameters become channel;welcome;file.
        /// </summary>
        [Theory]
        [InlineData(PBXCommands.hold, "", "state", "Up", "Hold")]
        [InlineData(PBXCommands.unhold, "", "state", "Hold", "Up")]
        [InlineData(PBXCommands.mute, "", "muted", "no", "yes")]
        [InlineData(PBXCommands.unmute, "", "muted", "yes", "no")]
        [InlineData(PBXCommands.playPromptByOrg, ";welcome;file", "prompt", "", "welcome")]
        public void ACallControlCommandChangesTheNamedChannel(PBXCommands command, string moreParams, string field, string before, string after)
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();
                pbx.AnsweredCall(manager);
                pbx.Channel("1005")[field] = before;

                manager.CallMethod(command, (string)pbx.Channel("1005")["channel"] + moreParams);

                Assert.Equal(0, manager.ReturnedErrorStatusValue);
                Assert.Equal(after, (string)pbx.Channel("1005")[field]);
            }
        }

        [Fact]
        public void HangupEndsTheWholeCall()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();
                pbx.AnsweredCall(manager);

                // Only 1006's channel is named, yet the check is that no channel at all is left,
                // so both sides of the bridge end.
                manager.CallMethod(PBXCommands.Hangup, (string)pbx.Channel("1006")["channel"]);

                Assert.Equal(0, manager.ReturnedErrorStatusValue);
                Assert.Empty(pbx.Channels);
            }
        }

        [Fact]
        public void RefusingEveryRingingMemberEndsTheCall()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();
                // 6500 rings its members 1006 and 1007 with 1005 as caller.
                manager.CallMethod(PBXCommands.dialRinggroup, "1005;6500");

                manager.CallMethod(PBXCommands.refuseCall, (string)pbx.Channel("1006")["channel"]);
                // Refusing one member leaves the caller and the other ringing member.
                Assert.Equal(new[] { "1005", "1007" }, pbx.Channels.Select(c => (string)c["callernum"]));

                // Refusing the last ringing member also removes the caller's channel.
                manager.CallMethod(PBXCommands.refuseCall, (string)pbx.Channel("1007")["channel"]);
                Assert.Empty(pbx.Channels);
            }
        }

        [Fact]
        public void DialOutboundCallsAnOutsideNumberFromAnExtensionOrFromAnotherOutsideNumber()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                // The command name is used as declared. From extension 1005 the outside number
                // rings over the SIPTrunk route.
                manager.CallMethod(PBXCommands.dialOubound, "1005;5551234");
                Assert.Equal("SIPTrunk", (string)pbx.Channel("5551234")["outbound_trunk_name"]);
                Assert.Equal("Ringing", (string)pbx.Channel("5551234")["state"]);

                // With two outside numbers, the first is connected to the second and the second
                // rings.
                manager.CallMethod(PBXCommands.dialOutboundTwo, "5550001;5550002");
                Assert.Equal("5550002", (string)pbx.Channel("5550001")["connectednum"]);
                Assert.Equal("Ringing", (string)pbx.Channel("5550002")["state"]);
            }
        }
    }
}
