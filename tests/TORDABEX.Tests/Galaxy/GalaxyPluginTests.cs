using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using GalaxyPanel;
using TORDABEX.Common;
using TORDABEX.Galaxy.Communication;
using TORDABEX.Tests.RESTfull;
using Xunit;
using static TORDABEX.Tests.FlySense.FlySensePluginTests;

namespace TORDABEX.Tests.Galaxy
{
    public class GalaxyPluginTests
    {
        private static string Icon(string name) => Globals.GetUIDFromString(name + "_icon").ToString();

        [Fact]
        public void ThePluginConnectsShowsTheStatesRaisesTheZonesAlarmAndTheDisconnection()
        {
            // The README's run: the plug-in host with a Galaxy 500 panel item over Ethernet, and the panel.
            string bin = Path.GetDirectoryName(new Uri(typeof(GalaxyMainPlugin).Assembly.CodeBase).LocalPath);
            // The file next to the plug-in sets the connection check to 4 s, so the disconnection
            // is raised within the test's waits.
            File.WriteAllText(Path.Combine(bin, "TORDABEX.Galaxy.Communication.dll.config"),
                "<configuration><appSettings><add key=\"DevMode_CheckGalaxyConnectionInterval\" value=\"00:00:04\" /></appSettings></configuration>");
            var panel = new Panel("543210", "1234") { Log = _ => { } };
            int listenerPort = APITests.FreePort();
            panel.StartEthernet(0, listenerPort);
            panel.StartPolling(TimeSpan.FromSeconds(1));
            // Kind and plug-in ids are the UIDs of their names, written into the JSON as strings.
            string Kind(string name) => Globals.GetUIDFromString(name).ToString();
            string items = Path.GetTempFileName();
            // In this interpolated verbatim string, {{ }} are literal braces and "" is a quote.
            // CLIENT_PORT is the panel's port, LISTENER_PORT is where the link listens, and
            // PROTOCOL_PIN must match the panel's PIN.
            File.WriteAllText(items, $@"[ {{ ""Name"": ""Panel 7"", ""ObjectId"": ""{Guid.NewGuid()}"", ""Kind"": ""{Kind("Galaxy")}"", ""PluginId"": ""{Kind(typeof(GalaxyMainPlugin).FullName)}"",
  ""Properties"": {{ ""Id"": ""7"", ""COMMUNICATION_MODULE"": ""Ethernet"", ""MODEL_CODE"": ""Galaxy500"", ""ModelType"": ""Galaxy500"", ""GALAXY_IP"": ""127.0.0.1"",
                   ""LISTENER_PORT"": ""{listenerPort}"", ""CLIENT_PORT"": ""{panel.Port}"", ""PROTOCOL_PIN"": ""543210"" }},
  ""Children"": [
    {{ ""Name"": ""Hall PIR"", ""ObjectId"": ""{Guid.NewGuid()}"", ""Kind"": ""{Kind("GalaxyZone")}"", ""Properties"": {{ ""Id"": ""1001"", ""Address"": ""1001"", ""ZoneType"": ""Departamental_de_Volume"" }} }},
    {{ ""Name"": ""Ground floor"", ""ObjectId"": ""{Guid.NewGuid()}"", ""Kind"": ""{Kind("GalaxyGroup")}"", ""Properties"": {{ ""Id"": ""A1"", ""Address"": ""A1"" }} }},
    {{ ""Name"": ""Siren"", ""ObjectId"": ""{Guid.NewGuid()}"", ""Kind"": ""{Kind("GalaxyOutput")}"", ""Properties"": {{ ""Id"": ""1002"" }} }} ] }} ]");
            // The host gets the items file and the plug-in assembly as arguments; stdin is
            // redirected so the test can send "quit".
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(bin, "PluginHost.exe")}\" \"{items}\" \"{Path.Combine(bin, "TORDABEX.Galaxy.Communication.dll")}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetTempPath()
            };
            var output = new StringBuilder();
            using (panel)
            using (Process host = Process.Start(start))
            {
                // Output arrives on another thread, so the buffer is only touched under its lock.
                host.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
                host.BeginOutputReadLine();
                try
                {
                    // Connected, the panel's states read onto the map icons.
                    Printed(output, @"^\[log\] GalaxyMainPlugin: Galaxy 7 \(Panel 7\) started: ok");
                    Printed(output, @"^\[status\] 'Ground floor' .* map icon " + Icon("Group_Unset"));
                    Printed(output, @"^\[status\] 'Hall PIR' .* map icon " + Icon("Zone_Volume_Closed"));
                    Printed(output, @"^\[status\] 'Siren' .* map icon " + Icon("Output_OffOrDontApply"));

                    // An alarm on the open zone: the event on the zone item and its icon from the panel's state.
                    panel.SetZoneOpen(1, true);
                    Assert.True(panel.SendEvent('N', "ri1/id12/BA1001", "Intruder hall"));
                    // Group=1 comes from ri1 and User=12 from id12.
                    Printed(output, @"^\[event\] 'BA' from 'Hall PIR \(1001\)' .* tag 'Galaxy=7;Event=BA;Group=1;Zone=1001;User=12;Descriptor=Intruder hall'");
                    Printed(output, @"^\[status\] 'Hall PIR' .* map icon " + Icon("Zone_Volume_Open"));
                    Printed(output, @"^\[event\] 'BA' from 'Ground floor \(A1\)'");

                    // The panel stops: after the configured silence, the disconnection on the panel item.
                    lock (output) Assert.DoesNotContain("RemoteLogon", output.ToString());
                    panel.Dispose();
                    Printed(output, @"^\[event\] 'RemoteLogon' from 'Panel 7' .* tag 'Galaxy=7;Name=Panel 7;Disconnected=");
                    host.StandardInput.WriteLine("quit");
                    Assert.True(host.WaitForExit(20000));
                }
                finally
                {
                    // Killed on failure so the host does not outlive the test.
                    if (!host.HasExited) host.Kill();
                }
            }
        }
    }
}
