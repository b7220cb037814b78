namespace LinuxExt.Interfaces
{
    /// <summary>
    /// Starts and inspects host processes.
    /// </summary>
    public interface ILinuxProcessControlProvider
    {
        /// <summary>
        /// Runs a process; returns its exit code in Wait mode, otherwise 0 once it started (1 when
        /// it could not start).
        /// </summary>
        int Execute(string processPath, string args, ProcessStartType startType = ProcessStartType.Launch, string? argsToLog = null);

        /// <summary>
        /// Same as the other overload; in Wait mode the standard output, and the standard error when
        /// redirectError is set, are handed back.
        /// </summary>
        int Execute(string processPath, string args, ProcessStartType startType, out string standardOutput, bool redirectError, out string standardError, string? argsToLog = null);

        /// <summary>
        /// The id of the one process whose ps line contains the name, or null.
        /// </summary>
        int? GetProcessIdFromName(string processName);

        bool IsRunning(string processNameToVerify);

        bool IsRunning(int pid);

        /// <summary>
        /// The id of a process with exactly this name, or 0.
        /// </summary>
        int GetProcessId(string processNameToVerify);

        void Kill(int processId);

        void Kill(string processName);
    }
}
