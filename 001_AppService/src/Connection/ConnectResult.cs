/*
 * Immutable connection outcome: connection and keep-alive tokens, the heartbeat interval, which
 * unicast audio and video streams to expect and their details, and whether USB is allowed.
 */
using InternalTypes.Streaming;
using System;
using System.Collections.Generic;

namespace AppService.Connection
{
    public record ConnectResult
    {
        public required string ConnectionToken { get; init; }

        public required string KeepAliveToken { get; init; }

        public required TimeSpan HeartbeatInterval { get; init; }

        public required bool ExpectUnicastAudioStream { get; init; }

        public required bool ExpectUnicastVideoStream { get; init; }

        public required VideoStreamDetails VideoStreamDetails { get; init; }

        public required IList<AudioStreamDetails> AllAudioStreamDetails { get; init; }
        public required bool IsUsbAllowed { get; init; }
    }
}
