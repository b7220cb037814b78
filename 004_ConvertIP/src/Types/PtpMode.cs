/*
 * PTP roles numbered from 1, so a default 0 matches no mode.
 */
namespace ConvertIP.Types
{
    public enum PtpMode
    {
        Follower = 1,
        BestMasterClock,
        Leader
    }
}
