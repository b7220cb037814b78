using System.Diagnostics.CodeAnalysis;

namespace InternalTypes.Signal;

/// <summary>
/// <para>Describes an individual audio signal containing multiple channels of data.</para>
/// </summary>
public record AudioSignalInfo
{
    /// <summary>
    /// Any required property added to this record must also be set in this constructor, because the
    /// attribute stops the compiler from flagging the omission.
    /// </summary>
    [SetsRequiredMembers]
    public AudioSignalInfo()
    {
        AudioIndex = 0;
        AudioInfo = new AudioInfo();
    }

    /// <summary>
    /// <para>Index of this audio signal on the device.</para>
    /// </summary>
    /// <remarks>0-indexed</remarks>
    public required int AudioIndex { get; init; }

    /// <summary>
    /// <para>Audio settings for this audio signal.</para>
    /// </summary>
    public required AudioInfo AudioInfo { get; init; }
}
