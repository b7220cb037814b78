using AuthService.Controllers;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;




namespace AuthLocalService.Controllers
{
    using System = global::System;


    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Microsoft.AspNetCore.Mvc.Route("auth_local")]
    public abstract partial class UsersControllerBase : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("users/anyOsdUserConnected", Name = "AnyOsdUserConnected")]
        public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<bool>> AnyOsdUserConnected(System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class ErrorResponseStatus
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public ErrorResponseStatus()
        {
        }

        public ErrorResponseStatus(System.Collections.Generic.IDictionary<string, object> additionalProperties, string code, string exceptionType, string message)
        {
            Code = code;
            Message = message;
            ExceptionType = exceptionType;
            AdditionalProperties = additionalProperties;
        }

        [System.Text.Json.Serialization.JsonPropertyName("code")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Code { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("message")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Message { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("exceptionType")]
        public string ExceptionType { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("additionalProperties")]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get; init; }
    }
}
