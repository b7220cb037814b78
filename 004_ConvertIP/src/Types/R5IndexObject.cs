/*
 * Mutable record grouping four related index numbers, each defaulting to zero.
 */
namespace ConvertIP.Types;

public record R5IndexObject
{
    public int NmosIndex { get; set; }
    public int StorageIndex { get; set; }
    public int HwStreamIndex { get; set; }
    public int R5StreamIndex { get; set; }
}
