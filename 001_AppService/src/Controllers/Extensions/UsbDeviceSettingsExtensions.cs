/*
 * Converts USB device settings in both directions by passing Info through the UsbDeviceInfo
 * conversions and Rule through its own ToDTO or ToInternal.
 */
namespace AppService.Controllers.Extensions;

public static class UsbDeviceSettingsExtensions
{
    public static UsbDeviceSettings ToDTO(this USB.UsbDeviceSettings settings)
    {
        return new UsbDeviceSettings
        {
            Info = settings.Info.ToDTO(),
            Rule = settings.Rule.ToDTO()
        };
    }

    public static USB.UsbDeviceSettings ToInternal(this UsbDeviceSettings settings)
    {
        return new USB.UsbDeviceSettings
        {
            Info = settings.Info.ToInternal(),
            Rule = settings.Rule.ToInternal()
        };
    }
}
