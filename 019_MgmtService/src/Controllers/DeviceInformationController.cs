/*
 * Serves device identity and product data. GetDeviceInformation first asks the app process for
 * label, hostname and control IP, then fills each blank value locally. The label falls back to the
 * shared-data label, then the serial number. The hostname falls back to the OS hostname provider.
 * The IP falls back to the first unicast address of the control interface. Shared data is loaded
 * lazily and reused for the IP step if the label step already fetched it. The remaining actions
 * return static device values directly.
 */
using AppClient;
using AppMgmtShared;
using LinuxExt.Info;
using LinuxExt.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace MgmtService.Controllers
{
    [Consumes("application/json")]
    [Produces("application/json")]
    public class DeviceInformationController : Device_InformationControllerBase
    {
        /// <summary>
        /// DeviceInformation always reports this constant, while GetProductInformation reports the
        /// revision from static info.
        /// </summary>
        private static readonly string MinimumRevisionId = "0";

        private readonly ILogger logger;
        private readonly IStaticInfo staticInfo;
        private readonly IAppRequestsProvider appRequestsProvider;
        private readonly IFileSystemInformationProvider filesystemProvider;
        private readonly ILinuxHostnameProvider linuxHostnameProvider;
        private readonly ISharedDataGetter sharedDataGetter;

        public DeviceInformationController(
            ILoggerFactory loggerFactory,
            IStaticInfo staticInfo,
            IAppRequestsProvider appRequestsProvider,
            IFileSystemInformationProvider filesystemProvider,
            ILinuxHostnameProvider hostnameProvider,
            ISharedDataGetter sharedDataGetter
        )
        {
            logger = loggerFactory.CreateLogger<DeviceInformationController>();
            this.staticInfo = staticInfo;
            this.appRequestsProvider = appRequestsProvider;
            this.filesystemProvider = filesystemProvider;
            linuxHostnameProvider = hostnameProvider;
            this.sharedDataGetter = sharedDataGetter;
        }

        public override async Task<ActionResult<DeviceInformation>> GetDeviceInformation(
            CancellationToken cancellationToken = default
        )
        {
            // Starting at null means a failed app call leaves all three values to the local
            // fallbacks.
            string? label = null;
            string? hostname = null;
            string? controlIpAddress = null;

            try
            {
                (label, hostname, controlIpAddress) = await appRequestsProvider.GetDeviceNamesAndIpAsync(Request, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Any exception, cancellation included, is logged and swallowed, so the response
                // is still built from the fallbacks.
                logger.LogError(e, "Error occurred when trying to contact kvm process.");
            }

            SharedData? sharedData = null;

            if (string.IsNullOrWhiteSpace(label))
            {
                // The return value is not checked; the null-conditional reads below cover a
                // missing result.
                sharedDataGetter.TryGetSharedData(out sharedData);

                if (!string.IsNullOrWhiteSpace(sharedData?.DeviceLabel))
                {
                    label = sharedData!.DeviceLabel!;
                }
                else
                {
                    // Example: if the app returns "   " and shared data has no label, the device
                    // name becomes the serial number.
                    label = staticInfo.SerialNumber;
                }
            }

            if (string.IsNullOrWhiteSpace(hostname))
            {
                hostname = linuxHostnameProvider.CurrentHostname;
            }

            if (string.IsNullOrWhiteSpace(controlIpAddress))
            {
                // Fetched here only when the label step did not already load it.
                if (sharedData is null)
                {
                    sharedDataGetter.TryGetSharedData(out sharedData);
                }

                string controlInterfaceName = string.Empty;
                if (!string.IsNullOrWhiteSpace(sharedData?.ControlInterfaceName))
                {
                    controlInterfaceName = sharedData.ControlInterfaceName;
                }
                else
                {
                    // Used when shared data names no control interface.
                    controlInterfaceName = "zalneria2net";
                }

                var controlInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(x => x.Name == controlInterfaceName);
                // Takes whichever unicast address the OS lists first on that interface, IPv4 or
                // IPv6; a missing interface or address yields an empty string.
                var controlInterfaceIpAddress = controlInterface?.GetIPProperties()?.UnicastAddresses?.FirstOrDefault()?.Address?.ToString();
                controlIpAddress = controlInterfaceIpAddress ?? string.Empty;
            }

            // Label, hostname and IP are trimmed so surrounding whitespace from the app or the OS
            // is not returned.
            return Ok(
                new DeviceInformation()
                {
                    DeviceName = label.Trim(),
                    Hostname = hostname.Trim(),
                    ProductName = staticInfo.ProductName,
                    ProductId = staticInfo.ProductId.ToString(),
                    ProductFamilyName = staticInfo.ProductFamily,
                    SerialNumber = staticInfo.SerialNumber,
                    PackageVersion = staticInfo.PackageVersion,
                    RevisionId = MinimumRevisionId,
                    UpSince = staticInfo.UpSince,
                    ControlIpAddress = controlIpAddress.Trim()
                }
            );
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<ActionResult<ProductInformation>> GetProductInformation(
            CancellationToken cancellationToken = default
        )
        {
            await Task.CompletedTask.ConfigureAwait(false);

            // The revision is cast to int for the response model.
            return Ok(
                new ProductInformation(
                    manufactured: staticInfo.ManufactureTime,
                    pcbRevision: staticInfo.PCBRevision,
                    productFamily: staticInfo.ProductFamily,
                    productSku: staticInfo.ProductSku,
                    packageVersion: staticInfo.PackageVersion,
                    vendorId: staticInfo.VendorId,
                    deviceId: staticInfo.DeviceId,
                    revisionId: (int)staticInfo.RevisionId,
                    serialNumber: staticInfo.SerialNumber,
                    subDeviceId: staticInfo.SubDeviceId,
                    subVendorId: staticInfo.SubVendorId
                )
            );
        }

        public override async Task<ActionResult<string>> GetPackageVersion(CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            return Ok(staticInfo.PackageVersion);
        }

        public override async Task<ActionResult<bool>> GetIsFilesystemEncrypted(CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            return Ok(filesystemProvider.IsFilesystemEncrypted);
        }
    }
}
