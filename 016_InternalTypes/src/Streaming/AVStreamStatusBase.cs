/*
 * Stream status record that adds signal presence, signal state and bitrate in kbit/s to the base
 * status, exposed to SignalR under a public name.
 */
namespace InternalTypes.Streaming;
using SignalR.Attributes;
using System.Diagnostics.CodeAnalysis;


[SignalRPublicName("internal.status.stream")]
public record AVStreamStatusBase : StreamStatusBase
{
    public AVStreamStatusBase()
    {
    }

    /// <summary>
    /// Copy constructor used by with-expressions; it chains to the base copy before copying the
    /// three required members declared here.
    /// </summary>
    [SetsRequiredMembers]
    protected AVStreamStatusBase(
        AVStreamStatusBase original)
        : base(original)
    {
        IsPresent = original.IsPresent;
        State = original.State;
        BitrateKbits = original.BitrateKbits;
    }

    public required bool IsPresent { get; init; }

    public required SignalState State { get; init; }

    public required int BitrateKbits { get; init; }
}
