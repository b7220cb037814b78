/*
 * Exposes HTTP endpoints for local user accounts, LDAP accounts and LDAP server sessions by
 * overriding the actions of UsersControllerBase, and hands every account read or write to the
 * injected IUsersManagementAdapter. Most actions share one shape: read the caller's name and host,
 * reject a null body or a blank name with 400, apply self-protection rules such as no
 * self-deletion or self role change, call the adapter, then turn its UsersManagementError into a
 * response. Success, denial and failure outcomes go to the audit logging helpers. Error codes that
 * are not success converge on CreateObjectResultFromUserAuthError, which maps each one to a status
 * code and an ErrorResponseStatus body.
 */
using AuthLocalService.Controllers;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using UserAuth.Authentication;
using UserAuth.Users;

namespace AuthService.Controllers
{
    /// <summary>
    /// This controller endpoint manages the access and manipulation of user accounts.
    /// </summary>
    [Consumes(MediaTypeNames.Application.Json)]
    [Produces(MediaTypeNames.Application.Json)]
    public class AuthUsersController : UsersControllerBase
    {
        #region Class Member(s)

        /// <summary>
        /// Auto mapper object
        /// </summary>
        private readonly IMapper mapper;

        /// <summary>
        /// The users' adapter is responsible for managing the access and storage of user accounts.
        /// </summary>
        private readonly IUsersManagementAdapter usersAdapter;

        /// <summary>
        /// Programmatic access object to logging capabilities
        /// </summary>
        private readonly ILogger logger;

        #endregion Class Member(s)

        #region Constructor(s)

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="usersAdapter">An instance of the users management adapter implementation</param>
        /// <param name="logger">An instance of the logger factory allowing for type specific logger</param>
        /// <param name="mapper">An instance of the auto mapper service</param>
        public AuthUsersController(IMapper mapper, IUsersManagementAdapter usersAdapter, ILoggerFactory logger)
        {
            // All three dependencies arrive through constructor injection. Within this class,
            // usersAdapter is the only collaborator that reads or changes accounts or LDAP
            // sessions.
            this.mapper = mapper;
            this.usersAdapter = usersAdapter;
            // CreateLogger(GetType()) names the log category after the runtime type, so a derived
            // controller logs under its own name rather than under this class's name.
            this.logger = logger.CreateLogger(GetType());
        }

        #endregion Constructor(s)

        /// <summary>
        /// Gets a list of supported authentication modes.
        /// </summary>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>Returns a list of accepted authentication modes.</returns>
        public override async Task<ActionResult<IList<AuthenticationMode>>> GetSupportedAuthenticationModes(
            CancellationToken cancellationToken = default)
        {
            // Awaiting an already completed task finishes synchronously, so the await does no real
            // work. The method keeps the async Task signature of the base override, and the thread
            // is never released here.
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            // Enum.GetValues returns every declared AuthenticationMode member, ordered by
            // underlying value. A member added to the enum therefore shows up in this response
            // with no change here.
            var enumList = Enum.GetValues(typeof(AuthenticationMode)).Cast<AuthenticationMode>().ToList();

            // The list is wrapped in 200 OK. No adapter call or request data is involved, so the
            // answer is the same for every caller.
            return Ok(enumList);
        }

        /// <summary>
        /// Determines whether the user management is in its initialized state.
        /// </summary>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>True if the user management is in its initialized state; otherwise false.</returns>
        public override async Task<ActionResult<bool>> GetFactoryInit(
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            // The value reported as the initialized state is the adapter's IsDefaultAdminOnly
            // result, returned as is with 200. FactoryInit below is the action that creates the
            // first admin through the adapter.
            return Ok(usersAdapter.IsDefaultAdminOnly());
        }

