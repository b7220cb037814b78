/*
 * Holds a time as whole seconds plus a separate nanosecond count.
 */
namespace NmosTypes;

public record NmosTimestamp
{
    public int Seconds { get; set; }
    public int Nanoseconds { get; set; }
}
