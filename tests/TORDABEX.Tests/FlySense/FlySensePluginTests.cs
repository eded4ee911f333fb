/*
 * Runs the FlySense monitoring plug-in end to end inside a separate plug-in host process under
 * mono, using a temporary item configuration and alerts posted to the plug-in's HTTP API.
 * LoadItems writes the item tree as JSON to a temp file and loads it into this process's
 * Configuration; the end-to-end test then passes the same path to the host. The host's standard
 * output is appended line by line to one StringBuilder, and both writer and reader lock on that
 * builder. Printed polls the builder for regex patterns. Operator actions such as closing alarms
 * go to the host as lines on its standard input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using FlySenseMonitor;
using TORDABEX.Common;
using TORDABEX.Tests.RESTfull;
using VideoOS.Platform;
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
            // GetTempFileName creates an empty file that the JSON then overwrites. The file is
            // kept because the caller hands its path to the host process.
            string file = Path.GetTempFileName();
            // In this interpolated verbatim string, doubled braces and doubled quotes produce
            // literal ones. Each kind is the UID of a name from Globals.GetUIDFromString. Mic1
            // lists the hall camera's ObjectId under AssociatedCameras and has ShowCameras set.
            // Tamper1 has no properties, so its alarms can name no camera.
            File.WriteAllText(file, $@"[
  {{ ""Name"": ""Hall camera"", ""ObjectId"": ""0c000000-0000-0000-0000-000000000001"", ""Kind"": ""Camera"" }},
  {{ ""Name"": ""Cam3"", ""ObjectId"": ""0f000000-0000-0000-0000-000000000003"", ""Kind"": ""{Globals.GetUIDFromString("FlySense")}"", ""PluginId"": ""{pluginId}"", ""Children"": [
    {{ ""Name"": ""Mic1"", ""ObjectId"": ""0f000000-0000-0000-0000-000000000031"", ""Kind"": ""{Globals.GetUIDFromString("vapper")}"",
       ""Properties"": {{ ""AssociatedCameras"": ""0c000000-0000-0000-0000-000000000001"", ""ShowCameras"": ""true"" }} }},
    {{ ""Name"": ""Tamper1"", ""ObjectId"": ""0f000000-0000-0000-0000-000000000032"", ""Kind"": ""{Globals.GetUIDFromString("tamper")}"" }} ] }}
]");
            // Besides returning the path, the items are loaded into the Configuration singleton of
            // the test process itself.
            Configuration.Instance.Load(file);
            return file;
        }

        /// <summary>Waits until the host has printed the pattern; returns its first match.</summary>
        internal static Match Printed(StringBuilder output, string pattern)
        {
            // Polls up to 100 times, 100 ms apart, so it gives up after about ten seconds.
            for (int i = 0; i < 100; i++)
            {
                Match match;
                // Takes the same lock the output handler holds while appending, so the snapshot is
                // never taken in the middle of an append. Multiline lets ^ anchor at every line
                // start, so patterns can match the host's line prefixes such as [event].
                lock (output) match = Regex.Match(output.ToString(), pattern, RegexOptions.Multiline);
                if (match.Success) return match;
                Thread.Sleep(100);
            }
            // The timeout message carries the whole output, read under the lock, so a failure
            // shows what the host did print.
            lock (output) throw new TimeoutException(pattern + " not in:\n" + output);
        }

        /// <summary>
        /// Resources.DeviceItemKind must equal the UID of "FlySense", which is the same kind
        /// LoadItems gives Cam3.
        /// </summary>
        [Fact]
        public void TheDeviceKindDoesNotDependOnTheTextsRead()
        {
            // Read here without the plug-in's texts (as under a language without them): the kind stays that of its items.
            Assert.Equal(Globals.GetUIDFromString("FlySense"), FlySenseMonitor.Resources.DeviceItemKind);
        }

        [Fact]
        public void APostedAlertRaisesEventAlarmAndIconOnItsDeviceAndClosingTheAlarmsResetsTheIcons()
        {
            // The README's run: the plug-in host with the items and the plug-in, its API at hosturl.
            string bin = Path.GetDirectoryName(new Uri(typeof(flysense_plugin).Assembly.CodeBase).LocalPath);
            // Cam3's PluginId is the UID of the plug-in class's full name.
            string items = LoadItems(Globals.GetUIDFromString(typeof(flysense_plugin).FullName));
            string url = "http://127.0.0.1:" + APITests.FreePort();
            // Overwrites any config file next to the plug-in assembly, so hosturl in its
            // appSettings points at this test's URL.
            File.WriteAllText(Path.Combine(bin, "FlySenseMonitor.dll.config"),
                $"<configuration><appSettings><add key=\"hosturl\" value=\"{url}\" /></appSettings></configuration>");
            // Runs PluginHost.exe under mono with two arguments: the items file and the plug-in
            // DLL. Each path is quoted so spaces survive. Standard input is redirected to send
            // operator commands, and standard output is redirected for the assertions.
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(bin, "PluginHost.exe")}\" \"{items}\" \"{Path.Combine(bin, "FlySenseMonitor.dll")}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetTempPath()
            };
            var output = new StringBuilder();
            using (Process host = Process.Start(start))
            {
                // The handler is attached before BeginOutputReadLine starts the reads, so no line
                // arrives before it is in place.
                host.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
                host.BeginOutputReadLine();
                // The finally block kills the host if an assertion throws before it quits.
                try
                {
                    // Nothing is posted until APITests.WaitFor returns for the URL.
                    APITests.WaitFor(url);
                    using (var client = new HttpClient())
                    {
                        // Three alert types are posted for Cam3. EnsureSuccessStatusCode requires
                        // the API to accept even smoke, which the assertions below expect to
                        // produce no event and no alarm.
                        foreach (string type in new[] { "vape", "tampering", "smoke" })
                        {
                            client.PostAsync(url + "/api/actions", new StringContent("{\"type\":\"" + type + "\",\"camera\":\"Cam3\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                        }
                    }
                    // For vape, the expected lines are an event from Mic1, a status line setting
                    // its map icon to the Vape_icon UID, and an alarm that names the hall camera.
                    Printed(output, @"^\[event\] 'FlySense vape' from 'Mic1 \(Cam3-Vape\) @ ");
                    Printed(output, $@"^\[status\] 'Mic1' \(0f000000-0000-0000-0000-000000000031\) map icon {Globals.GetUIDFromString("Vape_icon")}");
                    // Group 1 captures the alarm's first token, which is later sent back in the
                    // close command.
                    string vape = Printed(output, @"^\[alarm\] (\S+) 'FlySense vape' from 'Mic1' .* cameras \[Hall camera\]").Groups[1].Value;
                    Printed(output, @"^\[event\] 'FlySense tampering' from 'Tamper1 \(Cam3-Tampering\) @ ");
                    // Tamper1 has no associated cameras, so its alarm lists an empty camera set.
                    string tamper = Printed(output, @"^\[alarm\] (\S+) 'FlySense tampering' from 'Tamper1' .* cameras \[\]").Groups[1].Value;
                    // The unknown type sends nothing.
                    Printed(output, "Item has no childrens");
                    lock (output)
                    {
                        // Exactly two events and two alarms means smoke added neither.
                        Assert.Equal(2, Regex.Matches(output.ToString(), @"^\[event\]", RegexOptions.Multiline).Count);
                        Assert.Equal(2, Regex.Matches(output.ToString(), @"^\[alarm\]", RegexOptions.Multiline).Count);
                    }

                    // Closed by the operator, each sensor goes back to its kind's icon; the camera item
                    // only once none of its sensors has an open alarm.
                    host.StandardInput.WriteLine("close " + vape);
                    // Closing the vape alarm sets Mic1 back to the icon of its kind, the UID of
                    // "vapper_icon".
                    Printed(output, $@"^\[status\] 'Mic1' .* map icon {Globals.GetUIDFromString("vapper_icon")}");
                    host.StandardInput.WriteLine("close " + tamper);
                    // \s+ can cross newlines but . cannot, so Cam3's status line must come right
                    // after Tamper1's or with at most one line between them.
                    Printed(output, $@"^\[status\] 'Tamper1' .* map icon {Globals.GetUIDFromString("tamper_icon")}\s+.*\s+\[status\] 'Cam3'");
                    // Cam3 reports its status only once. Closing the vape alarm alone leaves
                    // Tamper1's alarm open, so that first close does not reset Cam3.
                    lock (output) Assert.Single(Regex.Matches(output.ToString(), @"^\[status\] 'Cam3'", RegexOptions.Multiline).Cast<Match>());
                    host.StandardInput.WriteLine("quit");
                    // The host gets up to 20 seconds to exit after quit.
                    Assert.True(host.WaitForExit(20000));
                }
                finally
                {
                    // A host still running, for example after a failed assertion, is killed.
                    if (!host.HasExited) host.Kill();
                }
            }
        }
    }
}
