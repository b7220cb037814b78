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
    CertificateValidationFailed = 10
}
