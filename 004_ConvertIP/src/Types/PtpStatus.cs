/*
 * Snapshot of PTP state. Record equality compares the ClockIdentity array by reference, not by its
 * contents.
 */
namespace ConvertIP.Types;

public record PtpStatus
{
    public PtpState State { get; init; }
    public byte[] ClockIdentity { get; init; }
    public int SyncInterval { get; init; }
    public int OffsetFromMasterInSec { get; init; }
    public int OffsetFromMasterInNSec { get; init; }
}
