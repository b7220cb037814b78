using System = global::System;


namespace Org.OpenAPITools.AuthLibV100 {
    using System = global::System;


    /// <summary>
    /// Пример сегенерированного кода для узла module-dto, описанный в node-service.yaml
    /// первая build-версия
    /// </summary>
    #pragma warning disable 1591

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AllAuthApiVersions : global::System.Collections.ObjectModel.Collection<Org.OpenAPITools.AuthLibV100.AuthApiVersion>
    {
        /// <summary>
        /// Deserialised as a plain JSON array of AuthApiVersion values.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public AllAuthApiVersions() : base()
        {
        }
    }
    /// <summary>
    /// Versions of the API, oldest first; the names appear in the routes (auth/v1).
    /// </summary>
    public enum AuthApiVersion
    {
        v1 = 0,
    }
#pragma warning restore 1591
}
