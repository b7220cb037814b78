namespace AppService.Stats;

public interface IMemoryUsageProvider
{
    /// <summary>
    ///     Gets the used system memory.
    /// </summary>
    /// <returns>The total memory and the current used memory.</returns>
    (long totalMemory, long usedMemory) RetrieveUsedSystemMemory();
}
