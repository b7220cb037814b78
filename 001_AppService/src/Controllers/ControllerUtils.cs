using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using InternalTypes.Device;
using Microsoft.AspNetCore.Mvc;

namespace AppService.Controllers
{
    public static partial class ControllerUtils
    {
        /// <summary>
        /// Returns true and a 409 result when the device is not in the required mode; callers
        /// return the conflict as is. The error cause follows the required mode: Rx yields
        /// OperationNotSupportedOnTx, anything else OperationNotSupportedOnRx.
        /// </summary>
        public static bool CheckForConflictWithDeviceMode(this IDevicePublicDataAdapter adapter, OperationalMode requiredMode, [NotNullWhen(true)] out ConflictObjectResult? conflict)
        {
            if (adapter.OperationalModeStatus == requiredMode)
            {
                conflict = null;
                return false;
            }

            conflict = new ConflictObjectResult(
                           new LocalErrorResponseStatus()
                           {
                               ErrorCause = requiredMode == OperationalMode.Rx ? ErrorCause.OperationNotSupportedOnTx : ErrorCause.OperationNotSupportedOnRx, 
                               Message = $"Operation invalid on {adapter.OperationalModeStatus}."
                           });

            return true;
        }
        
        /// <summary>
        /// Turns a setter's outcome into the response: 204 on success, else 400 with the outcome as
        /// error cause and the setting and rejected value in the message.
        /// </summary>
        public static IActionResult CheckAndHandleInvalidValue(OperationOutcome result, string settingName, object? value)
        {
            if (result.IsSuccess())
            {
                return new NoContentResult();
            }

            return new BadRequestObjectResult(new LocalErrorResponseStatus
            {
                ErrorCause = (ErrorCause)result,
                Message = $"{settingName} could not be set to {value} ({result})."
            });
        }

        /// <summary>
        /// Four octets from 0 to 255 without leading zeros; the optional dot plus word boundary
        /// means a trailing dot is accepted, as in "10.0.0.1.".
        /// </summary>
        [GeneratedRegex(@"^((25[0-5]|(2[0-4]|1\d|[1-9]|)\d)\.?\b){4}$")]
        private static partial Regex Ipv4Regex();
        
        /// <summary>
        /// Accepts eight full groups, or up to seven groups around one "::" that ends in a group;
        /// "::1" and "2001:db8::1:2" match, "fe80::" does not.
        /// </summary>
        [GeneratedRegex(@"^(([0-9A-Fa-f]{1,4}:){7}[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,6}:[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,5}(:[0-9A-Fa-f]{1,4}){1,2}|([0-9A-Fa-f]{1,4}:){1,4}(:[0-9A-Fa-f]{1,4}){1,3}|([0-9A-Fa-f]{1,4}:){1,3}(:[0-9A-Fa-f]{1,4}){1,4}|([0-9A-Fa-f]{1,4}:){1,2}(:[0-9A-Fa-f]{1,4}){1,5}|[0-9A-Fa-f]{1,4}:(:[0-9A-Fa-f]{1,4}){1,6}|:(:[0-9A-Fa-f]{1,4}){1,7})$")]
        private static partial Regex Ipv6Regex();

        /// <summary>
        /// Whole name is limited to 253 characters; each label is 1 to 63 characters and cannot
        /// begin or end with a hyphen.
        /// </summary>
        [GeneratedRegex(@"^(?=.{1,253}$)(([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])\.)*([A-Za-z0-9]|[A-Za-z0-9][A-Za-z0-9\-]{0,61}[A-Za-z0-9])$")]
        private static partial Regex HostnameRegex();

        [GeneratedRegex(@"^(128|192|224|240|248|252|254|255)\.0\.0\.0$|^255\.(0|128|192|224|240|248|252|254|255)\.0\.0$|^255\.255\.(0|128|192|224|240|248|252|254|255)\.0$|^255\.255\.255\.(0|128|192|224|240|248|252|254|255)$|^255\.255\.255\.255$")]
        private static partial Regex Ipv4NetmaskRegex();

        public static bool ValidateIPv4(string ipAddress)
        {
            return Ipv4Regex().Match(ipAddress).Success;
        }

        public static bool ValidateIPv6(string ipAddress)
        {
            return Ipv6Regex().Match(ipAddress).Success;
        }

        public static bool ValidateHostname(string hostname)
        {
            return HostnameRegex().Match(hostname).Success;
        }

        public static bool ValidateIpv4Netmask(string ipAddress)
        {
            return Ipv4NetmaskRegex().IsMatch(ipAddress);
        }
    }
}
