/*
 * Implements the file system interfaces by passing each call straight to System.IO.File,
 * System.IO.Directory and RuntimeInformation. One instance serves as its own File, Directory and
 * OperatingSystem view, so callers reach every operation through one object that holds no state.
 */
using System.Runtime.InteropServices;

namespace LinuxExt.FileOperation;

/// <summary>
/// <see cref="IFileSystemOperationProvider"/> over System.IO and the runtime's platform check.
/// </summary>
public class BasicFileSystemOperationProvider : IFileSystemOperationProvider, IFileOperations, IDirectoryOperations, IOperatingSystemInformation
{
    /// <summary>
    /// Each of the three views returns this same instance, seen through the matching interface.
    /// </summary>
    public IFileOperations File => this;

    public IDirectoryOperations Directory => this;

    public IOperatingSystemInformation OperatingSystem => this;

    /// <summary>
    /// Implemented explicitly because both IFileOperations and IDirectoryOperations declare
    /// Exists(string); the File view checks for a file, the Directory view for a directory.
    /// </summary>
    bool IFileOperations.Exists(string path) => System.IO.File.Exists(path);

    public string ReadAllText(string path) => System.IO.File.ReadAllText(path);

    public void WriteAllText(string path, string contents) => System.IO.File.WriteAllText(path, contents);

    public string[] ReadAllLines(string path) => System.IO.File.ReadAllLines(path);

    public void WriteAllLines(string path, string[] contents) => System.IO.File.WriteAllLines(path, contents);

    public byte[] ReadAllBytes(string path) => System.IO.File.ReadAllBytes(path);

    public void WriteAllBytes(string path, byte[] bytes) => System.IO.File.WriteAllBytes(path, bytes);

    public void Copy(string sourceFileName, string destFileName, bool overwrite = false) => System.IO.File.Copy(sourceFileName, destFileName, overwrite);

    public void Delete(string path) => System.IO.File.Delete(path);

    /// <summary>
    /// File.Create returns an open stream; disposing it at once closes the file, so the caller is
    /// left with an empty, closed file.
    /// </summary>
    public void Create(string path) => System.IO.File.Create(path).Dispose();

    bool IDirectoryOperations.Exists(string path) => System.IO.Directory.Exists(path);

    public void CreateDirectory(string path) => System.IO.Directory.CreateDirectory(path);

    public IEnumerable<string> EnumerateFiles(string path) => System.IO.Directory.EnumerateFiles(path);

    public string GetCurrentDirectory() => System.IO.Directory.GetCurrentDirectory();

    public bool IsOsPlatformLinux() => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

    public bool IsOsPlatformWindows() => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
}
