using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using FlySenseMonitor;
using TORDABEX.Common;
using TORDABEX.PluginBase;
using TORDABEX.Tests.RESTfull;
using VideoOS.Platform;
using VideoOS.Platform.Proxy.Alarm;
using Xunit;

namespace TORDABEX.Tests.FlySense
{
    public class FlySensePluginTests
    {
        /// <summary>
        /// The server's items: a camera, and the plug-in's camera item Cam3 with a vape sensor showing
        /// that camera with its alarms and a tamper sensor; returns the file.
        /// </summary>
        internal static string LoadItems(Guid pluginId)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, $@"[
  {{ ""Name"": ""Hall camera"", ""ObjectId"": ""0c000000-0000-0000-0000-000000000001"", ""Kind"": ""Camera"" }},
  {{ ""Name"": ""Cam3"", ""ObjectId"": ""0f000000-0000-0000-0000-000000000003"", ""Kind"": ""{Globals.GetUIDFromString("FlySense")}"", ""PluginId"": ""{pluginId}"", ""Children"": [
    {{ ""Name"": ""Mic1"", ""ObjectId"": ""0f000000-0000-0000-0000-000000000031"", ""Kind"": ""{Globals.GetUIDFromString("vapper")}"",
       ""Properties"": {{ ""AssociatedCameras"": ""0c000000-0000-0000-0000-000000000001"", ""ShowCameras"": ""true"" }} }},
    {{ ""Name"": ""Tamper1"", ""ObjectId"": ""0f000000-0000-0000-0000-000000000032"", ""Kind"": ""{Globals.GetUIDFromString("tamper")}"" }} ] }}
]");
            Configuration.Instance.Load(file);
            return file;
        }

        [Fact]
        public void APostedAlertRaisesEventAlarmAndIconOnItsDeviceAndClosingTheAlarmsResetsTheIcons()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            try
            {
                LoadItems(Globals.GetUIDFromString(typeof(flysense_plugin).FullName));
                string url = "http://127.0.0.1:" + APITests.FreePort();
                File.WriteAllText(typeof(flysense_plugin).Assembly.Location + ".config",
                    $"<configuration><appSettings><add key=\"hosturl\" value=\"{url}\" /></appSettings></configuration>");
                Console.SetOut(output);

                // As the host starts a plug-in.
                var plugin = new flysense_plugin();
                plugin.Init();
                plugin.BackgroundPlugins.ForEach(p => p.Init());
                APITests.WaitFor(url);

                using (var client = new HttpClient())
                {
                    foreach (string type in new[] { "vape", "tampering", "smoke" })
                    {
                        client.PostAsync(url + "/api/actions", new StringContent("{\"type\":\"" + type + "\",\"camera\":\"Cam3\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                    }
                }
                string sent = output.ToString();
                Assert.Contains("[event] 'FlySense vape' from 'Mic1 (Cam3-Vape) @ ", sent);
                Assert.Contains($"[status] 'Mic1' (0f000000-0000-0000-0000-000000000031) map icon {Globals.GetUIDFromString("Vape_icon")}", sent);
                string vape = Regex.Match(sent, @"\[alarm\] (\S+) 'FlySense vape' from 'Mic1' .* cameras \[Hall camera\]").Groups[1].Value;
                string tamper = Regex.Match(sent, @"\[alarm\] (\S+) 'FlySense tampering' from 'Tamper1' .* cameras \[\]").Groups[1].Value;
                Assert.Contains("[event] 'FlySense tampering' from 'Tamper1 (Cam3-Tampering) @ ", sent);
                // The unknown type sends nothing.
                Assert.Equal(2, Regex.Matches(sent, @"^\[event\]", RegexOptions.Multiline).Count);
                Assert.Equal(2, Regex.Matches(sent, @"^\[alarm\]", RegexOptions.Multiline).Count);

                // The camera item keeps its icon while one of its devices still has an open alarm.
                output.GetStringBuilder().Clear();
                Assert.True(AlarmClient.Instance.CloseAlarm(Guid.Parse(vape)));
                Assert.Contains($"[status] 'Mic1' (0f000000-0000-0000-0000-000000000031) map icon {Definition.DefaultKindIcon(Globals.GetUIDFromString("vapper"))}", output.ToString());
                Assert.DoesNotContain("'Cam3'", output.ToString());
                Assert.True(AlarmClient.Instance.CloseAlarm(Guid.Parse(tamper)));
                Assert.Contains($"[status] 'Tamper1' (0f000000-0000-0000-0000-000000000032) map icon {Definition.DefaultKindIcon(Globals.GetUIDFromString("tamper"))}", output.ToString());
                Assert.Contains("[status] 'Cam3'", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
                Globals.CallingAssembly = null;
            }
        }
    }
}
