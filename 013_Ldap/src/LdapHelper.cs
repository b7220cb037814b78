namespace Ldap;

using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

using Microsoft.Extensions.Logging;

using Novell.Directory.Ldap;

/// <summary>
/// Helper class to connect and interact with LDAP
/// </summary>
public class LdapHelper : ILdapHelper
{
  // Constants
  private const int InvalidCredentials = 49;
  /// <summary>
  /// These codes are compared against LdapException.ResultCode when a bind fails; they only choose
  /// the log message, never the returned error.
  /// </summary>
  private const int SSLHandshakeFailed = 113;
  private const int CertificateAuthorityNotTrusted = 91;
  private const int LdapServerUnavailable = 81;
  private const int SecuredDomainPort = 636;
  private readonly ILogger logger;

  // Fields
  private readonly object serverAddressInErrorSyncLock = new();

  /// <summary>
  /// Last connection error recorded for each server address.
  /// </summary>
  private readonly Dictionary<IPAddress, LdapError> errorByServerAddresses = new Dictionary<IPAddress, LdapError>();

  /// <summary>
  /// Base constructor
  /// </summary>
  /// <param name="logger">An instance of logger object</param>
  public LdapHelper(ILogger<LdapHelper> logger)
  {
    this.logger = logger;
  }

  /// <summary>
  /// Attempt to verify the user's credential against the LDAP server
  /// </summary>
  /// <param name="userName">User name of format 'account@domain' to connect with</param>
  /// <param name="password">Password associated to the user name</param>
  /// <param name="ldapConnection">LDAP connection authenticated with the user account</param>
  /// <returns>
  /// Operation result.
  /// </returns>
  public LdapError ConnectToServer(string userName, string password, out LdapConnection? ldapConnection)
  {
    ldapConnection = null;

    if (!LdapUtils.IsDomainUser(userName))
    {
      return LdapError.AccountNameNotExpectedFormat;
    }

    // A user name that passes the format check can still yield an empty domain fragment, which is
    // rejected before any DNS lookup.
    string domainName = LdapUtils.DomainNameFragment(userName);
    if (string.IsNullOrEmpty(domainName))
    {
      return LdapError.InvalidDomainName;
    }

    IPHostEntry? hostEntry;
    try
    {
      hostEntry = Dns.GetHostEntry(domainName);
    }
    catch (ArgumentException ex)
    {
      logger.LogError(ex, "Domain name {DomainName} is not valid", domainName);
      return LdapError.InvalidDomainName;
    }
    catch (SocketException ex)
    {
      logger.LogError(ex, "Unable to resolve host {DomainName}", domainName);
      return LdapError.ServerNotFound;
    }
    catch (Exception ex)
    {
      logger.LogError(ex, "Unknown error occurred in LDAP connection");
      return LdapError.Failure;
    }

    if (hostEntry == null)
    {
      logger.LogError("Unable to find a domain controller for the domain {DomainName}", domainName);
      return LdapError.ServerNotFound;
    }

    IEnumerable<IPAddress> serverInErrors;
    lock (serverAddressInErrorSyncLock)
    {
      // Snapshot under the lock so the sort and the later Contains checks see a fixed set, even
      // while other calls update the dictionary.
      serverInErrors = errorByServerAddresses.Keys.ToList();
    }

    // Sort addresses to try the first non-errored server first
    var addresses = hostEntry.AddressList;
    // Sorts hostEntry.AddressList in place: addresses without a recorded error come first.
    // Array.Sort is unstable, so the order within each group is not kept.
    Array.Sort(addresses, new ServerInErrorComparer(serverInErrors));

    foreach (var address in addresses)
    {
      // 5 s becomes 5000 ms on the connection. An address that failed before gets 30000 ms
      // instead.
      var connectionTimeout = TimeSpan.FromSeconds(5);

      var targetEntry = new IPHostEntry();
      try
      {
        // double checking if the DNS isn't working for the ip
        targetEntry = Dns.GetHostEntry(address);
      }
      catch (Exception ex)
      {
        // Failing to resolve host is a condition that it is acceptable.
        // There can be some stale DNS entries for a domain.
        switch (ex)
        {
          case ArgumentException:
            logger.LogError(ex, "Domain name {DomainName} is not valid", domainName);
            break;
          case SocketException:
            logger.LogError(ex, "Unable to resolve host {DomainName}", domainName);
            break;
          default:
            logger.LogError(ex, "Unknown error occurred in LDAP connection");
            break;
        }

        lock (serverAddressInErrorSyncLock)
        {
          // Recording the failure puts this address at the back of the next call's sort and gives
          // it the longer timeout.
          errorByServerAddresses[address] = LdapError.ServerNotFound;
        }

        continue;
      }

      // if this is the first time we're here, there're no entries to remove, so no need to lock it
      if (serverInErrors.Contains(address))
      {
        // Once we get another chance, give the server bit more time to process.
        connectionTimeout = TimeSpan.FromSeconds(30);
      }

      // An empty reverse lookup is skipped without touching the error record, so any earlier entry
      // for this address stays.
      if (targetEntry.AddressList.Length == 0)
      {
        logger.LogError("Unable to resolve host {HostName}", targetEntry.HostName);
        continue;
      }

      // resolve the server into an authenticated LDAP connection
      var ldapError = this.ConnectToServer(targetEntry, connectionTimeout, out var connection);
      if (connection == null)
      {
        lock (serverAddressInErrorSyncLock)
        {
          // Log connection error against server address
          errorByServerAddresses[address] = ldapError;
        }

        continue;
      }

      // The error is cleared as soon as TLS connects, before the bind is tried, so a later bind
      // failure leaves no record.
      lock (serverAddressInErrorSyncLock)
      {
        // the server is operational, remove from the error list
        errorByServerAddresses.Remove(address);
      }

      try
      {
        // No exception thrown. Credentials are bound against the ldap server.
        connection.Bind(userName, password);
        // Bind can return without throwing and still leave the connection unbound; that is treated
        // like a failed bind.
        if (!connection.Bound)
        {
          connection.Disconnect();

          return LdapError.ServerBindingError;
        }

        ldapConnection = new LdapConnection(userName, connection);

        return LdapError.None;
      }
      catch (Exception ex)
      {
        switch (ex)
        {
          case LdapException ldapEx:
            switch (ldapEx.ResultCode)
            {
              case InvalidCredentials:
                // This error can happen if the user enters invalid credential
                logger.LogWarning(ex, "Wrong credentials for user={UserName}.", userName);

                break;
              case SSLHandshakeFailed:
              case CertificateAuthorityNotTrusted:
              case LdapServerUnavailable:
                logger.LogWarning(
                  "LDAP Error Code={LdapError} Failure binding the LDAP connection for user={UserName}.",
                  ldapEx.ResultCode,
                  userName);

                break;
              default:
                logger.LogWarning(ex, "LDAP Error Code={LdapError} for user={UserName}.", ldapEx.ResultCode, userName);

                break;
            }

            break;

          // StartTls can throw a System.Security.Authentication.AuthenticationException exception in the same error cases as SSLHandshakeFailed
          case AuthenticationException authEx:
            logger.LogWarning(ex, "LDAP Error Code={LdapError} for user={UserName}.", authEx.HResult, userName);

            break;

          default:
            logger.LogError(ex, "Unknown error occurred in LDAP connection");

            break;
        }

        connection.Disconnect();
      }

      // Once one server accepts the connection, a failed bind returns here and the remaining
      // addresses are never tried.
      return LdapError.ServerBindingError;
    }

    // all servers are throwing the error, pick an error and return the result
    List<LdapError> ldapErrors;
    // Reached only when no address connected. The dictionary also holds errors from earlier calls
    // and other addresses, not just this pass.
    lock (serverAddressInErrorSyncLock)
    {
      ldapErrors = errorByServerAddresses.Values.ToList();
    }

    // A certificate failure on any recorded address takes precedence over generic connection
    // errors.
    if (ldapErrors.Contains(LdapError.CertificateValidationFailed))
    {
      return LdapError.CertificateValidationFailed;
    }

    return LdapError.ServerConnectionError;
  }