        /// <summary>
        /// Create a new user account.
        /// </summary>
        /// <param name="body">An object that complies with NewUser</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The created user profile</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<ActionResult<UserProfile>> CreateLocalUser(
            NewUser body,
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            // The caller's name and host are read before any validation so that every audit entry
            // below, including the null-body denial, can record who asked and from which host.
            var username = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            // A null body is answered with 400 and a denial audit entry before the adapter is
            // touched.
            if (body == null)
            {
                logger.LogOperationDenialAuditMessage("create", "New User", username, hostName);

                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "The body is empty, missing or a deserialization error occurred."
                });
            }

            // The adapter reports the outcome as a UsersManagementError and returns the created
            // profile through the out parameter.
            var userError = usersAdapter.CreateLocalUser(body, out var userProfile);

            // Only UsersManagementError.None counts as success here. Any other value, NoChange
            // included, falls through to the failure audit and the error mapper.
            if (userError == UsersManagementError.None)
            {
                // A success with no profile is treated as an internal inconsistency. It is audited
                // as a failure and answered with 500 instead of 201, because the Location URI
                // built below needs the new username.
                if (userProfile == null)
                {
                    logger.LogOperationFailureAuditMessage("create", "New User", username, hostName,
                        "User profile should not be null on success");

                    return StatusCode(StatusCodes.Status500InternalServerError,
                    new ErrorResponseStatus
                    {
                        Code = StatusCodes.Status500InternalServerError.ToString(),
                        Message = "User profile should not be null on success.",
                    });
                }
                //Create the url by combining the current address with the route to
                //get a local user profile by username.
                var uriBuilder = new UriBuilder(Request.Scheme, "_", 443, Request.Path);
                // The builder combines the request scheme, the placeholder host "_", port 443 and
                // the request path into an absolute URI, which the Uri(Uri, string) constructor
                // below needs as its base. With scheme https, 443 is the default port and is left
                // out of the text. With http it appears as :443.
                var requestUrl = uriBuilder.Uri;
                var createdAtUri = new Uri(requestUrl, "local/" + userProfile.Username);


                logger.LogOperationSuccessAuditMessage("create", "New user", username, hostName, userProfile.Username);
                // Created sets status 201 and the Location header to createdAtUri, with the full
                // new profile as the body.
                return Created(createdAtUri, userProfile);
            }

            // Every result other than None reaches this point. The failure is audited with the
            // requested username before the code is translated.
            logger.LogOperationFailureAuditMessage("create",
                "New User", username,
                hostName, $"Failed to create new user {body.Username}.");

            // body.Username and body.Role are passed so that messages such as duplicate name,
            // reserved name or undefined role can quote what the client sent.
            return CreateObjectResultFromUserAuthError(userError, body.Username, body.Role);
        }

        /// <summary>
        /// Gets the list of user profiles.
        /// </summary>
        /// <remarks>
        /// The list does not include the password.
        /// </remarks>
        /// <returns>A list of user profiles</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<ActionResult<IList<UserProfile>>> GetLocalUserList(
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            // The adapter's list is returned unchanged with 200. Nothing is filtered by caller
            // here, because the Authorize attribute already limits this action to the Admin role.
            return Ok(usersAdapter.GetLocalUserList());
        }

        /// <summary>
        /// Modifies the user role.
        /// </summary>
        /// <param name="body">The changeset.</param>
        /// <param name="username">The user name</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The status of the operation.</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<IActionResult> ModifyLocalUserRole(
            UserRoleEdition body,
            string username,
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            var sessionUsername = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();
            // The route username is checked before the self-change rule, so a null or blank name
            // gets ValidateUsernameParameter's 400 instead of being compared.
            var objectResult = ValidateUsernameParameter(username);

            if (objectResult != null)
            {
                logger.LogOperationDenialAuditMessage("modify", "User role",
                    sessionUsername, hostName, "The username is missing or empty.");
                return objectResult;
            }

            // The comparison ignores case. An admin signed in as Alice who targets alice is
            // treated as changing their own role and gets 403, and the adapter is never called.
            if (String.Equals(sessionUsername, username, StringComparison.OrdinalIgnoreCase))
            {
                // The message template keeps {Username} as a structured logging property, so the
                // name is stored as a separate field rather than baked into the text.
                logger.LogWarning("Authorized user '{Username}' cannot change their own role.", sessionUsername);

                // The doubled braces in these interpolated strings emit a literal {Username}
                // placeholder, which Replace then swaps for the session name. For session name
                // alice, the text becomes Authorized user 'alice' cannot change their own role.
                logger.LogOperationDenialAuditMessage("modify", "User role",
                    sessionUsername, hostName,
                    $"Authorized user '{{Username}}' cannot change their own role.".Replace("{Username}", sessionUsername));

                return StatusCode(StatusCodes.Status403Forbidden, new ErrorResponseStatus
                {
                    Code = StatusCodes.Status403Forbidden.ToString(),
                    Message = $"Authorized user '{{Username}}' cannot change their own role.".Replace("{Username}", sessionUsername),
                });
            }

            // The adapter applies the body's role to the named user. Its result decides between
            // 204 and the error mapping below.
            var userError = usersAdapter.ModifyLocalUserRole(body, username);

            // The check relies on the enum order: NoChange (-1) and None (0), the values at or
            // below None, count as success. Reordering UsersManagementError would change which
            // results return 204.
            if (userError <= UsersManagementError.None)
            {
                // The success audit records only the new role value, taken from the request body
                // rather than from the stored user.
                logger.LogOperationSuccessAuditMessage("modify", "User role", sessionUsername, hostName, $"{body.Role}");
                return NoContent();
            }

            logger.LogOperationFailureAuditMessage("modify", "User role",
                sessionUsername, hostName, $"Failed to modify user role to {body.Role}.");

            // The requested role is handed to the mapper so that a RoleNotDefined response can
            // echo the value the client asked for.
            return CreateObjectResultFromUserAuthError(userError, username, body.Role);
        }

        /// <summary>
        /// Modifies the user profile name.
        /// </summary>
        /// <param name="body">The changeset.</param>
        /// <param name="username">The user name</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The status of the operation.</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<IActionResult> ModifyLocalUserProfileName(
            UserProfileName body,
            string username,
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);

            var sessionUsername = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            // Unlike the role change, this action checks the body before the username. A request
            // with both problems is answered with the body message.
            if (body == null)
            {
                logger.LogOperationDenialAuditMessage("modify", "User profile name",
                     sessionUsername, hostName);

                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "The body is missing, empty, or a deserialization error occurred."
                });
            }

            var objectResult = ValidateUsernameParameter(username);

            if (objectResult != null)
            {
                logger.LogOperationDenialAuditMessage("modify", "User profile name",
                    sessionUsername, hostName, "The username is missing or empty.");
                return objectResult;
            }

            // The adapter receives the whole name changeset together with the target username.
            var userError = usersAdapter.ModifyLocalUserProfileName(body, username);

            // As in the role change, NoChange and None both lead to 204, so a NoChange result is
            // answered exactly like a real update.
            if (userError <= UsersManagementError.None)
            {
                // The audit detail is the new full name joined by one space, for example Jane Doe.
                logger.LogOperationSuccessAuditMessage("modify", "User profile name", sessionUsername, hostName,
                    $"{body.FirstName} {body.LastName}");

                return NoContent();
            }

            logger.LogOperationFailureAuditMessage("modify", "User profile name",
                sessionUsername, hostName, $"Failed to modify user profile name to '{body.FirstName} {body.LastName}'.");

            // No role is involved in a rename, so UserRole.Admin only fills the mapper's role
            // parameter. That parameter appears only in the RoleNotDefined message.
            return CreateObjectResultFromUserAuthError(userError, username, UserRole.Admin);
        }

        /// <summary>
        /// Modifies the user profile
        /// </summary>
        /// <param name="body">The changeset.</param>
        /// <param name="username">The user name</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The status of the operation.</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<IActionResult> ModifyLocalUserProfile(
            UserProfileEdition body,
            string username,
            CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);

            var hostName = this.GetHostName();
            // This action reads the full login profile rather than just the name, because the
            // self-change rule below compares roles. The profile's UserId serves as the caller
            // name in every audit entry of this action.
            var loginProfile = this.GetCurrentLoggedInProfile(logger);

            // A null body is refused before the username check, and the denial names the caller by
            // loginProfile.UserId.
            if (body == null)
            {
                logger.LogOperationDenialAuditMessage("modify", "User profile",
                     loginProfile.UserId, hostName);

                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "The body is missing, empty, or a deserialization error occurred."
                });
            }

            var objectResult = ValidateUsernameParameter(username);

            if (objectResult != null)
            {
                logger.LogOperationDenialAuditMessage("modify", "User profile",
                    loginProfile.UserId, hostName, "The username is missing or empty.");
                return objectResult;
            }

            //check if user trying to change their own role
            if (String.Equals(loginProfile.UserId, username, StringComparison.OrdinalIgnoreCase)
                && mapper.Map<UserAuth.Users.UserRole>(body.Role) != loginProfile.Role)
            {
                // This branch is reached only when the caller targets their own account
                // (case-insensitively) and the body's role differs from the caller's current role.
                // AutoMapper first converts the body's role to the UserAuth.Users.UserRole type
                // for that comparison. Editing one's own profile while keeping the same role
                // passes: an admin who sends Role Admin for themselves proceeds to the adapter.
                logger.LogWarning("Authorized user '{Username}' cannot change their own role.", loginProfile.UserId);

                logger.LogOperationDenialAuditMessage("modify", "User profile", loginProfile.UserId, hostName,
                    $"Authorized user '{{Username}}' cannot change their own role.".Replace("{Username}", username));

                return StatusCode(StatusCodes.Status403Forbidden, new ErrorResponseStatus
                {
                    Code = StatusCodes.Status403Forbidden.ToString(),
                    Message = $"Authorized user '{{Username}}' cannot change their own role.".Replace("{Username}", loginProfile.UserId),
                });
            }

            // The whole edition object goes to the adapter, which decides which fields change. The
            // controller itself guards only the role.
            var userError = usersAdapter.ModifyLocalUserProfile(body, username);

            if (userError <= UsersManagementError.None)
            {
                // The success entry records the target username, not the changed values.
                logger.LogOperationSuccessAuditMessage("modify", "User profile", loginProfile.UserId, hostName, username);
                return NoContent();
            }

            logger.LogOperationFailureAuditMessage("modify", "User profile",
                loginProfile.UserId, hostName, $"Failed to modify user profile of {username}.");

            // body.Role is passed as it arrived in the request, in the controller's role type, for
            // the error message text.
            return CreateObjectResultFromUserAuthError(userError, username, body.Role);
        }

        /// <summary>
        /// Gets the user profile by user name.
        /// </summary>
        /// <param name="username">The unique username</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The requested user profile</returns>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<ActionResult<UserProfile>> GetLocalUserProfile(
            string username,
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            // Validation runs before the caller's name is read. A bad name returns 400 with no
            // audit entry, unlike the admin-only actions.
            var promptActionResult = ValidateUsernameParameter(username);

            if (promptActionResult != null)
            {
                return promptActionResult;
            }

            var sessionUsername = this.GetAuthenticatedUsername();

            //authorize the request: user is either requesting their own profile or requestor is an admin
            var sameUser = String.Equals(sessionUsername, username, StringComparison.OrdinalIgnoreCase);
            // This action requires only a Bearer token, so authorization happens here. The caller
            // passes if the names match ignoring case, or if the authenticated principal carries
            // the Admin role according to IsInRole.
            var isAdmin = HttpContext.User.IsInRole(nameof(UserRole.Admin));
            var hostName = this.GetHostName();

            // A 403 here is written only to the warning log, not to the audit helpers.
            if (!sameUser && !isAdmin)
            {
                logger.LogWarning("Authorized user '{Username}' is not admin nor fetching their own data.", sessionUsername);

                return StatusCode(StatusCodes.Status403Forbidden, new ErrorResponseStatus
                {
                    Code = StatusCodes.Status403Forbidden.ToString(),
                    Message = $"Authorized user '{{Username}}' is not admin nor fetching their own data.".Replace("{Username}", sessionUsername),
                });
            }

            // The lookup result comes back as an error code, with the profile in the out
            // parameter.
            var userError = usersAdapter.GetLocalUserProfile(username, out var userProfile);
            // Only None counts as found. Any other code, including NoChange or Failure, is
            // answered with the 404 below instead of going through the error mapper.
            if (userError == UsersManagementError.None)
            {
                if (userProfile == null)
                {
                    logger.LogOperationFailureAuditMessage("create", "Get User",
                        sessionUsername, hostName,
                        "User profile should not be null on success");

                    return StatusCode(StatusCodes.Status500InternalServerError,
                        new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status500InternalServerError.ToString(),
                            Message = "User profile should not be null on success.",
                        });
                }

                // Returns 200 with the profile object the adapter produced.
                return Ok(userProfile);
            }

            // The logged name is the requested one, not the caller's, and the 404 body quotes it
            // through the same placeholder replacement, for example User 'bob' not found.
            logger.LogWarning("User '{Username}' not found.", username);

            return NotFound(new ErrorResponseStatus
            {
                Code = StatusCodes.Status404NotFound.ToString(),
                Message = $"User '{{Username}}' not found.".Replace("{Username}", username),
            });
        }

        /// <summary>
        /// Removes the user from local directory.
        /// </summary>
        /// <param name="username">The unique username</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<IActionResult> DeleteLocalUserProfile(
            string username,
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            // Name and host are read before validation so that the blank-name denial can be
            // audited with both.
            var sessionUsername = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();
            var promptActionResult = ValidateUsernameParameter(username);

            if (promptActionResult != null)
            {
                logger.LogOperationDenialAuditMessage("delete", "Username",
                    sessionUsername, hostName, "The username is missing or empty.");
                return promptActionResult;
            }

            // Check if the current active user (Admin) is trying self delete
            if (String.Equals(sessionUsername, username, StringComparison.OrdinalIgnoreCase))
            {
                // Self-deletion is refused with 403 on a case-insensitive name match, so the
                // account behind the current token cannot remove itself through this action.
                logger.LogWarning("Authorized user '{Username}' cannot delete their own profile.", username);

                logger.LogOperationDenialAuditMessage("delete", "Username", sessionUsername, hostName,
                    $"Authorized user '{{Username}}' cannot delete their own profile.".Replace("{Username}", username));

                return StatusCode(StatusCodes.Status403Forbidden, new ErrorResponseStatus
                {
                    Code = StatusCodes.Status403Forbidden.ToString(),
                    Message = $"Authorized user '{{Username}}' cannot delete their own profile.".Replace("{Username}", sessionUsername),
                });
            }

            // The adapter performs the removal, and its result decides the response.
            var userError = usersAdapter.DeleteLocalUserProfile(username);

            // NoChange and None both give 204 with no body.
            if (userError <= UsersManagementError.None)
            {
                logger.LogOperationSuccessAuditMessage("delete", "Username", sessionUsername, hostName, username
                    );
                return NoContent();
            }

            // UsernameNotFound is handled before the generic mapper so that it is audited as a
            // denial rather than a failure. The 404 carries the same wording the mapper would
            // produce.
            if (userError == UsersManagementError.UsernameNotFound)
            {
                logger.LogWarning("User '{Username}' not found.", username);

                logger.LogOperationDenialAuditMessage("delete", "Username", sessionUsername, hostName,
                    $"User '{username}' not found.");

                return NotFound(new ErrorResponseStatus
                {
                    Code = StatusCodes.Status404NotFound.ToString(),
                    Message = $"User '{{Username}}' not found.".Replace("{Username}", username),
                });
            }

            logger.LogOperationFailureAuditMessage("delete", "Username",
                sessionUsername, hostName, $"Failed to delete user {username}.");

            // All remaining codes are mapped. UserRole.Admin only fills the role parameter here.
            return CreateObjectResultFromUserAuthError(userError, username, UserRole.Admin);
        }

        /// <summary>
        /// Process the first account registration request.
        /// </summary>
        /// <param name="body">An object that complies with NewUser</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The created user profile</returns>
        [Authorize(AuthenticationSchemes = "Basic")]
        public override async Task<ActionResult<MinimalUserProfile>> FactoryInit(
            NewUser body,
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);

            // Because this action is authorized with the Basic scheme, the caller name comes from
            // the Basic credentials, not from a Bearer token.
            var sessionUsername = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            // A missing body is refused with 400. The response wording differs from the text
            // written to the audit log.
            if (body == null)
            {
                logger.LogOperationDenialAuditMessage("Init", "First administrator User",
                    sessionUsername, hostName, "The body is missing, empty or a deserialization error occurred");

                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "The body is null or deserialization error."
                });
            }

            // Only a session named defaultadmin, in any letter case, may run initialization. Any
            // other authenticated Basic user gets 401 and a denial entry, and the adapter is not
            // called.
            if (!String.Equals(sessionUsername, "defaultadmin", StringComparison.OrdinalIgnoreCase))
            {
                logger.LogWarning("User '{Username}' is not allowed to perform initialization of the user accounts.", sessionUsername);

                logger.LogOperationDenialAuditMessage("Init", "First administrator User",
                    sessionUsername, hostName,
                    $"User '{{Username}}' is not allowed to perform initialization of the user accounts.");

                return Unauthorized(new ErrorResponseStatus
                {
                    Code = StatusCodes.Status401Unauthorized.ToString(),
                    Message = $"User '{{Username}}' is not allowed to perform initialization of the user accounts.".Replace("{Username}", sessionUsername),
                });
            }

            // The adapter decides whether a first admin may still be created and reports the
            // outcome as a code. In the mapper, DefaultAdminAlreadyRemoved becomes 409 and
            // RoleMustBeAdmin becomes 400.
            var userError = usersAdapter.CreateFirstAdmin(body, out var userProfile);

            if (userError == UsersManagementError.None)
            {
                if (userProfile == null)
                {
                    logger.LogOperationFailureAuditMessage("Init", "First administrator User", sessionUsername,
                        hostName, "User profile should not be null on success.");

                    return StatusCode(StatusCodes.Status500InternalServerError,
                        new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status500InternalServerError.ToString(),
                            Message = "User profile should not be null on success.",
                        });
                }
                // The response body is reduced to username and role, so the other fields of the
                // full profile are not returned to the Basic-authenticated caller.
                var minimalUserProfile = new MinimalUserProfile()
                {
                    Username = userProfile.Username,
                    Role = userProfile.Role
                };
                var uriBuilder = new UriBuilder(Request.Scheme, "_", 443, Request.Path);
                var requestUrl = uriBuilder.Uri;
                // The base URI is built the same way as in CreateLocalUser, but here
                // HttpUtility.UrlEncode encodes the username before it is appended. A name
                // containing a space, such as a b, becomes a+b in the Location path.
                var createdAtUri = new Uri(requestUrl, "local/" + System.Web.HttpUtility.UrlEncode(userProfile.Username));


                logger.LogOperationSuccessAuditMessage("Init", "First administrator User", sessionUsername, hostName, userProfile.Username);
                // Returns 201 with the minimal profile. The audit entry records the new admin's
                // name as the target.
                return Created(createdAtUri, minimalUserProfile);
            }

            logger.LogOperationFailureAuditMessage("Init", "New User",
                sessionUsername, hostName, $"Failed to create new user. {body.Username}.");

            // Failures pass body.Username and body.Role to the mapper for its message text.
            return CreateObjectResultFromUserAuthError(userError, body.Username, body.Role);
        }

        /// <summary>
        /// Initiate a login process.
        /// </summary>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns></returns>
        [Authorize(Policy = "loginPolicy")]
        public override async Task<ActionResult<LoginResponse>> Login(
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            var hostName = this.GetHostName();
            // The login profile is built from the principal that satisfied loginPolicy. Its UserId
            // is used as both actor and target in the audit entries.
            var loginProfile = this.GetCurrentLoggedInProfile(logger);

            try
            {
                // The adapter turns the profile into a LoginResponse. Only HttpRequestException is
                // caught and turned into 401 with a failure entry; any other exception propagates
                // out of this method.
                var response = usersAdapter.Login(loginProfile);
                logger.LogOperationSuccessAuditMessage("login", "User credentials", loginProfile.UserId,
                    hostName, loginProfile.UserId);

                return Ok(response);
            }
            catch (System.Net.Http.HttpRequestException)
            {
                // The failure entry and the 401 body give no reason, so the client cannot tell
                // from the response why the login failed.
                logger.LogOperationFailureAuditMessage("login", "User credentials",
                    loginProfile.UserId, hostName, $"Login failed for user {loginProfile.UserId}.");

                return Unauthorized(new ErrorResponseStatus
                {
                    Code = StatusCodes.Status401Unauthorized.ToString(),
                    Message = "Login failed.",
                });
            }
        }

        /// <summary>
        /// Log out.
        /// </summary>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns></returns>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> Logout(
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            // The session to end is identified only by the UserId of the current login profile.
            var loginProfile = this.GetCurrentLoggedInProfile(logger);
            // Any value the adapter call returns is not examined.
            usersAdapter.Logout(loginProfile.UserId);
            // The action answers 204 whenever no exception was thrown, whether or not the adapter
            // had a session to end.
            return NoContent();
        }

        /// <summary>
        /// Modifies the user object by new modifiable values.
        /// </summary>
        /// <param name="body">New profile values</param>
        /// <param name="username">The user name</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns></returns>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> ChangeLocalUserPassword(
            PasswordChange body,
            string username,
            CancellationToken cancellationToken)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            var hostName = this.GetHostName();
            var loginProfile = this.GetCurrentLoggedInProfile(logger);
            // loggedUser is the caller's UserId. It is used in every audit entry and in the
            // self-target check below.
            var loggedUser = loginProfile.UserId;

            if (body == null)
            {
                logger.LogOperationDenialAuditMessage("change", "Password",
                    loggedUser, hostName, "The body is missing, empty, or a deserialization error occurred.");
                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "The body is missing, empty, or a deserialization error occurred."
                });
            }

            var objectResult = ValidateUsernameParameter(username);

            if (objectResult != null)
            {
                logger.LogOperationDenialAuditMessage("change", "Password",
                    loggedUser, hostName, "The username is missing or empty.");
                return objectResult;
            }

            //authorize the request: user is either changing their own password or requestor is an admin
            var loggedUserIsTargetUser = String.Equals(loggedUser, username, StringComparison.OrdinalIgnoreCase);

            // A caller may change another user's password only if their login profile role is
            // Admin. Any role may change its own password. This check uses the profile's
            // UserAuth.Users.UserRole, not IsInRole on the principal.
            if (loggedUserIsTargetUser == false && loginProfile.Role != UserAuth.Users.UserRole.Admin)
            {
                logger.LogWarning("Authorized user '{Username}' is not admin nor changing their own password.", loggedUser);

                logger.LogOperationDenialAuditMessage("change", "Password",
                    loggedUser, hostName,
                    $"Authorized user '{{Username}}' is not admin nor changing their own password.".Replace("{Username}", loggedUser));

                return StatusCode(StatusCodes.Status403Forbidden, new ErrorResponseStatus
                {
                    Code = StatusCodes.Status403Forbidden.ToString(),
                    Message = $"Authorized user '{{Username}}' is not admin nor changing their own password.".Replace("{Username}", loggedUser),
                });
            }

            // The flag computed above is passed on, so the adapter knows whether this is a
            // self-change or a change made by an admin for another user.
            var userError = usersAdapter.ChangeLocalUserPassword(body, username, loggedUserIsTargetUser);

            if (userError <= UsersManagementError.None)
            {
                // The success entry names the caller both as actor and as target.
                logger.LogOperationSuccessAuditMessage("change", "Password",
                    loggedUser, hostName, loggedUser);
                return NoContent();
            }

            logger.LogOperationFailureAuditMessage("change", "Password",
                loggedUser, hostName, $"Failed to change password for user {username}.");

            // Password errors come through here with the target username: for example,
            // PasswordNotConform becomes 400 and PasswordValidation becomes 409.
            return CreateObjectResultFromUserAuthError(userError, username, UserRole.Admin);
        }

        /// <summary>
        /// Get the current user account generic properties.
        /// </summary>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns></returns>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<ActionResult<GenericUserProfile>> GetSelfUserProfile(
            CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);

            try
            {
                var hostName = this.GetHostName();
                // Both helpers run inside the try, so any exception while reading the identity,
                // not only one from the parse below, produces the 500 response.
                var loginProfile = this.GetCurrentLoggedInProfile(logger);
                // The role goes through AutoMapper into the controller's role type. LoginType is
                // parsed by member name ignoring case, so ldap would match a member spelled Ldap.
                // A LoginType that names no member, or is null, makes Enum.Parse throw.
                var response = new GenericUserProfile
                {
                    UserId = loginProfile.UserId,
                    FirstName = loginProfile.FirstName,
                    LastName = loginProfile.LastName,
                    Role = mapper.Map<UserRole>(loginProfile.Role),
                    Type = Enum.Parse<AuthenticationMode>(loginProfile.LoginType, ignoreCase: true)
                };

                return Ok(response);
            }
            catch (Exception exception)
            {
                // The exception is logged with its details, while the client gets a fixed 500
                // message with none of them.
                logger.LogError(exception, "Error with the authenticated user identity.");

                return StatusCode(StatusCodes.Status500InternalServerError,
                new ErrorResponseStatus
                {
                    Code = StatusCodes.Status500InternalServerError.ToString(),
                    Message = "Error with the authenticated user identity.",
                });
            }
        }

        #region LDAP

        /// <summary>
        /// Adds a new LDAP account.
        /// </summary>
        /// <param name="body">The new account details.</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The created account.</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<ActionResult<LdapAccountProfile>> AddLdapAccount(
            [FromBody] NewLdapAccountProfile body,
            CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            var hostName = this.GetHostName();
            // The profile is read before the body check so that a denial can be audited with the
            // caller's UserId.
            var loginProfile = this.GetCurrentLoggedInProfile(logger);

            if (body == null)
            {
                logger.LogOperationDenialAuditMessage("add", "New LDAP account",
                    loginProfile.UserId, hostName);

                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "The body is empty, missing or a deserialization error occurred."
                });
            }

            // A null or empty LdapToken is refused with 400 before the adapter is called. Unlike
            // the null-body case, this denial writes no audit entry.
            if (string.IsNullOrEmpty(body.LdapToken))
            {
                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "Missing LDAP token to complete the operation."
                });
            }

            // AddLdapAccount returns the created account through the out parameter. As with local
            // users, only None counts as success.
            var userError = usersAdapter.AddLdapAccount(body, out var ldapAccountProfile);

            if (userError == UsersManagementError.None)
            {
                if (ldapAccountProfile == null)
                {
                    logger.LogOperationFailureAuditMessage("add", "New LDAP account",
                        loginProfile.UserId, hostName, "User profile should not be null on success");

                    return StatusCode(StatusCodes.Status500InternalServerError,
                        new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status500InternalServerError.ToString(),
                            Message = "User profile should not be null on success.",
                        });
                }

                //Create the url by combining the current address with the route to
                //get an LDAP account profile by account name.
                var uriBuilder = new UriBuilder(Request.Scheme, "_", 443, Request.Path);
                var requestUrl = uriBuilder.Uri;
                var createdAtUri = new Uri(requestUrl, "ldap/" + System.Web.HttpUtility.UrlEncode(ldapAccountProfile.AccountId));

                logger.LogOperationSuccessAuditMessage("add", "New LDAP account",
                    loginProfile.UserId, hostName, ldapAccountProfile.AccountId);
                return Created(createdAtUri, ldapAccountProfile);
            }

            logger.LogOperationFailureAuditMessage("add", "New LDAP account",
                loginProfile.UserId, hostName, $"Failed to add new LDAP user {body.AccountId}.");

            // body.AccountId stands in for the username in the error messages.
            return CreateObjectResultFromUserAuthError(userError, body.AccountId, body.Role);
        }

        /// <summary>
        /// Gets the list of LDAP accounts.
        /// </summary>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>A list of account profiles</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<ActionResult<IList<LdapAccountProfile>>> GetLdapAccountList(
            CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            // Returns the adapter's LDAP account list with 200. The attribute restricts this
            // action to admins.
            return Ok(usersAdapter.GetLdapAccountList());
        }

        /// <summary>
        /// Get a profile of an account.
        /// </summary>
        /// <param name="accountName">The account name.</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The account profile.</returns>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<ActionResult<LdapAccountProfile>> GetLdapAccountProfile(
            string accountName,
            CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);

            // The account name is validated with the username helper, so a blank name gets the
            // message The username is empty.
            var promptActionResult = ValidateUsernameParameter(accountName);

            if (promptActionResult != null)
            {
                return promptActionResult;
            }

            var sessionUsername = this.GetAuthenticatedUsername();

            //authorize the request: user is either requesting their own profile or requestor is an admin
            var sameUser = String.Equals(sessionUsername, accountName, StringComparison.OrdinalIgnoreCase);
            // The access rule matches GetLocalUserProfile: the account name must equal the session
            // name ignoring case, or the principal must hold the Admin role.
            var isAdmin = HttpContext.User.IsInRole(nameof(UserRole.Admin));

            var hostName = this.GetHostName();

            if (!sameUser && !isAdmin)
            {
                logger.LogWarning("Authorized user '{Username}' is not admin nor fetching their own data.", sessionUsername);

                return StatusCode(StatusCodes.Status403Forbidden, new ErrorResponseStatus
                {
                    Code = StatusCodes.Status403Forbidden.ToString(),
                    Message = $"Authorized user '{{Username}}' is not admin nor fetching their own data.".Replace("{Username}", sessionUsername),
                });
            }

            // Any result other than None, NoChange included, ends in the 404 below.
            var userError = usersAdapter.GetLdapAccountProfile(accountName, out var acctProfile);
            if (userError == UsersManagementError.None)
            {
                if (acctProfile == null)
                {
                    logger.LogOperationFailureAuditMessage("get", "Get Account",
                        sessionUsername, hostName, "User profile should not be null on success");

                    return StatusCode(StatusCodes.Status500InternalServerError,
                        new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status500InternalServerError.ToString(),
                            Message = "User profile should not be null on success.",
                        });
                }

                return Ok(acctProfile);
            }

            logger.LogWarning("User '{Username}' not found.", accountName);

            return NotFound(new ErrorResponseStatus
            {
                Code = StatusCodes.Status404NotFound.ToString(),
                Message = $"User '{{Username}}' not found.".Replace("{Username}", accountName),
            });
        }

        /// <summary>
        /// Removes the LDAP account from local directory.
        /// </summary>
        /// <param name="accountName">The account name.</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The status of the operation.</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<IActionResult> RemoveLdapAccount(
            string accountName,
            CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            var sessionUsername = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();
            // Name and host are read first so that every denial below can be audited.
            var promptActionResult = ValidateUsernameParameter(accountName);

            if (promptActionResult != null)
            {
                logger.LogOperationDenialAuditMessage("delete", "Username",
                    sessionUsername, hostName, "The username is missing or empty.");

                return promptActionResult;
            }

            // Check if the current active user (Admin) is trying self delete
            if (String.Equals(sessionUsername, accountName, StringComparison.OrdinalIgnoreCase))
            {
                logger.LogWarning("Authorized user '{Username}' cannot delete their own profile.", accountName);

                logger.LogOperationDenialAuditMessage("delete", "Username", sessionUsername, hostName,
                    $"Authorized user '{{Username}}' cannot delete their own profile.".Replace("{Username}", accountName));

                return StatusCode(StatusCodes.Status403Forbidden, new ErrorResponseStatus
                {
                    Code = StatusCodes.Status403Forbidden.ToString(),
                    Message = $"Authorized user '{{Username}}' cannot delete their own profile.".Replace("{Username}", sessionUsername),
                });
            }

            // The full login profile is needed only for the group rule that follows, and it is
            // read after the direct self-delete check.
            var loginProfile = this.GetCurrentLoggedInProfile(logger);

            // The group rule applies only when LoginType equals ldap exactly. This comparison is
            // case-sensitive, unlike the Enum.Parse in GetSelfUserProfile.
            if (loginProfile.LoginType == "ldap")
            {
                // selfDel is true when the session username differs from the profile's
                // MatchCriteria, ignoring case.
                var selfDel = !sessionUsername.Equals(loginProfile.MatchCriteria, StringComparison.OrdinalIgnoreCase);
                // removedGroupNames holds the keys of the caller's UserGroups entries whose value
                // is exactly Admin, which is the text of UserRole.Admin.ToString(). A null
                // UserGroups leaves it null.
                var removedGroupNames = loginProfile.UserGroups?
                    .Where(x => x.Value.Equals(UserRole.Admin.ToString()))
                    .Select(x => x.Key);
                // ldapAcctAdmins holds the AccountIds of the stored LDAP accounts whose role is
                // Admin. A null list leaves it null.
                var ldapAcctAdmins = usersAdapter.GetLdapAccountList()?
                    .Where(x => x.Role.Equals(UserRole.Admin))
                    .Select(x => x.AccountId);

                // Null sides become empty sequences. Intersect keeps the distinct names present in
                // both sequences, compared case-sensitively.
                var groupMatch = (removedGroupNames ?? Enumerable.Empty<string>())
                .Intersect(ldapAcctAdmins ?? Enumerable.Empty<string>()).ToList();
                // Denial needs three things: selfDel, at most one match, and that match equal to
                // accountName by ordinal ==. An empty intersection makes FirstOrDefault null,
                // which never equals the validated name, so exactly one match is required.
                // Example: groups Ops=Admin and Dev=User, admin accounts Ops and Sales,
                // intersection [Ops]. Removing Ops is refused and removing Sales proceeds. If both
                // Ops and Sales matched, the count of 2 would let either be removed.
                if (selfDel && groupMatch.Count < 2 && groupMatch?.FirstOrDefault() == accountName)
                {
                    logger.LogWarning("Authorized user '{Username}' cannot delete their own group profile.", accountName);

                    logger.LogOperationDenialAuditMessage("delete", "Username", sessionUsername, hostName,
                       $"Authorized user '{{Username}}' cannot delete their own group profile.".Replace("{Username}", sessionUsername));

                    return StatusCode(StatusCodes.Status403Forbidden, new ErrorResponseStatus
                    {
                        Code = StatusCodes.Status403Forbidden.ToString(),
                        Message = $"Authorized user '{{Username}}' cannot delete their own group profile.".Replace("{Username}", sessionUsername),
                    });

                }
            }

            // This call is reached only after every guard passes, and the adapter then removes the
            // account.
            var userError = usersAdapter.RemoveLdapAccount(accountName);

            if (userError <= UsersManagementError.None)
            {
                // The audit target text is the account name followed by has been deleted.
                logger.LogOperationSuccessAuditMessage("delete", "Username",
                    sessionUsername, hostName, string.Concat(accountName, " has been deleted."));
                return NoContent();
            }

            logger.LogOperationFailureAuditMessage("delete", "Username", sessionUsername,
                hostName, $"Failed to delete user {accountName}.");

            // UserRole.Admin only fills the mapper's role parameter.
            return CreateObjectResultFromUserAuthError(userError, accountName, UserRole.Admin);
        }

        /// <summary>
        /// Modifies the LDAP account object by new modifiable values.
        /// </summary>
        /// <param name="body">New profile values</param>
        /// <param name="accountName">The user name</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns></returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<IActionResult> ModifyLdapAccountRole(
            [FromBody] UserRoleEdition body,
            string accountName,
            CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            var sessionUsername = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            // The body is checked before the account name, in the same order as
            // ModifyLocalUserProfileName.
            if (body == null)
            {
                logger.LogOperationDenialAuditMessage("modify", "User profile",
                     sessionUsername, hostName);

                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "The body is missing, empty, or a deserialization error occurred."
                });
            }

            var objectResult = ValidateUsernameParameter(accountName);

            if (objectResult != null)
            {
                logger.LogOperationDenialAuditMessage("modify", "User role",
                    sessionUsername, hostName, "The username is missing or empty.");
                return objectResult;
            }

            //check if user trying to change their own role
            if (String.Equals(sessionUsername, accountName, StringComparison.OrdinalIgnoreCase))
            {
                // The self-change rule compares names only, ignoring case. Unlike
                // ModifyLocalUserProfile, it refuses even when the requested role equals the
                // caller's current one.
                logger.LogWarning("Authorized user '{Username}' cannot change their own role.", sessionUsername);

                logger.LogOperationDenialAuditMessage("modify", "User role",
                    sessionUsername, hostName,
                    $"Authorized user '{{Username}}' cannot change their own role.".Replace("{Username}", sessionUsername));

                return StatusCode(StatusCodes.Status403Forbidden, new ErrorResponseStatus
                {
                    Code = StatusCodes.Status403Forbidden.ToString(),
                    Message = $"Authorized user '{{Username}}' cannot change their own role.".Replace("{Username}", sessionUsername),
                });
            }

            // The adapter applies the body's role to the LDAP account named in the route.
            var userError = usersAdapter.ModifyLdapAccountRole(body, accountName);

            if (userError <= UsersManagementError.None)
            {
                logger.LogOperationSuccessAuditMessage("modify", "User role",
                    sessionUsername, hostName, $"{body.Role}");

                return NoContent();
            }

            logger.LogOperationFailureAuditMessage("modify", "User role",
                sessionUsername, hostName, $"Failed to modify user role to {body.Role}.");

            // body.Role is passed so that the RoleNotDefined message can show the requested role.
            return CreateObjectResultFromUserAuthError(userError, accountName, body.Role);
        }

        /// <summary>
        /// Initiate the process to connect to an LDAP server system.
        /// </summary>
        /// <param name="body">The authentication parameters.</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The status of the operation or error on failure.</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<ActionResult<LdapServerConnectionResponse>> BeginLdapServerConnection(
            [FromBody] OpenLdapServerConnection body,
            CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            var sessionUsername = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            if (body == null)
            {
                logger.LogOperationDenialAuditMessage("connect", "LDAP server",
                    sessionUsername, hostName);

                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "The body is missing, empty, or a deserialization error occurred."
                });
            }

            // The bind username inside the body is validated with the same helper as route names,
            // giving 400 when it is null or blank.
            var objectResult = ValidateUsernameParameter(body.Username);

            if (objectResult != null)
            {
                logger.LogOperationDenialAuditMessage("connect", "LDAP server",
                    sessionUsername, hostName, "The username is missing or empty.");
                return objectResult;
            }

            // A password made only of whitespace is refused, as are null and empty ones.
            if (string.IsNullOrWhiteSpace(body.Password))
            {
                logger.LogOperationDenialAuditMessage("connect", "LDAP server",
                    sessionUsername, hostName, "The password is missing or empty.");
                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "The password is missing or empty."
                });
            }

            // The adapter opens the LDAP connection and returns its response through the out
            // parameter. NoChange and None both count as success.
            var userError = usersAdapter.BeginLdapServerConnection(body, out var ldapResponse);

            if (userError <= UsersManagementError.None)
            {
                // A success without a response object is answered with 500, and it is recorded
                // through the denial helper.
                if (ldapResponse == null)
                {
                    logger.LogOperationDenialAuditMessage("connect", "LDAP server",
                        sessionUsername, hostName, "LDAP response is null on success.");

                    return StatusCode(StatusCodes.Status500InternalServerError,
                        new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status500InternalServerError.ToString(),
                            Message = "Error while updating internal data.",
                        });
                }

                logger.LogOperationSuccessAuditMessage("connect", "LDAP server",
                    sessionUsername, hostName, $"Connected to LDAP");

                // Returns 200 with the adapter's connection response.
                return Ok(ldapResponse);
            }

            // The binding error is checked before the generic mapper, so this action answers it
            // with 424 Failed Dependency instead of the mapper's 401, and writes no audit entry.
            if (userError == UsersManagementError.ServerBindingError)
            {
                return StatusCode(StatusCodes.Status424FailedDependency,
                new ErrorResponseStatus
                {
                    Code = StatusCodes.Status401Unauthorized.ToString(),
                    Message = "The LDAP credentials are incorrect.",
                });
            }

            logger.LogOperationFailureAuditMessage("connect", "LDAP server",
                sessionUsername, hostName, "Failed to create a connection to the LDAP server.");

            // No user is involved, so the empty username and UserRole.Admin only fill the mapper's
            // parameters.
            return CreateObjectResultFromUserAuthError(userError, string.Empty, UserRole.Admin);
        }

        /// <summary>
        /// Terminates an LDAP session from LDAP cache.
        /// </summary>
        /// <param name="ldapConnectionToken">The unique LDAP session.</param>
        /// <param name="cancellationToken">A token to monitor for request cancellation.</param>
        /// <returns>The status of the operation or error on failure.</returns>
        [Authorize(AuthenticationSchemes = "Bearer",
            Roles = nameof(UserRole.Admin))]
        public override async Task<IActionResult> EndLdapServerConnection(
            string ldapConnectionToken,
            CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(continueOnCapturedContext: false);
            var sessionUsername = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            // A null, empty or whitespace token is refused with 400 before the adapter is called.
            if (string.IsNullOrWhiteSpace(ldapConnectionToken))
            {
                logger.LogOperationDenialAuditMessage("disconnect", "LDAP server",
                    sessionUsername, hostName);

                return BadRequest(new ErrorResponseStatus
                {
                    Code = "400",
                    Message = "Missing LDAP token to complete the operation."
                });
            }

            // The adapter ends the session for the token. If it reports ConnectionTokenNotFound,
            // the mapper answers 404; ExpiredConnection gives 400.
            var userError = usersAdapter.EndLdapServerConnection(ldapConnectionToken);

            // NoChange and None both give 204.
            if (userError <= UsersManagementError.None)
            {
                logger.LogOperationSuccessAuditMessage("modify", "User role",
                    sessionUsername, hostName, $"Disconnected from LDAP server.");
                return NoContent();
            }

            logger.LogOperationFailureAuditMessage("modify", "User role",
                sessionUsername, hostName, $"Failed to disconnected from LDAP server.");

            return CreateObjectResultFromUserAuthError(userError, string.Empty, UserRole.Admin);
        }

        #endregion LDAP

        #region Private Method(s)

        /// <summary>
        /// Checks if the username parameter is null or empty.
        /// </summary>
        /// <param name="username">The user name</param>
        /// <returns>Null upon success. Otherwise an action result</returns>
        private BadRequestObjectResult ValidateUsernameParameter(string username)
        {
            // Null and blank names differ only in the message: null gives The username is missing,
            // while empty or whitespace gives The username is empty. Both are 400.
            if (username == null)
            {
                return BadRequest(new ErrorResponseStatus
                {
                    Code = StatusCodes.Status400BadRequest.ToString(),
                    Message = "The username is missing.",
                });
            }

            // IsNullOrWhiteSpace also matches null, but null was handled above. This branch
            // therefore covers empty strings and names made only of whitespace, such as three
            // spaces.
            if (string.IsNullOrWhiteSpace(username))
            {
                return BadRequest(new ErrorResponseStatus
                {
                    Code = StatusCodes.Status400BadRequest.ToString(),
                    Message = "The username is empty.",
                });
            }

            // Null signals that the name passed, which is why callers test the result for null. In
            // ActionResult<T> actions, the returned BadRequestObjectResult converts implicitly to
            // ActionResult<T>.
            return null;
        }

        /// <summary>
        /// Creates a prompt to client from service error.
        /// </summary>
        /// <param name="error">The user account error</param>
        /// <param name="username">The user name</param>
        /// <returns>The action result</returns>
        private ObjectResult CreateObjectResultFromUserAuthError(UsersManagementError error,
            string username = "", UserRole userRole = UserRole.Admin)
        {
            // Each case builds an ErrorResponseStatus whose Code is the numeric status as text,
            // such as 400, plus a message. The username and userRole arguments only feed message
            // text. Input validation errors give 400. Duplicates, reserved names, the user limit
            // and password validation give 409. Missed lookups give 404. LDAP server and internal
            // failures give 500, and bad LDAP credentials give 401.
            switch (error)
            {
                // NoChange and None are mapped here only for completeness. The callers treat every
                // value ordered at or below None as success and never pass these two.
                case UsersManagementError.NoChange:
                    return Ok(new ErrorResponseStatus
                    {
                        Code = StatusCodes.Status200OK.ToString(),
                        Message = "No change.",
                    });

                case UsersManagementError.None:
                    return Ok(new ErrorResponseStatus
                    {
                        Code = StatusCodes.Status200OK.ToString(),
                        Message = "Success.",
                    });

                // UsernameNull and UsernameEmpty carry the same null-versus-empty distinction as
                // ValidateUsernameParameter, for when the adapter reports those conditions.
                case UsersManagementError.UsernameNull:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = "The provided user name is missing.",
                        });
                    }

                case UsersManagementError.UsernameEmpty:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = "The provided user name is empty.",
                        });
                    }

                // The username argument is interpolated directly, so a call that relies on the
                // default empty string produces User '' not found.
                case UsersManagementError.UsernameNotFound:
                    {
                        return NotFound(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status404NotFound.ToString(),
                            Message = $"User '{username}' not found.",
                        });
                    }

                // Reserved and duplicate names conflict with existing state, so they get 409
                // rather than 400.
                case UsersManagementError.UsernameIsReserved:
                    {
                        return Conflict(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status409Conflict.ToString(),
                            Message = $"The provided user name {username} is reserved.",
                        });
                    }

                case UsersManagementError.UsernameDuplicate:
                    {
                        return Conflict(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status409Conflict.ToString(),
                            Message = $"A user profile with the user name {username} already exist.",
                        });
                    }

                case UsersManagementError.UsernameHasWhiteSpace:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided user name {username} contains at least one white space.",
                        });
                    }

                // The limits of 2 and 50 appear only in these message texts; this method checks
                // nothing and only reports the code it is given. Example: UsernameTooShort with
                // username a gives 400 and The provided user name a is less than 2 characters.
                case UsersManagementError.UsernameTooShort:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided user name {username} is less than 2 characters.",
                        });
                    }

                case UsersManagementError.UsernameTooLong:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided user name {username} exceeds 50 characters.",
                        });
                    }

                // The first-name and last-name cases identify the account by username, not by the
                // name value that failed.
                case UsersManagementError.FirstNameNull:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided first name of {username} is null.",
                        });
                    }

                case UsersManagementError.FirstNameWhiteSpace:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided first name of {username} contains at least one leading or trailing white space.",
                        });
                    }

                case UsersManagementError.FirstNameTooShort:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided first name of {username} is less than 2 characters.",
                        });
                    }

                case UsersManagementError.FirstNameTooLong:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided first name of {username} exceeds 50 characters.",
                        });
                    }

                case UsersManagementError.LastNameNull:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided last name of {username} is null.",
                        });
                    }

                case UsersManagementError.LastNameWhiteSpace:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided last name of {username} contains at least one leading or trailing white space.",
                        });
                    }

                case UsersManagementError.LastNameTooShort:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided last name of {username} is less than 2 characters.",
                        });
                    }

                case UsersManagementError.LastNameTooLong:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided last name of {username} exceeds 50 characters.",
                        });
                    }

                // userRole is printed by its enum name, so a caller that passed the UserRole.Admin
                // filler shows Admin here.
                case UsersManagementError.RoleNotDefined:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The provided user role {userRole} of {username} is not defined.",
                        });
                    }

                case UsersManagementError.RoleMustBeAdmin:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The role of user name {username} must be admin.",
                        });
                    }

                // TooManyUsers carries no name and is answered with 409 and a fixed message.
                case UsersManagementError.TooManyUsers:
                    {
                        return Conflict(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status409Conflict.ToString(),
                            Message = "The maximum number of users has been reached.",
                        });
                    }

                // The password messages never include the password or the username.
                case UsersManagementError.PasswordNull:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The password is null.",
                        });
                    }

                case UsersManagementError.PasswordNotConform:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The password doesn't meet the requirements.",
                        });
                    }

                // PasswordValidation is a 409, while the neighbouring PasswordNull and
                // PasswordNotConform are 400.
                case UsersManagementError.PasswordValidation:
                    {
                        return Conflict(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status409Conflict.ToString(),
                            Message = $"Password validation failed.",
                        });
                    }

                case UsersManagementError.DefaultAdminAlreadyRemoved:
                    {
                        return Conflict(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status409Conflict.ToString(),
                            Message = "The default admin has already been erased.",
                        });
                    }

                // Failure becomes 500 with a fixed text that carries no detail about the cause.
                case UsersManagementError.Failure:
                    {
                        return StatusCode(StatusCodes.Status500InternalServerError,
                            new ErrorResponseStatus
                            {
                                Code = StatusCodes.Status500InternalServerError.ToString(),
                                Message = "Error while updating internal data.",
                            });
                    }

                case UsersManagementError.PasswordChangedNotAllowed:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The password change of user name {username} is not allowed.",
                        });
                    }

                case UsersManagementError.AccountSourceNotDefined:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The account source of user name {username} is not defined.",
                        });
                    }

                case UsersManagementError.AccountTypeNotDefined:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"The account type of user name {username} is not defined.",
                        });
                    }

                case UsersManagementError.AccountSourceChangedNotAllowed:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"It is not allowed to change the account source (user name {username}).",
                        });
                    }

                case UsersManagementError.AccountTypeChangedNotAllowed:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = $"It is not allowed to change the account type (user name {username}).",
                        });
                    }

                // ServerNotFound, ServerConnectionError and NullConnection all report LDAP
                // connection problems as 500. The last two share the same message text.
                case UsersManagementError.ServerNotFound:
                    {
                        return StatusCode(StatusCodes.Status500InternalServerError,
                            new ErrorResponseStatus
                            {
                                Code = StatusCodes.Status500InternalServerError.ToString(),
                                Message = "The LDAP server is not found.",
                            });
                    }

                case UsersManagementError.ServerConnectionError:
                    {
                        return StatusCode(StatusCodes.Status500InternalServerError,
                            new ErrorResponseStatus
                            {
                                Code = StatusCodes.Status500InternalServerError.ToString(),
                                Message = "The LDAP server connection is null.",
                            });
                    }

                // Here a binding error becomes 401. BeginLdapServerConnection checks this code
                // before calling the mapper and answers 424, so this 401 reaches clients only from
                // other actions.
                case UsersManagementError.ServerBindingError:
                    return Unauthorized(new ErrorResponseStatus
                    {
                        Code = StatusCodes.Status401Unauthorized.ToString(),
                        Message = "The provided LDAP credentials are invalid.",
                    });

                case UsersManagementError.AccountNameNotExpectedFormat:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = "The provided LDAP account is not in the expected format.",
                        });
                    }

                case UsersManagementError.InvalidDomainName:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = "The provided LDAP domain name id not valid.",
                        });
                    }

                case UsersManagementError.NullConnection:
                    {
                        return StatusCode(StatusCodes.Status500InternalServerError,
                            new ErrorResponseStatus
                            {
                                Code = StatusCodes.Status500InternalServerError.ToString(),
                                Message = "The LDAP server connection is null.",
                            });
                    }

                // A token the adapter cannot find is answered with 404, while an expired
                // connection is answered with 400.
                case UsersManagementError.ConnectionTokenNotFound:
                    {
                        return NotFound(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status404NotFound.ToString(),
                            Message = $"The LDAP connection token is not found.",
                        });
                    }

                case UsersManagementError.ExpiredConnection:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = "The LDAP connection is expired.",
                        });
                    }

                case UsersManagementError.LdapUserIsNullOrEmpty:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = "The provided user name to access the LDAP server is null or empty.",
                        });
                    }

                case UsersManagementError.LdapPasswordIsNullOrEmpty:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = "The provided password to access the LDAP server is null or empty.",
                        });
                    }

                case UsersManagementError.LdapAccountNotFound:
                    {
                        return NotFound(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status404NotFound.ToString(),
                            Message = $"The LDAP account is not found.",
                        });
                    }

                case UsersManagementError.CertificateValidationFailed:
                    {
                        return StatusCode(StatusCodes.Status500InternalServerError,
                            new ErrorResponseStatus
                            {
                                Code = StatusCodes.Status500InternalServerError.ToString(),
                                Message = "Failed to validate the server certificate.",
                            });
                    }

                // OneAdminRequired is answered with 400 and a fixed message that names no account.
                case UsersManagementError.OneAdminRequired:
                    {
                        return BadRequest(new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status400BadRequest.ToString(),
                            Message = "One admin account is required.",
                        });
                    }

                // Any value without a case above lands here, including numeric values outside the
                // declared members. A warning is logged with the value.
                default:
                    logger.LogWarning("Unexpected error {Error}.", error);

                    // The message carries the enum name, or the bare number for an undeclared
                    // value, for example Unexpected error 99.
                    return StatusCode(StatusCodes.Status500InternalServerError,
                        new ErrorResponseStatus
                        {
                            Code = StatusCodes.Status500InternalServerError.ToString(),
                            Message = $"Unexpected error {error}.",
                        });
            }
        }
        #endregion Private Method(s)
    }
}
