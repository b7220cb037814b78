/*
 * Checks LdapHelper and LdapLimitedTimeConnectionStore against a live LDAP server that the helper
 * finds through LDAP_STANDIN_PORT, and skips those tests when the variable is absent. Two more
 * tests need no server. ConnectThroughPort points the helper for one call at a closed port, or at
 * a local TLS listener with a self-signed certificate, and restores the variable afterwards. Roles
 * come from a Verifier that maps account or group names to roles.
 */
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Ldap;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Ldap.Tests;

/// <summary>
/// 013's LDAP jobs against the throwaway slapd of .ci/slapd.sh, which exports LDAP_STANDIN_PORT
/// (accounts alice and bob @localhost; alice is in the group Admins).
/// </summary>
public class LdapHelperTests
{
    private const string PortVariable = "LDAP_STANDIN_PORT";

    /// <summary>
    /// Read once when the class is first used, so later changes made by ConnectThroughPort do not
    /// affect it.
    /// </summary>
    private static readonly bool ServerStarted = Environment.GetEnvironmentVariable(PortVariable) != null;

    [SkippableFact]
    public void Authenticate_BindsAndReadsNamesAndGroupRoles()
    {
        Skip.IfNot(ServerStarted, "slapd not started (.ci/slapd.sh)");

        // The default Verifier knows only the group Admins@localhost, so alice's Admin role has to
        // come through her group.
        var error = NewHelper().Authenticate("alice@localhost", "Alice-Secret1", new Verifier(), out var response);

        Assert.Equal(LdapError.None, error);
        Assert.True(response!.IsAuthenticated);
        var profile = response.Profile;
        Assert.Equal("alice@localhost", profile.ExactUserName);
        Assert.Equal(("Alice", "Smith"), (profile.GivenName, profile.Surname));
        Assert.Equal(new[] { "Admin" }, profile.Roles);
        // Criteria names the entry that granted the role, here the group, and UserGroups maps that
        // group to its role.
        Assert.Equal("Admins@localhost", profile.Criteria);
        Assert.Equal(new Dictionary<string, string> { ["Admins@localhost"] = "Admin" }, profile.UserGroups);
    }

    [SkippableFact]
    public void Authenticate_RoleOfTheUserItselfWinsOverItsGroups()
    {
        Skip.IfNot(ServerStarted, "slapd not started (.ci/slapd.sh)");

        // With an entry for alice herself, her own role User is taken, Criteria becomes her name
        // and no group is reported.
        NewHelper().Authenticate("alice@localhost", "Alice-Secret1", new Verifier { ["alice@localhost"] = "User" }, out var response);

        Assert.Equal(new[] { "User" }, response!.Profile.Roles);
        Assert.Equal("alice@localhost", response.Profile.Criteria);
        Assert.Empty(response.Profile.UserGroups);
    }

    [SkippableFact]
    public void StoredConnection_FindsUsersAndGroupsUntilRemoved()
    {
        Skip.IfNot(ServerStarted, "slapd not started (.ci/slapd.sh)");
        using var store = new LdapLimitedTimeConnectionStore(NullLogger<LdapLimitedTimeConnectionStore>.Instance, NewHelper());

        // The token names a connection kept until the expiry one minute ahead; it stays valid for
        // the calls below until it is removed.
        Assert.Equal(LdapError.None, store.CreateConnectionToServer("bob@localhost", "Bob-Secret1", DateTimeOffset.UtcNow.AddMinutes(1), out var token));
        Assert.Equal(LdapError.None, store.ObtainConnection(token!, out var connection));

        // The stored connection, bound as bob, can look up another account's names.
        Assert.Equal(LdapError.None, connection!.GetUserProfileInformation("alice@localhost", out var firstName, out var lastName));
        Assert.Equal(("Alice", "Smith"), (firstName, lastName));
        Assert.Equal(LdapError.Failure, connection.GetUserProfileInformation("carol@localhost", out _, out _));
        Assert.Equal(LdapError.None, connection.ValidateGroupName("Admins@localhost"));
        // An account name is not accepted as a group.
        Assert.Equal(LdapError.Failure, connection.ValidateGroupName("bob@localhost"));

        // Release hands the connection back. Only RemoveConnection drops the token, after which
        // ObtainConnection reports TokenNotFound.
        Assert.Equal(LdapError.None, store.ReleaseConnection(token!));
        Assert.Equal(LdapError.None, store.RemoveConnection(token!));
        Assert.Equal(LdapError.TokenNotFound, store.ObtainConnection(token!, out _));
    }

