/*
 * Exercises the video and audio endpoints with an admin client from the shared App fixture,
 * checking connector lists, the codec, EDID upload and removal, output pass-through and the audio
 * signal. The EDID test builds its upload from the device's default EDID and removes it again, and
 * the pass-through test restores the output in a finally block, so the shared device state is left
 * as found.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace AppService.Tests;

/// <summary>
/// Video and audio jobs of the transmitter through the controllers: connectors info and status,
/// codec, EDID override and status, pass-through, audio info and signal.
/// </summary>
[Collection(nameof(App))]
public class VideoAudioJobsTests(App app)
{
    private readonly HttpClient admin = app.Client(app.AdminToken);

    [Fact]
    public async Task VideoConnectorsInfoAndStatus()
    {
        var infos = await admin.GetFromJsonAsync<JsonElement[]>("app/v1/device/info/video");
        // The info list comes back in connector order: the input first, the output second.
        Assert.Equal(new[] { "Input", "Output" }, infos!.Select(i => i.GetProperty("direction").GetString()));
        Assert.Equal(new[] { 0, 1 }, await admin.GetFromJsonAsync<int[]>("app/v1/device/settings/video"));
        var status = await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/video/1");
        Assert.Equal(1, status.GetProperty("id").GetInt32());
        // An unknown connector index is answered with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("app/v1/device/info/video/9")).StatusCode);
    }

    [Fact]
    public async Task CodecSettingNeedsTheLicenceForJpegXs()
    {
        Assert.Equal("H264_HIGH_10", await admin.GetFromJsonAsync<string>("app/v1/device/settings/video/codec"));
        // The status of this write is not checked; the test expects the codec to read back
        // unchanged afterwards.
        await admin.PutAsJsonAsync("app/v1/device/settings/video/codec", "JPEGXS");
        Assert.Equal("H264_HIGH_10", await admin.GetFromJsonAsync<string>("app/v1/device/settings/video/codec"));
    }

    [Fact]
    public async Task EdidOverrideIsParsedIntoTheStatusAndRemoved()
    {
        const string edidPath = "app/v1/device/settings/video/0/edid";
        // The default EDID is one 128-byte block, which the asserted length confirms before it is
        // edited.
        byte[] edid = await admin.GetByteArrayAsync($"{edidPath}/default");
        Assert.Equal(128, edid.Length);
        (edid[8], edid[9]) = (0x10, 0xAC); // manufacturer "DEL"
        // The last byte of a block makes the sum of all 128 bytes a multiple of 256: if the first
        // 127 bytes sum to 42 mod 256, it becomes 214. When the remainder is 0, the result 256
        // wraps to 0 in the unchecked cast.
        edid[127] = (byte)(256 - edid[..127].Sum(b => b) % 256);
        // Padding with zero bytes to 1024 gives the size the override accepts; the 128-byte block
        // alone is refused with 400 below.
        Array.Resize(ref edid, 1024);

        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsync($"{edidPath}/override", Upload(edid[..128]))).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsync($"{edidPath}/override", Upload(edid))).StatusCode);
        var status = await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/video/0/edid");
        Assert.Equal("Override", status.GetProperty("source").GetString());
        Assert.Equal("Dell Computer Corp.", status.GetProperty("info").GetProperty("manufacturer").GetString());
        Assert.Equal(1920, status.GetProperty("info").GetProperty("preferredMode").GetProperty("resolution").GetProperty("width").GetInt32());
        // The override is read back byte for byte, padding included.
        Assert.Equal(edid, await admin.GetByteArrayAsync($"{edidPath}/override"));

        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"{edidPath}/override")).StatusCode);
        Assert.Equal("Default", (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/video/0/edid")).GetProperty("source").GetString());
        // A second delete finds nothing and gives 404, and reading the removed override also gives
        // 404 with an errorCause in the body.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync($"{edidPath}/override")).StatusCode);
        var missing = await admin.GetAsync($"{edidPath}/override");
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        Assert.Equal("NotFound", (await missing.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("errorCause").GetString());
    }

    [Fact]
    public async Task PassThroughOfTheOutputIsSetAndReported()
    {
        const string path = "app/v1/device/settings/video/1/passthrough";
        // The first write that changes the value answers 200, while repeating the same value
        // answers 204.
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync(path, new { enable = false })).StatusCode);
        try
        {
            Assert.False((await admin.GetFromJsonAsync<JsonElement>(path)).GetProperty("enable").GetBoolean());
            Assert.Equal("Disabled", (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/video/1/passthrough")).GetProperty("value").GetString());
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(path, new { enable = false })).StatusCode);
            // Pass-through exists only on output 1, so asking for input 0 gives 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("app/v1/device/settings/video/0/passthrough")).StatusCode);
        }
        finally
        {
            // Runs even when an assertion fails, turning pass-through back on for the other tests.
            await admin.PutAsJsonAsync(path, new { enable = true });
        }
    }

    [Fact]
    public async Task AudioConnectorsInfoAndSignal()
    {
        var infos = await admin.GetFromJsonAsync<JsonElement[]>("app/v1/device/info/audio");
        Assert.Contains(infos!, i => i.GetProperty("type").GetString() == "Analog" && i.GetProperty("direction").GetString() == "Input");
        var signal = await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/audio/0/signal");
        Assert.Equal("PCM", signal.GetProperty("audioDataType").GetString());
        // Index 9 is out of range and gives 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("app/v1/device/status/audio/9/signal")).StatusCode);
    }

    /// <summary>
    /// Sends the EDID as a multipart file in a form field named body.
    /// </summary>
    private static MultipartFormDataContent Upload(byte[] edid) =>
        new() { { new ByteArrayContent(edid), "body", "edid.bin" } };
}
