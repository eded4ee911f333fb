// Stand-in for the Grandstream UCM PBX and its door-entry unit: starts UcmServer on 127.0.0.1.
// Usage: GrandstreamUCM.exe PORT [DATAFILE]  (DATAFILE defaults to ucm.json beside the exe); runs until stopped.
using System;
using System.IO;
using System.Threading;

namespace GrandstreamUCM
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GrandstreamUCM.exe PORT [DATAFILE]");
                return 2;
            }
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ucm.json");
            UcmServer server = new UcmServer(port, dataFile) { Log = Console.Out };
            server.Start();
            Console.WriteLine($"GrandstreamUCM: PBX API https://127.0.0.1:{server.Port}/api, door unit http://127.0.0.1:{server.Port}/goform/apicmd");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
