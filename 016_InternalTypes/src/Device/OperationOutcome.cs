using System;

namespace InternalTypes.Device
{
   /// <summary>
   /// A list of outcomes of different operations
   /// </summary> 
   /// 
   /// <remarks> 
   /// <para>The highest value bit (value 2147483648) indicates that the error was reported from the destinationDevice and not from the origin. </para>
   /// <para> Values between 1 - 63 are reserved for core services and specially defined cases.
   /// </para>  
   /// </remarks>
   /// 
   [Flags]
   public enum OperationOutcome : uint
   {
      // --- Core reserved ...

      /// <summary>
      /// An error was reported from the destinationDevice. The error appers in the source device as if it originated locally.
      /// </summary>
      RemoteError = 0x80000000u,

      /// <summary>
      /// The request was successful.
      /// </summary>
      Success = 0x1,

      /// <summary>
      /// The request had no effect. The system is already in the requested state.
      /// </summary>
      NoChange = 0x2,

      /// <summary>
      /// A connection request was granted but connection process waiting for dependency completion. 
      /// </summary>
      ConnectGrantedStillConnectingUsb = 0x3,

      /// <summary>
      /// A connection request was granted but connection process waiting for dependency completion. 
      /// </summary>
      ConnectGrantedStillConnectingAvStreams = 0x4,

      /// <summary>
      /// Marks the last predefined success code.
      /// </summary>
      LastSuccess = 0x40,

      /// <summary>
      /// The message body is malformed and could not be processed.
      /// </summary>
      MalformedBody = 0x41,

      /// <summary>
      /// A null parameter was passed or it is not defined in the request. This can also an indication of memory corruption in the sending device.
      /// </summary>
      ParameterNull = 0x42,

      /// <summary>
      /// An empty parameter was passed or is not defined in the request. The parameter does not contain any values in its reference.
      /// </summary>
      ParameterEmpty = 0x43,

      /// <summary>
      /// A parameter has none or a null valid value reference
      /// </summary>
      ParameterHasNullValue = 0x44,

      /// <summary>
      /// The received message contains null or a whitespace string type.
      /// </summary>
      ParameterHasNullOrWhiteSpaceString = 0x45,

      /// <summary>
      /// An invalid or malformed parameter was passed or it is not defined in the request.
      /// </summary>
      ParameterInvalid = 0x46,

      /// <summary>
      /// The reference was not found in the system or request.
      /// </summary>
      NotFound = 0x47,

      /// <summary>
      /// A an execption was raised during the execution of the request.
      /// </summary>
      NotDefined = 0x48,

      /// <summary>
      /// The request is not supported in the current configuration.
      /// </summary>
      NotSupported = 0x49,

      /// <summary>
      /// The request is not allowed to be executed in the current context. For example writing a value outside the value range.
      /// </summary>
      NotAllowed = 0x4a,

      /// <summary>
      /// The request is not allowed to be executed in the current context. For example writing a value outside the value range.
      /// </summary>
      NotAllowedOverLimit = 0x4b,

      /// <summary>
      /// A resource in the system has not been initialized.
      /// </summary>
      NotInitialized = 0x4c,

      /// <summary>
      /// The request value is out of the valid range.
      /// </summary>
      OutOfRange = 0x4d,

      /// <summary>
      /// The request could not be completed because of a lack of resources.
      /// </summary>
      OutOfRessource = 0x4e,

      /// <summary>
      /// The request took too long to lead to a completion.
      /// </summary>
      Timeout = 0x4f,

      /// <summary>
      /// One of the mandatory internal storages contains a null reference.
      /// </summary>
      InternalNullData = 0x50,

      /// <summary>
      /// This operation is not valid in the system's current state.
      /// </summary>
      /// <remarks>
      ///  for example applying a CPG an input stream should not work if not already subscribed to a stream.
      /// </remarks>
      InvalidOperation = 0x51,

      /// <summary>
      /// This operation is not supported on tx devices.
      /// </summary>
      OperationNotSupportedOnTx = 0x52,

