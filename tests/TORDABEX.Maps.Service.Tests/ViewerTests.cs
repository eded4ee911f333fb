/*
 * Walks the viewer as a guest: the redirect to the guest login, map pages that hold the parent and
 * child map ids, a snapshot route that fetches only URLs registered as an item's preview, the
 * error page, and logout.
 */
using System.Net;
using Xunit;

namespace TORDABEX.Maps.Service.Tests;

[Collection("Maps service")]
public class ViewerTests(MapsServiceFixture service)
{
    [Fact]
    public async Task ViewerPagesShowTheMapsFetchACameraUrlAndLogOut()
    {
        var parent = await service.CreateMapAsync("Viewer parent");
        var child = await service.CreateMapAsync("Viewer child", parent);
        var anonymous = await service.NewClient().GetAsync("/");
        Assert.Equal(HttpStatusCode.Redirect, anonymous.StatusCode);
        // A client that is not signed in is redirected to the guest login instead of being served
        // the index page.
        Assert.Contains("/api/Login/GuestLogin", anonymous.Headers.Location!.ToString());

        var guest = await service.GuestAsync();
        Assert.Contains("/refreshHub", await guest.GetStringAsync("/"));
        var page = await guest.GetStringAsync($"/Map/{parent}/{child}");
        Assert.Contains($"'{parent}'", page);
        Assert.Contains($"'{child}'", page);

        // The service's own blank background stands in for a camera's snapshot; only the URL of an
        // item (a camera) is fetched.
        var url = new Uri(service.ClientOptions.BaseAddress, "/img/").ToString();
        var typeId = await service.CreateTypeAsync("Viewer camera");
        foreach (var file in new[] { "blanco.png", "none.png" })
        {
            await service.SendAsync<DTO.Integration.Item>(HttpMethod.Post, "/api/Integration/Item", new { typeId, name = file, icon = "viewer-icon", previewURL = url + file });
        }
        // This URL differs from a registered preview only by its query string and is refused, so
        // the URL must match exactly.
        Assert.Equal(HttpStatusCode.NotFound, (await guest.GetAsync("/Viewer/GetUrl?url=" + Uri.EscapeDataString(url + "blanco.png?v=1"))).StatusCode);
        var snapshot = await guest.GetByteArrayAsync("/Viewer/GetUrl?url=" + Uri.EscapeDataString(url + "blanco.png"));
        Assert.Equal(await guest.GetByteArrayAsync("/img/blanco.png"), snapshot);
        // Being registered is not enough: this preview URL still answers NotFound.
        Assert.Equal(HttpStatusCode.NotFound, (await guest.GetAsync("/Viewer/GetUrl?url=" + Uri.EscapeDataString(url + "none.png"))).StatusCode);

        Assert.Contains("Request ID", await guest.GetStringAsync("/Viewer/Error"));
        var logout = await guest.GetAsync("/Viewer/Logout");
        Assert.Equal("/", logout.Headers.Location!.OriginalString);
        // After logout the client's cookie no longer signs it in, so the index redirects again.
        Assert.Equal(HttpStatusCode.Redirect, (await guest.GetAsync("/")).StatusCode);
    }
}
