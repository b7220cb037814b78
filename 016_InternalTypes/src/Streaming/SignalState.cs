namespace InternalTypes.Streaming
{
   /// <summary>
   /// Function Point to define status reply of asset signal state.
   /// </summary>
   public enum SignalState
   {
      /// <summary>
      /// Disabled State
      /// </summary>
      Disabled = 0,
      /// <summary>
      /// Active State
      /// </summary>
      Active = 1,
      /// <summary>
      /// Invalid State
      /// </summary>
      Inactive = 2,
      /// <summary>
      /// Cancelled/Blanked State
      /// </summary>
      Blanked = 3,
      Unknown = 4
   }
}
