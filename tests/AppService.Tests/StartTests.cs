using System.Net;
using AppService.DeviceData;
using ConvertIP;
using InternalTypes.Device;
using Microsoft.Extensions.DependencyInjection;

namespace AppService.Tests;

/// <summary>
/// AppService as Program.Main starts it (see <see cref="App"/>): the device and the managers are
/// initialised and the service answers.
/// </summary>
[Collection(nameof(App))]
public class StartTests(App app)
{
    [Fact]
    public async Task ProgramInitialisesTheDeviceAndTheManagersAndAnswers()
    {
        var response = await app.Client().GetAsync("app");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("v1", await response.Content.ReadAsStringAsync());

        // The setting goes through the manager's queue, which runs once the manager is
        // initialised, to the device, which answers once it is initialised.
        var settings = app.Service.Services.GetRequiredService<IDeviceSettingsManager>();
        var outcome = await settings.SetHardwareButtonsLockAsync(ButtonLock.Locked).WaitAsync(TimeSpan.FromSeconds(30));
        Assert.True(outcome.IsSuccess(), outcome.ToString());
        Assert.True(app.Service.Services.GetRequiredService<IConvertIP>().GetButtonsLocked());
    }
}
