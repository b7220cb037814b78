namespace InternalTypes.Streaming
{
   /// <summary>
   /// Undefined is 0, so default(ColorSpace) is the unknown color space and not RGB_601. The values
   /// are fixed explicitly, so reordering the members does not change what each one stands for.
   /// </summary>
   public enum ColorSpace
   {
      /// <summary>
      /// Invalid / Unknown color space
      /// </summary>
      Undefined = 0,
      /// <summary>
      /// RGB BT.601
      /// </summary>
      RGB_601 = 1,
      /// <summary>
      /// RGB BT.709
      /// </summary>
      RGB_709 = 2,
      /// <summary>
      /// RGB BT.2020
      /// </summary>
      RGB_2020 = 3,
      /// <summary>
      /// YUV BT.601
      /// </summary>
      YUV_601 = 4,
      /// <summary>
      /// YUV BT.709
      /// </summary>
      YUV_709 = 5,
      /// <summary>
      /// YUV BT.2020
      /// </summary>
      YUV_2020 = 6,
      /// <summary>
      /// DCI-P3 color space
      /// </summary>
      DCIP3 = 7,
      /// <summary>
      /// Sony SGamut 3 color space
      /// </summary>
      SGAMUT3 = 8,
      /// <summary>
      /// Sony SGamut 3 Cine color space
      /// </summary>
      SGAMUT3_CINE = 9
   }
}
