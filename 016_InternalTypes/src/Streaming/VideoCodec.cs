/*
 * Codec flags with one bit each, so values can be combined; Unknown is 0.
 */
using System;

namespace InternalTypes.Streaming
{
   [Flags]
   public enum VideoCodec
   {
      Unknown = 0,
      Uncompressed = 1,
      JpegXS = 2,
      ProAV = 4
   }
}