    [SkippableFact]
    public void WrongPassword_IsABindingErrorWithoutResponse()
    {
        Skip.IfNot(ServerStarted, "slapd not started (.ci/slapd.sh)");

        var error = NewHelper().Authenticate("alice@localhost", "Wrong-Secret1", new Verifier(), out var response);

        Assert.Equal(LdapError.ServerBindingError, error);
        // A failed bind returns no response object at all.
        Assert.Null(response);
    }

    [Fact]
    public void UnreachableServer_IsAConnectionError()
    {
        // Port 0 lets the system pick a free port; stopping the listener leaves nothing listening
        // there, so the connect is refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        Assert.Equal(LdapError.ServerConnectionError, ConnectThroughPort(closedPort));
    }

    [Fact]
    public async Task UntrustedServerCertificate_IsACertificateError()
    {
        using var key = RSA.Create(2048);
        // Valid from a day ago to a day ahead, so the certificate's dates are not the reason the
        // check fails.
        using var certificate = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Accepts one client and answers its TLS handshake; ContinueWith swallows the handshake's
        // exception.
        var server = Task.Run(async () =>
        {
            using var client = await listener.AcceptTcpClientAsync();
            using var tls = new SslStream(client.GetStream());
            // The client drops the handshake; how the server side ends does not matter.
            await tls.AuthenticateAsServerAsync(certificate).ContinueWith(_ => { });
        });

        Assert.Equal(LdapError.CertificateValidationFailed, ConnectThroughPort(((IPEndPoint)listener.LocalEndpoint).Port));
        // Waits for the server task so it ends before the listener stops, and fails the test after
        // 10 s.
        await server.WaitAsync(TimeSpan.FromSeconds(10));
        listener.Stop();
    }

    /// <summary>ConnectToServer for alice@localhost with the stand-in pointed at another port.</summary>
    private static LdapError ConnectThroughPort(int port)
    {
        // The original value is restored in finally even when the call throws; a null original is
        // restored by removing the variable.
        string? serverPort = Environment.GetEnvironmentVariable(PortVariable);
        Environment.SetEnvironmentVariable(PortVariable, port.ToString());
        try
        {
            var error = NewHelper().ConnectToServer("alice@localhost", "Alice-Secret1", out var connection);
            // A failed connect must not return a connection.
            Assert.Null(connection);
            return error;
        }
        finally
        {
            Environment.SetEnvironmentVariable(PortVariable, serverPort);
        }
    }

    private static LdapHelper NewHelper() => new(NullLogger<LdapHelper>.Instance);

    /// <summary>Roles by account name, as AuthService's verifier finds them among its LDAP accounts.</summary>
    private sealed class Verifier : Dictionary<string, string>, IRolesAndPermissionsVerifier
    {
        /// <summary>
        /// Case-insensitive keys, so lookups match account and group names in any case.
        /// </summary>
        public Verifier()
            : base(StringComparer.OrdinalIgnoreCase)
        {
            this["Admins@localhost"] = "Admin";
        }

        /// <summary>
        /// Searching goes on until Admin is among the roles found.
        /// </summary>
        public bool IsVerificationStillNeeded(IEnumerable<string> rolesFound) => !rolesFound.Contains("Admin");

        /// <summary>
        /// At most one role per name, and never any permissions.
        /// </summary>
        public (IEnumerable<string> rolesFound, IEnumerable<string> permissionsFound) GetUserRepoADRolesAndPermission(string username) =>
            (TryGetValue(username, out var role) ? new[] { role } : Array.Empty<string>(), Array.Empty<string>());
    }
}
