namespace InternalTypes.Device
{
   /// <summary>
   /// Sharing mode for devices to indicate if only one or multiple connections are allowed at the same time
   /// </summary>
   public enum SharingMode
   {
      /// <summary>
      /// Exclusive connection mode, only one stream allowed
      /// </summary>
      Exclusive = 1,

      /// <summary>
      /// Unlocked connections mode. Similar connection types can be shared with more streams for example HDMI port
      /// </summary>
      Shared = 2
   }
}
