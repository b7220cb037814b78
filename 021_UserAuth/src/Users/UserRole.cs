namespace UserAuth.Users;

/// <summary>
/// Role of an account. Stored by number in UsersDb.json and mapped by number to the public role,
/// so the values must not change. The lower-case names are the LDAP handler's names for the
/// same two roles; ToString gives the capitalised ones.
/// </summary>
public enum UserRole
{
    Admin = 0,
    User = 1,
    admin = Admin,
    @operator = User,
}
