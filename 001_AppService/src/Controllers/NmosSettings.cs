namespace AppService.Controllers
{
    using System.CodeDom.Compiler;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using J = Newtonsoft.Json;
    using SignalR.Attributes;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Represents the NMOS settings.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("settings.nmos")]
    public class NmosSettings : System.IEquatable<NmosSettings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmosSettings" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public NmosSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NmosSettings" /> class.
        /// </summary>
        /// <param name="isEnabled">True if NMOS is enabled on this device.</param>
        /// <param name="nodeSettings">The settings for the NMOS node registration service.</param>
        /// <param name="registrySettings">The settings for the NMOS registry services</param>
        public NmosSettings(bool isEnabled, NmosNodeSettings nodeSettings, NmosRegistrySettings registrySettings)
        {
            IsEnabled = isEnabled;
            NodeSettings = nodeSettings;
            RegistrySettings = registrySettings;
        }

        /// <summary>
        /// True if NMOS is enabled on this device.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("isEnabled")]
        public bool IsEnabled { get; init; }

        /// <summary>
        /// The settings for the NMOS node registration service.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("nodeSettings")]
        [System.ComponentModel.DataAnnotations.Required]
        public NmosNodeSettings NodeSettings { get; init; } = new NmosNodeSettings();

        /// <summary>
        /// The settings for the NMOS registry services
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("registrySettings")]
        [System.ComponentModel.DataAnnotations.Required]
        public NmosRegistrySettings RegistrySettings { get; init; } = new NmosRegistrySettings();

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as NmosSettings);
        }
        
        /// <inheritdoc />
        public bool Equals(NmosSettings other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            if (other.IsEnabled)
                return other.IsEnabled == IsEnabled && other.NodeSettings.Equals(NodeSettings) && other.RegistrySettings.Equals(RegistrySettings);
            return other.IsEnabled == IsEnabled;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            if (IsEnabled)
                return (IsEnabled, NodeSettings, RegistrySettings).GetHashCode();
            return IsEnabled.GetHashCode(); 
        }

        /// <inheritdoc />
        public override string ToString()
        {
            if (IsEnabled)
                return @$"{{ {nameof(IsEnabled)} = {IsEnabled},  {nameof(NodeSettings)} = {NodeSettings}, {nameof(RegistrySettings)} = {RegistrySettings} }}";
            else
                return @$"{{ {nameof(IsEnabled)} = {IsEnabled} }}";
        }

        #endregion Equality
    }
}
