namespace FrameworkExt;

/// <summary>
/// Event data carrying one value of type <typeparamref name="T"/>.
/// </summary>
public class EventArgs<T> : EventArgs
{
    public EventArgs(T value)
    {
        Value = value;
    }

    /// <summary>
    /// The value the event reports.
    /// </summary>
    public T Value { get; }
}
