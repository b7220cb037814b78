namespace AppClient
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Text.Json;
    using System.Threading;
    using System.Threading.Tasks;
    using LinuxExt.Providers;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// This class implements the requests MgmtService makes to the App Service.
    /// </summary>
    public class AppRequestsProvider : IAppRequestsProvider
    {
        private readonly UnixDomainSocketRequestProvider domainSocketProvider;

        /// <summary>
        /// The socket AppService's Program listens on.
        /// </summary>
        private const string SocketPath = "/var/lib/SolvitraApp/REST.sock";

        public AppRequestsProvider(ILoggerFactory loggerFactory)
        {
            // Every request goes over the service's Unix domain socket at SocketPath.
            this.domainSocketProvider = new UnixDomainSocketRequestProvider(loggerFactory.CreateLogger<UnixDomainSocketRequestProvider>(), AppRequestsProvider.SocketPath);
        }

        public async Task<string> GetAppServiceVersion(HttpRequest request, CancellationToken token = default)
        {
            // Takes the last entry of the version list the service returns, as for the Auth Service.
            return (await this.domainSocketProvider.SendAsync<IList<string>>(HttpMethod.Get, "app", "", request.Headers, null, token)).Last();
        }

        public async Task<(string label, string hostname, string controlIpAddress)> GetDeviceNamesAndIpAsync(HttpRequest request, CancellationToken token = default)
        {
            var information = await this.domainSocketProvider.SendAsync<DeviceInformationForMgmt>(HttpMethod.Get, "local/device/mgmt/information", "", request.Headers, null, token);
            return (information.DeviceName, information.Hostname, information.ControlIpAddress);
        }

        public Task SignalRebooting(CancellationToken token = default)
        {
            return this.SignalAsync("local/device/signal/rebooting", token);
        }

        public Task SignalLicenseInstalled(CancellationToken token = default)
        {
            return this.SignalAsync("local/device/signal/license", token);
        }

        private async Task SignalAsync(string path, CancellationToken token)
        {
            try
            {
                await this.domainSocketProvider.SendAsync<object>(HttpMethod.Post, path, "", null, null, token);
            }
            catch (JsonException)
            {
                // The service answers a signal with an empty body, which is not JSON.
            }
        }
    }
}
