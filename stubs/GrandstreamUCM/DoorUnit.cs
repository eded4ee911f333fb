// Stand-in for the door-entry unit's API (POST /goform/apicmd, form fields) that 008's DoorSystem
// calls: cmd 0 hands out a challenge and an IDCode; cmd 1 with that IDCode opens (type 1) or closes
// (type 2) the door when authcode is the MD5 of challenge:pin:password for one of its PINs. The
// answer is the XML Configuration (ResCode "0" on success) that DoorSystem reads.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace GrandstreamUCM
{
    public class DoorUnit
    {
        private readonly JObject _door;
        private readonly Dictionary<string, string> _challenges = new Dictionary<string, string>();
        private int _nextId = 1;

        public DoorUnit(JObject door)
        {
            _door = door;
        }

        /// <summary>"open" or "closed".</summary>
        public string State => (string)_door["state"];

        public string Handle(IDictionary<string, string> form)
        {
            lock (this)
            {
                string value;
                string cmd = form.TryGetValue("cmd", out value) ? value : string.Empty;
                if (!form.TryGetValue("user", out value) || value != (string)_door["user"]) { return Reply("1", "Unknown user"); }
                if (cmd == "0")
                {
                    string idCode = (_nextId++).ToString(), challenge = UcmState.RandomHex(8);
                    _challenges[idCode] = challenge;
                    return Reply("0", "OK", challenge, idCode);
                }
                if (cmd != "1") { return Reply("4", "Unknown command"); }
                string challengeCode;
                if (!form.TryGetValue("idcode", out value) || !_challenges.TryGetValue(value, out challengeCode)) { return Reply("2", "Unknown IDCode"); }
                _challenges.Remove(value);
                string authCode = form.TryGetValue("authcode", out value) ? value : string.Empty;
                if (!_door["pins"].Any(pin => UcmState.Md5($"{challengeCode}:{pin}:{_door["password"]}") == authCode)) { return Reply("3", "Authentication failed"); }
                string type = form.TryGetValue("type", out value) ? value : string.Empty;
                if (type != "1" && type != "2") { return Reply("4", "Unknown type"); }
                _door["state"] = type == "1" ? "open" : "closed";
                return Reply("0", "Door " + State);
            }
        }

        private static string Reply(string resCode, string retMsg, string challengeCode = null, string idCode = null)
        {
            XElement configuration = new XElement("Configuration", new XElement("ResCode", resCode), new XElement("RetMsg", retMsg));
            if (challengeCode != null) { configuration.Add(new XElement("ChallengeCode", challengeCode), new XElement("IDCode", idCode)); }
            return configuration.ToString(SaveOptions.DisableFormatting);
        }
    }
}
