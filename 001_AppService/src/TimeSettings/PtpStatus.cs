namespace AppService.TimeSettings;

/// <summary>
/// PTP status read from the R5, with the clock identity and offset as text
/// (AppService.Controllers.PtpStatus is the REST form).
/// </summary>
public record PtpStatus
{
    public ConvertIP.Types.PtpState State { get; init; }

    public string ClockIdentity { get; init; } = string.Empty;

    public int SyncInterval { get; init; }

    public string RawOffset { get; init; } = string.Empty;
}
