using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using TORDABEX.Intercom.API;
using TORDABEX.Intercom.API.Classes;
using TORDABEX.Intercom.API.Definitions;
using Xunit;

namespace TORDABEX.Tests.Intercom
{
    /// <summary>The manager's first jobs, its retries and its status codes, against the PBX stand-in.</summary>
    public class PBXIntercomManagerTests
    {
        [Fact]
        public void StartLogsInByChallengeAndTokenAndLoadsGroupsAndAccounts()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                Assert.True(manager.SwitchboardIsConnected);
                Assert.Contains(manager.PbxIntercom.Cookie, pbx.Server.Pbx.Cookies);
                Assert.Equal(new[] { "6300" }, manager.GroupExtensionsList);
                Assert.Equal(new[] { "1005", "1006", "1007", "6408" }, manager.AccountExtensionsList);
            }
        }

        [Fact]
        public void ThePbxCertificateIsAcceptedForThePbxRequestsAloneAndNotForOtherRequestsOfTheProcess()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();
                Assert.True(manager.SwitchboardIsConnected);

                // A plain request from the same process to the same HTTPS port must still fail
                // with TrustFailure. Whatever certificate acceptance the manager sets up must
                // therefore not reach other requests.
                WebException other = Assert.Throws<WebException>(() => WebRequest.Create($"https://127.0.0.1:{pbx.Server.Port}/api").GetResponse());
                Assert.Equal(WebExceptionStatus.TrustFailure, other.Status);
            }
        }

        [Fact]
        public void AWrongPasswordGivesTheLoginErrorText()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                // Any password other than the default cdrapi123 is refused.
                PBXIntercomManager manager = pbx.StartedManager("wrong");

                Assert.False(manager.SwitchboardIsConnected);
                Assert.Equal(-37, manager.ReturnedErrorStatusValue);
                // -37 is looked up in the Error table to get the user-facing text. No cookie was
                // issued to the manager.
                Assert.Equal("Wrong account or password!", new Error().findErrorBy(manager.ReturnedErrorStatusValue.ToString()).Description);
                Assert.Empty(pbx.Server.Pbx.Cookies);
            }
        }

        [Fact]
        public void ListAccountReadsTheAccountsThePbxHolds()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();
                ((JArray)pbx.Data["accounts"]).Add(new JObject { ["extension"] = "1010", ["fullname"] = "Garage" });

                manager.CallMethod(PBXCommands.listAccount);

                Assert.Equal(0, manager.ReturnedErrorStatusValue);
                Assert.Contains("1010", manager.AccountExtensionsList);
            }
        }

        [Fact]
        public void ListPaginggroupReadsTheGroupsAndTheirMembers()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();
                ((JArray)pbx.Data["paginggroups"]).Add(new JObject { ["extension"] = "6310", ["paginggroup_name"] = "Yard", ["members"] = "1020, 1021" });

                // The new group's members are written as "1020, 1021" with a space.
                manager.CallMethod(PBXCommands.listPaginggroup);

                // The group list ends as exactly 6300 and 6310, with no duplicate of 6300.
                Assert.Equal(new[] { "6300", "6310" }, manager.GroupExtensionsList);
                // Group members also enter the account list, and 1021 must match exactly, so the
                // space after the comma is not kept.
                Assert.Contains("1021", manager.AccountExtensionsList);
            }
        }

        [Fact]
        public void GetPaginggroupAndGetSipAccountReadOneItem()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                manager.CallMethod(PBXCommands.getPaginggroup, "6300");
                manager.CallMethod(PBXCommands.getSIPAccount, "1005");

                Assert.Equal("Whole building", manager.ItemResponseGetPaginggroup.response.Paginggroup.Paginggroup_Name);
                Assert.Equal("1005,1006,1007", manager.ItemResponseGetPaginggroup.response.Paginggroup.Members);
                Assert.Equal("Reception", manager.ItemResponseGetSIPAccount.response.Extension.Fullname);
                Assert.Equal("yes", manager.ItemResponseGetSIPAccount.response.Cti_Feature_Privilege.Hangup);
                Assert.Equal("yes", manager.ItemResponseGetSIPAccount.response.voicemail.Vm_Reserve);
            }
        }

        [Fact]
        public void DialExtensionRingsTheCallee()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                // The parameters are caller then callee. The caller is Up and the callee Ringing.
                manager.CallMethod(PBXCommands.dialExtension, "1005;1006");

                Assert.Equal(0, manager.ReturnedErrorStatusValue);
                Assert.Equal("Up", (string)pbx.Channel("1005")["state"]);
                Assert.Equal("Ringing", (string)pbx.Channel("1006")["state"]);
            }
        }

        [Fact]
        public void DialRinggroupRingsEachMember()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();

                manager.CallMethod(PBXCommands.dialRinggroup, "1005;6500");

                // Only the two members of 6500 ring. The caller 1005 is not in the Ringing state.
                Assert.Equal(new[] { "1006", "1007" }, pbx.Channels.Where(c => (string)c["state"] == "Ringing").Select(c => (string)c["callernum"]));
            }
        }

        [Fact]
        public void ChannelListsShowARingingCallUnbridgedAndAnAnsweredOneBridged()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();
                manager.CallMethod(PBXCommands.dialExtension, "1005;1006");

                manager.CallMethod(PBXCommands.listUnBridgedChannels);
                // Before the answer, both sides of the call are listed as unbridged.
                Assert.Equal(new[] { "1005", "1006" }, manager.ItemResponseListUnbridgedChannels.response.Channel.Select(c => c.CallerNum));

                manager.CallMethod(PBXCommands.acceptCall, (string)pbx.Channel("1006")["channel"]);
                // Both lists are requested again so that each reply shows the state after 1006
                // answered.
                manager.CallMethod(PBXCommands.listBridgedChannels);
                manager.CallMethod(PBXCommands.listUnBridgedChannels);

                var bridge = Assert.Single(manager.ItemResponseListBridgedChannels.response.Channel);
                // The bridge names the caller first and the callee second.
                Assert.Equal("1005", bridge.Callerid1);
                Assert.Equal("1006", bridge.Callerid2);
                Assert.Empty(manager.ItemResponseListUnbridgedChannels.response.Channel);
            }
        }

        [Fact]
        public void AnExpiredCookieIsReplacedByANewLoginOnRetry()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();
                string expired = manager.PbxIntercom.Cookie;
                pbx.Server.Pbx.Cookies.Clear();

                manager.CallMethod(PBXCommands.listAccount);

                Assert.Equal(0, manager.ReturnedErrorStatusValue);
                Assert.NotEqual(expired, manager.PbxIntercom.Cookie);
                Assert.Contains(manager.PbxIntercom.Cookie, pbx.Server.Pbx.Cookies);
            }
        }

        [Fact]
        public void ACommandThatUsedUpItsRetriesLeavesTheNextOneItsOwn()
        {
            using (PbxStandIn pbx = new PbxStandIn())
            {
                PBXIntercomManager manager = pbx.StartedManager();
                // An unknown extension returns -16 after every retry, leaving the attempt count at
                // MAX_COUNT_CONNECT_ATTEMPTS + 1.
                manager.CallMethod(PBXCommands.getSIPAccount, "9999");
                Assert.Equal(-16, manager.ReturnedErrorStatusValue);
                Assert.Equal(PBXIntercomManager.MAX_COUNT_CONNECT_ATTEMPTS + 1, manager.InternalExectionAttempts);

                // The next command now needs a re-login retry. It can only succeed if the attempt
                // count started again for this command.
                pbx.Server.Pbx.Cookies.Clear();
                manager.CallMethod(PBXCommands.getSIPAccount, "1006");

                Assert.Equal(0, manager.ReturnedErrorStatusValue);
                Assert.Equal("Gate intercom", manager.ItemResponseGetSIPAccount.response.Extension.Fullname);
            }
        }

        [Fact]
        public void AFailedRequestLeavesNoStatusOfTheCommandBefore()
        {
            PbxStandIn pbx = new PbxStandIn();
            PBXIntercomManager manager = pbx.StartedManager();
            Assert.Equal(0, manager.ReturnedErrorStatusValue);
            pbx.Dispose();

            manager.CallMethod(PBXCommands.listBridgedChannels);

            // The status is null, not the 0 left from Start.
            Assert.Null(manager.ReturnedErrorStatusValue);
        }
    }
}
