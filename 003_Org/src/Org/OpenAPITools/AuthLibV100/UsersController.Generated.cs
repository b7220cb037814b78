/*
 * Declares the abstract users controller. Every route begins with "auth/v1/users" and every action
 * ends with a CancellationToken, which MVC binds to the request's abort signal. Local accounts
 * live under local/{username}, LDAP accounts under ldap/{accountName}, and the caller's own
 * session under self. Several actions share a template and are told apart only by HTTP verb.
 * Bodies bind from JSON through FromBody, and the other string parameters bind from route values
 * of the same name.
 */
using System = global::System;


namespace AuthService.Controllers {
    using System = global::System;

    /// <summary>
    /// Пример сегенерированного кода для котроллера с тегом name: users, описанный в node-service.yaml
    /// первая build-версия
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    
    [global::Microsoft.AspNetCore.Mvc.Route("auth")]
    public abstract class UsersControllerBase : global::Microsoft.AspNetCore.Mvc.ControllerBase
    {
        /// <summary>
        /// GET on "auth/v1/users" returns the list of AuthenticationMode values, Local and Ldap.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users", Name = "GetSupportedAuthenticationModes")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<System.Collections.Generic.IList<AuthenticationMode>>> GetSupportedAuthenticationModes(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// GET on "auth/v1/users/firstlogin" answers with a single bool and takes no input besides
        /// cancellation.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/firstlogin", Name = "GetFactoryInit")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<bool>> GetFactoryInit(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// POST on "auth/v1/users/factoryinit" takes the same NewUser body as CreateLocalUser. It
        /// returns only the username and role, not the full profile.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPost]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/factoryinit", Name = "FactoryInit")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<MinimalUserProfile>> FactoryInit([global::Microsoft.AspNetCore.Mvc.FromBody] NewUser body, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// POST on "auth/v1/users/login" binds no body or parameters. Whatever identifies the user
        /// must therefore be read by the implementation from the request itself.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPost]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/login", Name = "Login")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<LoginResponse>> Login(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// POST on "auth/v1/users/local" creates a local account from a validated NewUser body and
        /// returns the resulting UserProfile.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPost]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/local", Name = "CreateLocalUser")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<UserProfile>> CreateLocalUser([global::Microsoft.AspNetCore.Mvc.FromBody] NewUser body, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// GET on the same template as CreateLocalUser, which only the verb distinguishes, and
        /// returns all local profiles.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/local", Name = "GetLocalUserList")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<System.Collections.Generic.IList<UserProfile>>> GetLocalUserList(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// GET on "auth/v1/users/local/{username}". The username segment binds to the parameter by
        /// name.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/local/{username}", Name = "GetLocalUserProfile")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<UserProfile>> GetLocalUserProfile(string username, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// PUT on the same template as GetLocalUserProfile, with the username from the route and
        /// the new names and role from the body. It returns a bare IActionResult, so the
        /// implementation chooses the status code without a typed body.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPut]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/local/{username}", Name = "ModifyLocalUserProfile")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> ModifyLocalUserProfile([global::Microsoft.AspNetCore.Mvc.FromBody] UserProfileEdition body, string username, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// DELETE on the same username template, distinguished from the two actions above only by
        /// verb.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpDelete]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/local/{username}", Name = "DeleteLocalUserProfile")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> DeleteLocalUserProfile(string username, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// PUT on ".../password" with a PasswordChange body. The username is again taken from the
        /// route.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPut]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/local/{username}/password", Name = "ChangeLocalUserPassword")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> ChangeLocalUserPassword([global::Microsoft.AspNetCore.Mvc.FromBody] PasswordChange body, string username, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// PUT on ".../role" with a UserRoleEdition body, the same body type that
        /// ModifyLdapAccountRole uses.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPut]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/local/{username}/role", Name = "ModifyLocalUserRole")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> ModifyLocalUserRole([global::Microsoft.AspNetCore.Mvc.FromBody] UserRoleEdition body, string username, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// PUT on ".../names" with a UserProfileName body, which changes the names without touching
        /// the role.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPut]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/local/{username}/names", Name = "ModifyLocalUserProfileName")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> ModifyLocalUserProfileName([global::Microsoft.AspNetCore.Mvc.FromBody] UserProfileName body, string username, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// POST on "auth/v1/users/ldap" with a NewLdapAccountProfile body, returning the stored
        /// LdapAccountProfile.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPost]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/ldap", Name = "AddLdapAccount")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<LdapAccountProfile>> AddLdapAccount([global::Microsoft.AspNetCore.Mvc.FromBody] NewLdapAccountProfile body, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// GET on the same template as AddLdapAccount, returning every LDAP account profile.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/ldap", Name = "GetLdapAccountList")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<System.Collections.Generic.IList<LdapAccountProfile>>> GetLdapAccountList(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// POST on "auth/v1/users/ldap/serverconnection" takes an OpenLdapServerConnection body and
        /// returns an LdapServerConnectionResponse.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPost]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/ldap/serverconnection", Name = "BeginLdapServerConnection")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<LdapServerConnectionResponse>> BeginLdapServerConnection([global::Microsoft.AspNetCore.Mvc.FromBody] OpenLdapServerConnection body, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// DELETE on ".../serverconnection/{ldapConnectionToken}", with the token taken from the
        /// last route segment.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpDelete]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/ldap/serverconnection/{ldapConnectionToken}", Name = "EndLdapServerConnection")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> EndLdapServerConnection(string ldapConnectionToken, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// GET on "auth/v1/users/ldap/{accountName}". A GET on "ldap/serverconnection" has no
        /// literal route for that verb, so it lands here with accountName set to
        /// "serverconnection".
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/ldap/{accountName}", Name = "GetLdapAccountProfile")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<LdapAccountProfile>> GetLdapAccountProfile(string accountName, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// DELETE on the same template as GetLdapAccountProfile. A DELETE on
        /// "ldap/serverconnection" without a token also matches here, with accountName
        /// "serverconnection".
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpDelete]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/ldap/{accountName}", Name = "RemoveLdapAccount")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> RemoveLdapAccount(string accountName, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// PUT on ".../ldap/{accountName}/role" with the same UserRoleEdition body as the local
        /// role change.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPut]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/ldap/{accountName}/role", Name = "ModifyLdapAccountRole")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> ModifyLdapAccountRole([global::Microsoft.AspNetCore.Mvc.FromBody] UserRoleEdition body, string accountName, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// GET on "auth/v1/users/self" takes no identifier. The implementation has to work out the
        /// caller from the request and returns a GenericUserProfile.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/self", Name = "GetSelfUserProfile")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<GenericUserProfile>> GetSelfUserProfile(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>
        /// POST on "auth/v1/users/self/logout" binds no body or parameters and returns a bare
        /// status result.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpPost]
        [global::Microsoft.AspNetCore.Mvc.Route("v1/users/self/logout", Name = "Logout")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> Logout(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
