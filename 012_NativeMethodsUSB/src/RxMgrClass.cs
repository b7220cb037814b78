/*
 * Flags with one bit per device class, combinable by OR, so Mouse | Keyboard = 0x60000; None is 0.
 */
using System;

namespace NativeMethods.USB
{
    [Flags]
    public enum RxMgrClass : UInt32
    {
        None = 0x00000,
        Audio = 0x00002,
        Hid = 0x00008,
        Printer = 0x00080,
        Storage = 0x00100,
        Composite = 0x10000,
        Mouse = 0x20000,
        Keyboard = 0x40000,
        Digitizer = 0x80000
    }
}
