using System.Runtime.CompilerServices;

namespace NativeMethods.USB
{
    /// <summary>
    /// Sixteen bytes passed by ref as a native uint8_t[16] (pre-shared key, key generator). Blittable,
    /// so the native side reads and writes the caller's own bytes.
    /// </summary>
    [InlineArray(16)]
    public struct ByteArray16
    {
        private byte element0;
    }
}
