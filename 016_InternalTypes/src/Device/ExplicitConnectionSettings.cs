/*
 * Describes connection settings as explicit lists of video and audio connections, each naming a
 * stream id. IsValid checks every entry and stops at the first failure, while GenerateId joins the
 * distinct stream identifiers into one string. The remaining overrides look only at TxStreamId
 * entries: they group stream types per transmitter uuid, or pair each id with its video region or
 * audio output. NmosStreamId entries count for validation and the id, but the transmitter queries
 * skip them.
 */
using InternalTypes.Streaming;

namespace InternalTypes.Device
{

    public record ExplicitConnectionSettings : ConnectionSettings
    {

        public required List<ExplicitVideoConnection> VideoConnections { get; init; }

        public required List<ExplicitAudioConnection> AudioConnections { get; init; }

        /// <summary>
        /// Video entries are checked before audio entries and the first failing outcome is
        /// returned, so a list with several problems reports only the first; two empty lists yield
        /// Success.
        /// </summary>
        public override OperationOutcome IsValid()
        {
            // Accepts only the closed range 0 to 1, so 0 and 1 pass while -0.1, 1.5 and NaN fail,
            // since every comparison with NaN is false.
            bool IsCoordinateValid(double coordinate)
            {
                return coordinate >= 0.0 && coordinate <= 1.0;
            }

            foreach (var connection in VideoConnections)
            {
                // Uses the stream id's own override; a subclass that does not override IsValid
                // gets the base result InvalidStreamId.
                var outcome = connection.StreamId.IsValid();
                if (outcome.IsFailure())
                {
                    return outcome;
                }
                if (connection.DisplayRegion == null)
                {
                    return OperationOutcome.InvalidDisplayRegion;
                }
                // Rejects output values cast from integers that have no named member.
                if (!Enum.IsDefined(connection.DisplayRegion.VideoOutput))
                {
                    return OperationOutcome.InvalidStreamOutput;
                }
                // Any output other than DigitalVideo1 is reported as InvalidDisplayRegion rather
                // than InvalidStreamOutput, as is any edge outside 0 to 1.
                if (connection.DisplayRegion.VideoOutput != StreamOutput.DigitalVideo1 ||
                    !IsCoordinateValid(connection.DisplayRegion.Region.Left) || 
                    !IsCoordinateValid(connection.DisplayRegion.Region.Top) || 
                    !IsCoordinateValid(connection.DisplayRegion.Region.Right) || 
                    !IsCoordinateValid(connection.DisplayRegion.Region.Bottom))
                {
                    return OperationOutcome.InvalidDisplayRegion;
                }
            }

            foreach (var connection in AudioConnections)
            {
                var outcome = connection.StreamId.IsValid();
                if (outcome.IsFailure())
                {
                    return outcome;
                }
                // Audio entries get no region check, only a defined output value.
                if (!Enum.IsDefined(connection.AudioOutput))
                {
                    return OperationOutcome.InvalidStreamOutput;
                }
            }

            return OperationOutcome.Success;
        }

        /// <summary>
        /// A TxStreamId adds its Uuid and an NmosStreamId a parenthesised triple, so video and
        /// audio entries sharing uuid a, even at different stream indexes, add a once; with an Nmos
        /// sender the result is a and (d n s) joined by a comma, in the set's enumeration order.
        /// </summary>
        public override string GenerateId()
        {
            var set = new HashSet<string>();
            foreach (var connection in VideoConnections)
            {
                if (connection.StreamId is TxStreamId txStreamId)
                {
                    set.Add(txStreamId.Uuid);
                }
                else if (connection.StreamId is NmosStreamId nmosStreamId)
                {
                    set.Add($"({nmosStreamId.DeviceId} {nmosStreamId.NodeId} {nmosStreamId.SenderId})");
                }
            }
            foreach (var connection in AudioConnections)
            {
                if (connection.StreamId is TxStreamId txStreamId)
                {
                    set.Add(txStreamId.Uuid);
                }
                else if (connection.StreamId is NmosStreamId nmosStreamId)  
                {
                    set.Add($"({nmosStreamId.DeviceId} {nmosStreamId.NodeId} {nmosStreamId.SenderId})");
                }
            }
            return string.Join(",", set);
        }

        /// <summary>
        /// Maps each transmitter uuid to the stream types it must supply; a uuid used by both a
        /// video and an audio entry ends with Video and Audio, and repeated entries of one kind add
        /// nothing.
        /// </summary>
        public override Dictionary<string, HashSet<StreamType>> GetTransmitterRessourceToConnect()
        {
            var dict = new Dictionary<string, HashSet<StreamType>>();
            foreach (var connection in VideoConnections)
            {
                if (connection.StreamId is TxStreamId txStreamId)
                {
                    // The stored set is updated in place, so the dictionary needs no reassignment.
                    if (dict.TryGetValue(txStreamId.Uuid, out var outputStreamTypes))
                    {
                        outputStreamTypes.Add(StreamType.Video);
                    }
                    else
                    {
                        dict[txStreamId.Uuid] = new HashSet<StreamType>() { StreamType.Video };
                    }
                }
            }
            foreach (var connection in AudioConnections)
            {
                if (connection.StreamId is TxStreamId txStreamId)
                {
                    if (dict.TryGetValue(txStreamId.Uuid, out var outputStreamTypes))
                    {
                        outputStreamTypes.Add(StreamType.Audio);
                    }
                    else
                    {
                        dict[txStreamId.Uuid] = new HashSet<StreamType>() { StreamType.Audio };
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// One pair per TxStreamId video entry in list order, duplicates kept; Nmos entries are
        /// left out.
        /// </summary>
        public override List<(TxStreamId, VideoStreamOutputRegion)> GetTransmitterVideoStreamsToConnect()
        {
            var list = new List<(TxStreamId, VideoStreamOutputRegion)>();    
            foreach (var connection in VideoConnections)
            {
                if (connection.StreamId is TxStreamId txStreamId)
                {
                    list.Add((txStreamId, connection.DisplayRegion));
                }
            }
            return list;
        }


        /// <summary>
        /// Mirrors the video query but pairs each transmitter id with its audio output.
        /// </summary>
        public override List<(TxStreamId, StreamOutput)> GetTransmitterAudioStreamsToConnect()
        {
            var list = new List<(TxStreamId, StreamOutput)>();
            foreach (var connection in AudioConnections)
            {
                if (connection.StreamId is TxStreamId txStreamId)
                {
                    list.Add((txStreamId, connection.AudioOutput));
                }
            }
            return list;
        }

    }
}
