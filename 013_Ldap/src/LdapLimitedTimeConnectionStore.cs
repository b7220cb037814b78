namespace Ldap;

using Microsoft.Extensions.Logging;

using System.Security.Cryptography;

/// <summary>
/// Contain a collections of the ldap connections bucket by token.
/// The connection will be disposed after the expiry elapsed.
/// </summary>
public class LdapLimitedTimeConnectionStore : IDisposable, ILdapLimitedTimeConnectionStore
{
  private readonly ILogger logger;
  private readonly ILdapHelper ldapHelper;
  private readonly TimeSpan validationInterval;
  private bool isDisposed = false;
  private Timer? periodicTimer = null;

  private readonly Dictionary<string, LdapLimitedTimeConnection> ldapConnectionsByToken = new();
  private readonly object syncLock = new();

  /// <summary>
  /// The constructor
  /// </summary>
  /// <param name="logger">logger object</param>
  /// <param name="ldapHelper">LDAP helper.</param>
  /// <param name="validationIntervalOverwrite">The interval the expired tokens are purged.</param>
  public LdapLimitedTimeConnectionStore(
    ILogger<LdapLimitedTimeConnectionStore> logger,
    ILdapHelper ldapHelper,
    TimeSpan? validationIntervalOverwrite = default)
  {
    this.ldapHelper = ldapHelper;
    this.logger = logger;
    // Expired connections are purged every 15 s unless the caller passes another interval.
    this.validationInterval = validationIntervalOverwrite ?? TimeSpan.FromSeconds(15);
  }

  /// <summary>
  /// Create a connection to the LDAP domain associated to the account.
  /// </summary>
  /// <param name="userName">User name with domain</param>
  /// <param name="password">Password associated to the account</param>
  /// <param name="expiration">Duration before stop tracking the connection</param>
  /// <param name="ldapToken">A directory to lookup LDAP connection.</param>
  /// <returns>Operation result.</returns>
  public LdapError CreateConnectionToServer(string userName, string password, DateTimeOffset expiration, out string? ldapToken)
  {
    ldapToken = null;

    var result = this.ldapHelper.ConnectToServer(userName, password, out var ldapConnection);
    if (result != LdapError.None)
    {
      return result;
    }

    if (ldapConnection is null)
    {
      this.logger.LogWarning("LDAP connection is null but no error returned at connection attempt for user {Username}.", userName);

      return LdapError.NullConnection;
    }

    // 16 random bytes become 32 uppercase hex characters, e.g. bytes 0x0A 0xFF give "0AFF".
    using var rng = RandomNumberGenerator.Create();
    byte[] tokenData = new byte[16];
    rng.GetBytes(tokenData);
    ldapToken = string.Concat(tokenData.Select(b => $"{b:X2}"));

    lock (this.syncLock)
    {
      // An existing entry with the same token would be overwritten; with 128 random bits a clash
      // is not expected.
      this.ldapConnectionsByToken[ldapToken] = new LdapLimitedTimeConnection(ldapConnection, expiration, false);
    }

    // One-shot timer: the period is infinite and each pass re-arms it. It is created only when
    // none is running, and stops again once the store is empty.
    periodicTimer ??= new Timer(
      ValidationConnectionExpiration,
      null,
      this.validationInterval,
      Timeout.InfiniteTimeSpan);

    return result;
  }

  /// <summary>
  /// Set 'InProgress' status such that the ldap connection is preserved against the connection expiration.
  /// The client should release/return the connection after the ldap operation ended
  /// </summary>
  /// <param name="ldapToken">LDAP connection token</param>
  /// <param name="ldapConnection">LDAP connection to be returned</param>
  public LdapError ObtainConnection(string ldapToken, out LdapConnection? ldapConnection)
  {
    ldapConnection = null;
    lock (syncLock)
    {
      if (this.ldapConnectionsByToken.TryGetValue(ldapToken, out var conn) == false)
      {
        return LdapError.TokenNotFound;
      }

      if (conn is not LdapLimitedTimeConnection)
      {
        return LdapError.NullConnection;
      }

      // An expired entry is disposed and removed on lookup, even if the timer has not run yet, unless
      // it is marked in progress.
      if (conn.UtcExpiration < DateTimeOffset.UtcNow)
      {
        if (conn.InProgress == false)
        {
          conn.LdapConnection.Dispose();
          this.ldapConnectionsByToken.Remove(ldapToken);
        }

        return LdapError.ExpiredConnection;
      }

      // The record is immutable; the copy made by "with" must be written back for the flag to take
      // effect.
      conn = conn with { InProgress = true };
      this.ldapConnectionsByToken[ldapToken] = conn;

      ldapConnection = conn.LdapConnection;

      return LdapError.None;
    }
  }

