namespace AppService.Controllers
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

        /// <summary>
        /// A required parameter is null or the URL does not match an API URL
        /// </summary>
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

        /// <summary>
        /// A value of the parameter is invalid
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"OutOfRange")]
        OutOfRange = 77,

        [System.Runtime.Serialization.EnumMember(Value = @"OutOfRessource")]
        OutOfRessource = 78,

        [System.Runtime.Serialization.EnumMember(Value = @"Timeout")]
        Timeout = 79,

        /// <summary>
        /// An internal error due bad link between proteus modules
        /// </summary>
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

        /// <summary>
        /// A general failure (usually a Std::runtime_error failure)
        /// </summary>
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

        /// <summary>
        /// there is no remote server configured in the device.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"NoTimeServerConfigured")]
        NoTimeServerConfigured = 96,

        /// <summary>
        /// time could not be piped to hw engine (used for offline ntp time)
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"DeviceTimeSetFailure")]
        DeviceTimeSetFailure = 97,

        /// <summary>
        /// Encryption pre shared key ID for audio stream not found
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"AudioPskIdNotFound")]
        AudioPskIdNotFound = 7450,

        /// <summary>
        /// Encryption pre shared key ID for video stream not found
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"VideoPskIdNotFound")]
        VideoPskIdNotFound = 7451,

        /// <summary>
        /// Encryption pre shared key ID for usb stream not found
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"UsbPskIdNotFound")]
        UsbPskIdNotFound = 7452,

        /// <summary>
        /// Only one exclusive session at a time.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"ExclusiveConnectionInProgress")]
        ExclusiveConnectionInProgress = 7500,

        /// <summary>
        /// Guest stream is not possible with unicast
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"NoGuestWithUnicastStream")]
        NoGuestWithUnicastStream = 7501,

        /// <summary>
        /// Could not retrieve specified stream
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"RetrieveStreamFailed")]
        RetrieveStreamFailed = 7502,

        /// <summary>
        /// Could not establish connection to specified stream
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"EstablishConnectionFailed")]
        EstablishConnectionFailed = 7503,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidStreamId")]
        InvalidStreamId = 7504,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidDisplayRegion")]
        InvalidDisplayRegion = 7505,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidStreamOutput")]
        InvalidStreamOutput = 7506,

        /// <summary>
        /// Operation (SetRoutingSettings) cannot be invoked while stream is enabled
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"InvalidOperationStreamEnabled")]
        InvalidOperationStreamEnabled = 7507,

        [System.Runtime.Serialization.EnumMember(Value = @"JPEGXSStreamNotSupported")]
        JPEGXSStreamNotSupported = 7508,

        [System.Runtime.Serialization.EnumMember(Value = @"ProAVStreamNotSupported")]
        ProAVStreamNotSupported = 7509,

        [System.Runtime.Serialization.EnumMember(Value = @"SSLConnectionError")]
        SSLConnectionError = 7510,

        [System.Runtime.Serialization.EnumMember(Value = @"CertificateNeedsPrivateKey")]
        CertificateNeedsPrivateKey = 7614,

        [System.Runtime.Serialization.EnumMember(Value = @"ReservedKeyword")]
        ReservedKeyword = 7739,

        [System.Runtime.Serialization.EnumMember(Value = @"Undefined")]
        Undefined = 7753
    }

}
