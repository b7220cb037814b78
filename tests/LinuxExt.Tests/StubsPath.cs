using System.Reflection;
using System.Runtime.CompilerServices;

namespace LinuxExt.Tests;

/// <summary>
/// Puts stubs/bin first on this test process's PATH before any test runs, so that the host
/// commands the providers start (timedatectl, systemctl ...) are the stand-ins, never the
/// machine's own; their log and state go to a fresh temporary folder.
/// </summary>
internal static class StubsPath
{
    [ModuleInitializer]
    internal static void Initialize()
    {
        var stubsBin = typeof(StubsPath).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "StubsBin").Value;
        var stubsState = Directory.CreateTempSubdirectory("linuxext-tests-stubs").FullName;
        Environment.SetEnvironmentVariable("PATH", stubsBin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("STUBS_STATE_DIR", stubsState);
        Environment.SetEnvironmentVariable("STUBS_LOG", Path.Combine(stubsState, "stubs-bin.log"));
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(stubsState, true);
    }
}
