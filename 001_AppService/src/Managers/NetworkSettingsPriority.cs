/*
 * Network settings dispatcher priorities with implicit values 0, 1 and 2, in declaration order.
 */
namespace AppService.Managers;

public enum NetworkSettingsPriority
{
    Initialization,

    ApplySettings,

    ChangeSettings
}
