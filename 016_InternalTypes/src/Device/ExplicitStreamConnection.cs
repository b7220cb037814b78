/*
 * Abstract base giving every explicit connection a required stream id.
 */
namespace InternalTypes.Device
{
    public abstract record ExplicitStreamConnection
    {

        public required StreamId StreamId { get; init; }

    }
}
