/*
 * Keeps the public form of the codec status, the codec settings and the installed-licence list,
 * mapping internal values with AutoMapper. Changes from the status and settings managers are
 * republished as PublicDataChanged events. Commands are forwarded to the managers, and the cached
 * values change only in the two handlers. Each handler unpacks a (path, value) tuple, strips the
 * "internal." prefix from the path and emits (operation, (path, new value)).
 */
using AppService.Licenses;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using System.Runtime.CompilerServices;
using InternalTypesVideoSettings = InternalTypes.VideoSettings;

namespace AppService.Controllers;

public class LicensesAdapter : ILicensesAdapter, IPublicDataEventSource
{
    private const string AdapterTag = "[Adapter/Settings/Licenses]";
    private readonly ILogger logger;
    private readonly IMapper mapper;
    private readonly ILicensesStatusManager licensesStatusManager;
    private readonly ILicensesSettingsManager licensesSettingsManager;

    /// <summary>
    /// Replaced rather than edited by the status handler, under adapterLock.
    /// </summary>
    private List<string> installedLicenses;
    private Codec codecStatus;
    private Codec codecSettings;

    private readonly object adapterLock = new object();

    public LicensesAdapter(ILogger<LicensesAdapter> logger, IMapper mapper, ILicensesStatusManager licensesStatusManager, ILicensesSettingsManager licensesSettingsManager)
    {
        this.logger = logger;
        this.mapper = mapper;
        this.licensesStatusManager = licensesStatusManager;
        this.licensesSettingsManager = licensesSettingsManager;
        this.licensesStatusManager.InternalDataChanged += InternalStatusDataChangedHandler;
        this.licensesSettingsManager.InternalDataChanged += InternalSettingsDataChangedHandler;

        this.codecStatus = this.mapper.Map<Codec>(this.licensesStatusManager.CurrentCodecStatus);
        // Taken from the manager as returned, without the mapper, unlike later updates in the
        // status handler.
        this.installedLicenses = this.licensesStatusManager.InstalledLicenses;
        this.codecSettings = this.mapper.Map<Codec>(this.licensesSettingsManager.CurrentCodecSettings);

        logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
    }

    public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

    public Codec CodecSettings
    {
        get { return this.codecSettings; }
    }

    public Codec CodecStatus
    {
        get { return this.codecStatus; }
    }

    public List<string> InstalledLicenses
    {
        get { return this.installedLicenses; }
    }

    public Task<OperationOutcome> UpdateLicensesList()
    {
        // Refreshes the manager's licence cache; a changed list reaches this adapter through
        // InternalStatusDataChangedHandler.
        return this.licensesStatusManager.UpdateLicenseCache();
    }

    public Task<OperationOutcome> SetCodecSettings(Codec newCodec)
    {
        // Maps the public codec to the internal video-settings codec; codecSettings changes only
        // when the settings manager reports the new value.
        return this.licensesSettingsManager.SetCodec(this.mapper.Map<InternalTypesVideoSettings.Codec>(newCodec));
    }

    //***********************
    // Data changed handlers
    //***********************
    private void InternalSettingsDataChangedHandler(object? sender, EventArgs<(DataOperation, object)> e)
    {
        var data = e.Value;

        string? subPath;
        object? value;
        // Accepts only a two-element tuple whose first item is a string path and whose second item
        // is non-null; anything else is dropped without logging or an event.
        if (data.Item2 is not ITuple tuple || tuple.Length != 2 || (subPath = tuple[0] as string) is null || (value = tuple[1]) is null)
        {
            return;
        }

        object internalValue = value;
        // Removes as many characters as the prefix has without checking them, so "internal.codec"
        // becomes "codec". A path shorter than nine characters makes Remove throw
        // ArgumentOutOfRangeException.
        string propertyPath = subPath.Remove(0, "internal.".Length);

        if (internalValue is null)
        {
            this.logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
            return;
        }

        // Only codec values are handled here; any other value type is ignored and no event is
        // raised.
        if (internalValue is InternalTypesVideoSettings.Codec newValue)
        {
            lock (this.adapterLock)
            {
                this.codecSettings = this.mapper.Map<Codec>(newValue);
            }

            this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((data.Item1, (propertyPath, this.codecSettings))));
        }
    }

    private void InternalStatusDataChangedHandler(object? sender, EventArgs<(DataOperation, object)> e)
    {
        var data = e.Value;

        string? subPath;
        object? value;
        // Same unpacking rule as the settings handler. Here both a codec and a string list are
        // accepted, and any other type is ignored.
        if (data.Item2 is not ITuple tuple || tuple.Length != 2 || (subPath = tuple[0] as string) is null || (value = tuple[1]) is null)
        {
            return;
        }

        object internalValue = value;
        string propertyPath = subPath.Remove(0, "internal.".Length);

        if (internalValue is null)
        {
            this.logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
            return;
        }

        if (internalValue is InternalTypesVideoSettings.Codec newCodec)
        {
            lock (this.adapterLock)
            {
                this.codecStatus = this.mapper.Map<Codec>(newCodec);
            }

            this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((data.Item1, (propertyPath, this.codecStatus))));
        }
        else if (internalValue is List<string> installedLicense)
        {
            lock (this.adapterLock)
            {
                // The list passes through the mapper before being cached and published.
                this.installedLicenses = this.mapper.Map<List < string >>(installedLicense);
            }

            this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((data.Item1, (propertyPath, this.installedLicenses))));
        }
    }
}
