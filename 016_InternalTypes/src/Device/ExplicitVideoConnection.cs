/*
 * Pairs an inherited stream id with a required video output region.
 */
namespace InternalTypes.Device
{
    public record ExplicitVideoConnection : ExplicitStreamConnection
    {

        public required VideoStreamOutputRegion DisplayRegion { get; init; }

    }
}
