using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace AppClient;

// The AppService API types that the models of this client name, copied from AppService.Controllers
// (the classes with their properties only).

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

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum StreamType
{
    [EnumMember(Value = @"Audio")]
    Audio = 1,

    [EnumMember(Value = @"Video")]
    Video = 2,

    [EnumMember(Value = @"Usb")]
    Usb = 3,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum StreamSignalState
{
    [EnumMember(Value = @"Disabled")]
    Disabled = 0,

    [EnumMember(Value = @"Active")]
    Active = 1,

    [EnumMember(Value = @"Inactive")]
    Inactive = 2,

    [EnumMember(Value = @"Blanked")]
    Blanked = 3,

    [EnumMember(Value = @"Unknown")]
    Unknown = 4,
}

/// <summary>
/// Audio data type; one above InternalTypes.Signal.AudioDataType (see PublicMappingProfile).
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum AudioDataType
{
    [EnumMember(Value = @"PCM")]
    PCM = 1,

    [EnumMember(Value = @"NPCM")]
    NPCM = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoCodec
{
    [EnumMember(Value = @"Unknown")]
    Unknown = 0,

    [EnumMember(Value = @"Uncompressed")]
    Uncompressed = 1,

    [EnumMember(Value = @"JpegXS")]
    JpegXS = 2,

    [EnumMember(Value = @"ProAV")]
    ProAV = 4,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum StreamSharingMode
{
    [EnumMember(Value = @"Exclusive")]
    Exclusive = 1,

    [EnumMember(Value = @"Shared")]
    Shared = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoPassThroughStatus
{
    [EnumMember(Value = @"Disabled")]
    Disabled = 1,

    [EnumMember(Value = @"Enabled")]
    Enabled = 2,

    [EnumMember(Value = @"PossibilityNoDisplayReady")]
    PossibilityNoDisplayReady = 3,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum AudioStreamInputSource
{
    [EnumMember(Value = @"Unknown")]
    Unknown = 0,

    [EnumMember(Value = @"Analog")]
    Analog = 1,

    [EnumMember(Value = @"Digital")]
    Digital = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum ConnectionType
{
    [EnumMember(Value = @"Auto")]
    Auto = 1,

    [EnumMember(Value = @"Explicit")]
    Explicit = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum ConnectionSharingMode
{
    [EnumMember(Value = @"ShareAudioVideoUsb")]
    ShareAudioVideoUsb = 1,

    [EnumMember(Value = @"ShareAudioVideo")]
    ShareAudioVideo = 2,

    [EnumMember(Value = @"ShareNone")]
    ShareNone = 3,
}

/// <summary>
/// Key that a hotkey combination is triggered by: the USB HID usage IDs of AppService.Hotkeys.Types.Key (the two are cast into each other); NoKey is none.
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum ActiveKey
{
    [EnumMember(Value = @"NoKey")]
    NoKey = 0x00,

    [EnumMember(Value = @"A")]
    A = 0x04,

    [EnumMember(Value = @"B")]
    B = 0x05,

    [EnumMember(Value = @"C")]
    C = 0x06,

    [EnumMember(Value = @"D")]
    D = 0x07,

    [EnumMember(Value = @"E")]
    E = 0x08,

    [EnumMember(Value = @"F")]
    F = 0x09,

    [EnumMember(Value = @"G")]
    G = 0x0A,

    [EnumMember(Value = @"H")]
    H = 0x0B,

    [EnumMember(Value = @"I")]
    I = 0x0C,

    [EnumMember(Value = @"J")]
    J = 0x0D,

    [EnumMember(Value = @"K")]
    K = 0x0E,

    [EnumMember(Value = @"L")]
    L = 0x0F,

    [EnumMember(Value = @"M")]
    M = 0x10,

    [EnumMember(Value = @"N")]
    N = 0x11,

    [EnumMember(Value = @"O")]
    O = 0x12,

    [EnumMember(Value = @"P")]
    P = 0x13,

    [EnumMember(Value = @"Q")]
    Q = 0x14,

    [EnumMember(Value = @"R")]
    R = 0x15,

    [EnumMember(Value = @"S")]
    S = 0x16,

    [EnumMember(Value = @"T")]
    T = 0x17,

    [EnumMember(Value = @"U")]
    U = 0x18,

    [EnumMember(Value = @"V")]
    V = 0x19,

    [EnumMember(Value = @"W")]
    W = 0x1A,

    [EnumMember(Value = @"X")]
    X = 0x1B,

    [EnumMember(Value = @"Y")]
    Y = 0x1C,

    [EnumMember(Value = @"Z")]
    Z = 0x1D,

    [EnumMember(Value = @"Digit1")]
    Digit1 = 0x1E,

    [EnumMember(Value = @"Digit2")]
    Digit2 = 0x1F,

    [EnumMember(Value = @"Digit3")]
    Digit3 = 0x20,

    [EnumMember(Value = @"Digit4")]
    Digit4 = 0x21,

    [EnumMember(Value = @"Digit5")]
    Digit5 = 0x22,

    [EnumMember(Value = @"Digit6")]
    Digit6 = 0x23,

    [EnumMember(Value = @"Digit7")]
    Digit7 = 0x24,

    [EnumMember(Value = @"Digit8")]
    Digit8 = 0x25,

    [EnumMember(Value = @"Digit9")]
    Digit9 = 0x26,

    [EnumMember(Value = @"Digit0")]
    Digit0 = 0x27,

    [EnumMember(Value = @"Enter")]
    Enter = 0x28,

    [EnumMember(Value = @"Escape")]
    Escape = 0x29,

    [EnumMember(Value = @"Backspace")]
    Backspace = 0x2A,

    [EnumMember(Value = @"Tab")]
    Tab = 0x2B,

    [EnumMember(Value = @"Spacebar")]
    Spacebar = 0x2C,

    [EnumMember(Value = @"Minus")]
    Minus = 0x2D,

    [EnumMember(Value = @"Equal")]
    Equal = 0x2E,

    [EnumMember(Value = @"LeftBracket")]
    LeftBracket = 0x2F,

    [EnumMember(Value = @"RightBracket")]
    RightBracket = 0x30,

    [EnumMember(Value = @"Backslash")]
    Backslash = 0x31,

    [EnumMember(Value = @"NonUsHash")]
    NonUsHash = 0x32,

    [EnumMember(Value = @"Semicolon")]
    Semicolon = 0x33,

    [EnumMember(Value = @"Apostrophe")]
    Apostrophe = 0x34,

    [EnumMember(Value = @"Grave")]
    Grave = 0x35,

    [EnumMember(Value = @"Comma")]
    Comma = 0x36,

    [EnumMember(Value = @"Period")]
    Period = 0x37,

    [EnumMember(Value = @"Slash")]
    Slash = 0x38,

    [EnumMember(Value = @"CapsLock")]
    CapsLock = 0x39,

    [EnumMember(Value = @"F1")]
    F1 = 0x3A,

    [EnumMember(Value = @"F2")]
    F2 = 0x3B,

    [EnumMember(Value = @"F3")]
    F3 = 0x3C,

    [EnumMember(Value = @"F4")]
    F4 = 0x3D,

    [EnumMember(Value = @"F5")]
    F5 = 0x3E,

    [EnumMember(Value = @"F6")]
    F6 = 0x3F,

    [EnumMember(Value = @"F7")]
    F7 = 0x40,

    [EnumMember(Value = @"F8")]
    F8 = 0x41,

    [EnumMember(Value = @"F9")]
    F9 = 0x42,

    [EnumMember(Value = @"F10")]
    F10 = 0x43,

    [EnumMember(Value = @"F11")]
    F11 = 0x44,

    [EnumMember(Value = @"F12")]
    F12 = 0x45,

    [EnumMember(Value = @"PrintScreen")]
    PrintScreen = 0x46,

    [EnumMember(Value = @"ScrollLock")]
    ScrollLock = 0x47,

    [EnumMember(Value = @"Pause")]
    Pause = 0x48,

    [EnumMember(Value = @"Insert")]
    Insert = 0x49,

    [EnumMember(Value = @"Home")]
    Home = 0x4A,

    [EnumMember(Value = @"PageUp")]
    PageUp = 0x4B,

    [EnumMember(Value = @"Delete")]
    Delete = 0x4C,

    [EnumMember(Value = @"End")]
    End = 0x4D,

    [EnumMember(Value = @"PageDown")]
    PageDown = 0x4E,

    [EnumMember(Value = @"RightArrow")]
    RightArrow = 0x4F,

    [EnumMember(Value = @"LeftArrow")]
    LeftArrow = 0x50,

    [EnumMember(Value = @"DownArrow")]
    DownArrow = 0x51,

    [EnumMember(Value = @"UpArrow")]
    UpArrow = 0x52,

    [EnumMember(Value = @"NumLock")]
    NumLock = 0x53,

    [EnumMember(Value = @"KeypadDivide")]
    KeypadDivide = 0x54,

    [EnumMember(Value = @"KeypadMultiply")]
    KeypadMultiply = 0x55,

    [EnumMember(Value = @"KeypadMinus")]
    KeypadMinus = 0x56,

    [EnumMember(Value = @"KeypadPlus")]
    KeypadPlus = 0x57,

    [EnumMember(Value = @"KeypadEnter")]
    KeypadEnter = 0x58,

    [EnumMember(Value = @"Keypad1")]
    Keypad1 = 0x59,

    [EnumMember(Value = @"Keypad2")]
    Keypad2 = 0x5A,

    [EnumMember(Value = @"Keypad3")]
    Keypad3 = 0x5B,

    [EnumMember(Value = @"Keypad4")]
    Keypad4 = 0x5C,

    [EnumMember(Value = @"Keypad5")]
    Keypad5 = 0x5D,

    [EnumMember(Value = @"Keypad6")]
    Keypad6 = 0x5E,

    [EnumMember(Value = @"Keypad7")]
    Keypad7 = 0x5F,

    [EnumMember(Value = @"Keypad8")]
    Keypad8 = 0x60,

    [EnumMember(Value = @"Keypad9")]
    Keypad9 = 0x61,

    [EnumMember(Value = @"Keypad0")]
    Keypad0 = 0x62,

    [EnumMember(Value = @"KeypadPeriod")]
    KeypadPeriod = 0x63,

    [EnumMember(Value = @"NonUsBackslash")]
    NonUsBackslash = 0x64,

    [EnumMember(Value = @"Application")]
    Application = 0x65,

    [EnumMember(Value = @"Power")]
    Power = 0x66,

    [EnumMember(Value = @"KeypadEqual")]
    KeypadEqual = 0x67,

    [EnumMember(Value = @"F13")]
    F13 = 0x68,

    [EnumMember(Value = @"F14")]
    F14 = 0x69,

    [EnumMember(Value = @"F15")]
    F15 = 0x6A,

    [EnumMember(Value = @"F16")]
    F16 = 0x6B,

    [EnumMember(Value = @"F17")]
    F17 = 0x6C,

    [EnumMember(Value = @"F18")]
    F18 = 0x6D,

    [EnumMember(Value = @"F19")]
    F19 = 0x6E,

    [EnumMember(Value = @"F20")]
    F20 = 0x6F,

    [EnumMember(Value = @"F21")]
    F21 = 0x70,

    [EnumMember(Value = @"F22")]
    F22 = 0x71,

    [EnumMember(Value = @"F23")]
    F23 = 0x72,

    [EnumMember(Value = @"F24")]
    F24 = 0x73,

    [EnumMember(Value = @"Return")]
    Return = 0x9E,

    [EnumMember(Value = @"KeypadTab")]
    KeypadTab = 0xBA,

    [EnumMember(Value = @"KeypadBackspace")]
    KeypadBackspace = 0xBB,

    [EnumMember(Value = @"KeypadSpacebar")]
    KeypadSpacebar = 0xCD,
}

/// <summary>
/// Modifier key of a hotkey combination: the USB HID usage IDs of AppService.Hotkeys.Types.Key.
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum DeadKey
{
    [EnumMember(Value = @"LeftControl")]
    LeftControl = 0xE0,

    [EnumMember(Value = @"LeftShift")]
    LeftShift = 0xE1,

    [EnumMember(Value = @"LeftAlt")]
    LeftAlt = 0xE2,

    [EnumMember(Value = @"LeftMeta")]
    LeftMeta = 0xE3,

    [EnumMember(Value = @"RightControl")]
    RightControl = 0xE4,

    [EnumMember(Value = @"RightShift")]
    RightShift = 0xE5,

    [EnumMember(Value = @"RightAlt")]
    RightAlt = 0xE6,

    [EnumMember(Value = @"RightMeta")]
    RightMeta = 0xE7,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum HotkeysCombinationRole
{
    [EnumMember(Value = @"Osd")]
    Osd = 1,

    [EnumMember(Value = @"Source")]
    Source = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NetworkConnectorId
{
    [EnumMember(Value = @"Unknown")]
    Unknown = 0,

    [EnumMember(Value = @"SFP1")]
    SFP1 = 1,

    [EnumMember(Value = @"SFP2")]
    SFP2 = 2,

    [EnumMember(Value = @"Control")]
    Control = 3,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NmosRegistryCommunicationStatus
{
    [EnumMember(Value = @"Registered")]
    Registered = 1,

    [EnumMember(Value = @"Unregistered")]
    Unregistered = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NmosRegistryDiscoveryMethod
{
    [EnumMember(Value = @"Unknown")]
    Unknown = 0,

    [EnumMember(Value = @"Mdns")]
    Mdns = 1,

    [EnumMember(Value = @"DnsSd")]
    DnsSd = 2,

    [EnumMember(Value = @"BothMdnsAndDnsSd")]
    BothMdnsAndDnsSd = 3,

    [EnumMember(Value = @"Manual")]
    Manual = 4,

    [EnumMember(Value = @"Automatic")]
    Automatic = 5,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NmosHttpProtocol
{
    [EnumMember(Value = @"Unknown")]
    Unknown = 0,

    [EnumMember(Value = @"HTTP")]
    HTTP = 1,

    [EnumMember(Value = @"HTTPS")]
    HTTPS = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum PtpMode
{
    [EnumMember(Value = @"Follower")]
    Follower = 1,

    [EnumMember(Value = @"BestMasterClock")]
    BestMasterClock = 2,

    [EnumMember(Value = @"Leader")]
    Leader = 3,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum PtpPriorityMode
{
    [EnumMember(Value = @"Automatic")]
    Automatic = 1,

    [EnumMember(Value = @"Custom")]
    Custom = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum RoutingScheme
{
    [EnumMember(Value = @"UnicastAuto")]
    UnicastAuto = 1,

    [EnumMember(Value = @"Multicast")]
    Multicast = 2,

    [EnumMember(Value = @"RCast")]
    RCast = 3,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum TimeKeepingMethod
{
    [EnumMember(Value = @"FreeRunning")]
    FreeRunning = 1,

    [EnumMember(Value = @"Ntp")]
    Ntp = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum UsbRule
{
    [EnumMember(Value = @"FollowFocus")]
    FollowFocus = 1,

    [EnumMember(Value = @"FollowFocusAndOsd")]
    FollowFocusAndOsd = 2,

    [EnumMember(Value = @"LockedToTx")]
    LockedToTx = 3,

    [EnumMember(Value = @"Block")]
    Block = 4,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NetworkDiscoveryMode
{
    [EnumMember(Value = @"None")]
    None = 0,

    [EnumMember(Value = @"Announcer")]
    Announcer = 1,

    [EnumMember(Value = @"Resolver")]
    Resolver = 2,

    [EnumMember(Value = @"Both")]
    Both = 3,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NetworkDiscoveryMethod
{
    [EnumMember(Value = @"None")]
    None = 0,

    [EnumMember(Value = @"MDNS")]
    MDNS = 1,

    [EnumMember(Value = @"LLMNR")]
    LLMNR = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoConnectorType
{
    [EnumMember(Value = @"Hdmi")]
    Hdmi = 1,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum IoConnectorDirection
{
    [EnumMember(Value = @"Input")]
    Input = 1,

    [EnumMember(Value = @"Output")]
    Output = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoConnectorState
{
    [EnumMember(Value = @"Connected")]
    Connected = 1,

    [EnumMember(Value = @"Disconnected")]
    Disconnected = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum EdidSource
{
    [EnumMember(Value = @"Unknown")]
    Unknown = 0,

    [EnumMember(Value = @"Default")]
    Default = 1,

    [EnumMember(Value = @"Override")]
    Override = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum ResolutionScan
{
    [EnumMember(Value = @"SCAN_PROGRESSIVE")]
    SCAN_PROGRESSIVE = 1,

    [EnumMember(Value = @"SCAN_INTERLACED")]
    SCAN_INTERLACED = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum AudioConnectorType
{
    [EnumMember(Value = @"Hdmi")]
    Hdmi = 1,

    [EnumMember(Value = @"Analog")]
    Analog = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum SourceType
{
    [EnumMember(Value = @"Tx")]
    Tx = 1,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NetworkLinkStatus
{
    [EnumMember(Value = @"Up")]
    Up = 1,

    [EnumMember(Value = @"Down")]
    Down = 2,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkConnectorStatus
{
    [JsonConstructor]
    public NetworkConnectorStatus()
    {
    }

    [JsonPropertyName("connectorId")]
    public NetworkConnectorId? ConnectorId { get; init; }

    [JsonPropertyName("linkStatus")]
    public NetworkLinkStatus? LinkStatus { get; init; }

    [JsonPropertyName("linkSpeed")]
    [Range(0, int.MaxValue)]
    public int? LinkSpeed { get; init; }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkInterfaceStatus
{
    [JsonConstructor]
    public NetworkInterfaceStatus()
    {
    }

    [JsonPropertyName("name")]
    public string Name { get; init; }

    [JsonPropertyName("physicalAddress")]
    [RegularExpression("^([0-9A-Fa-f]{2}[:-]){5}([0-9A-Fa-f]{2})$")]
    public string PhysicalAddress { get; init; }

    [JsonPropertyName("connectorId")]
    public NetworkConnectorId? ConnectorId { get; init; }

    [JsonPropertyName("ipv4Status")]
    public IPv4Status Ipv4Status { get; init; }

    [JsonPropertyName("ipv6Status")]
    public IPv6Status Ipv6Status { get; init; }

    [JsonPropertyName("dnsServers")]
    public List<string> DnsServers { get; init; }

    [JsonPropertyName("mtu")]
    [Range(68, int.MaxValue)]
    public int? Mtu { get; init; }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class IPv4Status
{
    [JsonConstructor]
    public IPv4Status()
    {
    }

    [JsonPropertyName("address")]
    public string Address { get; init; }

    [JsonPropertyName("netMask")]
    public string NetMask { get; init; }

    [JsonPropertyName("gateway")]
    public string Gateway { get; init; }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class IPv6Status
{
    [JsonConstructor]
    public IPv6Status()
    {
        Addresses = new List<CompleteIPv6Address>();
    }

    [JsonPropertyName("addresses")]
    [Required]
    public List<CompleteIPv6Address> Addresses { get; init; }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class CompleteIPv6Address
{
    /// <example>2001:db8:3333:4444::5555</example>
    [JsonPropertyName("address")]
    [RegularExpression(@"^(([0-9A-Fa-f]{1,4}:){7}[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,6}:[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,5}(:[0-9A-Fa-f]{1,4}){1,2}|([0-9A-Fa-f]{1,4}:){1,4}(:[0-9A-Fa-f]{1,4}){1,3}|([0-9A-Fa-f]{1,4}:){1,3}(:[0-9A-Fa-f]{1,4}){1,4}|([0-9A-Fa-f]{1,4}:){1,2}(:[0-9A-Fa-f]{1,4}){1,5}|[0-9A-Fa-f]{1,4}:(:[0-9A-Fa-f]{1,4}){1,6}|:(:[0-9A-Fa-f]{1,4}){1,7})$")]
    public string Address { get; init; }

    [JsonPropertyName("prefixLength")]
    [Range(1, 128)]
    public int? PrefixLength { get; init; }

    [JsonConstructor]
    public CompleteIPv6Address()
    {
    }
}
