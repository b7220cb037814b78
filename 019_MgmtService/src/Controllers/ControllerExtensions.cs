/*
 * Helpers that read the current request's user from a controller's HttpContext.
 * GetAuthenticatedUsername returns an empty string for an absent or unauthenticated identity.
 * Callers such as the audit logging in the agreement controller receive that empty string as the
 * user name.
 */
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Principal;

namespace MgmtService.Controllers;

public static class ControllerExtensions
{
    public static IIdentity? GetIdentity(this ControllerBase controller)
    {
        return controller.HttpContext.User.Identity;
    }

    /// <summary>Gets the identity of every associated identity claim.</summary>
    public static IEnumerable<ClaimsIdentity> GetIdentities(this ControllerBase controller)
    {
        return controller.HttpContext.User.Identities;
    }

    public static string GetAuthenticatedUsername(this ControllerBase controller)
    {
        var identity = GetIdentity(controller);
        if (identity is null || !identity.IsAuthenticated)
        {
            return string.Empty;
        }

        return identity.Name;
    }
}
