using System.Diagnostics;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using static ServiceClients;

namespace AppService.Tests;

/// <summary>
/// AppService as Program.Main joins it, in this process, over the libcipapi stand-in (transmitter),
/// from a fresh working folder named after it that holds a copy of run/AppService/windows-dev-config,
/// behind the real AuthService that run/start.sh starts on its socket (fresh user store: "admin"
/// replaces the default admin, "bob" is a User). The host commands run from stubs/bin, which record
/// what they are asked in <see cref="StubsState"/>.
/// </summary>
public sealed class App : IAsyncLifetime
{
    public static readonly string StubsState = Directory.CreateTempSubdirectory("app-tests-stubs").FullName;

    private readonly List<FileStream> locks = [];
    private Process? auth;

    public WebApplicationFactory<Program> Service { get; private set; } = null!;
    public string AdminToken { get; private set; } = "";
    public string UserToken { get; private set; } = "";

    public async Task InitializeAsync()
    {
        // Other test assemblies start AuthService on the same socket and user store, and serve the
        // App socket that Program replaces: one at a time.
        locks.Add(Lock("AuthService.socket.lock"));
        locks.Add(Lock("AppService.socket.lock"));
        Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs/bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("STUBS_STATE_DIR", StubsState);
        Environment.SetEnvironmentVariable("STUBS_LOG", Path.Combine(StubsState, "stubs-bin.log"));
        Environment.SetEnvironmentVariable("ASPNETCORE_TEST_CONTENTROOT_APPSERVICE", Path.Combine(Root, "001_AppService"));
        Process.Start("bash", Path.Combine(Root, "stubs/install.sh")).WaitForExit();

        foreach (string file in Directory.GetFiles(Path.Combine(Root, "run/AuthService/windows-dev-config"), "UsersDb.json*"))
        {
            File.Delete(file);
        }

        auth = Process.Start(new ProcessStartInfo("bash", ["run/start.sh", "AuthService"]) { WorkingDirectory = Root, RedirectStandardOutput = true });
        auth!.BeginOutputReadLine();
        string authSocket = (string)typeof(AuthClient.AuthRequestsProvider).GetField("SocketPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
        using var authClient = new HttpClient(new SocketsHttpHandler { ConnectCallback = (_, token) => Connect(authSocket, token) }) { BaseAddress = new Uri("http://localhost/auth/v1/users/") };
        for (var wait = Stopwatch.StartNew(); !await Answers(authClient, "firstlogin"); await Task.Delay(250))
        {
            Assert.True(wait.Elapsed < TimeSpan.FromMinutes(3) && !auth.HasExited, "AuthService did not start");
        }

        authClient.DefaultRequestHeaders.Authorization = Basic("defaultadmin", "no_password");
        Assert.True((await authClient.PostAsJsonAsync("factoryinit", NewUser("admin", "Admin"))).IsSuccessStatusCode);
        AdminToken = await Login(authClient, "admin");
        authClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AdminToken);
        Assert.True((await authClient.PostAsJsonAsync("local", NewUser("bob", "User"))).IsSuccessStatusCode);
        UserToken = await Login(authClient, "bob");

        string workingFolder = Path.Combine(Directory.CreateTempSubdirectory("appservice-jobs").FullName, "AppService");
        // Only the shipped files: the stores of a run by hand stay out.
        var shipped = Process.Start(new ProcessStartInfo("git", ["-C", Root, "ls-files", "run/AppService/windows-dev-config"]) { RedirectStandardOutput = true })!;
        foreach (string file in (await shipped.StandardOutput.ReadToEndAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(f => Path.Combine(Root, f)))
        {
            string copy = Path.Combine(workingFolder, Path.GetRelativePath(Path.Combine(Root, "run/AppService"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }

        string currentDirectory = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(workingFolder);
        try
        {
            Service = new WebApplicationFactory<Program>();
            _ = Service.Server;
        }
        finally
        {
            Directory.SetCurrentDirectory(currentDirectory);
        }
    }

    public async Task DisposeAsync()
    {
        if (Service != null)
        {
            await Service.DisposeAsync();
        }

        auth?.Kill(entireProcessTree: true);
        auth?.WaitForExit();
        locks.ForEach(l => l.Dispose());
    }

    /// <summary>A client of the service's REST API, with the given Bearer token if any.</summary>
    public HttpClient Client(string? token = null)
    {
        var client = Service.CreateClient();
        client.Timeout = TimeSpan.FromSeconds(60);
        client.DefaultRequestHeaders.Authorization = token == null ? null : new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    private static async Task<bool> Answers(HttpClient client, string path)
    {
        try
        {
            return (await client.GetAsync(path)).IsSuccessStatusCode;
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }
}

/// <summary>The tests that share one running AppService; they run one after the other.</summary>
[CollectionDefinition(nameof(App), DisableParallelization = true)]
public class AppCollection : ICollectionFixture<App>
{
}
