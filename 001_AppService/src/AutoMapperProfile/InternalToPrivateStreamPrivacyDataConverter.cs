/*
 * Widens internal stream privacy data for the private API: the byte sequences become lists of
 * ints, and the unsigned key fields become signed. The remaining fields are copied unchanged.
 */
using AutoMapper;
using InternalTypesStreaming = InternalTypes.Streaming;
using PrivateControllers = PrivateService.Controllers;
using System.Linq;
using ConvertIP;

namespace AppService.AutoMapperProfile;

internal class InternalToPrivateStreamPrivacyDataConverter : ITypeConverter<InternalTypesStreaming.StreamPrivacyData, PrivateControllers.StreamPrivacyData>
{
    /// <summary>
    /// Byte-to-int conversions never lose data. The (int) and (long) casts on KeyVersion and KeyId
    /// are unchecked, however, so values above the signed maximum come out negative; a KeyVersion
    /// of 4294967295 becomes -1. A null InitVector or KeyGenerator makes Select throw.
    /// </summary>
    public PrivateControllers.StreamPrivacyData Convert(
        InternalTypesStreaming.StreamPrivacyData source,
        PrivateControllers.StreamPrivacyData destination,
        ResolutionContext context) =>
            new PrivateControllers.StreamPrivacyData
            {
                IsActive = source.IsActive,
                Protocol = source.Protocol,
                Mode = source.Mode,
                InitializationVector = source.InitVector.Select(i => (int)i).ToList(),
                KeyGenerator = source.KeyGenerator.Select(i => (int)i).ToList(),
                KeyVersion = (int)source.KeyVersion,
                KeyId = (long)source.KeyId,
                PepFullRefreshId = source.PepFullRefreshId,
                PepShortRefreshId = source.PepShortRefreshId,
            };
}
