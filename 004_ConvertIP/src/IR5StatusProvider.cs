using ConvertIP.Types;

namespace ConvertIP
{
    public interface IR5StatusProvider
    {
        // RX or TX mode will be looked up after first connection to convertIP services
        bool IsRxMode { get; }

        // Is JpegXs on R5. Only available in RXMode
        bool IsJpegXsMode { get; }

        // Event triggered whenever PTP status has been changed
        event EventHandler<R5StatusChangedEventArgs<PtpStatus>>? PtpStatusChanged;

        // Event triggered whenever network link has been changed
        event EventHandler<R5StatusChangedEventArgs<NetworkInterface>>? NetworkStatusChanged;

        // Event triggerd when there are changes to the Nmos Registry Settings
        event EventHandler<R5StatusChangedEventArgs<bool>>? NmosResourceRegisteredStateChanged;

        // Occasional event indicating temperature of device. Is in Celcius
        event EventHandler<R5StatusChangedEventArgs<TemperatureStatus>>? TemperatureStatusChanged;

        // Event triggered whenever actionbutton state has been changed
        event EventHandler<R5StatusChangedEventArgs<ActionButtonState>>? ButtonStateChanged;

        // Indicates channels, samplerate and bit depth of detected audio source
        event EventHandler<R5StatusChangedEventArgs<(int streamIndex, AudioInfo data)>>? AudioSignalInfoChanged;

        // Indicates that base status of a stream have changed
        // This is not triggered by Video Signal Info Changed event
        event EventHandler<R5StatusChangedEventArgs<StreamStatusBase>>? BaseStreamStatusChanged;

        // Event triggered whenever HdmiInterface state changes
        event EventHandler<R5StatusChangedEventArgs<HdmiStatus>>? HdmiStatusChanged;

        // Event triggered whenever the detected video changes in properties (resolution, framerate, colorsampling and eotf)
        event EventHandler<R5StatusChangedEventArgs<VideoInfo>>? VideoSignalInfoChanged;

        // Event triggered whenever the USB Status has changed
        event EventHandler<R5StatusChangedEventArgs<CipUsbStatus>>? UsbStatusChanged;

        // Event triggered whenever the Overlay Status has changed
        event EventHandler<R5StatusChangedEventArgs<CipOverlayStatus>>? OverlayStatusChanged;

        /// <summary>
        /// Keyed by an int index; values are the detected speeds.
        /// </summary>
        Dictionary<int, int> SfpHardwareDetectedSpeeds { get; }

        PtpStatus CurrentPtpStatus { get; }

        // Status of network links. Key value is StreamIndex 
        Dictionary<int, NetworkInterface> CurrentNetworkStatus { get; }

        bool CurrentNmosResourceRegisteredStatus { get; }

        TemperatureStatus CurrentTemperatureStatus { get; }

        /// <summary>
        /// Keyed by audio stream index.
        /// </summary>
        Dictionary<int, AudioStreamStatus> CurrentAudioStreamStatus { get; }

        Dictionary<int, AudioInfo> CurrentAudioSignalInfo { get; }

        /// <summary>
        /// Keyed by video stream index.
        /// </summary>
        Dictionary<int, VideoStreamStatus> CurrentVideoStreamStatus { get; }

        VideoInfo CurrentVideoSignalInfo { get; }

        CipUsbStatus CurrentUsbStatus { get; }

        CipOverlayStatus CurrentOverlayStatus { get; }

        HdmiStatus CurrentHdmiStatus { get; }
    }
}
