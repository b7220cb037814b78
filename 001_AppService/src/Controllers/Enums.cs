using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace AppService.Controllers;

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum PtpState
{
    [EnumMember(Value = @"Disabled")]
    Disabled = 1,

    [EnumMember(Value = @"Leader")]
    Leader = 2,

    [EnumMember(Value = @"FollowerNoLeaderFound")]
    FollowerNoLeaderFound = 3,

    [EnumMember(Value = @"FollowerUnlocked")]
    FollowerUnlocked = 4,

    [EnumMember(Value = @"FollowerLockingInReset")]
    FollowerLockingInReset = 5,

    [EnumMember(Value = @"FollowerLockingInProgress")]
    FollowerLockingInProgress = 6,

    [EnumMember(Value = @"FollowerLocked")]
    FollowerLocked = 7,

    [EnumMember(Value = @"ChangeInProgress")]
    ChangeInProgress = 8,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NmosApiVersion
{
    [EnumMember(Value = @"Unknown")]
    Unknown = 0,

    /// <summary>
    /// NMOS API v1.0
    /// </summary>
    [EnumMember(Value = @"V1.0")]
    V1_0 = 1,

    /// <summary>
    /// NMOS API v1.1
    /// </summary>
    [EnumMember(Value = @"V1.1")]
    V1_1 = 2,

    /// <summary>
    /// NMOS API v1.2
    /// </summary>
    [EnumMember(Value = @"V1.2")]
    V1_2 = 3,

    /// <summary>
    /// NMOS API v1.3
    /// </summary>
    [EnumMember(Value = @"V1.3")]
    V1_3 = 4,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoBandwidthLevel
{
    [EnumMember(Value = @"Low1G")]
    Low1G = 1,

    [EnumMember(Value = @"Medium1G")]
    Medium1G = 2,

    [EnumMember(Value = @"Standard1G")]
    Standard1G = 3,

    [EnumMember(Value = @"Standard10G")]
    Standard10G = 4,

    [EnumMember(Value = @"High10G")]
    High10G = 5,

    [EnumMember(Value = @"Uncompressed")]
    Uncompressed = 6,

    [EnumMember(Value = @"Custom")]
    Custom = 7,

    [EnumMember(Value = @"Auto")] Auto = 8,
    [EnumMember(Value = @"Level_1")] Level_1 = 9,
    [EnumMember(Value = @"Level_2")] Level_2 = 10,
    [EnumMember(Value = @"Level_3")] Level_3 = 11,
    [EnumMember(Value = @"Level_4")] Level_4 = 12,
    [EnumMember(Value = @"Level_5")] Level_5 = 13,
    [EnumMember(Value = @"Level_6")] Level_6 = 14,
    [EnumMember(Value = @"Advanced")] Advanced = 15,
    [EnumMember(Value = @"Highest")] Highest = 17,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum PixelFormat
{
    [EnumMember(Value = @"Undefined")]
    Undefined = 0,

    [EnumMember(Value = @"YUV_8_420")]
    YUV_8_420 = 1,

    [EnumMember(Value = @"YUV_10_420")]
    YUV_10_420 = 2,

    [EnumMember(Value = @"YUV_12_420")]
    YUV_12_420 = 3,

    [EnumMember(Value = @"YUV_8_422")]
    YUV_8_422 = 4,

    [EnumMember(Value = @"YUV_10_422")]
    YUV_10_422 = 5,

    [EnumMember(Value = @"YUV_12_422")]
    YUV_12_422 = 6,

    [EnumMember(Value = @"YUV_8_444")]
    YUV_8_444 = 7,

    [EnumMember(Value = @"YUV_10_444")]
    YUV_10_444 = 8,

    [EnumMember(Value = @"YUV_12_444")]
    YUV_12_444 = 9,

    [EnumMember(Value = @"RGB_8_444")]
    RGB_8_444 = 10,

    [EnumMember(Value = @"RGB_10_444")]
    RGB_10_444 = 11,

    [EnumMember(Value = @"RGB_12_444")]
    RGB_12_444 = 12,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum UsbClassId
{
    [EnumMember(Value = @"Audio")]
    Audio = 1,

    [EnumMember(Value = @"HumanInterfaceDevice")]
    HumanInterfaceDevice = 2,

    [EnumMember(Value = @"Printer")]
    Printer = 3,

    [EnumMember(Value = @"Storage")]
    Storage = 4,

    [EnumMember(Value = @"Composite")]
    Composite = 5,

    [EnumMember(Value = @"Mouse")]
    Mouse = 6,

    [EnumMember(Value = @"Keyboard")]
    Keyboard = 7,

    [EnumMember(Value = @"Digitizer")]
    Digitizer = 8,

    [EnumMember(Value = @"Custom")]
    Custom = 9,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum UsbFamilyId
{
    [EnumMember(Value = @"MouseAndKeyboard")]
    MouseAndKeyboard = 1,

    [EnumMember(Value = @"Storage")]
    Storage = 2,

    [EnumMember(Value = @"Audio")]
    Audio = 3,

    [EnumMember(Value = @"TabletAndTouchscreen")]
    TabletAndTouchscreen = 4,

    [EnumMember(Value = @"Others")]
    Others = 5,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum R5ServerStatusSelectPrivateKey
{
    [EnumMember(Value = @"ManufacturerRsaServerPrivateKey")]
    ManufacturerRsaServerPrivateKey = 1,

    [EnumMember(Value = @"ManufacturerRsaServerCertificate")]
    ManufacturerRsaServerCertificate = 2,

    [EnumMember(Value = @"ManufacturerRsaClientPrivateKey")]
    ManufacturerRsaClientPrivateKey = 3,

    [EnumMember(Value = @"ManufacturerRsaClientCertificate")]
    ManufacturerRsaClientCertificate = 4,

    [EnumMember(Value = @"ManufacturerRsaCaCertificate")]
    ManufacturerRsaCaCertificate = 5,

    [EnumMember(Value = @"ManufacturerEcdsaServerPrivateKey")]
    ManufacturerEcdsaServerPrivateKey = 6,

    [EnumMember(Value = @"ManufacturerEcdsaServerCertificate")]
    ManufacturerEcdsaServerCertificate = 7,

    [EnumMember(Value = @"ManufacturerEcdsaClientPrivateKey")]
    ManufacturerEcdsaClientPrivateKey = 8,

    [EnumMember(Value = @"ManufacturerEcdsaClientCertificate")]
    ManufacturerEcdsaClientCertificate = 9,

    [EnumMember(Value = @"ManufacturerEcdsaCaCertificate")]
    ManufacturerEcdsaCaCertificate = 10,

    [EnumMember(Value = @"CustomerRsaServerPrivateKey")]
    CustomerRsaServerPrivateKey = 11,

    [EnumMember(Value = @"CustomerRsaServerCertificate")]
    CustomerRsaServerCertificate = 12,

    [EnumMember(Value = @"CustomerRsaClientPrivateKey")]
    CustomerRsaClientPrivateKey = 13,

    [EnumMember(Value = @"CustomerRsaClientCertificate")]
    CustomerRsaClientCertificate = 14,

    [EnumMember(Value = @"CustomerRsaCaCertificate")]
    CustomerRsaCaCertificate = 15,

    [EnumMember(Value = @"TrustedRsaCertificateAlt0")]
    TrustedRsaCertificateAlt0 = 16,

    [EnumMember(Value = @"TrustedRsaCertificateAlt1")]
    TrustedRsaCertificateAlt1 = 17,

    [EnumMember(Value = @"TrustedRsaCertificateAlt2")]
    TrustedRsaCertificateAlt2 = 18,

    [EnumMember(Value = @"TrustedRsaCertificateAlt3")]
    TrustedRsaCertificateAlt3 = 19,

    [EnumMember(Value = @"CustomerEcdsaServerPrivateKey")]
    CustomerEcdsaServerPrivateKey = 20,

    [EnumMember(Value = @"CustomerEcdsaServerCertificate")]
    CustomerEcdsaServerCertificate = 21,

    [EnumMember(Value = @"CustomerEcdsaClientPrivateKey")]
    CustomerEcdsaClientPrivateKey = 22,

    [EnumMember(Value = @"CustomerEcdsaClientCertificate")]
    CustomerEcdsaClientCertificate = 23,

    [EnumMember(Value = @"CustomerEcdsaCaCertificate")]
    CustomerEcdsaCaCertificate = 24,

    [EnumMember(Value = @"TrustedEcdsaCertificateAlt0")]
    TrustedEcdsaCertificateAlt0 = 25,

    [EnumMember(Value = @"TrustedEcdsaCertificateAlt1")]
    TrustedEcdsaCertificateAlt1 = 26,

    [EnumMember(Value = @"TrustedEcdsaCertificateAlt2")]
    TrustedEcdsaCertificateAlt2 = 27,

    [EnumMember(Value = @"TrustedEcdsaCertificateAlt3")]
    TrustedEcdsaCertificateAlt3 = 28,

    [EnumMember(Value = @"CertificatCount")]
    CertificatCount = 29,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum R5ServiceStatusService
{
    [EnumMember(Value = @"WebServer")]
    WebServer = 1,

    [EnumMember(Value = @"VideoStream")]
    VideoStream = 2,

    [EnumMember(Value = @"AudioStream")]
    AudioStream = 3,

    [EnumMember(Value = @"AncStream")]
    AncStream = 4,

    [EnumMember(Value = @"AutoMode")]
    AutoMode = 5,

    [EnumMember(Value = @"SdpMode")]
    SdpMode = 6,

    [EnumMember(Value = @"NTP")]
    NTP = 7,

    [EnumMember(Value = @"PTP")]
    PTP = 8,

    [EnumMember(Value = @"NmosServer")]
    NmosServer = 9,

    [EnumMember(Value = @"NmosRegistryServer")]
    NmosRegistryServer = 10,

    [EnumMember(Value = @"HDCP")]
    HDCP = 11,

    [EnumMember(Value = @"Last")]
    Last = 12,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum StreamConnectionStatus
{
    [EnumMember(Value = @"Unused")]
    Unused = 1,

    [EnumMember(Value = @"NotConnected")]
    NotConnected = 2,

    [EnumMember(Value = @"Connected")]
    Connected = 3,

    [EnumMember(Value = @"NmosConnected")]
    NmosConnected = 4,

    [EnumMember(Value = @"ConnectionFailed")]
    ConnectionFailed = 5,

    [EnumMember(Value = @"DisconnectionFailed")]
    DisconnectionFailed = 6,
}
