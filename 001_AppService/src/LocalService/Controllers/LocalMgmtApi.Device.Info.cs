/*
 * Builds the device information for the management API's GET local/device/mgmt/information route,
 * which the shown base class declares. The controller reads three injected adapters: the device
 * label, the hostname from network status, and the control connector ID from network settings. It
 * then passes that ID back to the network status adapter to find the control interface's IPv4
 * address. A missing hostname or address becomes an empty string, which the
 * Required(AllowEmptyStrings = true) attributes on the DTO accept. The filled DTO is returned
 * synchronously, wrapped in a 200 OK result.
 */
#nullable enable
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when an object is directly inherited from another object with a discriminator.
#pragma warning disable 114 // Disable "CS0114 '{derivedDto}.RaisePropertyChanged(String)' hides inherited member 'dtoBase.RaisePropertyChanged(String)'. To make the current member override that implementation, add the override keyword. Otherwise add the new keyword." when an object is directly inherited from another object with a discriminator.
#pragma warning disable 472 // Disable "CS0472 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'
#pragma warning disable 612 // Disable "CS0612 '...' is obsolete"
#pragma warning disable 1573 // Disable "CS1573 Parameter '...' has no matching param tag in the XML comment for ...
#pragma warning disable 1591 // Disable "CS1591 Missing XML comment for publicly visible type or member ..."
#pragma warning disable 8073 // Disable "CS8073 The result of the expression is always 'false' since a value of type 'T' is never equal to 'null' of type 'T?'"
#pragma warning disable 3016 // Disable "CS3016 Arrays as attribute arguments is not CLS-compliant"
#pragma warning disable 8603 // Disable "CS8603 Possible null reference return"

using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using AppService.Controllers;

namespace LocalService.Controllers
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
            // The parameters come in alphabetical order (controlIpAddress, deviceName, hostname),
            // not in assignment order. All three are strings, so positional arguments given in the
            // wrong order compile and silently swap values.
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

#pragma warning restore 1591

namespace LocalService.Controllers
{
    [Microsoft.AspNetCore.Mvc.Consumes("application/json")]
    [Microsoft.AspNetCore.Mvc.Produces("application/json")]
    public partial class LocalMgmtDeviceInfoController : LocalService.Controllers.Mgmt_Device_InformationControllerBase
    {
        /// <summary>
        /// Source of the device label only.
        /// </summary>
        private readonly IDevicePublicDataAdapter deviceAdapter;
        /// <summary>
        /// Used twice per request: once for the hostname and once to look up the control interface
        /// status by connector ID.
        /// </summary>
        private readonly INetworkStatusAdapter networkStatusAdapter;
        /// <summary>
        /// Only tells which network connector is the control connector; the address itself comes
        /// from the status adapter.
        /// </summary>
        private readonly INetworkSettingsAdapter networkSettingsAdapter;

        /// <summary>
        /// The three adapters are supplied by ASP.NET Core's dependency injection when the
        /// controller is created for a request.
        /// </summary>
        public LocalMgmtDeviceInfoController(IDevicePublicDataAdapter deviceAdapter, INetworkStatusAdapter networkStatusAdapter, INetworkSettingsAdapter networkSettingsAdapter)
        {
            this.deviceAdapter = deviceAdapter;
            this.networkStatusAdapter = networkStatusAdapter;
            this.networkSettingsAdapter = networkSettingsAdapter;
        }

        /// <summary>
        /// Gets information about the device.
        /// </summary>
        /// <returns>Success</returns>
        public override Task<ActionResult<DeviceInformationForMgmt>> GetDeviceInformationForMgmt(CancellationToken cancellationToken = default)
        {
            // The label is taken from the device identity as it stands.
            var label = deviceAdapter.DeviceIdentity.Label;
            // A null hostname becomes an empty string so the response always carries a string for
            // this field.
            var hostname = networkStatusAdapter.PublicNetworkStatus.HostName ?? string.Empty;
            // This must run before the next line, because the status lookup is keyed by this
            // connector ID.
            var controlConnectorId = networkSettingsAdapter.PublicNetworkSettings.ControlNetworkConnector;
            // The result may be null, for example when no interface status exists for the
            // connector, so the next line reads it with null-conditional access.
            var controlInterfaceStatus = networkStatusAdapter.GetControlInterfaceStatusOfConnectionId(controlConnectorId);
            // Either a null interface status or a null Ipv4Status falls through to an empty string
            // rather than an error.
            var ipv4 = controlInterfaceStatus?.Ipv4Status?.Address ?? string.Empty;

            // Uses the parameterless constructor with init-only properties, which sets each field
            // by name.
            var result = new DeviceInformationForMgmt() {
                DeviceName = label,
                Hostname = hostname,
                ControlIpAddress = ipv4
            };

            // Nothing is awaited, so the finished result is wrapped in an already completed Task;
            // Ok produces a 200 response serialized as JSON.
            return Task.FromResult<ActionResult<DeviceInformationForMgmt>>(Ok(result));
        }
    }
}

#pragma warning restore 472
#pragma warning restore 612
#pragma warning restore 1573
#pragma warning restore 1591
#pragma warning restore 8073
#pragma warning restore 3016
#pragma warning restore 8603
