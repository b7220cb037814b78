/*
 * Eight PTP states numbered 1 to 8, each paired with the OC_STATE name in the comment above it.
 */
namespace InternalTypes.Device
{
   /// <summary>
   /// A value of 0, as in default(PtpState), is not a named state, so check it with Enum.IsDefined
   /// before relying on it.
   /// </summary>
   public enum PtpState
   {
      //OC_STATE_DISABLED
      Disabled = 1,
      //OC_STATE_LEADER
      Leader = 2,
      //OC_STATE_FOLLOWER_NO_LEADER_FOUND
      FollowerNoLeaderFound = 3,
      //OC_STATE_FOLLOWER_UNLOCKED
      FollowerUnlocked = 4,
      //OC_STATE_FOLLOWER_LOCKING_IN_RESET
      FollowerLockingInReset = 5,
      //OC_STATE_FOLLOWER_LOCKING_IN_PROGRESS
      FollowerLockingInProgress = 6,
      //OC_STATE_FOLLOWER_LOCKED
      FollowerLocked = 7,
      //OC_STATE_CHANGE_IN_PROGRESS
      ChangeInProgress = 8
   }
}
