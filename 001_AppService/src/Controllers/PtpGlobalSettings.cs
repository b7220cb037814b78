namespace AppService.Controllers
{
    using System;
    using System.CodeDom.Compiler;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using J = Newtonsoft.Json;
    using FrameworkExt;
    using SignalR.Attributes;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Represents the global PTP settings.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("settings.time.ptp")]
    public class PtpGlobalSettings : System.IEquatable<PtpGlobalSettings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PtpGlobalSettings" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public PtpGlobalSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PtpGlobalSettings" /> class.
        /// </summary>
        /// <param name="isEnabled">True if PTP is enabled.</param>
        /// <param name="settings">The detailed settings for when PTP is enabled.</param>
        public PtpGlobalSettings(bool isEnabled, PtpSettings settings)
        {
            IsEnabled = isEnabled;
            Settings = settings;
        }

        /// <summary>
        /// True if PTP is enabled.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("isEnabled")]
        public bool IsEnabled { get; init; }

        /// <summary>
        /// The detailed settings for when PTP is enabled.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("settings")]
        public PtpSettings Settings { get; init; }

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as PtpGlobalSettings);
        }
        
        /// <inheritdoc />
        public bool Equals(PtpGlobalSettings other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            if (IsEnabled == false) {
                return IsEnabled == other.IsEnabled;
            }
            else {
                return
                    IsEnabled == other.IsEnabled &&
                    object.Equals(Settings, other.Settings);                    
            }
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (IsEnabled, Settings).GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return @$"{{ {nameof(IsEnabled)} = {IsEnabled}, {nameof(Settings)} = {Settings} }}";
        }

        #endregion Equality
    }
}
