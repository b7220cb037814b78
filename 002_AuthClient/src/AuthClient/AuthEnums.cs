namespace AuthClient
{
    /// <summary>
    /// Role of an account, as AuthService sends it.
    /// </summary>
    public enum UserRole
    {
        Admin,
        User,
    }

    /// <summary>
    /// Kind of LDAP account: a single user or a group.
    /// </summary>
    public enum LdapAccountType
    {
        User,
        Group,
    }

    /// <summary>
    /// Way the user logged in.
    /// </summary>
    public enum AuthenticationMode
    {
        Local,
        Ldap,
    }

    /// <summary>
    /// Why an access token stopped being valid.
    /// </summary>
    public enum AccessTokenRevocation
    {
        Logout,
        AccountRemoved,
        Expired,
    }

    /// <summary>
    /// Versions of the AuthService API, oldest first.
    /// </summary>
    public enum AuthApiVersion
    {
        v1,
    }
}
