/*
 * Store that holds a Value of T, reports its file location and can save at once.
 */
namespace FileStore;

public interface IFileStore<T> : IDisposable
    where T : new()
{
    T Value { get; set; }

    string FileLocation { get; }

    void ForceSave();
}
