/*
 * Exposes NTP settings and status together with global PTP settings and status.
 */
namespace AppService.TimeSettings;

public interface ITimeSettingsGetters
{
    DeviceTimeSettings NtpSettings { get; }

    DeviceTimeStatus NtpStatus { get; }

    GlobalPtpSettings PtpSettings { get; }

    PtpStatus PtpStatus { get; }
}
