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

        // The reboot fires on a timer, so the test waits 50 ms, well beyond the 1 ms delay, before
        // checking the flag.
        rebootProvider.RebootIn(TimeSpan.FromMilliseconds(1));
        Thread.Sleep(TimeSpan.FromMilliseconds(50));
        Assert.True(isReboot);
    }
}
