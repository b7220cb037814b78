using FrameworkExt;

namespace SignalR.Events
{
    /// <summary>
    /// A source of values published to every SignalR client. The payload is a value whose type
    /// carries a SignalRPublicName, or a (key, value) tuple.
    /// </summary>
    public interface IPublicDataEventSource
    {
        event EventHandler<EventArgs<(DataOperation, object)>> PublicDataChanged;
    }
}
