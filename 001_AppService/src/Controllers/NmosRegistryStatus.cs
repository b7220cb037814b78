namespace AppService.Controllers
{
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
    /// The status of a connected NMOS Query service
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("status.nmos.registry")]
    public class NmosRegistryStatus : System.IEquatable<NmosRegistryStatus>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmosRegistryStatus" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public NmosRegistryStatus()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NmosRegistryStatus" /> class.
        /// </summary>
        /// <param name="queryService">The status of the NMOS query service.</param>
        /// <param name="registrationService">The status of the NMOS registration service.</param>
        public NmosRegistryStatus(NmosServiceStatus queryService, NmosServiceStatus registrationService)
        {
            RegistrationService = registrationService;
            QueryService = queryService;
        }

        /// <summary>
        /// The NMOS Registration Service status.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("registrationService")]
        public NmosServiceStatus RegistrationService { get; init; }

        /// <summary>
        /// The NMOS Query Service status.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("queryService")]
        public NmosServiceStatus QueryService { get; init; }

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as NmosRegistryStatus);
        }
        
        /// <inheritdoc />
        public bool Equals(NmosRegistryStatus other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            var equals = object.Equals(RegistrationService, other.RegistrationService) && object.Equals(QueryService, other.QueryService);
            return equals;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (RegistrationService, QueryService).GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var toStringValue = new StringBuilder();
            toStringValue.Append(@$"{{ {nameof(RegistrationService)} = {RegistrationService}, ");
            toStringValue.Append(@$"{nameof(QueryService)} = {QueryService}");
            toStringValue.Append(" }");
            return toStringValue.ToString();
        }

        #endregion Equality
    }
}
