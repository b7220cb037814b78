namespace AppService.TimeSettings;

/// <summary>
/// PTP on or off, with its settings (AppService.Controllers.PtpGlobalSettings is the REST form).
/// </summary>
public record GlobalPtpSettings
{
    public bool IsEnabled { get; init; }

    public PtpSettings? Settings { get; init; }
}
