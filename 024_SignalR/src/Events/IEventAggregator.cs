namespace SignalR.Events
{
    /// <summary>
    /// Aggregates data events for the OSD; its callers only hand it on.
    /// </summary>
    public interface IEventAggregator
    {
    }
}
