namespace AppService.Controllers
{
    using System;
    using System.CodeDom.Compiler;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    using J = Newtonsoft.Json;
    using FrameworkExt;
    using SignalR.Attributes;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Represents the network time settings.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("settings.time.ntp")]
    public class TimeSettings : System.IEquatable<TimeSettings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSettings" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public TimeSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSettings" /> class.
        /// </summary>
        /// <param name="method">The time-keeping method.</param>
        /// <param name="ntpServers">The NTP servers.</param>
        public TimeSettings(TimeKeepingMethod method, System.Collections.Generic.List<string> ntpServers)
        {
            Method = method;
            NtpServers = ntpServers;
        }

        /// <summary>
        /// Ntp,
        ///FreeRunning.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("method")]
        public TimeKeepingMethod Method { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("ntpServers")]
        public System.Collections.Generic.List<string> NtpServers { get; init; }

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as TimeSettings);
        }
        
        /// <inheritdoc />
        public bool Equals(TimeSettings other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            if (Method != TimeKeepingMethod.Ntp) // Be careful here - we don't want "refresh" logic to be triggered just because the set/list of servers in the config is different
                return Method == other.Method;
            return
                Method == other.Method &&
                NtpServers.ContentEqual(other.NtpServers);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (Method, NtpServers).GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            if (Method == TimeKeepingMethod.FreeRunning) {
                return @$"{{ {nameof(Method)} = {Method} }}";
            }
            else {
                return @$"{{ {nameof(Method)} = {Method}, {nameof(NtpServers)} = {NtpServers} }}";
            }
        }

        #endregion Equality
    }
}
