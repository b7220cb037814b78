/*
 * Pairs an inherited stream id with an audio output.
 */
namespace InternalTypes.Device
{
    public record ExplicitAudioConnection : ExplicitStreamConnection
    {

        public StreamOutput AudioOutput { get; init; }

    }
}
