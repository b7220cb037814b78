/*
 * Exposes the codec status and the names of the installed licenses.
 */
using System.Collections.Generic;
using InternalTypes.VideoSettings;

namespace AppService.Licenses;

public interface ILicensesStatusGetters
{
    Codec CurrentCodecStatus { get; }

    List<string> InstalledLicenses { get; }
}
