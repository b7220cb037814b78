namespace InternalTypes.Streaming
{
   /// <summary>
   /// Undefined is 0. The values 1 to 12 run in groups of three bit depths (8, 10 and 12) within
   /// each sampling layout. For example, YUV_10_422 is 5: it is in the second 4:2:2 slot after 4
   /// and before 6. The RGB formats take 10 to 12. A new format should get a new number so that the
   /// existing numbers keep their meaning.
   /// </summary>
   public enum PixelFormat
   {
      /// <summary>
      /// Pixel format not defined.
      /// </summary>
      Undefined = 0,
      /// <summary>
      /// 4:2:0 YUV with 8 bits per luminance component and a half-resolution, 8 bits per color difference component.
      /// </summary>
      YUV_8_420 = 1,
      /// <summary>
      /// 4:2:0 YUV with 10 bits per luminance component and a half-resolution, 10 bits per color difference component.
      /// </summary>
      YUV_10_420 = 2,
      /// <summary>
      /// 4:2:0 YUV with 12 bits per luminance component and a half-resolution, 12 bits per color difference component.
      /// </summary>
      YUV_12_420 = 3,
      /// <summary>
      /// 4:2:2 YUV with 8 bits per luminance component and a half-resolution horizontal, 8 bits per color difference component.
      /// </summary>
      YUV_8_422 = 4,
      /// <summary>
      /// 4:2:2 YUV with 10 bits per luminance component and a half-resolution horizontal, 10 bits per color difference component.
      /// </summary>
      YUV_10_422 = 5,
      /// <summary>
      /// 4:2:2 YUV with 12 bits per luminance component and a half-resolution horizontal, 12 bits per color difference component.
      /// </summary>
      YUV_12_422 = 6,
      /// <summary>
      /// 4:4:4 YUV with 8 bits per luminance and color difference component.
      /// </summary>
      YUV_8_444 = 7,
      /// <summary>
      /// 4:4:4 YUV with 10 bits per luminance and color difference component.
      /// </summary>
      YUV_10_444 = 8,
      /// <summary>
      /// 4:4:4 YUV with 12 bits per luminance and color difference component.
      /// </summary>
      YUV_12_444 = 9,
      /// <summary>
      /// 4:4:4 RGB with 8 bits per color component.
      /// </summary>
      RGB_8_444 = 10,
      /// <summary>
      /// 4:4:4 RGB with 10 bits per color component.
      /// </summary>
      RGB_10_444= 11,
      /// <summary>
      /// 4:4:4 RGB with 12 bits per color component.
      /// </summary>
      RGB_12_444 = 12
   }
}
