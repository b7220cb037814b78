/*
 * Checks source, USB, hotkey and keyboard-layout endpoints on the transmitter the App fixture
 * starts, using an admin and a User client. Besides successful reads and writes, it pins down the
 * error codes: 400 with errorCause MalformedBody for an unreadable body, 404 for unknown entries,
 * 403 for the User role or a caller that is not loopback, and 409 for jobs that need a receiver.
 * The host HID loop ends on the value it first read, and src2 is deleted again.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace AppService.Tests;

/// <summary>
/// Source settings and information, USB settings and status, hotkeys and keyboard layout, on the
/// transmitter that <see cref="App"/> runs (the receiver-only jobs answer 409 here).
/// </summary>
[Collection(nameof(App))]
public class SourcesUsbJobsTests(App app)
{
    private const string Settings = "app/v1/device/settings/";
    private readonly HttpClient admin = app.Client(app.AdminToken);
    private readonly HttpClient user = app.Client(app.UserToken);

    [Fact]
    public async Task SourceSettingsAreSetReadAndDeleted()
    {
        // The whole sources map is PUT at once, keyed by source id, and each value repeats its id.
        var sources = new Dictionary<string, object> { ["src1"] = new { sourceId = "src1", isAllowed = true } };
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Settings + "sources", sources)).StatusCode);
        Assert.True((await admin.GetFromJsonAsync<JsonElement>(Settings + "sources")).GetProperty("src1").GetProperty("isAllowed").GetBoolean());
        // A string where isAllowed needs a bool makes the body unreadable, and the answer carries
        // errorCause MalformedBody.
        var unreadable = await admin.PutAsJsonAsync(Settings + "sources", new Dictionary<string, object> { ["src1"] = new { sourceId = "src1", isAllowed = "maybe" } });
        Assert.Equal((HttpStatusCode.BadRequest, "MalformedBody"), (unreadable.StatusCode, (await unreadable.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("errorCause").GetString()));

        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Settings + "sources/src2", new { sourceId = "src2", isAllowed = true })).StatusCode);
        Assert.True((await admin.GetFromJsonAsync<JsonElement>(Settings + "sources/src2")).GetProperty("isAllowed").GetBoolean());
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync(Settings + "sources/src2")).StatusCode);
        // Once deleted, the entry gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync(Settings + "sources/src2")).StatusCode);
        // A User token cannot write sources and gets 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await user.PutAsJsonAsync(Settings + "sources/src2", new { sourceId = "src2", isAllowed = true })).StatusCode);

        // The default reaches the adapter's cache through the manager's change event.
        foreach (bool allowed in new[] { true, false })
        {
            // Written true, then false, with each value read back right after its write. The test
            // ends with the default disallowed.
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Settings + "sources/default", new { sourceId = "default", isAllowed = allowed })).StatusCode);
            Assert.Equal(allowed, (await admin.GetFromJsonAsync<JsonElement>(Settings + "sources/default")).GetProperty("isAllowed").GetBoolean());
        }
    }

    [Fact]
    public async Task SourceInformationAndBitrates()
    {
        // Source information needs the receiver side, so the transmitter answers 409.
        Assert.Equal(HttpStatusCode.Conflict, (await admin.GetAsync("app/v1/device/info/sources")).StatusCode);
        Assert.Equal(JsonValueKind.Number, (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/info/video/minmax-bitrates")).GetProperty("maxHdBitrate").ValueKind);

        const string expected = "app/v1/device/info/video/expected-bitrate?width=1920&height=1080&refreshRate=60&level=";
        // 1920x1080 at 60 with level Custom must give an expected bitrate between 1 and 6440.
        Assert.InRange(await admin.GetFromJsonAsync<double>(expected + "Custom"), 1, 6440);
        // TrimEnd('=') drops the final '=' and Replace removes "&level", leaving only width,
        // height and refreshRate. Without a level the request gets 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync(expected.TrimEnd('=').Replace("&level", ""))).StatusCode);
        // Width 4000 with level Custom is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync(expected.Replace("1920", "4000") + "Custom")).StatusCode);
    }

    [Fact]
    public async Task UsbRuleFamiliesOverridesAndHostHid()
    {
        // The USB settings root lists its three sub-resources in this order.
        Assert.Equal(["rulefamilies", "overrides", "hosthid"], await admin.GetFromJsonAsync<string[]>(Settings + "usb"));
        var families = await admin.GetFromJsonAsync<string[]>(Settings + "usb/rulefamilies");
        Assert.Contains("Storage", families!);
        var rule = (await admin.GetFromJsonAsync<JsonElement>(Settings + "usb/rulefamilies/Storage")).GetProperty("usbRule").GetString();
        // The Storage family's current rule must equal its default, since setting a rule fails on
        // a transmitter, as checked below.
        Assert.Equal(rule, (await admin.GetFromJsonAsync<JsonElement>(Settings + "usb/rulefamilies/Storage/default")).GetProperty("usbRule").GetString());
        // No overrides exist, so a named one gives 404.
        Assert.Empty((await admin.GetFromJsonAsync<string[]>(Settings + "usb/overrides"))!);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync(Settings + "usb/overrides/dev1")).StatusCode);

        // The rules belong to the receiver's USB side, which a transmitter does not start.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync(Settings + "usb/rulefamilies/Storage", new { usbRule = "Block" })).StatusCode);
        // Deleting an override and reading the USB status answer 409, unlike setting a rule, which
        // is 400.
        Assert.Equal(HttpStatusCode.Conflict, (await admin.DeleteAsync(Settings + "usb/overrides/dev1")).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, (await admin.GetAsync("app/v1/device/status/usb")).StatusCode);

        // Setting the current value again is no change and succeeds.
        bool original = (await admin.GetFromJsonAsync<JsonElement>(Settings + "usb/hosthid")).GetProperty("enable").GetBoolean();
        // Flips to the other value, flips back, then writes the same value again. Each pass
        // expects 204 and checks that the setting and the status agree.
        foreach (bool enable in new[] { !original, original, original })
        {
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Settings + "usb/hosthid", new { enable })).StatusCode);
            Assert.Equal(enable, (await admin.GetFromJsonAsync<JsonElement>(Settings + "usb/hosthid")).GetProperty("enable").GetBoolean());
            // The status isActive must follow each write at once, with no wait between them.
            Assert.Equal(enable, (await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/usb/hosthid")).GetProperty("isActive").GetBoolean());
        }
    }

    [Fact]
    public async Task HotkeysAndKeyboardLayoutAreReceiverJobs()
    {
        // Each hotkey path answers 409 on a transmitter.
        foreach (string path in new[] { "hotkeys", "hotkeys/osd", "hotkeys/osd/default", "hotkeys/sources" })
        {
            Assert.Equal(HttpStatusCode.Conflict, (await admin.GetAsync(Settings + path)).StatusCode);
        }

        // Keyboard layouts are for the device's own screen: the caller's forwarded address must be
        // a loopback one.
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.GetAsync(Settings + "keyboardlayout")).StatusCode);
        using var local = new HttpRequestMessage(HttpMethod.Get, Settings + "keyboardlayout/availablelayouts") { Headers = { { "X-Forwarded-For", "127.0.0.1" } } };
        Assert.Equal(HttpStatusCode.Conflict, (await admin.SendAsync(local)).StatusCode);
    }
}
