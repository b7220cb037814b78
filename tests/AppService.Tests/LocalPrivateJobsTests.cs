/*
 * Runs the local, private, web-app, vital-signs and monitoring-hub endpoints of the one AppService
 * that the App fixture hosts in this process. Each request goes through an in-memory client,
 * either with no Authorization header or with the admin's Bearer token. The tests share that
 * service and its stores with the other tests of the collection, which run one after the other. So
 * a test that changes state deletes what it made, and it clears the reboot flag that it raises.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Channels;
using AppService.Reboot;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace AppService.Tests;

/// <summary>
/// The local API that MgmtService calls, the private API between devices, the web app's own
/// settings, the vital signs and the monitoring hub.
/// </summary>
[Collection(nameof(App))]
public class LocalPrivateJobsTests(App app)
{
    /// <summary>
    /// Sends no Authorization header; the local and private routes are reached through it.
    /// </summary>
    private readonly HttpClient anonymous = app.Client();
    /// <summary>
    /// Carries the Bearer token that App got by logging in as "admin".
    /// </summary>
    private readonly HttpClient admin = app.Client(app.AdminToken);

    [Fact]
    public async Task LocalApiForMgmtService()
    {
        // Only the hostname is checked: it must be present and not empty.
        var information = await anonymous.GetFromJsonAsync<JsonElement>("local/device/mgmt/information");
        Assert.False(string.IsNullOrEmpty(information.GetProperty("hostname").GetString()));

        // The on-screen display and its overlay belong to the receiver.
        foreach (string path in new[] { "osd", "overlay", "overlay/message" })
        {
            Assert.Equal(HttpStatusCode.Conflict, (await anonymous.GetAsync("local/device/settings/" + path)).StatusCode);
        }

        // The rebooting signal needs no token and answers 200.
        Assert.Equal(HttpStatusCode.OK, (await anonymous.PostAsync("local/device/signal/rebooting", null)).StatusCode);

        // A new licence package: the list is read again and the licence waits for a reboot.
        Assert.Empty((await admin.GetFromJsonAsync<string[]>("app/v1/device/status/licenses"))!);
        // The licence list is first read as empty, so this signal alone is what turns the reboot
        // flag on.
        Assert.Equal(HttpStatusCode.OK, (await anonymous.PostAsync("local/device/signal/license", null)).StatusCode);
        Assert.True(await admin.GetFromJsonAsync<bool>("app/v1/device/status/reboot/needed"));
        // Resolves the provider from the test host's own container and passes "License" with false
        // after the assertions, so the flag does not carry into later tests on the shared service.
        app.Service.Services.GetRequiredService<IRebootListenerProvider>().SignalRebootNeeded("License", false);
    }

    [Fact]
    public async Task PrivateApiAnswersOnItsOwn()
    {
        Assert.Equal(["v1"], await anonymous.GetFromJsonAsync<string[]>("private"));
        // An empty JSON object lacks the required values, so the answer is 400 with errorCause
        // "ParameterHasNullValue".
        var refused = await anonymous.PostAsJsonAsync("private/v1/connection", new { });
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Equal("ParameterHasNullValue", (await refused.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("errorCause").GetString());

        // With a keepAliveToken but an unknown connection id, the answer is 404; a body without
        // the token gives 400 first.
        Assert.Equal(HttpStatusCode.NotFound, (await anonymous.PostAsJsonAsync("private/v1/connection/unknown", new { keepAliveToken = "unknown" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await anonymous.SendAsync(Delete("private/v1/connection/unknown", new { }))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await anonymous.SendAsync(Delete("private/v1/connection/unknown", new { keepAliveToken = "unknown" }))).StatusCode);
    }

    [Fact]
    public async Task WebAppFoldersSourcesAndKnownUsbDevices()
    {
        // Seven arbitrary bytes are sent as image/png; the download must return exactly these
        // bytes with that media type.
        byte[] image = [0x89, 0x50, 0x4E, 0x47, 1, 2, 3];
        var picture = new ByteArrayContent(image) { Headers = { ContentType = new MediaTypeHeaderValue("image/png") } };
        var form = new MultipartFormDataContent { { new StringContent("Studio"), "label" }, { picture, "image", "studio.png" } };
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsync("private/webapp/folders/f1", form)).StatusCode);
        Assert.Contains("f1", (await admin.GetFromJsonAsync<string[]>("private/webapp/folders"))!);
        Assert.Equal("Studio", (await admin.GetFromJsonAsync<JsonElement>("private/webapp/folders/f1")).GetProperty("label").GetString());
        var file = await admin.GetAsync("private/webapp/folders/f1/image");
        Assert.Equal("image/png", file.Content.Headers.ContentType?.MediaType);
        Assert.Equal(image, await file.Content.ReadAsByteArrayAsync());
        // The stored image is served with exactly one Content-Security-Policy header, whose value
        // is "sandbox".
        Assert.Equal("sandbox", file.Headers.GetValues("Content-Security-Policy").Single());
        // "all" returns the folders themselves rather than their ids; exactly one is expected
        // here.
        Assert.Single((await admin.GetFromJsonAsync<JsonElement[]>("private/webapp/folders/all"))!);

        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("private/webapp/sources/s1", new { uuid = "s1", folderIds = new[] { "f1" } })).StatusCode);
        Assert.Equal(["s1"], await admin.GetFromJsonAsync<string[]>("private/webapp/sources"));
        Assert.Equal(["f1"], (await admin.GetFromJsonAsync<JsonElement>("private/webapp/sources/s1")).GetProperty("folderIds").EnumerateArray().Select(f => f.GetString()));
        // A source that names a folder id which does not exist is refused with 404.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PutAsJsonAsync("private/webapp/sources/s2", new { uuid = "s2", folderIds = new[] { "none" } })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync("private/webapp/sources/s1")).StatusCode);
        // Deleting the same source a second time finds nothing and gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync("private/webapp/sources/s1")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync("private/webapp/folders/f1")).StatusCode);
        Assert.Empty((await admin.GetFromJsonAsync<string[]>("private/webapp/folders"))!);

        // The device appears in the list under the key deviceId + "_" + serialNumber,
        // "046d:c52b_S1".
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsJsonAsync("private/webapp/usb/known", new { deviceId = "046d:c52b", serialNumber = "S1" })).StatusCode);
        Assert.Contains("046d:c52b_S1", (await admin.GetFromJsonAsync<string[]>("private/webapp/usb/known/all"))!);
        // An empty deviceId is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync("private/webapp/usb/known", new { deviceId = "" })).StatusCode);
    }

    [Fact]
    public async Task VitalSignsData()
    {
        Assert.Equal(JsonValueKind.Array, (await admin.GetFromJsonAsync<JsonElement>("vitalsigns/data")).ValueKind);
    }

    [Fact]
    public async Task TheMonitoringHubPushesASettingsChange()
    {
        // The channel is unbounded, so TryWrite in the hub handler cannot fail for lack of room.
        var events = Channel.CreateUnbounded<JsonElement>();
        await using var hub = new HubConnectionBuilder()
            .WithUrl(new Uri(app.Service.Server.BaseAddress, "app/ws/monitoring/v1"), options =>
            {
                // Every hub request goes through the test server's in-memory handler. Long polling
                // uses only ordinary HTTP requests, which that handler can carry.
                options.HttpMessageHandlerFactory = _ => app.Service.Server.CreateHandler();
                options.Transports = HttpTransportType.LongPolling;
                options.AccessTokenProvider = () => Task.FromResult<string?>(app.AdminToken);
            })
            .Build();
        hub.On<JsonElement>("monitoring", message => events.Writer.TryWrite(message));
        await hub.StartAsync();
        // The hub's first message on "monitoring" is a plain JSON string rather than an object
        // with a key.
        Assert.Equal("Connection established.", (await events.Reader.ReadAsync()).GetString());

        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("app/v1/device/settings/sources/hub", new { sourceId = "hub", isAllowed = true })).StatusCode);
        JsonElement message;
        do
        {
            // Messages with other keys are skipped; each single read waits at most 20 seconds.
            message = await events.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(20));
        }
        while (message.GetProperty("key").GetString() != "settings.sources");

        Assert.Equal("hub", message.GetProperty("value").GetProperty("sourceId").GetString());

        // A deleted source is pushed too, with the settings it had.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync("app/v1/device/settings/sources/hub")).StatusCode);
        // Here one 20-second deadline covers the whole loop, not each read.
        using var deadline = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        do
        {
            message = await events.Reader.ReadAsync(deadline.Token);
        }
        while (message.GetProperty("key").GetString() != "settings.sources");

        // Comparing a tuple checks the Remove operation and the sourceId of the deleted source in
        // one assertion.
        Assert.Equal(("Remove", "hub"), (message.GetProperty("operation").GetString(), message.GetProperty("value").GetProperty("sourceId").GetString()));
    }

    /// <summary>
    /// HttpClient.DeleteAsync takes no body, so this builds the DELETE request with a JSON body
    /// itself.
    /// </summary>
    private static HttpRequestMessage Delete(string path, object body) =>
        new(HttpMethod.Delete, path) { Content = JsonContent.Create(body) };
}
