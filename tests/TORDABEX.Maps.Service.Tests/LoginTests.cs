/*
 * Checks three ways of signing in: posting the admin's name and password for a token, a guest
 * login that redirects to the viewer, and a GET on the login route that turns a bearer token into
 * a cookie. Each test builds its clients with NewClient, so it does not inherit another test's
 * cookies or headers.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Xunit;

namespace TORDABEX.Maps.Service.Tests;

[Collection("Maps service")]
public class LoginTests(MapsServiceFixture service)
{
    [Fact]
    public async Task AdminGetsATokenForTheIntegrationRoutesAndAWrongPasswordIsRefused()
    {
        var client = service.NewClient();
        // Before any login the integration route answers Unauthorized, while a wrong password
        // answers Forbidden, so the test tells the two refusals apart.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/Integration/ItemType")).StatusCode);
        var refused = await client.PostAsJsonAsync("/api/Login", new { username = "admin", password = "wrong" });
        Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);

        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await service.LoginAsync("admin", MapsServiceFixture.AdminPassword));
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/api/Integration/ItemType")).StatusCode);
    }

    [Fact]
    public async Task GuestLoginSignsInToTheViewerOfTheMapWithoutTheAdminRole()
    {
        var mapId = await service.CreateMapAsync("Guest map");
        var guest = service.NewClient();
        var login = await guest.GetAsync($"/api/Login/GuestLogin?userName=Visitor&mapId={mapId}");
        // NewClient does not follow redirects, so the Redirect status and its Location header can
        // be read here.
        Assert.Equal(HttpStatusCode.Redirect, login.StatusCode);
        Assert.Equal($"/Map/{mapId}", login.Headers.Location!.OriginalString);

        Assert.Equal(HttpStatusCode.OK, (await guest.GetAsync($"/Map/{mapId}")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await guest.GetAsync("/api/Map/Tree")).StatusCode);
        // The guest may read maps but not create one; Forbidden, rather than Unauthorized, shows
        // that the guest is signed in but lacks the admin role.
        Assert.Equal(HttpStatusCode.Forbidden, (await guest.PostAsJsonAsync("/api/Map", new { name = "Not allowed" })).StatusCode);
        // Without a map the guest lands on the viewer's index.
        Assert.Equal("/", (await service.NewClient().GetAsync("/api/Login/GuestLogin")).Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task ImplicitLoginTurnsTheTokenIntoTheViewersCookieAndKeepAliveAnswers()
    {
        var client = service.NewClient();
        // This client is not yet signed in. The bearer header is set on the one request below
        // only, so the requests after it succeed through the cookie that request sets.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/Login")).StatusCode);
        var token = await service.LoginAsync("admin", MapsServiceFixture.AdminPassword);
        var implicitLogin = new HttpRequestMessage(HttpMethod.Get, "/api/Login");
        implicitLogin.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(implicitLogin)).StatusCode);

        // The cookie alone now signs the client in, with the admin's role.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/api/Integration/ItemType")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/api/Login/KeepAlive")).StatusCode);
    }
}
