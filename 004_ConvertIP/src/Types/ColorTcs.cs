/*
 * ColorTcs values, with Undefined as 0, then SDR 1, PQ 2 and HLG 3.
 */
namespace ConvertIP.Types
{
    public enum ColorTcs
    {
        Undefined = 0,
        SDR,
        PQ,
        HLG
    }
}
