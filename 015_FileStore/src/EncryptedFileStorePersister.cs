/*
 * Persists one object as an AES-encrypted JSON file at a fixed path. Save serializes the object to
 * JSON, encodes it as UTF-8 and encrypts it through EncryptionTools with this instance's key and
 * IV. Load reverses those steps. Both methods take the same lock, so on one instance a read never
 * overlaps a write. Load reports problems through its bool result instead of throwing, and it
 * creates an empty file when none exists.
 */
using Microsoft.Extensions.Logging;
using System.Text;

namespace FileStore;

public sealed class EncryptedFileStorePersister : IStorePersister
{
    private readonly ILogger logger;
    private readonly string path;
    private readonly byte[] key;
    private readonly byte[] iv;
    /// <summary>
    /// Shared by Load and Save only, so it orders calls on this instance but not calls from other
    /// instances or processes on the same path.
    /// </summary>
    private readonly object fileLock = new();

    public EncryptedFileStorePersister(string path, byte[] key, byte[] iv, ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger(GetType());
        this.path = path;
        this.key = key;
        this.iv = iv;
    }

    public string Location => path;

    public bool Load<T>(out T? data)
    {
        lock (fileLock)
        {
            // Stays empty if every read attempt fails, and the check after the loop treats that as
            // a failed load.
            var buffer = Array.Empty<byte>();

            // Makes up to ten read attempts, and only a successful read leaves the loop early.
            for (var iteration = 10; iteration > 0; iteration--)
            {
                try
                {
                    // FileNotFoundException is an IOException, so its handler has to come before
                    // the IOException one; otherwise a missing file would be retried like a read
                    // error.
                    buffer = File.ReadAllBytes(path);
                    break;
                }
                catch (FileNotFoundException)
                {
                    // A missing file is not retried: an empty file is created for later saves and
                    // the load fails, so the caller falls back to its default value.
                    try
                    {
                        using (File.Create(path))
                        {
                            logger.LogInformation("Created new encrypted storage file '{Path}'", path);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Error occurred when attempting to create encrypted storage file '{Path}'",
                            path);
                    }

                    data = default;
                    return false;
                }
                catch (IOException ex)
                {
                    if (iteration > 0)
                    {
                        logger.LogError(ex,
                            "Error occurred when attempting to read encrypted storage file '{Path}', trying again in 500 ms.",
                            path);
                        // Pauses before the next attempt; after the tenth failure the loop ends
                        // with the buffer still empty.
                        Thread.Sleep(TimeSpan.FromMilliseconds(250));
                    }
                    else
                    {
                        logger.LogError(ex,
                            "Error occurred when attempting to read encrypted storage file '{Path}', failed after 5 attempts.",
                            path);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error occurred when attempting to read encrypted storage file '{Path}'", path);
                    Thread.Sleep(TimeSpan.FromMilliseconds(250));
                }
            }

            // Reached after ten failed reads, or when the file exists with zero bytes, for example
            // one created by an earlier Load before any Save.
            if (!buffer.Any())
            {
                logger.LogError("Loaded data failed from encrypted storage file '{Path}'", path);
                data = default;
                return false;
            }

            try
            {
                // A wrong key, a wrong IV or a damaged file makes this throw, and the catch below
                // handles it.
                var decrypted = EncryptionTools.DecryptDataFromBytes(buffer, key, iv);

                var json = Encoding.UTF8.GetString(decrypted);
                data = JsonConversion.ConvertJsontoObject<T>(json);

                // A null result counts as failure, so a true return always comes with non-null
                // data, as IStorePersister declares.
                if (data is null)
                {
                    logger.LogError("Loaded data failed deserialization from encrypted storage file '{Path}'", path);
                    return false;
                }

                logger.LogInformation("Loaded data from encrypted storage file '{Path}'", path);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred when attempting to deserialized encrypted storage file '{Path}'",
                    path);

                data = default;
                return false;
            }
        }
    }

    public bool Save<T>(T data)
    {
        lock (fileLock)
        {
            try
            {
                var objString = JsonConversion.ConvertObjectToJson(data);
                var objBytes = Encoding.UTF8.GetBytes(objString);

                // File.Create truncates any existing file before the new bytes are written.
                using var file = File.Create(path);
                // EncryptDataToStream throws on an empty buffer; that error, and any serialization
                // or IO error, ends in the catch with a false result.
                EncryptionTools.EncryptDataToStream(objBytes, file, key, iv);

                logger.LogTrace("Written encrypted storage file '{Path}'", path);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred when attempting to write encrypted storage file '{Path}'", path);
                return false;
            }
        }
    }
}
