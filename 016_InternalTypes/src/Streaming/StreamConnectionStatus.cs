namespace InternalTypes.Streaming
{
   /// <summary>
   /// The numbering starts at 1, so a value of 0 is not a named status. ConnectionFailed and
   /// DisconnectionFailed are separate values, so a failed disconnect does not show up as a failed
   /// connect.
   /// </summary>
   public enum StreamConnectionStatus
   {
      /// <summary>
      /// Unused in Init state.
      /// </summary>
      Unused = 1,
      /// <summary>
      /// Service Connection is available.
      /// </summary>
      NotConnected = 2,
      /// <summary>
      /// Service Connection Established,
      /// </summary>
      Connected = 3,
      /// <summary>
      /// Sink is id connected.
      /// </summary>
      NmosConnected = 4,
      /// <summary>
      /// Stream Connection Failed.
      /// </summary>
      ConnectionFailed = 5,
      /// <summary>
      /// Disconnecting stream failed.
      /// </summary>
      DisconnectionFailed = 6,
      ConfigurationFailed = 7,
      Disabled = 8,
      Enabled = 9,
      Error = 10,
      Streaming = 11
   }
}
