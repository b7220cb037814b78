/*
 * Describes a connection to one device named by DeviceId. The device's audio and video resources
 * are requested, and its stream index 0 is routed to DigitalVideo1 for both video, over the whole
 * region, and audio. DeviceId also serves as the generated id.
 */
using System.Collections.Generic;

namespace InternalTypes.Device;

public record AutomaticConnectionSettings : ConnectionSettings
{
    public required string DeviceId { get; init; }

    /// <summary>
    /// Valid only when DeviceId holds a visible character; null, empty or whitespace yields
    /// ParameterHasNullOrWhiteSpaceString.
    /// </summary>
    public override OperationOutcome IsValid()
        => string.IsNullOrWhiteSpace(DeviceId) ? OperationOutcome.ParameterHasNullOrWhiteSpaceString : OperationOutcome.Success;

    public override string GenerateId() => DeviceId;

    public override Dictionary<string, HashSet<InternalTypes.Streaming.StreamType>> GetTransmitterRessourceToConnect()
        => new()
        {
            {
                DeviceId,
                new HashSet<InternalTypes.Streaming.StreamType>()
                {
                    InternalTypes.Streaming.StreamType.Audio,
                    InternalTypes.Streaming.StreamType.Video,
                }
            }
        };

    /// <summary>
    /// Returns exactly one pair, so a single video stream fills the entire output.
    /// </summary>
    public override List<(TxStreamId, VideoStreamOutputRegion)> GetTransmitterVideoStreamsToConnect()
        => new()
        {
            (
                new TxStreamId()
                {
                    Uuid = DeviceId,
                    StreamIndex = 0,
                },
                new VideoStreamOutputRegion()
                {
                    VideoOutput = StreamOutput.DigitalVideo1,
                    Region = DoubleRectangle.Complete,
                }
            ),
        };

    public override List<(TxStreamId, StreamOutput)> GetTransmitterAudioStreamsToConnect()
        => new()
        {
            (
                new TxStreamId()
                {
                    Uuid = DeviceId,
                    StreamIndex = 0,
                },
                StreamOutput.DigitalVideo1
            ),
        };
}
