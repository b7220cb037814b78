/*
 * Abstract stream id whose default validation reports InvalidStreamId unless overridden.
 */
namespace InternalTypes.Device
{
    public abstract record StreamId
    {

        public virtual OperationOutcome IsValid()
        {
            return OperationOutcome.InvalidStreamId;
        }
        
    }
}
