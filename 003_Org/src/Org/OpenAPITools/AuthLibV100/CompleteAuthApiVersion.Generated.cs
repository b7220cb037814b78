using System = global::System;


namespace Org.OpenAPITools.AuthLibV100 {
    using System = global::System;


    /// <summary>
    /// Пример сгенерированного кода для узла module-dto, описанный в node-service.yaml
    /// первая build-версия
    /// </summary>
    #pragma warning disable 1591

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class CompleteAuthApiVersion 
    {
        /// <summary>
        /// The parameterless constructor is the one System.Text.Json uses; the properties are then
        /// filled through their init accessors.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public CompleteAuthApiVersion()
        {
        }
    
        /// <summary>
        /// The parameter order, detailed then major, is not the order of the property assignments,
        /// so positional callers must follow the signature.
        /// </summary>
        public CompleteAuthApiVersion(string detailedVersion, string majorVersion)
        {
            this.MajorVersion = majorVersion;
            this.DetailedVersion = detailedVersion;
        }
        
        /// <summary>
        /// Gets or initializes the <c>majorVersion</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("majorVersion")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string MajorVersion { get; init; }

        /// <summary>
        /// Gets or initializes the <c>detailedVersion</c> property.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("detailedVersion")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string DetailedVersion { get; init; }

    }
#pragma warning restore 1591
}
