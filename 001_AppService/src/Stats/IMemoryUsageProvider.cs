namespace AppService.Stats;

public interface IMemoryUsageProvider
{
    /// <summary>
    ///     Gets the used system memory.
    /// </summary>
    /// <returns>The current used memory and total memory.</returns>
    (long usedMemory, long totalMemory) RetrieveUsedSystemMemory();
}
