/*
 * Converts USB device info in both directions, copying the text fields as they are and mapping
 * Family and Class through their own extension methods.
 */
namespace AppService.Controllers.Extensions;

public static class UsbDeviceInfoExtensions
{
    public static UsbDeviceInfo ToDTO(this USB.UsbDeviceInfo info)
    {
        return new UsbDeviceInfo
        {
            Id = info.Id,
            DeviceId = info.DeviceId.ToString("X8"),
            Family = info.Family.ToDTO(),
            Class = info.Class.ToDTO(),
            Manufacturer = info.Manufacturer,
            Model = info.Model,
            SerialNumber = info.SerialNumber
        };
    }

    public static USB.UsbDeviceInfo ToInternal(this UsbDeviceInfo info)
    {
        return new USB.UsbDeviceInfo
        {
            Id = info.Id,
            DeviceId = uint.Parse(info.DeviceId, System.Globalization.NumberStyles.HexNumber),
            Family = info.Family.ToInternal(),
            Class = info.Class.ToInternal(),
            Manufacturer = info.Manufacturer,
            Model = info.Model,
            SerialNumber = info.SerialNumber
        };
    }
}
