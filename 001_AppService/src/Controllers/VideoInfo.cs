using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

/// <summary>
/// Video Info
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
[SignalRPublicName("status.videosignal")]
public class VideoInfo : IEquatable<VideoInfo>
{
    [JsonPropertyName("videoMode")]
    [System.ComponentModel.DataAnnotations.Required]
    public VideoMode VideoMode { get; init; } = new VideoMode();

    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public VideoInfo()
    {
    }

    public VideoInfo(PixelFormat pixelFormat, ResolutionScan resolutionScan, VideoMode videoMode)
    {
        VideoMode = videoMode;
        PixelFormat = pixelFormat;
        ResolutionScan = resolutionScan;
    }

    [JsonPropertyName("pixelFormat")]
    public PixelFormat PixelFormat { get; init; }

    [JsonPropertyName("resolutionScan")]
    public ResolutionScan ResolutionScan { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as VideoInfo);
    }

    public bool Equals(VideoInfo? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return Equals(VideoMode, other.VideoMode)
            && PixelFormat == other.PixelFormat
            && ResolutionScan == other.ResolutionScan;
    }

    public override int GetHashCode()
    {
        return (VideoMode, PixelFormat, ResolutionScan).GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ {nameof(VideoMode)} = {VideoMode}, {nameof(PixelFormat)} = {PixelFormat}, {nameof(ResolutionScan)} = {ResolutionScan} }}";
    }
}

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class VideoMode
{
    [JsonPropertyName("resolution")]
    [System.ComponentModel.DataAnnotations.Required]
    public Resolution Resolution { get; init; } = new Resolution();

    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public VideoMode()
    {
    }

    public VideoMode(float? refreshRate, Resolution resolution)
    {
        Resolution = resolution;
        RefreshRate = refreshRate;
    }

    [JsonPropertyName("refreshRate")]
    [System.ComponentModel.DataAnnotations.Range(0, Double.MaxValue)]
    public float? RefreshRate { get; init; }

    public override bool Equals(object? obj)
    {
        return obj is VideoMode other
            && RefreshRate == other.RefreshRate
            && Resolution?.Width == other.Resolution?.Width
            && Resolution?.Height == other.Resolution?.Height;
    }

    public override int GetHashCode()
    {
        return (RefreshRate, Resolution?.Width, Resolution?.Height).GetHashCode();
    }
}


[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class Resolution
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public Resolution()
    {
    }

    public Resolution(int height, int width)
    {
        Width = width;
        Height = height;
    }

    [JsonPropertyName("width")]
    [System.ComponentModel.DataAnnotations.Range(0, Int32.MaxValue)]
    public int Width { get; init; }

    [JsonPropertyName("height")]
    [System.ComponentModel.DataAnnotations.Range(0, Int32.MaxValue)]
    public int Height { get; init; }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class EdidInfo
{
    [JsonPropertyName("preferredMode")]
    [System.ComponentModel.DataAnnotations.Required]
    public VideoMode PreferredMode { get; init; } = new VideoMode();

    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public EdidInfo()
    {
    }

    public EdidInfo(string manufacturer, string model, VideoMode preferredMode)
    {
        Manufacturer = manufacturer;
        Model = model;
        PreferredMode = preferredMode;
    }

    [JsonPropertyName("manufacturer")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    public string Manufacturer { get; init; }

    [JsonPropertyName("model")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    public string Model { get; init; }
}
