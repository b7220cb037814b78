using System.Runtime.CompilerServices;

namespace NativeMethods.USB
{
    /// <summary>
    /// One rule per device class, passed by ref as the native RxMgrUsbRule[CLASS_INDEX_COUNT]; index
    /// it with RxMgrUsbRuleIndex.
    /// </summary>
    [InlineArray((int)RxMgrUsbRuleIndex.CLASS_INDEX_COUNT)]
    public struct RxMgrUsbRuleByClassArray
    {
        private RxMgrUsbRule element0;
    }
}
