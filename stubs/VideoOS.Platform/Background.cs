// Stand-in for the video-management SDK's event-server control (the SDK is not served): a plug-in
// tells the server that an item's state, and so its map icon, changed; the change is written out.
using System;

namespace VideoOS.Platform.Background
{
    public class EventServerControl
    {
        public static EventServerControl Instance { get; } = new EventServerControl();

        public void ItemStatusChanged(Item item)
        {
            Console.WriteLine($"[status] '{item.Name}' ({item.FQID.ObjectId}) map icon {item.MapIconKey}");
        }
    }
}
