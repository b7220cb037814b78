/*
 * Drives network, discovery, time, PTP and NMOS settings through the controllers as the admin,
 * then checks the results in the settings and status endpoints and in the log that the stub host
 * commands write. Every test that writes a setting writes one back at its end, three of them from
 * a finally block so that a failed assertion still resets the shared service. Changes the service
 * applies in the background are awaited with Until. The NMOS test serves its own registry from a
 * loopback HttpListener.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace AppService.Tests;

/// <summary>
/// Network, discovery, time and NMOS jobs through the controllers. The host commands are the
/// stand-ins of stubs/bin; the NMOS registry is a small HTTP listener on the loopback.
/// </summary>
[Collection(nameof(App))]
public class NetworkTimeJobsTests(App app)
{
    /// <summary>
    /// Every request in these tests carries the admin's Bearer token from the shared App fixture.
    /// </summary>
    private readonly HttpClient admin = app.Client(app.AdminToken);

    [Fact]
    public async Task GlobalNetworkSettingsAndStatus()
    {
        var settings = (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/network")).GetProperty("settings");
        // Kept so the finally block can write the original host name back.
        string hostName = settings.GetProperty("hostName").GetString()!;
        Assert.Equal(hostName, (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/network")).GetProperty("hostName").GetString());

        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/network", new { hostName = "desk-1", controlNetworkConnector = "Control", igmpControl = "None" })).StatusCode);
        try
        {
            settings = (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/network")).GetProperty("settings");
            Assert.Equal(("desk-1", "None"), (settings.GetProperty("hostName").GetString(), settings.GetProperty("igmpControl").GetString()));
            // The stub hostnamectl records its command line in the log, which proves the service
            // ran it.
            Assert.Contains("hostnamectl hostname desk-1", StubsLog());
            Assert.True(await admin.GetFromJsonAsync<bool>("app/v1/device/status/reboot/needed"));
            // A transmitter refuses IGMPv3.
            Assert.Equal(HttpStatusCode.Conflict, (await admin.PutAsJsonAsync("app/v1/device/settings/network", new { hostName = "desk-1", controlNetworkConnector = "Control", igmpControl = "IGMPv3" })).StatusCode);
        }
        finally
        {
            // IGMPv2 is restored rather than IGMPv3, because this device is a transmitter and
            // refuses IGMPv3.
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/network", new { hostName, controlNetworkConnector = "Control", igmpControl = "IGMPv2" })).StatusCode);
        }
    }

    [Fact]
    public async Task ControlInterfaceGetsAManualAddress()
    {
        var connectors = (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/network")).GetProperty("connectors");
        // Uses the first interface of the "Control" connector. The id is escaped below because it
        // becomes a path segment.
        string id = connectors.EnumerateArray().First(c => c.GetProperty("connectorId").GetString() == "Control").GetProperty("interfaceIds")[0].GetString()!;
        string path = $"app/v1/device/settings/network/Control/{Uri.EscapeDataString(id)}";
        var status = await admin.GetFromJsonAsync<JsonElement>($"app/v1/device/status/network/Control/{Uri.EscapeDataString(id)}");
        Assert.Equal(id, status.GetProperty("name").GetString());

        var manual = new { name = id, connectorId = "Control", mtu = 1500, searchDomains = Array.Empty<string>(), ipv4 = new { addressAssignmentMethod = "Manual", address = "192.0.2.10", netMask = "255.255.255.0", gateway = "192.0.2.1", dnsServers = new[] { "192.0.2.53" } } };
        // "192.0.2" has only three octets, so the service rejects it with 400 before applying
        // anything.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync(path, manual with { ipv4 = manual.ipv4 with { address = "192.0.2" } })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(path, manual)).StatusCode);
        // The address shows in the interface settings only after the service has applied it, so
        // this polls rather than reading once.
        await Until(async () => (await admin.GetFromJsonAsync<JsonElement>(path)).GetProperty("ipv4").GetProperty("address").GetString() == "192.0.2.10");
        Assert.Contains("netplan apply", StubsLog());
        // Puts the interface back on automatic addressing; the status code is not checked.
        await admin.PutAsJsonAsync(path, manual with { ipv4 = manual.ipv4 with { addressAssignmentMethod = "Automatic" } });
    }

    [Fact]
    public async Task DiscoveryMethodsAndModes()
    {
        // The order matters: Assert.Equal compares the arrays element by element.
        Assert.Equal(["MDNS", "LLMNR"], await admin.GetFromJsonAsync<string[]>("app/v1/device/settings/discovery"));
        Assert.Contains("Announcer", await admin.GetFromJsonAsync<string[]>("app/v1/device/settings/discovery/MDNS/availablemodes"));
        // This PUT answers 200 OK, whereas the other settings PUTs in this file answer 204 No
        // Content.
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("app/v1/device/settings/discovery/MDNS", new { method = "MDNS", mode = "Announcer" })).StatusCode);
        Assert.Equal("Announcer", (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/discovery/MDNS")).GetProperty("mode").GetString());
        // A transmitter does not resolve, and LLMNR never does.
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.PutAsJsonAsync("app/v1/device/settings/discovery/MDNS", new { method = "MDNS", mode = "Both" })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.PutAsJsonAsync("app/v1/device/settings/discovery/LLMNR", new { method = "LLMNR", mode = "Resolver" })).StatusCode);
        // Leaves mDNS in mode None.
        await admin.PutAsJsonAsync("app/v1/device/settings/discovery/MDNS", new { method = "MDNS", mode = "None" });
    }

    [Fact]
    public async Task FreeRunningTimeSetsTheClockAndNtpNeedsServers()
    {
        // FreeRunning needs no NTP servers; the fixed reference time makes the expected command
        // text known in advance.
        var body = new { method = "FreeRunning", ntpServers = Array.Empty<string>(), referenceDateTimeUTC = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/time", body)).StatusCode);
        Assert.Equal("FreeRunning", (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/time")).GetProperty("method").GetString());
        // The stub timedatectl logs the time as "yyyy-MM-dd HH:mm:ss UTC".
        Assert.Contains("timedatectl set-time 2026-01-02 03:04:05 UTC", StubsLog());
        // The same empty server list with method Ntp gives 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync("app/v1/device/settings/time", body with { method = "Ntp" })).StatusCode);
        Assert.Equal(JsonValueKind.Object, (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/time")).ValueKind);
        // Sets the clock back to the current UTC time.
        await admin.PutAsJsonAsync("app/v1/device/settings/time", body with { referenceDateTimeUTC = DateTime.UtcNow });
    }

    [Fact]
    public async Task PtpSettingsReachTheStatusAndLeaderIsRefused()
    {
        // The log intervals are base-2 exponents, as in PTP: -3 means one sync every 2^-3 s, i.e.
        // 8 per second.
        var settings = new { mode = "Follower", logSyncInterval = -3, logAnnounceInterval = 1, logDelayReqInterval = 0, isDelayReqEnabled = true, priority1Mode = "Automatic", priority1 = 128, priority2Mode = "Automatic", priority2 = 128, domain = 100 };
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/time/ptp", new { isEnabled = true, settings })).StatusCode);
        try
        {
            var read = await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/time/ptp");
            Assert.Equal(100, read.GetProperty("settings").GetProperty("domain").GetInt32());
            // The PTP state leaves "Disabled" only after the service has applied the settings.
            await Until(async () => (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/time/ptp")).GetProperty("state").GetString() != "Disabled");
            // Leader mode is refused with 500 and logSyncInterval 2 with 422; the read below shows
            // that neither refusal changed the stored mode.
            Assert.Equal(HttpStatusCode.InternalServerError, (await admin.PutAsJsonAsync("app/v1/device/settings/time/ptp", new { isEnabled = true, settings = settings with { mode = "Leader" } })).StatusCode);
            Assert.Equal(HttpStatusCode.UnprocessableEntity, (await admin.PutAsJsonAsync("app/v1/device/settings/time/ptp", new { isEnabled = true, settings = settings with { logSyncInterval = 2 } })).StatusCode);
            Assert.Equal("Follower", (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/time/ptp")).GetProperty("settings").GetProperty("mode").GetString());
        }
        finally
        {
            // Disables PTP again while keeping the same settings.
            await admin.PutAsJsonAsync("app/v1/device/settings/time/ptp", new { isEnabled = false, settings });
        }
    }

    [Fact]
    public async Task NmosRegistryGivenByHandShowsInTheStatus()
    {
        // Binding port 0 lets the OS pick a free port. The listener is stopped at once so that the
        // HttpListener can take that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using var registry = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
        registry.Start();
        // Answers every request, whatever its path, with the same JSON list of API versions.
        _ = Task.Run(async () =>
        {
            while (registry.IsListening)
            {
                var context = await registry.GetContextAsync();
                byte[] versions = Encoding.UTF8.GetBytes("[\"v1.2/\",\"v1.3/\"]");
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(versions);
                context.Response.Close();
            }
        });

        // Manual discovery with both the registration and the query port on the loopback listener;
        // only the enabled flag and the address vary.
        object Settings(bool isEnabled, string address = "127.0.0.1") => new { isEnabled, nodeSettings = new { portNumber = 5051 }, registrySettings = new { discoveryMethod = "Manual", manualAddress = address, manualRegistrationPort = port, manualQueryPort = port, nmosApiVersion = "V1.3" } };
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/nmos", Settings(true))).StatusCode);
        try
        {
            Assert.True((await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/nmos")).GetProperty("isEnabled").GetBoolean());
            // Waits until the status reports a registration service object whose serverPort is the
            // listener's port.
            await Until(async () => (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/nmos")).GetProperty("connectedRegistryStatus").GetProperty("registrationService") is { ValueKind: JsonValueKind.Object } service
                && service.GetProperty("serverPort").GetInt32() == port);
        }
        finally
        {
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/nmos", Settings(false))).StatusCode);
        }

        // Once NMOS is disabled, the status reports isEnabled false straight away, with no
        // polling.
        Assert.False((await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/nmos")).GetProperty("isEnabled").GetBoolean());

        // A registry given by a compressed IPv6 address is taken too.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/nmos", Settings(true, "::1"))).StatusCode);
        // Disables NMOS after the IPv6 case.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/nmos", Settings(false))).StatusCode);
    }

    /// <summary>
    /// The log file is the one that the stub commands write under App.StubsState.
    /// </summary>
    private static string StubsLog() => File.ReadAllText(Path.Combine(App.StubsState, "stubs-bin.log"));

    private static async Task Until(Func<Task<bool>> condition)
    {
        // The condition is checked first and then every 250 ms. Each failed check asserts that
        // less than 20 s have passed, so the wait fails after about 80 rounds. An exception thrown
        // by the condition ends the test at once.
        for (var wait = Stopwatch.StartNew(); !await condition(); await Task.Delay(250))
        {
            Assert.True(wait.Elapsed < TimeSpan.FromSeconds(20), "the change did not show");
        }
    }
}
