/*
 * Identifies three global network settings by fixed numeric values starting at one.
 */
namespace AppService.Controllers.PublicDataAdapters.Network;

public enum GlobalNetworkSettingId
{
    ControlNetworkConnector = 1,
    Hostname = 2,
    Igmp = 3
}
