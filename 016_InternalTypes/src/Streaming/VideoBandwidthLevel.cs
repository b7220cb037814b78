/*
 * Video bandwidth choices numbered explicitly from 1 to 17, so the zero default names none.
 */
namespace InternalTypes.Streaming
{
   public enum VideoBandwidthLevel
   {
      Low1G = 1,
      Medium1G = 2,
      Standard1G = 3,
      Standard10G = 4,
      High10G = 5,
      Uncompressed = 6,
      Custom = 7,
      Auto = 8,
      /// <summary>
      /// Level_1 to Level_6 hold values 9 to 14.
      /// </summary>
      Level_1 = 9,
      Level_2 = 10,
      Level_3 = 11,
      Level_4 = 12,
      Level_5 = 13,
      Level_6 = 14,
      Advanced = 15,
      Advanced_3Gbps_HevcJ2K10 = 16,
      Highest = 17,
   }
}
