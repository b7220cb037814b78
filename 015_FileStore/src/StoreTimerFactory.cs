/*
 * Creates StoreTimer instances, passing the action, both delays and, in the second overload, the
 * trackUpdates flag straight through.
 */
namespace FileStore;

public class StoreTimerFactory : IStoreTimerFactory
{
    public IStoreTimer Create(Action action, TimeSpan resetDelay, TimeSpan maxResetDelay)
    {
        return new StoreTimer(action, resetDelay, maxResetDelay);
    }

    public IStoreTimer Create(Action action, TimeSpan resetDelay, TimeSpan maxResetDelay, bool trackUpdates)
    {
        return new StoreTimer(action, resetDelay, maxResetDelay, trackUpdates);
    }
}
