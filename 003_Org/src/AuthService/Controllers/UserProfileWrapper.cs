/*
 * Wraps one user profile record in a record type tagged with a SignalR public name.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;

using NLog;

using AutoMapper;
using UserAuth.Users;
using SignalR.Attributes;

namespace AuthService.Controllers
{
    [SignalRPublicName("internal.auth.user")]
    public record UserProfileWrapper
    {
        /// <summary>
        /// Required with init, so it must be set when the wrapper is created and cannot be
        /// reassigned afterwards.
        /// </summary>
        public required UserProfileRecord UserProfileRecord
        {
            get;
            init;
        }
    }
}
