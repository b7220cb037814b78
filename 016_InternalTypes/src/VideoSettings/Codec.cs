/*
 * A single codec choice. JPEGXS is 1 here but 2 in the flag-based VideoCodec.
 */
namespace InternalTypes.VideoSettings
{
   public enum Codec
   {
      Unknown = 0,
      JPEGXS = 1,
      ProAV = 2,
      H264_HIGH_10 = 3,
      H265 = 4
   }
}
