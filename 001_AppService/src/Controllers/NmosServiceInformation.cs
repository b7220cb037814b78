namespace AppService.Controllers
{
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Text.Json.Serialization;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Information about an NMOS service.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosServiceInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmosServiceInformation" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public NmosServiceInformation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NmosServiceInformation" /> class.
        /// </summary>
        /// <param name="authRequired">Whether authentication is required or not.</param>
        /// <param name="priority">The service priority.</param>
        /// <param name="protocol">The communication protocol.</param>
        /// <param name="serverAddress">The address of the server.</param>
        /// <param name="serverPort">The port number that the server is running on.</param>
        /// <param name="supportedApiVersions">A list with NMOS API versions that are supported.</param>
        public NmosServiceInformation(bool? authRequired, int? priority, NmosHttpProtocol? protocol, string serverAddress, int serverPort, System.Collections.Generic.List<NmosApiVersion> supportedApiVersions)
        {
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            SupportedApiVersions = supportedApiVersions;
            Priority = priority;
            Protocol = protocol;
            AuthRequired = authRequired;
        }

        /// <summary>
        /// The address of the NMOS server.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("serverAddress")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string ServerAddress { get; init; }

        /// <summary>
        /// The port number that the NMOS server is running on.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        [System.Text.Json.Serialization.JsonPropertyName("serverPort")]
        public int ServerPort { get; init; }

        /// <summary>
        /// A list with NMOS API versions that are supported.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("supportedApiVersions")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.List<NmosApiVersion> SupportedApiVersions { get; init; } = new System.Collections.Generic.List<NmosApiVersion>();

        /// <summary>
        /// The service priority. A user can add more than one instance of a server. If the host has a different priority, the client will use it instead.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0, 255)]
        [System.Text.Json.Serialization.JsonPropertyName("priority")]
        public int? Priority { get; init; }

        /// <summary>
        /// The communication protocol that is used.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("protocol")]
        public NmosHttpProtocol? Protocol { get; init; }

        /// <summary>
        /// Whether authentication is required or not.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("authRequired")]
        public bool? AuthRequired { get; init; }
    }
}
