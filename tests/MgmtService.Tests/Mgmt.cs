using System.Collections.Concurrent;
using System.Diagnostics;
using System.Formats.Tar;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;
using static ServiceClients;

// One MgmtService, one AuthService and the device folders are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MgmtService.Tests;

/// <summary>
/// MgmtService as Program.Main joins it, in this process, behind the real AuthService that
/// run/start.sh starts on its socket (fresh user store: "admin" replaces the default admin, "bob"
/// is a User), with a stand-in of AppService on the App socket. The host commands run from
/// stubs/bin, which record what they are asked in <see cref="StubsState"/>.
/// </summary>
public sealed class Mgmt : IAsyncLifetime
{
    public static readonly string StubsState = Directory.CreateTempSubdirectory("mgmt-tests-stubs").FullName;

    private Process? auth;
    private WebApplication? app;
    private static FileStream? authLock;
    private static FileStream? appLock;

    public WebApplicationFactory<Program> Service { get; } = new();
    public ConcurrentQueue<string> AppSignals { get; } = new();
    public string AdminToken { get; private set; } = "";
    public string UserToken { get; private set; } = "";

    /// <summary>The host's PATH starts with stubs/bin before anything here starts a command.</summary>
    [ModuleInitializer]
    internal static void UseStubs()
    {
        // Another test assembly that starts AuthService on the same socket and user store, or
        // AppService on the App socket, waits for this one to end (and this one for it), through
        // these locks held by the process.
        authLock = Lock("AuthService.socket.lock");
        appLock = Lock("AppService.socket.lock");

        Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs/bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("STUBS_STATE_DIR", StubsState);
        Environment.SetEnvironmentVariable("STUBS_LOG", Path.Combine(StubsState, "stubs-bin.log"));
        Environment.SetEnvironmentVariable("STUB_UPDATER_STEP_SECONDS", "4");
    }

    public async Task InitializeAsync()
    {
        foreach (var file in Directory.GetFiles(Path.Combine(Root, "run/AuthService/windows-dev-config"), "UsersDb.json*"))
        {
            File.Delete(file);
        }

        auth = Process.Start(new ProcessStartInfo("bash", ["run/start.sh", "AuthService"]) { WorkingDirectory = Root, RedirectStandardOutput = true });
        auth!.BeginOutputReadLine();
        using var authClient = new HttpClient(new SocketsHttpHandler { ConnectCallback = (_, token) => Connect((string)typeof(AuthClient.AuthRequestsProvider).GetField("SocketPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!, token) }) { BaseAddress = new Uri("http://localhost/auth/v1/users/") };
        await Until(async () => (await authClient.GetAsync("firstlogin")).IsSuccessStatusCode, TimeSpan.FromMinutes(2));
        authClient.DefaultRequestHeaders.Authorization = Basic("defaultadmin", "no_password");
        Assert.True((await authClient.PostAsJsonAsync("factoryinit", NewUser("admin", "Admin"))).IsSuccessStatusCode);
        AdminToken = await Login(authClient, "admin");
        authClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AdminToken);
        Assert.True((await authClient.PostAsJsonAsync("local", NewUser("bob", "User"))).IsSuccessStatusCode);
        UserToken = await Login(authClient, "bob");

        await StartAppStandIn();
        _ = Service.Server;
    }

    public async Task DisposeAsync()
    {
        await Service.DisposeAsync();
        if (app != null)
        {
            await app.DisposeAsync();
        }

        auth?.Kill(entireProcessTree: true);
        auth?.WaitForExit();
    }

    public HttpClient Client(string? token = null)
    {
        var client = Service.CreateClient();
        client.Timeout = TimeSpan.FromSeconds(30);
        client.DefaultRequestHeaders.Authorization = token == null ? null : new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    public static async Task Until(Func<Task<bool>> condition, TimeSpan timeout)
    {
        for (var wait = Stopwatch.StartNew(); !await Safe(condition); await Task.Delay(250))
        {
            Assert.True(wait.Elapsed < timeout, "timed out");
        }
    }

    /// <summary>A tar package holding the serviceapp.version that the validator reads.</summary>
    public static byte[] Package(string version)
    {
        using var stream = new MemoryStream();
        using (var tar = new TarWriter(stream, TarEntryFormat.Pax, leaveOpen: true))
        {
            tar.WriteEntry(new PaxTarEntry(TarEntryType.RegularFile, "serviceapp.version") { DataStream = new MemoryStream(Encoding.UTF8.GetBytes($"VERSION={version}\n")) });
            tar.WriteEntry(new PaxTarEntry(TarEntryType.RegularFile, "image.bin") { DataStream = new MemoryStream(new byte[5000]) });
        }

        return stream.ToArray();
    }

    private static async Task<bool> Safe(Func<Task<bool>> condition)
    {
        try
        {
            return await condition();
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }

    private async Task StartAppStandIn()
    {
        var socket = (string)typeof(AppClient.AppRequestsProvider).GetField("SocketPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
        Directory.CreateDirectory(Path.GetDirectoryName(socket)!);
        File.Delete(socket);
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(options => options.ListenUnixSocket(socket));
        app = builder.Build();
        app.MapGet("/app", () => new[] { "v1" });
        app.MapGet("/local/device/mgmt/information", () => new { deviceName = "Studio TX", hostname = "studio-tx", controlIpAddress = "192.0.2.7" });
        app.MapPost("/local/device/signal/{name}", (string name) =>
        {
            AppSignals.Enqueue(name);
            return Results.Ok();
        });
        await app.StartAsync();
    }
}

[CollectionDefinition(nameof(Mgmt))]
public class MgmtCollection : ICollectionFixture<Mgmt>
{
}
