namespace AppService.Controllers
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Text;
    using System.Text.Json.Serialization;
    using J = Newtonsoft.Json;
    using FrameworkExt;
    using SignalR.Attributes;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Information about an NMOS service
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("status.nmos.registry.service")]
    public class NmosServiceStatus : System.IEquatable<NmosServiceStatus>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmosServiceStatus" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public NmosServiceStatus()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NmosServiceStatus" /> class.
        /// </summary>
        /// <param name="nmosApiVersion">The negotiated NMOS API version.</param>
        /// <param name="serverAddress">The address of the server.</param>
        /// <param name="serverPort">The port number that the server is running on.</param>
        public NmosServiceStatus(NmosApiVersion nmosApiVersion, string serverAddress, int serverPort)
        {
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            NmosApiVersion = nmosApiVersion;
        }

        /// <summary>
        /// The address of the server
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonPropertyName("serverAddress")]
        public string ServerAddress { get; init; }

        /// <summary>
        /// The port number that the server is running on
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        [System.Text.Json.Serialization.JsonPropertyName("serverPort")]
        public int ServerPort { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("nmosApiVersion")]
        public NmosApiVersion NmosApiVersion { get; init; }

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as NmosServiceStatus);
        }
        
        /// <inheritdoc />
        public bool Equals(NmosServiceStatus other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            var equals = ServerAddress == other.ServerAddress && ServerPort == other.ServerPort && NmosApiVersion == other.NmosApiVersion;
            return equals;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = new HashCodeBuilder(261);
            hashCode.Add(ServerAddress);
            hashCode.Add(ServerPort);
            hashCode.Add(NmosApiVersion);
            return hashCode.Hash;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var toStringValue = new StringBuilder();
            toStringValue.Append(@$"{{ {nameof(ServerAddress)} = {ServerAddress}, ");
            toStringValue.Append(@$"{nameof(ServerPort)} = {ServerPort}, ");
            toStringValue.Append(@$"{nameof(NmosApiVersion)} = {NmosApiVersion}");
            toStringValue.Append(" }");
            return toStringValue.ToString();
        }

        #endregion Equality
    }
}
