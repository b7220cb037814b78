/*
 * Loads and saves objects at Location; Load gives non-null data whenever it returns true.
 */
using System.Diagnostics.CodeAnalysis;

namespace FileStore;

public interface IStorePersister
{
    string Location { get; }

    bool Load<T>([NotNullWhen(true)] out T? data);

    bool Save<T>(T data);
}
