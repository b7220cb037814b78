/*
 * Drives AuthService over HTTP, one test per job, each on a host from Service.Start that the test
 * disposes at its end. Anonymous calls use CreateClient, and signed-in calls use clients from As,
 * which sends a scheme and credential with every request, from Login, or from FirstAdmin. After
 * FirstAdmin, the account admin with Service.AdminPassword is the only admin and defaultadmin can
 * no longer sign in. Users made with Service.NewUser sign in with Service.AdminPassword, as bob's
 * logins show. Monitoring is checked through a SignalR client carried over the test server's own
 * handler.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace AuthService.Tests;

/// <summary>
/// The jobs of AuthService through its controllers, each on a fresh service.
/// </summary>
public class ServiceJobsTests
{
    /// <summary>
    /// No client here carries credentials, so each of these routes has to answer without
    /// authentication.
    /// </summary>
    [Fact]
    public async Task VersionsPathsAndAuthenticationModesAreAnonymous()
    {
        using var service = Service.Start();
        var client = service.CreateClient();

        // Compared as exact text, so the JSON must list only v1 and carry no whitespace.
        Assert.Equal("[\"v1\"]", await client.GetStringAsync("auth"));
        Assert.Equal("v1", (await (await client.GetAsync("auth/apiversion")).Json()).GetProperty("majorVersion").GetString());
        Assert.Contains("\"auth/v1/users/login\"", await client.GetStringAsync("auth/v1"));
        // Exact text again: the modes must come in this order, Local before Ldap.
        Assert.Equal("[\"Local\",\"Ldap\"]", await client.GetStringAsync("auth/v1/users"));
    }

    [Fact]
    public async Task FirstLoginReplacesTheDefaultAdminOnce()
    {
        using var service = Service.Start();
        var client = service.CreateClient();
        // Reports true while the default admin has not yet been replaced.
        Assert.Equal("true", await client.GetStringAsync("auth/v1/users/firstlogin"));

        // Replaces defaultadmin with the admin account; every later call in this test depends on
        // that having happened.
        var admin = await service.FirstAdmin();

        // The name defaultadmin is refused with 409 even though that account can no longer sign
        // in.
        Assert.Equal(HttpStatusCode.Conflict, (await admin.PostAsJsonAsync("auth/v1/users/local", Service.NewUser("defaultadmin", "User"))).StatusCode);
        Assert.Equal("false", await client.GetStringAsync("auth/v1/users/firstlogin"));
        var defaultAdminLogin = await service.As("Basic", Service.Credentials("defaultadmin", "no_password")).PostAsync("auth/v1/users/login", null);
        // The old default credentials are refused with 401 once the first login is done.
        Assert.Equal(HttpStatusCode.Unauthorized, defaultAdminLogin.StatusCode);
        // Single throws unless the header appears exactly once, so the service must send code 6
        // one time only.
        Assert.Equal("6", defaultAdminLogin.Headers.GetValues("Internal-Error-Code").Single());
        var secondInit = await service.As("Basic", Service.Credentials("admin", Service.AdminPassword))
            .PostAsJsonAsync("auth/v1/users/factoryinit", Service.NewUser("other", "Admin"));
        // A second factory initialisation is refused with 401 even with valid admin credentials,
        // so the replacement happens only once.
        Assert.Equal(HttpStatusCode.Unauthorized, secondInit.StatusCode);
    }

    [Fact]
    public async Task LoginGivesATokenThatLogoutRevokes()
    {
        using var service = Service.Start();
        // Before any first-login step, defaultadmin with its default password can still sign in
        // through Basic authentication.
        var login = await (await service.As("Basic", Service.Credentials("defaultadmin", "no_password")).PostAsync("auth/v1/users/login", null)).Json();
        Assert.Equal(("Local", "Admin"), (login.GetProperty("authenticationMode").GetString(), login.GetProperty("role").GetString()));
        // The token lifetime in seconds must be positive and at most one hour.
        Assert.InRange(login.GetProperty("expirationIn").GetInt32(), 1, 3600);
        // Reuses the returned access token as a bearer credential for the calls below.
        var user = service.As("Bearer", login.GetProperty("accessToken").GetString()!);

        var self = await (await user.GetAsync("auth/v1/users/self")).Json();
        Assert.Equal(("defaultadmin", "Admin", "Local"), (self.GetProperty("userId").GetString(), self.GetProperty("role").GetString(), self.GetProperty("type").GetString()));
        Assert.Equal(HttpStatusCode.NoContent, (await user.PostAsync("auth/v1/users/self/logout", null)).StatusCode);
        // The same token now gets 401, so logout revokes it at the server instead of leaving it
        // valid until it expires.
        Assert.Equal(HttpStatusCode.Unauthorized, (await user.GetAsync("auth/v1/users/self")).StatusCode);
    }

    [Fact]
    public async Task AnAdminManagesLocalUsers()
    {
        using var service = Service.Start();
        var admin = await service.FirstAdmin();

        // This hand-built body is rejected with 400, while the body Service.NewUser builds for the
        // same name is accepted on the next call.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync("auth/v1/users/local", new { username = "bob", password = "password12", firstName = "Bob", lastName = "Last", role = "User" })).StatusCode);
        Assert.Equal(HttpStatusCode.Created, (await admin.PostAsJsonAsync("auth/v1/users/local", Service.NewUser("bob", "User"))).StatusCode);
        var list = await (await admin.GetAsync("auth/v1/users/local")).Json();
        // Order sorts the names so the check holds whatever order the service lists users in; only
        // admin remains beside bob, since defaultadmin was replaced.
        Assert.Equal(["admin", "bob"], list.EnumerateArray().Select(u => u.GetProperty("username").GetString()).Order());
        // Three update routes are used: whole profile, names only and role only; the read below
        // must show the last names and role written, Bobby Smyth and Admin.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("auth/v1/users/local/bob", new { firstName = "Robert", lastName = "Smith", role = "User" })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("auth/v1/users/local/bob/names", new { firstName = "Bobby", lastName = "Smyth" })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("auth/v1/users/local/bob/role", new { role = "Admin" })).StatusCode);
        var bob = await (await admin.GetAsync("auth/v1/users/local/bob")).Json();
        Assert.Equal(("Bobby", "Smyth", "Admin"), (bob.GetProperty("firstName").GetString(), bob.GetProperty("lastName").GetString(), bob.GetProperty("role").GetString()));
        // An admin may set another user's password without giving the old one, unlike the
        // self-service change in the next test.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync("auth/v1/users/local/bob/password", new { newPassword = "N3w-Passw0rd!" })).StatusCode);
        // Signing in with the new password shows the change took effect.
        await service.Login("bob", "N3w-Passw0rd!");
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync("auth/v1/users/local/bob")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("auth/v1/users/local/bob")).StatusCode);
    }

    [Fact]
    public async Task AUserSeesAndChangesOnlyItsOwnAccount()
    {
        using var service = Service.Start();
        var admin = await service.FirstAdmin();
        await admin.PostAsJsonAsync("auth/v1/users/local", Service.NewUser("bob", "User"));
        // Bob's password is Service.AdminPassword because that is the one Service.NewUser gives
        // new users.
        var bob = await service.Login("bob", Service.AdminPassword);

        Assert.Equal("User", (await (await bob.GetAsync("auth/v1/users/self")).Json()).GetProperty("role").GetString());
        // A user may read its own record, but, as the calls below show, no other record and not
        // the list.
        Assert.Equal(HttpStatusCode.OK, (await bob.GetAsync("auth/v1/users/local/bob")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await bob.GetAsync("auth/v1/users/local/admin")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await bob.GetAsync("auth/v1/users/local")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await bob.PutAsJsonAsync("auth/v1/users/local/admin/password", new { newPassword = "N3w-Passw0rd!" })).StatusCode);
        // A wrong old password gives 409 rather than 401 or 403; the right one on the next call
        // gives 204.
        Assert.Equal(HttpStatusCode.Conflict, (await bob.PutAsJsonAsync("auth/v1/users/local/bob/password", new { oldPassword = "Wr0ng-Passw0rd", newPassword = "N3w-Passw0rd!" })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await bob.PutAsJsonAsync("auth/v1/users/local/bob/password", new { oldPassword = Service.AdminPassword, newPassword = "N3w-Passw0rd!" })).StatusCode);
    }

    [Fact]
    public async Task AnAdminCannotRemoveOrDemoteItself()
    {
        using var service = Service.Start();
        var admin = await service.FirstAdmin();

        // An admin may not delete itself or lower its own role, whether through the role route or
        // the whole-profile update; each attempt gives 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.DeleteAsync("auth/v1/users/local/admin")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.PutAsJsonAsync("auth/v1/users/local/admin/role", new { role = "User" })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.PutAsJsonAsync("auth/v1/users/local/admin", new { firstName = "First", lastName = "Last", role = "User" })).StatusCode);
    }

    [Fact]
    public async Task DeletingAUserRevokesItsTokens()
    {
        using var service = Service.Start();
        var admin = await service.FirstAdmin();
        await admin.PostAsJsonAsync("auth/v1/users/local", Service.NewUser("bob", "User"));
        var bob = await service.Login("bob", Service.AdminPassword);

        // Only the admin acts here; bob's token is never logged out.
        await admin.DeleteAsync("auth/v1/users/local/bob");

        // Deleting the account revokes the tokens it already holds.
        Assert.Equal(HttpStatusCode.Unauthorized, (await bob.GetAsync("auth/v1/users/self")).StatusCode);
    }

    [Fact]
    public async Task AnyOsdUserConnectedFollowsLoginsFromThisMachine()
    {
        using var service = Service.Start();
        var client = service.CreateClient();
        // This route sits outside the versioned auth paths and is called anonymously.
        Assert.Equal("false", await client.GetStringAsync("auth_local/users/anyOsdUserConnected"));
        var remote = await service.Login("defaultadmin", "no_password");
        // A sign-in without a forwarded address does not count as one from this machine.
        Assert.Equal("false", await client.GetStringAsync("auth_local/users/anyOsdUserConnected"));

        var osdLogin = service.As("Basic", Service.Credentials("defaultadmin", "no_password"));
        osdLogin.DefaultRequestHeaders.Add("X-Forwarded-For", "127.0.0.1");
        await osdLogin.PostAsync("auth/v1/users/login", null);
        Assert.Equal("true", await client.GetStringAsync("auth_local/users/anyOsdUserConnected"));
        await remote.PostAsync("auth/v1/users/self/logout", null);
        Assert.Equal("false", await client.GetStringAsync("auth_local/users/anyOsdUserConnected"));
    }

    [Fact]
    public async Task MonitoringHubPushesUserChanges()
    {
        using var service = Service.Start();
        var admin = await service.FirstAdmin();
        // Completed by the greeting the hub sends as a plain string once the connection is set up.
        var connected = new TaskCompletionSource();
        // Completed with the raw JSON of the first non-string message.
        var update = new TaskCompletionSource<string>();
        await using var hub = new HubConnectionBuilder()
            .WithUrl(new Uri(service.Server.BaseAddress, "auth/ws/monitoring/v1"), options =>
            {
                // Routes every hub request through the in-memory test server instead of a network
                // socket.
                options.HttpMessageHandlerFactory = _ => service.Server.CreateHandler();
                // Long polling runs over plain HTTP requests, which the test server's handler can
                // carry.
                options.Transports = HttpTransportType.LongPolling;
                // Read at connect time, so it picks up the bearer token of the client FirstAdmin
                // returned.
                options.AccessTokenProvider = () => Task.FromResult(admin.DefaultRequestHeaders.Authorization!.Parameter);
            })
            .Build();
        hub.On<JsonElement>("monitoring", message =>
        {
            // A string payload is the greeting; TrySetResult in both branches ignores any message
            // after the first of its kind instead of throwing.
            if (message.ValueKind == JsonValueKind.String)
            {
                connected.TrySetResult();
            }
            else
            {
                update.TrySetResult(message.GetRawText());
            }
        });
        await hub.StartAsync();
        // Waiting for the greeting makes sure the connection is live before the change is made, so
        // the update is not pushed before this client listens.
        await connected.Task.WaitAsync(TimeSpan.FromSeconds(10));

        await admin.PostAsJsonAsync("auth/v1/users/local", Service.NewUser("bob", "User"));

        // WaitAsync throws a TimeoutException after 10 s, which fails the test if no update
        // arrives.
        var message = await update.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Contains("auth.user.local", message);
        // The message must name the key auth.user.local and carry bob's name as a quoted JSON
        // string.
        Assert.Contains("\"bob\"", message);
    }
}
