/*
 * Tests the LDAP account endpoints of an in-process AuthService against a test directory server,
 * each test on a fresh service and user store created by Service.Start. Every test is skipped when
 * the port variable is unset, and each first replaces the default admin to get an admin client.
 * The tests create a connection token from a directory account, add accounts with it, log in with
 * the ldap scheme, and check the failure codes and the login fallback when the server cannot be
 * reached.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace AuthService.Tests;

/// <summary>
/// The LDAP jobs against the throwaway slapd of .ci/slapd.sh (accounts alice and bob @localhost,
/// alice in the group Admins), which exports LDAP_STANDIN_PORT.
/// </summary>
public class LdapJobsTests
{
    private const string PortVariable = "LDAP_STANDIN_PORT";
    /// <summary>
    /// Read once when the class is first used, so changing the variable inside a test does not turn
    /// skipping on or off.
    /// </summary>
    private static readonly bool ServerStarted = Environment.GetEnvironmentVariable(PortVariable) != null;

    [SkippableFact]
    public async Task LdapAccountsAreAddedChangedAndLogIn()
    {
        Skip.IfNot(ServerStarted, "slapd not started (.ci/slapd.sh)");
        // Disposing the factory at the end of the test shuts the in-process service down.
        using var service = Service.Start();
        var admin = await service.FirstAdmin();

        var connection = await admin.PostAsJsonAsync("auth/v1/users/ldap/serverconnection", new { username = "bob@localhost", password = "Bob-Secret1" });
        // The token stands for an open connection to the directory and is passed with each add
        // request.
        var ldapToken = (await connection.Json()).GetProperty("ldapConnectionToken").GetString();
        // The group grants Admin to its members; alice gets that role through it further down.
        Assert.Equal(HttpStatusCode.Created, (await admin.PostAsJsonAsync("auth/v1/users/ldap", new { accountId = "Admins@localhost", accountType = "Group", role = "Admin", ldapToken })).StatusCode);
        var bob = await (await admin.PostAsJsonAsync("auth/v1/users/ldap", new { accountId = "bob@localhost", accountType = "User", role = "User", ldapToken })).Json();
        // The names come from the directory entry, not from the request.
        Assert.Equal(("Bob", "Jones"), (bob.GetProperty("firstName").GetString(), bob.GetProperty("lastName").GetString()));
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"auth/v1/users/ldap/serverconnection/{ldapToken}")).StatusCode);
        // Deleting the same token twice gives 404, so a token is gone once deleted.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync($"auth/v1/users/ldap/serverconnection/{ldapToken}")).StatusCode);

        // Two accounts: the Admins group and bob.
        Assert.Equal(2, (await (await admin.GetAsync("auth/v1/users/ldap")).Json()).GetArrayLength());
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("auth/v1/users/ldap/bob@localhost/role", new { role = "Admin" })).StatusCode);
        Assert.Equal("Admin", (await (await admin.GetAsync("auth/v1/users/ldap/bob@localhost")).Json()).GetProperty("role").GetString());

        // alice was never added herself, yet logs in through her membership of the added group.
        var alice = await service.Login("alice@localhost", "Alice-Secret1", "ldap");
        var self = await (await alice.GetAsync("auth/v1/users/self")).Json();
        Assert.Equal(("alice@localhost", "Admin", "Ldap"), (self.GetProperty("userId").GetString(), self.GetProperty("role").GetString(), self.GetProperty("type").GetString()));
        // Removing the group makes alice's already issued token answer 401 on the next request.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync("auth/v1/users/ldap/Admins@localhost")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await alice.GetAsync("auth/v1/users/self")).StatusCode);
    }

    [SkippableFact]
    public async Task LdapFailuresAnswerAsTheCodeSays()
    {
        Skip.IfNot(ServerStarted, "slapd not started (.ci/slapd.sh)");
        using var service = Service.Start();
        var admin = await service.FirstAdmin();

        var wrongPassword = await admin.PostAsJsonAsync("auth/v1/users/ldap/serverconnection", new { username = "bob@localhost", password = "wrong" });
        // A wrong directory password is answered with 424, and the directory's result code is
        // carried as the string "401".
        Assert.Equal((HttpStatusCode.FailedDependency, "401"), (wrongPassword.StatusCode, (await wrongPassword.Json()).GetProperty("code").GetString()));
        var ldapToken = (await (await admin.PostAsJsonAsync("auth/v1/users/ldap/serverconnection", new { username = "bob@localhost", password = "Bob-Secret1" })).Json()).GetProperty("ldapConnectionToken").GetString();
        // A group the directory does not have gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PostAsJsonAsync("auth/v1/users/ldap", new { accountId = "Nobody@localhost", accountType = "Group", role = "Admin", ldapToken })).StatusCode);
        // On this fresh service no account covers alice, so her correct directory password still
        // gives 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await service.As("ldap", Service.Credentials("alice@localhost", "Alice-Secret1")).PostAsync("auth/v1/users/login", null)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await service.As("ldap", Service.Credentials("bob@localhost", "wrong")).PostAsync("auth/v1/users/login", null)).StatusCode);
    }

    [SkippableFact]
    public async Task LdapLoginFallsBackToTheCachedPasswordWhenTheServerIsDown()
    {
        Skip.IfNot(ServerStarted, "slapd not started (.ci/slapd.sh)");
        using var service = Service.Start();
        var admin = await service.FirstAdmin();
        var ldapToken = (await (await admin.PostAsJsonAsync("auth/v1/users/ldap/serverconnection", new { username = "bob@localhost", password = "Bob-Secret1" })).Json()).GetProperty("ldapConnectionToken").GetString();
        await admin.PostAsJsonAsync("auth/v1/users/ldap", new { accountId = "bob@localhost", accountType = "User", role = "User", ldapToken });
        // A first successful login while the server is reachable; Login asserts 200.
        await service.Login("bob@localhost", "Bob-Secret1", "ldap");

        var port = Environment.GetEnvironmentVariable(PortVariable);
        // Port 1 leaves the service with no server to reach; the test relies on the service, which
        // runs in this process, reading the changed variable.
        Environment.SetEnvironmentVariable(PortVariable, "1");
        try
        {
            // Still 200 with the right password, from what the earlier login stored.
            await service.Login("bob@localhost", "Bob-Secret1", "ldap");
            // A wrong password is still refused while the server cannot be reached.
            Assert.Equal(HttpStatusCode.Unauthorized, (await service.As("ldap", Service.Credentials("bob@localhost", "wrong")).PostAsync("auth/v1/users/login", null)).StatusCode);
        }
        finally
        {
            // Restored in finally so later tests reach the server again.
            Environment.SetEnvironmentVariable(PortVariable, port);
        }
    }
}
