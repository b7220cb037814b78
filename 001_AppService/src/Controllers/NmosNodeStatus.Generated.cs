using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("status.nmos.node")]
    public class NmosNodeStatus : System.IEquatable<NmosNodeStatus>
    {

        [System.Text.Json.Serialization.JsonConstructor]
        public NmosNodeStatus()
        {
        }

        public NmosNodeStatus(string deviceDescription, string deviceName, NetworkConnectorId? networkConnectorId, string nodeDescription, string nodeName, int portNumber, NmosRegistryCommunicationStatus registrationStatus)
        {
            NetworkConnectorId = networkConnectorId;
            PortNumber = portNumber;
            RegistrationStatus = registrationStatus;
            NodeName = nodeName;
            NodeDescription = nodeDescription;
            DeviceName = deviceName;
            DeviceDescription = deviceDescription;
        }

        [System.Text.Json.Serialization.JsonPropertyName("networkConnectorId")]
        public NetworkConnectorId? NetworkConnectorId { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("portNumber")]
        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        public int PortNumber { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("registrationStatus")]
        public NmosRegistryCommunicationStatus RegistrationStatus { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("nodeName")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string NodeName { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("nodeDescription")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string NodeDescription { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("deviceName")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string DeviceName { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("deviceDescription")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string DeviceDescription { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as NmosNodeStatus);
        }
        public bool Equals(NmosNodeStatus other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return
                (NetworkConnectorId == other.NetworkConnectorId)
                    &&
                (PortNumber == other.PortNumber || PortNumber.Equals(other.PortNumber))
                    &&
                (RegistrationStatus == other.RegistrationStatus || RegistrationStatus.Equals(other.RegistrationStatus))
                    &&
                (NodeName == other.NodeName)
                    &&
                (NodeDescription == other.NodeDescription)
                    &&
                (DeviceName == other.DeviceName)
                    &&
                (DeviceDescription == other.DeviceDescription);

        }

        public override int GetHashCode()
        {
            return (NetworkConnectorId, PortNumber, RegistrationStatus, NodeName, NodeDescription).GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(NodeName)} = {NodeName}, {nameof(NodeDescription)} = {NodeDescription}, {nameof(NetworkConnectorId)} = {NetworkConnectorId}" +
                $",{nameof(RegistrationStatus)} = {RegistrationStatus}, {nameof(PortNumber)} = {PortNumber} " + "}";
        }
    }
}
