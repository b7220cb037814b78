namespace AppService.Controllers
{
    using System;
    using System.CodeDom.Compiler;
    using System.Text;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using J = Newtonsoft.Json;
    using FrameworkExt;
    using SignalR.Attributes;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Represents the NMOS registry settings.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("settings.nmos.registry")]
    public class NmosRegistrySettings : System.IEquatable<NmosRegistrySettings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmosRegistrySettings" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public NmosRegistrySettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NmosRegistrySettings" /> class.
        /// </summary>
        /// <param name="discoveryMethod">The method for how to discover NMOS APIs.</param>
        /// <param name="manualAddress">The address to use for resolving NMOS RDS API.</param>
        /// <param name="manualQueryPort">The port to use for a manual datasource for NMOS Query.</param>
        /// <param name="manualRegistrationPort">The port to use for a manual datasource for NMOS Registration.</param>
        /// <param name="nmosApiVersion">The NMOS API version to use.</param>
        public NmosRegistrySettings(NmosRegistryDiscoveryMethod discoveryMethod, string manualAddress, int? manualQueryPort, int? manualRegistrationPort, NmosApiVersion nmosApiVersion)
        {
            DiscoveryMethod = discoveryMethod;
            ManualAddress = manualAddress;
            ManualRegistrationPort = manualRegistrationPort;
            ManualQueryPort = manualQueryPort;
            NmosApiVersion = nmosApiVersion;
        }

        [System.Text.Json.Serialization.JsonPropertyName("discoveryMethod")]
        public NmosRegistryDiscoveryMethod DiscoveryMethod { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("manualAddress")]
        public string ManualAddress { get; init; }

        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        [System.Text.Json.Serialization.JsonPropertyName("manualRegistrationPort")]
        public int? ManualRegistrationPort { get; init; }

        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        [System.Text.Json.Serialization.JsonPropertyName("manualQueryPort")]
        public int? ManualQueryPort { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("nmosApiVersion")]
        public NmosApiVersion NmosApiVersion { get; init; }

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as NmosRegistrySettings);
        }
        
        /// <inheritdoc />
        public bool Equals(NmosRegistrySettings other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            var equals = DiscoveryMethod == other.DiscoveryMethod && NmosApiVersion == other.NmosApiVersion;
            if (equals && DiscoveryMethod == NmosRegistryDiscoveryMethod.Manual)
                equals = ManualAddress == other.ManualAddress && ManualRegistrationPort == other.ManualRegistrationPort && ManualQueryPort == other.ManualQueryPort;
            return equals;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = new HashCodeBuilder(521);
            hashCode.Add(DiscoveryMethod);
            hashCode.Add(NmosApiVersion);
            if (DiscoveryMethod == NmosRegistryDiscoveryMethod.Manual)
            {
                hashCode.Add(ManualAddress);
                hashCode.Add(ManualRegistrationPort);
            }
            return hashCode.Hash;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var toStringValue = new StringBuilder();
            toStringValue.Append(@$"{{ {nameof(DiscoveryMethod)} = {DiscoveryMethod}");
            if (DiscoveryMethod == NmosRegistryDiscoveryMethod.Manual)
                toStringValue.Append(@$", {nameof(ManualAddress)} = {ManualAddress}, {nameof(ManualRegistrationPort)} = {ManualRegistrationPort}, {nameof(ManualQueryPort)} = {ManualQueryPort}");
            toStringValue.Append(" }");
            return toStringValue.ToString();
        }

        #endregion Equality
    }
}
