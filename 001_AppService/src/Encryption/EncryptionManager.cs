using AppService.DeviceData;
using AppService.Managers;
using AppService.Reboot;
using AutoMapper;
using ConvertIP;
using FileStore;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.Streaming;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using System.Globalization;
using ConvertIPTypes = ConvertIP.Types;
using ReturnCode = ConvertIP.Types.ReturnCode;

namespace AppService.Encryption;

/// <summary>Implementation of <see cref="IEncryptionManager"/>.</summary>
public class EncryptionManager : IEncryptionManager, IManager<OperationOutcome>, IInternalDataEventSource
{
    /// <summary>The logger for this service</summary>
    private readonly ILogger logger;

    /// <summary>The persisted settings</summary>
    private readonly IFileStore<EncryptionManagerData> persistedSettings;

    /// <summary>The ConvertIP used to configure the transmitter</summary>
    private readonly IConvertIP convertIP;

    /// <summary>An object to map models</summary>
    private readonly IMapper mapper;

    /// <summary>The source of the device status</summary>
    private readonly IDeviceStatusGetters deviceStatusInfos;

    /// <summary>The provider of the encryption keys</summary>
    private readonly IEncryptionProvider encryptionProvider;

    /// <summary>The listener provider for and reboot event</summary>
    private readonly IRebootListenerProvider rebootListener;

    /// <summary>The lock to use</summary>
    private readonly object syncLock = new();

    /// <summary>A hash set of stream types that are encryptable</summary>
    private readonly HashSet<StreamType> encryptableStreamTypes = new();

    /// <summary>The set of all effective key ids</summary>
    private HashSet<ulong> allEffectiveKeyIds = new();

    /// <summary>The currently effective set of PSK to encrypt/decrypt stream</summary>
    private Dictionary<StreamType, ulong> effectivePskdIdBySteamType = new();

    /// <summary>Initializes a new instance of the <see cref="EncryptionManager"/> class.</summary>
    /// <param name="loggerFactory">The logger factory.</param>
    /// <param name="deviceStatusGetters">The device status getters.</param>
    /// <param name="fileStoreFactory">The store factory.</param>
    /// <param name="convertIP">The ConvertIp interface used to configure the transmitter.</param>
    /// <param name="mapper">The mapper object.</param>
    /// <param name="encryptionProvider">The encryption provider interface.</param>
    /// <param name="rebootListener">The reboot listener.</param>
    public EncryptionManager(
        ILoggerFactory loggerFactory,
        IDeviceStatusGetters deviceStatusGetters,
        IFileStoreFactory fileStoreFactory,
        IConvertIP convertIP,
        IMapper mapper,
        IEncryptionProvider encryptionProvider,
        IRebootListenerProvider rebootListener)
    {
        this.logger = loggerFactory.CreateLogger<EncryptionManager>();
        this.deviceStatusInfos = deviceStatusGetters;
        this.convertIP = convertIP;
        this.mapper = mapper;
        this.encryptionProvider = encryptionProvider;
        this.rebootListener = rebootListener;

        // The file name includes the operational mode, so reception and transmission keep separate
        // stream-to-PSK mappings; when the status renders as "Reception", the file is
        // "Reception.KeyOnStreams.json".
        string path = $"{deviceStatusGetters.OperationalModeStatus}.KeyOnStreams.json";

        // initialize the persisted settings
        this.persistedSettings = fileStoreFactory.Create<EncryptionManagerData>(
            Path.Combine(path),
            TimeSpan.FromMilliseconds(1500));
    }

    /// <summary>Event raised when a part of the data in this transmitter is changed.</summary>
    public event EventHandler<FrameworkExt.EventArgs<(DataOperation, object)>>? InternalDataChanged;

    /// <inheritdoc/>
    public HashSet<StreamType> EncryptableStreams
    {
        // Returns a copy so callers cannot alter the set. It is filled only in
        // InitializeManagerAsync, and adding the same stream twice is harmless because it is a
        // HashSet.
        get => this.encryptableStreamTypes.ToHashSet();
    }

