/*
 * Kinds that RxMgr_GetBusRule writes out; the implicit values run from None = 0 to Bus = 3.
 */
namespace NativeMethods.USB
{
    public enum RxMgrRuleType
    {
        None,
        Class,
        Device,
        Bus,
    }
}
