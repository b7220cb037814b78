/*
 * Codec bit flags that can combine; Unknown, 0, means no flag is set.
 */
using System;

namespace ConvertIP.Types
{
    [Flags]
    public enum VideoCodec
    {
        Unknown = 0,
        Raw = 1,
        JpegXS = 2,
        Colibri = 4,
    }
}