    /// <inheritdoc/>
    public HashSet<ulong> PskIds
    {
        get
        {
            lock (this.syncLock)
            {
                // Reads the provider's current key ids, which Configure may already have changed.
                // EffectivePskIds instead holds the ids applied to the hardware at initialization.
                return this.encryptionProvider.GetAllPsks().Keys.ToHashSet();
            }
        }
    }

    /// <inheritdoc/>
    public HashSet<ulong> EffectivePskIds
    {
        get
        {
            lock (this.syncLock)
            {
                return this.allEffectiveKeyIds.ToHashSet();
            }
        }
    }

    /// <inheritdoc/>
    public Dictionary<StreamType, ulong> PskdIdBySteamTypeToEncrypt
    {
        get
        {
            lock (this.syncLock)
            {
                // Returns a copy of the persisted mapping, including changes made by Configure
                // that are not yet applied to the hardware.
                return this.persistedSettings.Value.EncryptByStreamType.ToDictionary(kp => kp.Key, kp => kp.Value);
            }
        }
    }

    /// <inheritdoc/>
    public OperationOutcome Configure(Dictionary<string, string> pskByIds, Dictionary<StreamType, string> pskdIdBySteamTypeToEncrypt)
    {
        // convert data
        HashSet<ulong> effectivePskIds = new();
        Dictionary<StreamType, ulong> encryptByStreamTypedPsk = new();
        bool data1Unchanged = false;
        bool data2Unchanged = false;


        lock (this.syncLock)
        {
            // In reception the USB mapping is mandatory. This check runs before any parsing, so a
            // request without USB is rejected even if its other entries are malformed.
            if (this.deviceStatusInfos.OperationalModeStatus == OperationalMode.Reception && !pskdIdBySteamTypeToEncrypt.ContainsKey(StreamType.Usb))
            {
                this.logger.LogError("USB stream must be encrypted.");
                return OperationOutcome.FailedMissingMandatoryParameter;
            }

            var newPskIds = new HashSet<ulong>();

            // convert all PSKs to UInts
            foreach (string buffer in pskByIds.Keys)
            {
                // Ids are parsed as bare hexadecimal, so "1A" gives 26. Ids that fail to parse are
                // skipped here, but SetPsk rejects them later.
                if (ulong.TryParse(buffer, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var id))
                {
                    newPskIds.Add(id);
                }
            }

            foreach (var kp in pskdIdBySteamTypeToEncrypt)
            {
                // Guards against integer values cast to StreamType that have no named member.
                if (!Enum.IsDefined(typeof(StreamType), kp.Key))
                {
                    this.logger.LogError("The stream type {StreamType} is not valid.", kp.Key);
                    return OperationOutcome.FailedEncryptByStreamTypedPskParameter;
                }

                if (ulong.TryParse(kp.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var pskdId))
                {
                    // Zero is never accepted as an encrypting id. InitializeManagerAsync also
                    // reads a missing USB entry as 0.
                    if (pskdId == 0)
                    {
                        this.logger.LogError("The PSK id to encrypt a stream must be different than 0.");
                        return OperationOutcome.FailedMalFormattedPsk;
                    }

                    encryptByStreamTypedPsk.Add(kp.Key, pskdId);
                }
                else
                {
                    // return with failed error code
                    this.logger.LogError("The PSK id to encrypt a stream {PskId} is not a valid hexedecimal string.", kp.Value);
                    return OperationOutcome.FailedMalFormattedPsk;
                }
            }

            // we check if the pskIdBySteamTypeToEncrypt are all defined in the pskByIds, collection of all PSKs
            if (encryptByStreamTypedPsk.Values.Except(newPskIds).Any())
            {
                // Reached when a stream refers to an id that is absent from pskByIds or whose key
                // did not parse. This runs before SetPsk, so a rejected request leaves the stored
                // keys untouched.
                this.logger.LogError("A PSK id to encrypt a stream is not defined in the list of PSK.");
                return OperationOutcome.FailedPskNotFoundToAssign;
            }

            // apply the new value to the private collection
            OperationOutcome applyPskIdListResult = this.encryptionProvider.SetPsk(pskByIds);
            // SetPsk writes nothing when it fails, and the stream mapping is not written either,
            // so a failed call changes no persisted state.
            if (applyPskIdListResult.IsFailure())
            {
                return applyPskIdListResult;
            }

            effectivePskIds = newPskIds;
            // A true result is treated as "mapping unchanged" and controls both the early exit and
            // the log line.
            bool hasNoRealChange = FrameworkExt.DictionaryHelper.CompareDictionaries(this.persistedSettings.Value.EncryptByStreamType, encryptByStreamTypedPsk);
            if (hasNoRealChange == true)
            {
                this.logger.LogInformation("No change in the PSK to encrypt the stream.");
            }

            // The call is a no-op only when both the keys and the mapping are unchanged. In that
            // case no event is raised and no reboot is signalled.
            if (applyPskIdListResult == OperationOutcome.ResultNoOperation && hasNoRealChange == true)
            {
                // no real change, the config file is up to date. Break any further operation
                return OperationOutcome.ResultNoOperation;
            }

            // replace the internal collection of stream keys with a new collection
            this.persistedSettings.Value = this.persistedSettings.Value with { EncryptByStreamType = encryptByStreamTypedPsk, IsDataSet = true };

            // detect a change in the PSK after the add, update or remove operation
            data1Unchanged = DictionaryHelper.CompareDictionaries(this.effectivePskdIdBySteamType, encryptByStreamTypedPsk);
            // Both comparisons are made against what InitializeManagerAsync applied, not against
            // the previous persisted values. The second compares ids only, so new key bytes under
            // an existing id count as unchanged. The nested lock taken by EffectivePskIds is
            // re-entrant on the same thread.
            data2Unchanged = this.EffectivePskIds.SetEquals(this.encryptionProvider.GetAllPsks().Keys.ToHashSet());
        }

        // raise the event with the configured PSK
        this.InternalDataChanged?.Invoke(this, new((DataOperation.ApplyChanges, (
            EffectivePskIds: effectivePskIds.ToHashSet(),
            EncryptByStreamTypedPsk: encryptByStreamTypedPsk.ToDictionary(kp => kp.Key, kp => kp.Value)))));

        // The event and the reboot signal happen outside the lock. ConfigurePrivacy is called from
        // InitializeManagerAsync, not here, so a reboot is requested whenever the mapping or the
        // key id set differs from what the hardware holds.
        this.rebootListener.SignalRebootNeeded("Encryption", !(data1Unchanged && data2Unchanged));

        // Success is returned even when the reboot signal is false, for example when the keys
        // change back to the applied state.
        return OperationOutcome.Success;
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> InitializeManagerAsync()
    {
        // Any other mode leaves the encryptable set empty.
        if (this.deviceStatusInfos.OperationalModeStatus == OperationalMode.Reception)
        {
            // encryption is allowed only on USB
            this.encryptableStreamTypes.Add(StreamType.Usb);
        }
        else if (this.deviceStatusInfos.OperationalModeStatus == OperationalMode.Transmission)
        {
            // encryption is allowed only on A/V
            this.encryptableStreamTypes.Add(StreamType.Audio);
            this.encryptableStreamTypes.Add(StreamType.Video);
        }

        // get the PSK ids at first
        Dictionary<ulong, byte[]> pskIds = this.encryptionProvider.GetAllPsks();

        // no PSK id was configured yet
        if (this.persistedSettings.Value.IsDataSet == false)
        {
            this.logger.LogInformation("No encryption settings found. Default settings will be created.");

            // then prepare a new collection for the Encryptable streams with their PSK
            Dictionary<StreamType, ulong> encryptByStreamTypedPskToEncrypt = new();

            // add a default setting for PSK based on the operational mode
            if (this.deviceStatusInfos.OperationalModeStatus == OperationalMode.Reception)
            {
                // encryption is allowed only on USB
                ulong defaultUsbPskId = this.encryptionProvider.DefaultUsbPskId;

                // USB fallback order: the provider's default id if its key exists, else the first
                // stored id, else a reset to the default keys. After a reset, defaultUsbPskId
                // still holds the default id, which the reset recreates.
                if (!pskIds.TryGetValue(defaultUsbPskId, out var defaultUsbPskBytes) || defaultUsbPskBytes is null)
                {
                    // no PSK to apply default PSK by stream type. Maybe the PSK file was deleted?
                    if (pskIds.Any())
                    {
                        // assign the first key of the list
                        defaultUsbPskId = pskIds.Keys.First();
                    }
                    else
                    {
                        this.logger.LogError("No PSK found required encryption of USB stream.");

                        // reset the PSK in the decoder to make sure the PSK key and the selected one are aligned.
                        this.encryptionProvider.ResetToDefaultPsks();

                        // update the list of PSK ids
                        pskIds = this.encryptionProvider.GetAllPsks();
                    }
                }

                encryptByStreamTypedPskToEncrypt[StreamType.Usb] = defaultUsbPskId;
            }
            else // Tx
            {
                // In transmission a missing default key leaves that stream unmapped, so it is not
                // encrypted.
                if (pskIds.ContainsKey(this.encryptionProvider.DefaultAudioPskId))
                {
                    // the default Audio PSK is part of the PSK id, add it to the key mode encryption
                    encryptByStreamTypedPskToEncrypt[StreamType.Audio] = this.encryptionProvider.DefaultAudioPskId;
                }

                if (pskIds.ContainsKey(this.encryptionProvider.DefaultVideoPskId))
                {
                    // the default Video PSK is part of the PSK id, add it to the key mode encryption
                    encryptByStreamTypedPskToEncrypt[StreamType.Video] = this.encryptionProvider.DefaultVideoPskId;
                }
            }

            // update the list of PSK to encrypt streams
            this.persistedSettings.Value = this.persistedSettings.Value with
            {
                EncryptByStreamType = encryptByStreamTypedPskToEncrypt,
                IsDataSet = true
            };
        }
        else if (this.deviceStatusInfos.OperationalModeStatus == OperationalMode.Reception)
        {
            // make sure that the PSK to encrypt/decrypt the USB stream exists in the collection of the PSK
            this.persistedSettings.Value.EncryptByStreamType.TryGetValue(StreamType.Usb, out ulong pskIdUsb);
            // If there is no USB entry, pskIdUsb is 0 and is treated as missing, unless a key with
            // id 0 is stored.
            if (!pskIds.ContainsKey(pskIdUsb))
            {
                // the current PSK id to encrypt the uSB stream is not found in the list of PSK read from disk. Use the first PSK that works
                Dictionary<StreamType, ulong> encryptByStreamTypedPskToEncryptNew = this.persistedSettings.Value.EncryptByStreamType;

                // the current key id used to encrypt the flow is not found in the allowed keys
                this.logger.LogError("The PSK id {PSKid} to encrypt the USB stream is not found in the list of PSK.", pskIdUsb.ToString("X"));

                ulong fixedUsbPskId = 0;

                if (pskIds.Any())
                {
                    // the PSK list is not empty, just use the first one
                    fixedUsbPskId = pskIds.Keys.First();

                    this.logger.LogDebug("Use the first PSK id {PSKid} as fallback.", fixedUsbPskId.ToString("X"));
                }
                else
                {
                    // reset the PSK in the decoder to make sure the PSK key and the selected one are aligned.
                    this.encryptionProvider.ResetToDefaultPsks();

                    // update the list of PSK ids
                    pskIds = this.encryptionProvider.GetAllPsks();
                    // After the reset, the provider's default USB id is the one with a recreated
                    // key.
                    fixedUsbPskId = this.encryptionProvider.DefaultUsbPskId;
                    this.logger.LogDebug("The PSK list is empty. Reset to default PSK id {PSKid}.", fixedUsbPskId.ToString("X"));
                }

                encryptByStreamTypedPskToEncryptNew[StreamType.Usb] = fixedUsbPskId;

                this.persistedSettings.Value = this.persistedSettings.Value with
                {
                    EncryptByStreamType = encryptByStreamTypedPskToEncryptNew,
                    IsDataSet = true
                };
            }
        }

        // convert the PSKd stream to encrypt between enum formats
        Dictionary<ConvertIPTypes.StreamType, ulong> encryptByConvertIPStreamTypedPsk = this.persistedSettings.Value.EncryptByStreamType.ToDictionary(
            kp => this.mapper.Map<ConvertIPTypes.StreamType>(kp.Key),
            kp => kp.Value);

        // This shares the persisted dictionary instance. Configure replaces that dictionary rather
        // than changing it, so this field keeps the mapping applied at startup.
        this.effectivePskdIdBySteamType = this.persistedSettings.Value.EncryptByStreamType;

        // mute all configured streams first

        Dictionary<(ConvertIPTypes.StreamType, int), bool> effectiveStreamState = new();

        // These are the stream slots that are muted and restored around key configuration;
        // transmission video uses index 1. Other modes touch no stream.
        if (this.deviceStatusInfos.OperationalModeStatus == OperationalMode.Reception)
        {
            // encryption is allowed only on USB
            effectiveStreamState[(ConvertIPTypes.StreamType.Video, 0)] = false;
            effectiveStreamState[(ConvertIPTypes.StreamType.Usb, 0)] = false;
        }
        else if (this.deviceStatusInfos.OperationalModeStatus == OperationalMode.Transmission)
        {
            // encryption is allowed only on A/V
            effectiveStreamState[(ConvertIPTypes.StreamType.Video, 1)] = false; // B
            effectiveStreamState[(ConvertIPTypes.StreamType.Usb, 0)] = false;
        }

        // store the state of each stream
        foreach (var ess in effectiveStreamState.Keys)
        {
            // store the state
            (ConvertIPTypes.StreamType type, int index) = ess;
            // The current state is captured before muting so that each slot can be put back
            // exactly as it was.
            this.convertIP.TryGetStreamState(type, index, out bool effectiveState);
            effectiveStreamState[(type, index)] = effectiveState;
        }

        // mute the streams before we configure the PSK
        foreach (var ess in effectiveStreamState.Keys)
        {
            (ConvertIPTypes.StreamType type, int index) = ess;

            // mute the stream
            this.convertIP.SetStreamState(type, index, false);
        }

        // On failure the method returns here, leaving the slots muted and allEffectiveKeyIds
        // unchanged. On success, privacy is enabled on a slot only when its stream type has a
        // mapped PSK.
        ReturnCode returnCode = this.convertIP.ConfigurePrivacy(pskIds, encryptByConvertIPStreamTypedPsk);

        if (returnCode != ReturnCode.OK)
        {
            this.logger.LogError("Failed to configure the PSK.");
            return Task.FromResult(OperationOutcome.FailedModifyOperation);
        }

        // configure privacy on stream index 0 and 1 (dual transmission)
        foreach (var ess in effectiveStreamState)
        {
            // extract variables
            (ConvertIPTypes.StreamType type, int index) = ess.Key;
            bool encrypt = ess.Value;

            // configure
            this.convertIP.EnablePrivacyOnStream(type, index, encryptByConvertIPStreamTypedPsk.ContainsKey(type));
        }

        // restore the state
        foreach (var ess in effectiveStreamState.Keys)
        {
            // extract variables
            (ConvertIPTypes.StreamType type, int index) = ess;

            // restore the original state
            this.convertIP.SetStreamState(type, index, effectiveStreamState[(type, index)]);
        }

        // update the list of PSK ids
        this.allEffectiveKeyIds = new HashSet<ulong>(pskIds.Keys);

        return Task.FromResult(OperationOutcome.Success);
    }
}
