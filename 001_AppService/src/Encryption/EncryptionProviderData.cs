/*
 * Maps ulong ids to byte arrays, with a flag telling whether data was set.
 */
namespace AppService.Encryption;

public record EncryptionProviderData
{
	public bool IsDataSet { get; init; }
	public Dictionary<ulong, byte[]> PskBytesById { get; init; } = new();
}
