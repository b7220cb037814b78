/*
 * Creates plain or encrypted persisters for file names under RootFolder, or returns null.
 */
namespace FileStore;

public interface IStorePersisterFactory
{
    string RootFolder { get; }

    IStorePersister? Create(string filename);

    IStorePersister? CreateEncrypted(string filename, byte[] key, byte[] initVector);
}
