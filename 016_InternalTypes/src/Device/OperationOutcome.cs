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
      SSLConnectionError = 7510,

      // --- Names used by the application services ...

      /// <summary>
      /// No outcome yet; 0 is neither a success nor a failure code.
      /// </summary>
      None = 0,

      /// <summary>
      /// Other names of the RemoteError bit, tested with HasFlag.
      /// </summary>
      ExtensionBit = RemoteError,
      OtherError = RemoteError,
      Remote = RemoteError,

      // Success-type outcomes (done, or nothing left to do): codes within 0x1 to LastSuccess.
      AlreadyAsRequested = 0x5,
      AlreadyDone = 0x6,
      AlreadyInitialized = 0x7,
      Equal = 0x8,
      Idle = 0x9,
      NoError = 0xA,
      NoOperation = 0xB,
      NoOperationNeeded = 0xC,
      NothingToDo = 0xD,
      NothingToUpdate = 0xE,
      NotNeeded = 0xF,
      Ok = 0x10,
      OkNoWait = 0x11,
      Operation_Bypassed_Already_Executed = 0x12,
      Operation_Bypassed_Nothing_To_Be_Performed = 0x13,
      Operation_Success = 0x14,
      OperationCompletedWithAdditionalRecovery = 0x15,
      OperationPending = 0x16,
      Pending = 0x17,
      PreviouslyDone = 0x18,
      Redundant = 0x19,
      ResultNoOperation = 0x1A,
      SUCCESS = 0x1B,
      Success_ObjectAlreadyInitialized = 0x1C,
      TrueSuccess_Configured = 0x1D,
      Unchanged = 0x1E,
      WarningNoChange = 0x1F,

      // Failure outcomes, numbered on from the application range.
      AllPortsUnavailable = 7600,
      AudioEncryptionKeyNotFound = 7601,
      AudioStreamFailure = 7602,
      AuthenticatedConfigurationFailed = 7603,
      AuthenticationFailed = 7604,
      AuthorizationClientParentSourceUnavailableWarning = 7605,
      BadConfiguration = 7606,
      BadIndex = 7607,
      BadInputDevice = 7608,
      BadParameters = 7609,
      BadRequest = 7610,
      BadRequest_ValueOutOfAllowedRange = 7611,
      BadRequest_VideoStreamIndexOutOfRange = 7612,
      CertificateInvalid = 7613,
      CertificateNeedsPrivateKey = 7614,
      CommandOrNullParameter = 7615,
      ComponentInternalError = 7616,
      Conflict = 7617,
      ConflictWithOtherDevice = 7618,
      ConnectionAssociationNotFound = 7619,
      ConnectionFailureAsDecoderCodecMismatched = 7620,
      ConnectionFailureAsEncoderCodecMismatched = 7621,
      ConnectionFailureAsNotReceiver = 7622,
      DataNotFound = 7623,
      DeviceHostnameIsEmpty = 7624,
      DeviceIsNotReceiver = 7625,
      DeviceOperationFailed = 7626,
      DeviceProcedureError = 7627,
      DeviceTimeChangeError = 7628,
      DUPLICATE = 7629,
      Duplicate = 7630,
      Error = 7631,
      ErrorIdEmpty = 7632,
      ErrorNotFound = 7633,
      ExceptionOccured = 7634,
      Failed = 7635,
      FailedEncryptByStreamTypedPskParameter = 7636,
      FailedInvalidOperationModeSettings = 7637,
      FailedMalFormattedPsk = 7638,
      FailedMaxPskReached = 7639,
      FailedMissingMandatoryParameter = 7640,
      FailedModifyOperation = 7641,
      FailedNoHardware = 7642,
      FailedPskNotFoundToAssign = 7643,
      FailedSourceNotAllowed = 7644,
      FailedToConnectToStream = 7645,
      FailedToConnectToTransmitter = 7646,
      Failure_OSD_Not_Available = 7647,
      Failure_Uninitialized = 7648,
      FailureAuthenticationRejected = 7649,
      FailureCommunication = 7650,
      FailureEmptyParameter = 7651,
      FailureExclusiveConnectionInProgress = 7652,
      FailureInvalidAction = 7653,
      FailureInvalidParameter = 7654,
      FailureR5Error = 7655,
      FailureRm2TxManagerError = 7656,
      FailureSessionActivelyRejected = 7657,
      FailureSwitchToExclusive = 7658,
      FailureTechnical = 7659,
      FailureTokenNotFound = 7660,
      FailureUnhandledException = 7661,
      FailureUnsupported = 7662,
      FailureUsbError = 7663,
      FailureWrongDeviceMode = 7664,
      FileNotFound = 7665,
      ForbiddenPtpMode = 7666,
      Generic = 7667,
      GlobalPtpSettingsIndefined = 7668,
      HardwareFailure = 7669,
      HotkeysConflict = 7670,
      HotkeysUnsupportedOperation = 7671,
      IgmpControlNotSupported = 7672,
      ImplErr = 7673,
      InitFailure = 7674,
      InitializationFailed = 7675,
      InitializationFailure = 7676,
      InitializationIncomplete = 7677,
      InterfaceNotFound = 7678,
      InterfaceNotUp = 7679,
      InternalServerError = 7680,
      InternalServerError_R5OperationFailed = 7681,
      INVALID_VALUE = 7682,
      InvalidArgument = 7683,
      InvalidData = 7684,
      InvalidDestinationAddress = 7685,
      InvalidParameter = 7686,
      InvalidPort = 7687,
      InvalidRequestFormat = 7688,
      InvalidSharing = 7689,
      InvalidStreamComponents = 7690,
      InvalidType = 7691,
      InvalidValue = 7692,
      KEEPALIVE_FAILED = 7693,
      KEEPALIVE_NOT_FOUND = 7694,
      LicenseRequired = 7695,
      ListTooSmall = 7696,
      ManagerInitialization_NotReceiver = 7697,
      ManagerNotInitialized = 7698,
      MatchingStreamNotFound = 7699,
      MaximumNumberReached = 7700,
      MissingNetworkInterfaceList = 7701,
      MissingNtpServerList = 7702,
      MissingPreSharedKeyIdentifier = 7703,
      NetworkControlInterfaceIsNotFound = 7704,
      NetworkControlInterfaceNotUp = 7705,
      NetworkSettingsInitDeserializationFailed = 7706,
      NetworkSettingsInitSerializationFailed = 7707,
      NetworkSettingsR5InitFailed = 7708,
      NginxConfigurationError = 7709,
      NmosInitializationIncomplete = 7710,
      NmosInvalidSelectedRegistrationService = 7711,
      NmosNotEnabled = 7712,
      NmosRegistrationApiConnectionFailed = 7713,
      NotImplemented = 7714,
      NotPresent = 7715,
      NotSharable = 7716,
      NoUsbOverrideRuleForDevice = 7717,
      NULL_VALUE = 7718,
      NullDataPassed = 7719,
      NumberOfPreSharedKeysHasBeenReached = 7720,
      ObjectDoesNotExist = 7721,
      OnlyHexadecimalValuesAllowed = 7722,
      Operation_Failure_Invalid_Device_State = 7723,
      Operation_Failure_Invalid_State = 7724,
      OperationFailed = 7725,
      OperationNotAllowed = 7726,
      OperationNotSupported = 7727,
      OperationNotSupportedForCurrentDeviceProfile = 7728,
      OSD_FailedToShowOverlay = 7729,
      ParameterValueInvalid = 7730,
      PortOutOfRange = 7731,
      ProtectedEntry = 7732,
      PtpFailedToStopTimeSync = 7733,
      PtpLogIntervalsOutOfRange = 7734,
      PtpModeIndefined = 7735,
      PtpSettingsForbidden = 7736,
      PtpSettingsLogIntervalOutOfRange = 7737,
      RedundancyAddressMissing = 7738,
      ReservedKeyword = 7739,
      ResourceExhausted = 7740,
      ResourceNotAvailable = 7741,
      SetSourceSystemInternalError = 7742,
      SettingNotAvailableCurrentConfiguration = 7743,
      SettingNotDefined = 7744,
      SourceIsUsedSeveralTimes = 7745,
      StreamNotFound = 7746,
      StreamSharingSettingsNotFound = 7747,
      StreamTypeIsNotDefined = 7748,
      TimeMethodNotDefined = 7749,
      TunnelingFailed = 7750,
      UdpStreamMustBeSetToNoEncryption = 7751,
      UnableToChangeR5PtpSettings = 7752,
      Undefined = 7753,
      UnexpectedError = 7754,
      UnicastGuestNotSupported = 7755,
      UNKNOWN = 7756,
      UnknownConnection = 7757,
      UnknownSourceId = 7758,
      UnrecognizedStreamType = 7759,
      UnsupportedParameters = 7760,
      UriNotFoundDisplayRegionInExplicitConnection = 7761,
      UriNotFoundJpegXSDisplayPipelineNotReady = 7762,
      UriNotFoundProAvDisplayPipelineNotReady = 7763,
      UriNotFoundStreamIdInExplicitConnection = 7764,
      UriNotFoundUndefinedStreamOutputInExplicitConnection = 7765,
      UsbFailedToSetup = 7766,
      UsbFailure = 7767,
      UsbIdDoesNotMatch = 7768,
      UsbInvalidEncryption = 7769,
      UsbInvalidIp = 7770,
      UsbInvalidSettings = 7771,
      UsbNotSetupForInterface = 7772,
      UsbNotSetupForTransmission = 7773,
      UsbOperationFailed = 7774,
      UsbSettingNotFound = 7775,
      ValidatnErr = 7776,
      VideoConnectorNotFound = 7777,
      VideoEncryptionKeyNotFound = 7778,
      VideoNotDefined = 7779,
      VideoOutOfRange = 7780,
      VideoStreamFailure = 7781,
      VideoStreamWithUnexpectedJpegXsCodec = 7782,
      VideoStreamWithUnexpectedMpegAvcCodec = 7783,
      WrongConfiguration = 7784,
      WrongOpeationMode = 7785

   }
}
