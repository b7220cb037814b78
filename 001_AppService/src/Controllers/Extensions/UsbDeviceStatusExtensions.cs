/*
 * Converts USB device status in both directions. Info and EffectiveRule go through their own
 * converters, and EffectiveDestination is copied unchanged.
 */
namespace AppService.Controllers.Extensions;

public static class UsbDeviceStatusExtensions
{
    public static UsbDeviceStatus ToDTO(this USB.UsbDeviceStatus status)
    {
        return new UsbDeviceStatus
        {
            Info = status.Info.ToDTO(),
            BusIds = status.BusIds.ToList(),
            EffectiveDestination = status.EffectiveDestination,
            EffectiveRule = status.EffectiveRule.ToDTO()
        };
    }

    public static USB.UsbDeviceStatus ToInternal(this UsbDeviceStatus status)
    {
        return new USB.UsbDeviceStatus
        {
            Info = status.Info.ToInternal(),
            BusIds = status.BusIds.ToList(),
            EffectiveRule = status.EffectiveRule.ToInternal(),
            EffectiveDestination = status.EffectiveDestination
        };
    }
}
