/*
 * Cursor positions passed to RxMgr_AggregateMode; Default is 0.
 */
namespace NativeMethods.USB
{
    public enum RxMgrHideCursor
    {
        Default = 0,
        MiddleCenter = 1,
        BottomLeft = 2,
        BottomRight = 3,
        BottomMiddle = 4,
        RightTop = 5,
        RightMiddle = 6,
    }
}
