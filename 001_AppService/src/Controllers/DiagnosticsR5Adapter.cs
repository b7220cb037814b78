/*
 * Caches mapped copies of the R5 diagnostic control settings, streaming data and other settings
 * held by a diagnostic manager, and forwards reads and writes to it. The cache is filled in the
 * constructor and later replaced only by the manager's InternalDataChanged event. Each change is
 * republished as PublicDataChanged. The async getters bypass the cache: they ask the manager to
 * refresh and map its current state.
 */
using AppService.Diagnostics;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;

namespace AppService.Controllers;

public class DiagnosticsR5Adapter : IDiagnosticsR5Adapter
{
	private readonly ILogger logger;
	private readonly IMapper mapper;
	private readonly IDiagnosticR5Manager manager;
	/// <summary>
	/// Guards the three cached objects. Property getters return the cached instance itself, not a
	/// copy.
	/// </summary>
	private readonly object adapterLock = new object();
	private R5DiagnosticControlSettings r5DiagnosticControlSettings = new R5DiagnosticControlSettings();
	private R5DiagnosticStreamingData r5DiagnosticData = new R5DiagnosticStreamingData();
	private R5OtherSettings r5OtherSettings = new R5OtherSettings();

	public event EventHandler<EventArgs<(DataOperation, object?)>>? PublicDataChanged;

	public R5DiagnosticControlSettings R5DiagnosticControlSettings
	{
		get
		{
			lock (adapterLock)
			{
				return r5DiagnosticControlSettings;
			}
		}
	}

	public R5DiagnosticStreamingData R5DiagnosticData
	{
		get
		{
			lock (adapterLock)
			{
				return r5DiagnosticData;
			}
		}
	}

	public R5OtherSettings R5OtherSettings
	{
		get
		{
			lock (adapterLock)
			{
				return r5OtherSettings;
			}
		}
	}

	private static string AdapterTag => "[Adapter/Settings/Diagnostics]";

	public DiagnosticsR5Adapter(ILoggerFactory loggerFactory,
		IMapper mapper,
		IDiagnosticR5Manager manager)
	{
		logger = loggerFactory.CreateLogger<DiagnosticsR5Adapter>();
		this.mapper = mapper;
		this.manager = manager;
		// Subscribed before InitCache, so a change reported during construction is handled through
		// the normal path.
		manager.InternalDataChanged += InternalDataChangedHandler;
		InitCache(manager);
		logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
	}

	public async Task<R5Status> GetDiagnosticR5StatusAsync()
	{
		// Refreshes the manager first so the mapped DeviceStatus is current. The result is not
		// stored in the cache.
		await manager.UpdateDiagnosticR5StatusAsync();
		return mapper.Map<R5Status>(manager.DeviceStatus);
	}

	public async Task<R5DiagnosticStreamingData> GetR5DiagnosticStreamingDataAsync()
	{
		// Refreshes and maps the manager's streaming data but does not replace r5DiagnosticData;
		// that changes only through the change handler.
		await manager.UpdateDiagnosticDataConfigAsync();
		return mapper.Map<R5DiagnosticStreamingData>(manager.DiagData);
	}

	public Task<OperationOutcome> SetR5DiagnosticControlSettingsAsync(R5DiagnosticControlSettings controlSettings)
	{
		// Passes on the mapped settings and returns the manager's outcome; the cache updates when
		// the manager reports the change back.
		return manager.SetR5DiagnosticControlSettingsAsync(mapper.Map<AppService.Diagnostics.R5.ControlSettings>(controlSettings));
	}

	public Task<OperationOutcome> SetDiagnosticOtherSettingsAsync(R5OtherSettings otherSettings)
	{
		return manager.SetDiagnosticOtherSettingsAsync(mapper.Map<AppService.Diagnostics.R5.OtherSettings>(otherSettings));
	}

	private void InitCache(IDiagnosticR5Manager manager)
	{
		lock (adapterLock)
		{
			r5DiagnosticControlSettings = mapper.Map<R5DiagnosticControlSettings>(manager.ControlSettings);
			r5DiagnosticData = mapper.Map<R5DiagnosticStreamingData>(manager.DiagData);
			r5OtherSettings = mapper.Map<R5OtherSettings>(manager.OtherSettings);
		}
	}

	private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation operation, object? updateValue)> args)
	{
		object updateValue = args.Value.updateValue;
		var operation = args.Value.operation;
		if (updateValue == null)
		{
			logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
			return;
		}
		// Event args are built under the lock but raised after it is released, so subscribers run
		// without holding adapterLock.
		EventArgs<(DataOperation operationType, object? newValue)> publicArgs = null;
		lock (adapterLock)
		{
			// A value of any other type matches no case, leaves publicArgs null, and is dropped
			// without a log or an event.
			switch (updateValue)
			{
				case AppService.Diagnostics.R5.ControlSettings settings:
				{
					r5DiagnosticControlSettings = mapper.Map<R5DiagnosticControlSettings>(settings);
					publicArgs = new EventArgs<(DataOperation, object?)>((operation, r5DiagnosticControlSettings));
					break;
				}
				case AppService.Diagnostics.R5.StreamingConfig streamingConfig:
				{
					r5DiagnosticData = mapper.Map<R5DiagnosticStreamingData>(streamingConfig);
					publicArgs = new EventArgs<(DataOperation, object?)>((operation, r5DiagnosticData));
					break;
				}
				case AppService.Diagnostics.R5.OtherSettings other:
				{
					r5OtherSettings = mapper.Map<R5OtherSettings>(other);
					publicArgs = new EventArgs<(DataOperation, object?)>((operation, r5OtherSettings));
					break;
				}
			}
		}
		if (publicArgs != null)
		{
			PublicDataChanged?.Invoke(this, publicArgs);
		}
	}
}
