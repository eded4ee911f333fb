/*
 * Picks one of four example jobs from the first argument and returns the process exit code: 0 when
 * a job runs through, 1 when ask reaches no server, 2 when the arguments fit no job. Each job
 * builds the library objects it needs itself and shares no state with the others.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using TORDABEX.Common.Entities;
using TORDABEX.Core;
using TORDABEX.Core.Entities;
using TORDABEX.Core.Entities.Detached;
using TORDABEX.DataLogic;

namespace CoreExample
{
    /// <summary>
    /// Runs the core library's jobs on the input it is given:
    ///   files JSON WORKFOLDER   Generic from a JSON file: find, set, delete, save; xlsx out and in;
    ///                           ParserInstance get and set on a folder repository and on the TFS stand-in
    ///   protocol VALUE...       walks Mocks' operator protocol, choosing the option values given
    ///   serve PORT              Communicator server on 127.0.0.1 answering HELLO and HELP until QUIT
    ///   ask PORT TEXT...        Communicator client: sends each text and prints the answer
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            // The checks run in order; arguments fitting none fall through to the usage line.
            // Arguments after the files job's two paths are ignored.
            if (args.Length >= 3 && args[0] == "files") return Files(Path.GetFullPath(args[1]), Path.GetFullPath(args[2]));
            if (args.Length >= 1 && args[0] == "protocol") return WalkProtocol(args.Skip(1).ToList());
            // serve takes exactly one argument; for serve and ask alike, int.Parse throws on a
            // port that is not a number.
            if (args.Length == 2 && args[0] == "serve") return Serve(int.Parse(args[1]));
            if (args.Length >= 3 && args[0] == "ask") return Ask(int.Parse(args[1]), args.Skip(2));
            Console.Error.WriteLine("usage: CoreExample.exe files JSON WORKFOLDER | protocol VALUE... | serve PORT | ask PORT TEXT...");
            return 2;
        }

        private static int Files(string json, string work)
        {
            // Main made both paths full before this, so making the work folder current does not
            // move them, while the relative paths below resolve inside it.
            Directory.CreateDirectory(work);
            Directory.SetCurrentDirectory(work);

            var cameras = Generic.FromFile(json);
            Console.WriteLine("loaded: " + cameras.ToJson());
            // Indexing and casting to Generic reaches a nested camera node, and PathOf gives that
            // node's path.
            Console.WriteLine("path of cam2: " + cameras.PathOf(((Generic)cameras["madrid"])["cam2"]));
            // Find takes a '|'-separated key path; its result is cast to a key/value pair and the
            // Value printed.
            Console.WriteLine("madrid|cam1|ip = " + ((KeyValuePair<string, object>)cameras.Find("madrid|cam1|ip")).Value);
            // Set writes a string leaf here and a whole Generic node on the next line, both by '|'
            // paths like Find's.
            cameras.Set("madrid|cam2|model", "Q6135-LE");
            cameras.Set("bilbao|cam4", new Generic().Add("ip", "192.0.2.24").Add("model", "M3106"));
            cameras.Delete("bilbao|cam3");
            string saved = Path.Combine(work, "cameras.json");
            cameras.ToFile(saved, true);
            // Reads the saved file back to show what was written.
            Console.WriteLine("saved " + saved + ": " + Generic.FromFile(saved).ToJson());

            string xlsx = Path.Combine(work, "cameras.xlsx");
            // Each row is the leaf's key path followed by its values, so the leaf at madrid|cam1
            // gives madrid, cam1, then its values, which match the four headers when the leaf
            // holds ip then model.
            File.WriteAllBytes(xlsx, cameras.AsExcel((path, leaf) => path.Concat(leaf.Values).ToList(), new List<string> { "site", "camera", "ip", "model" }, xlsx));
            // Reverses the export: columns 2 and 3 rebuild the leaf, and columns 0 and 1 give its
            // site and camera keys.
            var fromExcel = Generic.FromExcel(xlsx, row => new Generic().Add("ip", row[2]).Add("model", row[3]), row => new List<string> { (string)row[0], (string)row[1] });
            Console.WriteLine("read back from " + xlsx + ": " + fromExcel.ToJson());

            // Named after the @site placeholder in both repositories' RoutePath, and passed to
            // each of their Get and Set calls.
            var site = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("site", "madrid") };
            // Its ConnectionString is a relative path, so it depends on the current directory set
            // above; Get and Set go through the methods named here from parsers.cs.
            var folderRepository = new ParserInstance
            {
                ConnectionString = "repo",
                RoutePath = "@site/cameras.json",
                ParserFile = "parsers.cs",
                GetMethod = "JsonConfiguration.Get",
                SetMethod = "JsonConfiguration.Set"
            };
            Console.WriteLine("archetypes in parsers.cs: " + folderRepository.GetArchetypes());
            // Stores madrid's node under the key 'value', then reads it back with the same
            // parameters.
            Console.WriteLine("folder repository set: " + folderRepository.Set(new Generic().Add("value", cameras.Get("madrid")), site));
            Console.WriteLine("folder repository get: " + folderRepository.Get(site).ToJson());

            string server = Path.Combine(work, "tfs");
            Directory.CreateDirectory(server);
            // Starts from a copy of the site list, leaving site unchanged, and adds user and
            // password entries for this repository.
            var tfsParameters = new List<KeyValuePair<string, string>>(site)
            {
                new KeyValuePair<string, string>("tfsuser", Environment.UserName),
                new KeyValuePair<string, string>("tfspass", "secret")
            };
            // The connection string is the file URI of the tfs folder made above.
            var tfsRepository = new ParserInstance
            {
                SourceType = RepositorySourceType.TeamFoundationService,
                ConnectionString = new Uri(server).AbsoluteUri,
                RoutePath = "@site/cameras.json",
                ParserFile = "parsers.cs",
                GetMethod = "JsonConfiguration.Get",
                SetMethod = "JsonConfiguration.Set"
            };
            Console.WriteLine("TFS set: " + tfsRepository.Set(new Generic().Add("value", cameras.Get("madrid")), tfsParameters));
            Console.WriteLine("TFS get: " + tfsRepository.Get(tfsParameters).ToJson());
            // The log sits beside that folder, named after it plus '.changesets.log', in the work
            // folder.
            Console.WriteLine("TFS changesets:" + Environment.NewLine + File.ReadAllText(server + ".changesets.log"));
            return 0;
        }

        private static int WalkProtocol(List<string> choices)
        {
            // Each given value picks the option of that value in the current step, and the step's
            // NextAction gives the following step from that choice.
            Protocol protocol = Mocks.ProtocoloGeneral();
            var result = new ProtocolResult { ProtocolName = protocol.Name, User = Environment.UserName, Reason = "example" };
            ElegibleAction action = protocol.Action;
            Console.WriteLine("protocol " + protocol.Name + ": " + protocol.Subject);
            foreach (string choice in choices)
            {
                // Values left over once no step follows are ignored.
                if (action == null) break;
                Console.WriteLine("  " + action.Title + " [" + string.Join(", ", action.Options.Select(o => o.Value + "=" + o.Caption)) + "]");
                // Take(1) keeps at most the first matching option; a value matching none records
                // an empty selection, yet it is still passed to NextAction.
                var selection = action.Options.Where(o => o.Value == choice).Take(1).ToList();
                result.Records.Add(new ActionResult(action, selection));
                Console.WriteLine("  chosen: " + choice);
                action = action.NextAction(new List<string> { choice });
            }
            // A null step means the choices ran through the protocol; otherwise the step still
            // waiting is shown.
            Console.WriteLine(action == null ? "protocol finished" : "next step: " + action.Title);
            Console.WriteLine("result: " + result);
            return 0;
        }

        private static int Serve(int port)
        {
            // The keys are the commands answered with their values; EndCommand names the command
            // that ends the session.
            var input = new Generic()
                .Add("HELLO", "Hello from TORDABEX")
                .Add("HELP", "commands: HELLO, HELP, QUIT")
                .Add("EndCommand", "QUIT");
            // A job counts as a whole transmission as soon as it holds any data.
            var server = new Communicator(port, "127.0.0.1", input)
            {
                JobCheckIn = job => job.EndOfTransmision = job.Data.Count > 0
            };
            // The main thread then polls Done every 100 ms and stops listening once it turns true.
            server.Listen();
            while (!server.Done) Thread.Sleep(100);
            Console.WriteLine("QUIT received");
            server.StopListening();
            return 0;
        }

        private static int Ask(int port, IEnumerable<string> texts)
        {
            // Answers come in through the callback and are queued for the loop below to take.
            var answers = new BlockingCollection<string>();
            // Set by OnConnect, so the wait below can tell whether a server accepted.
            var connected = new ManualResetEventSlim();
            var client = new Communicator(port, "127.0.0.1", transmission => answers.Add(transmission.Data))
            {
                JobCheckIn = job => job.EndOfTransmision = job.Data.Count > 0,
                OnConnect = () => connected.Set()
            };
            client.Listen(new IPEndPoint(IPAddress.Loopback, port));
            // No connection within 5000 ms ends the run with exit code 1.
            if (!connected.Wait(5000))
            {
                Console.Error.WriteLine("no server on 127.0.0.1:" + port);
                return 1;
            }
            foreach (string text in texts)
            {
                client.Send(text);
                string answer = "";
                // Waits up to 2 s for the first part of an answer, then 300 ms for each further
                // part, each on its own line; parts at 0.5 s and 0.7 s followed by silence give
                // two lines and stop at about 1.0 s.
                for (int wait = 2000; answers.TryTake(out string part, wait); wait = 300) answer += part + Environment.NewLine;
                // An empty answer prints '(no answer)' in its place.
                Console.WriteLine("> " + text + Environment.NewLine + (answer == "" ? "(no answer)" + Environment.NewLine : answer));
            }
            client.StopListening();
            return 0;
        }
    }
}
