/*
 * Flag values for modifier keys, one bit each from 0x0100 to 0x8000, so LeftControl | RightAlt =
 * 0x4100.
 */
using System;

namespace NativeMethods.USB.Hotkeys
{
    [Flags]
    public enum DeadKey
    {
        None = 0x0000,
        LeftControl = 0x0100,
        LeftShift = 0x0200,
        LeftAlt = 0x0400,
        LeftMeta = 0x0800,
        RightControl = 0x1000,
        RightShift = 0x2000,
        RightAlt = 0x4000,
        RightMeta = 0x8000,
    }
}
