/*
 * Drives AppService's device settings and device status endpoints through the shared App fixture,
 * mostly with the admin token, and checks each write by reading it back, sometimes from the status
 * side as well. Tests that change something other tests could see put it back: the operational
 * mode in a finally block, and mute and locate device with a closing write. The App collection
 * runs its classes one after another against one service, so these restores keep later tests from
 * starting on a changed device.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace AppService.Tests;

/// <summary>
/// The device's own jobs through the controllers: API versions and paths, identity, operational
/// mode and reboot-needed, volume and mute, buttons lock, locate device, temperature.
/// </summary>
[Collection(nameof(App))]
public class DeviceJobsTests(App app)
{
    /// <summary>
    /// xUnit creates a new class instance for each fact, so this client is built per test and
    /// carries the token the fixture got by logging in "admin".
    /// </summary>
    private readonly HttpClient admin = app.Client(app.AdminToken);

    [Fact]
    public async Task ApiVersionAndPathsListTheRoutes()
    {
        // This client carries no token, so the test holds only while this endpoint answers
        // anonymous callers.
        var version = await app.Client().GetFromJsonAsync<JsonElement>("app/apiversion");
        Assert.Equal("v1", version.GetProperty("majorVersion").GetString());
        var paths = await admin.GetFromJsonAsync<string[]>("app/v1");
        // Route templates come back unexpanded, with placeholders such as {videoConnectorId} still
        // in braces.
        Assert.Contains("app/v1/device/settings/video/{videoConnectorId}/edid/override", paths!);
        Assert.Contains("app/v1/device/status/nmos", paths!);
    }

    [Fact]
    public async Task IdentityIsSetAndReadBack()
    {
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/identity", new { label = "Desk 1", description = "lab" })).StatusCode);
        var identity = await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/identity");
        Assert.Equal("Desk 1", identity.GetProperty("label").GetString());
    }

    [Fact]
    public async Task OperationalModeChangeNeedsARebootUntilItIsSetBack()
    {
        // Switching to Rx changes only the stored setting. The status stays Tx until a reboot, and
        // the three reads in the try block check this.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/operationalmode", new { mode = "Rx" })).StatusCode);
        try
        {
            Assert.Equal("Rx", (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/operationalmode")).GetProperty("mode").GetString());
            Assert.Equal("Tx", (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/operationalmode")).GetProperty("mode").GetString());
            Assert.True(await admin.GetFromJsonAsync<bool>("app/v1/device/status/reboot/needed"));
        }
        finally
        {
            // The finally block restores Tx even when an assertion above fails, so the shared
            // service is not left in Rx for the next tests.
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/operationalmode", new { mode = "Tx" })).StatusCode);
        }

        // Once the setting matches the running mode again, the reboot flag clears.
        Assert.False(await admin.GetFromJsonAsync<bool>("app/v1/device/status/reboot/needed"));
    }

    [Fact]
    public async Task VolumeAndMuteAreSetAndReadBack()
    {
        // Volume is sent as a bare JSON number, not an object. 30 is accepted and 101 gets 400, so
        // the accepted range ends below 101.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/volume", 30)).StatusCode);
        Assert.Equal(30, await admin.GetFromJsonAsync<int>("app/v1/device/settings/volume"));
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync("app/v1/device/settings/volume", 101)).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/volume/mute", true)).StatusCode);
        Assert.True(await admin.GetFromJsonAsync<bool>("app/v1/device/settings/volume/mute"));
        // Mute is put back to false without checking the answer, only to leave the shared service
        // as it was.
        await admin.PutAsJsonAsync("app/v1/device/settings/volume/mute", false);
    }

    [Fact]
    public async Task ButtonsLockReachesTheStatus()
    {
        // The value is also read from the status path, so the write must reach the device state
        // and not only the stored settings.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/buttons", new { buttonsLock = "Unlocked" })).StatusCode);
        Assert.Equal("Unlocked", (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/settings/buttons")).GetProperty("buttonsLock").GetString());
        Assert.Equal("Unlocked", (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/buttons")).GetProperty("buttonsLock").GetString());
    }

    [Fact]
    public async Task LocateDeviceShowsInTheStatus()
    {
        // Unlike the other settings here, locate device is set with POST. Turning it off is
        // checked through the status too.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsJsonAsync("app/v1/device/settings/locatedevice", new { enable = true })).StatusCode);
        Assert.True((await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/locatedevice")).GetProperty("enable").GetBoolean());
        await admin.PostAsJsonAsync("app/v1/device/settings/locatedevice", new { enable = false });
        Assert.False((await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/locatedevice")).GetProperty("enable").GetBoolean());
    }

    [Fact]
    public async Task TemperatureOfTheBoard()
    {
        var temperature = await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/temperature");
        // Only checks that the R5 reading is a positive integer.
        Assert.True(temperature.GetProperty("R5").GetInt32() > 0);
    }
}
