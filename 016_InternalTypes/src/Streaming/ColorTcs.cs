namespace InternalTypes.Streaming
{
   /// <summary>
   /// Undefined is 0, so a default value means the transfer characteristic is unknown, not SDR.
   /// </summary>
   public enum ColorTcs
   {
      /// <summary>
      /// Invalid / Unknown color transfer characteristic
      /// </summary>
      Undefined = 0,
      /// <summary>
      /// SDR gamma curve
      /// </summary>
      SDR = 1,
      /// <summary>
      /// Perceptual Quantizer (HDR) per SMPTE ST2084
      /// </summary>
      PQ = 2,
      /// <summary>
      ///  Hybrid log-gamma
      /// </summary>
      HLG = 3
   }
}
