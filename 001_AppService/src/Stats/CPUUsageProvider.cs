/*
 * Computes system-wide and per-process CPU usage percentages from the Linux /proc tick counters.
 * Update reads /proc/stat, and /proc/<pid>/stat when ProcessID is set, then divides each counter's
 * growth by the growth in total ticks since the previous successful read. The last counters are
 * kept in fields between calls, so Update must be called repeatedly: the first call only records a
 * baseline and reports 0. Read or parse failures are logged and leave both the baseline and the
 * reported value unchanged for that part.
 */
using Microsoft.Extensions.Logging;

namespace AppService.Stats;

public class CPUUsageProvider : ICPUUsageProvider
{
    private readonly ILogger logger;

    /// <summary>
    /// Cumulative counters from the last successful /proc/stat read. Zero means no baseline exists
    /// yet, and Update then reports 0 total usage.
    /// </summary>
    private ulong lastBusyTicker;
    private ulong lastTotalTicker;

    private int? processID;
    private string processName;

    /// <summary>
    /// Process ticks from the last successful read. Zero means no process baseline, so process
    /// usage reports 0.
    /// </summary>
    private ulong lastProcessTickerTotal;

    public CPUUsageProvider(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger(GetType());
    }

    public int? ProcessID
    {
        get
        {
            return processID;
        }
        set
        {
            // The baseline is cleared only when the ID actually changes, so a delta is never taken
            // between ticks of two different processes.
            if(processID != value)
            {
                lastProcessTickerTotal = 0;
            }
            processID = value;
        }
    }

    /// <summary>
    /// When set, the second field of the process stat file must equal this name in parentheses, or
    /// the read is rejected.
    /// </summary>
    public string ProcessName
    {
        get
        {
            return processName;
        }
        set
        {
            processName = value;
        }
    }

    public double TotalCPUUsage { get; private set; }

    public double ProcessCPUUsage { get; private set; }

    /// <summary>
    /// Usage covers the interval since the previous call. Example: busy 1000→1300 and total
    /// 5000→6000 give 100 * 300 / 1000 = 30.0.
    /// </summary>
    public void Update()
    {
        float totalCpuUsage = 0;
        float processCpuUsage = 0;

        ulong currentBusyTicker = 0;
        ulong currentTotalTicker = 0;

        ulong currentProcessTickerTotal = 0;

        var validTotal = ReadCPUStatsFile(out currentBusyTicker, out currentTotalTicker);

        var validProcess = false;
        if(processID != null)
        {
            validProcess = ReadProcessStatsFile((int)processID, processName, out currentProcessTickerTotal);
        }

        // A baseline is needed on both sides, so the first call after start, or after failed
        // reads, leaves usage at 0.
        if(validTotal && lastBusyTicker != 0 && lastTotalTicker != 0)
        {
            // Total usage
            totalCpuUsage = 100.0f * (float)(currentBusyTicker - lastBusyTicker) / (float)(currentTotalTicker - lastTotalTicker);

            // Process usage
            if(validProcess && lastProcessTickerTotal != 0)
            {
                // Process ticks are divided by the same total delta, which sums all CPUs on the
                // aggregate line. Process 200→250 over a total delta of 1000 gives 5.0.
                processCpuUsage = 100.0f * (float)(currentProcessTickerTotal - lastProcessTickerTotal) / (float)(currentTotalTicker - lastTotalTicker);
            }
        }

        // Baselines advance only on valid reads. After a failure, the next delta spans the longer
        // interval since the last good read.
        if(validTotal)
        {
            lastBusyTicker = currentBusyTicker;
            lastTotalTicker = currentTotalTicker;
        }
        
        if(validProcess)
        {
            lastProcessTickerTotal = currentProcessTickerTotal;
        }

        // Rounded to two decimals; when no delta could be computed, 0 is published.
        TotalCPUUsage = Math.Round(totalCpuUsage, 2);
        ProcessCPUUsage = Math.Round(processCpuUsage, 2);
    }

