/*
 * Runs one end-to-end scenario outside the App fixture. It shells out to run/rxtx.sh, reads socket
 * paths and serials from the script's KEY=value output, and talks to each service over its socket.
 * The steps depend on their order: set the transmitter's media address and reboot it, wait for
 * discovery, allow and select the source, check that both sides see the connection and that it
 * lasts, then delete it and check that the transmitter lets go. The script's stop command runs in
 * finally, whatever failed.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace AppService.Tests;

/// <summary>
/// A receiver and a transmitter AppService, each in its own namespaces, started by run/rxtx.sh
/// (which takes AuthService's socket lock, so this waits for the other assemblies' AuthService):
/// the receiver finds the transmitter by mDNS and reaches its private API through nginx.
/// </summary>
public class ReceiverTransmitterTests
{
    [SkippableFact]
    public async Task ReceiverConnectsToTheTransmitterAndReleasesIt()
    {
        // The test skips rather than fails on hosts without the two daemons the scenario uses.
        Skip.IfNot(File.Exists("/usr/sbin/nginx") && File.Exists("/usr/sbin/avahi-daemon"), "nginx or avahi-daemon is not installed");
        // A trial unshare of network and mount namespaces that runs true; a nonzero exit skips the
        // test.
        Skip.IfNot(Run("unshare", "--net --mount true").ExitCode == 0, "namespaces cannot be created here");
        var rxtx = Path.Combine(ServiceClients.Root, "run/rxtx.sh");
        var start = Run("bash", $"{rxtx} start");
        try
        {
            // The assert sits inside try so a failed start still reaches the stop in finally.
            // Stdout and stderr, joined by Run, become the failure message.
            Assert.True(start.ExitCode == 0, start.Output);
            // Each line holding '=' is split at its first '=' only, so values may contain '='. For
            // example, "TX_SERIAL=abc" gives key TX_SERIAL and value abc. A repeated key makes
            // ToDictionary throw.
            var env = start.Output.Split('\n').Where(l => l.Contains('=')).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1].Trim());
            using var auth = Client(env["AUTH_SOCKET"], "auth/v1/users/");
            // Factory initialisation runs only when the firstlogin answer contains "true", so a
            // user store already set up by an earlier run is reused.
            if ((await auth.GetStringAsync("firstlogin")).Contains("true"))
            {
                auth.DefaultRequestHeaders.Authorization = ServiceClients.Basic("defaultadmin", "no_password");
                Assert.True((await auth.PostAsJsonAsync("factoryinit", ServiceClients.NewUser("admin", "Admin"))).IsSuccessStatusCode);
            }

            // The same admin token goes to both devices' clients.
            string token = await ServiceClients.Login(auth, "admin");
            using var rx = Client(env["RX_SOCKET"], "app/v1/device/", token);
            using var tx = Client(env["TX_SOCKET"], "app/v1/device/", token);

            // The transmitter's board sends from the static address of its media port, which it
            // takes at start.
            var media = new { name = "SFP1 Media", connectorId = "SFP1", mtu = 1500, ipv4 = new { addressAssignmentMethod = "Manual", address = "198.51.100.11", netMask = "255.255.255.0", gateway = "" }, ipv6 = new { addressAssignmentMethod = "Automatic" } };
            // The space in the interface name "SFP1 Media" is escaped as %20 in the path.
            Assert.True((await tx.PutAsJsonAsync("settings/network/SFP1/SFP1%20Media", media)).IsSuccessStatusCode);
            // The reboot must exit 0 before polling starts, because discovery below waits on the
            // rebooted transmitter.
            Assert.Equal(0, Run("bash", $"{rxtx} reboot tx").ExitCode);

            // Every 500 ms the raw JSON text is searched for the transmitter's serial. The loop
            // fails once a minute has passed.
            for (var wait = Stopwatch.StartNew(); !(await rx.GetStringAsync("info/sources")).Contains(env["TX_SERIAL"]); await Task.Delay(500))
            {
                Assert.True(wait.Elapsed < TimeSpan.FromMinutes(1), "the receiver did not discover the transmitter");
            }

            // The source is allowed first, then selected with connection type Auto.
            Assert.True((await rx.PutAsJsonAsync($"settings/sources/{env["TX_SERIAL"]}", new { sourceId = env["TX_SERIAL"], isAllowed = true })).IsSuccessStatusCode);
            var connect = await rx.PutAsJsonAsync("settings/connection", new { connectionType = "Auto", autoSource = new { sourceId = env["TX_SERIAL"] } });
            // The response body becomes the failure message, so a refused connection shows its
            // cause.
            Assert.True(connect.IsSuccessStatusCode, await connect.Content.ReadAsStringAsync());
            Assert.Contains(env["TX_SERIAL"], await rx.GetStringAsync("status/connectedDevices"));
            Assert.Contains(env["RX_SERIAL"], await tx.GetStringAsync("status/connectedDevices"));

            // The heartbeats keep it: it stands throughout two of them.
            for (var held = Stopwatch.StartNew(); held.Elapsed < TimeSpan.FromSeconds(12); await Task.Delay(250))
            {
                // Checked every 250 ms until 12 seconds have passed.
                Assert.Contains(env["RX_SERIAL"], await tx.GetStringAsync("status/connectedDevices"));
            }

            // The receiver's USB stream stays connected to the transmitter's.
            Assert.Contains("\"streamConnectionStatus\":\"Connected\"", await rx.GetStringAsync("status/streams/usb/0"));

            // Deleting the receiver's connection setting must remove the receiver from the
            // transmitter's list at once, since no wait comes before the check.
            Assert.True((await rx.DeleteAsync("settings/connection")).IsSuccessStatusCode);
            Assert.DoesNotContain(env["RX_SERIAL"], await tx.GetStringAsync("status/connectedDevices"));
        }
        finally
        {
            Run("bash", $"{rxtx} stop");
        }
    }

    /// <summary>
    /// Every connection this client opens dials the given socket. The localhost host in BaseAddress
    /// only fills the request line. The path prefix ends in '/' so relative paths append to it.
    /// </summary>
    private static HttpClient Client(string socket, string path, string? token = null) =>
        new(new SocketsHttpHandler { ConnectCallback = (_, cancel) => ServiceClients.Connect(socket, cancel) })
        {
            BaseAddress = new Uri("http://localhost/" + path),
            Timeout = TimeSpan.FromSeconds(60),
            DefaultRequestHeaders = { Authorization = token == null ? null : new AuthenticationHeaderValue("Bearer", token) },
        };

    /// <summary>
    /// Stderr is read asynchronously while stdout is read to its end, so neither pipe can fill and
    /// stall the child. Output joins them, stdout first.
    /// </summary>
    private static (int ExitCode, string Output) Run(string file, string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true })!;
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output + error.Result);
    }
}
