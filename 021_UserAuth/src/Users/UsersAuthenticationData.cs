using System.Collections.Generic;

using UserAuth.Authentication;

namespace UserAuth.Users;

/// <summary>
/// User data controlled permission records
/// </summary>
public record UsersAuthenticationData
{
    /// <summary>
    /// User Token data - indexed by Unique Username
    /// </summary>
    public Dictionary<string, UserAuthenticationData> CachedDataByUniqueUsername { get; init; }

    /// <summary>
    /// Ctor.
    /// </summary>
    public UsersAuthenticationData() => CachedDataByUniqueUsername = [];
}
