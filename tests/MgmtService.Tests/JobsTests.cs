/*
 * Calls MgmtService through HTTP and its monitoring hub the way the web UI does, sharing one Mgmt
 * fixture through the xUnit collection of that name. These tests therefore run one after another
 * and share the service, the files under /data and the state folder Mgmt.StubsState. Host commands
 * leave traces there and in stubs-bin.log, and signals sent to the app service collect in
 * mgmt.AppSignals. Mgmt.Until polls a condition until it holds or the timeout passes, and the
 * Firmware helpers start and feed upload sessions.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace MgmtService.Tests;

/// <summary>
/// Each job of MgmtService through its controllers, as the web UI calls them.
/// </summary>
[Collection(nameof(Mgmt))]
public class JobsTests(Mgmt mgmt)
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so both clients are made afresh each time;
    /// admin carries the fixture's admin token.
    /// </summary>
    private readonly HttpClient anonymous = mgmt.Client();
    private readonly HttpClient admin = mgmt.Client(mgmt.AdminToken);

    [Fact]
    public async Task ApiVersionsAndPathsAreListed()
    {
        Assert.Equal(["v1"], await anonymous.GetFromJsonAsync<string[]>("mgmt"));
        Assert.Equal("1.0.0", (await anonymous.GetFromJsonAsync<JsonElement>("mgmt/apiversion")).GetProperty("detailedVersion").GetString());
        var paths = await anonymous.GetFromJsonAsync<string[]>("mgmt/v1");
        Assert.Contains("mgmt/v1/uploadfirmware", paths!);
        // Every listed path must sit under mgmt/v1.
        Assert.All(paths!, path => Assert.StartsWith("mgmt/v1", path));
    }

    [Fact]
    public async Task DeviceInformationComesFromAppServiceAndTheDevice()
    {
        var device = await anonymous.GetFromJsonAsync<JsonElement>("mgmt/v1/deviceinformation");
        // Exact values, so they must match the device data the fixture provides.
        Assert.Equal(("Studio TX", "studio-tx", "192.0.2.7"), (device.GetProperty("deviceName").GetString(), device.GetProperty("hostname").GetString(), device.GetProperty("controlIpAddress").GetString()));

        var product = await admin.GetFromJsonAsync<JsonElement>("mgmt/v1/productinformation");
        // The serial number and package version must agree between the anonymous device routes and
        // the admin product route.
        Assert.Equal(device.GetProperty("serialNumber").GetString(), product.GetProperty("serialNumber").GetString());
        Assert.Equal(device.GetProperty("packageVersion").GetString(), await anonymous.GetFromJsonAsync<string>("mgmt/v1/deviceinformation/packageversion"));
        // Runs the host script directly; the route must report true exactly when the script's
        // trimmed output is 1.
        var check = Process.Start(new ProcessStartInfo("/usr/local/bin/fsencrypted.sh") { RedirectStandardOutput = true })!;
        Assert.Equal(check.StandardOutput.ReadToEnd().Trim() == "1", await anonymous.GetFromJsonAsync<bool>("mgmt/v1/deviceinformation/encryptedsystem"));
    }

    [Fact]
    public async Task TheLicenseAgreementIsReadAndAccepted()
    {
        // Removes the acceptance marker so the test starts unaccepted whatever ran before;
        // File.Delete does nothing if the file is absent.
        File.Delete("/data/swla-agreed");
        Assert.False((await anonymous.GetFromJsonAsync<JsonElement>("mgmt/v1/agreements/sw")).GetProperty("isAccepted").GetBoolean());

        // Acceptance cannot be withdrawn: false gives 400, while true gives 200.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync("mgmt/v1/agreements/sw", new { isAccepted = false })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("mgmt/v1/agreements/sw", new { isAccepted = true })).StatusCode);
        Assert.True((await anonymous.GetFromJsonAsync<JsonElement>("mgmt/v1/agreements/sw")).GetProperty("isAccepted").GetBoolean());
    }

    [Fact]
    public async Task RebootGoesThroughTheHostStandInAndIsSignalledToAppService()
    {
        // The response body is the integer 1.
        Assert.Equal(1, await (await admin.PostAsync("mgmt/v1/reboot", null)).Content.ReadFromJsonAsync<int>());

        // Polls for the reboot-requested file, then checks that the log shows timesyncd being
        // stopped and that the app service got the rebooting signal.
        await Mgmt.Until(() => Task.FromResult(File.Exists(Path.Combine(Mgmt.StubsState, "reboot-requested"))), TimeSpan.FromSeconds(10));
        Assert.Contains("systemctl stop systemd-timesyncd", File.ReadAllText(Path.Combine(Mgmt.StubsState, "stubs-bin.log")));
        await Mgmt.Until(() => Task.FromResult(mgmt.AppSignals.Contains("rebooting")), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task ConfigurationResetRunsTheResetScriptWithTheKeys()
    {
        // Without a token the reset is refused with 403 rather than 401.
        Assert.Equal(HttpStatusCode.Forbidden, (await anonymous.PostAsync("mgmt/v1/configreset", null)).StatusCode);

        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsync("mgmt/v1/configreset", null)).StatusCode);
        var request = Path.Combine(Mgmt.StubsState, "config-reset-requested");
        await Mgmt.Until(() => Task.FromResult(File.Exists(request)), TimeSpan.FromSeconds(10));
        // The request file's content must end with clear-keys.
        Assert.EndsWith("clear-keys", File.ReadAllText(request).Trim());
    }

    [Fact]
    public async Task AFirmwarePackageIsUploadedInPartsAndItsSessionDeleted()
    {
        var package = Mgmt.Package("2.1.0");
        var session = await Firmware.Start(admin, package.Length);
        // Session ids are 32 characters long.
        Assert.Equal(32, session.Length);
        Assert.Equal("UploadInProgress", (await Firmware.UploadStatus(admin, session)).GetProperty("state").GetString());

        // Sends the first 4096 bytes as a non-final part; progress then counts the bytes received.
        Assert.Equal(HttpStatusCode.NoContent, (await Firmware.Upload(admin, session, package, 0, 4096, false)).StatusCode);
        Assert.Equal(4096, (await Firmware.UploadStatus(admin, session)).GetProperty("progress").GetInt64());
        // The rest, from offset 4096, is marked final, after which the session has to reach
        // UploadSucceeded.
        Assert.Equal(HttpStatusCode.NoContent, (await Firmware.Upload(admin, session, package, 4096, package.Length - 4096, true)).StatusCode);
        await Firmware.UntilUploadState(admin, session, "UploadSucceeded");
        var update = await admin.GetFromJsonAsync<JsonElement>("mgmt/v1/updatefirmware");
        // The version ready to install is the uploaded package's version, 2.1.0.
        Assert.Equal(("ReadyToUpdate", "2.1.0"), (update.GetProperty("currentState").GetString(), update.GetProperty("versionReadyToUpdate").GetString()));

        // Deleting takes no session id; afterwards that id is unknown and the sessions folder
        // under /data/updater is empty.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync("mgmt/v1/uploadfirmware")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"mgmt/v1/uploadfirmware?firmwareUploadSessionId={session}")).StatusCode);
        Assert.Empty(Directory.GetFileSystemEntries("/data/updater/Sessions"));
    }

    [Fact]
    public async Task AValidatedLicensePackageIsInstalledByTheUpdaterWithItsProgress()
    {
        // Uploads a whole package of kind License, then starts the update without data migration.
        var session = await Firmware.Uploaded(admin, Mgmt.Package("2.2.0"), "License");
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync($"mgmt/v1/updatefirmware?firmwareUploadSessionId={session}&migrateData=false", null)).StatusCode);

        await Mgmt.Until(async () => (await admin.GetFromJsonAsync<JsonElement>("mgmt/v1/updatefirmware")).GetProperty("currentState").GetString() == "UpdateInProgress", TimeSpan.FromSeconds(10));
        // A second start while an update is running is refused with 409.
        Assert.Equal(HttpStatusCode.Conflict, (await admin.PostAsync($"mgmt/v1/updatefirmware?firmwareUploadSessionId={session}", null)).StatusCode);

        var progress = new List<int>();
        // Samples progress on every poll until the state leaves UpdateInProgress, for up to 40 s.
        await Mgmt.Until(async () =>
        {
            var status = await admin.GetFromJsonAsync<JsonElement>("mgmt/v1/updatefirmware");
            progress.Add(status.GetProperty("progress").GetInt32());
            return status.GetProperty("currentState").GetString() != "UpdateInProgress";
        }, TimeSpan.FromSeconds(40));

        // At least one sample must lie strictly between 0 and 100, so progress has to be reported
        // during the run and not only at its ends.
        Assert.Contains(progress, p => p > 0 && p < 100);
        // The log must show the updater run with -nr and --skip followed by one word.
        Assert.Matches(@"local_updater\.py -nr --skip \w+", File.ReadAllText(Path.Combine(Mgmt.StubsState, "stubs-bin.log")));
        await Mgmt.Until(() => Task.FromResult(mgmt.AppSignals.Contains("license")), TimeSpan.FromSeconds(10));
        // state.json must be left in the Validate state, and the last update must be reported Ok.
        Assert.Equal("Validate", JsonDocument.Parse(File.ReadAllText("/data/updater/state.json")).RootElement.GetProperty("State").GetString());
        Assert.Equal("Ok", (await admin.GetFromJsonAsync<JsonElement>("mgmt/v1/updatefirmware")).GetProperty("lastUpdateState").GetString());
    }

    [Fact]
    public async Task LogsAndAuditsAreDownloadedAsZipAndLogsDeleted()
    {
        // A known log file that the zip has to include and the delete has to remove.
        File.WriteAllText("/data/logs/tests.log", "a line");
        // Repeats the refused acceptance so the audit log holds a denial this test can find,
        // whatever order the tests run in.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync("mgmt/v1/agreements/sw", new { isAccepted = false })).StatusCode);

        using (var logs = new ZipArchive(await admin.GetStreamAsync("mgmt/v1/logs")))
        {
            Assert.Contains(logs.Entries, entry => entry.Name == "tests.log");
        }

        // The audits route takes a password query value; this test checks only the archive's
        // content.
        using (var audits = new ZipArchive(await admin.GetStreamAsync("mgmt/v1/audits?password=unused")))
        {
            // Reads each entry until one holds the denial recorded above.
            Assert.Contains(audits.Entries, entry => new StreamReader(entry.Open()).ReadToEnd().Contains("[Audit] Denied change to 'Mark license as accepted'"));
        }

        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync("mgmt/v1/logs")).StatusCode);
        Assert.False(File.Exists("/data/logs/tests.log"));
        // The updater's own logs stay forbidden even for the admin.
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.GetAsync("mgmt/v1/updatefirmware/logs")).StatusCode);
    }

    [Fact]
    public async Task HealthReportsTheThreeServices()
    {
        var health = await anonymous.GetFromJsonAsync<JsonElement>("mgmt/v1/healthstatus?critical=true");
        // The modules must come in this order: Mgmt, Auth, App.
        Assert.Equal(["Mgmt", "Auth", "App"], health.GetProperty("healthStatusCollection").EnumerateArray().Select(m => m.GetProperty("moduleName").GetString()));
        Assert.All(health.GetProperty("healthStatusCollection").EnumerateArray(), module => Assert.True(module.GetProperty("isHealthy").GetBoolean()));
        Assert.True(await anonymous.GetFromJsonAsync<bool>("mgmt/v1/healthstatus/ishealthy"));
    }

    [Fact]
    public async Task TheMonitoringHubPushesUploadSessionEvents()
    {
        // An unbounded channel keeps every message in arrival order, so none is lost between
        // reads.
        var events = Channel.CreateUnbounded<JsonElement>();
        await using var hub = new HubConnectionBuilder()
            .WithUrl(new Uri(mgmt.Service.Server.BaseAddress, "mgmt/ws/monitoring/v1"), options =>
            {
                options.HttpMessageHandlerFactory = _ => mgmt.Service.Server.CreateHandler();
                options.Transports = HttpTransportType.LongPolling;
                options.AccessTokenProvider = () => Task.FromResult<string?>(mgmt.AdminToken);
            })
            .Build();
        hub.On<JsonElement>("monitoring", message => events.Writer.TryWrite(message));
        await hub.StartAsync();
        // The first message is the greeting string.
        Assert.Equal("Connection established.", (await events.Reader.ReadAsync()).GetString());

        // Opens a session for 10 bytes and deletes it at once, without sending any data.
        var session = await Firmware.Start(admin, 10);
        await admin.DeleteAsync("mgmt/v1/uploadfirmware");

        // Expects a Create event and then a Delete event, both for the key updater.sessionid with
        // the new session id as value; each read fails after 20 s.
        foreach (var operation in new[] { "Create", "Delete" })
        {
            var message = await events.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(20));
            Assert.Equal((operation, "updater.sessionid", session), (message.GetProperty("operation").GetString(), message.GetProperty("key").GetString(), message.GetProperty("value").GetString()));
        }
    }
}
