namespace LinuxExt.Interfaces;

/// <summary>
/// Reads and sets the host name.
/// </summary>
public interface ILinuxHostnameProvider
{
    string CurrentHostname { get; }

    /// <summary>
    /// Sets the host name; false when the name holds other characters than letters, digits, '-'
    /// and '.'.
    /// </summary>
    bool SetHostname(string newHostname);
}
