/*
 * Starts the real AuthService as a separate process through run/start.sh and tests the client
 * libraries other services use against it. RunningService takes a cross-process file lock, wipes
 * the user store and any stale socket, launches the script and polls the version endpoint until it
 * answers; disposal kills the process tree and then releases the lock. The test logs in over the
 * Unix socket, reads the profile with the Bearer token and runs ExternalAuthenticationHandler
 * through ASP.NET Core authentication.
 */
using System.Diagnostics;
using AuthClient;
using AuthLocalClient;
using AuthService.Client;
using LinuxExt.Providers;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace AuthService.Tests;

/// <summary>
/// AuthService started by run/start.sh on its Unix socket, with a fresh user store in
/// run/AuthService/windows-dev-config; stopped after the tests.
/// </summary>
public sealed class RunningService : IAsyncLifetime
{
    /// <summary>The socket that the clients call, as AuthRequestsProvider names it.</summary>
    public static readonly string Socket = (string)typeof(AuthRequestsProvider)
        .GetField("SocketPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
    /// <summary>
    /// Null until InitializeAsync has started the script.
    /// </summary>
    private Process? process;
    /// <summary>
    /// Held open with FileShare.None for the life of the fixture; the open handle itself is the
    /// lock.
    /// </summary>
    private FileStream? authLock;

    public async Task InitializeAsync()
    {
        // Another test assembly that starts AuthService on the same socket and user store waits
        // for this one to end (and this one for it), through this lock.
        while (authLock == null)
        {
            // Opening fails with IOException while another process holds the file, so the loop
            // retries every 500 ms with no time limit.
            try
            {
                authLock = new FileStream(Path.Combine(Path.GetTempPath(), "AuthService.socket.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                await Task.Delay(500);
            }
        }

        var root = Service.Repository;
        // Deleting every UsersDb.json file, whatever its suffix, makes the service start on an
        // empty user store.
        foreach (var file in Directory.GetFiles(Path.Combine(root, "run/AuthService/windows-dev-config"), "UsersDb.json*"))
        {
            File.Delete(file);
        }

        // A socket file left by an earlier run is removed before the service starts.
        if (File.Exists(Socket))
        {
            File.Delete(Socket);
        }

        // The output is redirected and read asynchronously with no handler attached, so it is
        // drained and dropped rather than shown.
        process = Process.Start(new ProcessStartInfo("bash", ["run/start.sh", "AuthService"]) { WorkingDirectory = root, RedirectStandardOutput = true });
        process!.BeginOutputReadLine();
        var versions = new AuthRequestsProvider(NullLoggerFactory.Instance);
        // Retries the version call every 250 ms; the filter lets the exception through once five
        // minutes pass or the process exits, and the first answer returns.
        for (var wait = Stopwatch.StartNew(); ; await Task.Delay(250))
        {
            try
            {
                await versions.GetAuthServiceVersion(new DefaultHttpContext().Request);
                return;
            }
            catch (HttpRequestException) when (wait.Elapsed < TimeSpan.FromMinutes(5) && !process.HasExited)
            {
            }
        }
    }

    public Task DisposeAsync()
    {
        // Killing the whole tree stops the service as well as bash; the lock is released only
        // after the exit, so a waiting assembly starts on a free socket.
        process?.Kill(entireProcessTree: true);
        process?.WaitForExit();
        authLock?.Dispose();
        return Task.CompletedTask;
    }
}

/// <summary>
/// The client calls that other services make on AuthService, against the running service.
/// </summary>
public class ClientsTests : IClassFixture<RunningService>
{
    [Fact]
    public async Task AuthClientsAndTheBearerHandlerOfOtherServicesWork()
    {
        var provider = new AuthRequestsProvider(NullLoggerFactory.Instance);
        var context = new DefaultHttpContext();
        Assert.Equal("v1", await provider.GetAuthServiceVersion(context.Request));
        // Logs in with the default admin's Basic credentials straight over the socket, sending the
        // raw request with an empty body.
        var login = await new UnixDomainSocketRequestProvider(NullLogger<UnixDomainSocketRequestProvider>.Instance, RunningService.Socket)
            .SendAsync<LoginResponse>(HttpMethod.Post, "auth/v1/users/login", "", new HeaderDictionary { ["Authorization"] = "Basic " + Service.Credentials("defaultadmin", "no_password") });

        context.Request.Headers.Authorization = "Bearer " + login!.AccessToken;
        var profile = await provider.GetSelfUserProfileAsync(context.Request);
        Assert.Equal(("defaultadmin", UserRole.Admin, AuthenticationMode.Local), (profile!.UserId, profile.Role, profile.Type));

        // Registers the handler under the scheme name Bearer, with the provider it calls to check
        // tokens.
        var services = new ServiceCollection().AddLogging().AddSingleton<IAuthRequestsProvider>(provider);
        services.AddAuthentication().AddScheme<AuthenticationSchemeOptions, ExternalAuthenticationHandler>("Bearer", null);
        var serviceProvider = services.BuildServiceProvider();
        async Task<AuthenticateResult> Authenticate(string token)
        {
            // Each call gets its own scope and context, so no authentication state is shared
            // between the two calls.
            var request = new DefaultHttpContext { RequestServices = serviceProvider.CreateScope().ServiceProvider };
            request.Request.Headers.Authorization = "Bearer " + token;
            return await request.AuthenticateAsync("Bearer");
        }

        var result = await Authenticate(login.AccessToken);
        Assert.True(result.Principal!.IsInRole("Admin"));
        Assert.Equal("local", result.Principal.FindFirst(System.Security.Claims.ClaimTypes.AuthenticationMethod)!.Value);
        // A token the service does not know fails authentication instead of throwing.
        Assert.False((await Authenticate("unknown")).Succeeded);

        // Nothing is logged in on the OSD at this point.
        Assert.False(await new AuthLocalRequestsProvider(NullLoggerFactory.Instance).AnyOsdUserConnectedAsync());
    }
}
