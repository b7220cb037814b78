/*
 * Declares the abstract version controller, whose routes sit under the "auth" prefix. A derived
 * class must supply both GET actions, and those actions inherit the route and verb attributes
 * declared here.
 */
using System = global::System;


namespace Org.OpenAPITools.AuthLibV100 {
    using System = global::System;

    /// <summary>
    /// Пример сегенерированного кода для котроллера с тегом name: auth-api-version, описанный в node-service.yaml
    /// первая build-версия
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    
    [global::Microsoft.AspNetCore.Mvc.Route("auth")]
    public abstract class API_VersionControllerBase : global::Microsoft.AspNetCore.Mvc.ControllerBase
    {
        /// <summary>
        /// The empty template means this action answers GET on "auth" itself and returns the list
        /// of API versions.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("", Name = "GetAuthApiVersions")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<System.Collections.Generic.IList<AuthApiVersion>>> GetAuthApiVersions(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Answers GET on "auth/apiversion" with a single CompleteAuthApiVersion object.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("apiversion", Name = "GetLatestAuthApiVersion")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<CompleteAuthApiVersion>> GetLatestAuthApiVersion(System.Threading.CancellationToken cancellationToken = default);
    }

}
