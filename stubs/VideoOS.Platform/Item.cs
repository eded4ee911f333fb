// Stand-in for the video-management SDK's configuration items (the SDK is not served): an item with
// its identity, properties, map icon and place in the item tree, as the plug-ins read and change it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VideoOS.Platform
{
    /// <summary>Identity of an item: the server it lives on, its own id and its kind.</summary>
    public class FQID
    {
        public FQID(ServerId serverId, Guid objectId, Guid kind)
        {
            ServerId = serverId;
            ObjectId = objectId;
            Kind = kind;
        }

        public ServerId ServerId { get; }

        public Guid ObjectId { get; }

        public Guid Kind { get; }
    }

    /// <summary>The server an item or a message belongs to.</summary>
    public class ServerId
    {
        public ServerId(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
    }

    /// <summary>Kinds of the server's own items.</summary>
    public static class Kind
    {
        public static readonly Guid Camera = new Guid("0f2d7a44-9b83-4c5e-a1d6-3e8c5b7f2a10");
    }

    /// <summary>
    /// A configuration item: a camera of the server or an item of a plug-in. Items are shared: a change
    /// made through one reference is seen by every reader of the configuration.
    /// </summary>
    public class Item
    {
        internal readonly List<Item> Children = new List<Item>();

        internal Item Parent;

        internal Guid PluginId;

        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
        }

        public FQID FQID { get; }

        public string Name { get; set; }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        /// <summary>Key of the icon that maps show for the item's current state.</summary>
        public Guid MapIconKey { get; set; }

        public Image Icon { get; set; }

        public bool Enabled { get; set; } = true;

        public Item GetParent()
        {
            return Parent;
        }

        public List<Item> GetChildren()
        {
            return Children.ToList();
        }
    }
}
