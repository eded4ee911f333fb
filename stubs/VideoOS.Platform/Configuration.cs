// Stand-in for the video-management SDK's configuration access (the SDK is not served): the items of
// the server and of its plug-ins come from a JSON file, and a saved item is written back to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VideoOS.Platform
{
    /// <summary>
    /// The item configuration. The file is a JSON array of items, each
    /// {"Name", "ObjectId", "Kind", "PluginId", "Enabled", "Properties": {name: text}, "Children": [items]};
    /// Kind is a Guid or the name of a <see cref="Kind"/> field (e.g. "Camera"), and a child without a
    /// PluginId belongs to its parent's plug-in.
    /// </summary>
    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();

        private readonly List<Item> items = new List<Item>();
        private readonly object sync = new object();
        private string file;

        /// <summary>Replaces the configuration with the items of the file, which later saves rewrite.</summary>
        public void Load(string itemsFile)
        {
            lock (sync)
            {
                file = itemsFile;
                items.Clear();
                foreach (JObject record in JArray.Parse(File.ReadAllText(itemsFile)))
                {
                    items.Add(FromRecord(record, null, Guid.Empty));
                }
            }
        }

        /// <summary>The plug-in's items of the kind right under parent (under the top when parent is null).</summary>
        public List<Item> GetItemConfigurations(Guid pluginId, Item parent, Guid kind)
        {
            lock (sync)
            {
                return (parent == null ? items : parent.Children).Where(i => i.PluginId == pluginId && i.FQID.Kind == kind).ToList();
            }
        }

        /// <summary>Every item of the plug-in, at any depth.</summary>
        public List<Item> GetItemConfigurations(Guid pluginId)
        {
            lock (sync)
            {
                return All(items).Where(i => i.PluginId == pluginId).ToList();
            }
        }

        /// <summary>The item with this id and kind, or null.</summary>
        public Item GetItem(Guid objectId, Guid kind)
        {
            lock (sync)
            {
                return All(items).FirstOrDefault(i => i.FQID.ObjectId == objectId && i.FQID.Kind == kind);
            }
        }

        /// <summary>
        /// Stores the item for the plug-in: an item already there takes its name, state and properties,
        /// a new one goes under its parent or at the top; the file is then written again.
        /// </summary>
        public void SaveItemConfiguration(Guid pluginId, Item item)
        {
            lock (sync)
            {
                Item stored = All(items).FirstOrDefault(i => i.FQID.ObjectId == item.FQID.ObjectId);
                if (stored == null)
                {
                    item.PluginId = pluginId;
                    (item.Parent == null ? items : item.Parent.Children).Add(item);
                }
                else if (stored != item)
                {
                    stored.Name = item.Name;
                    stored.Enabled = item.Enabled;
                    stored.Properties.Clear();
                    foreach (var p in item.Properties) stored.Properties.Add(p.Key, p.Value);
                }
                if (file != null)
                {
                    File.WriteAllText(file, new JArray(items.Select(ToRecord)).ToString(Formatting.Indented));
                }
                Console.WriteLine($"[config] saved item '{item.Name}' ({item.FQID.ObjectId})");
            }
        }

        private static IEnumerable<Item> All(IEnumerable<Item> level)
        {
            return level.SelectMany(i => new[] { i }.Concat(All(i.Children)));
        }

        private static Item FromRecord(JObject record, Item parent, Guid pluginId)
        {
            string kind = (string)record["Kind"];
            FieldInfo named = typeof(Kind).GetField(kind, BindingFlags.Public | BindingFlags.Static);
            var item = new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId, (Guid)record["ObjectId"], named != null ? (Guid)named.GetValue(null) : Guid.Parse(kind)), (string)record["Name"])
            {
                Enabled = (bool?)record["Enabled"] ?? true,
                Parent = parent,
                PluginId = (Guid?)record["PluginId"] ?? pluginId
            };
            foreach (var p in (JObject)record["Properties"] ?? new JObject()) item.Properties.Add(p.Key, (string)p.Value);
            foreach (JObject child in (JArray)record["Children"] ?? new JArray()) item.Children.Add(FromRecord(child, item, item.PluginId));
            return item;
        }

        private static JObject ToRecord(Item item)
        {
            FieldInfo named = typeof(Kind).GetFields().FirstOrDefault(f => (Guid)f.GetValue(null) == item.FQID.Kind);
            var record = new JObject
            {
                ["Name"] = item.Name,
                ["ObjectId"] = item.FQID.ObjectId,
                ["Kind"] = named != null ? named.Name : item.FQID.Kind.ToString()
            };
            if (item.PluginId != Guid.Empty && item.PluginId != (item.Parent?.PluginId ?? Guid.Empty)) record["PluginId"] = item.PluginId;
            if (!item.Enabled) record["Enabled"] = false;
            if (item.Properties.Count > 0) record["Properties"] = JObject.FromObject(item.Properties);
            if (item.Children.Count > 0) record["Children"] = new JArray(item.Children.Select(ToRecord));
            return record;
        }
    }
}
