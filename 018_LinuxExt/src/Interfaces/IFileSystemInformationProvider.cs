namespace LinuxExt.Interfaces;

/// <summary>
/// Information about the device file system.
/// </summary>
public interface IFileSystemInformationProvider
{
    bool IsFilesystemEncrypted { get; }
}
