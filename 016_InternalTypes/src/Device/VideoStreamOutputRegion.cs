/*
 * Pairs a video output with a required rectangle region.
 */
namespace InternalTypes.Device
{

    public class VideoStreamOutputRegion
    {

        public StreamOutput VideoOutput { get; init; }

        public required DoubleRectangle Region { get; init; }

    }
}
