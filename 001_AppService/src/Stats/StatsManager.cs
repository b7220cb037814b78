/*
 * Publishes periodic memory and CPU statistics as internal data-change signals. Initialization
 * points the CPU provider at the current process and starts a one-minute timer. Each tick samples
 * the CPU provider, the system memory provider, the GC heap and the process working set, then
 * emits seven updated values in MiB or percent, each paired with the value from the previous tick.
 * Those previous values are kept in fields and only ever written by the timer handler.
 */
using AppService.Managers;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using System.Diagnostics;
using System.Timers;
using DataOperation = SignalR.Events.DataOperation;
using OperationOutcome = InternalTypes.Device.OperationOutcome;
using Timer = System.Timers.Timer;

namespace AppService.Stats;

public class StatsManager : ManagerSyncBase<StatsData, OperationOutcome>, IStatsManager
{
    private readonly ICPUUsageProvider cpuUsageProvider;
    private readonly IMemoryUsageProvider memoryUsageProvider;

    /// <summary>
    /// These hold the rounded values from the previous tick and are sent as the old value of each
    /// change. They are 0 before the first tick.
    /// </summary>
    private double oldManagedMemory = 0;
    private double oldProcessMemory = 0;
    private double oldTotalMemory = 0;
    private double oldUsedMemory = 0;
    private double oldAvailableMemory = 0;

    private double oldUsedCpu = 0;
    private double oldProcessCpu = 0;

    public StatsManager(ILoggerFactory loggerFactory, ICPUUsageProvider cpuUsageProvider, IMemoryUsageProvider memoryUsageProvider) : base(loggerFactory) 
    {
        this.cpuUsageProvider = cpuUsageProvider;
        this.memoryUsageProvider = memoryUsageProvider;
    }

    protected override string ManagerTag => "[Stats]";
    /// <summary>
    /// Repeated calls after the first start no second timer. Both paths return the same outcome.
    /// </summary>
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        var parentUnavailableWarning = OperationOutcome.AuthorizationClientParentSourceUnavailableWarning;

        if(InitDone)
        {
            return Task.FromResult(parentUnavailableWarning);
        }

        InitDone = true;

        var currentProcess = Process.GetCurrentProcess();
        var processStartTime = Stopwatch.StartNew();
        // Process ID and name are set before the timer exists, so every Update call also samples
        // this process.
        cpuUsageProvider.ProcessID = currentProcess.Id;
        cpuUsageProvider.ProcessName = currentProcess.ProcessName;

        // The first sample arrives after one minute. Its CPU values are 0 because the provider has
        // no baseline yet, so real CPU figures appear from the second tick.
        var timer = new Timer(TimeSpan.FromMinutes(1));
        timer.Elapsed += (sender, e) =>
        {
            // Refresh is needed because Process caches its values and WorkingSet64 would otherwise
            // stay at the first reading.
            currentProcess.Refresh();
            cpuUsageProvider.Update();

            var rawManagedMemory = GC.GetTotalMemory(false);
            var rawProcessMemory = currentProcess.WorkingSet64;

            var (totalMemory, usedMemory) = memoryUsageProvider.RetrieveUsedSystemMemory();
            var availableMemory = totalMemory - usedMemory;

            var cpuUsed = cpuUsageProvider.TotalCPUUsage;
            var cpuProcess = cpuUsageProvider.ProcessCPUUsage;

            // Bytes are divided by 1_048_576 to give MiB. For example, 52_428_800 bytes becomes
            // 50.0.
            SignalInternalDataChanged(this, DataOperation.Updated, Math.Round(rawManagedMemory / 1_048_576f, 2), oldManagedMemory, "internal.stats.memory.managed.used");
            SignalInternalDataChanged(this, DataOperation.Updated, Math.Round(rawProcessMemory / 1_048_576f, 2), oldProcessMemory, "internal.stats.memory.process.used");
            // System memory arrives in kB, so dividing by 1_024 gives MiB. For example, 8_000_000
            // kB becomes 7812.5.
            SignalInternalDataChanged(this, DataOperation.Updated, Math.Round(totalMemory / 1_024f, 2), oldTotalMemory, "internal.stats.memory.system.total");
            SignalInternalDataChanged(this, DataOperation.Updated, Math.Round(usedMemory / 1_024f, 2), oldUsedMemory, "internal.stats.memory.system.used");
            SignalInternalDataChanged(this, DataOperation.Updated, Math.Round(availableMemory / 1_024f, 2), oldAvailableMemory, "internal.stats.memory.system.available");
            SignalInternalDataChanged(this, DataOperation.Updated, cpuUsed, oldUsedCpu, "internal.stats.cpu.system.used");
            SignalInternalDataChanged(this, DataOperation.Updated, cpuProcess, oldProcessCpu, "internal.stats.cpu.process.used");

            // The old values are stored only after signalling, so the next tick reports these as
            // the previous values. They use the same rounding as the values that were sent.
            oldManagedMemory = Math.Round(rawManagedMemory / 1_048_576f, 2);
            oldProcessMemory = Math.Round(rawProcessMemory / 1_048_576f, 2);
            oldTotalMemory = Math.Round(totalMemory / 1_024f, 2);
            oldUsedMemory = Math.Round(usedMemory / 1_024f, 2);
            oldAvailableMemory = Math.Round(availableMemory / 1_024f, 2);
            oldUsedCpu = cpuUsed;
            oldProcessCpu = cpuProcess;
        };

        timer.Start();

        return Task.FromResult(parentUnavailableWarning);
    }

    /// <summary>
    /// Supplies an empty StatsData as the base object for the manager.
    /// </summary>
    protected override StatsData InitBaseObject()
    {
        return new StatsData();
    }
}
