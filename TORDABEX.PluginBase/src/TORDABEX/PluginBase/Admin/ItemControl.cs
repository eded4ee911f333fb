using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace TORDABEX.PluginBase.Admin
{
    /// <summary>
    /// What the plug-ins' item administration shares with EventManager.
    /// </summary>
    public static class ItemControl
    {
        /// <summary>
        /// A record of a device kept as an item of RecordKind, whose property named after the Id
        /// holds the Id.
        /// </summary>
        public class ItemData
        {
            public Guid Id { get; set; }

            public Guid RecordKind { get; set; }
        }

        /// <summary>
        /// The cameras of an item's AssociatedCameras property: camera ids separated by commas or
        /// semicolons. An id that names no camera gives null.
        /// </summary>
        public static List<Item> GetAssociatedCameras(string cameras)
        {
            return cameras.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => Guid.TryParse(id.Trim(), out Guid camera) ? Configuration.Instance.GetItem(camera, Kind.Camera) : null)
                .ToList();
        }
    }
}
