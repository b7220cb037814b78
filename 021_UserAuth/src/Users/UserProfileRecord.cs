namespace UserAuth.Users;

using Newtonsoft.Json;
using UserAuth.Authentication;

/// <summary>
/// Public UserProfile data record
/// </summary>
public sealed record UserProfileRecord
{
    /// <summary>
    /// Record equality and with-expressions work on fields, so these backing fields carry Source
    /// and Type into comparisons and copies.
    /// </summary>
    private readonly AccountSource source;
    private readonly AccountType type;

    /// <summary>
    /// User Id. Typically an email address
    /// </summary>
    public string UserId { get; init; } = string.Empty;

    /// <summary>
    /// First Name
    /// </summary>
    public string FirstName { get; init; } = string.Empty;

    /// <summary>
    /// Last Name
    /// </summary>
    public string LastName { get; init; } = string.Empty;

    /// <summary>
    /// User Role
    /// </summary>
    public UserRole Role { get; init; } = UserRole.User;

    /// <summary>
    /// Source/Authenticator for user account
    /// </summary>
    public AccountSource Source
    {
        get => source;
        init => source = value;
    }

    /// <summary>
    /// Type of account
    /// </summary>
    public AccountType Type
    {
        get => type;
        init => type = value;
    }

    /// <summary>
    /// Additional data that was stored with user
    /// </summary>
    public string AdditionalData { get; init; } = string.Empty;

    /// <param name="username">Used for user id; the other members keep their defaults</param>
    public UserProfileRecord(string username) => UserId = username;

    /// <param name="username">Used for user id</param>
    /// <param name="role"><see cref="UserRole"/></param>
    /// <param name="source"><see cref="AccountSource"/></param>
    /// <param name="type"><see cref="AccountType"/></param>
    public UserProfileRecord(string username, UserRole role, AccountSource source, AccountType type)
    {
        // FirstName, LastName and AdditionalData keep their empty-string defaults on this path.
        UserId = username; Role = role; Source = source; Type = type;
    }

    /// <summary>
    /// Constructs a UserProfileRecord Instance
    /// </summary>
    /// <param name="userId">The user's user identifier</param>

    [JsonConstructor]
    public UserProfileRecord(
        string userId,
        string firstName,
        string lastName,
        UserRole role,
        AccountSource source,
        AccountType type,
        string additionalData)
    {
        // Newtonsoft.Json builds instances through this constructor, matching parameter names to
        // JSON properties. A string absent from the JSON arrives as null, replacing the
        // empty-string default.
        UserId = userId;
        FirstName = firstName;
        LastName = lastName;
        Role = role;
        Source = source;
        Type = type;
        AdditionalData = additionalData;
    }
}
