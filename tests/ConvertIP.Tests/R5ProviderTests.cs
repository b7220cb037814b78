using ConvertIP;
using ConvertIP.Types;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace ConvertIP.Tests;

/// <summary>
/// R5Provider on its real device path (ConvertIPActions, CIPApi, NativeMethods) over the
/// libcipapi stand-in that the build puts next to this assembly.
/// </summary>
public class R5ProviderTests
{
    [Fact]
    public void ShownOverlayIsReportedByTheStatusPoll()
    {
        using var provider = new R5Provider(NullLoggerFactory.Instance);
        Assert.True(provider.Initialize());

        using var shown = new ManualResetEventSlim();
        provider.OverlayStatusChanged += (_, e) => { if (e.Status.Enable) shown.Set(); };

        Assert.True(provider.ShowOverlay(256, 64, 10, 20, true));

        Assert.True(shown.Wait(TimeSpan.FromSeconds(5)));
        var expected = new CipOverlayStatus { Enable = true, PositionX = 20, PositionY = 10, Width = 256, Height = 64, Opacity = OverlayOpacity.Half };
        Assert.Equal(expected, provider.CurrentOverlayStatus);
    }
}
