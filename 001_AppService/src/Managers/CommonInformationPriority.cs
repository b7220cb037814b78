namespace AppService.Managers;

/// <summary>
///     The priority setting for the Common Information dispatcher.
/// </summary>
public enum CommonInformationPriority
{
    /// <summary>
    /// Declaration order sets the dispatch priority, so Initialization comes before NetworkChange.
    /// </summary>
    Initialization,

    NetworkChange,
}
