/*
 * Identifies a stream by device, node and sender ids; validation returns InvalidStreamId if any of
 * the three is null, empty or only whitespace, and Success otherwise.
 */
namespace InternalTypes.Device
{
    public record NmosStreamId : StreamId
    {

        public required string DeviceId { get; init; }

        public required string NodeId { get; init; }

        public required string SenderId { get; init; }

        public override OperationOutcome IsValid()
        {
            if (string.IsNullOrWhiteSpace(DeviceId) ||
                string.IsNullOrWhiteSpace(NodeId) ||
                string.IsNullOrWhiteSpace(SenderId))
            {
                return OperationOutcome.InvalidStreamId;
            }
            return OperationOutcome.Success;
        }

    }
}
