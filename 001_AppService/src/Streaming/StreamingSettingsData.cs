/*
 * Immutable record holding streaming settings: video bandwidth per index, routing settings keyed
 * by stream type and index, the audio input source and a redundancy flag. Each property is
 * init-only over a readonly field, so values are fixed once object initialization ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Newtonsoft.Json;

using InternalTypes.Streaming;

namespace AppService.Streaming
{
    public record StreamingSettingsData
    {
        private readonly ReadOnlyDictionary<int, VideoBandwidthSettings> _videoBandwidthByIndex;
        private readonly ReadOnlyDictionary<(StreamType Type, int Index), StreamRoutingSettings> _streamRoutingSettings;
        private readonly AudioSource _audioStreamInputSource;
        private readonly bool _isStreamRedundancyEnabled;

        public ReadOnlyDictionary<int, VideoBandwidthSettings> VideoBandwidthByIndex
        {
            get => _videoBandwidthByIndex;
            init => _videoBandwidthByIndex = value;
        }

        /// <summary>
        /// The tuple-keyed routing map is serialized through RoutingSettingsDictionaryConverter
        /// instead of Newtonsoft's default dictionary handling.
        /// </summary>
        [JsonConverter(typeof(RoutingSettingsDictionaryConverter))]
        public ReadOnlyDictionary<(StreamType Type, int Index), StreamRoutingSettings> StreamRoutingSettings
        {
            get => _streamRoutingSettings;
            init => _streamRoutingSettings = value;
        }

        public AudioSource AudioStreamInputSource
        {
            get => _audioStreamInputSource;
            init => _audioStreamInputSource = value;
        }

        public bool IsStreamRedundancyEnabled
        {
            get => _isStreamRedundancyEnabled;
            init => _isStreamRedundancyEnabled = value;
        }

        /// <summary>
        /// Seeds both maps with empty read-only dictionaries, so a record built without
        /// initializers exposes empty collections rather than null. An object initializer runs
        /// after this constructor and replaces them.
        /// </summary>
        public StreamingSettingsData()
        {
            _videoBandwidthByIndex = new(new Dictionary<int, VideoBandwidthSettings>());
            _streamRoutingSettings = new(new Dictionary<(StreamType Type, int Index), StreamRoutingSettings>());
        }
    }
}
