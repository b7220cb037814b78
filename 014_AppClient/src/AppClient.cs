/*
 * Holds data classes that mirror JSON documents for stream status (USB, audio and video), keyboard
 * layouts, certificates, stream sharing, pre-shared key encryption and video pass through, each
 * with an instance ToJson and a static FromJson built on System.Text.Json. Every conversion method
 * builds its own JsonSerializerOptions, adds one JsonExt converter factory, then serializes or
 * deserializes, so calls share no state and need no order. The stream status classes form a chain:
 * StreamStatusBase, then UsbStreamStatus and AVStreamStatusBase, then AudioStreamStatus and
 * VideoStreamStatus. Each level hides its parent's conversion methods with new rather than
 * overriding them. JSON key names come from the JsonPropertyName attributes.
 */
#pragma warning disable // Disable all warnings

namespace AppClient
{
	using System = global::System;

	/// <summary>
	/// Stream status such as quality
	/// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class StreamStatusBase 
    {
        /// <summary>
        /// The deserializer creates an empty instance through this parameterless constructor, then
        /// assigns each matched key through the property setters. Any property whose key is absent
        /// from the JSON keeps its C# default or initializer value.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public StreamStatusBase()
        {
        }
        
        /// <summary>
        /// StreamType is an enum that StreamToEncrypt and PepSettings also use, so a change to it
        /// alters all three JSON shapes. Its JSON form depends on the JsonExt converter factory
        /// registered in every conversion method.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("streamType")]
        public StreamType StreamType { get; set; }
        
        /// <summary>
        /// System.Text.Json does not read DataAnnotations, so the 0 to 2 range is metadata only.
        /// FromJson accepts "index": 5 and ToJson writes it back unchanged; only a separate
        /// Validator pass would reject it. A missing key leaves 0, which lies inside the range.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("index")]
        [global::System.ComponentModel.DataAnnotations.Range(0, 2)]
        public int Index { get; set; }
        
        /// <summary>
        /// Neither string is initialized, so both are null when their key is absent. Default
        /// options write nulls, so ToJson then emits "streamLabel": null rather than dropping the
        /// key.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("streamLabel")]
        public string StreamLabel { get; set; }
        
        [global::System.Text.Json.Serialization.JsonPropertyName("sdpUrl")]
        public string SdpUrl { get; set; }
        
        /// <summary>
        /// Being nullable, this property has three states: an absent key or a JSON null gives null,
        /// which ToJson writes as "isEncrypted": null. The plain bool properties elsewhere fall
        /// back to false and cannot show that the value was missing.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("isEncrypted")]
        public bool? IsEncrypted { get; set; }
        
        /// <summary>
        /// An absent key leaves the enum's zero value, which cannot be told apart from that value
        /// being sent explicitly.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("streamConnectionStatus")]
        public StreamConnectionStatus StreamConnectionStatus { get; set; }
        
        /// <summary>
        /// Serialize(this, options) infers its type argument from the static type of this, here
        /// StreamStatusBase, so only the six properties declared in this class are written. Because
        /// the subclasses hide this method with new instead of overriding it, a VideoStreamStatus
        /// held in a StreamStatusBase variable runs this version and loses all its video keys.
        /// </summary>
        public string ToJson()
        {
            // A fresh options object gives the defaults: case-sensitive key matching, unknown keys
            // skipped on read, nulls written, and no indentation.
            var options = new System.Text.Json.JsonSerializerOptions();
            // The list holds one converter factory and the loop copies it into options.Converters.
            // This must happen before the first Serialize or Deserialize call, because options
            // become read-only once used and adding a converter afterward throws
            // InvalidOperationException.
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            // The result is a single-line JSON object whose keys are the JsonPropertyName values,
            // so renaming a C# property does not change the output while the attribute stays the
            // same.
            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// A null data argument throws ArgumentNullException, while an empty string or malformed
        /// JSON throws JsonException. The literal "null" returns null instead of an object. No type
        /// discriminator is read, so USB or video JSON passed here yields a plain StreamStatusBase,
        /// and its extra keys such as "isUsbLocal" are skipped as unknown.
        /// </summary>
        public static StreamStatusBase FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            // Key matching is case-sensitive, so a key spelled "StreamType" does not match
            // "streamType" and the property keeps its default.
            return System.Text.Json.JsonSerializer.Deserialize<StreamStatusBase>(data, options);
        }
    }

