namespace Ldap;

/// <summary>
/// User profile of the logged in ldap connection
/// </summary>
public record LdapRoleVerifiedUserProfile
{
  /// <summary>
  /// Identity of the user
  /// </summary>
  /// <remarks>It could be different from what entered on the login UI</remarks>
  public required string ExactUserName { get; init; }

  /// <summary>
  /// User given name
  /// </summary>
  public required string GivenName { get; init; }

  /// <summary>
  /// User Family name
  /// </summary>
  public required string Surname { get; init; }

  /// <summary>
  /// Roles associated to the domain account
  /// </summary>
  public required List<string> Roles { get; init; }

  /// <summary>
  /// Permissions associated to the domain account
  /// </summary>
  public required List<string> Permissions { get; init; }

  /// <summary>
  /// Verification criteria
  /// </summary>
  public required string Criteria { get; init; }

  /// <summary>
  /// Groups associated to the domain account
  /// </summary>
  public required Dictionary<string, string> UserGroups { get; init; }

  /// <summary>
  /// Profile holding no user data
  /// </summary>
  public static LdapRoleVerifiedUserProfile EmptyProfile { get; } = new LdapRoleVerifiedUserProfile {
                                                                      ExactUserName = string.Empty,
                                                                      GivenName = string.Empty,
                                                                      Surname = string.Empty,
                                                                      Permissions = new List<string>(),
                                                                      Roles = new List<string>(),
                                                                      Criteria = string.Empty,
                                                                      UserGroups = new Dictionary<string, string>()
                                                                    };
}
