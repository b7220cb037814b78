/*
 * Builds FileStore instances after checking the filename and the save interval. Each method asks
 * the persister factory for a plain or an encrypted persister for the name. A null persister
 * becomes an IOException that names the full path under RootFolder. The timer factory and the
 * logger factory are handed on to every FileStore created here.
 */
using Microsoft.Extensions.Logging;

namespace FileStore;

public class FileStoreFactory(
    IStorePersisterFactory persisterFactory,
    IStoreTimerFactory timerFactory,
    ILoggerFactory loggerFactory)
    : IFileStoreFactory
{
    private readonly IStoreTimerFactory timerFactory = timerFactory;
    private readonly IStorePersisterFactory dataPersisterFactory = persisterFactory;
    private readonly ILoggerFactory loggerFactory = loggerFactory;

    private readonly ILogger logger = loggerFactory.CreateLogger<StorePersisterFactory>();

    /// <inheritdoc />
    public IFileStore<T> Create<T>(string filename, TimeSpan idleSaveInterval)
        where T : class, new()
    {
        // Checked here as well, so the caller gets an ArgumentException rather than the null
        // persister the factory would return.
        if (string.IsNullOrEmpty(filename))
        {
            logger.LogError("Passed-in filename is null or empty - no file store created!");
            throw new ArgumentException(@"String is null or empty", nameof(filename));
        }

        // Zero or negative intervals are rejected; for example TimeSpan.Zero throws, while one
        // millisecond is accepted.
        if (idleSaveInterval.TotalMilliseconds <= 0)
        {
            logger.LogError("Passed-in idle save interval is 0 or negative - no file store created!");
            throw new ArgumentException(@"TimeSpan is <= 0", nameof(idleSaveInterval));
        }

        var persister = dataPersisterFactory.Create(filename);
        if (persister is null)
        {
            // The path is rebuilt only for the message, combined the same way the persister
            // factory combines it.
            var fullPath = Path.Combine(dataPersisterFactory.RootFolder, filename);
            logger.LogCritical("Failed to create a data persister with backing file '{FilePath}'.", fullPath);

            throw new IOException($"Data persister creation failed for '{fullPath}'.");
        }

        return new FileStore<T>(persister, timerFactory, idleSaveInterval, loggerFactory);
    }

    /// <inheritdoc />
    public IFileStore<T> CreateEncrypted<T>(string filename, byte[] key, byte[] initVector, TimeSpan idleSaveInterval)
        where T : class, new()
    {
        if (string.IsNullOrEmpty(filename))
        {
            logger.LogError("Passed-in filename is null or empty - no file store created!");
            throw new ArgumentException(@"String is null or empty", nameof(filename));
        }

        if (idleSaveInterval.TotalMilliseconds <= 0)
        {
            logger.LogError("Passed-in idle save interval is 0 or negative - no file store created!");
            throw new ArgumentException(@"TimeSpan is <= 0", nameof(idleSaveInterval));
        }

        // StorePersisterFactory also returns null for an empty key or IV, so such input ends in
        // the IOException below.
        var persister = dataPersisterFactory.CreateEncrypted(filename, key, initVector);
        if (persister is null)
        {
            var fullPath = Path.Combine(dataPersisterFactory.RootFolder, filename);
            logger.LogCritical("Failed to create a data persister with backing file '{FilePath}'.", fullPath);

            throw new IOException($"Data persister creation failed for '{fullPath}'.");
        }

        return new FileStore<T>(persister, timerFactory, idleSaveInterval, loggerFactory);
    }
}
