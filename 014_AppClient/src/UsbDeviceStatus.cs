namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using Microsoft = global::Microsoft;

    /// <summary>
    /// Extended USB device state information
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UsbDeviceStatus 
    {
        [System.Text.Json.Serialization.JsonPropertyName("info")]
        [System.ComponentModel.DataAnnotations.Required]
        public UsbDeviceInfo Info { get; set; } = new UsbDeviceInfo();

        /// <summary>
        /// Identifiers of USB buses which given USB-device is referred to
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("busIds")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.ICollection<string> BusIds { get; set; } = new System.Collections.ObjectModel.Collection<string>();

        [System.Text.Json.Serialization.JsonConstructor]
        public UsbDeviceStatus()
        {
        }

        /// <summary>
        /// Effective rule of this device which is forced on device by service child process when device gets connected
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("effectiveRule")]
        public UsbRule EffectiveRule { get; set; }

        /// <summary>
        /// Lock ID (inf settings.Destination) to which this device is actually assigned
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("effectiveDestination")]
        public string EffectiveDestination { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static UsbDeviceStatus FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<UsbDeviceStatus>(data, options_);
        }
    }

}
