namespace SignalR.Events
{
    /// <summary>
    /// What happened to a published value. Each name has its own value, so clients see the
    /// name the source used.
    /// </summary>
    public enum DataOperation
    {
        Update = 0,
        Create,
        Add,
        UpdateOrAdd,
        Updated,
        Change,
        Changed,
        Modify,
        Set,
        Delete,
        Remove,
        Clear,
        ApplyChanges,
        Ping,
        UPDATE,
        DELETE,
        OBJECT_REMOVED,
    }
}
