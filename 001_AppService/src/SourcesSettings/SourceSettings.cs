/*
 * Record pairing a required Uuid with a flag that defaults to false.
 */
using SignalR.Attributes;

namespace AppService.SourcesSettings;

[SignalRPublicName("internal.settings.sources")]
public record SourceSettings
{
    public required string Uuid { get; init; }
    public bool IsAllowed { get; init; }
}
