/*
 * Holds PTP clock configuration as an immutable record. Its init-only properties are set once in
 * an object initializer, and the record type gives value equality across all twelve fields.
 */
namespace ConvertIP.Types;

public record PtpSettings
{
    public bool IsEnabled { get; init; }
    public PtpMode Mode { get; init; }
    public bool IsIPv6 { get; init; }
    public int Domain { get; init; }
    public int LogSyncInterval { get; init; }
    public int LogAnnounceInterval { get; init; }
    public int LogDelayReqInterval { get; init; }
    public bool IsDelayReqEnabled { get; init; }
    public PtpPriorityMode Priority1Mode { get; init; }
    public int Priority1 { get; init; }
    public PtpPriorityMode Priority2Mode { get; init; }
    public int Priority2 { get; init; }
}
