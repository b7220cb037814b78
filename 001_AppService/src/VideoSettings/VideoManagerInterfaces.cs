/*
 * Declares two separate video management contracts. The read side reports video signal info, each
 * connector's default and override EDIDs, and which connectors have pass-through enabled or HDMI
 * connected. The write side changes EDID overrides and pass-through per connector asynchronously,
 * and each change returns an operation outcome.
 */
using InternalTypes.Device;
using InternalTypes.Signal;
using InternalTypes.VideoSettings;
using System.Diagnostics.CodeAnalysis;

namespace AppService.VideoSettings
{
    public interface IVideoManagerGetters
    {
        public VideoInfo VideoSignalInfo { get; }
        bool GetEdidDefault(int connector, [NotNullWhen(true)] out EdidInfo? edidInfo);
        bool GetEdidOverride(int connector, [NotNullWhen(true)] out EdidInfo? edidInfo);
        /// <summary>
        /// Keyed by connector id; each value pairs that connector's default EDID with its override.
        /// </summary>
        Dictionary<int, (EdidInfo Default, EdidInfo Override)> GetAllEdidsInfos();
        Dictionary<int, bool> PassThroughEnabledByConnectorId();
        Dictionary<int, bool> HdmiConnectedByConnectorId();
    }

    public interface IVideoSettingsManagerSetters
    {
        public Task<OperationOutcome> SetEdidOverride(int connector, byte[] edid);
        public Task<OperationOutcome> DeleteEdidOverride(int connector);
        public Task<OperationOutcome> EnableVideoPassThrough(int connector, bool enable);
    }
}
