/*
 * Builds the private controllers' ConnectionGrant from a ConnectResult. Tokens and flags are
 * copied straight across, and the heartbeat interval becomes whole seconds. The nested video and
 * audio details go back through the same mapper via the resolution context, so maps for those
 * pairs must be registered in the configuration that calls this converter.
 */
using AutoMapper;
using AppService.Connection;
using InternalTypesStreaming = InternalTypes.Streaming;
using PrivateControllers = PrivateService.Controllers;

namespace AppService.AutoMapperProfile;

class ConnectionResultConverter : ITypeConverter<ConnectResult, PrivateControllers.ConnectionGrant>
{
    /// <summary>
    /// The destination argument is ignored and a new grant is always returned. The (int) cast on
    /// TotalSeconds truncates toward zero, so an interval of 2.9 s becomes 2 and 0.5 s becomes 0.
    /// </summary>
    public PrivateControllers.ConnectionGrant Convert(ConnectResult source, PrivateControllers.ConnectionGrant destination, ResolutionContext context) =>
        new PrivateControllers.ConnectionGrant
        {
            ConnectionToken = source.ConnectionToken,
            KeepAliveToken = source.KeepAliveToken,
            ExpectUnicastVideoStream = source.ExpectUnicastVideoStream,
            ExpectUnicastAudioStream = source.ExpectUnicastAudioStream,
            HeartbeatInterval = (int)source.HeartbeatInterval.TotalSeconds,
            VideoStreamDetails = context.Mapper.Map<PrivateControllers.VideoStreamDetails>(source.VideoStreamDetails),
            AllAudioStreamDetails = context.Mapper.Map<IList<InternalTypesStreaming.AudioStreamDetails>, PrivateControllers.AllAudioStreamDetails>(source.AllAudioStreamDetails),
            IsUsbAllowed = source.IsUsbAllowed
        };
}
