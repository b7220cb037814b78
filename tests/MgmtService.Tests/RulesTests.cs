/*
 * Tests here share the Mgmt fixture and call MgmtService's firmware upload, firmware update and
 * authorization endpoints over HTTP, mostly as the admin. The Firmware helpers wrap the upload
 * API. Start removes any open session before opening a new one, Upload sends one part, and
 * UploadStatus and UntilUploadState read or poll a session's state. Uploaded chains these into a
 * full upload that succeeded. Tests that open a session delete it at the end, so the next test
 * finds no session open.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace MgmtService.Tests;

/// <summary>
/// The rules the jobs rest on: the states of an upload session, the outcome of an update, and who
/// may do what.
/// </summary>
[Collection(nameof(Mgmt))]
public class RulesTests(Mgmt mgmt)
{
    /// <summary>
    /// xUnit builds a new RulesTests for each test, so each test gets its own client carrying the
    /// fixture's admin token.
    /// </summary>
    private readonly HttpClient admin = mgmt.Client(mgmt.AdminToken);

    [Fact]
    public async Task OnlyOneUploadSessionIsOpenAndUnknownSessionsAreRefused()
    {
        var session = await Firmware.Start(admin, 100);

        // The session opened above is still open, so a second start gives Conflict.
        Assert.Equal(HttpStatusCode.Conflict, (await admin.PostAsJsonAsync("mgmt/v1/uploadfirmware", new { fileSize = 100 })).StatusCode);
        // A well-formed id that is not the open session is NotFound for a status read, a part
        // upload and an update start alike.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("mgmt/v1/uploadfirmware?firmwareUploadSessionId=0123456789ABCDEF0123456789ABCDEF")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Firmware.Upload(admin, "0123456789ABCDEF0123456789ABCDEF", new byte[100], 0, 100, true)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PostAsync("mgmt/v1/updatefirmware?firmwareUploadSessionId=0123456789ABCDEF0123456789ABCDEF", null)).StatusCode);
        // None of the refused calls above changed the open session's state.
        Assert.Equal("UploadInProgress", (await Firmware.UploadStatus(admin, session)).GetProperty("state").GetString());
        await admin.DeleteAsync("mgmt/v1/uploadfirmware");
    }

    [Fact]
    public async Task APartOfTheWrongSizeFailsTheSessionAndLaterPartsAreRefused()
    {
        var session = await Firmware.Start(admin, 200);

        // With sent: 100, the body holds 100 bytes while partSize declares 150, so the service
        // sees the mismatch and fails the session.
        await Firmware.Upload(admin, session, new byte[200], 0, 150, false, sent: 100);
        var status = await Firmware.UploadStatus(admin, session);
        Assert.Equal("UploadFailed", status.GetProperty("state").GetString());
        Assert.Contains("mismatch declared size", status.GetProperty("uploadError")[0].GetString());

        // Once the session has failed, a further part does not count: progress stays 0.
        await Firmware.Upload(admin, session, new byte[200], 100, 100, true);
        Assert.Equal(0, (await Firmware.UploadStatus(admin, session)).GetProperty("progress").GetInt64());
        await admin.DeleteAsync("mgmt/v1/uploadfirmware");
    }

    [Fact]
    public async Task APartSentAgainAfterASucceededUploadIsRefusedAndTheUploadStaysSucceeded()
    {
        var package = Mgmt.Package("2.4.0");
        var session = await Firmware.Uploaded(admin, package, "FirmwareUpdate");

        // Sending the whole package again as the last part is refused with BadRequest, and the
        // succeeded state is kept.
        Assert.Equal(HttpStatusCode.BadRequest, (await Firmware.Upload(admin, session, package, 0, package.Length, true)).StatusCode);
        Assert.Equal("UploadSucceeded", (await Firmware.UploadStatus(admin, session)).GetProperty("state").GetString());
        await admin.DeleteAsync("mgmt/v1/uploadfirmware");
    }

    [Fact]
    public async Task PartsWithAGapFailTheUpload()
    {
        var package = Mgmt.Package("2.3.0");
        var session = await Firmware.Start(admin, package.Length);

        await Firmware.Upload(admin, session, package, 0, 1000, false);
        // Bytes 1000 to 1999 are never sent, so the second part does not follow on from the first.
        await Firmware.Upload(admin, session, package, 2000, package.Length - 2000, true);

        // UntilUploadState polls for up to 20 seconds for the failed state.
        var status = await Firmware.UntilUploadState(admin, session, "UploadFailed");
        Assert.Contains(status.GetProperty("uploadError").EnumerateArray(), error => error.GetString()!.Contains("not contiguous"));
        await admin.DeleteAsync("mgmt/v1/uploadfirmware");
    }

    [Fact]
    public async Task APackageTheValidatorRefusesCannotBeInstalled()
    {
        // Unlike Mgmt.Package, these 3000 zero bytes hold no serviceapp.version entry, so the
        // validator refuses them.
        var package = new byte[3000];
        var session = await Firmware.Start(admin, package.Length);
        await Firmware.Upload(admin, session, package, 0, package.Length, true);

        var status = await Firmware.UntilUploadState(admin, session, "UploadFailed");
        Assert.Contains("The upload file is not valid, the validation failed.", status.GetProperty("uploadError").EnumerateArray().Select(e => e.GetString()));
        Assert.Equal("UploadFailed", (await admin.GetFromJsonAsync<JsonElement>("mgmt/v1/updatefirmware")).GetProperty("currentState").GetString());

        // The response is not checked. The test waits until the updater returns to Ready, keeping
        // the last response in update, and then expects UpdateFailure and a removed session.
        await admin.PostAsync($"mgmt/v1/updatefirmware?firmwareUploadSessionId={session}", null);
        JsonElement update = default;
        await Mgmt.Until(async () => (update = await admin.GetFromJsonAsync<JsonElement>("mgmt/v1/updatefirmware")).GetProperty("currentState").GetString() == "Ready", TimeSpan.FromSeconds(10));
        Assert.Equal("UpdateFailure", update.GetProperty("lastUpdateState").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"mgmt/v1/uploadfirmware?firmwareUploadSessionId={session}")).StatusCode);
    }

    [Fact]
    public async Task AnUpdateTheUpdaterStillRunsIsReportedInProgressWithoutASession()
    {
        // Clearing any session leaves only the updater's state file as the source of currentState.
        await admin.DeleteAsync("mgmt/v1/uploadfirmware");
        // Writes the updater state file directly with State "Update" at 50%. This needs
        // /data/updater to be writable on the test host.
        File.WriteAllText("/data/updater/state.json", """{"Version":1,"State":"Update","CompletionPct":50,"CurrentComponent":"System","NeedReboot":false}""");

        Assert.Equal("UpdateInProgress", (await admin.GetFromJsonAsync<JsonElement>("mgmt/v1/updatefirmware")).GetProperty("currentState").GetString());
        // Removing the file means later tests see no update running.
        File.Delete("/data/updater/state.json");
    }

    [Fact]
    public async Task AdminJobsNeedAnAdminAndReadingJobsAnyUser()
    {
        var anonymous = mgmt.Client();
        var unknown = mgmt.Client("not-a-token");
        var user = mgmt.Client(mgmt.UserToken);

        // A missing token and an unrecognized token both give Unauthorized, for an admin job and
        // for a reading job.
        foreach (var client in new[] { anonymous, unknown })
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsJsonAsync("mgmt/v1/uploadfirmware", new { fileSize = 10 })).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("mgmt/v1/productinformation")).StatusCode);
        }

        // bob is a User, so he is authenticated but gets Forbidden on admin jobs, while a reading
        // job returns OK.
        Assert.Equal(HttpStatusCode.Forbidden, (await user.PostAsync("mgmt/v1/reboot", null)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.PostAsync("mgmt/v1/configreset", null)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync("mgmt/v1/logs")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.PutAsJsonAsync("mgmt/v1/agreements/sw", new { isAccepted = true })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await user.GetAsync("mgmt/v1/productinformation")).StatusCode);
    }
}

/// <summary>Calls of the firmware upload API.</summary>
public static class Firmware
{
    /// <summary>
    /// The delete first keeps the single-session rule from answering Conflict. The session id is
    /// read from the response body as a JSON string.
    /// </summary>
    public static async Task<string> Start(HttpClient client, long fileSize, string firmwareType = "FirmwareUpdate")
    {
        await client.DeleteAsync("mgmt/v1/uploadfirmware");
        var response = await client.PostAsJsonAsync("mgmt/v1/uploadfirmware", new { fileSize, firmwareType });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<string>())!;
    }

    /// <summary>
    /// offset and size go into the query as startOffset and partSize, and the body is the sent ??
    /// size bytes from offset. For example, offset 0, size 150 and sent 100 gives a 100-byte body
    /// that declares 150.
    /// </summary>
    public static Task<HttpResponseMessage> Upload(HttpClient client, string session, byte[] package, int offset, int size, bool last, int? sent = null)
    {
        var content = new ByteArrayContent(package, offset, sent ?? size);
        content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        return client.PutAsync($"mgmt/v1/uploadfirmware?firmwareUploadSessionId={session}&startOffset={offset}&partSize={size}&lastPart={last}", content);
    }

    public static Task<JsonElement> UploadStatus(HttpClient client, string session) =>
        client.GetFromJsonAsync<JsonElement>($"mgmt/v1/uploadfirmware?firmwareUploadSessionId={session}");

    /// <summary>
    /// Polls every 250 ms. It returns the status that matched, or fails the test with "timed out"
    /// after 20 seconds.
    /// </summary>
    public static async Task<JsonElement> UntilUploadState(HttpClient client, string session, string state)
    {
        JsonElement status = default;
        await Mgmt.Until(async () => (status = await UploadStatus(client, session)).GetProperty("state").GetString() == state, TimeSpan.FromSeconds(20));
        return status;
    }

    /// <summary>
    /// Sends the package as a single last part, expecting NoContent, then waits until validation
    /// reports UploadSucceeded.
    /// </summary>
    public static async Task<string> Uploaded(HttpClient client, byte[] package, string firmwareType)
    {
        var session = await Start(client, package.Length, firmwareType);
        Assert.Equal(HttpStatusCode.NoContent, (await Upload(client, session, package, 0, package.Length, true)).StatusCode);
        await UntilUploadState(client, session, "UploadSucceeded");
        return session;
    }
}
