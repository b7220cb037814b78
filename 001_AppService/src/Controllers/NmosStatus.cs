namespace AppService.Controllers
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.Json.Serialization;
    using J = Newtonsoft.Json;
    using FrameworkExt;
    using SignalR.Attributes;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Gets the status of the NMOS service.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("status.nmos")]
    public class NmosStatus : System.IEquatable<NmosStatus>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmosStatus" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public NmosStatus()
        {
        }

        public NmosStatus(System.Collections.Generic.List<NmosServerInformation> availableServers, NmosRegistryStatus connectedRegistryStatus, bool isEnabled, NmosNodeStatus nodeStatus)
        {
            IsEnabled = isEnabled;
            NodeStatus = nodeStatus;
            ConnectedRegistryStatus = connectedRegistryStatus;
            AvailableServers = availableServers;
        }

        /// <summary>
        /// True if NMOS is enabled on this device.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("isEnabled")]
        public bool IsEnabled { get; init; }

        /// <summary>
        /// The status of this device as an NMOS node.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("nodeStatus")]
        [System.ComponentModel.DataAnnotations.Required]
        public NmosNodeStatus NodeStatus { get; init; } = new NmosNodeStatus();

        [System.Text.Json.Serialization.JsonPropertyName("connectedRegistryStatus")]
        [System.ComponentModel.DataAnnotations.Required]
        public NmosRegistryStatus ConnectedRegistryStatus { get; init; } = new NmosRegistryStatus();

        [System.Text.Json.Serialization.JsonPropertyName("availableServers")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.List<NmosServerInformation> AvailableServers { get; init; } = new System.Collections.Generic.List<NmosServerInformation>();

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as NmosStatus);
        }
        
        /// <inheritdoc />
        public bool Equals(NmosStatus other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            return
                other.IsEnabled == IsEnabled &&
                other.NodeStatus.Equals(NodeStatus) &&
                other.ConnectedRegistryStatus.Equals(ConnectedRegistryStatus) &&
                other.AvailableServers.ContentEqual(AvailableServers);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (IsEnabled, NodeStatus, ConnectedRegistryStatus, AvailableServers).GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return @$"{{ {nameof(IsEnabled)} = {IsEnabled},  {nameof(NodeStatus)} = {NodeStatus}, {nameof(ConnectedRegistryStatus)} = {ConnectedRegistryStatus}, {nameof(AvailableServers)} = [{string.Join(", ", AvailableServers)}] }}";
        }

        #endregion Equality
    }
}