  /// <summary>
  /// Authenticate the user credential and access rights
  /// </summary>
  /// <param name="userName">Account identify with domain name to login</param>
  /// <param name="password">Password tied to the account</param>
  /// <param name="verifier">Validator for group verification</param>
  /// <param name="authenticationResponse">Summary of the response.</param>
  /// <returns>Validation result</returns>
  public LdapError Authenticate(
    string userName,
    string password,
    IRolesAndPermissionsVerifier? verifier,
    out AuthenticationResponse? authenticationResponse)
  {
    authenticationResponse = null;

    var connectResult = this.ConnectToServer(userName, password, out var ldapConnection);
    if (connectResult != LdapError.None)
    {
      return connectResult;
    }

    // Guards the case of success reported without a connection.
    if (ldapConnection == null)
    {
      return LdapError.ServerConnectionError;
    }

    LdapRoleVerifiedUserProfile? localUserProfile = ldapConnection.ApplyRoleValidation(verifier);

    // IsSuccessful is always true here; failures return before this with a null response.
    authenticationResponse = new AuthenticationResponse(true, localUserProfile);

    // Try to disconnect the next operation shouldn't try to use this connection to send LDAP request
    ldapConnection.Dispose();

    return LdapError.None;
  }

  /// <summary>
  /// Connect to the LDAP server over SSL.
  /// </summary>
  /// <param name="hostEntry">Server's host entry</param>
  /// <param name="connectionTimeout">Connection timeout value.</param>
  /// <param name="ldapConnection">Connected LDAP connection</param>
  /// <returns>Operation result.</returns>
  private LdapError ConnectToServer(IPHostEntry hostEntry, TimeSpan connectionTimeout, out Novell.Directory.Ldap.LdapConnection? ldapConnection)
  {
    ldapConnection = default;

    var ldapConnectionOptions = new LdapConnectionOptions();
    ldapConnectionOptions.UseSsl();
    // On rejection the handler throws CertificateValidationException, caught below, so certificate
    // failures can be told apart from other connect errors.
    ldapConnectionOptions.ConfigureRemoteCertificateValidationCallback(SSLHandler);

    // Create a new connection object & load the configuration
    var connection = new Novell.Directory.Ldap.LdapConnection(ldapConnectionOptions)
        {
          Constraints =
          {
            // Enable automatic referral following
            ReferralFollowing = true
          },
          ConnectionTimeout = (int)connectionTimeout.TotalMilliseconds,
        };

    try
    {
      connection.Connect(hostEntry.HostName, SecuredDomainPort);

      ldapConnection = connection;

      return LdapError.None;
    }
    catch (CertificateValidationException ex)
    {
      // The connection is disconnected on every failure path, so a failed attempt never hands back
      // a half-open connection.
      connection.Disconnect();

      logger.LogWarning(
        ex,
        "Failed to validate the server certification {ServerName} {ServerAddress}",
        hostEntry.HostName,
        hostEntry.AddressList.FirstOrDefault());

      return LdapError.CertificateValidationFailed;
    }
    catch (Exception ex)
    {
      connection.Disconnect();

      logger.LogWarning(
        ex,
        "Failed to connect to server {ServerName} {ServerAddress}",
        hostEntry.HostName,
        hostEntry.AddressList.FirstOrDefault());
    }

    return LdapError.ServerConnectionError;
  }