	/// <summary>
	/// Stream status such as quality
	/// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UsbStreamStatus : StreamStatusBase 
    {
        [global::System.Text.Json.Serialization.JsonConstructor]
        public UsbStreamStatus()
        {
        }
        
        /// <summary>
        /// Because this is a plain bool, an absent key gives false, the same result as an explicit
        /// false.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("isUsbLocal")]
        public bool IsUsbLocal { get; set; }
        
        /// <summary>
        /// Here the inferred type is UsbStreamStatus, so the output holds seven keys: the six
        /// inherited ones plus isUsbLocal. This runs only when the reference's compile-time type is
        /// UsbStreamStatus or a subtype.
        /// </summary>
        public new string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// This hides StreamStatusBase.FromJson with new, so the class the caller names decides the
        /// result type. For example, UsbStreamStatus.FromJson keeps "isUsbLocal", while
        /// StreamStatusBase.FromJson on the same text drops it.
        /// </summary>
        public new static UsbStreamStatus FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            // The inherited properties have public setters, so one Deserialize call fills both the
            // base fields and IsUsbLocal.
            return System.Text.Json.JsonSerializer.Deserialize<UsbStreamStatus>(data, options);
        }
    }

    /// <summary>
    /// Represents either an audio or video stream
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AVStreamStatusBase : StreamStatusBase 
    {
        /// <summary>
        /// This is the shared middle layer for the audio and video classes. It has no USB field, so
        /// it is a sibling of UsbStreamStatus rather than its parent.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public AVStreamStatusBase()
        {
        }
        
        /// <summary>
        /// An absent key leaves false, so a missing "isPresent" reads the same as a stream reported
        /// as not present.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("isPresent")]
        public bool IsPresent { get; set; }
        
        [global::System.Text.Json.Serialization.JsonPropertyName("state")]
        public StreamSignalState State { get; set; }
        
        /// <summary>
        /// This int accepts only whole numbers within int range. For example, "bitrateKbits": 1.5
        /// or a value above 2147483647 makes Deserialize throw JsonException instead of rounding or
        /// clamping. An absent key gives 0.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("bitrateKbits")]
        public int BitrateKbits { get; set; }
        
        /// <summary>
        /// This writes nine keys: the six from StreamStatusBase plus isPresent, state and
        /// bitrateKbits. Any audio or video fields are dropped when the static type is
        /// AVStreamStatusBase.
        /// </summary>
        public new string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// Audio or video JSON read through this method loses audioMode, videoInfo and the other
        /// subtype keys, because only AVStreamStatusBase and inherited properties are matched.
        /// </summary>
        public new static AVStreamStatusBase FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<AVStreamStatusBase>(data, options);
        }
    }

    /// <summary>
    /// Audio stream status information
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AudioStreamStatus : AVStreamStatusBase 
    {
        [global::System.Text.Json.Serialization.JsonConstructor]
        public AudioStreamStatus()
        {
        }
        
        /// <summary>
        /// Required is validator metadata only. When "audioMode" is absent, the instance created by
        /// the initializer stays in place, so the property holds a default AudioMode rather than
        /// signalling the gap.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("audioMode")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public AudioMode AudioMode { get; set; } = new AudioMode();
        
        [global::System.Text.Json.Serialization.JsonPropertyName("audioDataType")]
        public AudioDataType AudioDataType { get; set; }
        
        /// <summary>
        /// An absent key gives 0, and the value is stored exactly as received, without any unit
        /// conversion.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("trackingClock")]
        public int TrackingClock { get; set; }
        
        /// <summary>
        /// The output has twelve keys: the nine from AVStreamStatusBase plus audioMode,
        /// audioDataType and trackingClock. audioMode is written as a nested value.
        /// </summary>
        public new string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// Use this class's own FromJson for audio documents, since the base class versions discard
        /// the three audio keys.
        /// </summary>
        public new static AudioStreamStatus FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<AudioStreamStatus>(data, options);
        }
    }

    /// <summary>
    /// Video stream status 
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VideoStreamStatus : AVStreamStatusBase 
    {
        [global::System.Text.Json.Serialization.JsonConstructor]
        public VideoStreamStatus()
        {
        }
        
        /// <summary>
        /// As with AudioMode, a missing "videoInfo" key leaves the initializer's instance, so the
        /// property is never left unset by an absent key.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("videoInfo")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public VideoInfo VideoInfo { get; set; } = new VideoInfo();
        
        /// <summary>
        /// Whether the video scaling is enabled
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("scaling")]
        public bool Scaling { get; set; }
        
        /// <summary>
        /// An absent key reads as false, so HDCP status can only be trusted when the sender
        /// includes the key.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("isHdcp")]
        public bool IsHdcp { get; set; }
        
        [global::System.Text.Json.Serialization.JsonPropertyName("codec")]
        public VideoCodec Codec { get; set; }
        
        /// <summary>
        /// The output has thirteen keys: the nine from AVStreamStatusBase plus videoInfo, scaling,
        /// isHdcp and codec.
        /// </summary>
        public new string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// This is the only FromJson in the chain that keeps videoInfo, scaling, isHdcp and codec;
        /// calling any base class version on video JSON drops them.
        /// </summary>
        public new static VideoStreamStatus FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<VideoStreamStatus>(data, options);
        }
    }

	/// <summary>
	/// Because the class derives from Collection&lt;int&gt;, its JSON form is a bare array rather
	/// than an object. A collection holding 4 and 7 serializes as [4,7], and FromJson("[4,7]")
	/// rebuilds it by calling Add twice, giving Count 2.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ArrayInt : global::System.Collections.ObjectModel.Collection<int> 
    {
        [global::System.Text.Json.Serialization.JsonConstructor]
        public ArrayInt()
        {
        }
        
        /// <summary>
        /// No base type defines ToJson here, so this method needs no new modifier, unlike the
        /// stream status chain.
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            // The serializer treats the type as a collection and writes only its elements. An
            // empty collection gives [].
            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static ArrayInt FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            // "[]" gives an empty collection and "null" gives null. An object such as {"a":1}, or
            // an element that is not a whole number in int range, throws JsonException.
            return System.Text.Json.JsonSerializer.Deserialize<ArrayInt>(data, options);
        }
    }

    /// <summary>
    /// Represents a keyboard layout.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class KeyboardLayout 
    {
        /// <summary>
        /// A fresh layout nests a default KeyboardCode, with Name and ParentLayoutCode null and
        /// IsVariant false, so ToJson never emits a null "code".
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public KeyboardLayout()
        {
        }
        
        /// <summary>
        /// The nested object round-trips through the same options, so "code" is read and written
        /// with KeyboardCode's own property names.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("code")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public KeyboardCode Code { get; set; } = new KeyboardCode();
        
        /// <summary>
        /// AllowEmptyStrings = true means a validator accepts "" but rejects null. Deserialization
        /// checks neither, so a missing description leaves null.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("description")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Description { get; set; }
        
        [global::System.Text.Json.Serialization.JsonPropertyName("shortDescription")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string ShortDescription { get; set; }
        
        /// <summary>
        /// The output nests the code object, in the form
        /// {"code":{"name":…,"isVariant":…,"parentLayoutCode":…},"description":…,"shortDescription":…}.
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// A JSON null for "code" replaces the initializer's instance with null, while an absent
        /// "code" key keeps that instance.
        /// </summary>
        public static KeyboardLayout FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<KeyboardLayout>(data, options);
        }
    }

    /// <summary>
    /// Keyboard code identifying the layout
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class KeyboardCode 
    {
        [global::System.Text.Json.Serialization.JsonConstructor]
        public KeyboardCode()
        {
        }
        
        /// <summary>
        /// Cryptic code identifying the keyboard layout. For example en_US for US layout
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Name { get; set; }
        
        /// <summary>
        /// True if this is a variant layout, e.g. enhanced, extended. This means a parent layout is available.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("isVariant")]
        public bool IsVariant { get; set; }
        
        /// <summary>
        /// Name of the parent layout keycode. Will be null if isVariant is false
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("parentLayoutCode")]
        public string ParentLayoutCode { get; set; }
        
        /// <summary>
        /// The documented rule that parentLayoutCode is null when isVariant is false is not
        /// enforced here. A document with isVariant false and a parent code set round-trips as
        /// given.
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// Name is matched by the exact key "name", and ParentLayoutCode stays null when its key is
        /// absent.
        /// </summary>
        public static KeyboardCode FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<KeyboardCode>(data, options);
        }
    }

    /// <summary>
    /// A certificate used for secure TLS communication over RTSPS connections.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class CertificateStatus 
    {
        /// <summary>
        /// Every field is copied as text or a number, without parsing the certificate itself, so
        /// thumbprint and serial formats pass through unchanged.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public CertificateStatus()
        {
        }
        
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Name { get; set; }
        
        [global::System.Text.Json.Serialization.JsonPropertyName("subject")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Subject { get; set; }
        
        [global::System.Text.Json.Serialization.JsonPropertyName("issuer")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Issuer { get; set; }
        
        /// <summary>
        /// An absent key gives 0, the same as an explicit version of 0.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        public int Version { get; set; }
        
        /// <summary>
        /// System.Text.Json reads DateTimeOffset only from ISO 8601 strings, so a number such as a
        /// Unix timestamp throws JsonException. A DateTimeOffset is never null, so a Required check
        /// on it always passes, and an absent key shows up only as default(DateTimeOffset), the
        /// MinValue with zero offset.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("validDate")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset ValidDate { get; set; }
        
        /// <summary>
        /// No ordering between ValidDate and ExpiryDate is checked here, so an expiry earlier than
        /// the valid date round-trips unchanged.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("expiryDate")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset ExpiryDate { get; set; }
        
        [global::System.Text.Json.Serialization.JsonPropertyName("thumbPrint")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string ThumbPrint { get; set; }
        
        [global::System.Text.Json.Serialization.JsonPropertyName("serialNumber")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Both dates are written as ISO 8601 strings that include their offset, so FromJson of
        /// this output restores the same instants and offsets.
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// A missing string field stays null even though it is marked Required, because
        /// deserialization does not run DataAnnotations checks.
        /// </summary>
        public static CertificateStatus FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<CertificateStatus>(data, options);
        }
    }

    /// <summary>
    /// Settings controlling how the device will share streams. Stream sharing allows stream connections to be resolved in a flexible manner. Instead of configuring exact sink connections a network service or connection management solution can simply make requests against stream outputs which has 'share channels' enabled.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class StreamSharingSettings 
    {
        /// <summary>
        /// Mode is the only property, so a fresh instance serializes to a single "mode" key holding
        /// the enum's zero value.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public StreamSharingSettings()
        {
        }
        
        /// <summary>
        /// The type of stream sharing functionality. If enabled the device will automatically share requested streams. Any existing connection to the output will be maintained.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("mode")]
        public StreamSharingMode Mode { get; set; }
        
        /// <summary>
        /// The enum's JSON form comes from the JsonExt converter factory added just before
        /// serializing.
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// An empty object "{}" gives an instance whose Mode is the enum's zero value.
        /// </summary>
        public static StreamSharingSettings FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<StreamSharingSettings>(data, options);
        }
    }

    /// <summary>
    /// Associates a PSK with an ID.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PskIdAndPsk 
    {
        /// <summary>
        /// The length rules live in attributes and are not checked by ToJson or FromJson. Id must
        /// have 1 to 16 characters, and Psk must be exactly 32 characters, which as ASCII hex is 32
        /// / 2 = 16 bytes of key. Only a separate Validator pass rejects a 31-character psk or an
        /// empty id.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public PskIdAndPsk()
        {
        }
        
        /// <summary>
        /// A PSK identifier.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("id")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [global::System.ComponentModel.DataAnnotations.StringLength(16, MinimumLength = 1)]
        public string Id { get; set; }
        
        /// <summary>
        /// The ASCII hex encoded pre-shared key.
        /// Note: The key will only be returned for writeonly/security_admin.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("psk")]
        [global::System.ComponentModel.DataAnnotations.StringLength(32, MinimumLength = 32)]
        public string Psk { get; set; }
        
        /// <summary>
        /// Psk has no Required attribute and no initializer, so it may be null. ToJson then still
        /// writes "psk": null, because default options do not skip null values.
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// When the "psk" key is absent, the result has Psk null and only Id set.
        /// </summary>
        public static PskIdAndPsk FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<PskIdAndPsk>(data, options);
        }
    }

    /// <summary>
    /// A PSK identifier and stream type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class StreamToEncrypt 
    {
        /// <summary>
        /// Id follows the same 1 to 16 character rule as PskIdAndPsk.Id. Nothing in these classes
        /// checks that it matches an entry in PepSettings.Psks.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public StreamToEncrypt()
        {
        }
        
        /// <summary>
        /// A PSK identifier.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("id")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [global::System.ComponentModel.DataAnnotations.StringLength(16, MinimumLength = 1)]
        public string Id { get; set; }
        
        /// <summary>
        /// The stream type to encrypt.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("streamType")]
        public StreamType StreamType { get; set; }
        
        /// <summary>
        /// The output holds the two keys "id" and "streamType".
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// An absent "streamType" leaves the enum's zero value, which is indistinguishable from
        /// that value being sent explicitly.
        /// </summary>
        public static StreamToEncrypt FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<StreamToEncrypt>(data, options);
        }
    }

    /// <summary>
    /// Pairwise end-to-end encryption with pre-shared keys settings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PepSettings 
    {
        /// <summary>
        /// Psks and EncryptedStreams start as empty collections while EncryptableStreams starts
        /// null. A fresh instance therefore serializes to "psks": [], "encryptedStreams": [] and
        /// "encryptableStreams": null.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public PepSettings()
        {
        }
        
        /// <summary>
        /// PSKs and IDs
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("psks")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.ICollection<PskIdAndPsk> Psks { get; set; } = new System.Collections.ObjectModel.Collection<PskIdAndPsk>();
        
        /// <summary>
        /// The streams on either Out1 and/or Out2 to encrypt.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("encryptedStreams")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.ICollection<StreamToEncrypt> EncryptedStreams { get; set; } = new System.Collections.ObjectModel.Collection<StreamToEncrypt>();
        
        /// <summary>
        /// The stream types on Out1 and/or Out2 which can be encrypted.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("encryptableStreams")]
        public System.Collections.Generic.ICollection<StreamType> EncryptableStreams { get; set; }
        
        /// <summary>
        /// Each list element is written with its own class's property names, so every PSK and
        /// stream entry appears as a nested object inside the arrays.
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// Under default options, a key present in the JSON replaces the initializer's collection
        /// with one built by the deserializer, and an explicit null sets the property to null. An
        /// absent key leaves the empty collection in place.
        /// </summary>
        public static PepSettings FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<PepSettings>(data, options);
        }
    }

    /// <summary>
    /// Represents the enabled state of a setting
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EnableSetting 
    {
        /// <summary>
        /// A fresh instance serializes as {"enable":false}. VideoPassThroughConnectorSetting nests
        /// this class under its "setting" key.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public EnableSetting()
        {
        }
        
        /// <summary>
        /// True if the setting is enabled
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("enable")]
        public bool Enable { get; set; }
        
        /// <summary>
        /// The output has a single key, "enable".
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// An absent "enable" key reads as false, the same as an explicit false.
        /// </summary>
        public static EnableSetting FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<EnableSetting>(data, options);
        }
    }

    /// <summary>
    /// Represents the current status of the interface
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ActiveStatus 
    {
        /// <summary>
        /// A fresh instance serializes as {"isActive":false}, so a missing key and an inactive
        /// interface look alike after FromJson.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public ActiveStatus()
        {
        }
        
        /// <summary>
        /// Whether the interface is active
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("isActive")]
        public bool IsActive { get; set; }
        
        /// <summary>
        /// The output has a single key, "isActive".
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static ActiveStatus FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<ActiveStatus>(data, options);
        }
    }

    /// <summary>
    /// Represents the video pass through status
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VideoPassThroughStatusValue 
    {
        /// <summary>
        /// This wraps a single VideoPassThroughStatus enum under the key "value", so the JSON is an
        /// object rather than a bare enum value.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public VideoPassThroughStatusValue()
        {
        }
        
        /// <summary>
        /// The current video pass through status
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("value")]
        public VideoPassThroughStatus Value { get; set; }
        
        /// <summary>
        /// The enum's JSON form depends on the JsonExt converter factory added just before
        /// serializing.
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static VideoPassThroughStatusValue FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<VideoPassThroughStatusValue>(data, options);
        }
    }

    /// <summary>
    /// Represents a single video pass through connectors status.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VideoPassThroughConnectorStatus 
    {
        /// <summary>
        /// Range(0, 1) is metadata only, so an "id" of 2 is accepted by FromJson and written back
        /// by ToJson. An absent key gives 0.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public VideoPassThroughConnectorStatus()
        {
        }
        
        /// <summary>
        /// Identifies the video pass through connector. Valid values are 0 and 1.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("id")]
        [global::System.ComponentModel.DataAnnotations.Range(0, 1)]
        public int Id { get; set; }
        
        /// <summary>
        /// The current video pass status for the connector Id.
        /// If inactive the pass through message will not be sent.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("status")]
        public VideoPassThroughStatus Status { get; set; }
        
        /// <summary>
        /// The output has two keys: "id" and "status".
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// An absent "status" key leaves the enum's zero value.
        /// </summary>
        public static VideoPassThroughConnectorStatus FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<VideoPassThroughConnectorStatus>(data, options);
        }
    }

    /// <summary>
    /// Represents a single pass through setting for a video connector.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VideoPassThroughConnectorSetting 
    {
        /// <summary>
        /// A fresh instance serializes as {"id":0,"setting":{"enable":false}}, since Setting starts
        /// as a new EnableSetting.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonConstructor]
        public VideoPassThroughConnectorSetting()
        {
        }

        /// <summary>
        /// Identifies the video pass through connector. Valid values are 0 and 1.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("id")]
        [global::System.ComponentModel.DataAnnotations.Range(0, 1)]
        public int Id { get; set; }

        /// <summary>
        /// The video pass through setting for the connector Id. True - Enabled, False - Disabled.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("setting")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public EnableSetting Setting { get; set; } = new EnableSetting();
        
        /// <summary>
        /// The nested setting is written as an object, not as a bare boolean.
        /// </summary>
        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        /// <summary>
        /// A JSON null for "setting" replaces the initializer's instance with null, while an absent
        /// key keeps the default EnableSetting.
        /// </summary>
        public static VideoPassThroughConnectorSetting FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            var converters = new global::System.Collections.Generic.List<System.Text.Json.Serialization.JsonConverter> { new global::JsonExt.JsonStringEnumConverterFactory(), };
            foreach (var converter in converters)
        {
            options.Converters.Add(converter);
        }

            return System.Text.Json.JsonSerializer.Deserialize<VideoPassThroughConnectorSetting>(data, options);
        }
    }
}

#pragma warning restore  // Re-enable all warnings
