namespace AppService.Controllers
{
    using System;
    using System.CodeDom.Compiler;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using J = Newtonsoft.Json;
    using FrameworkExt;

    #pragma warning disable // Disable all warnings

    /// <summary>
    /// Represents the PTP settings (when enabled).
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PtpSettings : System.IEquatable<PtpSettings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PtpSettings" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public PtpSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PtpSettings" /> class.
        /// </summary>
        /// <param name="domain">The PTP domain.</param>
        /// <param name="isDelayReqEnabled">True if delay request is enabled.</param>
        /// <param name="logAnnounceInterval">The log probability message interval (to the power of 2).</param>
        /// <param name="logDelayReqInterval">The log minimum delay request interval (to the power of 2).</param>
        /// <param name="logSyncInterval">The log sync packet transmission interval (to the power of 2).</param>
        /// <param name="mode">The PTP mode.</param>
        /// <param name="priority1">The PTP priority 1 value.</param>
        /// <param name="priority1Mode">The mode of the priority 1 value.</param>
        /// <param name="priority2">The PTP priority 2 value.</param>
        /// <param name="priority2Mode">The mode of the priority 2 value.</param>
        public PtpSettings(int domain, bool isDelayReqEnabled, int logAnnounceInterval, int logDelayReqInterval, int logSyncInterval, PtpMode mode, int priority1, PtpPriorityMode priority1Mode, int priority2, PtpPriorityMode priority2Mode)
        {
            Mode = mode;
            Domain = domain;
            LogSyncInterval = logSyncInterval;
            LogAnnounceInterval = logAnnounceInterval;
            LogDelayReqInterval = logDelayReqInterval;
            IsDelayReqEnabled = isDelayReqEnabled;
            Priority1Mode = priority1Mode;
            Priority1 = priority1;
            Priority2Mode = priority2Mode;
            Priority2 = priority2;
        }

        /// <summary>
        /// The PTP mode. Auto,
        ///Master,
        ///Slave.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("mode")]
        public PtpMode Mode { get; init; }

        /// <summary>
        /// The log sync packet transmission interval (to the power of 2).
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(-7, 1)]
        [System.Text.Json.Serialization.JsonPropertyName("logSyncInterval")]
        public int LogSyncInterval { get; init; }

        /// <summary>
        /// The log probability message interval (to the power of 2).
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0, 4)]
        [System.Text.Json.Serialization.JsonPropertyName("logAnnounceInterval")]
        public int LogAnnounceInterval { get; init; }

        /// <summary>
        /// The log minimum delay request interval (to the power of 2).
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0, 5)]
        [System.Text.Json.Serialization.JsonPropertyName("logDelayReqInterval")]
        public int LogDelayReqInterval { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("isDelayReqEnabled")]
        public bool IsDelayReqEnabled { get; init; }

        /// <summary>
        /// Auto,
        ///Custom,
        ///Disabled.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("priority1Mode")]
        public PtpPriorityMode Priority1Mode { get; init; }

        [System.ComponentModel.DataAnnotations.Range(1, 255)]
        [System.Text.Json.Serialization.JsonPropertyName("priority1")]
        public int Priority1 { get; init; }

        /// <summary>
        /// Auto,
        ///Custom,
        ///Disabled.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("priority2Mode")]
        public PtpPriorityMode Priority2Mode { get; init; }

        [System.ComponentModel.DataAnnotations.Range(1, 255)]
        [System.Text.Json.Serialization.JsonPropertyName("priority2")]
        public int Priority2 { get; init; }

        /// <summary>
        /// The PTP domain.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0, 127)]
        [System.Text.Json.Serialization.JsonPropertyName("domain")]
        public int Domain { get; init; } = 127;

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as PtpSettings);
        }
        
        /// <inheritdoc />
        public bool Equals(PtpSettings other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            return
                Mode == other.Mode &&
                IsDelayReqEnabled == other.IsDelayReqEnabled &&
                LogDelayReqInterval == other.LogDelayReqInterval &&
                Domain == other.Domain &&
                LogAnnounceInterval == other.LogAnnounceInterval &&
                LogSyncInterval == other.LogSyncInterval &&
                Priority1Mode == other.Priority1Mode && Priority1 == other.Priority1 &&
                Priority2Mode == other.Priority2Mode && Priority2 == other.Priority2;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (IsDelayReqEnabled, LogDelayReqInterval, Domain, LogAnnounceInterval, LogSyncInterval, Priority1Mode, Priority1, (Priority2Mode, Priority2)).GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return @$"{{ {nameof(Mode)} = {Mode}, {nameof(Domain)} = {Domain}, {nameof(IsDelayReqEnabled)} = {IsDelayReqEnabled}, {nameof(LogDelayReqInterval)} = {LogDelayReqInterval}, {nameof(LogSyncInterval)} = {LogSyncInterval}, {nameof(LogAnnounceInterval)} = {LogAnnounceInterval},{nameof(Priority1Mode)} = {Priority1Mode},{nameof(Priority1)} = {Priority1},{nameof(Priority2Mode)} = {Priority2Mode},{nameof(Priority2)} = {Priority2} }}";
        }

        #endregion Equality
    }
}
