// Stand-in for the Grandstream UCM PBX's API: what the intercom client (008) sends in
// {"request":{"action":...}} is answered from the state this class keeps: users, accounts, paging
// groups, ring groups, outbound routes, extension groups, PIN sets and system data from the data
// file, and the calls (channels) the actions start and end. Challenge and login hand out a cookie
// that every other action must carry; the status codes are those of 008's Error.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GrandstreamUCM
{
    public class UcmState
    {
        private readonly JObject _data;
        private readonly Dictionary<string, string> _challenges = new Dictionary<string, string>();
        private readonly HashSet<string> _cookies = new HashSet<string>();
        private readonly List<string> _pendingChanges = new List<string>();
        private readonly DateTime _started = DateTime.Now;
        private DateTime _lastCall = DateTime.Now;
        private int _nextId = 1000;

        public UcmState(JObject data)
        {
            _data = data;
            if (_data["channels"] == null) { _data["channels"] = new JArray(); }
        }

        /// <summary>The state as the data file gave it and the actions changed it (channels included).</summary>
        public JObject Data => _data;

        /// <summary>Cookies handed out so far; dropping them makes the PBX answer -6 as when they expire.</summary>
        public ISet<string> Cookies => _cookies;

        public JObject Handle(JObject body)
        {
            lock (this)
            {
                JObject request = body["request"] as JObject ?? new JObject();
                string action = Param(request, "action");
                if (action == "challenge") { return Challenge(request); }
                if (action == "login") { return Login(request); }
                if (!_cookies.Contains(Param(request, "cookie"))) { return Status(-6); }
                switch (action)
                {
                    case "getSystemStatus": return SystemStatus();
                    case "getSystemGeneralStatus": return Answer(_data["system"]["general"]);
                    case "listAccount": return Page("account", List("accounts").Select(AccountSummary));
                    case "getSIPAccount": return SipAccount(Param(request, "extension"));
                    case "updateSIPAccount": return UpdateSipAccount(request);
                    case "listOutboundRoute": return Page("outbound_route", List("outbound_routes"));
                    case "listPaginggroup": return Page("paginggroup", List("paginggroups"));
                    case "getPaginggroup": return GetPaginggroup(Param(request, "paginggroup"));
                    case "addPaginggroup": return AddPaginggroup(request);
                    case "updatePaginggroup": return UpdatePaginggroup(request);
                    case "MulticastPaging": return MulticastPaging(Param(request, "caller"), Param(request, "pagingnum"));
                    case "MulticastPagingHangup": return MulticastPagingHangup(Param(request, "pagingnum"));
                    case "listExtensionGroup": return Page("extension_group", List("extension_groups"));
                    case "listPinSets": return Page("pin_sets_id", List("pin_sets"));
                    case "listBridgedChannels": return Page("channel", BridgedChannels());
                    case "listUnBridgedChannels": return Page("channel", Channels().Where(c => c["bridge_id"] == null));
                    case "dialExtension": return Dial(Param(request, "caller"), Param(request, "callee"), Param(request, "callee"));
                    case "dialRinggroup": return DialRinggroup(Param(request, "outcaller"), Param(request, "ringgroup"));
                    case "dialOubound": return DialOutside(Param(request, "caller"), Param(request, "outbound"), true);
                    case "dialOutboundTwo": return DialOutside(Param(request, "outcaller"), Param(request, "outcallee"), false);
                    case "applyChanges": return ApplyChanges();
                    default: return ChannelAction(action, request);
                }
            }
        }

        private static string Param(JObject request, string name) => ((string)request[name] ?? string.Empty).Trim();
        private static JObject Status(int status) => new JObject { ["status"] = status };
        private static JObject Answer(JToken response) => new JObject { ["response"] = response, ["status"] = 0 };
        private static JObject NeedApply(string value) => Answer(new JObject { ["need_apply"] = value });
        private JArray List(string name) => (JArray)_data[name];
        private IEnumerable<JObject> Channels() => List("channels").OfType<JObject>();
        private JObject Find(string list, string key, string value) =>
            string.IsNullOrEmpty(value) ? null : List(list).OfType<JObject>().FirstOrDefault(o => (string)o[key] == value);
        private JObject Account(string extension) => Find("accounts", "extension", extension);
        private string NewId() => (_nextId++).ToString();

        private static JObject Page(string name, IEnumerable<JToken> items)
        {
            JArray all = new JArray();
            foreach (JToken item in items) { all.Add(item); }
            return Answer(new JObject { [name] = all, ["page"] = 1, ["total_item"] = all.Count, ["total_page"] = 1 });
        }

        internal static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        internal static string RandomHex(int bytes)
        {
            byte[] value = new byte[bytes];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) { rng.GetBytes(value); }
            return string.Concat(value.Select(b => b.ToString("x2")));
        }

        private JObject Challenge(JObject request)
        {
            string user = Param(request, "user");
            if (Find("users", "user", user) == null) { return Status(-71); }
            _challenges[user] = RandomHex(8);
            return Answer(new JObject { ["challenge"] = _challenges[user] });
        }

        /// <summary>The token must be the lower-case hex MD5 of the last challenge and the password.</summary>
        private JObject Login(JObject request)
        {
            string user = Param(request, "user"), challenge;
            JObject account = Find("users", "user", user);
            if (account == null) { return Status(-71); }
            if (!_challenges.TryGetValue(user, out challenge)) { return Status(-5); }
            _challenges.Remove(user);
            if (Param(request, "token") != Md5(challenge + (string)account["password"])) { return Status(-37); }
            string cookie = RandomHex(16);
            _cookies.Add(cookie);
            return Answer(new JObject { ["Cookie"] = cookie });
        }

        private JObject SystemStatus()
        {
            JObject status = (JObject)_data["system"]["status"].DeepClone();
            TimeSpan up = DateTime.Now - _started, idle = Channels().Any() ? TimeSpan.Zero : DateTime.Now - _lastCall;
            status["system-time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            status["up-time"] = up.ToString(@"d\.hh\:mm\:ss");
            status["idle-time"] = idle.ToString(@"d\.hh\:mm\:ss");
            return Answer(status);
        }

        /// <summary>An account is InUse while one of the calls has a channel of its extension.</summary>
        private JToken AccountSummary(JToken account)
        {
            string extension = (string)account["extension"];
            bool inUse = Channels().Any(c => (string)c["callernum"] == extension);
            return new JObject
            {
                ["extension"] = extension,
                ["fullname"] = account["fullname"],
                ["account_type"] = account["account_type"],
                ["addr"] = account["addr"],
                ["status"] = inUse ? "InUse" : account["status"]
            };
        }

        private JObject SipAccount(string extension)
        {
            JObject account = Account(extension);
            if (account == null) { return Status(-16); }
            JObject fields = (JObject)account.DeepClone();
            JObject response = new JObject { ["extension"] = fields };
            foreach (string part in new[] { "sip_presence_settings", "cti_feature_privilege", "voicemail" })
            {
                if (fields[part] != null) { response[part] = fields[part]; fields.Remove(part); }
            }
            return Answer(response);
        }

        private JObject UpdateSipAccount(JObject request)
        {
            JObject account = Account(Param(request, "extension"));
            if (account == null) { return Status(-16); }
            if (Param(request, "permission") == string.Empty) { return Status(-1); }
            account["permission"] = Param(request, "permission");
            _pendingChanges.Add("extension " + account["extension"]);
            return Answer(new JObject { ["extension"] = new JObject { ["extension"] = account["extension"], ["permission"] = account["permission"] } });
        }

        private JObject GetPaginggroup(string extension)
        {
            JObject group = Find("paginggroups", "extension", extension);
            return group == null ? Status(-16) : Answer(new JObject { ["paginggroup"] = group });
        }

        private bool KnownMembers(string members) =>
            members.Split(',').Select(m => m.Trim()).Where(m => m != string.Empty).All(m => Account(m) != null);

        private JObject AddPaginggroup(JObject request)
        {
            string extension = Param(request, "extension"), members = Param(request, "members");
            if (extension == string.Empty || Param(request, "paginggroup_name") == string.Empty) { return Status(-1); }
            if (Find("paginggroups", "extension", extension) != null) { return Status(-44); }
            if (!KnownMembers(members)) { return Status(-16); }
            List("paginggroups").Add(new JObject
            {
                ["extension"] = extension,
                ["paginggroup_name"] = Param(request, "paginggroup_name"),
                ["paginggroup_type"] = Param(request, "paginggroup_type") == string.Empty ? "2way" : Param(request, "paginggroup_type"),
                ["members"] = members,
                ["enable"] = "yes"
            });
            _pendingChanges.Add("paginggroup " + extension);
            return NeedApply("yes");
        }

        private JObject UpdatePaginggroup(JObject request)
        {
            JObject group = Find("paginggroups", "extension", Param(request, "paginggroup"));
            if (group == null) { return Status(-16); }
            if (!KnownMembers(Param(request, "members"))) { return Status(-16); }
            if (Param(request, "members") != string.Empty) { group["members"] = Param(request, "members"); }
            if (Param(request, "paginggroup_type") != string.Empty) { group["paginggroup_type"] = Param(request, "paginggroup_type"); }
            _pendingChanges.Add("paginggroup " + group["extension"]);
            return NeedApply("yes");
        }

        /// <summary>
        /// ApplyChanges only empties the list of changed items and returns them joined by commas;
        /// updates here already show in the data at once, whereas on a real UCM applyChanges is
        /// what makes pending configuration changes take effect.
        /// </summary>
        private JObject ApplyChanges()
        {
            string settings = string.Join(",", _pendingChanges.Distinct());
            _pendingChanges.Clear();
            return Answer(new JObject { ["_settings"] = settings });
        }

        /// <summary>Adds one channel of a call; linkedid ties the channels of one call together.</summary>
        private JObject AddChannel(string linkedId, string number, string name, string state, string service, string peer, string trunk = null)
        {
            string id = NewId();
            JObject channel = new JObject
            {
                ["channel"] = $"PJSIP/{(trunk == null ? number : trunk)}-{id}",
                ["uniqueid"] = id,
                ["linkedid"] = linkedId,
                ["state"] = state,
                ["service"] = service,
                ["callernum"] = number,
                ["callername"] = name,
                ["connectednum"] = peer,
                ["alloc_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["outbound_trunk_name"] = trunk ?? string.Empty
            };
            List("channels").Add(channel);
            _lastCall = DateTime.Now;
            return channel;
        }

        /// <summary>The caller's channel is up at once; each callee's channel rings until accepted.</summary>
        private JObject Dial(string caller, string callee, params string[] ringing)
        {
            // Dialling here only records channels in the state, and nothing answers until an
            // acceptCall or refuseCall action names a ringing channel; a real UCM places the call
            // and the phones themselves ring and answer.
            JObject account = Account(caller);
            if (account == null || ringing.Any(r => Account(r) == null)) { return Status(-16); }
            string linkedId = NewId();
            AddChannel(linkedId, caller, (string)account["fullname"], "Up", "dial", callee);
            foreach (string extension in ringing) { AddChannel(linkedId, extension, (string)Account(extension)["fullname"], "Ringing", "dial", caller); }
            return NeedApply("no");
        }

        private JObject DialRinggroup(string caller, string ringgroup)
        {
            JObject group = Find("ringgroups", "extension", ringgroup);
            if (group == null) { return Status(-16); }
            return Dial(caller, ringgroup, ((string)group["members"]).Split(',').Select(m => m.Trim()).ToArray());
        }

        /// <summary>Calls to outside numbers go through the trunk of the first outbound route.</summary>
        private JObject DialOutside(string caller, string callee, bool callerIsExtension)
        {
            if (caller == string.Empty || callee == string.Empty) { return Status(-1); }
            JObject account = Account(caller);
            if (callerIsExtension && account == null) { return Status(-16); }
            // The trunk is always the name of the first outbound route in the list, whatever
            // number is dialled; a real UCM chooses the outbound route whose pattern matches the
            // number.
            string trunk = (string)List("outbound_routes").First()["outbound_rt_name"], linkedId = NewId();
            AddChannel(linkedId, caller, account != null ? (string)account["fullname"] : caller, "Up", "dial", callee, callerIsExtension ? null : trunk);
            AddChannel(linkedId, callee, callee, "Ringing", "dial", caller, trunk);
            return NeedApply("no");
        }

        private JObject MulticastPaging(string caller, string pagingnum)
        {
            JObject account = Account(caller);
            if (account == null || Find("paginggroups", "extension", pagingnum) == null) { return Status(-16); }
            AddChannel(NewId(), caller, (string)account["fullname"], "Up", "paging", pagingnum);
            return NeedApply("no");
        }

        private JObject MulticastPagingHangup(string pagingnum)
        {
            List<JObject> paging = Channels().Where(c => (string)c["service"] == "paging" && (string)c["connectednum"] == pagingnum).ToList();
            paging.ForEach(c => c.Remove());
            return paging.Count == 0 ? Status(-16) : NeedApply("no");
        }

        /// <summary>Pairs of channels that share a bridge, as the bridged channel list shows them.</summary>
        private IEnumerable<JToken> BridgedChannels()
        {
            return Channels().Where(c => c["bridge_id"] != null).GroupBy(c => (string)c["bridge_id"]).Where(g => g.Count() == 2).Select(g =>
            {
                JObject one = g.First(), two = g.Last();
                return new JObject
                {
                    ["bridge_id"] = g.Key,
                    ["bridge_time"] = one["bridge_time"],
                    ["channel1"] = one["channel"],
                    ["channel2"] = two["channel"],
                    ["callerid1"] = one["callernum"],
                    ["callerid2"] = two["callernum"],
                    ["name1"] = one["callername"],
                    ["name2"] = two["callername"],
                    ["uniqueid1"] = one["uniqueid"],
                    ["uniqueid2"] = two["uniqueid"],
                    ["outbound_trunk_name"] = (string)one["outbound_trunk_name"] + (string)two["outbound_trunk_name"]
                };
            });
        }

        /// <summary>The actions that name one channel: hangup, hold, unhold, mute, unmute, accept, refuse and prompts.</summary>
        private JObject ChannelAction(string action, JObject request)
        {
            string[] known = { "Hangup", "hold", "unhold", "mute", "unmute", "acceptCall", "refuseCall", "playPromptByOrg" };
            if (!known.Contains(action)) { return Status(-19); }
            JObject channel = Channels().FirstOrDefault(c => (string)c["channel"] == Param(request, "channel"));
            if (channel == null) { return Status(-16); }
            List<JObject> call = Channels().Where(c => (string)c["linkedid"] == (string)channel["linkedid"]).ToList();
            // Hold, mute and prompt actions only set fields (state, muted, prompt) on the channel
            // record; no audio is held, muted or played, as it would be on a real PBX.
            switch (action)
            {
                case "Hangup":
                    call.ForEach(c => c.Remove());
                    break;
                case "hold":
                case "unhold":
                    channel["state"] = action == "hold" ? "Hold" : "Up";
                    break;
                case "mute":
                case "unmute":
                    channel["muted"] = action == "mute" ? "yes" : "no";
                    break;
                case "playPromptByOrg":
                    if (Param(request, "variable") == string.Empty) { return Status(-1); }
                    channel["prompt"] = Param(request, "variable");
                    break;
                default:
                    if ((string)channel["state"] != "Ringing") { return Status(-15); }
                    if (action == "refuseCall")
                    {
                        call.Remove(channel);
                        channel.Remove();
                        if (!call.Any(c => (string)c["state"] == "Ringing")) { call.ForEach(c => c.Remove()); }
                        break;
                    }
                    // Accepting bridges the ringing channel with the caller's; the others stop ringing.
                    string bridgeId = NewId(), now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    call.Where(c => c != channel && (string)c["state"] == "Ringing").ToList().ForEach(c => c.Remove());
                    channel["state"] = "Up";
                    foreach (JObject c in call.Where(c => c.Parent != null))
                    {
                        c["bridge_id"] = bridgeId;
                        c["bridge_time"] = now;
                    }
                    break;
            }
            return Answer(new JObject { ["need_apply"] = "no" });
        }
    }
}
