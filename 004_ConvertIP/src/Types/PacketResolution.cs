/*
 * Packet resolution levels start at 1, so a default 0 matches no member.
 */
namespace ConvertIP.Types
{
    public enum PacketResolution
    {
        Disabled = 1,
        Low = 2,
        Medium = 3,
        High = 4
    }
}
