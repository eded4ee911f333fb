/*
 * Checks LocalData, a store of Archetype records kept in a JSON file, and Literals, per-culture
 * texts kept the same way. Records are added or replaced with Set, written with Save, and found
 * with Get by a prototype record whose keys must all match. A new instance on the same path reads
 * what was saved, and each test uses its own temporary file name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TORDABEX.Core;
using TORDABEX.Core.Entities;
using Xunit;

namespace TORDABEX.Tests.Core
{
    public class LocalDataTests
    {
        private static string TempFile()
        {
            // A unique name per call keeps tests from reading each other's files.
            return Path.Combine(Path.GetTempPath(), "localdata-" + Guid.NewGuid().ToString("N") + ".json");
        }

        private static Archetype Record(string json)
        {
            return new Archetype(json);
        }

        [Fact]
        public void RecordsAreStoredInTheFileAndQueriedByPrototypeAfterAReload()
        {
            string file = TempFile();
            var store = new LocalData(file);
            store.Set(Record("{\"Name\":\"cam1\",\"Kind\":\"camera\",\"Net\":{\"vlan\":10}}"));
            store.Set(Record("{\"Name\":\"cam2\",\"Kind\":\"camera\",\"Net\":{\"vlan\":20}}"));
            store.Set(Record("{\"Name\":\"door1\",\"Kind\":\"door\"}"));
            store.Save();

            var reloaded = new LocalData(file);
            // Set with a prototype, a path and a value updates every record matching the
            // prototype, here both cameras, setting Net|vlan to 30.
            reloaded.Set(Record("{\"Kind\":\"camera\"}"), "Net|vlan", 30);
            reloaded.Save();

            Assert.Equal(3, reloaded.Items.Count);
            // Get returns matches in stored order.
            Assert.Equal(new[] { "cam1", "cam2" }, reloaded.Get(Record("{\"Kind\":\"camera\"}")).Select(r => (string)r["Name"]));
            // A fresh instance sees the update, so the Save above wrote it to the file.
            Assert.Equal(2, new LocalData(file).Get(Record("{\"Net\":{\"vlan\":30}}")).Count);
        }

        [Fact]
        public void PrototypeMatchesOnItsOwnKeysNestedRecordsAndNumbersOfAnyWidth()
        {
            var store = new LocalData(TempFile());
            store.Set(Record("{\"Name\":\"cam1\",\"Fps\":25,\"Net\":{\"vlan\":10,\"dhcp\":true}}"));
            store.Set(Record("{\"Name\":\"cam2\",\"Fps\":12}"));

            // A prototype with no keys matches every record.
            Assert.Equal(2, store.Get(new Archetype((Guid?)null)).Count);                       // empty prototype
            Assert.Equal("cam1", store.Get(new Archetype(new Dictionary<string, object> { { "Fps", 25 } })).Single()["Name"]);   // int 25 against long 25
            // A nested prototype matches on only the keys it gives, so dhcp alone is enough even
            // though vlan is left out.
            Assert.Single(store.Get(Record("{\"Net\":{\"dhcp\":true}}")));
            Assert.Empty(store.Get(Record("{\"Net\":{\"vlan\":11}}")));
            Assert.Empty(store.Get(Record("{\"Zone\":\"north\"}")));                              // key no record has
        }

        [Fact]
        public void SetReplacesTheRecordWithTheSameIdAndMovesItLast()
        {
            var store = new LocalData(TempFile());
            var first = Record("{\"Name\":\"cam1\"}");
            store.Set(first);
            store.Set(Record("{\"Name\":\"cam2\"}"));
            // It has the same Id as first, so Set replaces that record, and the order asserted
            // below shows the replacement moves to the end.
            var replacement = new Archetype(first.Id) { { "Name", "cam1b" } };
            store.Set(replacement);

            Assert.Equal(new[] { "cam2", "cam1b" }, store.Items.Select(r => (string)r["Name"]));
        }

        [Fact]
        public void LiteralsAreKeptPerCultureAndMissingOnesGiveTheKey()
        {
            string file = TempFile();
            var literals = new Literals(file);
            literals.Set("Greeting", Literals.Español, "Hola");
            literals.Set("Greeting", Literals.English, "Hello");
            literals.Save();
            // CurrentCulture is changed for the test, so it is restored in finally even when an
            // assertion fails.
            CultureInfo before = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = Literals.Español;
                var reloaded = new Literals(file);
                // Keys are looked up without case.
                Assert.Equal("Hola", reloaded.Get("greeting"));
                // A key with no text for the culture returns the key itself.
                Assert.Equal("Farewell", reloaded.Get("Farewell"));
                CultureInfo.CurrentCulture = Literals.English;
                Assert.Equal("Hello", reloaded.Get("Greeting"));
                reloaded.Set("Farewell", null, "Goodbye");               // null: the current culture
                Assert.Equal("Goodbye", reloaded.Get("Farewell"));
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public void AFileThatCannotBeReadIsReportedAndNotOverwritten()
        {
            string file = TempFile();
            // Truncated JSON that cannot be parsed.
            File.WriteAllText(file, "[{\"Name\":");
            Assert.ThrowsAny<Exception>(() => new LocalData(file).Save());
            // The unreadable content is still on disk, so Save did not replace it with an empty
            // store.
            Assert.Equal("[{\"Name\":", File.ReadAllText(file));
        }
    }
}
