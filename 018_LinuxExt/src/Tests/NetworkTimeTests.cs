/*
 * Exercises NtpTimeProvider with the real TimesyncdConfigOperations and
 * LinuxProcessControlProvider, and fakes only the file-system reads of
 * /etc/systemd/timesyncd.conf. The constructor prepares a console logger factory and that
 * substitute. Each test then builds a fresh provider from them and checks a returned LinuxError or
 * the tuple from GetTimeStatusData. Tests that switch or query the time service rely on system
 * commands, so they skip off Linux. The two server-list Facts and the parsing theory run on every
 * platform.
 */
using LinuxExt.FileOperation;
using LinuxExt.FilePath;
using LinuxExt.Interfaces;
using LinuxExt.Providers;
using LinuxExt.Types;
using Microsoft.Extensions.Logging;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace LinuxExt.Tests;
/// <summary>
/// Most of these tests run the real LinuxProcessControlProvider, which on Linux starts the
/// timedatectl and systemctl stand-ins of stubs/bin (put first on PATH by StubsPath). Those are
/// skipped on other platforms, and only the timesyncd.conf file access is mocked.
/// </summary>
public class NetworkTimeTests
{
    /// <summary>
    /// Console logging lets provider and process messages appear in the test output.
    /// </summary>
    private readonly ILoggerFactory loggerFactory;
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test starts from the substitute
    /// configured in the constructor. TestIrregularNtpSettings reconfigures it for itself only.
    /// </summary>
    private readonly IFileSystemOperationProvider fileSystemOperationProviderMock;

    public NetworkTimeTests()
    {
        loggerFactory = LoggerFactory.Create(builder =>
        {
            builder.AddConsole();
        });

        // Mock FileSystemOperationProvider
        var fileSystemOperationProviderMock = Substitute.For<IFileSystemOperationProvider>();
        // This is configured for this exact path only; Exists on any other path returns the
        // substitute default, false.
        _ = fileSystemOperationProviderMock.File.Exists("/etc/systemd/timesyncd.conf").Returns(true);
        // Every test reads NetworkTimeTestData.DefaultTimeSyncdContent through this path unless it
        // overrides ReadAllText itself.
        _ = fileSystemOperationProviderMock.File.ReadAllText("/etc/systemd/timesyncd.conf").Returns(NetworkTimeTestData.DefaultTimeSyncdContent);

        // The local shadows the field's name, so this. is needed to store it.
        this.fileSystemOperationProviderMock = fileSystemOperationProviderMock;
    }

    [SkippableFact]
    public void TestEnableNTP()
    {
        // Skipped off Linux because switching the sync mode runs system commands through
        // LinuxProcessControlProvider.
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        // Only the last of the four dependencies is a substitute; the process runner and timesyncd
        // parser are real.
        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);

