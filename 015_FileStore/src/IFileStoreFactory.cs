namespace FileStore;

/// <summary>
/// Both methods throw on an empty filename or a non-positive interval. Both load the file
/// immediately.
/// </summary>
public interface IFileStoreFactory
{
    /// <param name="filename">Just a filename is fine, but include any sub-path if needed</param>
    /// <param name="idleSaveInterval">How long the the store will hold unsaved data for</param>
    IFileStore<T> Create<T>(string filename, TimeSpan idleSaveInterval)
        where T : class, new();

    /// <param name="filename">Just a filename is fine, but include any sub-path if needed</param>
    /// <param name="idleSaveInterval">How long the the store will hold unsaved data for</param>
    IFileStore<T> CreateEncrypted<T>(string filename, byte[] key, byte[] initVector, TimeSpan idleSaveInterval)
        where T : class, new();
}
