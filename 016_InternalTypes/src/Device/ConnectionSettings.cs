/*
 * Base for connection settings: each subclass supplies an id and the transmitter resources, video
 * routes and audio routes to connect. Validation returns NotDefined unless a subclass overrides
 * it.
 */
using InternalTypes.Streaming;
using SignalR.Attributes;

namespace InternalTypes.Device;

[SignalRPublicName("internal.settings.connection")]
public abstract record ConnectionSettings
{
    public abstract string GenerateId();
    public abstract Dictionary<string, HashSet<StreamType>> GetTransmitterRessourceToConnect();
    public abstract List<(TxStreamId, VideoStreamOutputRegion)> GetTransmitterVideoStreamsToConnect();
    public abstract List<(TxStreamId, StreamOutput)> GetTransmitterAudioStreamsToConnect(); 

    public virtual OperationOutcome IsValid() => OperationOutcome.NotDefined;
}