  /// <summary>
  /// Mark the connection as available.
  /// This method should trigger at the end of the use of LDAP connection.
  /// </summary>
  /// <param name="ldapToken">LDAP connection token.</param>
  /// <returns>Operation result.</returns>
  public LdapError ReleaseConnection(string ldapToken)
  {
#pragma warning disable S3220 // Method calls should not resolve ambiguously to overloads with "params"
    lock (syncLock)
    {
      if (this.ldapConnectionsByToken.TryGetValue(ldapToken, out var conn) == false)
      {
        // Release does not check expiry; an expired connection is purged by the next timer pass
        // once it is no longer in progress.
        return LdapError.TokenNotFound;
      }

      if (conn is not LdapLimitedTimeConnection)
      {
        return LdapError.NullConnection;
      }

      // Clears the flag that shields the connection from the timer; expiry is not extended.
      conn = conn with { InProgress = false };
      this.ldapConnectionsByToken[ldapToken] = conn;
    }

    return LdapError.None;
#pragma warning restore S3220 // Method calls should not resolve ambiguously to overloads with "params"
  }

  /// <summary>
  /// Remove connection from the tracking.
  /// </summary>
  /// <param name="ldapToken">LDAP connection token.</param>
  /// <returns>Operation result.</returns>
  public LdapError RemoveConnection(string ldapToken)
  {
    lock (syncLock)
    {
      if (this.ldapConnectionsByToken.TryGetValue(ldapToken, out var conn) == false)
      {
        return LdapError.TokenNotFound;
      }

      if (conn is not LdapLimitedTimeConnection)
      {
        return LdapError.NullConnection;
      }

      // Disposes before removal so the token never points at a connection that is still open after
      // untracking.
      conn?.LdapConnection?.Dispose();
      this.ldapConnectionsByToken.Remove(ldapToken);
    }

    return LdapError.None;
  }

  #region IDisposable

  /// <summary>
  /// Free the resources claimed by the object
  /// </summary>
  public void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Clear the fields, and release memory home by the ldap library.
  /// </summary>
  /// <param name="disposing">Indicate if it is called by Dispose method or finalizer.</param>
  private void Dispose(bool disposing)
  {
    if (this.isDisposed == false)
    {
      if (disposing)
      {
        foreach (var ldapConn in this.ldapConnectionsByToken.Values)
        {
          ldapConn.LdapConnection.Dispose();
        }

        this.ldapConnectionsByToken.Clear();
        this.periodicTimer?.Dispose();
        this.periodicTimer = null;
      }

      // Set even when called with disposing false; in that case connections and the timer are left
      // untouched.
      this.isDisposed = true;
    }
  }

  #endregion

  /// <summary>
  /// Connection validation handler for periodic connection validation.
  /// </summary>
  /// <param name="state"></param>
  private void ValidationConnectionExpiration(object? state)
  {
    lock (this.syncLock)
    {
      var tokens = this.ldapConnectionsByToken.Keys;
      foreach (var token in tokens)
      {
        var ldapTtlConnection = this.ldapConnectionsByToken[token];
        // A connection in progress is kept past its expiry until it is released and a later pass
        // finds it expired.
        if (ldapTtlConnection.InProgress == true || ldapTtlConnection.UtcExpiration >= DateTimeOffset.UtcNow)
        {
          continue;
        }

        ldapTtlConnection.LdapConnection.Dispose();
        this.ldapConnectionsByToken.Remove(token);
      }

      // An empty store stops the timer; the next CreateConnectionToServer starts a new one.
      if (this.ldapConnectionsByToken.Any() == false)
      {
        this.periodicTimer?.Dispose();
        this.periodicTimer = null;

        return;
      }

      // Re-arms the one-shot timer for the next pass while entries remain.
      this.periodicTimer?.Change(this.validationInterval, Timeout.InfiniteTimeSpan);
    }
  }

  // record for the ldap connection
  private record LdapLimitedTimeConnection(LdapConnection LdapConnection, DateTimeOffset UtcExpiration, bool InProgress);
}
