/*
 * Checks the maps service's hub end to end: it builds a type whose ALARM status is red, an item in
 * that status and a map holding it, then invokes two item actions over a hub connection. It then
 * checks the logged actions, the UpdateAlarms push and that the item and map lose their alarm
 * state. The fixture is shared through the "Maps service" collection, so the names are kept
 * distinct from other tests.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.DTO.Integration;
using Xunit;
using static TORDABEX.Maps.Service.Tests.MapsServiceFixture;

namespace TORDABEX.Maps.Service.Tests;

[Collection("Maps service")]
public class HubTests(MapsServiceFixture service)
{
    [Fact]
    public async Task ItemActionsAreLoggedAndConfirmingAnAlarmClearsItAndTheMapsColour()
    {
        var typeId = await service.CreateTypeAsync("Hub sensor", Status("ALARM", 1, "#ff0000"));
        var itemId = await service.CreateItemAsync(typeId, "Hub sensor 1", alarmStatus: "ALARM");
        var mapId = await service.CreateMapAsync("Hub map");
        await service.PlaceAsync(mapId, "Hub map", itemId);
        Assert.Equal("#ff0000", (await service.TreeEntryAsync(mapId))!.AlarmColor);
        using (var scope = service.Services.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<MapsContext>();
            // Added straight to the database two days back; since reaches three days back, so the
            // query below would still return it if it were kept.
            context.ActionEvents.Add(new Models.ActionEvent { ItemId = itemId, Action = "STALE", ActionTime = DateTime.UtcNow.AddDays(-2) });
            context.SaveChanges();
        }

        await using var hub = await service.ConnectHubAsync();
        var since = DateTime.UtcNow.AddDays(-3);
        await hub.Connection.InvokeAsync("ItemAction", itemId, "OPEN_DOOR");
        await hub.Connection.InvokeAsync("ItemAction", itemId, "CONFIRM_ALARM");

        // Actions older than a day are dropped as new ones come in.
        var log = await service.GetAsync<List<ActionEvent>>($"/api/Integration/Action?fromDate={since:s}");
        Assert.Equal(new[] { "OPEN_DOOR", "CONFIRM_ALARM" }, log.Where(x => x.ItemId == itemId).Select(x => x.Action));
        // A window that starts an hour ahead must come back empty, so no logged action is dated in
        // the future.
        Assert.Empty(await service.GetAsync<List<ActionEvent>>($"/api/Integration/Action?fromDate={DateTime.UtcNow.AddHours(1):s}"));

        // Confirming the alarm must make the hub push UpdateAlarms to the connected client.
        Assert.True(await hub.ReceivedAsync("UpdateAlarms"));
        var item = await service.GetAsync<Item>($"/api/Integration/Item/{itemId}");
        // After CONFIRM_ALARM the item is out of alarm with no status, and the map's colour falls
        // from red to an empty string.
        Assert.Equal((false, null), (item.InAlarm, item.AlarmStatus));
        Assert.Equal("", (await service.TreeEntryAsync(mapId))!.AlarmColor);
    }
}
