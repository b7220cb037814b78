namespace Ldap;

public enum LdapError
{
    /// <summary>
    /// None is zero, so a default LdapError means success.
    /// </summary>
    None = 0,
    Failure = 1,
    ServerNotFound = 2,
    ServerConnectionError = 3,
    ServerBindingError = 4,
    AccountNameNotExpectedFormat = 5,
    InvalidDomainName = 6,
    NullConnection = 7,
    TokenNotFound = 8,
    ExpiredConnection = 9,
    CertificateValidationFailed = 10,

    /// <summary>
    /// Names under which UserAuthLdap and AuthService read the results above.
    /// </summary>
    NoError = None,
    ConnectionTokenNotFound = TokenNotFound,
    ServerCertificateValidationFailed = CertificateValidationFailed,

    /// <summary>
    /// The server refused the bind: wrong user name or password.
    /// </summary>
    AccessDenied = ServerBindingError,

    /// <summary>
    /// No server could be reached; UserAuthLdap then falls back to its cached login.
    /// </summary>
    ServerDown = ServerConnectionError,
    AuthenticationFailed = 11
}
