/*
 * Signal state codes 0 to 3, with Disabled as the default 0.
 */
namespace ConvertIP.Types
{
    public enum SignalState
    {
        Disabled = 0,
        Active = 1,
        Inactive = 2,
        Blanked = 3
    }
}
