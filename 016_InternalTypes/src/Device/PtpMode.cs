/*
 * Lists three PTP clock roles numbered 1 to 3, so the zero default names none of them.
 */
namespace InternalTypes.Device
{
   public enum PtpMode
   {
      Follower = 1,
      BestMasterClock = 2,
      Leader = 3
   }
}
