/*
 * PTP states run from 1 to 8, and the Follower states occupy 3 to 7.
 */
namespace ConvertIP.Types
{
    public enum PtpState
    {
        Disabled = 1,
        Leader,
        FollowerNoLeaderFound,
        FollowerUnlocked,
        FollowerLockingInReset,
        FollowerLockingInProgress,
        FollowerLocked,
        ChangeInProgress
    }
}
