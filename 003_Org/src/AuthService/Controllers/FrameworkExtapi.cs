namespace AuthService.Controllers
{
    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Authenticated user's profile informaiton.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("auth.user.ldap")]
    public class LdapAccountProfile : System.IEquatable<LdapAccountProfile>
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public LdapAccountProfile()
        {}
        
        public LdapAccountProfile(string accountId, LdapAccountType accountType, string firstName, string lastName, UserRole role)
        {
            AccountId = accountId;
            FirstName = firstName;
            LastName = lastName;
            Role = role;
            AccountType = accountType;
        }

        [System.Text.Json.Serialization.JsonPropertyName("accountId")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string AccountId { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("firstName")]
        public string FirstName { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("lastName")]
        public string LastName { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("accountType")]
        public LdapAccountType AccountType { get; init; } = default!;

        public override bool Equals(object? other) => Equals(other as LdapAccountProfile);

        public bool Equals(LdapAccountProfile? other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return
                (
                    AccountId == other.AccountId ||
                    AccountId != null &&
                    AccountId.Equals(other.AccountId)
                ) &&
                (
                    FirstName == other.FirstName ||
                    FirstName != null &&
                    FirstName.Equals(other.FirstName)
                ) &&
                (
                    LastName == other.LastName ||
                    LastName != null &&
                    LastName.Equals(other.LastName)
                ) &&
                (
                    AccountType == other.AccountType ||
                    AccountType != null &&
                    AccountType.Equals(other.AccountType)
                ) &&
                (
                    AccountId == other.AccountId ||
                    AccountId != null &&
                    AccountId.Equals(other.AccountId)
                ) &&
                (
                    Role == other.Role ||
                    Role != null &&
                    Role.Equals(other.Role)
                );
        }

        public override int GetHashCode() => (AccountId, FirstName, LastName, AccountType, AccountId, Role).GetHashCode();

        public override string ToString()
        {
            string result = "";
            result += "AccountId" + " = " + (AccountId == null ? "" : AccountId.ToString());
            result += "FirstName" + " = " + (FirstName == null ? "" : FirstName.ToString());
            result += "LastName" + " = " + (LastName == null ? "" : LastName.ToString());
            result += "AccountType" + " = " + (AccountType == null ? "" : AccountType.ToString());
            result += "Role" + " = " + (Role == null ? "" : Role.ToString());
            return result;
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class OpenLdapServerConnection
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public OpenLdapServerConnection()
        {}
        
        public OpenLdapServerConnection(string password, string username)
        {
            Username = username;
            Password = password;
        }

        [System.Text.Json.Serialization.JsonPropertyName("username")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Username { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("password")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Password { get; init; } = default!;
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PasswordChange
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public PasswordChange()
        {}
        
        public PasswordChange(string newPassword, string oldPassword)
        {
            OldPassword = oldPassword;
            NewPassword = newPassword;
        }

        [System.Text.Json.Serialization.JsonPropertyName("oldPassword")]
        public string OldPassword { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("newPassword")]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength=2)]
        public string NewPassword { get; init; } = default!;
    }

    /// <summary>
    /// Ldap connection response
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class LdapServerConnectionResponse
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public LdapServerConnectionResponse()
        {}
        
        public LdapServerConnectionResponse(System.DateTimeOffset? expirationAt, string ldapConnectionToken)
        {
            LdapConnectionToken = ldapConnectionToken;
            ExpirationAt = expirationAt;
        }

        /// <summary>
        /// Ldap connection token.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("ldapConnectionToken")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string LdapConnectionToken { get; init; } = default!;

        /// <summary>
        /// Expiration at date
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("expirationAt")]
        public System.DateTimeOffset? ExpirationAt { get; init; } = default!;
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("auth.token.revoked")]
    public class RevokedAccessToken : System.IEquatable<RevokedAccessToken>
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public RevokedAccessToken()
        {}
        
        public RevokedAccessToken(string accessToken, AccessTokenRevocation revocationCause)
        {
            AccessToken = accessToken;
            RevocationCause = revocationCause;
        }

        [System.Text.Json.Serialization.JsonPropertyName("accessToken")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string AccessToken { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("revocationCause")]
        public AccessTokenRevocation RevocationCause { get; init; } = default!;

        public override bool Equals(object? other) => Equals(other as RevokedAccessToken);

        public bool Equals(RevokedAccessToken? other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return
                (
                    AccessToken == other.AccessToken ||
                    AccessToken != null &&
                    AccessToken.Equals(other.AccessToken)
                ) &&
                (
                    RevocationCause == other.RevocationCause ||
                    RevocationCause != null &&
                    RevocationCause.Equals(other.RevocationCause)
                );
        }

        public override int GetHashCode() => (AccessToken, RevocationCause).GetHashCode();

        public override string ToString()
        {
            string result = "";
            result += "AccessToken" + " = " + (AccessToken == null ? "" : AccessToken.ToString());
            result += "RevocationCause" + " = " + (RevocationCause == null ? "" : RevocationCause.ToString());
            return result;
        }
    }

    /// <summary>
    /// Role of an account; mapped by number to UserAuth.Users.UserRole.
    /// </summary>
    public enum UserRole
    {
        Admin = 0,
        User = 1,
    }

    /// <summary>
    /// Kind of LDAP account; mapped by number to UserAuth.Users.AccountType.
    /// </summary>
    public enum LdapAccountType
    {
        User = 0,
        Group = 1,
    }

    /// <summary>
    /// Why an access token stopped being valid; mapped by number to UserAuth.Authentication.TokenRevocation.
    /// </summary>
    public enum AccessTokenRevocation
    {
        Logout = 0,
        AccountRemoved = 1,
        Expired = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UserRoleEdition
    {
        [System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; init; } = default!;
    }

    /// <summary>
    /// Profile of the logged-in user, local or LDAP.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class GenericUserProfile
    {
        [System.Text.Json.Serialization.JsonPropertyName("userId")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string UserId { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("firstName")]
        public string FirstName { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("lastName")]
        public string LastName { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; init; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public AuthenticationMode Type { get; init; } = default!;
    }
}
