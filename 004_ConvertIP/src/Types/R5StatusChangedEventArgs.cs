/*
 * Generic event payload carrying a status before and after a change; the constructor fills both.
 */
using System;

namespace ConvertIP.Types;

public class R5StatusChangedEventArgs<T> : EventArgs
{
    public R5StatusChangedEventArgs(T previousStatus, T status)
    {
        PreviousStatus = previousStatus;
        Status = status;
    }

    public T PreviousStatus { get; init; }
    public T Status { get; init; }
}