        // Switching to NTP must report LinuxError.None; TestDisableNTP checks the opposite switch
        // to FreeRunning.
        var err = target.SetNtp(TimeRunningMethod.NTP);
        Assert.Equal(LinuxError.None, err);
    }

    [SkippableFact]
    public void TestDisableNTP()
    {
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);
        var err = target.SetNtp(TimeRunningMethod.FreeRunning);
        Assert.Equal(LinuxError.None, err);
    }

    /// <summary>
    /// A plain Fact with no skip, so UpdateNtpServers with four well-formed names must return
    /// LinuxError.None on any platform with the mocked file. Nothing checks what is written.
    /// </summary>
    [Fact]
    public void TestWriteServers()
    {
        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);

        var servers = new List<string>(new[] { "www.time.matrox.com", "www.test.com", "www.test2.com", "www.matrox2.com" });
        var err = target.UpdateNtpServers(servers);
        Assert.Equal(LinuxError.None, err);
    }

    [Fact]
    public void TestEmptyWriteServer()
    {
        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);

        // The list holds one empty and two whitespace-only names. Expecting LinuxError.Empty means
        // blanks count as absent, and a list with no usable name is rejected.
        var servers = new List<string>(new[] { string.Empty, " ", "  " });

        var err = target.UpdateNtpServers(servers);
        Assert.Equal(LinuxError.Empty, err);
    }

    [SkippableFact]
    public void TestDisableServersNtpEnabled()
    {
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);
        // The update's result is ignored; only EnableNtp, run after the server list is replaced,
        // is checked.
        target.UpdateNtpServers(new List<string>(new[] { "time.matrox.com", "time.google.com" }));
        var err = target.EnableNtp();

        Assert.Equal(LinuxError.None, err);
    }

    [SkippableFact]
    public void TestDisableServersNtpDisabled()
    {
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);
        // Disabling is checked on its own, with the server list from the default file content.
        var err = target.DisableNtp();

        Assert.Equal(LinuxError.None, err);
    }

    [SkippableFact]
    public void TestTimeMethod()
    {
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);

        // This reads the time status from timedatectl, not from the mocked file.
        var (method, _, _, _) = target.GetTimeStatusData();
        // Any method other than Unknown passes.
        Assert.NotEqual(TimeRunningMethod.Unknown, method);
    }

    [SkippableFact]
    public void TestActiveServerNTPEnabled()
    {
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);

        // The result is discarded; the test checks only the state reported afterwards.
        _ = target.EnableNtp();
        var (method, _, server, _) = target.GetTimeStatusData();
        Assert.Equal(TimeRunningMethod.NTP, method);
        // With NTP on, the server value must not be null but may be empty.
        // TestActiveServerNTPDisabled instead requires it to be empty once NTP is off.
        Assert.NotNull(server);
    }

    [SkippableFact]
    public void TestActiveServerNTPDisabled()
    {
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);

        _ = target.DisableNtp();
        var (method, _, server, _) = target.GetTimeStatusData();
        Assert.Equal(TimeRunningMethod.FreeRunning, method);
        // Free running must report an empty server string, not null and not a name.
        Assert.Empty(server);
    }

    [SkippableFact]
    public void TestActiveServerChanged()
    {
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);

        // Servers are updated before NTP is enabled, so the status is read with the new list in
        // place. The final update puts the same two names back in the reverse order.
        _ = target.UpdateNtpServers(new List<string>(new[] { "time.matrox.com", "time.google.com" }));
        _ = target.EnableNtp();

        var (method, _, server, _) = target.GetTimeStatusData();
        Assert.Equal(TimeRunningMethod.NTP, method);
        Assert.NotNull(server);

        // undo changes files.
        _ = target.UpdateNtpServers(new List<string>(new[] { "time.google.com", "time.matrox.com" }));
    }

    [SkippableFact]
    public void TestCurrentTime()
    {
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);

        var (_, time, _, _) = target.GetTimeStatusData();

        // Any time other than DateTime.MinValue passes.
        Assert.NotEqual(DateTime.MinValue, time);
    }

    [SkippableFact]
    public void TestNtpSync()
    {
        Skip.IfNot(RuntimeInformation.IsOSPlatform(OSPlatform.Linux));

        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory),
            new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>()),
            fileSystemOperationProviderMock);

        _ = target.EnableNtp();
        var (method, _, _, synced) = target.GetTimeStatusData();
        Assert.Equal(TimeRunningMethod.NTP, method);
        // The clock must report synchronised right after EnableNtp, with no waiting or retry.
        Assert.True(synced);
    }

    /// <summary>
    /// Five forms of the NTP line: plain, with an inline #comment, commented out with #, both of
    /// those, and commented out next to a filled FallbackNTP line. When omitted, fallBack is an
    /// empty FallbackNTP= entry.
    /// </summary>
    [SkippableTheory]
    [InlineData("NTP=time.matrox.com time2.google.com time3.google.com")]
    [InlineData("NTP=time.matrox.com time2.google.com time3.google.com #test")]
    [InlineData("#NTP=time.matrox.com time2.google.com time3.google.com")]
    [InlineData("#NTP=time.matrox.com time2.google.com time3.google.com #test")]
    [InlineData("#NTP=time.matrox.com time2.google.com time3.google.com #test", "FallbackNTP=time4.google.com")]
    public void TestIrregularNtpSettings(string ntpServers, string fallBack = "FallbackNTP=")
    {
        var fileContent = NetworkTimeTestData.GetContentWithServerListString(ntpServers, fallBack);
        // ReturnsForAnyArgs ignores the string.Empty argument, so every ReadAllText call in this
        // test, timesyncd.conf included, returns fileContent.
        _ = fileSystemOperationProviderMock.File.ReadAllText(string.Empty).ReturnsForAnyArgs(fileContent);

        var timesyncdConfigOperations = new TimesyncdConfigOperations(loggerFactory.CreateLogger<TimesyncdConfigOperations>());
        var target = new NtpTimeProvider(loggerFactory.CreateLogger<NtpTimeProvider>(), new LinuxProcessControlProvider(loggerFactory), timesyncdConfigOperations, fileSystemOperationProviderMock);

        // No Skip call here, so the server-list parsing runs on every platform.
        var servers = target.GetTimeSettingsServers();

        // Traced for the case ending in "#test": the three names give Count 3, so "#test" must not
        // become a fourth entry. A line starting with # must still yield its servers.
        Assert.True(servers.Count > 0);
        Assert.True(servers.Count < 4);
        // Indices 0 and 1 are fixed to the first two NTP names, so in the last case the
        // FallbackNTP name must not come ahead of them.
        Assert.Equal("time.matrox.com", servers[0]);
        Assert.Equal("time2.google.com", servers[1]);
    }
}
