/*
 * Time dispatcher priorities: PtpStatus is 0 and SettingsChange is 1.
 */
namespace AppService.Managers;

public enum TimePriority
{
    PtpStatus,

    SettingsChange
}
