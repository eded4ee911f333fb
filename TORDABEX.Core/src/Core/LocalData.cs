/*
 * Holds a list of Archetype items managed by the Fileable base: Get filters them by prototype, Set
 * upserts by Id, and the path overload writes one value into every match.
 */
using System.Collections.Generic;
using System.Linq;
using TORDABEX.Core.Entities;

namespace TORDABEX.Core
{
    public class LocalData : Fileable<Archetype>
    {
        public LocalData(string filename) : base(filename, false)
        {
        }

        public List<Archetype> Get(Archetype proto)
        {
            return Items.Where(q => q.Matches(proto)).ToList();
        }

        public void Set(Archetype item)
        {
            // The first item with the same Id is removed, and the new item is then appended, so a
            // replaced item moves to the end of the list.
            var exists = Items.Where(q => q.Id == item.Id).FirstOrDefault();

            if(exists != null)
            {
                Items.Remove(exists);
            }
            Items.Add(item);
        }

        public void Set(Archetype proto, string path, object item)
        {
            var items = Get(proto);
            // If no item matches the prototype, nothing changes.
            foreach (var i in items)
            {
                i.SetByPath(path, item);
            }
        }
    }
}
