namespace AppClient
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class DeviceInformationForMgmt {
        
        /// <summary>Initializes the type DeviceInformationForMgmt</summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public DeviceInformationForMgmt()
        {
        }
        
        /// <summary>Initializes the type DeviceInformationForMgmt
        ///
        /// Defines information about the device which are provided by the Device management API.
        /// </summary>
        /// <param name="deviceName">Gets the Label of the Device as provided via publisher settings.</param>
        /// <param name="hostname">Gets the hostname of the device.</param>
        /// <param name="controlIpAddress">Gets the ipv4 address of the control interface.</param>
        public DeviceInformationForMgmt(string controlIpAddress, string deviceName, string hostname)
        {
            // Parameters are alphabetical (controlIpAddress, deviceName, hostname) and all are
            // strings. Positional calls that mix them up still compile.
            this.DeviceName = deviceName;
            this.Hostname = hostname;
            this.ControlIpAddress = controlIpAddress;
        }

        /// <summary>Gets the Label of the Device as provided via publisher settings.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("deviceName")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string DeviceName { get; init; }

        /// <summary>Gets the hostname of the device.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("hostname")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Hostname { get; init; }

        /// <summary>Gets the ipv4 address of the control interface.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("controlIpAddress")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string ControlIpAddress { get; init; }
    }
}
