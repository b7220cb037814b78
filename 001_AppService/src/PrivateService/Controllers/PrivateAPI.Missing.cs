// Private API enums that the private models and controller name and that the generated files lack.
namespace PrivateService.Controllers
{
    /// <summary>
    /// Versions of the private API (routes private/v1/...).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum PrivateApiVersion
    {
        [System.Runtime.Serialization.EnumMember(Value = @"v1")]
        v1 = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ErrorLocation
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Local")]
        Local = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"Remote")]
        Remote = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ColorTcs
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Undefined")]
        Undefined = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"SDR")]
        SDR = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"PQ")]
        PQ = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"HLG")]
        HLG = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum VideoCodec
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Unknown")]
        Unknown = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"Uncompressed")]
        Uncompressed = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"JpegXS")]
        JpegXS = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"ProAV")]
        ProAV = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum NmosAudioFormat
    {
        [System.Runtime.Serialization.EnumMember(Value = @"NMOS_AUDIO_FMT_L16")]
        NMOS_AUDIO_FMT_L16 = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"NMOS_AUDIO_FMT_L20")]
        NMOS_AUDIO_FMT_L20 = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"NMOS_AUDIO_FMT_L24")]
        NMOS_AUDIO_FMT_L24 = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"NMOS_AUDIO_FMT_AES3_RAW")]
        NMOS_AUDIO_FMT_AES3_RAW = 3,
    }
}
