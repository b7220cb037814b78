/*
 * Index 0 is CUSTOM, and indexes 1 to 8 follow the RxMgrClass flags in the same order.
 * CLASS_INDEX_COUNT, which is 9, equals the number of indexes before it.
 */
namespace NativeMethods.USB
{
    public enum RxMgrUsbRuleIndex
    {
        CLASS_INDEX_CUSTOM = 0,
        CLASS_INDEX_AUDIO = 1,
        CLASS_INDEX_HID = 2,
        CLASS_INDEX_PRINTER = 3,
        CLASS_INDEX_STORAGE = 4,
        CLASS_INDEX_COMPOSITE = 5,
        CLASS_INDEX_MOUSE = 6,
        CLASS_INDEX_KEYBOARD = 7,
        CLASS_INDEX_DIGITIZER = 8,
        CLASS_INDEX_COUNT = 9
    }
}
