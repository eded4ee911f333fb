/*
 * Recomputes each map's alarm color from the alarm statuses of the items placed on it, saves that
 * color on the map row and tells every SignalR client to refresh with "UpdateAlarms". UpdateMap
 * handles one known map, while UpdateAlarmStateAsync finds every map containing a given item. Both
 * load each item type's status list into a dictionary keyed by type id and pass it to
 * GetLowestPriorityStatus, which chooses the winning status.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.Hubs;
using TORDABEX.Maps.Service.Models;
using Item = TORDABEX.Maps.Service.DTO.Integration.Item;

namespace TORDABEX.Maps.Service.Helper;

public class AlarmsHelper
{
    /// <summary>
    /// FirstAsync throws if no map with this id exists, so the map must already be stored.
    /// </summary>
    public static async Task UpdateMap(MapsContext context, IHubContext<RefreshHub> hubContext, Map map)
    {
        // Get Item status by type
        var itemTypeStatus = await context.ItemTypes.Include(x => x.StatusList).ToDictionaryAsync(x => x.Id, x => x.StatusList);

        // Get items by map
        var mapItems = await context.Maps.Include(x => x.Items).ThenInclude(x => x.Item).Where(x => x.Id == map.Id).Select(x => new {x.Id, x.Name, Items = x.Items.Select(y => new Item { Id = y.Item.Id, TypeId = y.Item.TypeId, AlarmStatus = y.Item.AlarmStatus})}).FirstAsync();

        // search lower alarm stauts
        var status = GetLowestPriorityStatus(mapItems.Items, null, itemTypeStatus, false);

        var newMap = await context.Maps.FindAsync(map.Id);
        if (newMap != null)
        {
            // DB Map Update
            newMap.AlarmColor = status?.Color != null ? status.Color : "";
            context.Maps.Update(newMap);
            await context.SaveChangesAsync();
            // InvokeAsync
            _ = hubContext.Clients.All.SendAsync("UpdateAlarms");
        }
    }

    public static async Task UpdateAlarmStateAsync(MapsContext context, IHubContext<RefreshHub> hubContext, Guid itemId, bool delete = false)
    {
        // get items
        var maps = await context.Maps.Include(x => x.Items).ThenInclude(x => x.Item).Where(x => x.Items.Any(x => x.ItemId == itemId)).Select(x => new { x.Id, x.Name, Items = x.Items.Select(y => new Item { Id = y.Item.Id, TypeId = y.Item.TypeId, AlarmStatus = y.Item.AlarmStatus })}).ToListAsync();

        if (maps.Any())
        {
            // Get Item status by type
            var itemTypeStatus = await context.ItemTypes.Include(x => x.StatusList).ToDictionaryAsync(x => x.Id, x => x.StatusList);

            // search alarm status
            foreach (var map in maps)
            {
                // With delete set, the changed item is left out of the result even though its link
                // still came back in the query.
                AlarmStatus status = GetLowestPriorityStatus(map.Items, itemId, itemTypeStatus, delete);
                var newMap = await context.Maps.FindAsync(map.Id);
                if (newMap != null)
                {
                    // DB Map Update
                    newMap.AlarmColor = status?.Color != null ? status.Color : "";
                    context.Maps.Update(newMap);
                    // Changes are saved and clients notified once per affected map.
                    await context.SaveChangesAsync();
                    // InvokeAsync
                    _ = hubContext.Clients.All.SendAsync("UpdateAlarms");
                }
            }
        }
    }
    // LOGIC ALARM VALUE
    // The lowest value has a higher priority
    private static AlarmStatus? GetLowestPriorityStatus(IEnumerable<Item> items, Guid? itemId, Dictionary<Guid, List<AlarmStatus>> itemTypeStatus, bool delete)
    {
        AlarmStatus? lowestPriorityStatus = null;
        foreach (var item in items)
        {
            if (delete)
            {
                if (itemId == item.Id)
                {
                    continue;
                }
            }
            // The status name match ignores case; every item's TypeId must be a key in the
            // dictionary or the lookup throws.
            AlarmStatus? status = itemTypeStatus[item.TypeId].FirstOrDefault(x => x.Name.ToLower() == item.AlarmStatus?.ToLower());
            // An item whose status is unmatched never replaces a found one, and ties keep the
            // earlier item; priorities 3, 1, 2 yield 1.
            if (lowestPriorityStatus != null && !(status?.Priority < lowestPriorityStatus.Priority))
            {
                continue;
            }
            lowestPriorityStatus = status;
        }
        return lowestPriorityStatus;
    }
}
