using AppService.Connection; // needed for access to the connection manager

using Microsoft.AspNetCore.Http;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;

namespace PrivateService.Controllers;

#pragma warning disable 8618
#pragma warning disable 8602
#pragma warning disable 8604

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class UsbEncryptionData : System.IEquatable<UsbEncryptionData>
{
    public override bool Equals(object other)
    {
        return Equals(other as UsbEncryptionData);
    }

    public bool Equals(UsbEncryptionData other)
    {
        if (other == null)
            return false;

        if (object.ReferenceEquals(other, this))
            return true;

        return
            this.KeyId.Equals(other.KeyId) &&
            (this.KeyGen == null) == (other.KeyGen == null) &&
            (this.KeyGen == null || this.KeyGen.SequenceEqual(other.KeyGen)) &&
            this.InitializationVector.Equals(other.InitializationVector) &&
            this.KeyVersion.Equals(other.KeyVersion);
    }

    public override int GetHashCode()
    {
        int keyGenHash = 0;
        if (KeyGen != null)
        {
            var keyGenHasher = new HashCode();
            foreach (var value in KeyGen)
                keyGenHasher.Add(value);
            keyGenHash = keyGenHasher.ToHashCode();
        }
        return (KeyId, keyGenHash, InitializationVector, KeyVersion).GetHashCode();
    }

    /// <summary>
    /// JSON constructor.Should only be called externally from JSON deserializer.
    /// </summary>
    [JsonConstructor()]
    public UsbEncryptionData() { }


    public UsbEncryptionData(long initializationVector, System.Collections.Generic.List<int> keyGen, long keyId, int keyVersion)
    {
        KeyId = keyId;
        KeyGen = keyGen;
        InitializationVector = initializationVector;
        KeyVersion = keyVersion;
    }

    [JsonPropertyName("keyId")]
    public long KeyId { get; init; }

    [JsonPropertyName("keyGen")]
    [Required]
    public System.Collections.Generic.List<int> KeyGen { get; init; } = new System.Collections.Generic.List<int>();

    [JsonPropertyName("initializationVector")]
    public long InitializationVector { get; init; }

    [JsonPropertyName("keyVersion")]
    public int KeyVersion { get; init; }
}
/// <summary>
/// This class contains the description of this HTTP service. SwaggerUI information is drawn from here.
/// It also contains the description of any parameters for the HTTP calls.
/// And it contains the implementation of the requests.
/// </summary>
[Microsoft.AspNetCore.Mvc.Consumes("application/json")]
[Microsoft.AspNetCore.Mvc.Produces("application/json")]
public class PrivateApiController : PrivateControllerBase
{
    /// <summary>
    /// Creates a new instance of the PrivateApiController with supplied dependencies.
    /// </summary>
    /// <param name="mapper">The AutoMapper data mapper intance that maps between DTOs and InternalTypes objects.</param>
    /// <param name="transmitterConnectionManager">Connection manager for connection related business logic.</param>
#pragma warning disable 1591
    public PrivateApiController(AutoMapper.IMapper mapper, ITransmitterConnectionManager transmitterConnectionManager
)
#pragma warning restore 1591
    {
        this.mapper = mapper;
        this.transmitterConnectionManager = transmitterConnectionManager;
    }

