/*
 * Checks how TimeSettingsManager applies NTP settings, with NSubstitute objects for the file
 * store, R5 status, mapper, converter and both time providers. CreateManagerAsync builds and
 * initializes a manager over an empty TimeSettingsData and shares the two provider fields with the
 * tests, so each test can set what the host calls return and then verify which of them the manager
 * made. The free-running case checks that NTP is stopped and the clock is set; the theory checks
 * that bad settings come back with an error before any NTP server list is pushed or NTP is
 * enabled.
 */
using AutoMapper;
using ConvertIP;
using FileStore;
using InternalTypes.Device;
using LinuxExt.Interfaces;
using LinuxExt.Types;
using Microsoft.Extensions.Logging;
using NSubstitute;
using Xunit;

namespace AppService.TimeSettings.Tests;

public class TimeSettingsManagerTests
{
    /// <summary>
    /// xUnit creates a new instance of this class for each test, so these providers and the calls
    /// they record start fresh in every test and are the same objects CreateManagerAsync hands to
    /// the manager.
    /// </summary>
    private readonly INtpTimeProvider ntpTimeProvider = Substitute.For<INtpTimeProvider>();
    private readonly IBasicTimeProvider basicTimeProvider = Substitute.For<IBasicTimeProvider>();

    [Fact]
    public async Task SetNtpSettings_FreeRunning_StopsNtpAndSetsTheClock()
    {
        using var manager = await CreateManagerAsync();
        var time = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
        // Without this setup NSubstitute would return false, the default for bool, so the manager
        // would see the host refuse the clock change.
        basicTimeProvider.ChangeTime(time).Returns(true);

        var result = await manager.SetNtpSettings(new DeviceTimeSettings { Method = DeviceTimeMethod.FreeRunning }, time);

        Assert.Equal(OperationOutcome.Success, result);
        ntpTimeProvider.Received(1).DisableNtp();
        basicTimeProvider.Received(1).ChangeTime(time);
        // The chosen method must also be visible through NtpSettings afterwards, not only pushed
        // to the host.
        Assert.Equal(DeviceTimeMethod.FreeRunning, manager.NtpSettings.Method);
    }

    /// <summary>
    /// Each row pairs a settings shape with the outcome the manager is expected to return: an
    /// undefined method, a server list holding only whitespace, and a list with one entry the
    /// manager refuses as an argument.
    /// </summary>
    [Theory]
    [InlineData(DeviceTimeMethod.Unknown, new[] { "pool.ntp.org" }, OperationOutcome.TimeMethodNotDefined)]
    [InlineData(DeviceTimeMethod.NTP, new[] { " " }, OperationOutcome.MissingNtpServerList)]
    [InlineData(DeviceTimeMethod.NTP, new[] { "pool.ntp.org", "bad server;" }, OperationOutcome.InvalidArgument)]
    public async Task SetNtpSettings_InvalidSettings_AreRefusedBeforeTheHostIsTouched(DeviceTimeMethod method, string[] servers, OperationOutcome expected)
    {
        using var manager = await CreateManagerAsync();
        // Initialization may already have called the NTP provider, so its recorded calls are
        // cleared and only calls made by SetNtpSettings count in the DidNotReceive checks.
        ntpTimeProvider.ClearReceivedCalls();

        var result = await manager.SetNtpSettings(new DeviceTimeSettings { Method = method, NtpServers = servers.ToList() }, DateTime.UtcNow);

        Assert.Equal(expected, result);
        ntpTimeProvider.DidNotReceive().UpdateNtpServers(Arg.Any<List<string>>());
        ntpTimeProvider.DidNotReceive().EnableNtp();
    }

    private async Task<TimeSettingsManager> CreateManagerAsync()
    {
        var fileStoreFactory = Substitute.For<IFileStoreFactory>();
        var fileStore = Substitute.For<IFileStore<TimeSettingsData>>();
        fileStore.Value.Returns(new TimeSettingsData());
        // ReturnsForAnyArgs makes the factory hand out this store whatever file name and interval
        // the manager asks for.
        fileStoreFactory.Create<TimeSettingsData>(Arg.Any<string>(), Arg.Any<TimeSpan>()).ReturnsForAnyArgs(fileStore);
        var r5StatusProvider = Substitute.For<IR5StatusProvider>();
        // An empty PTP status and an empty NTP server list give the manager a neutral host state
        // to read while it initializes.
        r5StatusProvider.CurrentPtpStatus.Returns(new ConvertIP.Types.PtpStatus());
        ntpTimeProvider.GetTimeSettingsServers().Returns(new List<string>());
        // LinuxError.None is what the manager gets back for any server list, so a refused update
        // in the theory can only come from its own checks.
        ntpTimeProvider.UpdateNtpServers(Arg.Any<List<string>>()).Returns(LinuxError.None);

        var manager = new TimeSettingsManager(LoggerFactory.Create(_ => { }), fileStoreFactory, Substitute.For<IMapper>(),
            Substitute.For<IConvertIP>(), r5StatusProvider, basicTimeProvider, ntpTimeProvider);
        // The manager is initialized before it is returned, so every test starts from a manager
        // that has loaded its stored settings.
        await manager.InitializeManagerAsync();
        return manager;
    }
}
