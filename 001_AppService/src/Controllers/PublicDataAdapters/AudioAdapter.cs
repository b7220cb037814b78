/*
 * Gives controllers cached audio signal info and four fixed audio connector descriptions. The
 * constructor subscribes to the audio manager's InternalDataChanged before InitCache copies the
 * manager's current signal list. On each change, the handler maps the internal AudioSignalInfo to
 * its public form, stores its AudioInfo part by audio index under adapterLock, and raises
 * PublicDataChanged with Modify. The connector table is filled once, during construction, and is
 * read without the lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using AppService.Audio;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Signal;
using Microsoft.Extensions.Logging;
using SignalR.Events;

namespace AppService.Controllers.PublicDataAdapters
{
    public class AudioAdapter : IAudioAdapter, IPublicDataEventSource
    {
        /// <summary>
        /// Prefix placed on every log message from this adapter.
        /// </summary>
        private static readonly string AdapterTag = "[Adapter/Settings/Audio]";

        private readonly ILogger logger;
        private readonly IMapper mapper;
        private readonly IAudioManager audioSettingsManager;
        /// <summary>
        /// Holds the entries keyed 0 to 3 that InitCache adds; no shown code changes it afterwards.
        /// </summary>
        private readonly Dictionary<int, AudioConnectorInfo> connectorInfos = new Dictionary<int, AudioConnectorInfo>();

        // Used to avoid completing an operation of a request while processing an event that may be released in that request
        private readonly object adapterLock = new();
        /// <summary>
        /// Keyed by audio index and holding only the AudioInfo part of each mapped signal; every
        /// read and write goes through adapterLock.
        /// </summary>
        private readonly Dictionary<int, AudioInfo> publicAudioSignalInfo = new();

        public AudioAdapter(ILogger<AudioAdapter> logger, IMapper mapper, IAudioManager audioManager)
        {
            this.logger = logger;
            this.mapper = mapper;
            this.audioSettingsManager = audioManager;

            this.audioSettingsManager.InternalDataChanged += this.InternalDataChangedHandler;

            this.InitCache();
            this.logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        /// <summary>
        /// Raised with Modify and the whole mapped public AudioSignalInfo, not just its AudioInfo.
        /// </summary>
        public event EventHandler<EventArgs<(DataOperation, object?)>>? PublicDataChanged;

        /// <summary>
        /// Hands out the dictionary itself, not a copy.
        /// </summary>
        public Dictionary<int, AudioConnectorInfo> ConnectorInfos => this.connectorInfos;

        public bool TryGetPublicAudioInfo(int audioConnectorId, [NotNullWhen(true)] out AudioInfo? audioInfo)
        {
            lock (this.adapterLock)
            {
                this.publicAudioSignalInfo.TryGetValue(audioConnectorId, out audioInfo);
            }

            // The check happens after the lock is released, so an entry stored as null also
            // reports false.
            return audioInfo != null;
        }

        public bool ConnectorIdIsValid(int connectorId)
        {
            // Accepts 0 through 3, the four keys InitCache adds; for example 3 passes, while 4 and
            // -1 fail.
            return connectorId >= 0 && connectorId < 4;
        }

        public bool TryGetAudioConnectorInfo(int connector, [NotNullWhen(true)] out AudioConnectorInfo? info)
        {
            // No lock is taken; this reads the connector table, which is only filled during
            // construction.
            this.connectorInfos.TryGetValue(connector, out info);
            return info != null;
        }

        private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation Op, object? data)> args)
        {
            var (op, data) = args.Value;

            // A null payload is logged and dropped, with no cache change and no event.
            if (data == null)
            {
                this.logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            // Only AudioSignalInfo payloads are handled; any other type is ignored without a log.
            // The incoming op is not used, and the event always says Modify.
            if (data is InternalTypes.Signal.AudioSignalInfo audioSignalInfo)
            {
                AppService.Controllers.AudioSignalInfo publicAudioSignalInfo = this.mapper.Map<AppService.Controllers.AudioSignalInfo>(audioSignalInfo);
                // The cache is keyed by AudioIndex, so a later signal for the same index replaces
                // the earlier entry. This write takes adapterLock.
                lock (this.adapterLock)
                {
                    this.publicAudioSignalInfo[audioSignalInfo.AudioIndex] = publicAudioSignalInfo.AudioInfo;
                }
                // Raised after the lock is released, so subscribers do not run while holding
                // adapterLock.
                this.PublicDataChanged?.Invoke(
                    this,
                    new EventArgs<(DataOperation Op, object? data)>(
                        (DataOperation.Modify, publicAudioSignalInfo)));
            }
        }

        private void InitCache()
        {
            lock (this.adapterLock)
            {
                // Copies the manager's current signals under the same keys the handler uses, so a
                // later event for an index overwrites this entry.
                foreach (KeyValuePair<int, InternalTypes.Signal.AudioSignalInfo> audioSignal in this.audioSettingsManager.AudioSignalInfoList)
                {
                    this.publicAudioSignalInfo[audioSignal.Key] = this.mapper.Map<AppService.Controllers.AudioSignalInfo>(audioSignal.Value).AudioInfo;
                }
            }

            // Dictionary.Add throws on a duplicate key, so InitCache can succeed only once per
            // instance.
            this.connectorInfos.Add(0, new AudioConnectorInfo()
            {
                Id = 0,
                Direction = IoConnectorDirection.Input,
                Type = AudioConnectorType.Hdmi,
                Label = "Hdmi-Audio-IN"
            });
            this.connectorInfos.Add(1, new AudioConnectorInfo()
            {
                Id = 1,
                Direction = IoConnectorDirection.Output,
                Type = AudioConnectorType.Hdmi,
                Label = "Hdmi-Audio-OUT"
            });
            this.connectorInfos.Add(2, new AudioConnectorInfo()
            {
                Id = 2,
                Direction = IoConnectorDirection.Input,
                Type = AudioConnectorType.Analog,
                Label = "Analog-Audio-IN"
            });
            this.connectorInfos.Add(3, new AudioConnectorInfo()
            {
                Id = 3,
                Direction = IoConnectorDirection.Output,
                Type = AudioConnectorType.Analog,
                Label = "Analog-Audio-OUT"
            });
        }
    }
}
