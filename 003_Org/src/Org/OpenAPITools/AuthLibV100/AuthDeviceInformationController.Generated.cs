/*
 * Declares the abstract paths controller under the "auth" prefix, with a single GET action that a
 * derived class implements.
 */
using System = global::System;


namespace Org.OpenAPITools.AuthLibV100 {
    using System = global::System;

    /// <summary>
    /// Пример сегенерированного кода для котроллера с тегом name: auth-device-information, описанный в node-service.yaml
    /// первая build-версия
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    
    [global::Microsoft.AspNetCore.Mvc.Route("auth")]
    public abstract class API_PathsControllerBase : global::Microsoft.AspNetCore.Mvc.ControllerBase
    {
        /// <summary>
        /// Combined with the class prefix, the template is "auth/v1". Because that template itself
        /// begins with "auth/v1", the path list built by the derived class includes this endpoint.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.HttpGet]
        [global::Microsoft.AspNetCore.Mvc.Route("v1", Name = "GetAuthApiPaths")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<System.Collections.Generic.IList<string>>> GetAuthApiPaths(System.Threading.CancellationToken cancellationToken = default);
    }

}
