using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// What the fixtures that run a service behind the real AuthService share: the repository root,
/// the users they make and log in, connections over a Unix socket, and the socket locks.
/// </summary>
internal static class ServiceClients
{
    public const string Password = "Adm1n-Passw0rd";
    public static readonly string Root = FindRoot();

    internal static async Task<string> Login(HttpClient authClient, string user)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, "login") { Headers = { Authorization = Basic(user, Password) } };
        var response = await authClient.SendAsync(request);
        return (await response.Content.ReadFromJsonAsync<System.Text.Json.JsonElement>()).GetProperty("accessToken").GetString()!;
    }

    internal static object NewUser(string username, string role) =>
        new { username, password = Password, firstName = "First", lastName = "Last", role };

    internal static AuthenticationHeaderValue Basic(string user, string password) =>
        new("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}")));

    internal static async ValueTask<Stream> Connect(string socketPath, CancellationToken token)
    {
        var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
        try
        {
            await socket.ConnectAsync(new UnixDomainSocketEndPoint(socketPath), token);
            return new NetworkStream(socket, true);
        }
        catch
        {
            socket.Dispose();
            throw;
        }
    }

    /// <summary>Waits for the lock file <paramref name="name"/> in the temporary folder, held while the stream is open.</summary>
    internal static FileStream Lock(string name)
    {
        while (true)
        {
            try
            {
                return new FileStream(Path.Combine(Path.GetTempPath(), name), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                Thread.Sleep(500);
            }
        }
    }

    private static string FindRoot()
    {
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "AVDevice.slnx")))
        {
            root = Path.GetDirectoryName(root)!;
        }

        return root;
    }
}
