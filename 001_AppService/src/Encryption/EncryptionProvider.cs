using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FileStore;
using InternalTypes;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;

namespace AppService.Encryption;

/// <summary>Implementation of <see cref="IEncryptionProvider"/>.</summary>
public class EncryptionProvider : IEncryptionProvider
{
    /// <summary>The logger for this service</summary>
    private readonly ILogger logger;

    /// <summary>The persisted settings</summary>
    private readonly IFileStore<EncryptionProviderData> persistedSettings;

    /// <summary>The lock to handle</summary>
    private readonly object syncLock = new();

    /// <summary>Initializes a new instance of the <see cref="EncryptionProvider"/> class with access to data.</summary>
    /// <param name="loggerFactory">The logger factory.</param>
    /// <param name="fileStoreFactory">The file store factory.</param>
    public EncryptionProvider(ILoggerFactory loggerFactory, IFileStoreFactory fileStoreFactory)
    {
        this.logger = loggerFactory.CreateLogger<EncryptionManager>();
        // The keys are stored encrypted in one file, apart from the per-mode stream mapping, so
        // both modes share one key set.
        string path = "StreamKeys.json.crypted";

        this.persistedSettings = fileStoreFactory.CreateEncrypted<EncryptionProviderData>(
            Path.Combine(path),
            key: new byte[32], // array of 32 bytes used for the key
            initVector: new byte[16], // array of 16 bytes used for the IV (salt)
            TimeSpan.FromMilliseconds(1500));

        // initialize the data
        this.InitData();
    }

    /// <inheritdoc/>
    public ulong DefaultUsbPskId => 0xABCDEF0123456789;

    /// <inheritdoc/>
    public ulong DefaultAudioPskId => 0xBBCDEF9301267845;

    /// <inheritdoc/>
    public ulong DefaultVideoPskId => 0xCBCDEF5678901234;

    /// <inheritdoc/>
    public OperationOutcome ResetToDefaultPsks()
    {
        // generate PSK for USB
        byte[] defaultUsbPsk = Convert.FromHexString("00000000000000000000000000000001");

        // generate PSK for audio
        byte[] defaultAudioPsk = Convert.FromHexString("00000000000000000000000000000002");

        // generate PSK for video
        byte[] defaultVideoPsk = Convert.FromHexString("00000000000000000000000000000003");

        // This replaces the whole collection and drops any keys that were configured. Each default
        // key is 16 bytes, which matches the length SetPsk requires.
        var pskBytesById = new Dictionary<ulong, byte[]>()
        {
            // USB PSK
            [this.DefaultUsbPskId] = defaultUsbPsk,

            // Audio PSK
            [this.DefaultAudioPskId] = defaultAudioPsk,

            // Video PSK
            [this.DefaultVideoPskId] = defaultVideoPsk,
        };

        // set the new PSK and mark the collection as set
        this.persistedSettings.Value = this.persistedSettings.Value with
        {
            PskBytesById = pskBytesById,
            IsDataSet = true
        };

        // This always reports success.
        return OperationOutcome.Success;
    }

