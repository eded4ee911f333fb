/*
 * Starts the service on Kestrel at a loopback port chosen by the system, against a test database
 * that is dropped first, and gives tests HTTP and hub clients plus helpers that build types, items
 * and maps through the service's own routes. InitializeAsync runs once for the collection: it
 * drops the database, starts the server, takes the bound address as the base for later clients and
 * signs in the Admin client. Most helpers go through SendAsync, which sends with the admin's
 * token, fails the test on any non-success status and reads the JSON body. HubRecorder collects
 * message names from the hub so that tests can wait for them.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using TORDABEX.Maps.Service.Hubs;
using Xunit;

namespace TORDABEX.Maps.Service.Tests;

/// <summary>
/// The service as its Program starts it, on Kestrel at 127.0.0.1, against a fresh database in the
/// PostgreSQL cluster that .ci/run starts on port 55432; with an admin signed in by token.
/// </summary>
public sealed class MapsServiceFixture : WebApplicationFactory<RefreshHub>, IAsyncLifetime
{
    public const string AdminPassword = "Admin#Tests1";
    private const string Cluster = "Host=127.0.0.1;Port=55432;Username=postgres;";

    /// <summary>
    /// This client is set only in InitializeAsync, so it must not be used before the fixture has
    /// been initialised.
    /// </summary>
    public HttpClient Admin { get; private set; } = null!;

    public MapsServiceFixture()
    {
        // Port 0 lets the system pick a free port; the actual address is read once the server has
        // started.
        UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("Database:Provider", "PostgreSQL");
        // This is the database that InitializeAsync drops, so each run starts without data left by
        // an earlier run.
        builder.UseSetting("ConnectionStrings:MapsContext", Cluster + "Database=tordabexmaps_tests");
        // A random 48-byte key, base64 encoded, is used as the Jwt:Key setting for this run only.
        builder.UseSetting("Jwt:Key", Convert.ToBase64String(RandomNumberGenerator.GetBytes(48)));
        builder.UseSetting("Admin:Password", AdminPassword);
    }

    public async Task InitializeAsync()
    {
        // Set before Npgsql's first use in this process, as the service's Program does.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        await using (var connection = new NpgsqlConnection(Cluster + "Database=postgres"))
        {
            await connection.OpenAsync();
            // WITH (FORCE) drops the database even when connections to it are still open.
            await new NpgsqlCommand("DROP DATABASE IF EXISTS tordabexmaps_tests WITH (FORCE)", connection).ExecuteNonQueryAsync();
        }
        // The server must be started before its addresses are read, because the bound port is only
        // known once Kestrel listens.
        StartServer();
        // The first address the server reports becomes the base address for every client made
        // after this point.
        ClientOptions.BaseAddress = new Uri(Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
        Admin = NewClient();
        Admin.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await LoginAsync("admin", AdminPassword));
    }

    /// <summary>
    /// Does nothing at the end of the collection; the test database stays until the next run drops
    /// it.
    /// </summary>
    Task IAsyncLifetime.DisposeAsync() => Task.CompletedTask;

    /// <summary>A client with its own cookies that does not follow redirects.</summary>
    public HttpClient NewClient() => new(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = ClientOptions.BaseAddress };

    /// <summary>A client signed in as a guest of the viewer.</summary>
    public async Task<HttpClient> GuestAsync()
    {
        var guest = NewClient();
        // The guest login without a map answers with a redirect, and the cookie it sets stays in
        // this client's handler, which is what signs the guest in for later calls.
        Assert.Equal(HttpStatusCode.Redirect, (await guest.GetAsync("/api/Login/GuestLogin")).StatusCode);
        return guest;
    }

    public async Task<string> LoginAsync(string username, string password)
    {
        var response = await NewClient().PostAsJsonAsync("/api/Login", new { username, password });
        response.EnsureSuccessStatusCode();
        // The token is read from the "token" key of the JSON object, and a missing key throws.
        return (await response.Content.ReadFromJsonAsync<Dictionary<string, string>>())!["token"];
    }

    public Task<T> GetAsync<T>(string url) => SendAsync<T>(HttpMethod.Get, url);

    public async Task<T> SendAsync<T>(HttpMethod method, string url, object? body = null)
    {
        // A null body sends the request without content, which is how GetAsync uses it.
        var response = await Admin.SendAsync(new HttpRequestMessage(method, url) { Content = body == null ? null : JsonContent.Create(body) });
        // The failure message holds the method, URL, status code and response body, so a failing
        // call shows what the service answered.
        Assert.True(response.IsSuccessStatusCode, $"{method} {url}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    public async Task<Guid> CreateTypeAsync(string name, params DTO.Integration.AlarmStatus[] statuses)
    {
        var type = await SendAsync<DTO.Integration.ItemType>(HttpMethod.Post, "/api/Integration/ItemType", new { name });
        // The alarm status PUT runs even when no statuses are given, in which case it sends an
        // empty list for the new type.
        await SendAsync<DTO.Integration.ItemTypeAlarmStatus>(HttpMethod.Put, $"/api/Integration/AlarmStatus/{type.Id}",
            new { itemTypeId = type.Id, itemType = name, statusList = statuses });
        // The ! relies on the created type coming back with an id.
        return type.Id!.Value;
    }

    public static DTO.Integration.AlarmStatus Status(string name, int priority, string color) => new() { Name = name, Priority = priority, Color = color };

    /// <summary>
    /// inAlarm follows alarmStatus, so an item is sent as in alarm only when a status is given.
    /// </summary>
    public async Task<Guid> CreateItemAsync(Guid typeId, string name, string icon = "icon-a", string? alarmStatus = null) =>
        (await SendAsync<DTO.Integration.Item>(HttpMethod.Post, "/api/Integration/Item",
            new { typeId, name, icon, alarmStatus, inAlarm = alarmStatus != null })).Id!.Value;

    public Task<DTO.Integration.Item> UpdateItemAsync(Guid id, Guid typeId, string name, string icon = "icon-a", string? alarmStatus = null) =>
        SendAsync<DTO.Integration.Item>(HttpMethod.Put, $"/api/Integration/Item/{id}",
            new { id, typeId, name, icon, alarmStatus, inAlarm = alarmStatus != null });

    public async Task<Guid> CreateMapAsync(string name, Guid? parent = null) =>
        (await SendAsync<DTO.NewMap>(HttpMethod.Post, "/api/Map", new { name, parent })).Id!.Value;

    /// <summary>Places the items on the map, 50 pixels apart.</summary>
    public Task<DTO.Map> PlaceAsync(Guid mapId, string name, params Guid[] items) =>
        SendAsync<DTO.Map>(HttpMethod.Put, $"/api/Map/{mapId}", new
        {
            id = mapId,
            name,
            items = items.Select((item, i) => new { item, positionX = 50 * (i + 1), positionY = 60 }),
            geoJSON = Array.Empty<object>()
        });

    public async Task<DTO.MapTreeItem?> TreeEntryAsync(Guid mapId)
    {
        // Depth-first search: each map is either the one sought or is searched through its
        // submaps, and the first non-null hit is returned, or null when nothing matches.
        static DTO.MapTreeItem? Find(IEnumerable<DTO.MapTreeItem> maps, Guid id) =>
            maps.Select(x => x.Id == id ? x : Find(x.Submaps, id)).FirstOrDefault(x => x != null);
        return Find(await SendAsync<List<DTO.MapTreeItem>>(HttpMethod.Get, "/api/Map/Tree"), mapId);
    }

    /// <summary>A hub client that records the names of the messages it is sent.</summary>
    public async Task<HubRecorder> ConnectHubAsync()
    {
        var connection = new HubConnectionBuilder().WithUrl(new Uri(ClientOptions.BaseAddress, "/refreshHub")).Build();
        var recorder = new HubRecorder(connection);
        // Each handler declares the arguments its message carries but records only the message's
        // name.
        connection.On<Guid, object>("NewItem", (_, _) => recorder.Names.Enqueue("NewItem"));
        connection.On<Guid, object>("UpdateItem", (_, _) => recorder.Names.Enqueue("UpdateItem"));
        connection.On<Guid>("RemoveItem", _ => recorder.Names.Enqueue("RemoveItem"));
        connection.On("UpdateAlarms", () => recorder.Names.Enqueue("UpdateAlarms"));
        await connection.StartAsync();
        return recorder;
    }
}

public sealed class HubRecorder(HubConnection connection) : IAsyncDisposable
{
    public HubConnection Connection { get; } = connection;
    public ConcurrentQueue<string> Names { get; } = new();

    /// <summary>Waits up to five seconds for a message of that name.</summary>
    public async Task<bool> ReceivedAsync(string name)
    {
        // Checks every 100 ms, up to 50 times; names are never removed from the queue, so a
        // message of that name received earlier in the test also counts.
        for (int i = 0; i < 50 && !Names.Contains(name); i++)
        {
            await Task.Delay(100);
        }
        return Names.Contains(name);
    }

    public ValueTask DisposeAsync() => Connection.DisposeAsync();
}

/// <summary>
/// Every test class marked with this collection name shares one fixture, and so one server and one
/// database.
/// </summary>
[CollectionDefinition("Maps service")]
public class MapsServiceCollection : ICollectionFixture<MapsServiceFixture>
{
}
