namespace AppService.Controllers
{
    using System;
    using System.CodeDom.Compiler;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using J = Newtonsoft.Json;
    using FrameworkExt;
    using SignalR.Attributes;
    using AppService.Controllers;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Represents the network time status.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("status.time.ntp")]
    public class TimeKeepingStatus : System.IEquatable<TimeKeepingStatus>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeKeepingStatus" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public TimeKeepingStatus()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeKeepingStatus" /> class.
        /// </summary>
        /// <param name="currentTime">The current time</param>
        /// <param name="isNtpSyncAchieved">True if the NTP sync has been achieved.</param>
        /// <param name="method">The time-keeping method.</param>
        /// <param name="ntpServerInUse">The NTP server being used.</param>
        public TimeKeepingStatus(System.DateTimeOffset currentTime, System.Nullable<bool> isNtpSyncAchieved, TimeKeepingMethod method, string ntpServerInUse)
        {
            Method = method;
            CurrentTime = currentTime;
            NtpServerInUse = ntpServerInUse;
            IsNtpSyncAchieved = isNtpSyncAchieved;
        }

        [System.Text.Json.Serialization.JsonPropertyName("method")]
        public TimeKeepingMethod Method { get; init; }

        /// <summary>
        /// The current time following resolution of conflicts between the local
        ///clock and the selected protocol.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonPropertyName("currentTime")]
        public System.DateTimeOffset CurrentTime { get; init; }

        /// <summary>
        /// The NTP server being used to derive the timing information
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("ntpServerInUse")]
        public string NtpServerInUse { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("isNtpSyncAchieved")]
        public System.Nullable<bool> IsNtpSyncAchieved { get; init; }

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as TimeKeepingStatus);
        }
        
        /// <inheritdoc />
        public bool Equals(TimeKeepingStatus other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            if (Method != TimeKeepingMethod.Ntp)
                return Method == other.Method;
            return
                Method == other.Method &&
                NtpServerInUse == other.NtpServerInUse &&
                IsNtpSyncAchieved == other.IsNtpSyncAchieved &&
                CurrentTime == other.CurrentTime;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (Method).GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return @$"{{ {nameof(Method)} = {Method}, {nameof(CurrentTime)} = {CurrentTime}, {nameof(NtpServerInUse)} = {NtpServerInUse}, {nameof(IsNtpSyncAchieved)} = {IsNtpSyncAchieved} }}";
        }

        #endregion Equality
    }
}
