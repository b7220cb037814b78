namespace AppClient
{
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Http;

    /// <summary>
    /// Defines requests to the service which provides the device application
    /// </summary>
    public interface IAppRequestsProvider
    {
        /// <summary>
        /// Gets version of App Service
        /// </summary>
        /// <param name="request">Incoming request.</param>
        /// <param name="token">Cancelation token</param>
        /// <returns>App Service version</returns>
        Task<string> GetAppServiceVersion(HttpRequest request, CancellationToken token = default);

        /// <summary>
        /// Gets the device label, the hostname and the control interface's IP address known to the App Service.
        /// </summary>
        /// <param name="request">Incoming request.</param>
        /// <param name="token">Cancel token.</param>
        Task<(string label, string hostname, string controlIpAddress)> GetDeviceNamesAndIpAsync(HttpRequest request, CancellationToken token = default);

        /// <summary>
        /// Tells the App Service that the device is about to reboot.
        /// </summary>
        Task SignalRebooting(CancellationToken token = default);

        /// <summary>
        /// Tells the App Service that a license was installed.
        /// </summary>
        Task SignalLicenseInstalled(CancellationToken token = default);
    }
}
