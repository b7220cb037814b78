/*
 * Polls the native device status on a one-shot timer and turns each snapshot into managed status
 * objects for PTP, network ports, NMOS registration, temperature, audio and video streams, USB,
 * HDMI, buttons and overlay. It raises one change event per category, and only when the new value
 * differs from the cached one. Initialize runs a first poll with state true, then arms the timer.
 * Each poll reads the status under SyncLock, runs the Signal methods in a fixed order, and then
 * stores the raw snapshot as previousStatus, which the network and stream methods compare against.
 * The cached fields are both the comparison baseline and what the Current properties return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;

using ConvertIP.NativeMethods;
using ConvertIP.Types;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using NetworkInterface = ConvertIP.Types.NetworkInterface;

namespace ConvertIP
{
	/// <summary>
	/// Every event is raised on the polling thread (or inside Initialize for the first poll),
	/// outside SyncLock. A handler that throws skips the remaining Signal steps of that poll and
	/// goes to the throttled error logging.
	/// </summary>
	public class R5Provider : ConvertIPActions, IR5StatusProvider
	{
		#region Events
		public event EventHandler<R5StatusChangedEventArgs<PtpStatus>>? PtpStatusChanged;
		public event EventHandler<R5StatusChangedEventArgs<StreamStatusBase>>? BaseStreamStatusChanged;
		public event EventHandler<R5StatusChangedEventArgs<NetworkInterface>>? NetworkStatusChanged;
		public event EventHandler<R5StatusChangedEventArgs<bool>>? NmosResourceRegisteredStateChanged;
		public event EventHandler<R5StatusChangedEventArgs<TemperatureStatus>>? TemperatureStatusChanged;
		public event EventHandler<R5StatusChangedEventArgs<VideoInfo>>? VideoSignalInfoChanged;
		public event EventHandler<R5StatusChangedEventArgs<(int streamIndex, AudioInfo data)>>? AudioSignalInfoChanged;
		public event EventHandler<R5StatusChangedEventArgs<HdmiStatus>>? HdmiStatusChanged;
		public event EventHandler<R5StatusChangedEventArgs<ActionButtonState>>? ButtonStateChanged;
		public event EventHandler<R5StatusChangedEventArgs<CipUsbStatus>>? UsbStatusChanged;
		public event EventHandler<R5StatusChangedEventArgs<CipOverlayStatus>>? OverlayStatusChanged;
		#endregion

		#region Fields
		private readonly ILogger logger;
		private VideoInfo videoSignalInfo;
		private bool nmosRegisteredStatus;
		/// <summary>
		/// The timer is one-shot and is re-armed in the finally block, so this is the gap between
		/// the end of one poll and the start of the next, and polls never overlap.
		/// </summary>
		private readonly TimeSpan statusPollingInterval = TimeSpan.FromMilliseconds(1250);
		/// <summary>
		/// Within this window, repeats of the same kind of exception are only counted, not logged.
		/// </summary>
		private readonly TimeSpan recurringExceptionLoggingInterval = TimeSpan.FromMinutes(15);
		private Timer? statusPollingTimer = null;
		private readonly Dictionary<int, NetworkInterface> networkStatus = new();
		private readonly Dictionary<int, VideoStreamStatus> videoStatus = new();
		private readonly Dictionary<int, AudioStreamStatus> audioStatus = new();
		private readonly Dictionary<int, AudioInfo> audioSignalInfo = new();
		private ActionButtonState buttonsState;
		/// <summary>
		/// Null until the first failure. Afterwards it holds the last exception logged, when it was
		/// logged, and how many times it has occurred since.
		/// </summary>
		private RecurringPollingException? pollingException;
		/// <summary>
		/// Until the first successful poll this is the default struct, so its array fields are
		/// null; readers guard with ?. and fall back to 0 or default.
		/// </summary>
		private NativeMethods.NativeMethods.Cip_Status previousStatus;
		private TemperatureStatus temperatureStatus = new();
		/// <summary>
		/// Each port's value is recorded the first time that port is seen and is never refreshed
		/// afterwards.
		/// </summary>
		private Dictionary<int, int> sfpHwDetectedSpeeds = new();
		private PtpStatus ptpStatus = new();
		/// <summary>
		/// This starting baseline has both sides disconnected and zeroed 128-byte EDIDs, so the
		/// first poll raises HdmiStatusChanged only if a side is already connected.
		/// </summary>
		private HdmiStatus hdmiStatus = new() { IsInputConnected = false, IsOutputConnected = false, CurrentInputEdid = new byte[128], CurrentOutputEdid = new byte[128] };
		private CipUsbStatus cipUsbStatus = new();
		private CipOverlayStatus cipOverlayStatus;
		/// <summary>
		/// Both this flag and sdpAudioChanged must be set before ResetSdpNmosChange is called and
		/// the two flags are cleared.
		/// </summary>
		private bool sdpVideoChanged;
		private bool sdpAudioChanged;

		#endregion

		public R5Provider(ILoggerFactory loggerFactory)
			: base(loggerFactory)
		{
			logger = loggerFactory.CreateLogger<R5Provider>();
		}

		#region Public Properties

		public bool IsRxMode => Caps.m_bIsRX;
		public bool IsJpegXsMode => Caps.m_bIsJpegxsSupported;

		/// <summary>
		/// Returns a shallow copy, so callers cannot change the cache, but they see the same
		/// NetworkInterface or int values.
		/// </summary>
		public Dictionary<int, int> SfpHardwareDetectedSpeeds => new (sfpHwDetectedSpeeds);

		public PtpStatus CurrentPtpStatus => this.ptpStatus;

		public Dictionary<int, NetworkInterface> CurrentNetworkStatus => new(networkStatus);
		public bool CurrentNmosResourceRegisteredStatus => nmosRegisteredStatus;

		public TemperatureStatus CurrentTemperatureStatus => this.temperatureStatus;

		/// <summary>
		/// Unlike the network and video status properties, this returns the live dictionary, so
		/// callers see later poll updates as they happen.
		/// </summary>
		public Dictionary<int, AudioStreamStatus> CurrentAudioStreamStatus => audioStatus;

		public Dictionary<int, AudioInfo> CurrentAudioSignalInfo => audioSignalInfo;

		public Dictionary<int, VideoStreamStatus> CurrentVideoStreamStatus => new(videoStatus);
		public VideoInfo CurrentVideoSignalInfo => videoSignalInfo;
		public CipUsbStatus CurrentUsbStatus => this.cipUsbStatus;
		public CipOverlayStatus CurrentOverlayStatus => this.cipOverlayStatus;

		public HdmiStatus CurrentHdmiStatus => hdmiStatus;

		#endregion

		/// <summary>
		/// The first poll runs synchronously before the timer exists, so its finally step finds a
		/// null timer and does not reschedule. Passing true marks it as the first status for
		/// network logging. Initialization fails without polling when the base initialization
		/// fails.
		/// </summary>
		public override bool Initialize()
		{
			if (base.Initialize())
			{
				// Perform a first poll to update the network interface(s) state
				OnPollingTimerElapsed(true);

				// The period is infinite, so the timer fires only once here; each callback re-arms
				// it with Change.
				statusPollingTimer = new Timer(OnPollingTimerElapsed, null, statusPollingInterval, Timeout.InfiniteTimeSpan);

				return true;
			}
			return false;
		}

		/// <summary>
		/// The timer is released only on an explicit dispose and only once. The base dispose always
		/// runs afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				if (disposing)
				{
					statusPollingTimer?.Dispose();
					statusPollingTimer = null;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Any native state with no case here, including unknown values, is reported as Disabled.
		/// </summary>
		private static PtpState ConvertToPtpState(NativeMethods.NativeMethods.Cip_PtpState cipState)
			=> cipState switch
			{
				NativeMethods.NativeMethods.Cip_PtpState.PTP_STATE_DISABLED => PtpState.Disabled,
				NativeMethods.NativeMethods.Cip_PtpState.PTP_STATE_LEADER => PtpState.Leader,
				NativeMethods.NativeMethods.Cip_PtpState.PTP_STATE_FOLLOWER_NO_LEADER_FOUND => PtpState.FollowerNoLeaderFound,
				NativeMethods.NativeMethods.Cip_PtpState.PTP_STATE_FOLLOWER_UNLOCKED => PtpState.FollowerUnlocked,
				NativeMethods.NativeMethods.Cip_PtpState.PTP_STATE_FOLLOWER_LOCKING_IN_RESET => PtpState.FollowerLockingInReset,
				NativeMethods.NativeMethods.Cip_PtpState.PTP_STATE_FOLLOWER_LOCKING_IN_PROGRESS => PtpState.FollowerLockingInProgress,
				NativeMethods.NativeMethods.Cip_PtpState.PTP_STATE_FOLLOWER_LOCKED => PtpState.FollowerLocked,
				NativeMethods.NativeMethods.Cip_PtpState.PTP_STATE_CHANGE_IN_PROGRESS => PtpState.ChangeInProgress,
				_ => PtpState.Disabled
			};

		#region Poll and dispatch events

		/// <summary>
		/// The state argument is true only on the call from Initialize; timer callbacks pass null,
		/// so isFirstStatus becomes null.
		/// </summary>
		private void OnPollingTimerElapsed(object? state)
		{
			try
			{
				NativeMethods.NativeMethods.Cip_Status? status;

				// Only the native status read is locked. The conversions and event raising below
				// run outside the lock so handlers do not hold it.
				lock (SyncLock)
				{
					if (!GetStatus(out status))
					{
						logger.LogError("Error when querying the R5 status.");
						return;
					}
				}

				// The order matters for the stream methods: they read previousStatus, which still
				// holds the last snapshot until the final assignment below.
				SignalPtpStatusWhenChanged(status.Value);
				SignalNetworkStatusWhenChanged(status.Value, state as bool?);
				SignalNmosResourceRegisteredStatusChanged(status.Value);
				SignalTemperatureStatusChanged(status.Value);
				SignalStreamingStatusWhenChanged(status.Value);
				SignalUsbStatusChanged(status.Value);
				SignalHdmiStatusWhenChanged(status.Value.m_oHdmiState);
				SignalActionButtonWhenChanged(status.Value.m_oButtonStateAction);
				SignalOverlayStatusWhenChanged(status.Value.m_oOverlay);

				// This is skipped when any step throws, so the next poll compares against the
				// older snapshot and may detect the same change again.
				previousStatus = status.Value;
			}
			catch (Exception ex)
			{
				// Counts as a recurrence when the exception type matches or the Source matches.
				// Example: three identical failures within 15 minutes log only the first and count
				// the others; the next one after 15 minutes logs the count and elapsed seconds,
				// then resets.
				if (pollingException != null)
				{
					DateTimeOffset now = DateTimeOffset.UtcNow;
					if (pollingException.Exception.GetType() == ex.GetType() || pollingException.Exception.Source == ex.Source)
					{
						if (now - pollingException.LastLogUpdated < recurringExceptionLoggingInterval)
						{
							// A with-expression creates a new record with the count incremented;
							// nothing is logged.
							pollingException = pollingException with { Occurrence = pollingException.Occurrence + 1 };
						}
						else
						{
							logger.LogError(ex, "Failure when polling or when updating the status. Exception occurred {PollingExceptionOccurrence} times in the last {DelayLogRecurringPollingException}s", pollingException.Occurrence, (now - pollingException.LastLogUpdated).TotalSeconds);
							// Restarts the window at now with a count of 1.
							pollingException = pollingException with { Occurrence = 1, LastLogUpdated = now };
						}
					}
					else
					{
						// When a different exception arrives, the summary for the previous run is
						// logged only if it repeated, then tracking restarts with the new
						// exception.
						if (pollingException.Occurrence > 1)
						{
							logger.LogError(ex, "Failure when polling or when updating the status. Exception occurred {PollingExceptionOccurrence} times in the last {DelayLogRecurringPollingException}s", pollingException.Occurrence, (now - pollingException.LastLogUpdated).TotalSeconds);
						}
						pollingException = new RecurringPollingException(ex, DateTimeOffset.UtcNow, 1);
						logger.LogError(ex, "Failure when polling or when updating the status.");
					}
				}
				else
				{
					pollingException = new RecurringPollingException(ex, DateTimeOffset.UtcNow, 1);
					logger.LogError(ex, "Failure when polling or when updating the status.");
				}
			}
			finally
			{
				// This runs on success, on failure and after the early return, so polling
				// continues after errors; after Dispose the timer is null and nothing is
				// rescheduled.
				statusPollingTimer?.Change(statusPollingInterval, Timeout.InfiniteTimeSpan);
			}
		}

		/// <summary>
		/// Builds the full PTP snapshot each poll and relies on the type's inequality operator to
		/// decide whether to notify.
		/// </summary>
		private void SignalPtpStatusWhenChanged(NativeMethods.NativeMethods.Cip_Status latestStatus)
		{
			var newPtpStatus = new PtpStatus()
			{
				State = ConvertToPtpState(latestStatus.m_eState),
				ClockIdentity = latestStatus.m_auiClockIdentity,
				SyncInterval = latestStatus.m_iLogSyncInterval,
				OffsetFromMasterInSec = latestStatus.m_iOffsetFromMaster_s,
				OffsetFromMasterInNSec = latestStatus.m_iOffsetFromMaster_ns,
			};


			// We cannot pass an anonymous type as arguments to events, hence do the check for equality manually
			if (newPtpStatus != ptpStatus)
			{
				// The event args are built before the field is overwritten so they carry the old
				// value.
				var eventArgs = new R5StatusChangedEventArgs<PtpStatus>(ptpStatus, newPtpStatus);

				ptpStatus = newPtpStatus;

				PtpStatusChanged?.Invoke(this, eventArgs);
			}
		}

		/// <summary>
		/// Signal info is updated before stream status. In the pairing of the SDP flags, the audio
		/// stream status step runs before the video one.
		/// </summary>
		private void SignalStreamingStatusWhenChanged(NativeMethods.NativeMethods.Cip_Status latestStatus)
		{
			var masterEnable = latestStatus.m_oMasterEnable;

			SignalAudioInfoChanged(latestStatus);
			SignalVideoInfoChanged(latestStatus);
			SignalAudioStreamStatusChanged(latestStatus, masterEnable);
			SignalVideoStreamStatusChanged(latestStatus, masterEnable);			
		}

		/// <summary>
		/// Handles only ports 0 to 2. The first-poll flag affects logging only: when a port is
		/// unchanged it still logs its state once.
		/// </summary>
		private void SignalNetworkStatusWhenChanged(NativeMethods.NativeMethods.Cip_Status latestStatus, bool? isFirstStatus)
		{
			for (int instance = 0; instance < 3; instance++)
			{
				var sfp = latestStatus.m_aoNetworks[instance];

				// Null on the first poll because previousStatus has no network array yet.
				var previousSfp = previousStatus.m_aoNetworks?.ElementAtOrDefault(instance);

				if (!sfpHwDetectedSpeeds.ContainsKey(instance))
				{
					sfpHwDetectedSpeeds[instance] = sfp.m_oSfpHardwareDetectedSpeed.GetLinkSpeed();
				}

				var IPv4Address = sfp.m_oIPv4Settings.m_oAddress;
				var IPv4Subnet = sfp.m_oIPv4Settings.m_oSubnetMask;
				var IPv4Gateway = sfp.m_oIPv4Settings.m_oGateway;
				var IPv4Dns = sfp.m_oIPv4Settings.m_oDnsAddress;
				var IPv4SearchDomain = new List<string>();
				// Four search domain slots are read; blank or whitespace entries are dropped, so
				// the list may be shorter or empty.
				for (int sd = 0; sd < 4; ++sd)
				{
					if (!String.IsNullOrWhiteSpace(sfp.m_oIPv4Settings.m_aoSearchDomain[sd].szValue))
						IPv4SearchDomain.Add(sfp.m_oIPv4Settings.m_aoSearchDomain[sd].szValue);
				}
				bool IPv4isStatic = sfp.m_oIPv4Settings.m_bStatic;
				bool IPv4isLLMNR = sfp.m_oIPv4Settings.m_bLLMNR;
				bool IPv4isMDNS = sfp.m_oIPv4Settings.m_bMDNS;

				var IPv6Address = sfp.m_oIPv6Settings.m_oAddress;
				var IPv6PrefixLen = sfp.m_oIPv6Settings.m_uiPrefixLen;
				var IPv6Gateway = sfp.m_oIPv6Settings.m_oGateway;
				var IPv6Dns = sfp.m_oIPv6Settings.m_oDnsAddress;
				bool IPv6isStatic = sfp.m_oIPv6Settings.m_bStatic;
				bool IPv6isLLMNR = sfp.m_oIPv6Settings.m_bLLMNR;
				bool IPv6isMDNS = sfp.m_oIPv6Settings.m_bMDNS;
				var IPv6SearchDomain = new List<string>();
				for (int sd = 0; sd < 4; ++sd)
				{
					if (!String.IsNullOrWhiteSpace(sfp.m_oIPv6Settings.m_aoSearchDomain[sd].szValue))
						IPv6SearchDomain.Add(sfp.m_oIPv6Settings.m_aoSearchDomain[sd].szValue);
				}

				bool isDisconnected = sfp.m_eNetworkPortState.IsDisconnected();

				var macBytes = sfp.m_oMacAddress.auiMac;
				var linkSpeedMbps = (int)sfp.m_eNetworkPortState.GetLinkSpeed();

				// An all-zero IPv4 address marks IPv4 as disabled and is shown as an empty string;
				// the netmask and gateway are also blank when zero. IPv6 counts as enabled
				// whenever its address byte array is non-empty.
				var newInterface = new NetworkInterface()
				{
					Name = $"lan{instance}",
					MacAddress = new PhysicalAddress(macBytes),
					LinkSpeed = linkSpeedMbps,
					IsConnected = !isDisconnected,

					IPv4Enabled = !IPv4Address.IsZero(),
					IPv4Address = !IPv4Address.IsZero() ? IPv4Address.ToString() : string.Empty,
					IPv4Netmask = !IPv4Subnet.IsZero() ? IPv4Subnet.ToString() : string.Empty,
					IPv4Gateway = !IPv4Gateway.IsZero() ? IPv4Gateway.ToString() : string.Empty,
					IPv4Dns = IPv4Dns.ToString() ?? string.Empty,
					IPv4SearchDomain = IPv4SearchDomain,
					IsIpv4Static = IPv4isStatic,
					IsIpv4LlmnrActive = IPv4isLLMNR,
					IsIpv4MdnsActive = IPv4isMDNS,

					IPv6Enabled = (IPv6Address.addr.Length != 0),
					IPv6Address = (IPv6Address.addr.Length != 0) ? IPv6Address.ToString() : string.Empty,
					IPv6PrefixLen = IPv6PrefixLen,
					IPv6Gateway = (IPv6Gateway.addr.Length != 0) ? IPv6Gateway.ToString() : string.Empty,
					IPv6Dns = IPv6Dns.ToString() ?? string.Empty,
					IPv6SearchDomain = IPv6SearchDomain,
					IsIpv6Static = IPv6isStatic,
					IsIpv6LlmnrActive = IPv6isLLMNR,
					IsIpv6MdnsActive = IPv6isMDNS
				};

				// On the first poll the port has no entry, so the old value is null, the
				// comparison differs, and an event with a null old value is raised.
				networkStatus.TryGetValue(instance, out var currentNetworkStatus);

				// We cannot pass an anonymous type as arguments to events, hence do the check for equality manually
				if (!newInterface.Equals(currentNetworkStatus))
				{
					var eventArgs = new R5StatusChangedEventArgs<NetworkInterface>(currentNetworkStatus, newInterface);

					networkStatus[instance] = newInterface;

					// Port 0 raises the event but never writes the IPCHANGE log. The other ports
					// log only when the raw IPv4 text or port state differs from the previous
					// snapshot.
					if (instance != 0)
					{
						var ipChangeFromPrev = sfp.m_oIPv4Settings.m_oAddress.ToString() != previousSfp?.m_oIPv4Settings.m_oAddress.ToString();
						var linkStateChangeFromPrev = sfp.m_eNetworkPortState != previousSfp?.m_eNetworkPortState;
						if (ipChangeFromPrev || linkStateChangeFromPrev)
                        {
							logger.LogInformation("[IPCHANGE] SFP{LanIndex} is {Status}, IPv4={IPAddress}.", instance, sfp.m_eNetworkPortState, sfp.m_oIPv4Settings.m_oAddress.ToString());
						}
					}

					NetworkStatusChanged?.Invoke(this, eventArgs);
				}
				else if (isFirstStatus == true)
				{
					// Reached only when the first-poll flag is set and the port already has an
					// equal cached entry.
					logger.LogInformation("[IPCHANGE] SFP{LanIndex} is {Status}, IPv4={IPAddress}.", instance, sfp.m_eNetworkPortState, sfp.m_oIPv4Settings.m_oAddress.ToString());
				}
			}
		}

		/// <summary>
		/// Starts from false, so a device that is already registered raises one event on the first
		/// poll.
		/// </summary>
		private void SignalNmosResourceRegisteredStatusChanged(NativeMethods.NativeMethods.Cip_Status latestStatus)
		{
			var newStatus = latestStatus.m_bIsNmosResourcesRegistered;
			if (newStatus != nmosRegisteredStatus)
			{
				var eventArgs = new R5StatusChangedEventArgs<bool>(nmosRegisteredStatus, newStatus);

				nmosRegisteredStatus = newStatus;

				NmosResourceRegisteredStateChanged?.Invoke(this, eventArgs);
			}
		}

		/// <summary>
		/// The two module temperatures come from network ports 1 and 2; port 0 is not included.
		/// </summary>
		private void SignalTemperatureStatusChanged(NativeMethods.NativeMethods.Cip_Status latestStatus)
		{
			var newStatus = new TemperatureStatus()
			{
				Temperature = (int)latestStatus.m_iTemperature,
				TemperatureLimit = (int)latestStatus.m_iTemperatureLimit,
				Sfp1ModuleTemperature = latestStatus.m_aoNetworks[1].m_iTemp,
				Sfp2ModuleTemperature = latestStatus.m_aoNetworks[2].m_iTemp,
			};

			if (newStatus != temperatureStatus)
			{
				// The threshold applies in either direction. The first poll compares against the
				// default TemperatureStatus, so it can log here.
				if (Math.Abs(newStatus.Temperature - temperatureStatus.Temperature) > 100)
				{
					logger.LogDebug("Temperature increased by more than 100 degrees, latest temperature={latestTemp}, previous temperature={previousTemp}.", newStatus.Temperature, temperatureStatus.Temperature);
				}

				var eventArgs = new R5StatusChangedEventArgs<TemperatureStatus>(temperatureStatus, newStatus);

				temperatureStatus = newStatus;

				TemperatureStatusChanged?.Invoke(this, eventArgs);
			}
		}

		/// <summary>
		/// Covers every hardware audio slot reported in the presence array, not only the active
		/// stream.
		/// </summary>
		private void SignalAudioInfoChanged(NativeMethods.NativeMethods.Cip_Status latestStatus)
		{
			for (int hwstIndex = 0; hwstIndex < latestStatus.m_abAudioPresent.Length; hwstIndex++)
			{
				audioSignalInfo.TryGetValue(hwstIndex, out var currentAudioSignalInfo);

				AudioInfo newAudioSignalInfo;
				// A slot with no audio gets an empty AudioMode tagged PCM, so a slot that stays
				// absent compares equal across polls.
				if (latestStatus.m_abAudioPresent[hwstIndex])
				{
					 newAudioSignalInfo = new AudioInfo()
					 {
						AudioDataType = (AudioDataType)latestStatus.m_aoAudio[hwstIndex].m_oAudioDesc.m_oAudioFormat.eDataType,
						AudioMode = new AudioMode()
						{
							ChannelNumber = latestStatus.m_aoAudio[hwstIndex].m_oAudioDesc.m_oAudioFormat.uiNbChannel,
							SampleRate = latestStatus.m_aoAudio[hwstIndex].m_oAudioDesc.m_oAudioFormat.uiSampleRate,
							BitDepth = latestStatus.m_aoAudio[hwstIndex].m_oAudioDesc.m_oAudioFormat.uiSampleSize,
							MeasuredSampleRate = latestStatus.m_aoAudio[hwstIndex].m_oAudioDesc.m_oAudioFormat.uiMeasSmplRate
						}
					};
				}
				else
				{
					newAudioSignalInfo = new AudioInfo()
					{
						AudioMode = new AudioMode(),
						AudioDataType = AudioDataType.PCM
					};
				}

				if (newAudioSignalInfo != currentAudioSignalInfo)
				{	
					// The old value is null on the first sight of a slot and is replaced with an
					// empty AudioInfo for the event.
					var eventArgs = new R5StatusChangedEventArgs<(int, AudioInfo)>((hwstIndex, currentAudioSignalInfo ?? new AudioInfo()), (hwstIndex, newAudioSignalInfo));

					audioSignalInfo[hwstIndex] = newAudioSignalInfo;

					AudioSignalInfoChanged?.Invoke(this, eventArgs);
				}
			}			
		}
		/// <summary>
		/// Tracks only the single audio stream returned by GetAllIndexesForStream. In TX mode the
		/// indexes depend on whether the audio source is digital. The cache is keyed by the R5
		/// stream index.
		/// </summary>
		private void SignalAudioStreamStatusChanged(NativeMethods.NativeMethods.Cip_Status latestStatus, NativeMethods.NativeMethods.Cip_MasterEnable masterEnable)
		{
			R5IndexObject indexes = GetAllIndexesForStream(StreamType.Audio);
			if(IsRxMode == false)
            {
				indexes = GetAllIndexesForStream(StreamType.Audio, GetAudioSource() == AudioSource.Digital);
			}
			int nmosIndex = indexes.NmosIndex;
			int storageIndex = indexes.StorageIndex;
			int hwStreamIndex = indexes.HwStreamIndex;
			int r5StreamIndex = indexes.R5StreamIndex;

			var audioStream = new NativeMethods.NativeMethods.Cip_AudioStream();
			var audioStreamstatus = latestStatus.m_aoAudio[hwStreamIndex];
			audioStatus.TryGetValue(r5StreamIndex, out var currentAudioStreamStatus);

			StreamConnectionStatus streamConnectionStatus;
			string? streamLabel;
			string? sdpUrl;
			bool? isEncrypted;
			AudioMode audioMode;

			// The native stream configuration is queried again only when the connection count
			// grew, the NMOS stream state changed, or SdpUrlChanged is set. Otherwise the cached
			// label, URL, encryption and mode are reused.
			if (latestStatus.m_aoNetAudio[hwStreamIndex].m_uiConnectionCount > (previousStatus.m_aoNetAudio?[hwStreamIndex].m_uiConnectionCount ?? 0) ||
				latestStatus.m_aoStreams[nmosIndex].m_eState != (previousStatus.m_aoStreams?[nmosIndex].m_eState ?? default) || this.SdpUrlChanged)
			{
				lock (SyncLock)
				{
					CipApi.Cip_GetAudioStream((uint)storageIndex, ref audioStream);
				}

				sdpUrl = audioStream.m_oBaseStream.m_oSdpUrl.szValue;
				if (!string.IsNullOrEmpty(sdpUrl) &&
				(!char.IsAsciiLetterOrDigit(sdpUrl[0]) && !char.IsWhiteSpace(sdpUrl[0])))
				{
					sdpUrl = sdpUrl[1..];
				}

				streamLabel = audioStream.m_oBaseStream.m_oLabel.szValue;

				// Active in RX mode with NMOS connection mode gives Connected; any other active
				// case gives Streaming; inactive gives NotConnected.
				streamConnectionStatus = latestStatus.m_aoStreams[nmosIndex].m_eState == NativeMethods.NativeMethods.Cip_SignalState.SIGNAL_ACTIVE ?
					masterEnable.m_eConnectionMode == NativeMethods.NativeMethods.Cip_ConnectionMode.NMOS && IsRxMode ?
					StreamConnectionStatus.Connected : StreamConnectionStatus.Streaming : StreamConnectionStatus.NotConnected;

				// Encryption is reported true only while the stream is active and the privacy
				// setting is on.
				isEncrypted = (latestStatus.m_aoStreams[nmosIndex].m_eState == NativeMethods.NativeMethods.Cip_SignalState.SIGNAL_ACTIVE) && audioStream.m_oBaseStream.m_oPrivacyInfo.m_bActive;

				audioMode = streamConnectionStatus == StreamConnectionStatus.NotConnected ? new AudioMode() :
				new AudioMode()
				{
					ChannelNumber = audioStream.m_uiChannelNumber,
					SampleRate = audioStream.m_uiSampleRate,
					BitDepth = audioStream.m_uiBitDepth,
					MeasuredSampleRate = audioStream.m_uiSampleRate
				};

				// Records that the audio URL differs from the cached one. Once video has also done
				// so, both flags are cleared and ResetSdpNmosChange is called, whichever stream
				// finishes the pair.
				if (this.SdpUrlChanged)
                {
					if (sdpUrl != currentAudioStreamStatus?.SdpUrl)
						this.sdpAudioChanged = true;
					if (sdpVideoChanged && sdpAudioChanged)
                    {
						sdpAudioChanged = false;
						sdpVideoChanged = false;
						ResetSdpNmosChange();
					}
				}
			}
			else
			{
				// A stream with no cached status yet reports Unused, with null label, URL and
				// encryption.
				streamConnectionStatus = currentAudioStreamStatus?.StreamConnectionStatus ?? StreamConnectionStatus.Unused;
				streamLabel = currentAudioStreamStatus?.StreamLabel;
				sdpUrl = currentAudioStreamStatus?.SdpUrl;
				isEncrypted = currentAudioStreamStatus?.IsEncrypted;
				audioMode = currentAudioStreamStatus?.AudioMode ?? new AudioMode();
			}

			// Presence is read at the R5 stream index, while the audio format and tracking clock
			// come from the hardware slot, and the state and bitrate from the NMOS slot.
			var newAudioStreamStatus = new AudioStreamStatus()
			{
				Index = r5StreamIndex,
				IsPresent = latestStatus.m_abAudioPresent[r5StreamIndex],
				AudioDataType = (AudioDataType)audioStreamstatus.m_oAudioDesc.m_oAudioFormat.eDataType,
				AudioMode = audioMode,
				TrackingClock = audioStreamstatus.m_oAudioDesc.m_oAudioFormat.uiTrackingClock,
				StreamType = StreamType.Audio,
				State = (SignalState)latestStatus.m_aoStreams[nmosIndex].m_eState,
				BitrateKbits = latestStatus.m_aoStreams[nmosIndex].m_uiBitrateKbits,
				StreamConnectionStatus = streamConnectionStatus,
				SdpUrl = sdpUrl,
				StreamLabel = streamLabel,
				IsEncrypted = isEncrypted
			};

			if (newAudioStreamStatus != currentAudioStreamStatus)
			{
				var eventArgs = new R5StatusChangedEventArgs<StreamStatusBase>(currentAudioStreamStatus, newAudioStreamStatus);

				audioStatus[r5StreamIndex] = newAudioStreamStatus;

				BaseStreamStatusChanged?.Invoke(this, eventArgs);
			}
		}

		/// <summary>
		/// Mirrors the audio stream logic, but it always uses the default video indexes and also
		/// tracks codec, HDCP and scaling.
		/// </summary>
		private void SignalVideoStreamStatusChanged(NativeMethods.NativeMethods.Cip_Status latestStatus, NativeMethods.NativeMethods.Cip_MasterEnable masterEnable)
		{
			R5IndexObject indexes = GetAllIndexesForStream(StreamType.Video);
			int nmosIndex = indexes.NmosIndex;
			int storageIndex = indexes.StorageIndex;
			int hwStreamIndex = indexes.HwStreamIndex;
			int r5StreamIndex = indexes.R5StreamIndex;
			
			var videoStream = new NativeMethods.NativeMethods.Cip_VideoStream();
			var videoStreamStatus = latestStatus.m_aoVideo[hwStreamIndex];
			videoStatus.TryGetValue(r5StreamIndex, out var currentVideoStreamStatus);

			StreamConnectionStatus streamConnectionStatus;
			string? sdpUrl;
			VideoCodec codec;
			bool isHdcp;
			string? streamLabel;
			bool? isEncrypted;
			bool scaling;
			VideoInfo videoInfo;

			// Compares the video connection count and NMOS state with the previous snapshot; a
			// missing previous array counts as 0 or default.
			if (latestStatus.m_aoVideo[hwStreamIndex].m_uiConnectionCount > (previousStatus.m_aoVideo?[hwStreamIndex].m_uiConnectionCount ?? 0) ||
				latestStatus.m_aoStreams[nmosIndex].m_eState != (previousStatus.m_aoStreams?[nmosIndex].m_eState ?? default) || this.SdpUrlChanged)
			{
				lock (SyncLock)
				{
					CipApi.Cip_GetVideoStream((uint)storageIndex, ref videoStream);
				}

				streamConnectionStatus = latestStatus.m_aoStreams[nmosIndex].m_eState == NativeMethods.NativeMethods.Cip_SignalState.SIGNAL_ACTIVE ?
					masterEnable.m_eConnectionMode == NativeMethods.NativeMethods.Cip_ConnectionMode.NMOS && IsRxMode ?
					StreamConnectionStatus.Connected : StreamConnectionStatus.Streaming : StreamConnectionStatus.NotConnected;

				sdpUrl = videoStream.m_oBaseStream.m_oSdpUrl.szValue;
				if (!string.IsNullOrEmpty(sdpUrl) && 
					(!char.IsAsciiLetterOrDigit(sdpUrl[0]) && !char.IsWhiteSpace(sdpUrl[0])))
				{
					sdpUrl = sdpUrl[1..];
				}
				codec = (VideoCodec)videoStream.m_uiCodec;
				isHdcp = videoStream.m_oBaseStream.m_bEnableHdcp;
				streamLabel = videoStream.m_oBaseStream.m_oLabel.szValue;
				isEncrypted = (latestStatus.m_aoStreams[nmosIndex].m_eState == NativeMethods.NativeMethods.Cip_SignalState.SIGNAL_ACTIVE) && videoStream.m_oBaseStream.m_oPrivacyInfo.m_bActive;

				// Scaling is true in TX mode when no input video is present, or when the input
				// resolution differs from the frame buffer. Example: a 1920x1080 input with a
				// 1280x720 frame buffer gives true.
				scaling = (!IsRxMode && !latestStatus.m_abVideoPresent[0])
							  || latestStatus.m_aoVideo[0].m_oResolutionDesc.m_uiHeight != latestStatus.m_oFrameBuffer.m_oResolutionDesc.m_uiHeight
							  || latestStatus.m_aoVideo[0].m_oResolutionDesc.m_uiWidth != latestStatus.m_oFrameBuffer.m_oResolutionDesc.m_uiWidth;

				// Stream video info describes the frame buffer output, not the input signal. A
				// zero refresh denominator gives 0 instead of dividing.
				videoInfo = new VideoInfo()
				{
					VideoMode = new VideoMode()
					{
						Height = (int)latestStatus.m_oFrameBuffer.m_oResolutionDesc.m_uiHeight,
						Width = (int)latestStatus.m_oFrameBuffer.m_oResolutionDesc.m_uiWidth,
						// In the case where refresh rate den is 0, that means the stream is not video and the refresh rate must be set to 0.
						RefreshRate = latestStatus.m_oFrameBuffer.m_oFrameRateDesc.m_uiRefreshRateDen > 0
							? latestStatus.m_oFrameBuffer.m_oFrameRateDesc.m_uiRefreshRateNum / latestStatus.m_oFrameBuffer.m_oFrameRateDesc.m_uiRefreshRateDen
							: 0
					},
					PixelFormat = (PixelFormat)ConvertIPActions.ConvertColorFmtToXwPixelFormat(
						latestStatus.m_oFrameBuffer.m_oResolutionDesc.m_oColorFmt),
					ResolutionScan = latestStatus.m_oFrameBuffer.m_oFrameRateDesc.m_eScan == NativeMethods.NativeMethods.Cip_ResolutionScan.SCAN_PROGRESSIVE
						? ResolutionScan.SCAN_PROGRESSIVE 
						: ResolutionScan.SCAN_INTERLACED
				};

				if (this.SdpUrlChanged)
                {
					if (sdpUrl != currentVideoStreamStatus?.SdpUrl)
						this.sdpVideoChanged = true;
					if (sdpAudioChanged && sdpVideoChanged)
					{
						sdpAudioChanged = false;
						sdpVideoChanged = false;
						ResetSdpNmosChange();
					}
				}

			}
			else
			{
				// Cached values are reused, with Unknown codec and false HDCP and scaling when
				// nothing is cached yet.
				streamConnectionStatus = currentVideoStreamStatus?.StreamConnectionStatus ?? StreamConnectionStatus.Unused;
				streamLabel = currentVideoStreamStatus?.StreamLabel;
				sdpUrl = currentVideoStreamStatus?.SdpUrl;
				isEncrypted = currentVideoStreamStatus?.IsEncrypted;
				videoInfo = currentVideoStreamStatus?.VideoInfo ?? new VideoInfo();
				codec = currentVideoStreamStatus?.Codec ?? VideoCodec.Unknown;
				isHdcp = currentVideoStreamStatus?.IsHdcp ?? false;
				scaling = currentVideoStreamStatus?.Scaling ?? false;
			}

			// Presence is read at the R5 stream index of the video presence array.
			var newVideoStreamStatus = new VideoStreamStatus()
			{
				Index = r5StreamIndex,
				IsPresent = latestStatus.m_abVideoPresent[r5StreamIndex],
				VideoInfo = videoInfo,
				StreamType = StreamType.Video,
				State = (SignalState)latestStatus.m_aoStreams[nmosIndex].m_eState,
				BitrateKbits = latestStatus.m_aoStreams[nmosIndex].m_uiBitrateKbits,
				StreamConnectionStatus = streamConnectionStatus,
				SdpUrl = sdpUrl,
				StreamLabel = streamLabel,
				IsEncrypted = isEncrypted,
				Codec = codec,
				Scaling = scaling,
				IsHdcp = isHdcp
			};

			if (newVideoStreamStatus != currentVideoStreamStatus)
			{
				var eventArgs = new R5StatusChangedEventArgs<StreamStatusBase>(currentVideoStreamStatus, newVideoStreamStatus);

				videoStatus[r5StreamIndex] = newVideoStreamStatus;

				BaseStreamStatusChanged?.Invoke(this, eventArgs);
			}
		}

		/// <summary>
		/// Describes the input signal at video slot 0, which SignalVideoStreamStatusChanged
		/// compares with the frame buffer when it computes scaling.
		/// </summary>
		private void SignalVideoInfoChanged(NativeMethods.NativeMethods.Cip_Status latestStatus)
		{
			VideoInfo? newVideoInfo;

			// In RX mode the slot is read even when no video is flagged present; in TX mode an
			// absent input yields an empty VideoInfo.
			if (latestStatus.m_abVideoPresent[0] || IsRxMode)
			{
				newVideoInfo = new VideoInfo()
				{
					VideoMode = new VideoMode()
					{
						Height = (int)latestStatus.m_aoVideo[0].m_oResolutionDesc.m_uiHeight,
						Width = (int)latestStatus.m_aoVideo[0].m_oResolutionDesc.m_uiWidth,
						// In the case where refresh rate den is 0, that means the stream is not video and the refresh rate must be set to 0.
						RefreshRate = latestStatus.m_aoVideo[0].m_oFrameRateDesc.m_uiRefreshRateDen > 0
							? latestStatus.m_aoVideo[0].m_oFrameRateDesc.m_uiRefreshRateNum / latestStatus.m_aoVideo[0].m_oFrameRateDesc.m_uiRefreshRateDen
							: 0
					},
					PixelFormat = (PixelFormat)ConvertColorFmtToXwPixelFormat(latestStatus.m_aoVideo[0].m_oResolutionDesc.m_oColorFmt),
					ResolutionScan = latestStatus.m_aoVideo[0].m_oFrameRateDesc.m_eScan == NativeMethods.NativeMethods.Cip_ResolutionScan.SCAN_PROGRESSIVE
						? ResolutionScan.SCAN_PROGRESSIVE 
						: ResolutionScan.SCAN_INTERLACED,
				};
			}
			else
			{
				newVideoInfo = new VideoInfo();
			}

			if (newVideoInfo != videoSignalInfo)
			{
				var eventArgs = new R5StatusChangedEventArgs<VideoInfo>(videoSignalInfo, newVideoInfo);

				videoSignalInfo = newVideoInfo;

				VideoSignalInfoChanged?.Invoke(this, eventArgs);
			}
		}

		/// <summary>
		/// The EDIDs are copied into the new status, but only the two connection flags decide
		/// whether it is stored and announced, so an EDID-only change leaves the cached EDIDs
		/// stale.
		/// </summary>
		private void SignalHdmiStatusWhenChanged(NativeMethods.NativeMethods.Cip_CurrentHdmiState latestStatus)
		{
			var newStatus = new HdmiStatus()
			{
				IsInputConnected = latestStatus.m_bIsInputConnected,
				CurrentInputEdid = latestStatus.m_auiCurrentInputEdid,
				IsOutputConnected = latestStatus.m_bIsOutputConnected,
				CurrentOutputEdid = latestStatus.m_auiCurrentOutputEdid,
			};

			if (newStatus.IsInputConnected != hdmiStatus?.IsInputConnected ||
				newStatus.IsOutputConnected != hdmiStatus?.IsOutputConnected)
			{
				var eventArgs = new R5StatusChangedEventArgs<HdmiStatus>(hdmiStatus, newStatus);

				hdmiStatus = newStatus;

				HdmiStatusChanged?.Invoke(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises an event on each press and each release, because any flag flipping changes the
		/// state.
		/// </summary>
		private void SignalActionButtonWhenChanged(NativeMethods.NativeMethods.Cip_ButtonStateAction latestState)
		{
			var state = new ActionButtonState()
			{
				IsConfigResetPressed = latestState.m_bConfigReset,
				IsDisplayTestModePressed = latestState.m_bDisplayTestMode,
				IsToggleTxRxPressed = latestState.m_bToggleTxRx,
			};

			if (state != buttonsState)
			{
				var eventArgs = new R5StatusChangedEventArgs<ActionButtonState>(buttonsState, state);

				buttonsState = state;

				ButtonStateChanged?.Invoke(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises two events per change: the USB-specific status, then a generic stream status with
		/// the USB stream index, so stream listeners see USB alongside audio and video.
		/// </summary>
		private void SignalUsbStatusChanged(NativeMethods.NativeMethods.Cip_Status latestStatus)
		{
			int r5StreamIndex = GetAllIndexesForStream(StreamType.Usb).R5StreamIndex;
			var usb = latestStatus.m_oUsbInfo;

			var newUsbStatus = new CipUsbStatus()
			{
				Enable = usb.m_Enable,
				SenderIP = usb.m_szSenderIP,
				SenderReceiverId = usb.m_auiSenderReceiverId,
				ServerPort = usb.m_uiServerPort,
				KeyId = usb.m_ui64KeyId,
				KeyGenerator = usb.m_aucKeyGenerator,
				IV = usb.m_uiIV,
				KeyVersion = usb.m_uiKeyVersion
			};

			if (newUsbStatus != cipUsbStatus)
			{
				// The previous generic status is rebuilt from the cached USB status rather than
				// stored; Enable drives both the encryption flag and the connection status.
				var previousBaseUsbStatus = new UsbStreamStatus()
				{
					Index = r5StreamIndex,
					StreamType = StreamType.Usb,
					IsEncrypted = cipUsbStatus.Enable,
					StreamConnectionStatus = cipUsbStatus.Enable ? IsRxMode ? StreamConnectionStatus.Connected : StreamConnectionStatus.Connected : StreamConnectionStatus.NotConnected
				};

				var baseUsbStatus = new UsbStreamStatus()
				{
					Index = r5StreamIndex,
					StreamType = StreamType.Usb,
					IsEncrypted = newUsbStatus.Enable,
					StreamConnectionStatus = newUsbStatus.Enable ? IsRxMode ? StreamConnectionStatus.Connected : StreamConnectionStatus.Connected : StreamConnectionStatus.NotConnected
				};

				// The cache is updated before either event is raised, so handlers reading
				// CurrentUsbStatus see the new value.
				var eventArgs = new R5StatusChangedEventArgs<CipUsbStatus>(cipUsbStatus, newUsbStatus);
				cipUsbStatus = newUsbStatus;
				UsbStatusChanged?.Invoke(this, eventArgs);
				var baseChangedEvent = new R5StatusChangedEventArgs<StreamStatusBase>(previousBaseUsbStatus, baseUsbStatus);
				this.BaseStreamStatusChanged?.Invoke(this, baseChangedEvent);
			}
		}

		/// <summary>
		/// Every overlay field takes part in the comparison, so any move, resize or opacity change
		/// raises an event.
		/// </summary>
		private void SignalOverlayStatusWhenChanged(NativeMethods.NativeMethods.Cip_Overlay latestOverlayStatus)
		{
			var newOverlayStatus = new CipOverlayStatus()
			{
				Enable = latestOverlayStatus.m_bEnable,
				PositionX = latestOverlayStatus.m_uiPositionX,
				PositionY = latestOverlayStatus.m_uiPositionY,
				Width = latestOverlayStatus.m_uiWidth,
				Height = latestOverlayStatus.m_uiHeight,
				SrfIndex = latestOverlayStatus.m_uiSrfIndex,
				Opacity = (OverlayOpacity)latestOverlayStatus.m_eOpacity,
			};
				
			if (newOverlayStatus != cipOverlayStatus)
			{
				var eventArgs = new R5StatusChangedEventArgs<CipOverlayStatus>(cipOverlayStatus, newOverlayStatus);
				cipOverlayStatus = newOverlayStatus;

				OverlayStatusChanged?.Invoke(this, eventArgs);
			}
		}

		#endregion
		#region Structures

		/// <summary>
		/// An immutable record; the throttling logic replaces it through with-expressions instead
		/// of changing its fields.
		/// </summary>
		private record RecurringPollingException(Exception Exception, DateTimeOffset LastLogUpdated, int Occurrence);

		#endregion
	}
}
