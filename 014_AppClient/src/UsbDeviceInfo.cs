namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using Microsoft = global::Microsoft;

    /// <summary>
    /// Basic USB device information 
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UsbDeviceInfo 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public UsbDeviceInfo()
        {
        }

        /// <summary>
        /// SHA256 hash of USB-device identification string
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]

        public string Id { get; set; }

        /// <summary>
        /// USB-device identification string
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("deviceId")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]

        public string DeviceId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("family")]
        public UsbFamilyId Family { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("class")]
        public UsbClassId Class { get; set; }
    
        /// <summary>
        /// USB-device manufacturer
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("manufacturer")]
        public string Manufacturer { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("model")]
        public string Model { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("serialNumber")]
        public string SerialNumber { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static UsbDeviceInfo FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<UsbDeviceInfo>(data, options_);
        }
    }

}
