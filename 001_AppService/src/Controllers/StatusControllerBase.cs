namespace AppService.Controllers
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("app")]
    public abstract class StatusControllerBase : ControllerBase
    {
        [HttpGet]
        [Route("v1/device/status/licenses", Name = "GetLicenses")]
        public abstract Task<ActionResult<IList<string>>> GetLicenses(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/video/codec", Name = "GetVideoCodecStatus")]
        public abstract Task<ActionResult<Codec>> GetVideoCodecStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/usb", Name = "GetAttachedUsbIds")]
        public abstract Task<ActionResult<IList<string>>> GetAttachedUsbIds(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/usb/{usbId}", Name = "GetUsbDeviceStatus")]
        public abstract Task<ActionResult<UsbDeviceStatus>> GetUsbDeviceStatus(string usbId, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/usb/hosthid", Name = "GetUsbHostHidStatus")]
        public abstract Task<ActionResult<ActiveStatus>> GetUsbHostHidStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/time", Name = "GetTimeStatus")]
        public abstract Task<ActionResult<TimeKeepingStatus>> GetTimeStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/time/ptp", Name = "GetPtpStatus")]
        public abstract Task<ActionResult<PtpStatus>> GetPtpStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/buttons", Name = "GetButtonStatus")]
        public abstract Task<ActionResult<HardwareButtons>> GetButtonStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/nmos", Name = "GetNmosStatus")]
        public abstract Task<ActionResult<NmosStatus>> GetNmosStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/connectedDevices", Name = "GetConnectedDevices")]
        public abstract Task<ActionResult<IList<ConnectedDevice>>> GetConnectedDevices(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/video/{videoConnectorId}/signal", Name = "GetVideoSignalStatus")]
        public abstract Task<ActionResult<VideoInfo>> GetVideoSignalStatus(int videoConnectorId, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/audio/{audioConnectorId}/signal", Name = "GetAudioSignalStatus")]
        public abstract Task<ActionResult<AudioInfo>> GetAudioSignalStatus(int audioConnectorId, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/operationalmode", Name = "GetOperationalModeStatus")]
        public abstract Task<ActionResult<OperationalModeValue>> GetOperationalModeStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/reboot/needed", Name = "GetRebootNeededStatus")]
        public abstract Task<ActionResult<bool>> GetRebootNeededStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/locatedevice", Name = "GetLocateDeviceStatus")]
        public abstract Task<ActionResult<LocateDevice>> GetLocateDeviceStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/temperature", Name = "GetTemperatureStatus")]
        public abstract Task<ActionResult<IDictionary<string, int>>> GetTemperatureStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/network", Name = "GetNetworkStatus")]
        public abstract Task<ActionResult<NetworkStatus>> GetNetworkStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/network/details", Name = "GetNetworkStatusDetails")]
        public abstract Task<ActionResult<NetworkStatusDetails>> GetNetworkStatusDetails(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/network/{connectorId}", Name = "GetNetworkConnectorStatus")]
        public abstract Task<ActionResult<NetworkConnectorStatusWithInterfaceIds>> GetNetworkConnectorStatus(NetworkConnectorId connectorId, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/network/{connectorId}/details", Name = "GetNetworkConnectorStatusDetails")]
        public abstract Task<ActionResult<NetworkConnectorStatusDetails>> GetNetworkConnectorStatusDetails(NetworkConnectorId connectorId, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/network/{connectorId}/{interfaceId}", Name = "GetNetworkInterfaceStatus")]
        public abstract Task<ActionResult<NetworkInterfaceStatus>> GetNetworkInterfaceStatus(NetworkConnectorId connectorId, string interfaceId, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/video/{videoConnectorId}/edid", Name = "GetEdidStatus")]
        public abstract Task<ActionResult<EdidStatus>> GetEdidStatus(int videoConnectorId, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/video/{videoConnectorId}/passthrough", Name = "GetVideoPassThroughStatus")]
        public abstract Task<ActionResult<VideoPassThroughStatusValue>> GetVideoPassThroughStatus(int videoConnectorId, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/streams/video", Name = "GetVideoStreamingIds")]
        public abstract Task<ActionResult<IList<int>>> GetVideoStreamingIds(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/streams/video/{streamIndex}", Name = "GetVideoStreamingStatus")]
        public abstract Task<ActionResult<VideoStreamStatus>> GetVideoStreamingStatus(int streamIndex, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/streams/audio", Name = "GetAudioStreamIndices")]
        public abstract Task<ActionResult<IList<int>>> GetAudioStreamIndices(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/streams/audio/{streamIndex}", Name = "GetAudioStreamingStatus")]
        public abstract Task<ActionResult<AudioStreamStatus>> GetAudioStreamingStatus(int streamIndex, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/streams/usb", Name = "GetUsbStreamingIds")]
        public abstract Task<ActionResult<IList<int>>> GetUsbStreamingIds(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/streams/usb/{streamIndex}", Name = "GetUsbStreamingStatus")]
        public abstract Task<ActionResult<UsbStreamStatus>> GetUsbStreamingStatus(int streamIndex, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/certificates/store", Name = "GetCertificatesStatus")]
        public abstract Task<ActionResult<IList<CertificateStatus>>> GetCertificatesStatus(CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/certificates/store/{certificateName}", Name = "GetCertificateStatus")]
        public abstract Task<ActionResult<CertificateStatus>> GetCertificateStatus(string certificateName, CancellationToken cancellationToken = default);

        [HttpGet]
        [Route("v1/device/status/certificates/authorities", Name = "GetCertificatesAuthorities")]
        public abstract Task<ActionResult<IList<CertificateStatus>>> GetCertificatesAuthorities(CancellationToken cancellationToken = default);

        protected StatusControllerBase()
        {
        }
    }
}
