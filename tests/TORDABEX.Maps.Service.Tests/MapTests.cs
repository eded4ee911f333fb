/*
 * Exercises maps through the admin client: the tree of parent maps and submaps, placing items on a
 * map, uploading a background image, and the colour a map takes from its items' alarms. The
 * fixture's helpers create types, items and maps. PlaceAsync writes items onto a map, and
 * TreeEntryAsync finds one map in the tree that the service returns.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using Xunit;
using static TORDABEX.Maps.Service.Tests.MapsServiceFixture;

namespace TORDABEX.Maps.Service.Tests;

[Collection("Maps service")]
public class MapTests(MapsServiceFixture service)
{
    [Fact]
    public async Task MapsAreCreatedListedUpdatedAndDeletedWithTheirSubmapsMovingUp()
    {
        var typeId = await service.CreateTypeAsync("Map door");
        var itemId = await service.CreateItemAsync(typeId, "Map door 1");
        var site = await service.CreateMapAsync("Site");
        var building = await service.CreateMapAsync("Building", site);
        var floor = await service.CreateMapAsync("Floor", building);
        // Site lists only building as a direct submap, because floor sits one level below
        // building.
        Assert.Equal(new[] { building }, (await service.TreeEntryAsync(site))!.Submaps.Select(x => x.Id));

        var updated = await service.PlaceAsync(building, "Building A", itemId);
        // A map without an uploaded background comes back with the blank image and a size of 827
        // by 601.
        Assert.Equal(("Building A", "img/blanco.png", 827, 601), (updated.Name, updated.Background, updated.Width, updated.Height));
        Assert.Equal(itemId, Assert.Single(updated.Items).Item);
        Assert.Contains(await service.GetAsync<List<DTO.Map>>("/api/Map"), x => x.Id == building && x.Items.Count == 1);
        Assert.Equal(HttpStatusCode.NotFound, (await service.Admin.GetAsync($"/api/Map/{Guid.NewGuid()}")).StatusCode);
        // A body without the id updates the route's map.
        Assert.Equal("Building B", (await service.SendAsync<DTO.Map>(HttpMethod.Put, $"/api/Map/{building}", new { name = "Building B" })).Name);

        // Only the admin deletes a map, as only the admin creates and updates one.
        Assert.Equal(HttpStatusCode.Forbidden, (await (await service.GuestAsync()).DeleteAsync($"/api/Map/{building}")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await service.Admin.DeleteAsync($"/api/Map/{building}")).StatusCode);
        // Deleting building moves floor up under site, and the integration route then lists no map
        // for the item that had been placed on building.
        Assert.Equal(new[] { floor }, (await service.TreeEntryAsync(site))!.Submaps.Select(x => x.Id));
        Assert.Empty(await service.GetAsync<List<DTO.Integration.Map>>($"/api/Integration/Item/{itemId}/Map"));
    }

    [Fact]
    public async Task AnUploadedBackgroundGivesTheMapItsImageAndSize()
    {
        var mapId = await service.CreateMapAsync("Plan");
        using var bitmap = new SKBitmap(30, 20);
        // An empty 30 by 20 bitmap is encoded as PNG, so the expected size and bytes are known
        // exactly.
        var png = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray();
        // The upload is accepted even though the file name's extension is in upper case.
        Assert.Equal(HttpStatusCode.NoContent, (await Upload(mapId, png, "plan.PNG")).StatusCode);
        var map = await service.GetAsync<DTO.Map>($"/api/Map/{mapId}");
        Assert.Equal((30, 20), (map.Width, map.Height));
        // The background path carries a query string after the map's id, so only its prefix is
        // checked; a client without a sign-in then fetches the same bytes from that path.
        Assert.StartsWith($"img/map/{mapId}.png?v=", map.Background);
        Assert.Equal(png, await service.NewClient().GetByteArrayAsync("/" + map.Background));

        // A file of another type is not taken; one that is no image is not kept.
        Assert.Equal(HttpStatusCode.NoContent, (await Upload(mapId, png, "plan.txt")).StatusCode);
        // The .txt upload still answers NoContent but leaves the background as it was.
        Assert.Equal(map.Background, (await service.GetAsync<DTO.Map>($"/api/Map/{mapId}")).Background);
        Assert.Equal(HttpStatusCode.NotFound, (await Upload(mapId, "no image"u8.ToArray(), "broken.png")).StatusCode);
        var folder = Path.Combine(service.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath, "img", "map");
        // After the failed upload, no file named after the map is left in the folder, including
        // the PNG stored earlier.
        Assert.Empty(Directory.GetFiles(folder, $"{mapId}.*"));
    }

    /// <summary>
    /// Posts the bytes as the admin, in a multipart form field named file that carries the given
    /// file name.
    /// </summary>
    private Task<HttpResponseMessage> Upload(Guid mapId, byte[] data, string fileName) =>
        service.Admin.PostAsync($"/api/Map/{mapId}/background", new MultipartFormDataContent { { new ByteArrayContent(data), "file", fileName } });

    [Fact]
    public async Task AMapTakesTheColourOfTheHighestPriorityAlarmAmongItsItems()
    {
        // ALARM has priority 1 and WARN has priority 2, and the checks below show that the lower
        // number wins.
        var typeId = await service.CreateTypeAsync("Colour sensor", Status("ALARM", 1, "#ff0000"), Status("WARN", 2, "#ffa500"));
        var unknown = await service.CreateItemAsync(typeId, "Sensor U", alarmStatus: "UNKNOWN");
        // The status is sent in lower case, and the colour after the next update shows that it
        // still matches WARN.
        var warning = await service.CreateItemAsync(typeId, "Sensor W", alarmStatus: "warn");
        var alarm = await service.CreateItemAsync(typeId, "Sensor A", alarmStatus: "ALARM");
        var mapId = await service.CreateMapAsync("Colour map");
        // With UNKNOWN, warn and ALARM on the map, ALARM's priority 1 wins and the colour is
        // #ff0000.
        await service.PlaceAsync(mapId, "Colour map", unknown, warning, alarm);
        Assert.Equal("#ff0000", (await service.TreeEntryAsync(mapId))!.AlarmColor);

        // The update sends no alarm status, which clears Sensor A's alarm and leaves WARN as the
        // highest status on the map.
        await service.UpdateItemAsync(alarm, typeId, "Sensor A");
        Assert.Equal("#ffa500", (await service.TreeEntryAsync(mapId))!.AlarmColor);
        Assert.Equal(HttpStatusCode.NoContent, (await service.Admin.DeleteAsync($"/api/Integration/Item/{warning}")).StatusCode);
        // Once the warning item is deleted, the unknown status is the only one left, and it
        // matches no status of the type, so the colour is empty.
        Assert.Equal("", (await service.TreeEntryAsync(mapId))!.AlarmColor);
    }
}
