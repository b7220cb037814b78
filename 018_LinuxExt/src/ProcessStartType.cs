namespace LinuxExt;

/// <summary>
/// How <see cref="Interfaces.ILinuxProcessControlProvider"/> starts a process. Only Wait waits
/// for the exit and captures the output; every other value starts the process and returns 0 once
/// it has started.
/// </summary>
public enum ProcessStartType
{
    Launch,
    Wait,
    OsShell,
    SeparateProcess,
    WithTimeout,
}
