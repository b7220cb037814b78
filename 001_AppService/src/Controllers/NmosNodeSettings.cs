namespace AppService.Controllers
{
    using System.CodeDom.Compiler;
    using System.Text;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using J = Newtonsoft.Json;
    using FrameworkExt;
    using SignalR.Attributes;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Represents the NMOS node settings.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("settings.nmos.node")]
    public class NmosNodeSettings : System.IEquatable<NmosNodeSettings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmosNodeSettings" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public NmosNodeSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NmosNodeSettings" /> class.
        /// </summary>
        /// <param name="connectorOverride">The network connector to advertise over.</param>
        /// <param name="portNumber">The port number to advertise.</param>
        public NmosNodeSettings(NetworkConnectorId? connectorOverride, int? portNumber)
        {
            PortNumber = portNumber;
            ConnectorOverride = connectorOverride;
        }

        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        [System.Text.Json.Serialization.JsonPropertyName("portNumber")]
        public int? PortNumber { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("connectorOverride")]
        public NetworkConnectorId? ConnectorOverride { get; init; }

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as NmosNodeSettings);
        }
        
        /// <inheritdoc />
        public bool Equals(NmosNodeSettings other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            return
                PortNumber == other.PortNumber &&
                ConnectorOverride == other.ConnectorOverride;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = new HashCodeBuilder(521);
            hashCode.Add(PortNumber);
            hashCode.Add(ConnectorOverride);
            return hashCode.Hash;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var toStringValue = new StringBuilder();
            toStringValue.Append(@$"{{ {nameof(PortNumber)} = {PortNumber}, {nameof(ConnectorOverride)} = {ConnectorOverride} }}");
            return toStringValue.ToString();
        }

        #endregion Equality
    }
}
