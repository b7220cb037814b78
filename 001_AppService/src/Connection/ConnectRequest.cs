/*
 * Immutable request with the addresses and video and audio ports for a primary and a redundancy
 * unicast destination, plus the receiver's UUID, USB address and USB encryption data.
 */
using AppService.USB;

namespace AppService.Connection
{
    public record ConnectRequest
    {
        public required string UnicastDestinationAddress { get; init; }

        public required int UnicastVideoPort { get; init; }

        public required int UnicastAudioPort { get; init; }

        public required string UnicastRedundancyDestinationAddress { get; init; }

        public required int UnicastRedundancyVideoPort { get; init; }

        public required int UnicastRedundancyAudioPort { get; init; }

        public required string ReceiverUuid { get; init; }
        public required string ReceiverUsbAddress { get; init; }
        public required UsbEncryptionData EncryptionData { get; init; }
    }
}
