/*
 * Runs an action after a quiet period that each Reset call pushes back, with a second timer that
 * caps how long resets can postpone it. Both timers are one-shot and are re-armed together after
 * every firing. Unless trackUpdates is false, the action runs only if Reset was called since it
 * last ran.
 */
namespace FileStore;

public sealed class StoreTimer : IStoreTimer, IDisposable
{
    private readonly Action timedAction;
    private readonly long resetDelay;
    private readonly long maxResetDelay;
    /// <summary>
    /// Defaults to true for the three-argument constructor, so that constructor only fires after
    /// updates.
    /// </summary>
    private readonly bool trackUpdates = true;
    
    private Timer? regularResetTimer;
    private Timer? maxResetTimer;
    private AutoResetEvent? regularResetEvent;
    private AutoResetEvent? maxResetEvent;
    private bool hasUpdatedSinceAction = false;

    public StoreTimer(Action action, TimeSpan resetDelay, TimeSpan maxResetDelay)
    {
        this.resetDelay = (long)resetDelay.TotalMilliseconds;
        this.maxResetDelay = (long)maxResetDelay.TotalMilliseconds;
        timedAction = action ?? throw new ArgumentNullException(nameof(action));

        regularResetEvent = new AutoResetEvent(false);
        maxResetEvent = new AutoResetEvent(false);

        // Both timers use Timeout.Infinite as the period, so each fires once until Change re-arms
        // it.
        regularResetTimer = new Timer(TriggerAction, regularResetEvent, this.resetDelay, Timeout.Infinite);
        maxResetTimer = new Timer(TriggerAction, maxResetEvent, this.maxResetDelay, Timeout.Infinite);
    }
    
    public StoreTimer(Action action, TimeSpan resetDelay, TimeSpan maxResetDelay, bool trackUpdates)
    {
        this.resetDelay = (long)resetDelay.TotalMilliseconds;
        this.maxResetDelay = (long)maxResetDelay.TotalMilliseconds;
        timedAction = action ?? throw new ArgumentNullException(nameof(action));

        regularResetEvent = new AutoResetEvent(false);
        maxResetEvent = new AutoResetEvent(false);

        regularResetTimer = new Timer(TriggerAction, regularResetEvent, this.resetDelay, Timeout.Infinite);
        maxResetTimer = new Timer(TriggerAction, maxResetEvent, this.maxResetDelay, Timeout.Infinite);
        this.trackUpdates = trackUpdates;
    }

    /// <summary>
    /// Only the regular timer is pushed back here. With resetDelay 2 s and maxResetDelay 10 s,
    /// calling Reset every second keeps deferring the regular timer, but the max timer still fires
    /// at 10 s.
    /// </summary>
    public void Reset()
    {
        regularResetTimer?.Change(resetDelay, Timeout.Infinite);
        hasUpdatedSinceAction = true;
    }

    public void Dispose()
    {
        var timerDisposal = regularResetTimer;
        regularResetTimer = null;

        timerDisposal?.Dispose();

        var maxTimerDisposal = maxResetTimer;
        maxResetTimer = null;

        maxTimerDisposal?.Dispose();

        var eventDisposal = regularResetEvent;
        regularResetEvent = null;

        eventDisposal?.Dispose();

        var maxEventDisposal = maxResetEvent;
        maxResetEvent = null;

        maxEventDisposal?.Dispose();
    }

    /// <summary>
    /// Either timer can run this callback. After the action, both timers restart, so the next
    /// deadline is measured from this point.
    /// </summary>
    private void TriggerAction(object? state)
    {
        if (hasUpdatedSinceAction | !trackUpdates)
        {
            hasUpdatedSinceAction = false;
            timedAction();
        }

        // Once Dispose has nulled the timers, these calls do nothing, so a callback already in
        // progress cannot re-arm a disposed timer.
        maxResetTimer?.Change(maxResetDelay, Timeout.Infinite);
        regularResetTimer?.Change(resetDelay, Timeout.Infinite);
    }
}
