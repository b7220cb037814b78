/*
 * Requests an asynchronous refresh of the license cache, returning an OperationOutcome.
 */
using InternalTypes.Device;

namespace AppService.Licenses;

public interface ILicensesStatusSetters
{
    Task<OperationOutcome> UpdateLicenseCache();
}