  /// <summary>
  /// SSL certificate validation
  /// </summary>
  /// <param name="sender">Sender information</param>
  /// <param name="certificate">Certificate to be used during the SSL handshake</param>
  /// <param name="chain">The SSL certificate chain.</param>
  /// <param name="sslPolicyErrors">SSL errors detected during the certificate validation step.</param>
  /// <returns>True when the SSL handshake successes.</returns>
  private bool SSLHandler(object sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors sslPolicyErrors)
  {
    if (sslPolicyErrors == SslPolicyErrors.None)
    {
      return true;
    }

    // Only reached when the platform check found a problem; a clean chain is accepted above
    // without this store lookup.
    this.logger.LogInformation(
      "Certificate error {SSLError} from {LdapServerHost}",
      sslPolicyErrors,
      (sender as SslStream)?.TargetHostName);

    bool isValidCert = false;
    X509Store? store = null;
    try
    {
      // The fallback accepts the server only if a matching certificate sits in the local machine's
      // intermediate CA store. A missing certificate or any exception leaves isValidCert false.
      store = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
      store.Open(OpenFlags.ReadOnly);
      byte[]? rawCertData = certificate?.GetRawCertData();
      if (rawCertData != null)
      {
        using var cert = new X509Certificate2(rawCertData);
        isValidCert = store.Certificates.Contains(cert);
      }
    }
    catch (Exception ex)
    {
      this.logger.LogError(ex, "SSL handler threw an exception.");
    }
    finally
    {
#pragma warning disable CA1416
      store?.Close();
#pragma warning restore CA1416
    }

    if (!isValidCert)
    {
      // Throws instead of returning false, so the failure surfaces as
      // CertificateValidationException in ConnectToServer.
      throw new CertificateValidationException("Certificate validation failed with server " + (sender as SslStream)?.TargetHostName);
    }

    // Always true here; every rejection has already thrown.
    return isValidCert;
  }

  private class ServerInErrorComparer : IComparer<IPAddress>
  {
    private readonly HashSet<IPAddress> serverInErrors;

    public ServerInErrorComparer(IEnumerable<IPAddress> serverAddress)
    {
      this.serverInErrors = new HashSet<IPAddress>(serverAddress);
    }

    /// <summary>
    /// Addresses without an error sort before those with one, and ties return 0. Non-null sorts
    /// before null; two nulls also return 1.
    /// </summary>
    public int Compare(IPAddress? x, IPAddress? y)
    {
      if (x != null)
      {
        if (y != null)
        {
          var xIsInError = this.serverInErrors.Contains(x);
          var yIsInError = this.serverInErrors.Contains(y);
          if (!xIsInError && yIsInError)
          {
            return -1;
          }

          if (xIsInError && !yIsInError)
          {
            return 1;
          }

          // don't care which one is first in the list
          return 0;
        }

        // consider x is greater if y is null
        return -1;
      }

      // say x is less than y
      return 1;
    }
  }
}
