/*
 * Creates store timers that run an action, given a reset delay and a maximum reset delay.
 */
namespace FileStore;

public interface IStoreTimerFactory
{
    IStoreTimer Create(Action action, TimeSpan resetDelay, TimeSpan maxResetDelay);
    
    IStoreTimer Create(Action action, TimeSpan resetDelay, TimeSpan maxResetDelay, bool trackUpdates);
}
