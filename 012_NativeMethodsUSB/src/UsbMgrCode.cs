/*
 * The result type of most native calls: 0 is Ok and every named failure is negative, so a result
 * below 0 means an error.
 */
namespace NativeMethods.USB
{
    public enum UsbMgrCode
    {
        // Error Codes
        Timeout = -8,
        DeviceBusy = -7,
        ResourceError = -6,
        DeviceError = -5,
        SecureError = -4,
        HardwareError = -3,
        InvalidParameter = -2,
        Fail = -1,
        // Normal Code
        Ok = 0,
    }
}
