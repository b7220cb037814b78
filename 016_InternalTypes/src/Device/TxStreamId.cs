/*
 * Identifies a stream by uuid and index; validation fails on a blank uuid or negative index, so
 * the default index zero passes.
 */
namespace InternalTypes.Device
{
    public record TxStreamId : StreamId
    {

        public required string Uuid { get; init; }

        public int StreamIndex { get; init; }

        public override OperationOutcome IsValid()
        {
            if (string.IsNullOrWhiteSpace(Uuid) || 
                StreamIndex < 0)
            {
                return OperationOutcome.InvalidStreamId;
            }
            return OperationOutcome.Success;
        }
    }
}
