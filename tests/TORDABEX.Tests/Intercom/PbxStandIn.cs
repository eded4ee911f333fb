using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrandstreamUCM;
using Newtonsoft.Json.Linq;
using TORDABEX.Intercom.API;
using TORDABEX.Intercom.API.Definitions;

namespace TORDABEX.Tests.Intercom
{
    /// <summary>
    /// The PBX and door-unit stand-in on an ephemeral port, with a fresh copy of its data file's state.
    /// </summary>
    internal sealed class PbxStandIn : IDisposable
    {
        public UcmServer Server { get; } = new UcmServer(0, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ucm.json"));

        public PbxStandIn()
        {
            Server.Start();
        }

        public JObject Data => Server.Pbx.Data;

        public IEnumerable<JObject> Channels => ((JArray)Data["channels"]).OfType<JObject>();

        public JObject Channel(string number) => Channels.First(c => (string)c["callernum"] == number);

        public PBXIntercomManager StartedManager(string password = "cdrapi123")
        {
            PBXIntercomManager manager = new PBXIntercomManager("127.0.0.1", Server.Port.ToString(), "cdrapi", password);
            manager.Start();
            return manager;
        }

        /// <summary>Calls 1005 to 1006 and lets 1006 answer, so both channels share a bridge.</summary>
        public void AnsweredCall(PBXIntercomManager manager)
        {
            manager.CallMethod(PBXCommands.dialExtension, "1005;1006");
            manager.CallMethod(PBXCommands.acceptCall, (string)Channel("1006")["channel"]);
        }

        public void Dispose() => Server.Dispose();
    }
}
