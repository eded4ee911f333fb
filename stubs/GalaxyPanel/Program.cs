// Stand-in for a Galaxy intrusion panel (see Panel.cs): runs the panel on 127.0.0.1 and takes its
// events from the console.
// Usage: GalaxyPanel.exe ethernet CLIENTPORT EVENTPORT [PIN] [POLLSECONDS]
//        GalaxyPanel.exe gateway PORT [PIN] [POLLSECONDS]
using System;

namespace GalaxyPanel
{
    /// <summary>
    /// Parses the mode, ports, PIN (default 543210) and poll interval from the arguments, runs a
    /// Panel with the fixed account 1234 until quit or the console ends, and turns console lines
    /// into events, zone changes or state printouts.
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            bool ethernet = args.Length >= 3 && args[0] == "ethernet";
            if (!ethernet && !(args.Length >= 2 && args[0] == "gateway"))
            {
                Console.Error.WriteLine("usage: GalaxyPanel.exe ethernet CLIENTPORT EVENTPORT [PIN] [POLLSECONDS]\n       GalaxyPanel.exe gateway PORT [PIN] [POLLSECONDS]");
                return 2;
            }
            int next = ethernet ? 3 : 2;
            string pin = args.Length > next ? args[next] : "543210";
            int pollSeconds = args.Length > next + 1 ? int.Parse(args[next + 1]) : 20;

            using (var panel = new Panel(pin, "1234"))
            {
                if (ethernet)
                    panel.StartEthernet(int.Parse(args[1]), int.Parse(args[2]));
                else
                    panel.StartGateway(int.Parse(args[1]));
                if (pollSeconds > 0)
                    panel.StartPolling(TimeSpan.FromSeconds(pollSeconds));
                Console.WriteLine($"[panel] {args[0]} on 127.0.0.1:{panel.Port}; commands: event N|O DATA [DESCRIPTOR], open ZONE, close ZONE, state, quit");

                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    string[] words = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length >= 3 && words[0] == "event" && (words[1] == "N" || words[1] == "O"))
                        panel.SendEvent(words[1][0], words[2], words.Length > 3 ? words[3] : "");
                    else if (words.Length == 2 && (words[0] == "open" || words[0] == "close") && int.TryParse(words[1], out int zone))
                        panel.SetZoneOpen(zone, words[0] == "open");
                    else if (words.Length == 1 && words[0] == "state")
                        Console.WriteLine("[panel] " + panel.State());
                    else if (words.Length > 0)
                        Console.WriteLine("[panel] commands: event N|O DATA [DESCRIPTOR], open ZONE, close ZONE, state, quit");
                }
            }
            Console.WriteLine("[panel] stopped");
            return 0;
        }
    }
}
