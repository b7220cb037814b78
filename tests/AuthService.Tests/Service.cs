using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

// The in-process services and the one started on the real socket share the socket path and the
// working folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AuthService.Tests;

/// <summary>
/// AuthService as Program.Main builds it, in this process, on a fresh user store: Program takes
/// windows-dev-config under the working folder as its config directory.
/// </summary>
public static class Service
{
    public const string AdminPassword = "Adm1n-Passw0rd";
    private static readonly string WorkingFolder = Path.Combine(Path.GetTempPath(), $"authservice-tests-{Environment.ProcessId}");

    public static readonly string Repository = FindRepository(AppContext.BaseDirectory);

    public static WebApplicationFactory<Program> Start()
    {
        // The factory looks for its content root from the working folder, which is changed below.
        Environment.SetEnvironmentVariable("ASPNETCORE_TEST_CONTENTROOT_AUTHSERVICE", Path.Combine(Repository, "003_Org"));
        var configDirectory = Path.Combine(WorkingFolder, "windows-dev-config");
        if (Directory.Exists(configDirectory))
        {
            Directory.Delete(configDirectory, true);
        }

        Directory.CreateDirectory(configDirectory);
        Directory.SetCurrentDirectory(WorkingFolder);
        return new WebApplicationFactory<Program>();
    }

    private static string FindRepository(string folder) =>
        File.Exists(Path.Combine(folder, "AVDevice.slnx")) ? folder : FindRepository(Path.GetDirectoryName(folder)!);

    public static string Credentials(string user, string password) =>
        Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}"));

    public static HttpClient As(this WebApplicationFactory<Program> service, string scheme, string parameter)
    {
        var client = service.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme, parameter);
        return client;
    }

    public static async Task<JsonElement> Json(this HttpResponseMessage response) =>
        await response.Content.ReadFromJsonAsync<JsonElement>();

    /// <summary>Logs in (Basic or ldap) and returns a client using the Bearer token.</summary>
    public static async Task<HttpClient> Login(this WebApplicationFactory<Program> service, string user, string password, string scheme = "Basic")
    {
        var response = await service.As(scheme, Credentials(user, password)).PostAsync("auth/v1/users/login", null);
        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        return service.As("Bearer", (await response.Json()).GetProperty("accessToken").GetString()!);
    }

    /// <summary>Replaces the default admin with "admin" and logs it in.</summary>
    public static async Task<HttpClient> FirstAdmin(this WebApplicationFactory<Program> service)
    {
        var response = await service.As("Basic", Credentials("defaultadmin", "no_password"))
            .PostAsJsonAsync("auth/v1/users/factoryinit", NewUser("admin", "Admin"));
        Assert.Equal(System.Net.HttpStatusCode.Created, response.StatusCode);
        return await service.Login("admin", AdminPassword);
    }

    public static object NewUser(string username, string role) =>
        new { username, password = AdminPassword, firstName = "First", lastName = "Last", role };
}
