/*
 * Timer that FileStore resets on each non-null assignment to Value.
 */
namespace FileStore;

public interface IStoreTimer
{
    void Reset();
}
