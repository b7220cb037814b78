/*
 * Modifier-key flags in bits 8 to 15 that can be combined with bitwise OR; for example,
 * LeftControl | LeftShift is 256 + 512 = 768.
 */
namespace AppService.Hotkeys.Types;

[Flags]
public enum DeadKey
{
    None = 0,
    LeftControl = 1 << 8,
    LeftShift = 1 << 9,
    LeftAlt = 1 << 10,
    LeftMeta = 1 << 11,
    RightControl = 1 << 12,
    RightShift = 1 << 13,
    RightAlt = 1 << 14,
    RightMeta = 1 << 15,
}
