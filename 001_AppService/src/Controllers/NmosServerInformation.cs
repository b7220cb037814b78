namespace AppService.Controllers
{
    using System.CodeDom.Compiler;
    using System.Text.Json.Serialization;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Information about an NMOS server.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosServerInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmosServerInformation" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public NmosServerInformation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NmosServerInformation" /> class.
        /// </summary>
        /// <param name="queryService">The NMOS query service information.</param>
        /// <param name="registrationService">The NMOS registration service information.</param>
        public NmosServerInformation(NmosServiceInformation queryService, NmosServiceInformation registrationService)
        {
            RegistrationService = registrationService;
            QueryService = queryService;
        }

        /// <summary>
        /// The NMOS Registration Service information.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("registrationService")]
        public NmosServiceInformation RegistrationService { get; init; }

        /// <summary>
        /// The NMOS Query Service information.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("queryService")]
        public NmosServiceInformation QueryService { get; init; }
    }
}
