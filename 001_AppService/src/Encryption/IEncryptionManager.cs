/*
 * Manages stream encryption: Configure synchronously takes PSKs keyed by string ids and a string
 * PSK id per stream type, while the properties expose numeric PSK ids and the stream-type-to-id
 * mapping.
 */
using AppService.Managers;
using InternalTypes.Device;
using InternalTypes.Streaming;
using SignalR.Events;

namespace AppService.Encryption;

public interface IEncryptionManager : IManager<OperationOutcome>, IInternalDataEventSource
{
    HashSet<StreamType> EncryptableStreams { get; }

    HashSet<UInt64> EffectivePskIds { get; }

    HashSet<UInt64> PskIds { get; }

    Dictionary<StreamType, UInt64> PskdIdBySteamTypeToEncrypt { get; }

    public OperationOutcome Configure(
        Dictionary<String, String> pskByIds,
        Dictionary<StreamType, String> pskdIdBySteamTypeToEncrypt);
}
