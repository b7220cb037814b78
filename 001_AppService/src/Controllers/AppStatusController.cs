/*
 * Serves read-only device status as JSON over HTTP by overriding the actions of
 * StatusControllerBase and reading each answer from one of the injected adapters. Every action
 * returns an already completed task wrapping an ActionResult, so nothing is awaited and the
 * cancellation tokens are not consulted. Several actions first ask
 * ControllerUtils.CheckForConflictWithDeviceMode whether the current operational mode fits, then
 * validate the connector id, then look the data up, and that order decides whether a caller sees
 * the helper's conflict result, a 400, a 404 or a 200. The network detail actions combine a
 * connector lookup with PopulateInterfaces, which fills a caller-supplied dictionary with the
 * status of each interface the connector lists. The only state is the set of readonly dependencies
 * fixed in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace AppService.Controllers
{
    /// <summary>
    /// These class-level attributes make JSON the accepted request body type and the response
    /// format for every action below, so individual actions do not repeat them.
    /// </summary>
    [Consumes( "application/json" )]
    [Produces( "application/json" )]
    public class AppStatusController : StatusControllerBase
    {

        /// <summary>
        /// Created from the injected factory in the constructor; used for structured error logging
        /// in the network actions and in PopulateInterfaces.
        /// </summary>
        readonly ILogger logger;
        /// <summary>
        /// Source for all five network actions and for the per-interface lookups inside
        /// PopulateInterfaces.
        /// </summary>
        readonly INetworkStatusAdapter networkAdapter;
        /// <summary>
        /// Besides serving device facts, this adapter is what every mode check reads, and
        /// GetConnectedDevices uses its mode to pick between the receiver and transmitter adapters.
        /// </summary>
        readonly IDevicePublicDataAdapter deviceAdapter;
        readonly ITimeSettingsAdapter timeAdapter;
        readonly INmosPublicDataAdapter nmosAdapter;
        readonly IReceiverConnectionAdapter receiverConnectionAdapter;
        readonly ITransmitterConnectionAdapter transmitterConnectionAdapter;
        readonly IUsbReceiverDataAdapter usbAdapter;
        /// <summary>
        /// Stored under a different name from its constructor parameter; it serves the video
        /// signal, EDID and pass-through actions.
        /// </summary>
        readonly IVideoAdapter videoSettingsAdapter;
        readonly IAudioAdapter audioSettingsAdapter;
        readonly IStreamingAdapter streamingAdapter;
        readonly ICertificatesAdapter certificatesAdapter;
        readonly ILicensesAdapter licensesAdapter;
        readonly IUsbTransmitterDataAdapter usbTransmitterAdapter;
        readonly Reboot.IRebootListenerProvider rebootListener;

        /// <summary>
        /// Stores each injected dependency exactly as received; nothing is validated here, so a
        /// null dependency only shows up when an action first uses it.
        /// </summary>
        public AppStatusController( ILoggerFactory logger,
                                    INetworkStatusAdapter networkAdapter,
                                    IDevicePublicDataAdapter deviceAdapter,
                                    ITimeSettingsAdapter timeAdapter,
                                    INmosPublicDataAdapter nmosAdapter,
                                    IReceiverConnectionAdapter receiverConnectionAdapter,
                                    ITransmitterConnectionAdapter transmitterConnectionAdapter,
                                    IUsbReceiverDataAdapter usbAdapter,
                                    IUsbTransmitterDataAdapter usbTransmitterAdapter,
                                    IVideoAdapter videoAdapter,
                                    IAudioAdapter audioAdapter,
                                    IStreamingAdapter streamingAdapter,
                                    ICertificatesAdapter certificatesAdapter,
                                    ILicensesAdapter licensesAdapter,
                                    Reboot.IRebootListenerProvider rebootListener ) : base()
        {
            // GetType() returns the runtime type, so a subclass of this controller logs under its
            // own category rather than this one.
            this.logger = logger.CreateLogger( GetType() );
            this.networkAdapter = networkAdapter;
            this.deviceAdapter = deviceAdapter;
            this.timeAdapter = timeAdapter;
            this.nmosAdapter = nmosAdapter;
            this.receiverConnectionAdapter = receiverConnectionAdapter;
            this.transmitterConnectionAdapter = transmitterConnectionAdapter;
            this.usbAdapter = usbAdapter;
            this.usbTransmitterAdapter = usbTransmitterAdapter;
            videoSettingsAdapter = videoAdapter;
            audioSettingsAdapter = audioAdapter;
            this.streamingAdapter = streamingAdapter;
            this.certificatesAdapter = certificatesAdapter;
            this.licensesAdapter = licensesAdapter;
            this.rebootListener = rebootListener;
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<NetworkInterfaceStatus>> GetNetworkInterfaceStatus( NetworkConnectorId connectorId,
                                                                                              string interfaceId,
                                                                                              CancellationToken cancellationToken = default )
        {
            // The lookup uses interfaceId alone; connectorId plays no part in finding the entry
            // and only appears in the failure message.
            if( networkAdapter.TryGetPublicNetworkInterfaceStatus( interfaceId, out var networkInterfaceStatus ) )
            {
                return Task.FromResult<ActionResult<NetworkInterfaceStatus>>( Ok( networkInterfaceStatus ) );
            }
            // A failed lookup is reported as 500 rather than 404, with the text built as
            // connectorId then a dot then interfaceId, so connector A and interface 1 give
            // "interface A.1".
            return Task.FromResult<ActionResult<NetworkInterfaceStatus>>( StatusCode( StatusCodes.Status500InternalServerError, $"Unable to get entry for interface {connectorId}.{interfaceId} status." ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<NetworkConnectorStatusWithInterfaceIds>> GetNetworkConnectorStatus( NetworkConnectorId connectorId,
                                                                                                              CancellationToken cancellationToken = default )
        {
            // On success the connector status, including its list of interface ids, is returned as
            // the adapter produced it, without resolving those ids.
            if( networkAdapter.TryGetPublicNetworkConnectorIdStatus( connectorId, out var connectorStatus ) )
            {
                return Task.FromResult<ActionResult<NetworkConnectorStatusWithInterfaceIds>>( Ok( connectorStatus ) );
            }
            return Task.FromResult<ActionResult<NetworkConnectorStatusWithInterfaceIds>>( StatusCode( StatusCodes.Status500InternalServerError, $"Unable to get entry for connector {connectorId} status." ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<NetworkConnectorStatusDetails>> GetNetworkConnectorStatusDetails( NetworkConnectorId connectorId,
                                                                                                            CancellationToken cancellationToken = default )
        {
            // A failed connector lookup is logged with the connector id and the action name as
            // structured fields and answered with a bare 500, no body.
            if( !networkAdapter.TryGetPublicNetworkConnectorIdStatus( connectorId, out var connectorStatus ) )
            {
                logger.LogError( "Unable to retrieve connector status for {ConnectorId} - unable to fulfill {RestApiAction}", connectorId, nameof( GetNetworkConnectorStatusDetails ) );
                return Task.FromResult<ActionResult<NetworkConnectorStatusDetails>>( StatusCode( StatusCodes.Status500InternalServerError ) );
            }
            // Starts empty on every call; PopulateInterfaces only adds to it, so the response
            // never carries entries from another request.
            var interfaces = new Dictionary<string, NetworkInterfaceStatus>();
            // A false result only gets logged; because PopulateInterfaces returns false before
            // inserting anything, the response is then still 200 with an empty interfaces
            // dictionary.
            if( !PopulateInterfaces( connectorStatus, interfaces ) )
            {
                logger.LogError( "Failed to retrieve interfaces details." );
            }
            // The ?. keeps a null connectorStatus from throwing; a successful lookup that yields
            // null still answers 200 with a null status and no interfaces.
            return Task.FromResult<ActionResult<NetworkConnectorStatusDetails>>( Ok( new NetworkConnectorStatusDetails( connectorStatus?.Status, interfaces ) ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<NetworkStatus>> GetNetworkStatus( CancellationToken cancellationToken = default )
        {
            // Returned directly with no checks, unlike GetNetworkStatusDetails, which rejects a
            // blank host name or missing connector list.
            return Task.FromResult<ActionResult<NetworkStatus>>( Ok( networkAdapter.PublicNetworkStatus ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<NetworkStatusDetails>> GetNetworkStatusDetails( CancellationToken cancellationToken = default )
        {
            // Read once into a local so the three guards and the loop below all work on the same
            // object.
            var networkStatus = networkAdapter.PublicNetworkStatus;
            // Each of the three guards ends the request with a bare 500 after logging; a blank
            // host name, a null connector list and an empty one are all treated as unusable
            // network status.
            if( string.IsNullOrWhiteSpace( networkStatus.HostName ) )
            {
                logger.LogError( "Hostname is null or composed of white spaces." );
                return Task.FromResult<ActionResult<NetworkStatusDetails>>( StatusCode( StatusCodes.Status500InternalServerError ) );
            }
            if( networkStatus.ConnectorsStatus == null )
            {
                logger.LogError( "Connectors status is null." );
                return Task.FromResult<ActionResult<NetworkStatusDetails>>( StatusCode( StatusCodes.Status500InternalServerError ) );
            }
            if( networkStatus.ConnectorsStatus.Count == 0 )
            {
                logger.LogError( "Connectors status is empty." );
                return Task.FromResult<ActionResult<NetworkStatusDetails>>( StatusCode( StatusCodes.Status500InternalServerError ) );
            }
            // This dictionary goes into the result's constructor, but entries are later added
            // through resultNetworkStatus.Connectors; the ?. on that add skips it when the
            // property is null.
            var connectors = new Dictionary<string, NetworkConnectorStatusDetails>();
            var resultNetworkStatus = new NetworkStatusDetails( connectors, networkStatus.HostName, networkStatus.SfpModuleSpeed );
            // Each element of ConnectorsStatus is used as a connector id both for the adapter
            // lookup and, via ToString(), as the key in the result.
            foreach( var connectorId in networkStatus.ConnectorsStatus )
            {
                var interfaces = new Dictionary<string, NetworkInterfaceStatus>();
                // A connector whose lookup fails, or whose interfaces cannot be populated, is
                // simply left out of the result; the action still answers 200 with the connectors
                // that succeeded.
                if( networkAdapter.TryGetPublicNetworkConnectorIdStatus( connectorId, out var connectorStatus ) )
                {
                    if( PopulateInterfaces( connectorStatus, interfaces ) )
                    {
                        // Only reached when PopulateInterfaces returned true, so a connector whose
                        // listed interfaces all failed lookup is still added, with an empty
                        // interfaces dictionary.
                        resultNetworkStatus.Connectors?.Add( connectorId.ToString(), new NetworkConnectorStatusDetails( connectorStatus.Status, interfaces ) );
                    }
                    else
                    {
                        logger.LogError( "Failed to retrieve interfaces details." );
                    }
                }
                else
                {
                    logger.LogError( "Connector status details is null." );
                }
                // This check runs for every connector whatever happened above, so a failed
                // connector logs twice and a connector added with no resolved interfaces also logs
                // here.
                if( interfaces.Count <= 0 )
                {
                    logger.LogError( "No interfaces status found in complete network status." );
                }
            }
            return Task.FromResult<ActionResult<NetworkStatusDetails>>( Ok( resultNetworkStatus ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<OperationalModeValue>> GetOperationalModeStatus( CancellationToken cancellationToken = default )
        {
            // The bare mode from the device adapter is wrapped in an OperationalModeValue so the
            // response is an object rather than a raw enum value.
            return Task.FromResult<ActionResult<OperationalModeValue>>( Ok( new OperationalModeValue() { Mode = deviceAdapter.OperationalModeStatus } ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<VideoInfo>> GetVideoSignalStatus( int videoConnectorId,
                                                                            CancellationToken cancellationToken = default )
        {
            // When the helper reports a conflict with OperationalMode.Tx, its prepared result is
            // returned unchanged and no connector validation happens.
            if( ControllerUtils.CheckForConflictWithDeviceMode( deviceAdapter,
                                                                OperationalMode.Tx,
                                                                out var conflictResult ) )
            {
                return Task.FromResult<ActionResult<VideoInfo>>( conflictResult );
            }

            // Validity is checked before the id-0 test, so an invalid id answers 400 while a valid
            // id other than 0 answers 404.
            if( !videoSettingsAdapter.ConnectorIdIsValid( videoConnectorId ) )
            {
                return Task.FromResult<ActionResult<VideoInfo>>( BadRequest( new LocalErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.ParameterInvalid,
                    Message = $"The connector id {videoConnectorId} is invalid."
                } ) );
            }

            // Only connector 0 has signal info here; for example a valid id 1 passes the check
            // above and then gets this 404 with ErrorCause.NotFound.
            if( videoConnectorId != 0 )
            {
                return Task.FromResult<ActionResult<VideoInfo>>( StatusCode( 404,
                                                                             new LocalErrorResponseStatus()
                                                                             {
                                                                                 ErrorCause = ErrorCause.NotFound,
                                                                                 Message = $"No video signal info found for connector id :{videoConnectorId}."
                                                                             } ) );
            }
            // VideoSignalInfo is a single value not indexed by connector, which is why only
            // connector 0 reaches this line.
            return Task.FromResult<ActionResult<VideoInfo>>( Ok( videoSettingsAdapter.VideoSignalInfo ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<AudioInfo>> GetAudioSignalStatus( int audioConnectorId,
                                                                            CancellationToken cancellationToken = default )
        {
            // Unlike the video action, the lookup comes first and validity is checked only after
            // it fails: data found gives 200, an invalid id gives 400, a valid id with no data
            // gives 404.
            if( audioSettingsAdapter.TryGetPublicAudioInfo( audioConnectorId, out var audioInfo ) )
            {
                return Task.FromResult<ActionResult<AudioInfo>>( Ok( audioInfo ) );
            }

            if( !audioSettingsAdapter.ConnectorIdIsValid( audioConnectorId ) )
            {
                return Task.FromResult<ActionResult<AudioInfo>>( BadRequest( new LocalErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.ParameterInvalid,
                    Message = $"The connector id {audioConnectorId} is invalid."
                } ) );
            }

            return Task.FromResult<ActionResult<AudioInfo>>( StatusCode( 404,
                                                                         new LocalErrorResponseStatus()
                                                                         {
                                                                             ErrorCause = ErrorCause.NotFound,
                                                                             Message = $"No audio signal info found for connector id :{audioConnectorId}."
                                                                         } ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<IList<ConnectedDevice>>> GetConnectedDevices( CancellationToken cancellationToken = default )
        {
            // Only OperationalMode.Rx selects the receiver adapter; every other mode, Tx included,
            // falls through to the transmitter adapter's list.
            if( deviceAdapter.OperationalModeStatus == OperationalMode.Rx )
            {
                return Task.FromResult<ActionResult<IList<ConnectedDevice>>>( Ok( receiverConnectionAdapter.AllConnectedDevices ) );
            }
            return Task.FromResult<ActionResult<IList<ConnectedDevice>>>( Ok( transmitterConnectionAdapter.AllConnectedDevices ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<IList<string>>> GetAttachedUsbIds( CancellationToken cancellationToken = default )
        {
            // The USB receiver actions are gated on OperationalMode.Rx, the opposite mode from the
            // video signal and pass-through checks.
            if( ControllerUtils.CheckForConflictWithDeviceMode( deviceAdapter,
                                                                OperationalMode.Rx,
                                                                out var conflictResult ) )
            {
                return Task.FromResult<ActionResult<IList<string>>>( conflictResult );
            }
            // ToList copies the current keys of the status map, so the response is a snapshot of
            // the attached ids and the map's values are not sent.
            return Task.FromResult<ActionResult<IList<string>>>( Ok( usbAdapter.AllUsbDeviceStatusById.Keys.ToList() ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<UsbDeviceStatus>> GetUsbDeviceStatus( string usbId,
                                                                                CancellationToken cancellationToken = default )
        {
            if( ControllerUtils.CheckForConflictWithDeviceMode( deviceAdapter,
                                                                OperationalMode.Rx,
                                                                out var conflictResult ) )
            {
                return Task.FromResult<ActionResult<UsbDeviceStatus>>( conflictResult );
            }
            // The blank-id check comes after the mode check, so in a conflicting mode even an
            // empty id gets the conflict result rather than 400.
            if( string.IsNullOrWhiteSpace( usbId ) )
            {
                return Task.FromResult<ActionResult<UsbDeviceStatus>>( BadRequest( new LocalErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.ParameterEmpty,
                    Message = "The passed-in USB ID is empty or filled with white spaces."
                } ) );
            }
            // The id is passed exactly as received, without trimming; any id the adapter does not
            // know, including one for a device since removed, falls through to the 404 below.
            if( usbAdapter.TryGetUsbDeviceStatus( usbId, out var progressStatus ) )
            {
                return Task.FromResult<ActionResult<UsbDeviceStatus>>( Ok( progressStatus ) );
            }
            return Task.FromResult<ActionResult<UsbDeviceStatus>>( NotFound( new LocalErrorResponseStatus()
            {
                ErrorCause = ErrorCause.NotFound,
                Message = "The passed-in USB ID has no known status, might no longer be attached to the receiver."
            } ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<TimeKeepingStatus>> GetTimeStatus( CancellationToken cancellationToken = default )
        {
            // Time keeping and PTP status both come from the time adapter and are returned without
            // any mode or validity check.
            return Task.FromResult<ActionResult<TimeKeepingStatus>>( Ok( timeAdapter.TimeStatus ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<PtpStatus>> GetPtpStatus( CancellationToken cancellationToken = default )
        {
            return Task.FromResult<ActionResult<PtpStatus>>( Ok( timeAdapter.PtpStatus ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<NmosStatus>> GetNmosStatus( CancellationToken cancellationToken = default )
        {
            // Returns the NMOS adapter's GlobalStatus as is.
            return Task.FromResult<ActionResult<NmosStatus>>( Ok( nmosAdapter.GlobalStatus ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<HardwareButtons>> GetButtonStatus( CancellationToken cancellationToken = default )
        {
            // Button and locate state come straight from the device adapter with no mode check.
            return Task.FromResult<ActionResult<HardwareButtons>>( Ok( deviceAdapter.ButtonStatus ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<LocateDevice>> GetLocateDeviceStatus( CancellationToken cancellationToken = default )
        {
            return Task.FromResult<ActionResult<LocateDevice>>( Ok( deviceAdapter.IsLocateStatusEnabled ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<EdidStatus>> GetEdidStatus( int videoConnectorId,
                                                                      CancellationToken cancellationToken = default )
        {
            // Validity is tested first, so an invalid id answers 400 even if the adapter could
            // have answered; only valid ids reach the lookup, whose failure gives 404.
            if( !videoSettingsAdapter.ConnectorIdIsValid( videoConnectorId ) )
            {
                return Task.FromResult<ActionResult<EdidStatus>>( BadRequest( new LocalErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.ParameterInvalid,
                    Message = $"The connector id {videoConnectorId} is invalid."
                } ) );
            }

            if( videoSettingsAdapter.TryGetEdidStatus( videoConnectorId, out var edidStatus ) )
            {
                return Task.FromResult<ActionResult<EdidStatus>>( Ok( edidStatus ) );
            }
            return Task.FromResult<ActionResult<EdidStatus>>( StatusCode( 404,
                                                                          new LocalErrorResponseStatus()
                                                                          {
                                                                              ErrorCause = ErrorCause.NotFound,
                                                                              Message = $"No EDID status found for connector id :{videoConnectorId}."
                                                                          } ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<IList<int>>> GetVideoStreamingIds( CancellationToken cancellationToken = default )
        {
            // The id lists for video, audio and USB streams are all returned as the streaming
            // adapter holds them, without copying.
            return Task.FromResult<ActionResult<IList<int>>>( Ok( streamingAdapter.VideoStreamIds ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<VideoStreamStatus>> GetVideoStreamingStatus( int streamIndex,
                                                                                       CancellationToken cancellationToken = default )
        {
            // The status comes back through a shared video/audio lookup and is cast here; the cast
            // relies on the adapter handing back a VideoStreamStatus for StreamType.Video, and any
            // other type would throw InvalidCastException.
            if( streamingAdapter.TryGetAVStreamStatus( StreamType.Video, streamIndex, out var status ) )
            {
                return Task.FromResult<ActionResult<VideoStreamStatus>>( Ok( (VideoStreamStatus)status ) );
            }
            return Task.FromResult<ActionResult<VideoStreamStatus>>( StatusCode( 404,
                                                                           new LocalErrorResponseStatus()
                                                                           {
                                                                               ErrorCause = ErrorCause.NotFound,
                                                                               Message = $"Stream index :{streamIndex} is not found."
                                                                           } ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<IList<int>>> GetAudioStreamIndices( CancellationToken cancellationToken = default )
        {
            return Task.FromResult<ActionResult<IList<int>>>( Ok( streamingAdapter.AudioStreamIndices ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<AudioStreamStatus>> GetAudioStreamingStatus( int streamIndex,
                                                                                       CancellationToken cancellationToken = default )
        {
            // Same shared lookup with StreamType.Audio, so the cast below relies on the adapter
            // returning an AudioStreamStatus for that type.
            if( streamingAdapter.TryGetAVStreamStatus( StreamType.Audio, streamIndex, out var status ) )
            {
                return Task.FromResult<ActionResult<AudioStreamStatus>>( Ok( (AudioStreamStatus)status ) );
            }
            return Task.FromResult<ActionResult<AudioStreamStatus>>( StatusCode( 400,
                                                                          new LocalErrorResponseStatus()
                                                                          {
                                                                              ErrorCause = ErrorCause.NotFound,
                                                                              Message = $"Stream index :{streamIndex} is not found."
                                                                          } ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<IList<int>>> GetUsbStreamingIds( CancellationToken cancellationToken = default )
        {
            return Task.FromResult<ActionResult<IList<int>>>( Ok( streamingAdapter.UsbStreamIds ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<UsbStreamStatus>> GetUsbStreamingStatus( int streamIndex,
                                                                                   CancellationToken cancellationToken = default )
        {
            // USB streams have their own typed lookup, so no cast is needed here.
            if( streamingAdapter.TryGetUsbStreamStatus( streamIndex, out var status ) )
            {
                return Task.FromResult<ActionResult<UsbStreamStatus>>( Ok( status ) );
            }
            return Task.FromResult<ActionResult<UsbStreamStatus>>( StatusCode( 400,
                                                                          new LocalErrorResponseStatus()
                                                                          {
                                                                              ErrorCause = ErrorCause.NotFound,
                                                                              Message = $"Stream index :{streamIndex} is not found."
                                                                          } ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<IDictionary<string, int>>> GetTemperatureStatus( CancellationToken cancellationToken = default )
        {
            // The temperature map, keyed by string with integer values, is returned as the adapter
            // holds it.
            return Task.FromResult<ActionResult<IDictionary<string, int>>>( Ok( deviceAdapter.DeviceTemperatureInCelsius ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<IList<CertificateStatus>>> GetCertificatesStatus( CancellationToken cancellationToken = default )
        {
            // ToList copies only the dictionary's values, so the response is a list of statuses
            // without the keys they were stored under.
            return Task.FromResult<ActionResult<IList<CertificateStatus>>>( Ok( certificatesAdapter.Certificates.Values.ToList() ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<IList<CertificateStatus>>> GetCertificatesAuthorities( CancellationToken cancellationToken = default )
        {
            // Same projection as GetCertificatesStatus, applied to the certificate authorities
            // map.
            return Task.FromResult<ActionResult<IList<CertificateStatus>>>( Ok( certificatesAdapter.CertificateAuthorities.Values.ToList() ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<CertificateStatus>> GetCertificateStatus( string certificateName,
                                                                                    CancellationToken cancellationToken = default )
        {
            // The name is passed straight to the adapter with no blank check, unlike the USB id
            // action.
            if( certificatesAdapter.TryGetCertificate( certificateName, out var certificateStatus ) )
            {
                return Task.FromResult<ActionResult<CertificateStatus>>( Ok( certificateStatus ) );
            }
            // Plain concatenation turns a null name into an empty string, so a missing name gives
            // the message "No certificate found with name :.".
            return Task.FromResult<ActionResult<CertificateStatus>>( StatusCode( 404,
                                                                         new LocalErrorResponseStatus()
                                                                         {
                                                                             ErrorCause = ErrorCause.NotFound,
                                                                             Message = "No certificate found with name :" + certificateName + "."
                                                                         } ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<bool>> GetRebootNeededStatus( CancellationToken cancellationToken = default )
        {
            // Reads the reboot listener's current flag on each call.
            return Task.FromResult<ActionResult<bool>>( Ok( rebootListener.IsRebootNeeded ) );
        }

        /// <summary>
        /// Besides a Bearer token, this action and GetUsbHostHidStatus require the Admin role.
        /// </summary>
        [Authorize( AuthenticationSchemes = "Bearer", Roles = "Admin" )]
        public override Task<ActionResult<VideoPassThroughStatusValue>> GetVideoPassThroughStatus( int videoConnectorId,
                                                                                                   CancellationToken cancellationToken = default )
        {
            // The Tx mode check runs before the lookup, so in a conflicting mode the connector id
            // is never examined.
            if( ControllerUtils.CheckForConflictWithDeviceMode( deviceAdapter,
                                                                OperationalMode.Tx,
                                                                out var conflictResult ) )
            {
                return Task.FromResult<ActionResult<VideoPassThroughStatusValue>>( conflictResult );
            }
            // There is no separate validity check here, so an invalid connector id and a valid one
            // without status both end in the 404 below.
            if( videoSettingsAdapter.TryGetVideoPassThroughStatus( videoConnectorId, out VideoPassThroughStatusValue targetStatus ) )
            {
                return Task.FromResult<ActionResult<VideoPassThroughStatusValue>>( Ok( targetStatus ) );
            }
            return Task.FromResult<ActionResult<VideoPassThroughStatusValue>>( StatusCode( 404,
                                                                                           new LocalErrorResponseStatus()
                                                                                           {
                                                                                               ErrorCause = ErrorCause.NotFound,
                                                                                               Message = $"No status found for connector id :{videoConnectorId}."
                                                                                           } ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer", Roles = "Admin" )]
        public override Task<ActionResult<ActiveStatus>> GetUsbHostHidStatus( CancellationToken cancellationToken = default )
        {
            // Gated on OperationalMode.Tx, then read from the USB transmitter adapter rather than
            // the receiver one.
            if( ControllerUtils.CheckForConflictWithDeviceMode( deviceAdapter,
                                                                OperationalMode.Tx,
                                                                out var conflictResult ) )
            {
                return Task.FromResult<ActionResult<ActiveStatus>>( conflictResult );
            }
            return Task.FromResult<ActionResult<ActiveStatus>>( Ok( usbTransmitterAdapter.UsbHostHidStatus ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<Codec>> GetVideoCodecStatus( CancellationToken cancellationToken = default )
        {
            // Codec and license data both come from the licenses adapter with no checks.
            return Task.FromResult<ActionResult<Codec>>( Ok( licensesAdapter.CodecStatus ) );
        }

        [Authorize( AuthenticationSchemes = "Bearer" )]
        public override Task<ActionResult<IList<string>>> GetLicenses( CancellationToken cancellationToken = default )
        {
            return Task.FromResult<ActionResult<IList<string>>>( Ok( licensesAdapter.InstalledLicenses ) );
        }

        /// <summary>
        /// Returns false only when the connector status, its Status or its InterfaceIds is null,
        /// and it does so before touching the dictionary, so on false the caller's dictionary is
        /// unchanged; on true it holds every listed interface whose lookup succeeded.
        /// </summary>
        bool PopulateInterfaces( NetworkConnectorStatusWithInterfaceIds connectorStatusDetails,
                                 Dictionary<string, NetworkInterfaceStatus> interfaces )
        {
            // Each of these guards logs and stops, so later checks and the loop never see a null.
            if( connectorStatusDetails == null )
            {
                logger.LogError( "{Parameter} is null", nameof( connectorStatusDetails ) );
                return false;
            }
            if( connectorStatusDetails.Status == null )
            {
                logger.LogError( "{Parameter} is null", nameof( connectorStatusDetails.Status ) );
                return false;
            }
            if( connectorStatusDetails.InterfaceIds == null )
            {
                logger.LogError( "{Parameter} is null", nameof( interfaces ) );
                return false;
            }
            // Interface ids whose lookup fails are skipped without logging, so true can come back
            // with fewer entries than ids, or none at all.
            foreach( var id in connectorStatusDetails.InterfaceIds )
            {
                if( networkAdapter.TryGetPublicNetworkInterfaceStatus( id, out var interfaceStatus ) )
                {
                    // Assigning through the indexer instead of Add means an id listed twice
                    // overwrites its earlier entry rather than throwing.
                    interfaces[id] = interfaceStatus;
                }
            }
            // True even when nothing was added; GetNetworkStatusDetails detects that case through
            // the interfaces count after the call.
            return true;
        }
    }
}
