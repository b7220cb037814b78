/*
 * Adds required presence, signal state and kilobit bitrate to the base stream status.
 */
namespace ConvertIP.Types;

public record AVStreamStatusBase : StreamStatusBase
{
    public required bool IsPresent { get; init; }

    public required SignalState State { get; init; }

    public required uint BitrateKbits { get; init; }
}
