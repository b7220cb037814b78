/*
 * Groups diagnostic data into one immutable record made of a TelemetryControlSettings, a
 * TelemetryInfo, a DiagnosticStatus and an OtherSettings. The parameterless constructor fills all
 * four with zero or false values, but leaves the status's RegistryServer and ServicesStatus null.
 * DiagnosticStatus is a second record holding a registration flag, a reserved value, a server
 * status and a list of service statuses. Both records implement equality, hashing and text output
 * over their properties in declaration order, and with expressions copy them through their private
 * copy constructors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace ConvertIP.Types;

public sealed record DiagnosticDataCollection
{
    /// <summary>
    /// SetsRequiredMembers lets new DiagnosticDataCollection() compile without an initializer,
    /// because this constructor assigns all four required properties itself.
    /// </summary>
    [SetsRequiredMembers]
    public DiagnosticDataCollection()
    {
        R5DiagnosticControlSettings = new TelemetryControlSettings()
        {
            CaptureRejectedPackets = PacketResolution.Disabled,
            DiagExpectedJitter = 0,
            DiagStreamIndex = 0,
            PushIgmpReports = false
        };

        R5StreamingConfig = new TelemetryInfo()
        {
            StreamIndex = 0,
            MissingPacketMain = 0,
            MissingPacketSec = 0,
            FecCorErr = 0,
            Replay = 0,
            Skip = 0,
            FrameErr = 0,
            FirstPacketToNextFrame = 0,
            FirstPacketToLastPacket = 0,
            FirstPacketVsRedundancy = 0,
            FirstPacketWdmaVsVout = 0,
            IsFirstPacketOnPrimary = false,
            JitterValue = 0,
            IsMacPacketDetected = false,
            IsUdpPacketDetected = false,
            IsPTypePacketDetected = false,
            IgmpQueryCounter0 = 0,
            IgmpQueryCounter1 = 0,
            BitrateInInterface0 = 0,
            BitrateInInterface1 = 0,
            BitrateOutInterface0 = 0,
            BitrateOutInterface1 = 0
        };

        // RegistryServer and ServicesStatus start null, so readers of a fresh collection must
        // handle null there; equality and hashing accept null for both.
        DeviceStatus = new DiagnosticStatus()
        {
            IsNmosResourcesRegistered = false,
            Reserved = 0,
            RegistryServer = null,
            ServicesStatus = null
        };

        OtherSettings = new OtherSettings()
        {
            IsClientServerRole = false,
            EnableTestSignal = false,
            TestSignalMode = StreamType.Audio,
            EnableWatchdog = false,
            TroubleshootingControl = 0.0,
            DaisyChainingPosition = 0.0,
            Reserved = 0
        };
    }

    /// <summary>
    /// Copies the four property values as they are, so a with copy shares any reference-typed
    /// member with the original.
    /// </summary>
    [SetsRequiredMembers]
    private DiagnosticDataCollection(DiagnosticDataCollection original)
    {
        R5DiagnosticControlSettings = original.R5DiagnosticControlSettings;
        R5StreamingConfig = original.R5StreamingConfig;
        DeviceStatus = original.DeviceStatus;
        OtherSettings = original.OtherSettings;
    }

    public required TelemetryControlSettings R5DiagnosticControlSettings { get; init; }
    public required TelemetryInfo R5StreamingConfig { get; init; }
    public required DiagnosticStatus DeviceStatus { get; init; }
    public required OtherSettings OtherSettings { get; init; }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("DiagnosticDataCollection"); stringBuilder.Append(" { "); if (this.PrintMembers(stringBuilder)) { stringBuilder.Append(' '); } stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Each member appears through its own ToString, and a null member appends nothing.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("R5DiagnosticControlSettings"); builder.Append(" = "); builder.Append((object?)this.R5DiagnosticControlSettings); builder.Append(", ");
        builder.Append("R5StreamingConfig"); builder.Append(" = "); builder.Append((object?)this.R5StreamingConfig); builder.Append(", ");
        builder.Append("DeviceStatus"); builder.Append(" = "); builder.Append((object?)this.DeviceStatus); builder.Append(", ");
        builder.Append("OtherSettings"); builder.Append(" = "); builder.Append((object?)this.OtherSettings);
        return true;
    }
    public override int GetHashCode()
    {
        // Folds the type hash and the four property hashes as h * -1521134295 + next, in the same
        // order that Equals checks them.
        return (((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<TelemetryControlSettings>.Default.GetHashCode(this.R5DiagnosticControlSettings)) * -1521134295 + System.Collections.Generic.EqualityComparer<TelemetryInfo>.Default.GetHashCode(this.R5StreamingConfig)) * -1521134295 + System.Collections.Generic.EqualityComparer<DiagnosticStatus>.Default.GetHashCode(this.DeviceStatus)) * -1521134295 + System.Collections.Generic.EqualityComparer<OtherSettings>.Default.GetHashCode(this.OtherSettings);
    }
    /// <summary>
    /// Fixed to this type. Because the record is sealed, the contract check in Equals passes for
    /// every non-null other.
    /// </summary>
    private System.Type EqualityContract => typeof(DiagnosticDataCollection);

    public bool Equals(DiagnosticDataCollection? other)
    {
        // Reference-equal instances match at once. Otherwise each member goes to its default
        // comparer, so class members without their own Equals compare by reference.
        return (object)this == other || ((object?)other != null && this.EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<TelemetryControlSettings>.Default.Equals(this.R5DiagnosticControlSettings, other.R5DiagnosticControlSettings) && System.Collections.Generic.EqualityComparer<TelemetryInfo>.Default.Equals(this.R5StreamingConfig, other.R5StreamingConfig) && System.Collections.Generic.EqualityComparer<DiagnosticStatus>.Default.Equals(this.DeviceStatus, other.DeviceStatus) && System.Collections.Generic.EqualityComparer<OtherSettings>.Default.Equals(this.OtherSettings, other.OtherSettings));
    }
}

public sealed record DiagnosticStatus
{
    /// <summary>
    /// The copy gets the same List reference for ServicesStatus, so a change to that list shows
    /// through both the original and the copy.
    /// </summary>
    [SetsRequiredMembers]
    private DiagnosticStatus(DiagnosticStatus original)
    {
        IsNmosResourcesRegistered = original.IsNmosResourcesRegistered;
        Reserved = original.Reserved;
        RegistryServer = original.RegistryServer;
        ServicesStatus = original.ServicesStatus;
    }
    /// <summary>
    /// Has no SetsRequiredMembers, so every new DiagnosticStatus must set all four required
    /// properties in its initializer, as DiagnosticDataCollection does.
    /// </summary>
    public DiagnosticStatus() { }
    public required bool IsNmosResourcesRegistered { get; init; }
    public required int Reserved { get; init; }
    public required ServerStatus RegistryServer { get; init; }
    public required List<ServiceStatus> ServicesStatus { get; init; }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("DiagnosticStatus"); stringBuilder.Append(" { "); if (this.PrintMembers(stringBuilder)) { stringBuilder.Append(' '); } stringBuilder.Append('}');
        return stringBuilder.ToString();
    }
    /// <summary>
    /// ServicesStatus prints through List's ToString, which gives the type name rather than the
    /// entries.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("IsNmosResourcesRegistered"); builder.Append(" = "); builder.Append(this.IsNmosResourcesRegistered.ToString()); builder.Append(", ");
        builder.Append("Reserved"); builder.Append(" = "); builder.Append(this.Reserved.ToString()); builder.Append(", ");
        builder.Append("RegistryServer"); builder.Append(" = "); builder.Append((object?)this.RegistryServer); builder.Append(", ");
        builder.Append("ServicesStatus"); builder.Append(" = "); builder.Append((object?)this.ServicesStatus);
        return true;
    }
    public override int GetHashCode()
    {
        // The list adds its reference-based hash, not a hash of its entries.
        return (((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.IsNmosResourcesRegistered)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(this.Reserved)) * -1521134295 + System.Collections.Generic.EqualityComparer<ServerStatus>.Default.GetHashCode(this.RegistryServer)) * -1521134295 + System.Collections.Generic.EqualityComparer<List<ServiceStatus>>.Default.GetHashCode(this.ServicesStatus);
    }
    private System.Type EqualityContract => typeof(DiagnosticStatus);

    public bool Equals(DiagnosticStatus? other)
    {
        // ServicesStatus compares by List reference. Two statuses with separate lists of identical
        // entries are unequal, while a with copy, which shares the list, is equal.
        return (object)this == other || ((object?)other != null && this.EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this.IsNmosResourcesRegistered, other.IsNmosResourcesRegistered) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(this.Reserved, other.Reserved) && System.Collections.Generic.EqualityComparer<ServerStatus>.Default.Equals(this.RegistryServer, other.RegistryServer) && System.Collections.Generic.EqualityComparer<List<ServiceStatus>>.Default.Equals(this.ServicesStatus, other.ServicesStatus));
    }
}