      /// <summary>
      /// This operation is not supported on rx devices.
      /// </summary>
      OperationNotSupportedOnRx = 0x53,

      /// <summary>
      /// The device process has not been initialized before usage
      /// </summary>
      InitFailed = 0x54,

      /// <summary>
      /// A network path is unreachable.
      /// </summary>
      Unreachable = 0x55,

      /// <summary>
      /// A service, server or such component is disabled.
      /// </summary>
      NotEnabled = 0x56,

      /// <summary>
      /// A generic failure
      /// </summary>
      Failure = 0x57,

      /// <summary>
      /// A failure in a video stream
      /// </summary>
      FailureVideoStream = 0x58,

      /// <summary>
      /// A failure in a audio stream
      /// </summary>
      FailureAudioStream = 0x59,

      /// <summary>
      /// A failure in a usb stream
      /// </summary>
      FailureUsbStream = 0x5A,

      /// <summary>
      /// A failure in the usb ip service
      /// </summary>
      FailureUsbIpAddress = 0x5B,

      /// <summary>
      /// De-serialization of an received object failed 
      /// </summary>
      DeserializationFailed = 0x5C,

      /// <summary>
      /// Serialization of an received object failed 
      /// </summary>
      SerializationFailed = 0x5D,

      /// <summary>
      /// Codes 0x5E to 0x61 sit above LastSuccess (0x40), so a caller that compares a result
      /// against LastSuccess treats them as failures.
      /// </summary>
      RedundancyConfigurationMissing = 0x5E,

      NoNetworkInterfaceSelected = 0x5F,

      /// <summary>
      /// The failure codes run without gaps from 0x41 to 0x61, so any new core code must take a
      /// value that is not already in use.
      /// </summary>
      NoTimeServerConfigured = 0x60,

      DeviceTimeSetFailure = 0x61,


      // --- Application reserved ...

      AudioPskIdNotFound = 7450,
      /// <summary>
      /// Application codes start at 7450, well above the core range, so they cannot be confused
      /// with the reserved values 1 to 63 or with the core failure codes.
      /// </summary>
      VideoPskIdNotFound = 7451,
      /// <summary>
      /// Because the enum is marked Flags, a remote failure is the code OR'd with RemoteError. For
      /// example, NotFound from the destination device becomes 0x80000047, and masking off the top
      /// bit recovers 0x47.
      /// </summary>
      UsbPskIdNotFound = 7452,

      /// <summary>
      /// A stream establishing is already in progress.
      /// The exclusive mode does not support another connection while still in progress.
      /// This code also applies if the service state is 'trying to connect'.
      /// </summary>
      ExclusiveConnectionInProgress = 7500,

      /// <summary>
      /// Attempting to connect a stream without a remote guest.
      /// </summary>
      NoGuestWithUnicastStream = 7501,

      /// <summary>
      /// Error during the retrieve stream info string started process 
      /// </summary>
      RetrieveStreamFailed = 7502,

      /// <summary>
      /// Error while establishing the websocket connection to the host device
      /// </summary>
      EstablishConnectionFailed = 7503,

      /// <summary>
      /// Invalid stream id request
      /// </summary>
      InvalidStreamId = 7504,

      /// <summary>
      /// Invalid region error in timing parameter
      /// </summary>
      InvalidDisplayRegion = 7505,

      /// <summary>
      /// Invalid Stream Output setting
      /// </summary>
      InvalidStreamOutput = 7506,

      /// <summary>
      /// Attempting to configure an option locked whilst streaming.
      /// </summary>
      InvalidOperationStreamEnabled = 7507,

      /// <summary>
      /// The receiving device does not support JPEGXS video streams.
      /// </summary>
      JPEGXSStreamNotSupported = 7508,

      /// <summary>
      /// The receiving device does not support ProAV video streams.
      /// </summary>
      ProAVStreamNotSupported = 7509,

      /// <summary>
      /// An SSL connection error.
      /// </summary>
      SSLConnectionError = 7510

   }
}
