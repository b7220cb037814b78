/*
 * Extension methods that read the current request's principal from a controller's HttpContext.
 * GetAuthenticatedUsername returns the identity name. GetCurrentLoggedInProfile builds a
 * LoggedInUserProfile: it classifies the caller's host as local or remote and copies the role,
 * names, login type, match criteria and groups from the claims of the first claims identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Security.Principal;

using AutoMapper;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

using ServiceCommon.Extensions;

using UserAuth.Authentication;
using UserAuth.Users;

using NLogLogger = NLog.ILogger;


namespace AuthService;

public static class ControllerExtensions
{
    public static IIdentity GetIdentity(this ControllerBase controller)
    {
        return controller.HttpContext.User.Identity;
    }

    public static IEnumerable<ClaimsIdentity> GetIdentities(this ControllerBase controller)
    {
        return controller.HttpContext.User.Identities;
    }

    public static string GetAuthenticatedUsername(this ControllerBase controller)
    {
        IIdentity identity = controller.GetIdentity();
        // A missing or unauthenticated identity yields an empty string rather than null.
        if (identity == null || (!identity.IsAuthenticated))
        {
            return string.Empty;
        }

        return identity.Name;
    }

    public static LoggedInUserProfile GetCurrentLoggedInProfile(this ControllerBase controller, ILogger logger)
    {
        var hostname = controller.GetHostName();
        var loginOriginInfo =
            !string.IsNullOrWhiteSpace(hostname)
            && IPAddress.TryParse(hostname, out var ip)
            && ip != null
            && IPAddress.IsLoopback(ip)
                ? LoginOrigin.LOCAL
                : LoginOrigin.REMOTE;

        var identity = controller.GetIdentity();
        var claimsIdentity = controller.GetIdentities().FirstOrDefault();
        var claims = controller.GetIdentities()
            .Select(p => p.Claims.FirstOrDefault(o => o.Type == ClaimTypes.Role))
            .Where(p => p != null)
            .Select(p => p!);

        // A missing identity name or an empty identities list throws ArgumentException instead of
        // returning a partial profile.
        if (identity?.Name == null)
        {
            throw new ArgumentException("Could not find the identity of the authenticated user.");
        }

        if (claimsIdentity == null)
        {
            throw new ArgumentException("Could not find the identity claims of the authenticated user.");
        }

        string userId = string.Empty;
        string firstName = string.Empty;
        string lastName = string.Empty;
        string loginType = string.Empty;
        UserRole role = 0;
        string matchCriteria = string.Empty;
        var userGroups = new Dictionary<string, string>();
        // Only the first identity's claims are read. When a claim type repeats, the last
        // occurrence wins because each case overwrites its variable.
        foreach (var claim in claimsIdentity.Claims)
        {
            switch (claim.Type)
            {
                case ClaimTypes.Role:
                    // Enum.Parse accepts a UserRole name or number and throws on anything else,
                    // which propagates to the caller. Without a role claim, the role stays 0.
                    role = Enum.Parse<UserRole>(claim.Value);
                    break;
                case ClaimTypes.GivenName:
                    firstName = claim.Value;
                    break;
                case ClaimTypes.Surname:
                    lastName = claim.Value;
                    break;
                case ClaimTypes.AuthenticationMethod:
                    loginType = claim.Value;
                    break;
                case "MatchCriteria":
                    matchCriteria = claim.Value;
                    break;
                case "UserGroups":
                    try
                    {
                        // The claim holds a JSON object of string pairs. A JSON null literal gives
                        // an empty dictionary, and malformed JSON is logged and also replaced by
                        // an empty dictionary.
                        userGroups =
                            System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(claim.Value) ??
                            new Dictionary<string, string>();
                    }
                    catch (Exception exception)
                    {
                        logger.LogError(exception, "Failed to deserialize userGroups.");
                        userGroups = new Dictionary<string, string>();
                    }

                    break;
            }
        }

        // UserId comes from the identity name, not from a claim.
        return new LoggedInUserProfile
        {
            UserId = identity.Name,
            FirstName = firstName,
            LastName = lastName,
            Role = role,
            LoginType = loginType,
            LoginOrigin = loginOriginInfo,
            MatchCriteria = matchCriteria,
            UserGroups = userGroups
        };
    }
}
