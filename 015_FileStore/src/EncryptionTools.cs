using System.Security.Cryptography;

namespace FileStore;

/// <summary>
/// AES helpers using PKCS7 padding and the default Aes cipher mode. Callers supply the key and IV.
/// </summary>
internal static class EncryptionTools
{
    /// <summary>
    /// Returns 16 random bytes, the size an IV needs for the 128-bit block size used below.
    /// </summary>
    public static byte[] CreateRandomEntropy()
    {
        return RandomNumberGenerator.GetBytes(16);
    }

    /// <param name="buffer">The bytes to encrypt</param>
    /// <param name="stream">A seekable stream to write the encrypted bytes to</param>
    /// <param name="key">The key to use for encryption</param>
    /// <param name="initVector">The init vector to use for encryption</param>
    public static int EncryptDataToStream(byte[] buffer, Stream stream, byte[] key, byte[] initVector)
    {
        ArgumentNullException.ThrowIfNull(buffer, nameof(buffer));
        if (buffer.Length == 0)
        {
            throw new ArgumentException(@"The buffer length was 0.", nameof(buffer));
        }

        ArgumentNullException.ThrowIfNull(stream, nameof(stream));

        var outLength = 0;
        byte[]? encrypted;

        using var aes = Aes.Create();
        // Assigning Key below sets KeySize from the key's length, so 16- or 24-byte keys also
        // work. Other lengths throw, as does an IV that is not 16 bytes.
        aes.KeySize = 256;
        aes.BlockSize = 128;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = key;
        aes.IV = initVector;

        var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
        using (var msEncrypt = new MemoryStream())
        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
        {
            csEncrypt.Write(buffer, 0, buffer.Length);
            // Pads and emits the final block. Without it the last partial block would never reach
            // msEncrypt.
            csEncrypt.FlushFinalBlock();

            encrypted = msEncrypt.ToArray();
        }

        // The whole ciphertext is built in memory first, so nothing is written to the target
        // stream if encryption throws.
        if (stream.CanWrite && encrypted is not null)
        {
            stream.Write(encrypted, 0, encrypted.Length);
            outLength = encrypted.Length;
        }

        return outLength;
    }

    /// <param name="stream">A seekable stream to read the encrypted bytes from</param>
    /// <param name="length">The number of bytes to read from the stream</param>
    /// <param name="key">The key to use for decryption</param>
    /// <param name="initVector">The init vector to use for decryption</param>
    /// <returns>The decrypted bytes</returns>
    public static byte[] DecryptDataFromStream(Stream stream, int length, byte[] key, byte[] initVector)
    {
        ArgumentNullException.ThrowIfNull(stream, nameof(stream));
        if (length <= 0)
        {
            throw new ArgumentException(@"The given length was 0.", nameof(length));
        }

        ArgumentNullException.ThrowIfNull(key, nameof(key));
        ArgumentNullException.ThrowIfNull(initVector, nameof(initVector));

        var encrypted = new byte[length];

        if (stream.CanRead)
        {
            stream.Read(encrypted, 0, length);
            return DecryptDataFromBytes(encrypted, key, initVector);
        }

        throw new IOException(@"Could not read the stream.");
    }

    /// <param name="inBuffer">The encrypted bytes</param>
    /// <param name="key">The key to use for decryption</param>
    /// <param name="initVector">The init vector to use for decryption</param>
    /// <returns>The decrypted bytes</returns>
    public static byte[] DecryptDataFromBytes(byte[] inBuffer, byte[] key, byte[] initVector)
    {
        ArgumentNullException.ThrowIfNull(inBuffer, nameof(inBuffer));
        if (!inBuffer.Any())
        {
            throw new ArgumentException(@"The given length was 0.", nameof(inBuffer));
        }

        ArgumentNullException.ThrowIfNull(key, nameof(key));
        ArgumentNullException.ThrowIfNull(initVector, nameof(initVector));

        using var aes = Aes.Create();
        aes.KeySize = 256;
        aes.BlockSize = 128;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = key;
        aes.IV = initVector;

        var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
        using var msDecrypt = new MemoryStream(inBuffer);
        using var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
        using var swDecrypt = new MemoryStream();
        // Reads in 1 KB chunks until the CryptoStream reports the end, since one Read may return
        // less than the full plaintext.
        var buffer = new byte[1024];

        int read;
        while ((read = csDecrypt.Read(buffer, 0, buffer.Length)) > 0)
        {
            swDecrypt.Write(buffer, 0, read);
        }

        var decrypted = swDecrypt.ToArray();

        return decrypted;
    }
}
