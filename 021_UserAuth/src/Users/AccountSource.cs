namespace UserAuth.Users;

/// <summary>
/// Authenticator of an account; stored by number, Local is the default of a new record.
/// </summary>
public enum AccountSource
{
    Local = 0,
    Ldap = 1,
    ThirdParty = 2,
}
