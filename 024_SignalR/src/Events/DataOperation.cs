namespace SignalR.Events
{
    /// <summary>
    /// What happened to a published value. The upper-case and the removal names are other
    /// spellings of one operation: a listener that tests for Delete also sees Remove.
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
        Clear,
        ApplyChanges,
        Ping,

        UPDATE = Update,
        Remove = Delete,
        DELETE = Delete,
        OBJECT_REMOVED = Delete,
    }
}