    // Reads the CPU stats file and gets the values for the total usage
    private bool ReadCPUStatsFile(out ulong busyTicker, out ulong totalTicker)
    {
        busyTicker = 0;
        totalTicker = 0;

        try
        {
            var tickers = File.ReadAllLines("/proc/stat");

            if(tickers.Length == 0)
            {
                logger.LogWarning("/proc/stats is empty!");
                return false;
            }

            // The aggregate line starts with "cpu" and two spaces, so index 1 is an empty string
            // and the counters sit at indexes 2 to 9.
            var cpuLine = tickers[0].Split(' ');

            // Ten elements are needed: the "cpu" label, the empty element, and eight counters up
            // to steal.
            if(cpuLine.Length < 10 || cpuLine[0] != "cpu")
            {
                logger.LogWarning("Unable to parse cpu line in /proc/stat - not enough elements to split: {lines}", string.Join(Environment.NewLine, tickers[0]));
                return false;
            }

            bool parsedUser = ulong.TryParse(cpuLine[2], out var user);
            bool parsedNice = ulong.TryParse(cpuLine[3], out var nice);
            bool parsedSystem = ulong.TryParse(cpuLine[4], out var system);
            bool parsedIdle = ulong.TryParse(cpuLine[5], out var idle);
            bool parsedIOWait = ulong.TryParse(cpuLine[6], out var ioWait);
            bool parsedIRQ = ulong.TryParse(cpuLine[7], out var irq);
            bool parsedSoftIRQ = ulong.TryParse(cpuLine[8], out var softIRQ);
            bool parsedSteal = ulong.TryParse(cpuLine[9], out var steal);

            if(!parsedUser || !parsedNice || !parsedSystem || !parsedIdle || !parsedIOWait || !parsedIRQ || !parsedSoftIRQ || !parsedSteal)
            {
                logger.LogWarning("Unable to parse cpu line in /proc/stat - at least one element after 'cpu' isn't a ulong: {lines}", string.Join(Environment.NewLine, tickers[0]));
                return false;
            }

            // Busy time is every counted state except idle, and total adds idle back. Their ratio
            // is therefore the non-idle share.
            busyTicker = user + nice + system + ioWait + irq + softIRQ + steal;
            totalTicker = busyTicker + idle;

            return true;
        }
        catch(IOException e)
        {
            logger.LogWarning(e, "Unable to read /proc/stats to get CPU usage");
        }
        catch(System.Security.SecurityException e)
        {
            logger.LogWarning(e, "Unable to access /proc/stats to get CPU usage");
        }
        catch(OverflowException e)
        {
            logger.LogWarning(e, "CPU usage calculation overflowed");
        }

        return false;
    }

    // Reads the process stats file and gets the value for the process total usage
    private bool ReadProcessStatsFile(int processID, string processName, out ulong processTickerTotal)
    {
        // The output is zeroed first, so every failure path returns false together with 0.
        processTickerTotal = 0;
        try
        {
            var tickers = File.ReadAllLines(string.Format("/proc/{0}/stat", processID));

            if(tickers.Length == 0)
            {
                logger.LogWarning("/proc/{processID}/stats is empty!", processID);
                return false;
            }

            var processLine = tickers[0].Split(' ');

            // The length check reports only when no name is set or the name matches. A short line
            // with a wrong name falls through to the mismatch warning below.
            if(processLine.Length < 14 && (string.IsNullOrWhiteSpace(processName) || processLine[1] == "(" + processName + ")"))
            {
                logger.LogWarning("Unable to parse /proc/{processID}/stat - not enough elements to split: {lines}", processID, string.Join(Environment.NewLine, tickers[0]));
                return false;
            }

            // With name "dotnet", the second field must read "(dotnet)". Any other value makes the
            // read fail.
            if(!string.IsNullOrWhiteSpace(processName) && processLine[1] != "(" + processName + ")")
            {
                logger.LogWarning("Unable to parse /proc/{processID}/stat - process ID {processID} and process name {processName} are not matching: {lines}", processID, processID, processName, string.Join(Environment.NewLine, tickers[0]));
                return false;
            }

            // Indexes 13 and 14 (0-based) are the process's user and system times in clock ticks.
            // These are the same units as the /proc/stat counters.
            bool parsedUTime = ulong.TryParse(processLine[13], out var utime);
            bool parsedSTime = ulong.TryParse(processLine[14], out var stime);

            if(!parsedUTime || !parsedSTime)
            {
                logger.LogWarning("Unable to parse /proc/{processID}/stat - either element 13 or 14 (0-based) isn't a ulong: {lines}", processID, string.Join(Environment.NewLine, tickers[0]));
                return false;
            }

            // User and system time are summed so the process figure matches the busy-versus-total
            // ratio used for the whole system.
            processTickerTotal = utime + stime;

            return true;
        }
        catch (IOException e)
        {
            logger.LogWarning(e, "Unable to read /proc/{processID}/stats to get CPU usage", processID);
        }
        catch (System.Security.SecurityException e)
        {
            logger.LogWarning(e, "Unable to access /proc/{processID}/stats to get CPU usage", processID);
        }
        catch (OverflowException e)
        {
            logger.LogWarning(e, "Process {processID} CPU usage calculation overflowed", processID);
        }

        return false;
    }
}
