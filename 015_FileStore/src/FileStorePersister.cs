/*
 * Persists a single value as a JSON file at a fixed path, using Newtonsoft.Json with embedded type
 * names so that derived types survive a save and load round trip. Load and Save share one lock, so
 * calls on the same instance never overlap. Load retries when the file is busy, and it reports
 * missing, empty or unreadable content as false rather than throwing. Save overwrites the whole
 * file on each call.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace FileStore;

public sealed class FileStorePersister : IStorePersister
{
    private readonly ILogger logger;
    private readonly string path;
    /// <summary>
    /// Guards both Load and Save for this instance only. Other processes are held off only by the
    /// FileShare flags used when the file is opened.
    /// </summary>
    private readonly object fileLock = new();

    public FileStorePersister(
        string path,
        ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger(GetType());
        this.path = path;
    }

    public string Location => path;

    public bool Load<T>(out T? data)
    {
        lock (fileLock)
        {
            // A missing file is created empty so that later loads find it. The call still returns
            // false so the caller falls back to its defaults, and a failure to create the file is
            // only logged.
            if (!File.Exists(path))
            {
                try
                {
                    using (File.Open(path, FileMode.OpenOrCreate))
                    {
                        logger.LogInformation("Created new persisted storage file '{Path}'", path);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error occurred when attempting to create persisted storage file '{Path}'",
                        path);
                }

                data = default;
                return false;
            }

            // Allows up to five attempts. Each IOException, such as a concurrent Save holding the
            // file with FileShare.None, waits 500 ms before the next try. When the fifth attempt
            // fails, the loop ends and the method returns false below.
            for (var iteration = 5; iteration > 0; iteration--)
            {
                try
                {
                    using var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                    using var sr = new StreamReader(file);
                    using var jr = new JsonTextReader(sr);

                    // Auto type handling reads the $type entries that Save writes, and
                    // StoredTypesBinder decides which named types may be resolved.
                    var serializer = new JsonSerializer
                    {
                        TypeNameHandling = TypeNameHandling.Auto,
                        SerializationBinder = StoredTypesBinder.Instance
                    };

                    data = serializer.Deserialize<T>(jr);

                    // A null result, for example from JSON containing only null, counts as a
                    // failed load and is not retried.
                    if (data is null)
                    {
                        logger.LogTrace("Loaded data failed deserialization from storage file '{Path}'", path);
                        return false;
                    }

                    logger.LogTrace("Loaded data from storage file '{Path}'", path);
                    return true;
                }
                catch (IOException ex)
                {
                    if (iteration > 0)
                    {
                        logger.LogError(ex,
                            "Error occurred when attempting to load contents of storage file '{Path}', trying again in 500 ms.",
                            path);
                        Thread.Sleep(TimeSpan.FromMilliseconds(500));
                    }
                    else
                    {
                        logger.LogError(ex,
                            "Error occurred when attempting to load contents of storage file '{Path}', failed after 5 attempts.",
                            path);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error occurred when attempting to load contents of persisted storage file {Path}",
                        path);
                    data = default;
                    return false;
                }
            }

            data = default;
            return false;
        }
    }

    public bool Save<T>(T data)
    {
        lock (fileLock)
        {
            try
            {
                // FileMode.Create truncates any existing content. FileShare.None blocks readers
                // until the write finishes, and Load's retry loop waits out that block.
                using var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                using var sw = new StreamWriter(file);

                // Auto writes $type only where the runtime type differs from the declared type,
                // matching the setting Load uses to read it back.
                var serializer = new JsonSerializer
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    Formatting = Formatting.Indented
                };

                serializer.Serialize(sw, data);

                logger.LogTrace("Written persisted storage file '{Path}'", path);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred when attempting to save to persisted storage file {Path}", path);
                return false;
            }
        }
    }
}
