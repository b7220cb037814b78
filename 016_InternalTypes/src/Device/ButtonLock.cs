/*
 * Lists three button lock states with explicit values starting at one.
 */
namespace InternalTypes.Device
{

    public enum ButtonLock
    {
        Locked = 1,
        Unlocked = 2,
        UnlockPwChange = 3
    }
}
