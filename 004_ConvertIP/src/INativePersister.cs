/*
 * Loads and saves a T at Path; a true Load gives non-null data.
 */
using System.Diagnostics.CodeAnalysis;

namespace ConvertIP
{
    public interface INativePersister<T>
    {
        string Path { get; }
        bool Load([NotNullWhen(true)] out T? data);
        bool Save(T data);
    }
}
