using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using JsonExt;

namespace MgmtService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ErrorCause
    {

        [System.Runtime.Serialization.EnumMember(Value = @"Success")]
        Success = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"NoChange")]
        NoChange = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"ConnectGrantedStillConnectingUsb")]
        ConnectGrantedStillConnectingUsb = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"ConnectGrantedStillConnectingAvStreams")]
        ConnectGrantedStillConnectingAvStreams = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"LastSuccess")]
        LastSuccess = 64,

        [System.Runtime.Serialization.EnumMember(Value = @"MalformedBody")]
        MalformedBody = 65,

        [System.Runtime.Serialization.EnumMember(Value = @"ParameterNull")]
        ParameterNull = 66,

        [System.Runtime.Serialization.EnumMember(Value = @"ParameterEmpty")]
        ParameterEmpty = 67,

        [System.Runtime.Serialization.EnumMember(Value = @"ParameterHasNullValue")]
        ParameterHasNullValue = 68,

        [System.Runtime.Serialization.EnumMember(Value = @"ParameterHasNullOrWhiteSpaceString")]
        ParameterHasNullOrWhiteSpaceString = 69,

        [System.Runtime.Serialization.EnumMember(Value = @"ParameterInvalid")]
        ParameterInvalid = 70,

        [System.Runtime.Serialization.EnumMember(Value = @"NotFound")]
        NotFound = 71,

        [System.Runtime.Serialization.EnumMember(Value = @"NotDefined")]
        NotDefined = 72,

        [System.Runtime.Serialization.EnumMember(Value = @"NotSupported")]
        NotSupported = 73,

        [System.Runtime.Serialization.EnumMember(Value = @"NotAllowed")]
        NotAllowed = 74,

        [System.Runtime.Serialization.EnumMember(Value = @"NotAllowedOverLimit")]
        NotAllowedOverLimit = 75,

        [System.Runtime.Serialization.EnumMember(Value = @"NotInitialized")]
        NotInitialized = 76,

        [System.Runtime.Serialization.EnumMember(Value = @"OutOfRange")]
        OutOfRange = 77,

        [System.Runtime.Serialization.EnumMember(Value = @"OutOfRessource")]
        OutOfRessource = 78,

        [System.Runtime.Serialization.EnumMember(Value = @"Timeout")]
        Timeout = 79,

        [System.Runtime.Serialization.EnumMember(Value = @"InternalNullData")]
        InternalNullData = 80,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidOperation")]
        InvalidOperation = 81,

        [System.Runtime.Serialization.EnumMember(Value = @"OperationNotSupportedOnTx")]
        OperationNotSupportedOnTx = 82,

        [System.Runtime.Serialization.EnumMember(Value = @"OperationNotSupportedOnRx")]
        OperationNotSupportedOnRx = 83,

        [System.Runtime.Serialization.EnumMember(Value = @"InitFailed")]
        InitFailed = 84,

        [System.Runtime.Serialization.EnumMember(Value = @"Unreachable")]
        Unreachable = 85,

        [System.Runtime.Serialization.EnumMember(Value = @"NotEnabled")]
        NotEnabled = 86,

        [System.Runtime.Serialization.EnumMember(Value = @"Failure")]
        Failure = 87,

        [System.Runtime.Serialization.EnumMember(Value = @"FailureVideoStream")]
        FailureVideoStream = 88,

        [System.Runtime.Serialization.EnumMember(Value = @"FailureAudioStream")]
        FailureAudioStream = 89,

        [System.Runtime.Serialization.EnumMember(Value = @"FailureUsbStream")]
        FailureUsbStream = 90,

        [System.Runtime.Serialization.EnumMember(Value = @"FailureUsbIpAddress")]
        FailureUsbIpAddress = 91,

        [System.Runtime.Serialization.EnumMember(Value = @"DeserializationFailed")]
        DeserializationFailed = 92,

        [System.Runtime.Serialization.EnumMember(Value = @"SerializationFailed")]
        SerializationFailed = 93,

        [System.Runtime.Serialization.EnumMember(Value = @"RedundancyConfigurationMissing")]
        RedundancyConfigurationMissing = 94,

        [System.Runtime.Serialization.EnumMember(Value = @"NoNetworkInterfaceSelected")]
        NoNetworkInterfaceSelected = 95,

        [System.Runtime.Serialization.EnumMember(Value = @"NoTimeServerConfigured")]
        NoTimeServerConfigured = 96,

        [System.Runtime.Serialization.EnumMember(Value = @"DeviceTimeSetFailure")]
        DeviceTimeSetFailure = 97,

        [System.Runtime.Serialization.EnumMember(Value = @"AudioPskIdNotFound")]
        AudioPskIdNotFound = 7450,

        [System.Runtime.Serialization.EnumMember(Value = @"VideoPskIdNotFound")]
        VideoPskIdNotFound = 7451,

        [System.Runtime.Serialization.EnumMember(Value = @"UsbPskIdNotFound")]
        UsbPskIdNotFound = 7452,

        [System.Runtime.Serialization.EnumMember(Value = @"ExclusiveConnectionInProgress")]
        ExclusiveConnectionInProgress = 7500,

        [System.Runtime.Serialization.EnumMember(Value = @"NoGuestWithUnicastStream")]
        NoGuestWithUnicastStream = 7501,

        [System.Runtime.Serialization.EnumMember(Value = @"RetrieveStreamFailed")]
        RetrieveStreamFailed = 7502,

        [System.Runtime.Serialization.EnumMember(Value = @"EstablishConnectionFailed")]
        EstablishConnectionFailed = 7503,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidStreamId")]
        InvalidStreamId = 7504,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidDisplayRegion")]
        InvalidDisplayRegion = 7505,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidStreamOutput")]
        InvalidStreamOutput = 7506,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidOperationStreamEnabled")]
        InvalidOperationStreamEnabled = 7507,

        [System.Runtime.Serialization.EnumMember(Value = @"JPEGXSStreamNotSupported")]
        JPEGXSStreamNotSupported = 7508,

        [System.Runtime.Serialization.EnumMember(Value = @"ProAVStreamNotSupported")]
        ProAVStreamNotSupported = 7509,

        [System.Runtime.Serialization.EnumMember(Value = @"SSLConnectionError")]
        SSLConnectionError = 7510,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ErrorResponseStatus
    {
        [JsonConstructor]
        public ErrorResponseStatus() { }
        public ErrorResponseStatus(System.Collections.Generic.IDictionary<string, object> additionalProperties, ErrorCause errorCause, ErrorLocation errorLocation, string exceptionType, string message)
        {
            ErrorCause = errorCause;
            ErrorLocation = errorLocation;
            Message = message;
            ExceptionType = exceptionType;
            AdditionalProperties = additionalProperties;
        }

        [JsonPropertyName("errorCause")]
        [Range(0, double.MaxValue)]
        public ErrorCause ErrorCause { get; init; }

        [JsonPropertyName("errorLocation")]
        [Range(0, double.MaxValue)]
        public ErrorLocation ErrorLocation { get; init; }

        [JsonPropertyName("message")]
        [Required(AllowEmptyStrings = true)]
        public string Message { get; init; } = null!;

        [JsonPropertyName("exceptionType")]
        public string ExceptionType { get; init; } = null!;

        [JsonPropertyName("additionalProperties")]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties { get; init; } = null!;
    }
}
