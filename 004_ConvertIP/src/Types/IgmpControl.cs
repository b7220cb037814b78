/*
 * IGMP selection with explicit values 0 to 2, where None is the default 0.
 */
namespace ConvertIP.Types
{
    public enum IgmpControl
    {
        None = 0,
        IGMPv2 = 1,
        IGMPv3 = 2
    }
}
