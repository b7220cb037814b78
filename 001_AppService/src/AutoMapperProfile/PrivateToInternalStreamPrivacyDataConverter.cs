using System.Linq;
using AutoMapper;
using ConvertIP;
using InternalTypesStreaming = InternalTypes.Streaming;
using PrivateControllers = PrivateService.Controllers;

namespace AppService.AutoMapperProfile;

/// <summary>
/// Narrows the private API's ints (as the client receives them) back to bytes and unsigned types. The casts are unchecked by default, so
/// out-of-range input wraps silently. For example, 300 becomes byte 44, -1 becomes KeyVersion
/// 4294967295, and 70000 becomes ushort 4464.
/// </summary>
internal class PrivateToInternalStreamPrivacyDataConverter : ITypeConverter<PrivateControllers.StreamPrivacyData, InternalTypesStreaming.StreamPrivacyData>
{
    /// <summary>
    /// Both arrays are built fresh from the source lists, so their lengths follow the input.
    /// </summary>
    public InternalTypesStreaming.StreamPrivacyData Convert(
        PrivateControllers.StreamPrivacyData source,
        InternalTypesStreaming.StreamPrivacyData destination,
        ResolutionContext context) =>
            new InternalTypesStreaming.StreamPrivacyData()
            {
                IsActive = source.IsActive,
                Protocol = source.Protocol,
                Mode = source.Mode,
                InitVector = source.InitializationVector.Select(i => (byte)i).ToArray(),
                KeyGenerator = source.KeyGenerator.Select(i => (byte)i).ToArray(),
                KeyVersion = (uint)source.KeyVersion,
                KeyId = (ulong)source.KeyId,
                PepFullRefreshId = (ushort)source.PepFullRefreshId,
                PepShortRefreshId = (ushort)source.PepShortRefreshId,
            };
}
