/*
 * Two PTP priority choices numbered from 1, so the zero default names neither.
 */
namespace InternalTypes.Device
{
   public enum PtpPriorityMode
   {
      Automatic = 1,
      Custom = 2
   }
}
