/*
 * Pairs an audio index with AudioInfo; the default constructor yields index 0 and a new default
 * AudioInfo.
 */
using System.Diagnostics.CodeAnalysis;

namespace ConvertIP.Types;

public record AudioSignalInfo
{
    [SetsRequiredMembers]
    public AudioSignalInfo()
    {
        AudioIndex = 0;
        AudioInfo = new AudioInfo();
    }

    public required int AudioIndex { get; init; }

    public required AudioInfo AudioInfo { get; init; }
}
