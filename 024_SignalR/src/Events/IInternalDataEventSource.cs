using FrameworkExt;

namespace SignalR.Events
{
    /// <summary>
    /// A source of internal values, published only to the vital-signs clients.
    /// </summary>
    public interface IInternalDataEventSource
    {
        event EventHandler<EventArgs<(DataOperation, object)>> InternalDataChanged;
    }
}
