using LinuxExt.Interfaces;
using LinuxExt.Providers;
using Microsoft.Extensions.Logging;
using NSubstitute;
using System;
using System.Threading;
using Xunit;
using Xunit.Sdk;

namespace LinuxExt.Tests;

public class RebootTests
{
    private readonly ILoggerFactory loggerFactory;

    public RebootTests()
    {
        loggerFactory = LoggerFactory.Create(builder =>
        {
            builder.AddConsole();
        });
    }

    [Fact]
    public void TestReboot()
    {
        var isReboot = false;
        var linuxProcessControlProvider = Substitute.For<ILinuxProcessControlProvider>();
        // WhenForAnyArgs ignores the placeholder arguments, so any Execute call counts as the
        // reboot.
        linuxProcessControlProvider
                .WhenForAnyArgs(x => x.Execute(string.Empty, string.Empty, ProcessStartType.Launch))
                .Do(x =>
                {
                    isReboot = true;
                });

        var rebootProvider = new RebootProvider(loggerFactory.CreateLogger<RebootProvider>(), linuxProcessControlProvider);

        // The reboot runs on a thread-pool task after the 1 ms delay, so the test waits for the
        // flag, up to 5 s on a busy machine.
        rebootProvider.RebootIn(TimeSpan.FromMilliseconds(1));
        Assert.True(SpinWait.SpinUntil(() => isReboot, TimeSpan.FromSeconds(5)));
    }
}
