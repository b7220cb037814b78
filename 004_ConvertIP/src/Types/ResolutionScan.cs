/*
 * Scan types where progressive is 1 and interlaced is 2, leaving 0 unmatched.
 */
namespace ConvertIP.Types
{
    public enum ResolutionScan
    {
        SCAN_PROGRESSIVE = 1,
        SCAN_INTERLACED
    }
}
