namespace AppService.Stats;

public interface ICPUUsageProvider
{
    /// <summary>
    ///     Sets the process ID the provider will use to gather process CPU statistics.
    /// </summary>
    int? ProcessID { set; }

    /// <summary>
    ///     Sets the process name the provider will use to gather process CPU statistics.
    ///     If multiple processes use the same name, the first one to be found is used.
    /// </summary>
    string ProcessName { set; }

    /// <summary>
    ///     Retrieves the total CPU usage from the last update in percent.
    /// </summary>
    double TotalCPUUsage { get; }

    /// <summary>
    ///     Retrieves the process CPU usage from the last update in percent.
    /// </summary>
    double ProcessCPUUsage { get; }

    /// <summary>
    ///     Retrieves new CPU statistics.
    /// </summary>
    void Update();
}
