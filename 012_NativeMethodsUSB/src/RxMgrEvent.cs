/*
 * Event codes delivered to RxMgrCallback together with a parameter string. Values are explicit,
 * and no member uses 11 to 14, so a native value in that range converts without a name.
 */
namespace NativeMethods.USB
{
    public enum RxMgrEvent
    {
        None = 0,
        Ready = 1,
        ClientAdd = 2,
        ClientRemove = 3,
        ClientSelect = 4,
        ClientHub = 5,
        OSD = 6,
        UsbAdd = 7,
        UsbRemove = 8,
        UsbState = 9,
        UsbRule = 10,
        KeyboardHotkey = 15,
        Down = 16,
        Error = 17,
        Warning = 18,
        Info = 19,
        Debug = 20,
        Test = 21,
        UsbReset = 22,
    }
}
