/*
 * Reads /proc/meminfo and returns total memory and used memory in kB. Used is computed as MemTotal
 * minus MemAvailable.
 */
using Microsoft.Extensions.Logging;

namespace AppService.Stats;

public class MemoryUsageProvider : IMemoryUsageProvider
{
    private const string MemTotalPrefix = "MemTotal:";
    private const string MemAvailablePrefix = "MemAvailable:";

    private const string KBSuffix = "kB";

    private readonly ILogger logger;

    public MemoryUsageProvider(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger<MemoryUsageProvider>();
    }

    public (long totalMemory, long usedMemory) RetrieveUsedSystemMemory()
    {
        // The defaults stand when the file can't be read, giving (1, 1). A failed TryParse instead
        // sets its value to 0.
        long memTotal = 1;
        long memAvailable = 0;

        try
        {
            var meminfoLines = File.ReadAllLines("/proc/meminfo");

            foreach(var line in meminfoLines)
            {
                // The prefix and the "kB" suffix are stripped before parsing. "MemTotal:  8000000
                // kB" parses to 8000000.
                if (line.StartsWith(MemTotalPrefix))
                {
                    var value = line.Replace(MemTotalPrefix, string.Empty).Replace(KBSuffix, string.Empty).Trim();
                    long.TryParse(value, out memTotal);
                }
                else if(line.StartsWith(MemAvailablePrefix))
                {
                    var value = line.Replace(MemAvailablePrefix, string.Empty).Replace(KBSuffix, string.Empty).Trim();
                    long.TryParse(value, out memAvailable);

                    // The loop stops at MemAvailable, so MemTotal is only picked up if it appears
                    // earlier in the file.
                    break;
                }
            }
        }
        catch(Exception e)
        {
            logger.LogWarning(e, "Failed retrieving system memory usage");
        }


        // Example: MemTotal 8000000 and MemAvailable 3000000 give (8000000, 5000000).
        return (memTotal, memTotal - memAvailable);
    }
}