    /// <summary>
    /// Make a request to connect to the RX. The connection request contains various configuration that need to be verified and succesfully applied before a streaming connection is considered setup.&lt;br&gt;
    /// Since the connection request can be very complex, you need to be familiar with the functioning of the NUT to make use of this endpoint.
    /// </summary>
    /// <param name="body">The connection request is described by a set of configuration that is required for the RX to establis the streams. The full connection request is as follows&lt;br&gt;&lt;br&gt;{&lt;br&gt;  &quot;requestor&quot;: {&lt;br&gt;    &quot;ipAddress&quot;: &quot;192.168.0.3&quot;,&lt;br&gt;    &quot;port&quot;: 65535,&lt;br&gt;    &quot;sdpPort&quot;: 65535&lt;br&gt;  },&lt;br&gt;  &quot;coordinator&quot;: {&lt;br&gt;    &quot;ipAddress&quot;: &quot;192.168.0.12&quot;,&lt;br&gt;    &quot;port&quot;: 65535,&lt;br&gt;    &quot;sdpPort&quot;: 17011&lt;br&gt;  },&lt;br&gt;  &quot;exclusive&quot;: false,&lt;br&gt;  &quot;endecryption&quot;: {&lt;br&gt;    &quot;keyId&quot;: 123456789,&lt;br&gt;    &quot;keyGen&quot;: [&lt;br&gt;      0,&lt;br&gt;      1,&lt;br&gt;      2,&lt;br&gt;      3,&lt;br&gt;      4&lt;br&gt;    ],&lt;br&gt;    &quot;initializationVector&quot;: 987654321,&lt;br&gt;    &quot;keyVersion&quot;: 2&lt;br&gt;  },&lt;br&gt;  &quot;relayMode&quot;: &quot;Full&quot;,&lt;br&gt;  &quot;hdcpMode&quot;: &quot;Aware&quot;,&lt;br&gt;  &quot;audio&quot;: {&lt;br&gt;    &quot;requestedNumberOfStreams&quot;: 16,&lt;br&gt;    &quot;requestedEncoding&quot;: &quot;PCM&quot;,&lt;br&gt;    &quot;requestedSamplingRate&quot;: &quot;r48000&quot;,&lt;br&gt;    &quot;fixPacketInterval&quot;: false,&lt;br&gt;    &quot;maxLatency&quot;: 20,&lt;br&gt;    &quot;avoidFrequency&quot;: 50,&lt;br&gt;    &quot;supportFec&quot;: false,&lt;br&gt;    &quot;supportRed&quot;: false,&lt;br&gt;    &quot;numberForwardErrorCorrectionPackets&quot;: 5,&lt;br&gt;    &quot;numberRedundantPackets&quot;: 3&lt;br&gt;  },&lt;br&gt;  &quot;video&quot;: {&lt;br&gt;    &quot;requestedEncoding&quot;: &quot;ST2110-22&quot;,&lt;br&gt;    &quot;requestedVideoWidth&quot;: 1920,&lt;br&gt;    &quot;requestedVideoHeight&quot;: 1080,&lt;br&gt;    &quot;requestedVideoFrameRate&quot;: {&lt;br&gt;      &quot;numerator&quot;: 60,&lt;br&gt;      &quot;denominator&quot;: &quot;u&quot;&lt;br&gt;    },&lt;br&gt;    &quot;requestedVideoColorSpace&quot;: &quot;BT709&quot;,&lt;br&gt;    &quot;requestedVideoChromaSamplingPacking&quot;: &quot;YCbCr422&quot;,&lt;br&gt;    &quot;requestedVideoBitDepth&quot;: 10,&lt;br&gt;    &quot;fixPacketInterval&quot;: true,&lt;br&gt;    &quot;assumedMaxLatency&quot;: &quot;HighPerformance&quot;,&lt;br&gt;    &quot;supportFec&quot;: false,&lt;br&gt;    &quot;supportRed&quot;: false,&lt;br&gt;    &quot;numberForwardErrorCorrectionPackets&quot;: 5,&lt;br&gt;    &quot;numberRedundantPackets&quot;: 3&lt;br&gt;  }&lt;br&gt;}</param>
    /// <returns>Represent the outcome of the connection request. Potential outcomes are positive or representing an error. For more precise diagnostic, the outcome should be compared against this enumeration in the resulting exception.</returns>
    /// <exception cref="ErrorResponseStatusException"></exception>
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public async override System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<ConnectionGrant>> RequestConnection([Microsoft.AspNetCore.Mvc.FromBody] ConnectionRequest body, System.Threading.CancellationToken cancellationToken = default)
    {
        if (body == null)
        {
            return this.BadRequest(new ErrorResponseStatus()
            {
                ErrorCause = ErrorCause.MalformedBody,
                ErrorLocation = ErrorLocation.Local,
                Message = "The body is null or deserialization error."
            });
        }

        AppService.Connection.ConnectRequest request;
        try
        {
            // Map between DTO and business types.
            request = mapper.Map<AppService.Connection.ConnectRequest>(body);
        }
        catch
        {
            return this.StatusCode(StatusCodes.Status400BadRequest, new ErrorResponseStatus()
            {
                ErrorCause = ErrorCause.ParameterInvalid,
                ErrorLocation = ErrorLocation.Local,
                Message = "Connection request is invalid."
            });
        }

        InternalTypes.Device.OperationOutcome outcome;
        ConnectResult connectResult;
        try
        {
            (outcome, connectResult) = await this.transmitterConnectionManager.Connect(request);
        }
        catch (Exception ex)
        {
            return this.StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponseStatus()
            {
                ErrorCause = ErrorCause.Failure,
                ErrorLocation = ErrorLocation.Local,
                Message = "Caught exception.",
                ExceptionType = $"{ex.GetType()}"
            });
        }

        if (outcome.HasFlag(InternalTypes.Device.OperationOutcome.Remote))
        {
            return this.StatusCode(StatusCodes.Status424FailedDependency, new ErrorResponseStatus()
            {
                ErrorCause = (ErrorCause)InternalTypes.Device.OperationOutcomeExtensions.ExtractOperationOutcome(outcome),
                ErrorLocation = ErrorLocation.Remote,
                Message = "Error with the other device involved with the operation."
            });
        }

