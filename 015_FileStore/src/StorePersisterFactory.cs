/*
 * Turns file names into persisters rooted at one folder chosen at construction. Invalid input is
 * logged and yields null instead of an exception, and FileStoreFactory turns that null into an
 * IOException.
 */
using Microsoft.Extensions.Logging;
using System.Reflection;

namespace FileStore;

public class StorePersisterFactory : IStorePersisterFactory
{
    private readonly ILoggerFactory loggerFactory;
    private readonly ILogger logger;

    public StorePersisterFactory(ILoggerFactory loggerFactory, string rootFolder)
    {
        this.loggerFactory = loggerFactory;
        logger = loggerFactory.CreateLogger<StorePersisterFactory>();

        if (string.IsNullOrEmpty(rootFolder))
        {
            // An empty root falls back to the folder of the assembly that holds this class, which
            // need not be the application's entry assembly.
            logger.LogError("No root folder provided - defaulting to current executable folder.");
            rootFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!;
        }

        logger.LogTrace("Root folder for all persisted data is {DataRootFolder}", rootFolder);
        RootFolder = rootFolder;
    }

    /// <summary>
    /// Because the setter is init, an object initializer can replace the folder chosen by the
    /// constructor.
    /// </summary>
    public string RootFolder { get; init; }

    public IStorePersister? Create(string filename)
    {
        if (string.IsNullOrEmpty(filename))
        {
            logger.LogError("Passed-in filename is null or empty - no persister created!");
            return null;
        }

        // Path.Combine returns filename alone when it is an absolute path, so RootFolder does not
        // apply in that case.
        var fullPath = Path.Combine(RootFolder, filename);

        return new FileStorePersister(fullPath, loggerFactory);
    }

    public IStorePersister? CreateEncrypted(string filename, byte[] key, byte[] initVector)
    {
        if (string.IsNullOrEmpty(filename))
        {
            logger.LogError("Passed-in filename is null or empty - no encrypted persister created!");
            return null;
        }

        // Only emptiness is checked here; a key or IV whose length AES does not accept fails later
        // inside Load or Save, which then return false.
        if (key is null || key.Length == 0)
        {
            logger.LogError("Passed-in encryption key is null or empty - no encrypted persister created!");
            return null;
        }

        if (initVector is null || initVector.Length == 0)
        {
            logger.LogError("Passed-in init vector is null or empty - no encrypted persister created!");
            return null;
        }

        var fullPath = Path.Combine(RootFolder, filename);

        return new EncryptedFileStorePersister(fullPath, key, initVector, loggerFactory);
    }
}
