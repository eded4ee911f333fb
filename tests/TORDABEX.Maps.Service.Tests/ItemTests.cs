/*
 * Drives the running service through its HTTP routes and its hub to check how items, item types,
 * icons and alarm statuses are created, read, changed and removed. Each test uses the shared
 * fixture and creates its own types, items and maps under distinct names through the admin client.
 * It then reads them back as the admin or as a guest, picking its own records out by id because
 * other tests' records sit in the same database. CreateTypeAsync comes first in each test, since
 * items, menu items and statuses all need the type id it returns.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.DTO.Integration;
using Xunit;
using static TORDABEX.Maps.Service.Tests.MapsServiceFixture;

namespace TORDABEX.Maps.Service.Tests;

[Collection("Maps service")]
public class ItemTests(MapsServiceFixture service)
{
    [Fact]
    public async Task TheViewersCatalogueListsItemsWithMenuItemsTheirTypesAndIcons()
    {
        // The type is created first because both the menu item written below and the item created
        // after it must point at this type.
        var typeId = await service.CreateTypeAsync("Catalogue camera");
        // Menu items have no route of their own: this one is written to the database directly.
        using (var scope = service.Services.CreateScope())
        {
            // The scope gives the context its own lifetime, and the context is disposed once
            // SaveChanges has written the row.
            var context = scope.ServiceProvider.GetRequiredService<MapsContext>();
            // Find returns the tracked type, so adding to its Menuitems makes SaveChanges insert a
            // menu item linked to that type; the ! relies on the type created just above.
            context.ItemTypes.Find(typeId)!.Menuitems.Add(new Models.Menuitem { Name = "Open", Action = "OPEN" });
            context.SaveChanges();
        }
        var itemId = await service.CreateItemAsync(typeId, "Catalogue cam", icon: "catalogue-icon");

        // A guest, not the admin, reads the viewer's catalogue, so these checks also show that a
        // non-admin sign-in may see items, types and icons.
        var guest = await service.GuestAsync();
        // The catalogue also holds other tests' items, so the item is picked by id; Assert.Single
        // fails if the id is missing or appears twice.
        var item = Assert.Single((await guest.GetFromJsonAsync<List<DTO.Item>>("/api/Item"))!, x => x.Id == itemId);
        Assert.Equal(("Open", "OPEN"), (Assert.Single(item.Menuitems).Name, item.Menuitems[0].Action));
        Assert.Contains((await guest.GetFromJsonAsync<List<DTO.ItemType>>("/api/Item/Types"))!, x => x.Id == typeId && x.Name == "Catalogue camera");
        // The icon is found through the item's IconId, which ties the item list to the icon list,
        // and its Data must be the string given when the item was created.
        Assert.Equal("catalogue-icon", Assert.Single((await guest.GetFromJsonAsync<List<DTO.ItemIcon>>("/api/Item/Icons"))!, x => x.Id == item.IconId).Data);
    }

    [Fact]
    public async Task IntegrationItemsShareIconsByDataAndTheHubIsToldOfEachChange()
    {
        // The hub is connected before any change, so the recorder can see every message that the
        // changes cause.
        await using var hub = await service.ConnectHubAsync();
        var typeId = await service.CreateTypeAsync("Integration camera");
        var first = await service.CreateItemAsync(typeId, "Cam 1", icon: "shared-icon");
        var second = await service.CreateItemAsync(typeId, "Cam 2", icon: "shared-icon");
        // ReceivedAsync only looks for a name in the queue and does not count messages, so one
        // check covers both creations.
        Assert.True(await hub.ReceivedAsync("NewItem"));
        // Two items were given the same icon data, yet exactly one icon carries it, which is the
        // sharing by data.
        Assert.Single(await service.GetAsync<List<DTO.ItemIcon>>("/api/Item/Icons"), x => x.Data == "shared-icon");
        var mapId = await service.CreateMapAsync("Integration map");
        await service.PlaceAsync(mapId, "Integration map", first);
        // Placing the first item on the map makes the integration route list exactly that one map
        // for it.
        Assert.Equal(mapId, Assert.Single(await service.GetAsync<List<Map>>($"/api/Integration/Item/{first}/Map")).Id);

        // The second item moves to its own icon, so the first item is now the only user of the
        // shared icon.
        var updated = await service.UpdateItemAsync(second, typeId, "Cam 2 renamed", icon: "own-icon");
        Assert.Equal(("Cam 2 renamed", "own-icon"), (updated.Name, updated.Icon));
        Assert.True(await hub.ReceivedAsync("UpdateItem"));
        // UpdateItemAsync sent no alarm status, so inAlarm was false and the summary must show the
        // item as not in alarm.
        Assert.Contains(await service.GetAsync<List<ItemSummary>>("/api/Integration/Item/Summary"), x => x.Id == second && x.Name == "Cam 2 renamed" && !x.InAlarm);
        Assert.Contains(await service.GetAsync<List<Item>>("/api/Integration/Item"), x => x.Id == first && x.Icon == "shared-icon");
        // An item without icon data, updated by a body without its id.
        var plain = (await service.SendAsync<Item>(HttpMethod.Post, "/api/Integration/Item", new { typeId, name = "Cam 3" })).Id;
        var renamed = await service.SendAsync<Item>(HttpMethod.Put, $"/api/Integration/Item/{plain}", new { typeId, name = "Cam 3 renamed" });
        // The item was created without icon data, so its Icon comes back as an empty string rather
        // than null.
        Assert.Equal(("Cam 3 renamed", ""), (renamed.Name, renamed.Icon));

        Assert.Equal(HttpStatusCode.NoContent, (await service.Admin.DeleteAsync($"/api/Integration/Item/{first}")).StatusCode);
        Assert.True(await hub.ReceivedAsync("RemoveItem"));
        Assert.Equal(HttpStatusCode.NotFound, (await service.Admin.GetAsync($"/api/Integration/Item/{first}")).StatusCode);
        // The icon that no item uses any more is gone.
        var icons = await service.GetAsync<List<DTO.ItemIcon>>("/api/Item/Icons");
        Assert.DoesNotContain(icons, x => x.Data == "shared-icon");
        // The second item still uses its own icon, so that icon survives the clean-up.
        Assert.Contains(icons, x => x.Data == "own-icon");
    }

    [Fact]
    public async Task ItemTypesAreCreatedReadUpdatedAndDeletedWithTheirItems()
    {
        // The type is created with a description so that the read can check the description is
        // stored along with the name.
        var created = await service.SendAsync<ItemType>(HttpMethod.Post, "/api/Integration/ItemType", new { name = "Door", description = "Doors" });
        Assert.Equal("Doors", (await service.GetAsync<ItemType>($"/api/Integration/ItemType/{created.Id}")).Description);
        var updated = await service.SendAsync<ItemType>(HttpMethod.Put, $"/api/Integration/ItemType/{created.Id}", new { id = created.Id, name = "Gate", description = "Gates" });
        Assert.Equal(("Gate", "Gates"), (updated.Name, updated.Description));
        Assert.Contains(await service.GetAsync<List<ItemType>>("/api/Integration/ItemType"), x => x.Id == created.Id && x.Name == "Gate");
        // This PUT sends only a name, with neither id nor description, and the test checks only
        // the name that comes back.
        Assert.Equal("Portal", (await service.SendAsync<ItemType>(HttpMethod.Put, $"/api/Integration/ItemType/{created.Id}", new { name = "Portal" })).Name);

        var itemId = await service.CreateItemAsync(created.Id!.Value, "Gate 1");
        // The type is deleted while one of its items still exists, and the two NotFound checks
        // that follow show the item went with it.
        Assert.Equal(HttpStatusCode.NoContent, (await service.Admin.DeleteAsync($"/api/Integration/ItemType/{created.Id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await service.Admin.GetAsync($"/api/Integration/ItemType/{created.Id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await service.Admin.GetAsync($"/api/Integration/Item/{itemId}")).StatusCode);
    }

    [Fact]
    public async Task AlarmStatusesAreMergedByNameOneTypeOrAllAtOnce()
    {
        // The panel starts with ALARM at priority 1 and FAULT at priority 2, and the merge below
        // is judged against these.
        var panel = await service.CreateTypeAsync("Status panel", Status("ALARM", 1, "red"), Status("FAULT", 2, "yellow"));
        var merged = await service.SendAsync<ItemTypeAlarmStatus>(HttpMethod.Put, $"/api/Integration/AlarmStatus/{panel}",
            new { itemTypeId = panel, itemType = "Status panel", statusList = new[] { Status("ALARM", 3, "purple"), Status("TAMPER", 1, "black") } });
        // After the merge ALARM has the new priority and colour, TAMPER is added and FAULT, which
        // the new list lacks, is gone. Sorted, that leaves exactly "ALARM 3 purple" and "TAMPER 1
        // black".
        Assert.Equal(new[] { "ALARM 3 purple", "TAMPER 1 black" }, merged.StatusList.Select(x => $"{x.Name} {x.Priority} {x.Color}").Order());

        // The list form stores nothing when one of its types is unknown.
        var door = await service.CreateTypeAsync("Status door");
        var open = new { itemTypeId = door, itemType = "Status door", statusList = new[] { Status("OPEN", 1, "blue") } };
        // The second entry copies the first but has a random type id that no type has, so the
        // whole list must be refused.
        var refused = await service.Admin.PutAsJsonAsync("/api/Integration/AlarmStatus", new[] { open, open with { itemTypeId = Guid.NewGuid() } });
        Assert.Equal(HttpStatusCode.NotFound, refused.StatusCode);
        // The door type is first in the refused list and is known, yet it still has no statuses,
        // so nothing was stored before the refusal.
        Assert.Empty((await service.GetAsync<ItemTypeAlarmStatus>($"/api/Integration/AlarmStatus/{door}")).StatusList);

        await service.SendAsync<List<ItemTypeAlarmStatus>>(HttpMethod.Put, "/api/Integration/AlarmStatus", new[] { open });
        var all = await service.GetAsync<List<ItemTypeAlarmStatus>>("/api/Integration/AlarmStatus");
        // Sent on its own, the door's entry is stored, and the panel keeps the two statuses from
        // the earlier merge.
        Assert.Equal("OPEN", Assert.Single(all.Single(x => x.ItemTypeId == door).StatusList).Name);
        Assert.Equal(2, all.Single(x => x.ItemTypeId == panel).StatusList.Count());
    }
}
