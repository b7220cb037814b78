using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace AppService.Tests;

/// <summary>
/// Jobs of AppService through its controllers, as the web UI and MgmtService call them.
/// </summary>
[Collection(nameof(App))]
public class JobsTests(App app)
{
    private readonly HttpClient anonymous = app.Client();
    private readonly HttpClient admin = app.Client(app.AdminToken);

    [Fact]
    public async Task ApiVersionsPathsAndAuthentication()
    {
        Assert.Equal(["v1"], await anonymous.GetFromJsonAsync<string[]>("app"));
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("app/v1/device/status/operationalmode")).StatusCode);
        var mode = await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/operationalmode");
        Assert.Equal(JsonValueKind.Object, mode.ValueKind);
    }
}
