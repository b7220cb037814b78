// Stand-in for the LDAP client library Novell.Directory.Ldap (not served by the registry): the
// connection members that 013_Ldap calls, handed on to System.DirectoryServices.Protocols (libldap).
// - LDAP_STANDIN_PORT, when set, replaces the port the caller names (013 fixes 636), so a test server
//   on this machine can answer.
// - Connect checks here that the server answers and, for SSL, that its certificate passes the
//   caller's callback (System.DirectoryServices.Protocols opens its socket only at the first request
//   and does not call such a callback on Linux). libldap then checks the certificate again with its
//   own trust (LDAPTLS_CACERT, /etc/ldap/ldap.conf).
// - Active Directory takes "user@domain" and "DOMAIN\user" as bind names, other servers want a DN: such
//   a name is first looked up anonymously (userPrincipalName, sAMAccountName) and the DN found is
//   bound; without one the name goes as it is.
// - Entry DNs come back as Active Directory writes them, "CN=...,OU=...,DC=..." (013 matches "^CN=");
//   OpenLDAP writes the attribute types in lower case.
// - Errors come as LdapException with the LDAP result code (80 where System.DirectoryServices.Protocols
//   gives none); search errors are raised by Next(), as is each referral not followed.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using Sds = System.DirectoryServices.Protocols;

namespace Novell.Directory.Ldap;

public class LdapConnectionOptions
{
    internal bool Ssl { get; private set; }

    internal RemoteCertificateValidationCallback? CertificateValidation { get; private set; }

    public LdapConnectionOptions UseSsl()
    {
        Ssl = true;
        return this;
    }

    public LdapConnectionOptions ConfigureRemoteCertificateValidationCallback(RemoteCertificateValidationCallback callback)
    {
        CertificateValidation = callback;
        return this;
    }
}

public class LdapSearchConstraints
{
    /// <summary>Kept for the callers: results come whole.</summary>
    public int BatchSize { get; set; }

    public bool ReferralFollowing { get; set; }

    /// <summary>Milliseconds the client waits for the results; 0 for no limit of its own.</summary>
    public int TimeLimit { get; set; }

    /// <summary>Milliseconds the server may spend on the search; 0 for no limit.</summary>
    public int ServerTimeLimit { get; set; }
}

public class LdapConnection : IDisposable
{
    public const int ScopeSub = 2;

    private const int ServerDown = 81;
    private const int SslHandshakeFailed = 113;

    private readonly LdapConnectionOptions options;
    private Sds.LdapDirectoryIdentifier? server;
    private Sds.LdapConnection? connection;

    public LdapConnection(LdapConnectionOptions options)
    {
        this.options = options;
    }

    /// <summary>The connection's defaults; each Search here brings its own.</summary>
    public LdapSearchConstraints Constraints { get; } = new();

    /// <summary>Milliseconds; 0 for the system's own limit.</summary>
    public int ConnectionTimeout { get; set; }

    public bool Bound { get; private set; }

    public void Connect(string host, int port)
    {
        if (int.TryParse(Environment.GetEnvironmentVariable("LDAP_STANDIN_PORT"), out int testPort))
        {
            port = testPort;
        }

        using (var tcp = new TcpClient())
        {
            using var timeout = new CancellationTokenSource(ConnectionTimeout > 0 ? ConnectionTimeout : Timeout.Infinite);
            try
            {
                tcp.ConnectAsync(host, port, timeout.Token).AsTask().GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is SocketException or OperationCanceledException)
            {
                throw new LdapException(ServerDown, $"Cannot connect to {host}:{port}: {e.Message}");
            }

            if (options.Ssl)
            {
                using var tls = new SslStream(tcp.GetStream(), false, options.CertificateValidation);
                try
                {
                    tls.AuthenticateAsClient(host);
                }
                catch (Exception e) when (e is AuthenticationException or IOException)
                {
                    throw new LdapException(SslHandshakeFailed, $"TLS with {host}:{port} failed: {e.Message}");
                }
            }
        }

        server = new Sds.LdapDirectoryIdentifier(host, port);
        connection = Open(Sds.AuthType.Basic);
    }

    public void Bind(string dn, string passwd)
    {
        var bound = Connected();
        string name = dn.Contains('=') ? dn : FindAccountDn(dn) ?? dn;
        Call(() => bound.Bind(new NetworkCredential(name, passwd)));
        Bound = true;
    }

