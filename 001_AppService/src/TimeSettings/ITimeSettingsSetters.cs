/*
 * Asynchronous setters for NTP settings, device time and PTP settings, each returning an
 * OperationOutcome.
 */
using System;
using System.Threading.Tasks;
using InternalTypes.Device;

namespace AppService.TimeSettings;

public interface ITimeSettingsSetters
{
    /// <summary>
    /// Takes a DateTime together with the NTP settings, so settings and time can be changed in one
    /// call.
    /// </summary>
    Task<OperationOutcome> SetNtpSettings(DeviceTimeSettings deviceTimeSettings, DateTime dateTime);

    Task<OperationOutcome> SetDeviceTime(DateTime dateTime);

    Task<OperationOutcome> SetPtpSettings(GlobalPtpSettings ptpSettings);
}