        switch (outcome)
        {
            case InternalTypes.Device.OperationOutcome.Success:
                if (connectResult is null)
                    return this.StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponseStatus()
                    {
                        ErrorCause = ErrorCause.InternalNullData,
                        ErrorLocation = ErrorLocation.Local,
                        Message = $"Error {outcome} with null connection result."
                    });

                ConnectionGrant connectionGrant = mapper.Map<ConnectionGrant>(connectResult);
                StringBuilder sb = new StringBuilder();
                sb.Append(Request.Path.ToString().TrimEnd('/')).Append('/').Append(connectResult.ConnectionToken);
                return Created(sb.ToString(), connectionGrant); // 201.
            case InternalTypes.Device.OperationOutcome.InvalidParameter: // connection request is null or one of its required elements is null.
                return this.BadRequest(new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.ParameterHasNullValue,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "The connection request is null or elements are missing."
                });
            case InternalTypes.Device.OperationOutcome.InvalidPort: // one of the requested port is not within a valid range
                return this.BadRequest(new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.OutOfRange,
                    ErrorLocation = ErrorLocation.Local,
                    Message = $"One of the provided port is outside of the [{ushort.MinValue}, {ushort.MaxValue}] range."
                });
            case InternalTypes.Device.OperationOutcome.AudioStreamFailure: // unable to configure audio stream
                return this.StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.FailureAudioStream,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Audio stream configuration related failure."
                });
            case InternalTypes.Device.OperationOutcome.VideoStreamFailure: // unable to configure video stream
                return this.StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.FailureVideoStream,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Video stream configuration related failure"
                });
            case InternalTypes.Device.OperationOutcome.WrongConfiguration: // the device is configured as a receiver.
                return this.Conflict(new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.OperationNotSupportedOnRx,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Conflict: the device is configured as a receiver and thus doesn't support this operation."
                });
            case InternalTypes.Device.OperationOutcome.NotSharable: // Another connection out of our control is in place, that prevent us to connect.
                return this.Conflict(new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.ExclusiveConnectionInProgress,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Conflict: an exclusive connection already exists."
                });
            case InternalTypes.Device.OperationOutcome.UnicastGuestNotSupported: // Unable to switch the current connection to be exclusive.
                return this.Conflict(new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.NoGuestWithUnicastStream,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Conflict: cannot connect a guest with unicast streams."
                });
            default:
                string message = $"Unexpected error {outcome}.";
                return this.StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponseStatus()
                {
                    ErrorCause = (ErrorCause)outcome,
                    ErrorLocation = ErrorLocation.Local,
                    Message = message
                });
        }
    }

    /// <summary>
    /// Confirm a connection still exists.
    /// </summary>
    /// <param name="connectionToken">The connection token identifies a specific connection on the RX.</param>
    /// <param name="body">The body contains the keep-alive token that identifies the watchdog instance responsible for that connection. The full message body in JSON format would look like&lt;br&gt;&lt;br&gt;{&lt;br&gt;  &quot;keepAliveToken&quot;: &quot;123456789-123456789-1234567&quot;&lt;br&gt;}</param>
    /// <returns>An object that indicates whether the connection still exists or not</returns>
    /// <exception cref="ErrorResponseStatusException"></exception>
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public async override System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<ConnectionKeepAliveStatus>> PulseConnectionHeartbeat(string connectionToken, [Microsoft.AspNetCore.Mvc.FromBody] ConnectionContract body, System.Threading.CancellationToken cancellationToken = default)
    {
        if (body == null)
        {
            return this.BadRequest(new ErrorResponseStatus()
            {
                ErrorCause = ErrorCause.MalformedBody,
                ErrorLocation = ErrorLocation.Local,
                Message = "The body is null, elements are missing or incorrect."
            });
        }

        InternalTypes.Device.OperationOutcome outcome;
        bool? connectionStillExists;
        try
        {
            (outcome, connectionStillExists) = await this.transmitterConnectionManager.HandleHeartbeat(connectionToken, body.KeepAliveToken);
        }
        catch (Exception ex)
        {
            return this.StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponseStatus()
            {
                ErrorCause = ErrorCause.Failure,
                ErrorLocation = ErrorLocation.Local,
                Message = "Caught exception.",
                ExceptionType = $"{ex.GetType()}"
            });
        }

        switch (outcome)
        {
            case InternalTypes.Device.OperationOutcome.Success:
                return this.Ok(new ConnectionKeepAliveStatus(connectionStillExists ?? false));
            case InternalTypes.Device.OperationOutcome.UnknownConnection:
                return this.NotFound(new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.NotFound,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Connection token or keep-alive token either invalid or no longer valid. No such connection still exists."
                });
            case InternalTypes.Device.OperationOutcome.WrongOpeationMode:
                return this.Conflict(new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.OperationNotSupportedOnRx,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Conflict: the device is configured as a receiver and thus doesn't support this operation."
                });
            default:
                return this.StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponseStatus()
                {
                    ErrorCause = (ErrorCause)outcome,
                    ErrorLocation = ErrorLocation.Local,
                    Message = $"Unexpected error {outcome}."
                });
        }
    }

    /// <summary>
    /// Disconnects a previously created connection. If the connection token or the provided keep-alive token is invalid or the connection is no longer valid an HTTP error 404 is returned.
    /// </summary>
    /// <param name="connectionToken">The connection token identifies a specific connection on the RX.</param>
    /// <param name="body">The body contains the keep-alive token that identifies the watchdog instance responsible for that connection. The full message body in JSON format would look like&lt;br&gt;&lt;br&gt;{&lt;br&gt;  &quot;keepAliveToken&quot;: &quot;123456789-123456789-1234567&quot;&lt;br&gt;}</param>
    /// <returns></returns>
    /// <exception cref="ErrorResponseStatusException"></exception>
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public async override System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.IActionResult> Disconnect(string connectionToken, [Microsoft.AspNetCore.Mvc.FromBody] ConnectionContract body, System.Threading.CancellationToken cancellationToken = default)
    {
        if (body == null || string.IsNullOrWhiteSpace(body.KeepAliveToken))
        {
            return this.StatusCode(StatusCodes.Status400BadRequest, new ErrorResponseStatus()
            {
                ErrorCause = ErrorCause.MalformedBody,
                ErrorLocation = ErrorLocation.Local,
                Message = "No keep-alive token provided."
            });
        }

        InternalTypes.Device.OperationOutcome outcome;
        try
        {
            outcome = await this.transmitterConnectionManager.Disconnect(connectionToken, body.KeepAliveToken);
        }
        catch (Exception ex)
        {
            return this.StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponseStatus()
            {
                ErrorCause = ErrorCause.Failure,
                ErrorLocation = ErrorLocation.Local,
                Message = "Caught exception.",
                ExceptionType = $"{ex.GetType()}"
            });
        }

        switch (outcome)
        {
            case InternalTypes.Device.OperationOutcome.Success:
                return this.NoContent();
            case InternalTypes.Device.OperationOutcome.InvalidParameter:
                return this.BadRequest(new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.ParameterHasNullOrWhiteSpaceString,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Connection token or keep-alive token either null, empty or has only white-space."
                });
            case InternalTypes.Device.OperationOutcome.UnknownConnection:
                return this.NotFound(new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.NotFound,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Connection token or keep-alive token either invalid or no longer valid. No connection found to disconnect."
                });
            case InternalTypes.Device.OperationOutcome.WrongOpeationMode:
                return this.StatusCode(StatusCodes.Status409Conflict, new ErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.OperationNotSupportedOnRx,
                    ErrorLocation = ErrorLocation.Local,
                    Message = "Conflict: the device is configured as a receiver and thus doesn't support this operation."
                });
            default:
                return this.StatusCode(StatusCodes.Status500InternalServerError, new ErrorResponseStatus()
                {
                    ErrorCause = (ErrorCause)outcome,
                    ErrorLocation = ErrorLocation.Local,
                    Message = $"Unexpected error {outcome}."
                });
        }
    }

    private readonly AutoMapper.IMapper mapper;
    private readonly ITransmitterConnectionManager transmitterConnectionManager;
}


/// <summary>
/// This class contains the description of this HTTP service. SwaggerUI information is drawn from here.
/// It also contains the description of any parameters for the HTTP calls.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
[Microsoft.AspNetCore.Mvc.Route("private")]
public abstract class API_VersionControllerBase : Microsoft.AspNetCore.Mvc.ControllerBase
{
    /// <remarks>
    /// Get all private API versions implemented by this device. Unlike the <code>api-version</code> operation, this endpoint is always implemented, regardless of the device role (RX/TX/Guest).
    /// </remarks>
    [Microsoft.AspNetCore.Mvc.HttpGet, Microsoft.AspNetCore.Mvc.Route("", Name = "GetPrivateApiVersions")]
    public abstract System.Threading.Tasks.Task<Microsoft.AspNetCore.Mvc.ActionResult<System.Collections.Generic.IList<PrivateApiVersion>>> GetPrivateApiVersions(System.Threading.CancellationToken cancellationToken = default);
}
