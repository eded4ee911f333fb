/*
 * Tests configuration repositories under a fresh temporary work folder. These are the TFS helpers,
 * which keep files and a changeset log under a folder addressed by a file URI, and ParserInstance,
 * which reads and writes a route file through methods of a C# snippet file. Filter runs a script
 * over a list. The constructor writes the snippet file and makes the work folder current, and
 * Dispose restores the previous current folder. ParserInstance reports errors as a list under the
 * ERRORS key of the returned tree rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.Client;
using TORDABEX.Common.Entities;
using TORDABEX.Core;
using TORDABEX.Core.Entities;
using TORDABEX.Core.Entities.Presentation;
using Xunit;

namespace TORDABEX.Tests.Core
{
    /// <summary>
    /// Configuration repositories: TFS (on its stand-in, a folder), ParserInstance on a local folder
    /// and on TFS through snippets, and Filter scripts.
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        /// <summary>
        /// C# source loaded by ParserInstance: two classes marked DeployableArchetype, one unmarked
        /// class, and the Get, Set and NoData methods named as 'Json.Get' and so on.
        /// </summary>
        private const string Parsers = @"
using System.Collections.Generic;
using TORDABEX.Common.Entities;
using TORDABEX.Core.Entities;
namespace Tests.Parsers
{
    [DeployableArchetype] public class Door { }
    [DeployableArchetype] public class Camera { }
    public class Helper { }
    public static class Json
    {
        public static Generic Get(Dictionary<string, object> input) { return Generic.FromJson((string)input[""data""]); }
        public static Generic Set(Dictionary<string, object> input) { return new Generic().Add(""data"", ((Generic)input[""value""]).ToJson()); }
        public static Generic NoData(Dictionary<string, object> input) { return new Generic(); }
    }
}";

        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own
        /// folder.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "repository-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor, so this captures the folder that was
        /// current before it was changed.
        /// </summary>
        private readonly string previousDirectory = Directory.GetCurrentDirectory();

        public RepositoryTests()
        {
            Directory.CreateDirectory(Path.Combine(work, "tfs"));
            File.WriteAllText(Path.Combine(work, "parsers.cs"), Parsers);
            Directory.SetCurrentDirectory(work);          // ConnectionString of a local repository is relative
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousDirectory);
        }

        /// <summary>
        /// The tfs folder as a file URI, used as the server address.
        /// </summary>
        private string ServerUri { get { return new Uri(Path.Combine(work, "tfs")).AbsoluteUri; } }

        private static List<KeyValuePair<string, string>> Parameters(params string[] pairs)
        {
            // Pairs up consecutive arguments, so ("site", "madrid") gives one pair; an odd
            // trailing argument is dropped by the integer division.
            return Enumerable.Range(0, pairs.Length / 2).Select(i => new KeyValuePair<string, string>(pairs[2 * i], pairs[2 * i + 1])).ToList();
        }

        private ParserInstance Parser(RepositorySourceType source, string connection)
        {
            // '@site' in RoutePath takes the value of the site parameter, so site madrid gives
            // madrid/doors.json inside the repository.
            return new ParserInstance
            {
                SourceType = source,
                ConnectionString = connection,
                RoutePath = "@site/doors.json",
                ParserFile = Path.Combine(work, "parsers.cs"),
                GetMethod = "Json.Get",
                SetMethod = "Json.Set"
            };
        }

        [Fact]
        public void TfsCommitAddsThenEditsAFileAndGetContentReadsIt()
        {
            using (TfsTeamProjectCollection tfs = TFS.Connect(ServerUri, "ana", "secret"))
            {
                Assert.False(TFS.Exists(tfs, "Site/config.json"));
                Assert.True(TFS.Commit(tfs, "Site/config.json", "{\"v\":1}", "first"));
                // A backslash path names the same item, so this second commit edits it instead of
                // adding another.
                Assert.True(TFS.Commit(tfs, "Site\\config.json", "{\"v\":2}", "second"));

                Assert.True(TFS.Exists(tfs, "Site/config.json"));
                Assert.Equal("{\"v\":2}", TFS.GetContent(tfs, "Site/config.json"));
                // Content of an absent item is empty text.
                Assert.Equal("", TFS.GetContent(tfs, "Site/other.json"));
            }
            // The log sits next to the tfs folder. Each line holds tab-separated fields: changeset
            // number, user, a third field skipped by the comparison, comment and server path.
            string[] changesets = File.ReadAllLines(Path.Combine(work, "tfs") + ".changesets.log");
            Assert.Equal(new[] { "1", "ana", "first", "$/Site/config.json" }, changesets[0].Split('\t').Where((_, i) => i != 2));
            Assert.StartsWith("2\tana\t", changesets[1]);
        }

        [Fact]
        public void ParserInstanceSetsAndGetsALocalFileThroughItsSnippets()
        {
            ParserInstance parser = Parser(RepositorySourceType.LocalFile, "repo");
            var site = Parameters("site", "madrid");

            // Json.Set turns the 'value' tree into JSON text under 'data', which is written to the
            // route file in the relative repo folder.
            Assert.True(parser.Set(new Generic().Add("value", new Generic().Add("door1", "closed")), site));

            Assert.Equal("{\"door1\":\"closed\"}", parser.Get(site).ToJson());
            // Only the two DeployableArchetype classes are listed, and their order is not relied
            // on, hence the sort.
            Assert.Equal(new[] { "Camera", "Door" }, parser.GetArchetypes().Split(',').OrderBy(n => n));
            Assert.Equal("{}", parser.Get(Parameters("site", "bilbao")).ToJson());       // a missing file is created empty
            parser.SetMethod = "Json.NoData";
            // NoData gives a tree without 'data', so Set reports false.
            Assert.False(parser.Set(new Generic(), Parameters("site", "bilbao")));       // a snippet that gives no data writes nothing
        }

        [Fact]
        public void ParserInstanceSetsAndGetsThroughTfs()
        {
            ParserInstance parser = Parser(RepositorySourceType.TeamFoundationService, ServerUri);
            // TFS access takes its credentials from the tfsuser and tfspass parameters.
            var parameters = Parameters("site", "madrid", "tfsuser", "ana", "tfspass", "secret");

            // Before any Set the route file does not exist, and Get gives an empty tree.
            Assert.Equal("{}", parser.Get(parameters).ToJson());
            Assert.True(parser.Set(new Generic().Add("value", new Generic().Add("door1", "open")), parameters));

            Assert.Equal("{\"door1\":\"open\"}", parser.Get(parameters).ToJson());
            Assert.Equal("{\"door1\":\"open\"}", File.ReadAllText(Path.Combine(work, "tfs", "madrid", "doors.json")));
        }

        [Fact]
        public void ParserInstanceReportsErrorsInsteadOfReading()
        {
            // Naming site twice is an error, and the repeated-parameter message appears twice in
            // ERRORS.
            Generic repeated = Parser(RepositorySourceType.LocalFile, "repo").Get(Parameters("site", "a", "site", "b"));
            Generic noCredentials = Parser(RepositorySourceType.TeamFoundationService, ServerUri).Get(Parameters("site", "madrid"));
            // With no parameters at all, both credential errors are still reported.
            Generic noParameters = Parser(RepositorySourceType.TeamFoundationService, ServerUri).Get();
            var badSnippet = Parser(RepositorySourceType.LocalFile, "repo");
            // A method name the snippet lacks yields a single error naming it.
            badSnippet.GetMethod = "Json.Missing";

            Assert.Equal(2, ((List<string>)repeated["ERRORS"]).Count(e => e.Contains("@site esta replicado 2 veces")));
            Assert.Equal(2, ((List<string>)noCredentials["ERRORS"]).Count(e => e.Contains("tfsuser") || e.Contains("tfspass")));
            Assert.Equal(2, ((List<string>)noParameters["ERRORS"]).Count(e => e.Contains("tfsuser") || e.Contains("tfspass")));
            Assert.Contains("Missing", ((List<string>)badSnippet.Get(Parameters("site", "madrid"))["ERRORS"]).Single());
        }

        [Fact]
        public void FilterRunsItsScriptWithInputsArgumentsAndItems()
        {
            // The script keeps items starting with 'prefix' and no longer than 'max'. Here prefix
            // comes from DataInputs ('cam') over the Arguments value, while max 5 comes only from
            // Arguments.
            var filter = new Filter
            {
                Snippet = "var items = (List<string>)input[\"Items\"]; return new Generic().Add(\"Items\", items.Where(i => i.StartsWith((string)input[\"prefix\"]) && i.Length <= (int)input[\"max\"]).ToList());",
                DataInputs = { new InputItem { Name = "prefix", Value = "cam" } },
                Arguments = { { "prefix", "door" }, { "max", 5 } }
            };
            var items = new List<string> { "cam1", "door1", "cam22", "cam333" };

            // cam333 has six characters, over max 5.
            Assert.Equal(new[] { "cam1", "cam22" }, filter.ApplyTo(items));
            // A dictionary passed to ApplyTo overrides the DataInputs prefix.
            Assert.Equal(new[] { "door1" }, filter.ApplyTo(items, new Dictionary<string, object> { { "prefix", "door" } }));
        }

        [Fact]
        public void FilterWhoseScriptFailsReturnsTheItemsUnchanged()
        {
            // undefinedName makes the script fail.
            var filter = new Filter { Snippet = "return new Generic().Add(\"Other\", undefinedName);" };
            var items = new List<int> { 3, 1, 2 };

            // The very same list instance comes back, unfiltered and in its original order.
            Assert.Same(items, filter.ApplyTo(items));
        }
    }
}
