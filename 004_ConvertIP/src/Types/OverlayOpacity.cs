/*
 * Overlay opacity stored as a uint, with Full as 0 and Half as 1, so the default is Full.
 */
namespace ConvertIP.Types
{
    public enum OverlayOpacity : uint
    {
        Full = 0,
        Half = 1
    }
}
