namespace UserAuth.Users;

/// <summary>
/// Kind of account; stored by number and mapped by number to the public LDAP account type.
/// </summary>
public enum AccountType
{
    User = 0,
    Group = 1,
}
