using System.Collections.Generic;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PepSettings
    {

        [System.Text.Json.Serialization.JsonPropertyName("psks")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.List<PskIdAndPsk> Psks { get; init; } = new System.Collections.Generic.List<PskIdAndPsk>();

        [System.Text.Json.Serialization.JsonPropertyName("encryptedStreams")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.List<StreamToEncrypt> EncryptedStreams { get; init; } = new System.Collections.Generic.List<StreamToEncrypt>();

        [System.Text.Json.Serialization.JsonConstructor]
        public PepSettings()
        {
        }

        public PepSettings(System.Collections.Generic.List<StreamType> encryptableStreams, System.Collections.Generic.List<StreamToEncrypt> encryptedStreams, System.Collections.Generic.List<PskIdAndPsk> psks)
        {
            Psks = psks;
            EncryptableStreams = encryptableStreams;
            EncryptedStreams = encryptedStreams;
        }

        [System.Text.Json.Serialization.JsonPropertyName("encryptableStreams")]
        public System.Collections.Generic.List<StreamType> EncryptableStreams { get; init; }
    }
}
