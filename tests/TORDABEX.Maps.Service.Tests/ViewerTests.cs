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
        Assert.Contains("/api/Login/GuestLogin", anonymous.Headers.Location!.ToString());

        var guest = await service.GuestAsync();
        Assert.Contains("/refreshHub", await guest.GetStringAsync("/"));
        var page = await guest.GetStringAsync($"/Map/{parent}/{child}");
        Assert.Contains($"'{parent}'", page);
        Assert.Contains($"'{child}'", page);

        // The service's own blank background stands in for a camera's snapshot.
        var url = new Uri(service.ClientOptions.BaseAddress, "/img/").ToString();
        var snapshot = await guest.GetByteArrayAsync("/Viewer/GetUrl?url=" + Uri.EscapeDataString(url + "blanco.png"));
        Assert.Equal(await guest.GetByteArrayAsync("/img/blanco.png"), snapshot);
        Assert.Equal(HttpStatusCode.NotFound, (await guest.GetAsync("/Viewer/GetUrl?url=" + Uri.EscapeDataString(url + "none.png"))).StatusCode);

        Assert.Contains("Request ID", await guest.GetStringAsync("/Viewer/Error"));
        var logout = await guest.GetAsync("/Viewer/Logout");
        Assert.Equal("/", logout.Headers.Location!.OriginalString);
        Assert.Equal(HttpStatusCode.Redirect, (await guest.GetAsync("/")).StatusCode);
    }
}
