/*
 * Holds the settings of one network stream (session description URL, primary and redundancy
 * addresses and ports, RTP payload type, mode flags, link offset and privacy data) as an immutable
 * abstract record for concrete stream records to derive from. Every property is required and
 * init-only, so an instance comes from an object initializer or from the protected copy
 * constructor. PrintMembers, GetHashCode, Equals and the copy constructor each walk the same
 * twelve properties in the same order. A property added to the record has to be added to all four,
 * or copies, equality and text output will ignore it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace ConvertIP.Types;

public abstract record BaseStreamDetails
{
    /// <summary>
    /// Copies all twelve properties from original. A derived record's copy constructor, and so any
    /// with expression, ends up here, and SetsRequiredMembers lets it satisfy the required
    /// properties without an initializer. The copy is shallow, so strings and a reference-typed
    /// PrivacyData are shared.
    /// </summary>
    [SetsRequiredMembers]
    protected BaseStreamDetails(BaseStreamDetails original)
    {
        SdpUrl = original.SdpUrl;
        Source = original.Source;
        Destination = original.Destination;
        DestinationPort = original.DestinationPort;
        RedundancySource = original.RedundancySource;
        RedundancyDestination = original.RedundancyDestination;
        RedundancyDestinationPort = original.RedundancyDestinationPort;
        RtpPayloadType = original.RtpPayloadType;
        IsRedundancyEnabled = original.IsRedundancyEnabled;
        IsIpmxMode = original.IsIpmxMode;
        LinkOffset = original.LinkOffset;
        PrivacyData = original.PrivacyData;
    }
    /// <summary>
    /// Carries no SetsRequiredMembers, so every creation site must set all twelve required
    /// properties in its initializer.
    /// </summary>
    protected BaseStreamDetails() { }
    public required string SdpUrl { get; init; }
    public required string Source { get; init; }
    public required string Destination { get; init; }
    public required int DestinationPort { get; init; }
    public required string RedundancySource { get; init; }
    public required string RedundancyDestination { get; init; }
    public required int RedundancyDestinationPort { get; init; }
    public required int RtpPayloadType { get; init; }
    public required bool IsRedundancyEnabled { get; init; }
    public required bool IsIpmxMode { get; init; }
    public required int LinkOffset { get; init; }
    public required StreamPrivacyData PrivacyData { get; init; }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        // Produces text such as BaseStreamDetails { SdpUrl = ..., PrivacyData = ... }. The
        // PrintMembers shown here always returns true, so a space always precedes the closing
        // brace.
        stringBuilder.Append("BaseStreamDetails"); stringBuilder.Append(" { "); if (this.PrintMembers(stringBuilder)) { stringBuilder.Append(' '); } stringBuilder.Append('}');
        return stringBuilder.ToString();
    }
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException rather than overflowing the stack when nested
        // ToString calls, such as through PrivacyData, recurse too deeply.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        // A null string appends nothing, so it prints as an empty value instead of failing.
        builder.Append("SdpUrl"); builder.Append(" = "); builder.Append((object?)this.SdpUrl); builder.Append(", ");
        builder.Append("Source"); builder.Append(" = "); builder.Append((object?)this.Source); builder.Append(", ");
        builder.Append("Destination"); builder.Append(" = "); builder.Append((object?)this.Destination); builder.Append(", ");
        builder.Append("DestinationPort"); builder.Append(" = "); builder.Append(this.DestinationPort.ToString()); builder.Append(", ");
        builder.Append("RedundancySource"); builder.Append(" = "); builder.Append((object?)this.RedundancySource); builder.Append(", ");
        builder.Append("RedundancyDestination"); builder.Append(" = "); builder.Append((object?)this.RedundancyDestination); builder.Append(", ");
        builder.Append("RedundancyDestinationPort"); builder.Append(" = "); builder.Append(this.RedundancyDestinationPort.ToString()); builder.Append(", ");
        builder.Append("RtpPayloadType"); builder.Append(" = "); builder.Append(this.RtpPayloadType.ToString()); builder.Append(", ");
        builder.Append("IsRedundancyEnabled"); builder.Append(" = "); builder.Append(this.IsRedundancyEnabled.ToString()); builder.Append(", ");
        builder.Append("IsIpmxMode"); builder.Append(" = "); builder.Append(this.IsIpmxMode.ToString()); builder.Append(", ");
        builder.Append("LinkOffset"); builder.Append(" = "); builder.Append(this.LinkOffset.ToString()); builder.Append(", ");
        // The last member gets no trailing separator, and PrivacyData is rendered by its own
        // ToString.
        builder.Append("PrivacyData"); builder.Append(" = "); builder.Append((object?)this.PrivacyData);
        return true;
    }
    public override int GetHashCode()
    {
        // Starts from the runtime type's hash and folds in each property as h * -1521134295 +
        // next; in the default unchecked context the product wraps. With a type hash of 1 and an
        // SdpUrl hash of 2, the value after one step is -1521134293. The same properties feed
        // Equals, so equal records hash equally.
        return (((((((((((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<string?>.Default.GetHashCode(this.SdpUrl!)) * -1521134295 + System.Collections.Generic.EqualityComparer<string?>.Default.GetHashCode(this.Source!)) * -1521134295 + System.Collections.Generic.EqualityComparer<string?>.Default.GetHashCode(this.Destination!)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(this.DestinationPort)) * -1521134295 + System.Collections.Generic.EqualityComparer<string?>.Default.GetHashCode(this.RedundancySource!)) * -1521134295 + System.Collections.Generic.EqualityComparer<string?>.Default.GetHashCode(this.RedundancyDestination!)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(this.RedundancyDestinationPort)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(this.RtpPayloadType)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.IsRedundancyEnabled)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.IsIpmxMode)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(this.LinkOffset)) * -1521134295 + System.Collections.Generic.EqualityComparer<StreamPrivacyData>.Default.GetHashCode(this.PrivacyData);
    }
    public virtual bool Equals(BaseStreamDetails? other)
    {
        // Two records are equal only when they have the same runtime record type
        // (EqualityContract), so two different derived records never match even when every field
        // matches. Strings compare ordinally by value and the other properties use their default
        // comparers.
        return (object)this == other || ((object?)other != null && this.EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<string?>.Default.Equals(this.SdpUrl, other.SdpUrl) && System.Collections.Generic.EqualityComparer<string?>.Default.Equals(this.Source, other.Source) && System.Collections.Generic.EqualityComparer<string?>.Default.Equals(this.Destination, other.Destination) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(this.DestinationPort, other.DestinationPort) && System.Collections.Generic.EqualityComparer<string?>.Default.Equals(this.RedundancySource, other.RedundancySource) && System.Collections.Generic.EqualityComparer<string?>.Default.Equals(this.RedundancyDestination, other.RedundancyDestination) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(this.RedundancyDestinationPort, other.RedundancyDestinationPort) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(this.RtpPayloadType, other.RtpPayloadType) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this.IsRedundancyEnabled, other.IsRedundancyEnabled) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this.IsIpmxMode, other.IsIpmxMode) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(this.LinkOffset, other.LinkOffset) && System.Collections.Generic.EqualityComparer<StreamPrivacyData>.Default.Equals(this.PrivacyData, other.PrivacyData));
    }
}