    public ILdapSearchResults Search(string @base, int scope, string filter, string[] attrs, bool typesOnly, LdapSearchConstraints cons)
    {
        var searching = Connected();
        searching.SessionOptions.ReferralChasing = cons.ReferralFollowing ? Sds.ReferralChasingOptions.All : Sds.ReferralChasingOptions.None;
        var request = new Sds.SearchRequest(@base, filter, (Sds.SearchScope)scope, attrs) { TypesOnly = typesOnly };
        if (cons.ServerTimeLimit > 0)
        {
            request.TimeLimit = TimeSpan.FromMilliseconds(cons.ServerTimeLimit);
        }

        LdapException? error = null;
        Sds.SearchResponse? response = null;
        try
        {
            response = (Sds.SearchResponse)(cons.TimeLimit > 0
                ? searching.SendRequest(request, TimeSpan.FromMilliseconds(cons.TimeLimit))
                : searching.SendRequest(request));
        }
        catch (Sds.DirectoryOperationException e)
        {
            response = e.Response as Sds.SearchResponse;
            error = ToLdapException(e);
        }
        catch (Sds.LdapException e)
        {
            error = ToLdapException(e);
        }

        // Entries first, then one error for each referral not followed, then the search's own error.
        var items = new List<object>();
        if (response != null)
        {
            foreach (Sds.SearchResultEntry entry in response.Entries)
            {
                items.Add(new LdapEntry(AdStyleDn(entry.DistinguishedName), ReadAttributes(entry)));
            }

            foreach (Sds.SearchResultReference reference in response.References)
            {
                items.Add(new LdapException(10, "Referral not followed: " + string.Join<Uri>(" ", reference.Reference)));
            }
        }

        if (error != null)
        {
            items.Add(error);
        }

        return new LdapSearchResults(items);
    }

    public void Disconnect()
    {
        connection?.Dispose();
        connection = null;
        Bound = false;
    }

    public void Dispose()
    {
        Disconnect();
        GC.SuppressFinalize(this);
    }

    private static LdapException ToLdapException(Sds.DirectoryException exception) => exception switch
    {
        Sds.DirectoryOperationException e => new LdapException((int?)e.Response?.ResultCode ?? 80, e.Message),
        Sds.LdapException e => new LdapException(e.ErrorCode, e.Message),
        _ => new LdapException(80, exception.Message),
    };

    /// <summary>Active Directory writes DNs as "CN=...,OU=...,DC=..."; the callers match that.</summary>
    private static string AdStyleDn(string dn) =>
        Regex.Replace(dn, @"(^|(?<!\\),)\s*([A-Za-z][A-Za-z0-9-]*)=", m => m.Groups[1].Value + m.Groups[2].Value.ToUpperInvariant() + "=");

    private static List<LdapAttribute> ReadAttributes(Sds.SearchResultEntry entry)
    {
        var attributes = new List<LdapAttribute>();
        foreach (Sds.DirectoryAttribute attribute in entry.Attributes.Values)
        {
            attributes.Add(new LdapAttribute(attribute.Name, (string[])attribute.GetValues(typeof(string))));
        }

        return attributes;
    }

    private static void Call(Action action)
    {
        try
        {
            action();
        }
        catch (Sds.DirectoryException e)
        {
            throw ToLdapException(e);
        }
    }

    private static string EscapeFilterValue(string value) => Regex.Replace(value, @"[*()\\\0]", m => $"\\{(int)m.Value[0]:x2}");

    private Sds.LdapConnection Connected() => connection ?? throw new LdapException(ServerDown, "Not connected");

    private Sds.LdapConnection Open(Sds.AuthType authType)
    {
        var opened = new Sds.LdapConnection(server, null, authType) { AutoBind = false };
        opened.SessionOptions.ProtocolVersion = 3;
        opened.SessionOptions.SecureSocketLayer = options.Ssl;
        if (ConnectionTimeout > 0)
        {
            opened.Timeout = TimeSpan.FromMilliseconds(ConnectionTimeout);
        }

        return opened;
    }

    private string? FindAccountDn(string name)
    {
        string[] downLevel = name.Split('\\');
        string filter = downLevel.Length == 2
            ? $"(sAMAccountName={EscapeFilterValue(downLevel[1])})"
            : $"(userPrincipalName={EscapeFilterValue(name)})";
        try
        {
            using var anonymous = Open(Sds.AuthType.Anonymous);
            anonymous.Bind();
            var root = (Sds.SearchResponse)anonymous.SendRequest(new Sds.SearchRequest(string.Empty, "(objectClass=*)", Sds.SearchScope.Base, "namingContexts"));
            foreach (Sds.SearchResultEntry rootEntry in root.Entries)
            {
                foreach (string context in rootEntry.Attributes["namingContexts"]?.GetValues(typeof(string)) ?? Array.Empty<object>())
                {
                    var found = (Sds.SearchResponse)anonymous.SendRequest(new Sds.SearchRequest(context, filter, Sds.SearchScope.Subtree, "1.1"));
                    if (found.Entries.Count == 1)
                    {
                        return found.Entries[0].DistinguishedName;
                    }
                }
            }
        }
        catch (Sds.DirectoryException)
        {
            // No anonymous look-up on this server: the name goes as it is.
        }

        return null;
    }
}
