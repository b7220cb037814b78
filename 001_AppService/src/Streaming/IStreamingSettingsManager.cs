/*
 * Streaming settings manager contract built from a getter interface and a setter interface, plus
 * manager initialization returning an OperationOutcome. Routing settings are keyed by stream type
 * and index, while video bandwidth settings are keyed by index alone. The getters cover the video,
 * audio and USB stream status, the bitrate bounds, the audio input source, the redundancy flag and
 * the available bandwidth levels. Every setter is asynchronous and returns an OperationOutcome.
 */
using Discovery.Types;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using AppService.Managers;
using InternalTypes.Device;
using InternalTypes.Streaming;
using SignalR.Events;

namespace AppService.Streaming;

public interface IStreamingSettingsManagerGetters
{
    /// <summary>
    /// The key pairs type with index, so two different stream types at index 0 have separate
    /// entries.
    /// </summary>
    ReadOnlyDictionary<(StreamType, int), StreamRoutingSettings> AllStreamRoutingSettings { get; }

    /// <summary>
    /// Keyed only by stream index, so each index holds one bandwidth setting whatever the stream
    /// type.
    /// </summary>
    ReadOnlyDictionary<int, VideoBandwidthSettings> AllVideoStreamQualitySettings { get; }

    VideoStreamStatus VideoStreamStatus { get; }

    BitrateBounds BitrateBounds { get; }

    AudioStreamStatus AudioStreamStatus { get; }

    UsbStreamStatus UsbStreamStatus { get; }

    AudioSource AudioStreamInputSource { get; }

    bool IsStreamRedundancyEnabled { get; }

    IList<VideoBandwidthLevel> AvailableBandwidthLevels { get; }

    /// <summary>
    /// Returns the level's HD and UHD target bitrates through two out ints instead of a return
    /// value.
    /// </summary>
    void FindLevelTargetBitrate(VideoBandwidthLevel level, out int hdBitrate, out int uhdBitrate);

    /// <summary>
    /// Uses the same (type, index) key as AllStreamRoutingSettings; routingSettings is non-null on
    /// true.
    /// </summary>
    bool TryGetStreamRoutingSettings(StreamType type, int streamIndex, [NotNullWhen(true)] out StreamRoutingSettings? routingSettings);

    bool TryGetVideoStreamBandwidthSettings(int streamIndex, [NotNullWhen(true)] out VideoBandwidthSettings? videoQuality);

    /// <summary>
    /// Keyed by type and index; the nullable out sharingMode has a value when this returns true.
    /// </summary>
    bool TryGetStreamSharingMode(StreamType type, int streamIndex, [NotNullWhen(true)] out SharingMode? sharingMode);
}

public interface IStreamingSettingsManagerSetters
{
    /// <summary>
    /// Takes the same type and index pair used by TryGetStreamRoutingSettings.
    /// </summary>
    Task<OperationOutcome> SetStreamRoutingSettingsAsync(
        StreamType type,
        int streamIndex,
        StreamRoutingSettings newSettings);

    Task<OperationOutcome> SetVideoStreamBandwidthSettingsAsync(
        int streamIndex,
        VideoBandwidthSettings videoBandwidthSettings);

    /// <summary>
    /// The setter paired with TryGetStreamSharingMode, using the same type and index key.
    /// </summary>
    Task<OperationOutcome> SetStreamSharingModeAsync(StreamType type, int streamIndex, SharingMode newSharingMode);

    Task<OperationOutcome> SetAudioStreamInputSource(AudioSource audioSource);

    Task<OperationOutcome> SetStreamRedundancyEnableAsync(bool enable);
}

/// <summary>
/// Inheriting IManager&lt;OperationOutcome&gt; makes InitializeManagerAsync return
/// Task&lt;OperationOutcome&gt; for this manager.
/// </summary>
public interface IStreamingSettingsManager :
    IStreamingSettingsManagerGetters,
    IStreamingSettingsManagerSetters,
    IManager<OperationOutcome>,
    IInternalDataEventSource
{
    /// <summary>
    ///     Get the key used by frontend to show ST2110 inputs as a source of audio streaming output
    /// </summary>
    string AudioStreamInputSourceKey { get; }

    string StreamRedundancyKey { get; }
}
