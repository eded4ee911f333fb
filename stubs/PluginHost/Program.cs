// Stand-in for the video-management server's plug-in host (the server is not served): loads the
// plug-in assemblies, creates and initialises each plug-in definition, starts its background work,
// and lets the operator list and close alarms from the console until the input ends or "quit".
// Usage: PluginHost.exe ITEMSFILE PLUGIN.dll...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using VideoOS.Platform;
using VideoOS.Platform.Proxy.Alarm;

namespace PluginHost
{
    /// <summary>
    /// Configuration is loaded from the items file before any plug-in, and assemblies a plug-in
    /// needs resolve from the plug-in files' folders; each concrete PluginDefinition is created and
    /// initialised, then its background plug-ins, and after quit or end of input all background
    /// plug-ins close before the definitions.
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PluginHost.exe ITEMSFILE PLUGIN.dll...");
                return 2;
            }
            Configuration.Instance.Load(args[0]);
            // What a plug-in brings is looked for beside it.
            var folders = args.Skip(1).Select(f => Path.GetDirectoryName(Path.GetFullPath(f))).Distinct().ToList();
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => folders
                .Select(folder => Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll"))
                .Where(File.Exists).Select(Assembly.LoadFrom).FirstOrDefault();

            var definitions = new List<PluginDefinition>();
            var background = new List<BackgroundPlugin>();
            foreach (string file in args.Skip(1))
            {
                Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(file));
                foreach (Type type in assembly.GetTypes().Where(t => typeof(PluginDefinition).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    var definition = (PluginDefinition)Activator.CreateInstance(type);
                    Console.WriteLine($"[host] plug-in {type.FullName} ({definition.Id})");
                    definition.Init();
                    definitions.Add(definition);
                    foreach (BackgroundPlugin plugin in definition.BackgroundPlugins)
                    {
                        plugin.Init();
                        background.Add(plugin);
                    }
                }
            }

            Console.WriteLine("[host] running; commands: alarms, close ALARMID, quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 1 && words[0] == "alarms")
                {
                    foreach (AlarmLine alarm in AlarmClient.Instance.GetAlarmLines())
                    {
                        Console.WriteLine($"[host] alarm {alarm.Id} '{alarm.Message}' source {alarm.SourceId} state {alarm.State}");
                    }
                }
                else if (words.Length == 2 && words[0] == "close" && Guid.TryParse(words[1], out Guid id))
                {
                    if (!AlarmClient.Instance.CloseAlarm(id)) Console.WriteLine("[host] no alarm " + id);
                }
                else if (words.Length > 0)
                {
                    Console.WriteLine("[host] commands: alarms, close ALARMID, quit");
                }
            }

            background.ForEach(p => p.Close());
            definitions.ForEach(d => d.Close());
            Console.WriteLine("[host] stopped");
            return 0;
        }
    }
}
