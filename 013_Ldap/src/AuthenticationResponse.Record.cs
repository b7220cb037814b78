namespace Ldap;

/// <summary>
/// Authentication response
/// </summary>
/// <param name="IsSuccessful">Indicate if the authentication step successful; otherwise, false.</param>
/// <param name="UserProfile">User account and profile with role verification.</param>
/// <remarks>Indicate if the authentication step successful; otherwise, false.</remarks>
public record AuthenticationResponse(bool IsSuccessful, LdapRoleVerifiedUserProfile? UserProfile);
