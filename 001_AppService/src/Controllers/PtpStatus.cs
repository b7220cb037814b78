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
    /// Gets the status of the PTP service.
    /// </summary>
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("status.time.ptp")]
    public class PtpStatus : System.IEquatable<PtpStatus>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PtpStatus" /> class.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public PtpStatus()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PtpStatus" /> class.
        /// </summary>
        /// <param name="clockIdentity">The current clock identity.</param>
        /// <param name="rawOffset">The current PTP Master to System Clock offset.</param>
        /// <param name="state">The current state.</param>
        /// <param name="syncInterval">The current sync interval.</param>
        public PtpStatus(string clockIdentity, string rawOffset, PtpState state, System.Nullable<int> syncInterval)
        {
            State = state;
            ClockIdentity = clockIdentity;
            SyncInterval = syncInterval;
            RawOffset = rawOffset;
        }

        /// <summary>
        /// Disabled,
        ///Initializing,
        ///Faulty,
        ///Disabled,
        ///Listening,
        ///PreMaster,
        ///Master,
        ///Passive,
        ///Uncalibrated,
        ///Slave.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("state")]
        public PtpState State { get; init; }

        /// <summary>
        /// The current clock identity.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("clockIdentity")]
        public string ClockIdentity { get; init; }

        /// <summary>
        /// The current sync interval (in seconds).
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("syncInterval")]
        public System.Nullable<int> SyncInterval { get; init; }

        /// <summary>
        /// The current PTP Master to System Clock offset (in seconds).
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("rawOffset")]
        public string RawOffset { get; init; }

        #region Equality

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as PtpStatus);
        }
        
        /// <inheritdoc />
        public bool Equals(PtpStatus other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
                
            if (State == PtpState.Disabled)
                return State == other.State;
            return
                State == other.State &&
                ClockIdentity == other.ClockIdentity &&
                SyncInterval == other.SyncInterval &&
                RawOffset == other.RawOffset;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (State, ClockIdentity, SyncInterval, RawOffset).GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            if (State == PtpState.Disabled) {
                return @$"{{ {nameof(State)} = {State} }}";
            }
            else {
                return @$"{{ {nameof(State)} = {State}, {nameof(ClockIdentity)} = {ClockIdentity}, {nameof(SyncInterval)} = {SyncInterval}, {nameof(RawOffset)} = {RawOffset} }}";
            }
        }

        #endregion Equality
    }
}
