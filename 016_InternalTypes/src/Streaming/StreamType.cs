/*
 * Stream kinds numbered 1 to 4, so the zero default names none.
 */
namespace InternalTypes.Streaming
{
   public enum StreamType
   {
      Audio = 1,
      Video = 2,
      Usb = 3,
      Type3gSdi = 4
   }
}
