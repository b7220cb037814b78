namespace InternalTypes.Network
{
   /// <summary>
   /// Enum to describe which network connector should be used.
   /// </summary>
   public enum NetworkConnector
   {
      /// <summary>
      /// Unknown is 0, so a connector that was never chosen reads as Unknown.
      /// </summary>
      Unknown = 0,
      SFP1 = 1,
      SFP2 = 2,
      Control = 3,
   }
}
