/*
 * Ranks packet diagnostic detail from disabled through low, medium and high.
 */
namespace AppService.Diagnostics.R5;

public enum PacketResolution
{
    Disabled = 1,

    Low = 2,

    Medium = 3,

    High = 4
}
