namespace LinuxExt.FileOperation;

/// <summary>
/// File system access behind interfaces, so that callers can be tested without the host's files.
/// </summary>
public interface IFileSystemOperationProvider
{
    IFileOperations File { get; }

    IDirectoryOperations Directory { get; }

    IOperatingSystemInformation OperatingSystem { get; }
}

/// <summary>
/// The System.IO.File operations in use.
/// </summary>
public interface IFileOperations
{
    bool Exists(string path);

    string ReadAllText(string path);

    void WriteAllText(string path, string contents);

    string[] ReadAllLines(string path);

    void WriteAllLines(string path, string[] contents);

    byte[] ReadAllBytes(string path);

    void WriteAllBytes(string path, byte[] bytes);

    void Copy(string sourceFileName, string destFileName, bool overwrite = false);

    void Delete(string path);

    /// <summary>
    /// Creates or truncates the file, and closes it.
    /// </summary>
    void Create(string path);
}

/// <summary>
/// The System.IO.Directory operations in use.
/// </summary>
public interface IDirectoryOperations
{
    bool Exists(string path);

    void CreateDirectory(string path);

    IEnumerable<string> EnumerateFiles(string path);

    string GetCurrentDirectory();
}

/// <summary>
/// The platform the program runs on.
/// </summary>
public interface IOperatingSystemInformation
{
    bool IsOsPlatformLinux();

    bool IsOsPlatformWindows();
}
