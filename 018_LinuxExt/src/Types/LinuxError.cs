namespace LinuxExt.Types;

/// <summary>
/// Result of a host operation. LinuxOk is another name for None.
/// </summary>
public enum LinuxError
{
    None = 0,
    LinuxOk = None,
    Failure,
    Empty,
    NotDefined,
}
