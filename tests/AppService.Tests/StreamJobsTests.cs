/*
 * Drives the transmitter's stream, diagnostics, encryption and connection endpoints over HTTP with
 * an admin client from the shared App fixture, checking status codes and the JSON read back. Most
 * tests follow one pattern: read the current settings, write a changed value, read it back, then
 * write the saved value back so the shared device state is as it was for the next test. Status
 * endpoints fed by the device's poll are retried until they have data, and the encryption test
 * clears the reboot flag its change raises.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using AppService.Reboot;
using Microsoft.Extensions.DependencyInjection;

namespace AppService.Tests;

/// <summary>
/// Streams, R5 diagnostics, stream encryption and the connection jobs of the transmitter that
/// <see cref="App"/> runs. Each test puts back what it changes.
/// </summary>
[Collection(nameof(App))]
public class StreamJobsTests(App app)
{
    /// <summary>
    /// Prefix with a trailing slash, so the stream type or sub-path is appended directly, as in
    /// Streams + "Video/0/routing".
    /// </summary>
    private const string Streams = "app/v1/device/settings/streams/";
    /// <summary>
    /// xUnit builds a new class instance per test, so each test gets its own admin client, while
    /// the App fixture is shared by the whole collection.
    /// </summary>
    private readonly HttpClient admin = app.Client(app.AdminToken);

    [Fact]
    public async Task StreamTypesIndexesAndRouting()
    {
        Assert.Equal(["Audio", "Video"], await admin.GetFromJsonAsync<string[]>("app/v1/device/settings/streams"));
        // Assert.Single returns the only element, so this checks that exactly one video stream
        // exists and that its index is 0.
        Assert.Equal(0, Assert.Single((await admin.GetFromJsonAsync<int[]>(Streams + "Video"))!));

        // Kept as raw JSON so it can be written back unchanged at the end of the test.
        var routing = await admin.GetFromJsonAsync<JsonElement>(Streams + "Video/0/routing");
        var moved = new { type = "Video", index = 0, routingScheme = "Multicast", address = "239.0.0.7", port = 5006, redundancyAddress = "239.1.0.7", redundancyPort = 5006 };
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Streams + "Video/0/routing", moved)).StatusCode);
        Assert.Equal("239.0.0.7", (await admin.GetFromJsonAsync<JsonElement>(Streams + "Video/0/routing")).GetProperty("address").GetString());
        // Index 3 is not a video stream, so the same body is answered with 404 rather than
        // applied.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PutAsJsonAsync(Streams + "Video/3/routing", moved)).StatusCode);
        // A non-multicast address under the Multicast scheme, sent without redundancy fields, is
        // expected to be refused with 400 and not stored.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync(Streams + "Video/0/routing", new { type = "Video", index = 0, routingScheme = "Multicast", address = "10.0.0.7", port = 5006 })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Streams + "Video/0/routing", routing)).StatusCode);
    }

    [Fact]
    public async Task RedundancyAndAudioInputSource()
    {
        // Setting true and then false checks that both values round-trip, and leaves redundancy
        // off when the test ends.
        foreach (bool enable in new[] { true, false })
        {
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Streams + "redundancy", new { enable })).StatusCode);
            Assert.Equal(enable, (await admin.GetFromJsonAsync<JsonElement>(Streams + "redundancy")).GetProperty("enable").GetBoolean());
        }

        // Saved so the input source can be restored after the Analog selection is checked.
        var source = await admin.GetFromJsonAsync<JsonElement>(Streams + "audio/inputsource");
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Streams + "audio/inputsource", new { selection = "Analog" })).StatusCode);
        Assert.Equal("Analog", (await admin.GetFromJsonAsync<JsonElement>(Streams + "audio/inputsource")).GetProperty("selection").GetString());
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Streams + "audio/inputsource", source)).StatusCode);
    }

    [Fact]
    public async Task VideoBandwidthLevels()
    {
        // The levels the device offers for its SFP speed and codec, by the names the manager uses.
        var levels = await admin.GetFromJsonAsync<string[]>(Streams + "video/available-bandwidth-levels");
        Assert.Contains("Auto", levels!);
        // Bandwidth is set per video index; 0 is the only video stream, and the body repeats the
        // index from the path.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Streams + "video/0/bandwidth", new { index = 0, level = "Auto" })).StatusCode);
        Assert.Equal("Auto", (await admin.GetFromJsonAsync<JsonElement>(Streams + "video/0/bandwidth")).GetProperty("level").GetString());
        // Index 1 gives 400 here, unlike the routing endpoint, which answers 404 for an unknown
        // index.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync(Streams + "video/1/bandwidth", new { index = 1, level = "Auto" })).StatusCode);
    }

    [Fact]
    public async Task StreamStatus()
    {
        foreach (string kind in new[] { "video", "audio" })
        {
            // The status comes with the device's status poll after the start.
            int[] indexes = [];
            // Polls every 250 ms for up to 15 seconds until the list is non-empty; if the time
            // runs out the list stays empty and Assert.Single below fails.
            for (var wait = System.Diagnostics.Stopwatch.StartNew(); indexes.Length == 0 && wait.Elapsed < TimeSpan.FromSeconds(15); await Task.Delay(250))
            {
                indexes = (await admin.GetFromJsonAsync<int[]>("app/v1/device/status/streams/" + kind))!;
            }

            Assert.Equal(0, Assert.Single(indexes));
            var status = await admin.GetFromJsonAsync<JsonElement>($"app/v1/device/status/streams/{kind}/0");
            // The path uses lower-case kinds, so the comparison ignores case against the stream
            // type the status reports.
            Assert.Equal(kind, status.GetProperty("streamType").GetString(), ignoreCase: true);
        }

        // No USB stream exists: the index list is empty, and asking for index 0 is refused with
        // 400 rather than 404.
        Assert.Empty((await admin.GetFromJsonAsync<int[]>("app/v1/device/status/streams/usb"))!);
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("app/v1/device/status/streams/usb/0")).StatusCode);
    }

    [Fact]
    public async Task R5DiagnosticsSettingsAndStatus()
    {
        const string R5 = "app/v1/device/settings/diagnostics/R5";
        // The whole control object is saved and written back at the end.
        var control = await admin.GetFromJsonAsync<JsonElement>(R5);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(R5, new { diagStreamIndex = 1, diagExpectedJitter = 5, pushIgmpReports = true, captureRejectedPackets = "Low" })).StatusCode);
        var changedControl = await admin.GetFromJsonAsync<JsonElement>(R5);
        // Both changed fields are compared at once as a tuple, so a mismatch in either fails the
        // check.
        Assert.Equal((5, "Low"), (changedControl.GetProperty("diagExpectedJitter").GetInt32(), changedControl.GetProperty("captureRejectedPackets").GetString()));
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(R5, control)).StatusCode);

        var other = await admin.GetFromJsonAsync<JsonElement>(R5 + "/other");
        // Turning the read settings into a dictionary lets one key change while every other field
        // is sent back exactly as it was read.
        var changed = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(other)!;
        changed["troubleshootingControl"] = JsonSerializer.SerializeToElement(1);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(R5 + "/other", changed)).StatusCode);
        Assert.Equal(1, (await admin.GetFromJsonAsync<JsonElement>(R5 + "/other")).GetProperty("troubleshootingControl").GetInt32());
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(R5 + "/other", other)).StatusCode);

        // Only the JSON kinds are checked, since the values come from the live device.
        Assert.Equal(JsonValueKind.Array, (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/diagnostics/R5")).GetProperty("servicesStatus").ValueKind);
        Assert.Equal(JsonValueKind.Number, (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/diagnostics/R5/streaming")).GetProperty("jitterValue").ValueKind);
    }

    [Fact]
    public async Task StreamEncryptionKeys()
    {
        const string Pep = "app/v1/device/settings/pep";
        var pep = await admin.GetFromJsonAsync<JsonElement>(Pep);
        // Reusing the id of the first existing key makes the write replace that entry instead of
        // adding one.
        var id = pep.GetProperty("psks")[0].GetProperty("id").GetString();
        var settings = new { psks = new[] { new { id, psk = "00112233445566778899aabbccddeeff" } }, encryptedStreams = new[] { new { id, streamType = "Video" } } };
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Pep, settings)).StatusCode);

        // The keys themselves are never read back.
        var read = await admin.GetFromJsonAsync<JsonElement>(Pep);
        // The key comes back as JSON null, while the id and the stream assignments are still
        // returned.
        Assert.Equal(JsonValueKind.Null, read.GetProperty("psks")[0].GetProperty("psk").ValueKind);
        Assert.Equal("Video", read.GetProperty("encryptedStreams")[0].GetProperty("streamType").GetString());
        // The same body sent with a user token is refused with 403, so writing keys needs the
        // admin role.
        Assert.Equal(HttpStatusCode.Forbidden, (await app.Client(app.UserToken).PutAsJsonAsync(Pep, settings)).StatusCode);

        // New keys take effect at the next start; the other tests expect no reboot pending.
        Assert.True(await admin.GetFromJsonAsync<bool>("app/v1/device/status/reboot/needed"));
        // Clears the reboot flag that the key change raised, by signalling the "Encryption" source
        // with false.
        app.Service.Services.GetRequiredService<IRebootListenerProvider>().SignalRebootNeeded("Encryption", false);
    }

    [Fact]
    public async Task ConnectionSettingsSharingAndConnectedDevices()
    {
        // A transmitter is connected to, it does not connect.
        Assert.Equal(HttpStatusCode.Conflict, (await admin.GetAsync("app/v1/device/settings/connection")).StatusCode);
        // With nothing connected, the list of connected devices is empty.
        Assert.Empty((await admin.GetFromJsonAsync<JsonElement[]>("app/v1/device/status/connectedDevices"))!);

        const string Sharing = "app/v1/device/settings/connection/sharing";
        // Saved and written back at the end so the sharing mode is unchanged for the other tests.
        var sharing = await admin.GetFromJsonAsync<JsonElement>(Sharing);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Sharing, new { mode = "ShareAudioVideo" })).StatusCode);
        Assert.Equal("ShareAudioVideo", (await admin.GetFromJsonAsync<JsonElement>(Sharing)).GetProperty("mode").GetString());
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Sharing, sharing)).StatusCode);
    }
}
