using System.Diagnostics;
using System.Net;
using AppService.DeviceData;
using ConvertIP;
using InternalTypes.Device;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace AppService.Tests;

/// <summary>
/// Changes the working folder and PATH of the process, so it runs alone.
/// </summary>
[CollectionDefinition(nameof(StartTests), DisableParallelization = true)]
public class StartTestsCollection;

/// <summary>
/// AppService as Program.Main starts it, in this process, over the libcipapi stand-in, from a fresh
/// working folder named after it that holds a copy of run/AppService/windows-dev-config.
/// </summary>
[Collection(nameof(StartTests))]
public class StartTests
{
    [Fact]
    public async Task ProgramInitialisesTheDeviceAndTheManagersAndAnswers()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "AVDevice.slnx")))
        {
            root = Path.GetDirectoryName(root)!;
        }

        // The App socket, which Program replaces, is shared with MgmtService.Tests' stand-in.
        using var socketLock = await Lock(Path.Combine(Path.GetTempPath(), "AppService.socket.lock"));
        Process.Start("bash", Path.Combine(root, "stubs/install.sh")).WaitForExit();
        string workingFolder = Path.Combine(Directory.CreateTempSubdirectory("appservice-tests").FullName, "AppService");
        foreach (string file in Directory.GetFiles(Path.Combine(root, "run/AppService/windows-dev-config"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(workingFolder, Path.GetRelativePath(Path.Combine(root, "run/AppService"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }

        string path = Environment.GetEnvironmentVariable("PATH")!;
        string currentDirectory = Directory.GetCurrentDirectory();
        Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs/bin") + Path.PathSeparator + path);
        Environment.SetEnvironmentVariable("ASPNETCORE_TEST_CONTENTROOT_APPSERVICE", Path.Combine(root, "001_AppService"));
        Directory.SetCurrentDirectory(workingFolder);
        try
        {
            await using var service = new WebApplicationFactory<Program>();

            var response = await service.CreateClient().GetAsync("app");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("v1", await response.Content.ReadAsStringAsync());

            // The setting goes through the manager's queue, which runs once the manager is
            // initialised, to the device, which answers once it is initialised.
            var settings = service.Services.GetRequiredService<IDeviceSettingsManager>();
            var outcome = await settings.SetHardwareButtonsLockAsync(ButtonLock.Locked).WaitAsync(TimeSpan.FromSeconds(30));
            Assert.True(outcome.IsSuccess(), outcome.ToString());
            Assert.True(service.Services.GetRequiredService<IConvertIP>().GetButtonsLocked());
        }
        finally
        {
            Directory.SetCurrentDirectory(currentDirectory);
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    private static async Task<FileStream> Lock(string file)
    {
        while (true)
        {
            try
            {
                return new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                await Task.Delay(500);
            }
        }
    }
}