    /// <inheritdoc/>
    public OperationOutcome SetPsk(Dictionary<string, string> pskByIds)
    {
        // before we do anything, remove entries with a void PSK id
        Dictionary<string, string> cleanDictionary = pskByIds.Where(kp => !string.IsNullOrWhiteSpace(kp.Key)).ToDictionary(kp => kp.Key, kp => kp.Value);

        // new space is available only for 4 PSKs
        if (cleanDictionary.Count > 4)
        {
            // Blank or whitespace ids are dropped before the limit is checked, so at most 4
            // entries with real ids are accepted.
            this.logger.LogError("Maximum number of 4 PSKs reached, {PskCount} were configured.", pskByIds.Count);
            return OperationOutcome.FailedMaxPskReached;
        }

        lock (this.syncLock)
        {
            // convert the PSKs
            var newPskBytesById = new Dictionary<ulong, byte[]>();

            // The result replaces the whole collection, so stored ids missing from the input are
            // removed. Ids that parse to the same value, such as "1a" and "1A", collapse to one
            // entry and the last one wins.
            foreach (var kp in cleanDictionary)
            {
                // validate the PSK id
                if (!ulong.TryParse(kp.Key, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ulong pskId))
                {
                    this.logger.LogError("PSK ID '{PskId}' is not a valid hexedecimal string.", kp.Key);
                    return OperationOutcome.FailedMalFormattedPsk;
                }

                // convert the PSK from string to byte[]
                if (!string.IsNullOrWhiteSpace(kp.Value))
                {
                    byte[] pskBytes;
                    // FromHexString throws FormatException on an odd length or a non-hex
                    // character. A 16-byte key needs exactly 32 hex digits.
                    try
                    {
                        // the PSK as a string contains a number, string or a combination of them
                        pskBytes = Convert.FromHexString(kp.Value);
                    }
                    catch (FormatException ex)
                    {
                        this.logger.LogError(ex, "PSK is not a valid hexedecimal string.");
                        return OperationOutcome.FailedMalFormattedPsk;
                    }

                    if (pskBytes.Length != 16)
                    {
                        this.logger.LogError("PSK is not a 16-bytes long hexedecimal string.");
                        return OperationOutcome.FailedMalFormattedPsk;
                    }

                    // add a new entry in the collection
                    newPskBytesById[pskId] = pskBytes;
                }
                else
                {
                    // the PSK id is the argument and it is void
                    if (this.persistedSettings.Value.PskBytesById.TryGetValue(pskId, out var existingPskBytes))
                    {
                        // the PSK id is existing, keep it as-is
                        newPskBytesById[pskId] = existingPskBytes;
                    }
                    else
                    {
                        // this is not valid. The PSK id was not found in the existing collection
                        this.logger.LogError("PSK ID '{PskId}' not found in the existing data.", kp.Key);
                        return OperationOutcome.FailedPskNotFoundToAssign;
                    }
                }
            }

            // check if something changed
            if (this.persistedSettings.Value.PskBytesById.Count == newPskBytesById.Count)
            {
                // quick check to verify if the flow key list has the same length
                bool noChanges = true;
                // Same count and every stored id mapped to equal bytes means nothing changed.
                // Bytes are compared by content, so new arrays with the same values still count as
                // unchanged.
                foreach (var kp in this.persistedSettings.Value.PskBytesById)
                {
                    if (!newPskBytesById.TryGetValue(kp.Key, out byte[]? newValue) || !kp.Value.SequenceEqual(newValue))
                    {
                        noChanges = false;
                        break;
                    }
                }

                if (noChanges)
                {
                    this.logger.LogInformation("No change in the PSKs data.");
                    return OperationOutcome.ResultNoOperation;
                }
            }

            // set the new PSK and mark the collection as set
            this.persistedSettings.Value = this.persistedSettings.Value with
            {
                PskBytesById = newPskBytesById,
                IsDataSet = true
            };

            // Success means the collection was replaced, even if only the order of entries differs
            // from the input.
            return OperationOutcome.Success;
        }
    }

    /// <inheritdoc/>
    public Dictionary<ulong, byte[]> GetAllPsks()
    {
        lock (this.syncLock)
        {
            // This is a shallow copy: callers may add or remove entries freely, but the byte
            // arrays are the stored instances. A null collection yields an empty dictionary.
            return this.persistedSettings.Value.PskBytesById != null
                ? new(this.persistedSettings.Value.PskBytesById)
                : new();
        }
    }

    /// <inheritdoc/>
    public bool TryGetPsk(ulong pskId, [NotNullWhen(true)] out byte[]? pskBytes)
    {
        lock (this.syncLock)
        {
            // An id mapped to a null array is reported as not found.
            if (this.persistedSettings.Value.PskBytesById.TryGetValue(pskId, out pskBytes) && pskBytes is not null)
            {
                return true;
            }
        }

        pskBytes = null;
        return false;
    }

    /// <summary>loads base data from file if exist.</summary>
    private void InitData()
    {
        // no PSK id was configured yet
        if (this.persistedSettings.Value.IsDataSet == false)
        {
            // After construction the store is always marked as set, either from the file or from
            // these defaults.
            this.logger.LogInformation("No encryption keys found. Default key will be created.");
            this.ResetToDefaultPsks();
        }
    }
}
