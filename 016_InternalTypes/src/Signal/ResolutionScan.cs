namespace InternalTypes.Signal
{
   /// <summary>
   /// Video signal scan type.
   /// </summary>
   public enum ResolutionScan
   {
      /// <summary>
      /// Progressive scan video signal.
      /// </summary>
      SCAN_PROGRESSIVE = 1,

      /// <summary>
      /// Interlaced scan video signal.
      /// </summary>
      SCAN_INTERLACED = 2
   }
}
