using System = global::System;


namespace AuthService.Controllers {
    using System = global::System;


    /// <summary>
    /// Пример сегенерированного кода для узла module-dto, описанный в node-service.yaml
    /// первая build-версия
    /// </summary>
    #pragma warning disable 1591

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AllAuthenticationMode : global::System.Collections.ObjectModel.Collection<AuthenticationMode>
    {
        /// <summary>
        /// Deserialised as a JSON array of AuthenticationMode values.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public AllAuthenticationMode() : base()
        {
        }
    }
    /// <summary>
    /// Way a user logs in; the claim values "local" and "ldap" parse to it ignoring case.
    /// </summary>
    public enum AuthenticationMode
    {
        Local = 0,
        Ldap = 1,
    }
#pragma warning restore 1591
}
