/*
 * Extension methods that read the current request's user from a controller's HttpContext: its
 * primary identity, every claims identity attached to it, and the primary identity's name when
 * that identity is authenticated.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Principal;
using Microsoft.AspNetCore.Mvc;

namespace AppService.Controllers
{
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
            // A missing or unauthenticated identity gives string.Empty rather than null; for an
            // authenticated identity, Name is returned as it is.
            if (identity == null || identity.IsAuthenticated == false)
            {
                return string.Empty;
            }

            return identity.Name;
        }
    }
}
