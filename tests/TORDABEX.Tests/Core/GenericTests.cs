/*
 * Exercises the Generic tree: JSON text becomes nested Generic nodes, lists and leaf values. The
 * tests address these by pipe-separated paths, with [n] for list items, edit them with Set and
 * Delete, and write them back with ToJson. Round trips through JSON text, files with a backups
 * folder and an xlsx sheet check that what goes out comes back unchanged. Each test builds its own
 * tree, so no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TORDABEX.Common.Entities;
using TORDABEX.DataLogic;
using Xunit;

namespace TORDABEX.Tests.Core
{
    public class GenericTests
    {
        /// <summary>
        /// Shared input: one nested object whose cameras list holds two objects, plus a flat
        /// three-item tags list.
        /// </summary>
        private const string Json = "{\"site\":{\"name\":\"Madrid\",\"cameras\":[{\"id\":1,\"ip\":\"a\"},{\"id\":2,\"ip\":\"b\"}]},\"tags\":[\"x\",\"y\",\"z\"]}";

        [Fact]
        public void JsonTreeIsParsedEditedByPathAndWrittenBack()
        {
            Generic tree = Generic.FromJson(Json);

            Assert.IsType<Generic>(tree["site"]);
            // PathOf names the second camera by its parent key and list index, 'site|cameras[1]',
            // so list items are addressed with brackets rather than another pipe segment.
            Assert.Equal("site|cameras[1]", tree.PathOf(((List<object>)((Generic)tree["site"])["cameras"])[1]));
            tree.Set("site|name", "Bilbao");
            tree.Set("site|cameras[1]|ip", "c");
            // site has no zone key, so Set adds it; the expected JSON shows it appended after the
            // existing keys.
            tree.Set("site|zone", "north");
            // Here the index is written as a plain segment, 'tags|1', and the expected output
            // drops 'y', the item at index 1.
            tree.Delete("tags|1");

            Assert.Equal("{\"site\":{\"name\":\"Bilbao\",\"cameras\":[{\"id\":1,\"ip\":\"a\"},{\"id\":2,\"ip\":\"c\"}],\"zone\":\"north\"},\"tags\":[\"x\",\"z\"]}", tree.ToJson());
        }

        [Fact]
        public void PathsFindLeavesAsPairsListItemsByIndexAndNothingOffThePath()
        {
            Generic tree = Generic.FromJson(Json);

            // A leaf inside a node is found as its key-value pair, not the bare value, while a
            // list item on the next line comes back as the item itself.
            Assert.Equal(new KeyValuePair<string, object>("name", "Madrid"), tree.Find("site|name"));
            Assert.Equal("y", tree.Find("tags[1]"));
            // JSON numbers are read as long, hence 2L.
            Assert.Equal(2L, ((KeyValuePair<string, object>)tree.Find("site|cameras[1]|id")).Value);
            // The path 'this' names the root itself.
            Assert.Same(tree, tree.Find("this"));
            Assert.Null(tree.Find("site|nothing|name"));
            Assert.Null(tree.Find("site|cameras[5]|id"));                 // past the end of the list
            Assert.Equal("", tree.PathOf("not in the tree"));
            // The key is given as a pattern anchored with ^; the matching pair's value is the
            // whole tags list.
            Assert.Equal(new object[] { "x", "y", "z" }, tree.FindByKey("^tags").OfType<KeyValuePair<string, object>>().SelectMany(p => (List<object>)p.Value));
        }

        [Fact]
        public void SetAppendsPastTheEndOfAListIgnoresAMissingParentAndDeleteRemovesAListItem()
        {
            Generic tree = Generic.FromJson(Json);

            // Index 7 is past the end of the three-item list, so the value is appended as the
            // fourth item rather than padded out to index 7.
            tree.Set("tags[7]", "w");
            // No 'missing' node exists and Set does not create intermediate nodes, so this call
            // changes nothing.
            tree.Set("missing|key", 1);
            tree.Delete("site|cameras[0]");

            Assert.Equal(new object[] { "x", "y", "z", "w" }, (List<object>)tree["tags"]);
            Assert.False(tree.ContainsKey("missing"));
            // After index 0 is deleted, only the camera with id 2 is left.
            Assert.Equal(2L, ((Generic)((List<object>)((Generic)tree["site"])["cameras"]).Single())["id"]);
        }

        [Fact]
        public void NestedNodesAreDeletedKeyedAndParentedWhereThePathPutsThem()
        {
            Generic tree = Generic.FromJson("{\"name\":\"top\",\"site\":{\"name\":\"Madrid\",\"proxy\":null,\"cam1\":{\"ip\":\"a\"}}}");
            var site = (Generic)tree["site"];

            // KeyOf searches from the root, so a node two levels down is still found by its key.
            Assert.Equal("cam1", tree.KeyOf(site["cam1"]));
            Assert.Equal("site", tree.KeyOf(site));
            Assert.Equal(new object[] { tree }, tree.ParentsAll("^site$"));        // a top-level match has the root as parent
            tree.Delete("site|name");
            Assert.Equal("{\"name\":\"top\",\"site\":{\"proxy\":null,\"cam1\":{\"ip\":\"a\"}}}", tree.ToJson());
        }

        [Fact]
        public void NullValuesAndNullListItemsAreKeptAndWalked()
        {
            // Nulls appear at the top level, inside a nested node and as a list item, so each
            // walker meets them in every position.
            const string json = "{\"a\":null,\"site\":{\"proxy\":null,\"name\":\"M\"},\"cams\":[null,{\"ip\":\"a\"}]}";
            Generic tree = Generic.FromJson(json);

            Assert.Equal(json, tree.ToJson());
            // The text after ReArrange is the same, nulls included.
            Assert.Equal(json, tree.ReArrange().ToJson());
            Assert.Equal("cams[1]", tree.PathOf(((List<object>)tree["cams"])[1]));
            // A pair with key a but a value other than the stored null yields an empty path.
            Assert.Equal("", tree.PathOf(new KeyValuePair<string, object>("a", "z"), false));
            // Only site|name has that key; the null proxy and the null list item add no matches.
            Assert.Single(tree.FindByKey("name"));
            // Inheriting from the tree adds none of its keys here and keeps the null x.
            Assert.Equal("{\"x\":null}", new Generic().Add("x", null).InheritsFrom(tree).ToJson());
            Assert.Single(tree.GetRows(tree, (path, leaf) => path));
            Assert.True(Generic.CheckTree(new KeyValuePair<string, object>("root", tree), (node, check) => true));
            // Walking below a null value finds nothing, while 'a[0]' on the null gives a default
            // pair rather than null.
            Assert.Null(tree.Find("a|b"));
            Assert.Null(tree.Find("a[0]|b"));
            Assert.Equal(default(KeyValuePair<string, object>), tree.Find("a[0]"));
            // Set and Delete below a null value leave the tree as it was, as the following
            // assertion shows.
            tree.Set("a|b", 1);
            tree.Delete("a|b");
            Assert.Equal(json, tree.ToJson());
            tree.Set("a[0]", 1);                                                   // a value that is no list is replaced
            Assert.Equal(1, tree["a"]);
        }

        [Fact]
        public void TypesWithDecimalDateAndEnumFieldsGiveTheirDefaults()
        {
            // FromType builds a template whose values are the defaults of Priced's fields in
            // declaration order, with an empty string rather than null for the string.
            Generic template = Generic.FromType(typeof(Priced));

            Assert.Equal(new object[] { "", 0m, DateTime.MinValue, DayOfWeek.Sunday }, template.Values);
        }

        public class Priced
        {
            public string Name;
            public decimal Price;
            public DateTime Since;
            public DayOfWeek Day;
        }

        [Fact]
        public void GetMatchesKeysWithoutCaseAndAddReplacesTheLowercaseKey()
        {
            // Keys are compared without case, so the second Add overwrites the first entry instead
            // of adding another.
            var g = new Generic().Add("name", "a").Add("Name", "b");

            Assert.Single(g);
            Assert.Equal("b", g.Get("NAME"));
            Assert.Equal("none", g.Get("other", "none"));
            // Get with a type argument on an absent key returns default(int) and also inserts the
            // key, as the last assertion shows.
            Assert.Equal(0, g.Get<int>("count"));
            Assert.Equal(5, Generic.FromJson("{\"count\":5}").Get<int>("count"));   // a JSON number is a long
            Assert.True(g.ContainsKey("count"));                           // a missing key is created
        }

        [Fact]
        public void InheritsFromFillsEmptyPlaceholdersFromTheMasters()
        {
            // masters maps 'base' to a node holding port and an empty 'inner', and maps 'inner' to
            // a node holding tls.
            var masters = Generic.FromJson("{\"base\":{\"port\":80,\"inner\":{}},\"inner\":{\"tls\":true}}");
            var child = new Generic().Add("name", "cam").Add("base", new Generic());

            // The child's empty 'base' placeholder is replaced by the master's contents, flattened
            // into the child, which supplies port. base's own empty 'inner' is in turn filled from
            // the top-level inner, which supplies tls.
            Assert.Equal("{\"name\":\"cam\",\"port\":80,\"tls\":true}", child.InheritsFrom(masters).ToJson());
        }

        [Fact]
        public void TreeIsSavedToAFileWithABackupAndReadBack()
        {
            // Each run gets a unique folder, so the backups folder checked below holds only this
            // test's file.
            string dir = Path.Combine(Path.GetTempPath(), "generic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "tree.json");
            Generic tree = Mocks.TreeJson();

            tree.ToFile(file);
            ((Generic)tree["Otros datos"]).Set("Peso", 72);
            // Writing again with true keeps a backup of the previous content, in which Peso was
            // still 70 before the change to 72.
            tree.ToFile(file, true);

            Assert.Equal(tree.ToJson(), Generic.FromFile(file).ToJson());
            Assert.Contains("Pérez Gómez", Generic.FromFile(file).ToJson());
            // Bytes is the UTF-8 encoding of the same JSON text.
            Assert.Equal(tree.ToJson(), Encoding.UTF8.GetString(tree.Bytes));
            string backup = Directory.GetFiles(Path.Combine(dir, "backups")).Single();
            Assert.Contains("\"Peso\":70", File.ReadAllText(backup));
            // Reading an absent file gives an empty tree instead of throwing.
            Assert.Empty(Generic.FromFile(Path.Combine(dir, "missing.json")));
        }

        [Fact]
        public void TreeGoesToAnXlsxSheetAndComesBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "generic-" + Guid.NewGuid().ToString("N") + ".xlsx");
            var tree = Generic.FromJson("{\"madrid\":{\"cam1\":{\"ip\":\"a\",\"fps\":25},\"cam2\":{\"ip\":\"b\",\"fps\":12}},\"bilbao\":{\"cam3\":{\"ip\":\"c\",\"fps\":30}}}");

            // Each leaf becomes a row of its path keys followed by its values, under the four
            // given headers; the written file's bytes are also returned.
            byte[] bytes = tree.AsExcel((path, leaf) => path.Concat(leaf.Values).ToList(), new List<string> { "site", "camera", "ip", "fps" }, file);
            // leafOf rebuilds a leaf from columns 2 and 3, converting fps back to long so the JSON
            // matches; pathOf takes the first two columns as the path.
            Func<object[], Generic> leafOf = row => new Generic().Add("ip", row[2]).Add("fps", Convert.ToInt64(row[3]));
            Func<object[], List<string>> pathOf = row => new List<string> { (string)row[0], (string)row[1] };
            Generic back = Generic.FromExcel(file, leafOf, pathOf);
            // Reading page 3 with the header flag treats the header row as data, so one path is
            // literally site|camera.
            Generic withHeader = Generic.FromExcel(file, row => new Generic().Add("ip", row[2]), pathOf, 3, true);

            Assert.Equal(File.ReadAllBytes(file), bytes);
            Assert.Equal(tree.ToJson(), back.ToJson());
            Assert.Equal("ip", ((KeyValuePair<string, object>)withHeader.Find("site|camera|ip")).Value);   // header row read, page 3 clamped to the only sheet

            var workBook = new DevExpress.Spreadsheet.Workbook();                   // the data starts on the third row
            var cells = workBook.Worksheets[0].GetDataRange();
            string[] lines = "site camera ip fps|madrid cam1 a 25|bilbao cam3 c 30".Split('|');
            // Rows are written from the third row down, leaving the first two rows empty.
            for (int row = 0; row < 3; row++)
                for (int column = 0; column < 4; column++)
                    cells[row + 2, column].SetValue(lines[row].Split(' ')[column]);
            workBook.SaveDocument(file);
            // Only the two data rows come back; the header row is skipped even though it is not on
            // the first row.
            Assert.Equal("{\"madrid\":{\"cam1\":{\"ip\":\"a\",\"fps\":25}},\"bilbao\":{\"cam3\":{\"ip\":\"c\",\"fps\":30}}}", Generic.FromExcel(file, leafOf, pathOf).ToJson());
        }
    }
}
