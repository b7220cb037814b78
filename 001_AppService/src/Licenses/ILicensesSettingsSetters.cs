/*
 * Applies a new codec asynchronously and reports an OperationOutcome.
 */
using InternalTypes.Device;
using InternalTypes.VideoSettings;

namespace AppService.Licenses;

public interface ILicensesSettingsSetters
{
    Task<OperationOutcome> SetCodec(Codec newCodec);
}
