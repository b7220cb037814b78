/*
 * Wraps the native device API (an ICIPApi built in the constructor) behind IConvertIP, translating
 * between managed settings types and native structs. Most public methods follow one pattern: take
 * SyncLock, read the current native struct with a Cip_Get call, change a few fields, write it back
 * with the matching Cip_Set call, then turn the return code into a bool, nullable value or
 * ReturnCode and log any failure. Initialize must run first. It starts the library and caches the
 * capability struct, whose receive flag later drives the stream index helpers and the SDP-change
 * flag. Dispose or the finalizer releases the library, and IsDisposed turns later calls into
 * no-ops.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using ConvertIP.Abstraction;
using ConvertIP.NativeMethods;
using Microsoft.Extensions.Logging;
using ConvertIP.Types;
using static ConvertIP.NativeMethods.NativeMethods;

// The assemly 'UnitTests' must have accces to the internal members.
[assembly: InternalsVisibleTo("UnitTests")]

namespace ConvertIP
{
    /// <summary>
    /// Class to handle interactions with the native CIP library.
    /// </summary>
    [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Library error handled.")]
    public abstract class ConvertIPActions : IConvertIP, IDisposable
    {
        /// <summary>
        /// Overlay bounds used by ShowOverlay. Width must lie in 128..1280 and be a multiple of 16,
        /// so 208 passes and 200 fails (200 % 16 = 8). Height must lie in 8..720; its step of 1
        /// means the multiple test always passes for height.
        /// </summary>
        public const uint OverlayMinWidth = 128;
        public const uint OverlayMaxWidth = 1280;
        public const uint OverlayMinHeight = 8;
        public const uint OverlayMaxHeight = 720;
        public const uint OverlayWidthStep = 16;
        public const uint OverlayHeightStep = 1;

        /// <summary>
        /// Logger created from the injected factory; the same instance is passed to the CIPApi
        /// constructor, so both share one category.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// The single native API instance for this object's lifetime. Public methods call it while
        /// holding SyncLock; the private and internal helpers take no lock of their own, and
        /// Dispose calls Cip_Release without it.
        /// </summary>
        private readonly ICIPApi cipApi;
        /// <summary>
        /// Capability struct, cached by Initialize only when Cip_GetCaps succeeds. Until then it
        /// holds its default value, so m_bIsRX reads false and the index helpers return transmitter
        /// mappings.
        /// </summary>
        private Cip_Caps caps;

        /// <summary>
        /// Lock object shared with derived classes so their own native calls serialize with the
        /// ones here. C# lock is re-entrant, so a derived method that already holds it can still
        /// call these methods on the same thread.
        /// </summary>
        protected object SyncLock { get; } = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ConvertIPActions"/> class.
        /// </summary>
        /// <param name="loggerFactory">A logging factory to create CIP logger dependency.</param>
        public ConvertIPActions(ILoggerFactory loggerFactory)
        {
            // The logger category is always ConvertIPActions, even when a derived type is
            // constructed, because the generic argument is fixed here.
            this.logger = loggerFactory.CreateLogger<ConvertIPActions>();
            // The native wrapper is created here but not started; Cip_Init runs only when
            // Initialize is called.
            this.cipApi = new CIPApi(this.logger);
        }

        /// <summary>
        /// Finalizer path: runs Dispose(false) so the native library is still released if Dispose
        /// was never called. Dispose() suppresses this path.
        /// </summary>
        ~ConvertIPActions()
        {
            this.Dispose(false);
        }

        internal Cip_Caps Caps => this.caps;

        /// <summary>
        /// Set by Dispose(bool) right after Cip_Release. The private setter keeps derived classes
        /// from clearing it.
        /// </summary>
        protected bool IsDisposed { get; private set; }

        /// <summary>
        /// Raised by SetNmosNodeInterface when the NMOS port changes on a device whose caps do not
        /// report receive, and cleared by ResetSdpNmosChange. This class writes it but never reads
        /// it.
        /// </summary>
        protected bool SdpUrlChanged { get; set; }

        /// <summary>
        /// Gives derived classes in this assembly the same native API instance, so they can add
        /// calls under SyncLock without opening a second library handle.
        /// </summary>
        private protected ICIPApi CipApi => cipApi;

        /// <inheritdoc />
        public virtual bool Initialize()
        {
            // The whole start-up sequence runs under the lock, so no other method can reach the
            // native API between Cip_Init and the caps read.
            lock (SyncLock)
            {
                this.logger.LogTrace("ConvertIPActions Initialize Cip_Init start");
                Cip_RetCode returnCode;
                try
                {
                    // A missing native library surfaces as DllNotFoundException on this first
                    // call. It is caught here and turned into a false result; other exception
                    // types propagate to the caller.
                    returnCode = this.cipApi.Cip_Init();
                }
                catch (DllNotFoundException)
                {
                    this.logger.LogCritical("Could not load CIP library : DLL not found.");
                    return false;
                }
                this.logger.LogTrace("ConvertIPActions Initialize Cip_Init end returnCode={ReturnCode}", returnCode);
                // Only CipRet_Fail counts as failure at this point; any other return code lets
                // start-up continue.
                if (returnCode == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogCritical("Failed to init CIP library.");
                    return false;
                }

                // Zeroed version struct, filled in place by the ref call below.
                var cipVersion = default(Cip_Version);
                this.logger.LogTrace("ConvertIPActions Initialize Cip_GetVersion start");
                // A failed version read is not fatal: it is only logged as a warning and start-up
                // continues.
                returnCode = this.cipApi.Cip_GetVersion(ref cipVersion);
                this.logger.LogTrace("ConvertIPActions Initialize Cip_GetVersion end returnCode={ReturnCode}", returnCode);
                if (returnCode == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogWarning("Failed to get the version.");
                }
                else
                {
                    // Each part is zero-padded to its width: major 1, minor 5, build 3 gives
                    // "1.05.03". Values wider than the pad are printed in full, so minor 12 stays
                    // "12".
                    var version = $"{cipVersion.m_uiMajor:D1}.{cipVersion.m_uiMinor:D2}.{cipVersion.m_uiBuild:D2}";
                    this.logger.LogInformation("Version of CIP: {Version} : ", version);
                }

                // Read caps
                var cip_Caps = default(Cip_Caps);
                // The caps are copied into the field only on success. A failure keeps the previous
                // value, and Initialize still returns true.
                var result = cipApi.Cip_GetCaps(ref cip_Caps);
                if (result == (uint)Cip_RetCode.CipRet_Ok)
                {
                    caps = cip_Caps;
                }
            }

            // True means the library started. It does not mean that the version or caps reads
            // succeeded.
            return true;
        }

        /// <inheritdoc />
        public (IList<Types.NetworkInterface>, PtpStatus) GetNetworkAndPtpStatus()
        {
            Cip_Status? cipStatus;

            var networkInterfaces = new List<Types.NetworkInterface>();
            // Stays null unless the status read succeeds, so callers must expect a null PTP status
            // next to an empty list.
            PtpStatus? ptpStatus = null;

            // Only the status read holds the lock; the returned snapshot is converted afterwards
            // without blocking other callers.
            lock (SyncLock)
            {
                // Get the status
                if (!GetStatus(out cipStatus))
                {
                    // On failure the caller gets an empty interface list and a null PTP status.
                    return (networkInterfaces, ptpStatus);
                }
            }

            // PTP fields come straight from the status snapshot; ConvertToPtpState maps unknown
            // native states to Disabled.
            ptpStatus = new PtpStatus
            {
                State = ConvertToPtpState(cipStatus.Value.m_eState),
                ClockIdentity = cipStatus.Value.m_auiClockIdentity,
                OffsetFromMasterInSec = cipStatus.Value.m_iOffsetFromMaster_s,
                OffsetFromMasterInNSec = cipStatus.Value.m_iOffsetFromMaster_ns,
            };

            // Loop through the two network ports and get the status
            var networkIndex = 0;
            // One NetworkInterface is added per entry of m_aoNetworks, in array order. The running
            // index names them lan0, lan1 and so on, which matches the lanN text
            // GetNmosNodeSettings builds from the NMOS interface number.
            foreach (var network in cipStatus.Value.m_aoNetworks)
            {
                var ipAddressBytes = network.m_oIPv4Settings.m_oAddress;
                var subnetMaskBytes = network.m_oIPv4Settings.m_oSubnetMask;
                var gateway = network.m_oIPv4Settings.m_oGateway;
                var dns = network.m_oIPv4Settings.m_oDnsAddress;

                var searchDomains = new List<string>();
                // The four search-domain slots are read by index, and blank or whitespace-only
                // slots are skipped. For slots holding a name, an empty string, another name and a
                // single space, the list gets the two names in slot order. The fixed bound of 4
                // needs the native array to have at least four entries.
                for (int i = 0; i < 4; i++)
                {
                    if (!string.IsNullOrWhiteSpace(network.m_oIPv4Settings.m_aoSearchDomain[i].szValue))
                    {
                        searchDomains.Add(network.m_oIPv4Settings.m_aoSearchDomain[i].szValue);
                    }
                }

                // The static, LLMNR and mDNS flags are copied unchanged for IPv4 and IPv6.
                var isIpv4Static = network.m_oIPv4Settings.m_bStatic;
                var isIpv4LlmnrActive = network.m_oIPv4Settings.m_bLLMNR;
                var isIpv4MdnsActive = network.m_oIPv4Settings.m_bMDNS;
                var ipV6Addresses = network.m_oIPv6Settings.m_oAddress;
                var ipV6PrefixLen = network.m_oIPv6Settings.m_uiPrefixLen;
                var ipV6Gateway = network.m_oIPv6Settings.m_oGateway;
                var ipV6Dns = network.m_oIPv6Settings.m_oDnsAddress;
                var ipV6Static = network.m_oIPv6Settings.m_bStatic;
                var isIpv6LlmnrActive = network.m_oIPv6Settings.m_bLLMNR;
                var isIpv6MdnsActive = network.m_oIPv6Settings.m_bMDNS;
                var isIpv6StaticSearchDomains = new List<string>();
                // Same four-slot filtering for the IPv6 search domains.
                for (int i = 0; i < 4; i++)
                {
                    if (!string.IsNullOrWhiteSpace(network.m_oIPv6Settings.m_aoSearchDomain[i].szValue))
                    {
                        isIpv6StaticSearchDomains.Add(network.m_oIPv6Settings.m_aoSearchDomain[i].szValue);
                    }
                }

                // Connection state and link speed are both derived from this single port-state
                // value through extension methods.
                var phyState = network.m_eNetworkPortState;
                var disconnected = phyState.IsDisconnected();
                var macBytes = network.m_oMacAddress.auiMac;
                var linkSpeed = phyState.GetLinkSpeed();

                // An all-zero IPv4 address marks IPv4 as disabled and blanks the address, and the
                // netmask and gateway are blanked on their own when zero. IPv6 uses the length of
                // the addr array instead of a zero test, while both DNS entries are formatted
                // whatever their value.
                networkInterfaces.Add(new Types.NetworkInterface()
                {
                    Name = $"lan{networkIndex}",
                    MacAddress = new PhysicalAddress(macBytes),
                    LinkSpeed = linkSpeed,
                    IsConnected = !disconnected,
                    IPv4Enabled = !ipAddressBytes.IsZero(),
                    IPv4Address = !ipAddressBytes.IsZero() ? ipAddressBytes.ToString() : string.Empty,
                    IPv4Netmask = !subnetMaskBytes.IsZero() ? subnetMaskBytes.ToString() : string.Empty,
                    IPv4Gateway = !gateway.IsZero() ? gateway.ToString() : string.Empty,
                    IPv4Dns = dns.ToString() ?? string.Empty,
                    IPv4SearchDomain = searchDomains,
                    IsIpv4Static = isIpv4Static,
                    IsIpv4LlmnrActive = isIpv4LlmnrActive,
                    IsIpv4MdnsActive = isIpv4MdnsActive,
                    IPv6Enabled = ipV6Addresses.addr.Length != 0,
                    IPv6Address = ipV6Addresses.addr.Length != 0 ? ipV6Addresses.ToString() : string.Empty,
                    IPv6PrefixLen = ipV6PrefixLen,
                    IPv6Gateway = ipV6Gateway.addr.Length != 0 ? ipV6Gateway.ToString() : string.Empty,
                    IPv6Dns = ipV6Dns.ToString() ?? string.Empty,
                    IPv6SearchDomain = isIpv6StaticSearchDomains,
                    IsIpv6Static = ipV6Static,
                    IsIpv6LlmnrActive = isIpv6LlmnrActive,
                    IsIpv6MdnsActive = isIpv6MdnsActive,
                });
                // Advances the lanN suffix for the next port.
                networkIndex++;
            }

            return (networkInterfaces, ptpStatus);
        }

        /// <inheritdoc />
        public PtpSettings GetPtpSettings()
        {
            // Zeroed struct filled in place by the native read.
            var ptpControl = default(Cip_PtpControl);
            // The lock covers only the native read; the struct copy is mapped to PtpSettings after
            // it is released.
            lock (SyncLock)
            {
                // Any result other than CipRet_Ok yields null; a zeroed struct is never turned
                // into settings.
                if (this.cipApi.Cip_GetPtpControl(ref ptpControl) != (uint)Cip_RetCode.CipRet_Ok)
                {
                    // The error message is already logged.
                    return null;
                }
            }

            // Domain is cast from uint to int, so a native value above int.MaxValue would appear
            // negative. Unknown modes map to Follower through ConvertToPtpMode.
            return new PtpSettings
            {
                IsEnabled = ptpControl.m_bIsEnabled,
                Mode = ConvertToPtpMode(ptpControl.m_eMode),
                IsIPv6 = ptpControl.m_bIsIPv6,
                Domain = (int)ptpControl.m_uiDomain,
                LogSyncInterval = ptpControl.m_iLogSyncInterval,
                LogAnnounceInterval = ptpControl.m_iLogAnnounceInterval,
                LogDelayReqInterval = ptpControl.m_iLogDelayReqInterval,
                IsDelayReqEnabled = ptpControl.m_bIsDelayReqEnabled,
                Priority1 = ptpControl.m_iPriority1,
                Priority2 = ptpControl.m_iPriority2,
            };
        }

        /// <inheritdoc />
        public bool SetPtpEnabled(bool isEnabled)
        {
            lock (SyncLock)
            {
                // Read-modify-write: the current PTP control is read first so that only the
                // enabled flag changes.
                var cip_PTP = default(Cip_PtpControl);
                // If the read fails nothing is written and false is returned.
                if (this.cipApi.Cip_GetPtpControl(ref cip_PTP) == (uint)Cip_RetCode.CipRet_Ok)
                {
                    cip_PTP.m_bIsEnabled = isEnabled;
                    return cipApi.Cip_SetPtpControl(ref cip_PTP) == Cip_RetCode.CipRet_Ok;
                }

                return false;
            }
        }

        /// <inheritdoc />
        public bool SetPtpSettings(PtpMode discoveryMode, bool isIPv6, int domain, int logSyncInterval, int logAnnounceInterval, int logDelayReqInterval, bool isDelayReqEnabled, int priority1, int priority2)
        {
            lock (SyncLock)
            {
                var cip_PTP = default(Cip_PtpControl);
                // Unknown PtpMode values fall back to follower, the same fallback ConvertToPtpMode
                // uses when reading.
                var cip_DiscoveryMode = discoveryMode switch
                {
                    PtpMode.Follower => Cip_PtpMode.PTP_MODE_FOLLOWER,
                    PtpMode.BestMasterClock => Cip_PtpMode.PTP_MODE_BMC,
                    PtpMode.Leader => Cip_PtpMode.PTP_MODE_LEADER,
                    _ => Cip_PtpMode.PTP_MODE_FOLLOWER,
                };

                // Every field except the enabled flag is overwritten, so the state set by
                // SetPtpEnabled is kept across this call.
                if (this.cipApi.Cip_GetPtpControl(ref cip_PTP) == (uint)Cip_RetCode.CipRet_Ok)
                {
                    cip_PTP.m_eMode = cip_DiscoveryMode;
                    cip_PTP.m_bIsIPv6 = isIPv6;
                    // The int domain is reinterpreted as uint without a range check: -1 becomes
                    // 4294967295.
                    cip_PTP.m_uiDomain = (uint)domain;
                    cip_PTP.m_iLogSyncInterval = logSyncInterval;
                    cip_PTP.m_iLogAnnounceInterval = logAnnounceInterval;
                    cip_PTP.m_iLogDelayReqInterval = logDelayReqInterval;
                    cip_PTP.m_bIsDelayReqEnabled = isDelayReqEnabled;
                    cip_PTP.m_iPriority1 = priority1;
                    cip_PTP.m_iPriority2 = priority2;

                    return cipApi.Cip_SetPtpControl(ref cip_PTP) == Cip_RetCode.CipRet_Ok;
                }

                return false;
            }
        }

        /// <inheritdoc />
        public bool ConnectVideoStreamToSender(string videoSdp)
        {
            lock (SyncLock)
            {
                // SDP mode must be active before the SDP text is written. SetConnectionMode writes
                // only when the mode or quick-connect flag differ, and its change is kept even if
                // the stream update below fails.
                if (!SetConnectionMode(Cip_ConnectionMode.SDP))
                {
                    return false;
                }

                var videoSettings = new Cip_VideoStream();
                // The render video stream is read so that only the SDP field and master enable
                // change on write.
                if (this.cipApi.Cip_GetVideoStream((uint)Cip_StreamIndex.Render, ref videoSettings) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to get the video stream settings");
                    return false;
                }

                // The SDP string is stored as given; it is not parsed or checked here.
                videoSettings.m_oBaseStream.m_oSdpUrl.szValue = videoSdp;
                videoSettings.m_oBaseStream.m_bMasterEnable = true;
                if (this.cipApi.Cip_SetVideoStream((uint)Cip_StreamIndex.Render, ref videoSettings) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set the video stream settings");
                    return false;
                }

                return true;
            }
        }

        /// <inheritdoc />
        public bool ConnectAudioStreamToSender(string audioSdp)
        {
            lock (SyncLock)
            {
                // Same sequence as the video SDP overload, applied to the RenderNmosMain audio
                // stream index.
                if (!SetConnectionMode(Cip_ConnectionMode.SDP))
                {
                    return false;
                }

                var audioSettings = new Cip_AudioStream();
                if (this.cipApi.Cip_GetAudioStream((uint)Cip_StreamIndex.RenderNmosMain, ref audioSettings) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to get the audio stream settings");
                    return false;
                }

                audioSettings.m_oBaseStream.m_oSdpUrl.szValue = audioSdp;
                // Master enable is switched on together with the SDP text, so connecting also
                // starts the stream.
                audioSettings.m_oBaseStream.m_bMasterEnable = true;
                if (this.cipApi.Cip_SetAudioStream((uint)Cip_StreamIndex.RenderNmosMain, ref audioSettings) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set the audio stream settings");
                    return false;
                }

                return true;
            }
        }

        /// <inheritdoc />
        public bool ConnectVideoStreamToSender(VideoStreamDetails videoStreamDetails)
        {
            // Validation happens before the lock. An undefined pixel format or any non-positive
            // size or refresh term rejects the request without touching the device, so a 1920x0
            // request never changes the connection mode.
            if (videoStreamDetails == null ||
                videoStreamDetails.PixelFormat == Types.PixelFormat.Undefined ||
                videoStreamDetails.Width <= 0 ||
                videoStreamDetails.Height <= 0 ||
                videoStreamDetails.RefreshRateNumerator <= 0 ||
                videoStreamDetails.RefreshRateDenominator <= 0)
            {
                this.logger.LogError("Video stream details are invalid");
                return false;
            }

            lock (SyncLock)
            {
                // Manual mode turns SDP quick connect off (isQuickConnectEnabled is false for
                // MANUAL) before explicit stream parameters are written.
                if (!SetConnectionMode(Cip_ConnectionMode.MANUAL))
                {
                    return false;
                }

                // Current render stream settings form the base, so fields not set below keep their
                // device values.
                var videoStream = default(Cip_VideoStream);
                if (this.cipApi.Cip_GetVideoStream((uint)Cip_StreamIndex.Render, ref videoStream) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to get the video stream settings");
                    return false;
                }

                if (!UpdateBaseStream(videoStreamDetails, ref videoStream.m_oBaseStream))
                {
                    this.logger.LogError("Invalid video stream settings");
                    return false;
                }

                // Set wrapper specific parameters
                videoStream.m_uiWidth = (uint)videoStreamDetails.Width;
                videoStream.m_uiHeight = (uint)videoStreamDetails.Height;
                videoStream.m_uiRefreshRateNum = (uint)videoStreamDetails.RefreshRateNumerator;
                videoStream.m_uiRefreshRateDen = (uint)videoStreamDetails.RefreshRateDenominator;
                // Enum fields are converted by numeric value, so the managed PixelFormat,
                // ColorSpace, ColorTcs and VideoCodec enums must keep the same numbers as their
                // native counterparts.
                videoStream.m_ePixelFormat = (XwPixelFormat)videoStreamDetails.PixelFormat;
                videoStream.m_eColorSpace = (XwColorSpace)videoStreamDetails.ColorSpace;
                videoStream.m_eColorTcs = (XwColorTcs)videoStreamDetails.ColorTcs;
                videoStream.m_uiCodec = (Cip_Codec)videoStreamDetails.VideoCodec;

                if (this.cipApi.Cip_SetVideoStream((uint)Cip_StreamIndex.Render, ref videoStream) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set the video stream settings");
                    return false;
                }

                return true;
            }
        }

        /// <inheritdoc />
        public bool ConnectAudioStreamToSender(AudioStreamDetails audioStreamDetails)
        {
            lock (SyncLock)
            {
                // Unlike the video overload, no argument check runs before the lock. The
                // connection mode is switched to manual first, and the detail checks happen later
                // in UpdateBaseStream.
                if (!SetConnectionMode(Cip_ConnectionMode.MANUAL))
                {
                    return false;
                }

                var audioStream = default(Cip_AudioStream);
                if (this.cipApi.Cip_GetAudioStream((uint)Cip_StreamIndex.RenderNmosMain, ref audioStream) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to get the audio stream settings");
                    return false;
                }

                if (!UpdateBaseStream(audioStreamDetails, ref audioStream.m_oBaseStream))
                {
                    this.logger.LogError("Invalid audio stream settings");
                    return false;
                }

                // Set wrapper specific parameters
                audioStream.m_eAudioFormat = (Cip_NmosAudioFormat)audioStreamDetails.AudioFormat;
                // Audio mode values are copied without range checks, and the format is converted
                // by numeric value to the native enum.
                audioStream.m_uiBitDepth = audioStreamDetails.AudioMode.BitDepth;
                audioStream.m_uiChannelNumber = audioStreamDetails.AudioMode.ChannelNumber;
                audioStream.m_uiSampleRate = audioStreamDetails.AudioMode.SampleRate;
                // Packet time comes from the caller here, whereas SetStreamState and
                // SetStreamRoutingSettings write a fixed 1.
                audioStream.m_fPacketTime = audioStreamDetails.PacketTime;
                audioStream.m_uiMeasSmplRate = audioStreamDetails.AudioMode.MeasuredSampleRate;

                if (this.cipApi.Cip_SetAudioStream((uint)Cip_StreamIndex.RenderNmosMain, ref audioStream) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set the audio stream settings");
                    return false;
                }

                return true;
            }
        }

        /// <inheritdoc />
        public bool GetVideoStreamDetails(out VideoStreamDetails videoDetails)
        {
            // The out value stays null on every false return.
            videoDetails = null;
            var cip_VideoStream = default(Cip_VideoStream);

            lock (SyncLock)
            {
                // Only the render stream index is read, so the details always describe that
                // stream.
                const uint streamIndex = (uint)Cip_StreamIndex.Render;
                if (this.cipApi.Cip_GetVideoStream(streamIndex, ref cip_VideoStream) == (uint)Cip_RetCode.CipRet_Ok)
                {
                    // Start from the stream settings; the FORCE branch below may replace some of
                    // them with live values.
                    uint width = cip_VideoStream.m_uiWidth;
                    uint height = cip_VideoStream.m_uiHeight;
                    uint refreshRateNumerator = cip_VideoStream.m_uiRefreshRateNum;
                    uint refreshRateDenominator = cip_VideoStream.m_uiRefreshRateDen;
                    XwPixelFormat pixelFormat = cip_VideoStream.m_ePixelFormat;

                    // When either selection is FORCE, values come from the frame
                    // buffer status instead of the stream settings. The resolution selection
                    // replaces size and refresh rate, and the pixel-format selection replaces the
                    // pixel format.
                    if (cip_VideoStream.m_eSelectResolution == Cip_VideoInSelectResolution.VIDEO_IN_RESOLUTION_FORCE ||
                        cip_VideoStream.m_eSelectPixelFormat == Cip_VideoInSelectPixelFormat.VIDEO_IN_PIXELFORMAT_FORCE)
                    {
                        // GetStatus takes no lock itself; here it runs while SyncLock is still
                        // held.
                        if (!GetStatus(out var latestStatus))
                        {
                            this.logger.LogError("Failed to get the video details status");
                            return false;
                        }

                        // Forced values need a present frame buffer. Without one the method fails
                        // instead of falling back to the stream settings.
                        if (!latestStatus.Value.m_bFrameBufferPresent)
                        {
                            this.logger.LogError("Frame buffer not present.");
                            return false;
                        }

                        var videoStatus = latestStatus.Value.m_oFrameBuffer;
                        // Resolution FORCE replaces width, height and both refresh-rate terms
                        // together, never just some of them.
                        if (cip_VideoStream.m_eSelectResolution == Cip_VideoInSelectResolution.VIDEO_IN_RESOLUTION_FORCE)
                        {
                            width = videoStatus.m_oResolutionDesc.m_uiWidth;
                            height = videoStatus.m_oResolutionDesc.m_uiHeight;
                            refreshRateNumerator = videoStatus.m_oFrameRateDesc.m_uiRefreshRateNum;
                            refreshRateDenominator = videoStatus.m_oFrameRateDesc.m_uiRefreshRateDen;
                        }

                        // Pixel-format FORCE converts the live color format; an unmapped
                        // combination gives Undefined.
                        if (cip_VideoStream.m_eSelectPixelFormat == Cip_VideoInSelectPixelFormat.VIDEO_IN_PIXELFORMAT_FORCE)
                        {
                            pixelFormat = ConvertColorFmtToXwPixelFormat(videoStatus.m_oResolutionDesc.m_oColorFmt);
                        }
                    }

                    // Addresses are formatted with IpV4ToString. Width, height and refresh terms
                    // are cast from uint to int, so a native value above int.MaxValue would appear
                    // negative.
                    videoDetails = new VideoStreamDetails()
                    {
                        SdpUrl = cip_VideoStream.m_oBaseStream.m_oSdpUrl.szValue,
                        Destination = cip_VideoStream.m_oBaseStream.m_oDst.IpV4ToString(),
                        DestinationPort = cip_VideoStream.m_oBaseStream.m_oDst.m_uiPort,
                        RedundancyDestination = cip_VideoStream.m_oBaseStream.m_oRedundancyDst.IpV4ToString(),
                        RedundancyDestinationPort = cip_VideoStream.m_oBaseStream.m_oRedundancyDst.m_uiPort,
                        Source = cip_VideoStream.m_oBaseStream.m_oSrc.IpV4ToString(),
                        RedundancySource = cip_VideoStream.m_oBaseStream.m_oRedundancySrc.IpV4ToString(),
                        RtpPayloadType = (int)cip_VideoStream.m_oBaseStream.m_uiRtpPayloadType,
                        IsRedundancyEnabled = cip_VideoStream.m_oBaseStream.m_bIsRedundancyEnabled,
                        IsIpmxMode = cip_VideoStream.m_oBaseStream.m_bIsIPMXEnabled,
                        LinkOffset = (int)cip_VideoStream.m_oBaseStream.m_uiLinkOffsetDelay,
                        PrivacyData = new StreamPrivacyData()
                        {
                            IsActive = cip_VideoStream.m_oBaseStream.m_oPrivacyInfo.m_bActive,
                            Protocol = cip_VideoStream.m_oBaseStream.m_oPrivacyInfo.m_szProtocol,
                            Mode = cip_VideoStream.m_oBaseStream.m_oPrivacyInfo.m_szMode,
                            InitVector = cip_VideoStream.m_oBaseStream.m_oPrivacyInfo.m_oRiv,
                            KeyGenerator = cip_VideoStream.m_oBaseStream.m_oPrivacyInfo.m_oKeyGenerator,
                            KeyVersion = cip_VideoStream.m_oBaseStream.m_oPrivacyInfo.m_uiKeyVersion,
                            KeyId = cip_VideoStream.m_oBaseStream.m_oPrivacyInfo.m_ui64KeyId,
                            PepFullRefreshId = cip_VideoStream.m_oBaseStream.m_oPrivacyInfo.m_uiPepFullRefreshId,
                            PepShortRefreshId = cip_VideoStream.m_oBaseStream.m_oPrivacyInfo.m_uiPepShortRefreshId,
                        },

                        // Wrapper specific
                        Width = (int)width,
                        Height = (int)height,
                        PixelFormat = (PixelFormat)pixelFormat,
                        RefreshRateNumerator = (int)refreshRateNumerator,
                        RefreshRateDenominator = (int)refreshRateDenominator,
                        ColorSpace = (ColorSpace)cip_VideoStream.m_eColorSpace,
                        ColorTcs = (ColorTcs)cip_VideoStream.m_eColorTcs,
                        VideoCodec = (VideoCodec)cip_VideoStream.m_uiCodec,
                    };

                    // True only when the stream read succeeded and, in the FORCE case, the status
                    // read and frame buffer check passed too.
                    return true;
                }
            }

            // The error message is already logged.
            return false;
        }

        /// <inheritdoc />
        public bool GetAudioStreamDetails(int streamIndex, out AudioStreamDetails audioDetails)
        {
            // The out value stays null on every false return.
            audioDetails = null;
            var cip_AudioStream = default(Cip_AudioStream);

            lock (SyncLock)
            {
                // Unlike GetVideoStreamDetails, the caller picks the stream index. It is cast to
                // uint, so -1 becomes 4294967295.
                if (this.cipApi.Cip_GetAudioStream((uint)streamIndex, ref cip_AudioStream) == (uint)Cip_RetCode.CipRet_Ok)
                {
                    // Base-stream fields map the same way as in GetVideoStreamDetails; the audio
                    // mode values are copied unchanged.
                    audioDetails = new AudioStreamDetails()
                    {
                        SdpUrl = cip_AudioStream.m_oBaseStream.m_oSdpUrl.szValue,
                        Destination = cip_AudioStream.m_oBaseStream.m_oDst.IpV4ToString(),
                        DestinationPort = cip_AudioStream.m_oBaseStream.m_oDst.m_uiPort,
                        RedundancyDestination = cip_AudioStream.m_oBaseStream.m_oRedundancyDst.IpV4ToString(),
                        RedundancyDestinationPort = cip_AudioStream.m_oBaseStream.m_oRedundancyDst.m_uiPort,
                        Source = cip_AudioStream.m_oBaseStream.m_oSrc.IpV4ToString(),
                        RedundancySource = cip_AudioStream.m_oBaseStream.m_oRedundancySrc.IpV4ToString(),
                        RtpPayloadType = (int)cip_AudioStream.m_oBaseStream.m_uiRtpPayloadType,
                        IsRedundancyEnabled = cip_AudioStream.m_oBaseStream.m_bIsRedundancyEnabled,
                        IsIpmxMode = cip_AudioStream.m_oBaseStream.m_bIsIPMXEnabled,
                        LinkOffset = (int)cip_AudioStream.m_oBaseStream.m_uiLinkOffsetDelay,
                        PrivacyData = new StreamPrivacyData()
                        {
                            IsActive = cip_AudioStream.m_oBaseStream.m_oPrivacyInfo.m_bActive,
                            Protocol = cip_AudioStream.m_oBaseStream.m_oPrivacyInfo.m_szProtocol,
                            Mode = cip_AudioStream.m_oBaseStream.m_oPrivacyInfo.m_szMode,
                            InitVector = cip_AudioStream.m_oBaseStream.m_oPrivacyInfo.m_oRiv,
                            KeyGenerator = cip_AudioStream.m_oBaseStream.m_oPrivacyInfo.m_oKeyGenerator,
                            KeyVersion = cip_AudioStream.m_oBaseStream.m_oPrivacyInfo.m_uiKeyVersion,
                            KeyId = cip_AudioStream.m_oBaseStream.m_oPrivacyInfo.m_ui64KeyId,
                            PepFullRefreshId = cip_AudioStream.m_oBaseStream.m_oPrivacyInfo.m_uiPepFullRefreshId,
                            PepShortRefreshId = cip_AudioStream.m_oBaseStream.m_oPrivacyInfo.m_uiPepShortRefreshId,
                        },

                        // Wrapper specific
                        AudioFormat = (NmosAudioFormat)cip_AudioStream.m_eAudioFormat,
                        AudioMode = new AudioMode()
                        {
                            BitDepth = cip_AudioStream.m_uiBitDepth,
                            ChannelNumber = cip_AudioStream.m_uiChannelNumber,
                            SampleRate = cip_AudioStream.m_uiSampleRate,
                            MeasuredSampleRate = cip_AudioStream.m_uiMeasSmplRate,
                        },
                        PacketTime = cip_AudioStream.m_fPacketTime,
                    };

                    return true;
                }
            }

            // The error message is already logged.
            return false;
        }

        /// <inheritdoc />
        public bool SetStreamState(StreamType streamType, int index, bool isEnable)
        {
            lock (SyncLock)
            {
                /* Note:
                 * All streams are enabled when connection mode is set to 'SDP_ONLY'.
                 * SDP connection will enable the output stream (SDI, SDP_ONLY mode stream input is not enabled)
                 *
                 * streamState is read only, it is updated by CIPs status thread.
                 */
                if (streamType == StreamType.Audio)
                {
                    // Each branch reads the stream at the given index so that only the listed
                    // fields change on write.
                    var cip_AudioStream = default(Cip_AudioStream);
                    if (this.cipApi.Cip_GetAudioStream((uint)index, ref cip_AudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the audio stream settings.");
                        return false;
                    }

                    // Besides master enable, each write also sets IPMX on and, for audio, a packet
                    // time of 1, whatever the previous values were.
                    cip_AudioStream.m_oBaseStream.m_bMasterEnable = isEnable;
                    cip_AudioStream.m_oBaseStream.m_bIsIPMXEnabled = true;
                    cip_AudioStream.m_fPacketTime = 1;

                    if (this.cipApi.Cip_SetAudioStream((uint)index, ref cip_AudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to set the audio stream settings.");
                        return false;
                    }
                }
                else if (streamType == StreamType.Video)
                {
                    var cip_VideoStream = default(Cip_VideoStream);
                    if (this.cipApi.Cip_GetVideoStream((uint)index, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the video stream settings.");
                        return false;
                    }

                    // Same update for video, without a packet time.
                    cip_VideoStream.m_oBaseStream.m_bMasterEnable = isEnable;
                    cip_VideoStream.m_oBaseStream.m_bIsIPMXEnabled = true;

                    if (this.cipApi.Cip_SetVideoStream((uint)index, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to set the video stream settings.");
                        return false;
                    }
                }
                else
                {
                    // Stream types other than audio and video, USB among them, are rejected.
                    this.logger.LogError("Invalid stream type.");
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool TryGetStreamState(StreamType streamType, int index, out bool isEnable)
        {
            // Reads master enable only. This is the requested state, not the live signal state
            // that WaitForStreamState polls.
            lock (SyncLock)
            {
                if (streamType == StreamType.Audio)
                {
                    var cip_AudioStream = default(Cip_AudioStream);
                    if (this.cipApi.Cip_GetAudioStream((uint)index, ref cip_AudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the settings for audio stream {AudioStreamIndex}.", index);
                        // The out value is false on every failure path, so callers must check the
                        // return value before using it.
                        isEnable = false;
                        return false;
                    }

                    isEnable = cip_AudioStream.m_oBaseStream.m_bMasterEnable;
                }
                else if (streamType == StreamType.Video)
                {
                    var cip_VideoStream = default(Cip_VideoStream);
                    if (this.cipApi.Cip_GetVideoStream((uint)index, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the settings for video stream index {VideoStreamIndex}.", index);
                        isEnable = false;
                        return false;
                    }

                    isEnable = cip_VideoStream.m_oBaseStream.m_bMasterEnable;
                }
                else
                {
                    this.logger.LogError("Invalid stream type '{StreamType}'.", streamType);
                    isEnable = false;
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public ReturnCode WaitForStreamState(StreamType streamType, int index, bool isEnabled, int timeout)
        {
            // Polling period in milliseconds; the loop below measures timeout in the same unit.
            var waitInterval = 100;
            var latestStatus = default(Cip_Status);
            // Audio index 1 selects the second audio path (NMOS index 2, hardware index 1 in
            // GetAllIndexesForStream). Every other index, out-of-range ones included, takes the
            // default mapping for its type.
            var isHDMI = (streamType == StreamType.Audio) && (index == 1);
            var streamIndexes = GetAllIndexesForStream(streamType, isHDMI);

            // -1 comes from an unsupported stream type.
            if (streamIndexes.NmosIndex == -1)
            {
                this.logger.LogError("Failed to get the NMOS index.");
                return ReturnCode.Fail;
            }

            // NmosIndex and HwStreamIndex index native status arrays in the loop. These checks
            // keep them below 16 and 4 before any read.
            if (streamIndexes.NmosIndex >= 16)
            {
                this.logger.LogError("Invalid NMOS index {NmosIndex}.", streamIndexes.NmosIndex);
                return ReturnCode.Fail;
            }

            if ((streamType == StreamType.Audio) && (streamIndexes.HwStreamIndex >= 4))
            {
                this.logger.LogError("Invalid HW stream index {HwStreamIndex}.", streamIndexes.HwStreamIndex);
                return ReturnCode.Fail;
            }

            // The loop counts sleeps, not wall time. A timeout of 1000 polls at i = 0, 100, ...,
            // 900: at most ten status reads and ten 100 ms sleeps. A timeout of 0 or less skips
            // polling and returns FailTimeout at once.
            for (int i = 0; i < timeout; i += waitInterval)
            {
                // The lock is taken for each poll and released before sleeping, so other device
                // calls can run while this method waits.
                lock (SyncLock)
                {
                    if (cipApi.Cip_GetStatus(ref latestStatus) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogError("Failed to get the status while waiting for the stream {StreamType} {StreamIndex}.", streamType, index);
                        return ReturnCode.Fail;
                    }
                }

                // The live signal state for the mapped NMOS stream slot.
                var streamState = latestStatus.m_aoStreams[streamIndexes.NmosIndex].m_eState;

                // For the audio streams SI-2023 has a separate "active" status and the other outputs contain only valid, i.e. no signal.
                if (streamType == StreamType.Audio)
                {
                    // A missing audio signal ends the wait at once with FailNoSignal, even when
                    // the caller waits for the stream to become disabled.
                    if (!latestStatus.m_abAudioPresent[streamIndexes.HwStreamIndex])
                    {
                        return ReturnCode.FailNoSignal;
                    }
                }

                // Check for good value value
                if (isEnabled)
                {
                    // Blanked counts as enabled: a running but blanked stream satisfies isEnabled
                    // = true.
                    if (streamState == Cip_SignalState.SIGNAL_ACTIVE || streamState == Cip_SignalState.SIGNAL_BLANKED)
                    {
                        return ReturnCode.OK;
                    }
                }
                else if (streamState == Cip_SignalState.SIGNAL_INACTIVE)
                {
                    // When waiting for disabled, only SIGNAL_INACTIVE ends the wait.
                    return ReturnCode.OK;
                }

                this.logger.LogTrace("Waiting up to {WaitTime}ms for the stream {StreamType} {StreamIndex} state to be {IsEnabled}, current is {StreamState}.", (timeout - i), streamType, index, isEnabled, streamState);
                Thread.Sleep(waitInterval);
            }

            this.logger.LogWarning("Timeout reached while waiting for the stream {StreamType} {StreamIndex} state to be {IsEnabled}.", streamType, index, isEnabled);
            // Reached only after the loop runs out without a match.
            return ReturnCode.FailTimeout;
        }

        /// <inheritdoc />
        public (string DestinationIp, int DestinationPort, string RedundancyDestinationIp, int RedundancyDestinationPort)? GetStreamRoutingSettings(StreamType streamType, int index)
        {
            // Returns the destination and redundancy destination as dotted IPv4 strings with their
            // ports. A failed read, or a stream type other than audio or video, yields null.
            lock (SyncLock)
            {
                if (streamType == StreamType.Audio)
                {
                    var cip_AudioStream = default(Cip_AudioStream);
                    if (this.cipApi.Cip_GetAudioStream((uint)index, ref cip_AudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the audio stream settings.");
                        return null;
                    }

                    return (cip_AudioStream.m_oBaseStream.m_oDst.IpV4ToString(), (int)cip_AudioStream.m_oBaseStream.m_oDst.m_uiPort, cip_AudioStream.m_oBaseStream.m_oRedundancyDst.IpV4ToString(), (int)cip_AudioStream.m_oBaseStream.m_oRedundancyDst.m_uiPort);
                }
                else if (streamType == StreamType.Video)
                {
                    var cip_VideoStream = default(Cip_VideoStream);
                    if (this.cipApi.Cip_GetVideoStream((uint)index, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the video stream settings.");
                        return null;
                    }

                    return (cip_VideoStream.m_oBaseStream.m_oDst.IpV4ToString(), (int)cip_VideoStream.m_oBaseStream.m_oDst.m_uiPort, cip_VideoStream.m_oBaseStream.m_oRedundancyDst.IpV4ToString(), (int)cip_VideoStream.m_oBaseStream.m_oRedundancyDst.m_uiPort);
                }
            }

            return null;
        }

        /// <inheritdoc />
        public bool SetStreamRoutingSettings(StreamType streamType, int index, string destAddress, int? destPort, string redundancyDestAddress, int? redundancyDestPort)
        {
            // The primary destination must be non-blank, with a port in 0..65535
            // (IPEndPoint.MinPort to MaxPort), so the ushort cast below cannot wrap.
            if (string.IsNullOrWhiteSpace(destAddress) || !destPort.HasValue || destPort < IPEndPoint.MinPort || destPort > IPEndPoint.MaxPort)
            {
                this.logger.LogError("Invalid destination address or port.");
                return false;
            }

            var interfaceSettings = new Cip_StreamInterface();
            // GetAddressBytes returns 0 for text that does not parse, so a non-blank but malformed
            // address is written as 0.
            interfaceSettings.m_oAddress4 = GetAddressBytes(destAddress);
            interfaceSettings.m_uiPort = (ushort)destPort.Value;

            var redundancyInterfaceSettings = new Cip_StreamInterface();
            // The redundancy interface is built up front from possibly missing inputs: a null
            // address gives 0 and a null port gives 0. An out-of-range port such as 70000 wraps to
            // 4464 here, but the value is applied only after the range check below.
            redundancyInterfaceSettings.m_oAddress4 = GetAddressBytes(redundancyDestAddress ?? string.Empty);
            redundancyInterfaceSettings.m_uiPort = (ushort)(redundancyDestPort ?? 0);

            // Everything above works on local values; the lock covers only the native read and
            // write.
            lock (SyncLock)
            {
                if (streamType == StreamType.Audio)
                {
                    var cip_AudioStream = default(Cip_AudioStream);
                    if (this.cipApi.Cip_GetAudioStream((uint)Cip_StreamIndex.RenderNmosMain, ref cip_AudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the audio stream settings.");
                        return false;
                    }

                    cip_AudioStream.m_oBaseStream.m_oDst = interfaceSettings;
                    cip_AudioStream.m_fPacketTime = 1; // Legacy Hack, should have a valid value

                    // Redundancy inputs are checked only when redundancy is already on for this
                    // stream. Otherwise they are ignored and the current redundancy destination
                    // stays unchanged, so SetStreamRedundancy must come first for a new redundancy
                    // destination to take effect.
                    if (cip_AudioStream.m_oBaseStream.m_bIsRedundancyEnabled)
                    {
                        if (string.IsNullOrWhiteSpace(redundancyDestAddress) || !redundancyDestPort.HasValue ||
                        redundancyDestPort < IPEndPoint.MinPort || redundancyDestPort > IPEndPoint.MaxPort)
                        {
                            this.logger.LogError("Invalid redundancy destination address or port.");
                            return false;
                        }

                        cip_AudioStream.m_oBaseStream.m_oRedundancyDst = redundancyInterfaceSettings;
                    }

                    if (this.cipApi.Cip_SetAudioStream((uint)Cip_StreamIndex.RenderNmosMain, ref cip_AudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to set the audio stream settings.");
                        return false;
                    }
                }
                else if (streamType == StreamType.Video)
                {
                    var cip_VideoStream = default(Cip_VideoStream);
                    if (this.cipApi.Cip_GetVideoStream((uint)index, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the video stream settings.");
                        return false;
                    }

                    cip_VideoStream.m_oBaseStream.m_oDst = interfaceSettings;

                    // Same redundancy rule as the audio branch, for the video stream at the
                    // caller's index.
                    if (cip_VideoStream.m_oBaseStream.m_bIsRedundancyEnabled)
                    {
                        if (string.IsNullOrWhiteSpace(redundancyDestAddress) || !redundancyDestPort.HasValue ||
                            redundancyDestPort < IPEndPoint.MinPort || redundancyDestPort > IPEndPoint.MaxPort)
                        {
                            this.logger.LogError("Invalid redundancy destination address or port.");
                            return false;
                        }

                        cip_VideoStream.m_oBaseStream.m_oRedundancyDst = redundancyInterfaceSettings;
                    }

                    if (this.cipApi.Cip_SetVideoStream((uint)index, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the video stream settings.");
                        return false;
                    }
                }
                else
                {
                    this.logger.LogError("Invalid stream type.");
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public (VideoCodec Codec, int BitrateHD, int BitrateUHD) GetVideoStreamQuality(int streamIndex)
        {
            var cip_VideoStream = default(Cip_VideoStream);
            lock (SyncLock)
            {
                // On a failed read the default tuple is returned: codec value 0 and both bitrates
                // 0.
                if (this.cipApi.Cip_GetVideoStream((uint)Cip_StreamIndex.Render, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogWarning("Failed to get the stream settings.");
                    return default;
                }
            }

            // Both bitrates are cast to int on the way out.
            return ((VideoCodec)cip_VideoStream.m_uiCodec, (int)cip_VideoStream.m_fBitRateHD, (int)cip_VideoStream.m_fBitRateUHD);
        }

        /// <inheritdoc />
        public bool SetVideoStreamQuality(int streamIndex, bool isCompressionEnabled, int hdBitrate, int uhdBitrate, bool isJpegXs)
        {
            lock (SyncLock)
            {
                var cip_VideoStream = default(Cip_VideoStream);
                if (this.cipApi.Cip_GetVideoStream((uint)Cip_StreamIndex.Render, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogWarning("Failed to get the stream settings.");
                    return false;
                }

                // Bitrates are stored even when compression is off, so they are kept for a later
                // switch back to a compressed codec.
                cip_VideoStream.m_fBitRateHD = hdBitrate;
                cip_VideoStream.m_fBitRateUHD = uhdBitrate;
                // Codec choice: compression off gives RAW whatever isJpegXs says. Compression on
                // gives JPEGXS when isJpegXs is true and COLIBRI otherwise.
                cip_VideoStream.m_uiCodec = isCompressionEnabled ? (isJpegXs ? Cip_Codec.HM_VIDEOCODEC_JPEGXS : Cip_Codec.HM_VIDEOCODEC_COLIBRI) : Cip_Codec.HM_VIDEOCODEC_RAW;

                if (this.cipApi.Cip_SetVideoStream((uint)Cip_StreamIndex.Render, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogWarning("Failed to set the stream settings.");
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool SetLocateDevice(bool enable)
        {
            lock (SyncLock)
            {
                // The locate struct is built from scratch rather than read first, so only the
                // requested flag carries a chosen value.
                var cip_LocateDevice = new Cip_LocateDevice() { m_bLocateDeviceRequested = enable };
                var result = this.cipApi.Cip_SetLocateDevice(ref cip_LocateDevice);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogTrace("Cip_LocateDevice: {cipLocateDevice}", cip_LocateDevice);
                    return true;
                }
                else
                {
                    this.logger.LogError("Cip_SetLocateDevice returned: {ReturnCode}", result);
                }
            }

            return false;
        }

        /// <inheritdoc />
        public bool? GetLocateDevice()
        {
            lock (SyncLock)
            {
                var cip_LocateDevice = default(Cip_LocateDevice);
                // Null signals a failed read, so callers can tell it apart from a false flag.
                if (this.cipApi.Cip_GetLocateDevice(ref cip_LocateDevice) != (uint)Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogError("Failed to get the LocateDevice settings.");
                    return null;
                }

                return cip_LocateDevice.m_bLocateDeviceRequested;
            }
        }

        /// <inheritdoc />
        public bool SetButtonsLock(bool isLocked)
        {
            lock (SyncLock)
            {
                var cip__otherStruct = default(Cip_Other);
                // The other-settings struct is read first, so only the buttons-locked flag changes
                // on write.
                if (this.cipApi.Cip_GetOther(ref cip__otherStruct) != (uint)Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogError("Failed to get the other settings.");
                    return false;
                }

                cip__otherStruct.m_bAreButtonsLocked = isLocked;
                var result = this.cipApi.Cip_SetOther(ref cip__otherStruct);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    // The struct is logged only on success; on failure the return code is logged
                    // instead.
                    this.logger.LogTrace("Cip_Other: {cipOtherStruct}", cip__otherStruct);
                }
                else
                {
                    this.logger.LogError("Cip_SetOther returned: {returnCode}", result);
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool? GetButtonsLocked()
        {
            lock (SyncLock)
            {
                var cip__otherStruct = default(Cip_Other);
                // Null signals a failed read, as in GetLocateDevice.
                if (this.cipApi.Cip_GetOther(ref cip__otherStruct) != Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogError("Failed to get the other settings.");
                    return null;
                }

                return cip__otherStruct.m_bAreButtonsLocked;
            }
        }

        /// <inheritdoc />
        public TelemetryInfo GetR5StreamingData()
        {
            var cip_TelemetryInfo = new Cip_TelemetryInfo();

            lock (SyncLock)
            {
                // The telemetry read holds the lock; conversion happens on the local copy
                // afterwards.
                if (this.cipApi.Cip_GetTelemetryInfo(ref cip_TelemetryInfo) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve streaming data.");
                    return null;
                }
            }

            // Counters are cast from uint to int without checks, so a counter of 4294967295 would
            // appear as -1. Only the first two IGMP query counters are exposed.
            return new TelemetryInfo
            {
                StreamIndex = (int)cip_TelemetryInfo.m_uiStreamIndex,
                MissingPacketMain = (int)cip_TelemetryInfo.m_uiMissingPacketMain,
                MissingPacketSec = (int)cip_TelemetryInfo.m_uiMissingPacketSec,
                FecCorErr = (int)cip_TelemetryInfo.m_uiFecCorErr,
                Replay = (int)cip_TelemetryInfo.m_uiReplay,
                Skip = (int)cip_TelemetryInfo.m_uiSkip,
                FrameErr = (int)cip_TelemetryInfo.m_uiFrameErr,
                FirstPacketToNextFrame = (int)cip_TelemetryInfo.m_uiFirstPacketToNextFrame,
                FirstPacketToLastPacket = (int)cip_TelemetryInfo.m_uiFirstPacketToLastPacket,
                FirstPacketVsRedundancy = (int)cip_TelemetryInfo.m_uiFirstPacketVsRedundancy,
                FirstPacketWdmaVsVout = (int)cip_TelemetryInfo.m_uiFirstPacketWdmaVsVout,
                IsFirstPacketOnPrimary = cip_TelemetryInfo.m_bFirstPacketOnPrimary,
                JitterValue = (int)cip_TelemetryInfo.m_uiJitterValue,
                IsMacPacketDetected = cip_TelemetryInfo.m_bPktDetectedMac,
                IsUdpPacketDetected = cip_TelemetryInfo.m_bPktDetectedUdp,
                IsPTypePacketDetected = cip_TelemetryInfo.m_bPktDetectedPType,
                IgmpQueryCounter0 = (int)cip_TelemetryInfo.m_auiIgmpQueryCounter[0],
                IgmpQueryCounter1 = (int)cip_TelemetryInfo.m_auiIgmpQueryCounter[1],
                BitrateInInterface0 = (int)cip_TelemetryInfo.m_uiBitrateInInterface0,
                BitrateInInterface1 = (int)cip_TelemetryInfo.m_uiBitrateInInterface1,
                BitrateOutInterface0 = (int)cip_TelemetryInfo.m_uiBitrateOutInterface0,
                BitrateOutInterface1 = (int)cip_TelemetryInfo.m_uiBitrateOutInterface1,
            };
        }

        /// <inheritdoc />
        public (string Label, string Description, string InterfaceName, int Port)? GetNmosNodeSettings()
        {
            var cip_NmosRegistryServer = default(Cip_NmosRegisterServer);

            var settings = default((string NodeName, string NodeDescription, string NmosUrl, ushort NodePort));
            lock (SyncLock)
            {
                // Only CipRet_Fail counts as failure here; any other code proceeds to the mapping.
                if (this.cipApi.Cip_GetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve NMOS register server settings.");
                    return null;
                }
            }

            // Null strings become empty. The interface number becomes a lanN name, so interface 1
            // gives "lan1", the same naming GetNetworkAndPtpStatus uses. That text fills the tuple
            // slot named InterfaceName in the signature.
            settings = (
                    NodeName: cip_NmosRegistryServer.m_oNodeLabel.szValue ?? string.Empty,
                    NodeDescription: cip_NmosRegistryServer.m_oNodeDescription.szValue ?? string.Empty,
                    NmosUrl: $"lan{cip_NmosRegistryServer.m_uiInterface}",
                    NodePort: cip_NmosRegistryServer.m_uiPort);

            this.logger.LogTrace("Successfully retrieved Nmos node settings: {Settings}", settings);
            // The ushort port widens to int without loss.
            return (settings.NodeName, settings.NodeDescription, settings.NmosUrl, settings.NodePort);
        }

        /// <inheritdoc />
        public bool SetNmosNodeNameDescription(string nodeName, string nodeDescription)
        {
            ///Node- and Device-specific properties:
            ///Label - Short description of the node and one or more of its devices, which might be suitable for being listed in a dropdown box
            ///Description - Longer description of the node and one or more of its devices
            lock (SyncLock)
            {
                var cip_NmosRegistryServer = default(Cip_NmosRegisterServer);

                // The register-server struct is read first because it also holds registry,
                // interface and port settings that must survive this write.
                if (this.cipApi.Cip_GetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve NMOS register server settings.");
                    return false;
                }

                // The same label and description are written to both the node and the device
                // entries, so the two match after this call.
                cip_NmosRegistryServer.m_oNodeLabel = new String64 { szValue = nodeName };
                cip_NmosRegistryServer.m_oDeviceLabel = new String64 { szValue = nodeName };
                cip_NmosRegistryServer.m_oNodeDescription = new String128 { szValue = nodeDescription };
                cip_NmosRegistryServer.m_oDeviceDescription = new String128 { szValue = nodeDescription };

                if (this.cipApi.Cip_SetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set new NMOS register server settings: label:{Label}, description:{Description}.", nodeName, nodeDescription);
                    return false;
                }
            }

            this.logger.LogTrace("Successfully set Nmos node description.");
            return true;
        }

        /// <inheritdoc />
        public bool SetNmosNodeInterface(int interfaceId)
        {
            // Uses port 5050 when the caller gives none.
            return SetNmosNodeInterface(interfaceId, 5050);
        }

         /// <inheritdoc />
        public bool SetNmosNodeInterface(int interfaceId, int portId)
        {
            lock (SyncLock)
            {
                var cip_NmosRegistryServer = default(Cip_NmosRegisterServer);

                if (this.cipApi.Cip_GetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve NMOS register server settings.");
                    return false;
                }

                // The comparison and the stored value both use the ushort cast, so a portId of
                // 70000 is treated as 4464 (70000 - 65536).
                bool portChanged = cip_NmosRegistryServer.m_uiPort != (ushort)portId;
                // The interface id is cast to uint without a check; -1 would be stored as
                // 4294967295.
                cip_NmosRegistryServer.m_uiInterface = (uint)interfaceId;
                cip_NmosRegistryServer.m_uiPort = (ushort)portId;

                if (this.cipApi.Cip_SetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set new NMOS register server settings: interfaceId:{InterfaceId}, portId:{PortId}.", interfaceId, portId);
                    return false;
                }

                // On a device whose caps do not report receive, a port change sets SdpUrlChanged,
                // and it stays set until ResetSdpNmosChange. The flag is raised only after the
                // native write succeeds.
                if (portChanged && !Caps.m_bIsRX)
                {
                    SdpUrlChanged = true;
                }
            }

            this.logger.LogTrace("Successfully set Nmos node interface.");
            return true;
        }

        /// <inheritdoc />
        public (bool isNmosResourcesRegistered, int reserved, ServerStatus registryServer, ServiceStatus[] servicesStatus)? GetDiagnosticDeviceStatus()
        {
            Cip_DeviceStatus cip_DevStatus = default;

            lock (SyncLock)
            {
                // The device status is copied under the lock; everything below works on the copy.
                if (this.cipApi.Cip_GetDeviceStatus(ref cip_DevStatus) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve Diagnostic device status.");
                    return null;
                }
            }

            var registryServer = cip_DevStatus.m_oRegisterApiServer;
            var cipServiceStatuses = cip_DevStatus.m_aoServicesStatus;

            // Priority has no native source and is always 0 here.
            var registryApiServer = new ServerStatus
            {
                Name = registryServer.m_oName.szValue,
                Host = registryServer.m_oHost.szValue,
                IsIPv6 = registryServer.m_bIsIPv6,
                Port = registryServer.m_uiPort,
                IsSecured = registryServer.m_bIsSecured,
                SelectPrivateKey = (SelectPrivateKey)registryServer.m_eSelectPrivateKey,
                IsClientServerRole = registryServer.m_bIsClientServerRole,
                Priority = 0,
            };

            // One managed entry per element of m_aoServicesStatus, in the same order.
            var servicesStatus = new ServiceStatus[cipServiceStatuses.Length];
            var index = 0;
            foreach (var cipServiceStatus in cipServiceStatuses)
            {
                // index++ in the subscript runs before the initializer, so the entry at slot 0
                // gets Id 1, slot 1 gets Id 2, and so on.
                servicesStatus[index++] = new ServiceStatus
                {
                    Id = index,
                    Timestamp = (long)cipServiceStatus.m_uiTimestamp,
                    Service = ConvertToServiceType(cipServiceStatus.m_eService),
                    Code = (int)cipServiceStatus.m_eMessage,
                    Param0 = (int)cipServiceStatus.m_uiParam0,
                    Param1 = (int)cipServiceStatus.m_uiParam1,
                    ParamStr = cipServiceStatus.m_pszStrParam.szValue,
                    Description = cipServiceStatus.m_pszDstMessage.szValue,
                };
            }

            // The reserved value is cast from uint to int as is.
            return (isNmosResourcesRegistered: cip_DevStatus.m_bIsNmosResourcesRegistered, reserved: (int)cip_DevStatus.m_uiReserved, registryServer: registryApiServer, servicesStatus: servicesStatus);
        }

        /// <inheritdoc />
        public (bool IsEnabled, NmosRegistryServerSelectionType SelectionType, NmosApiVersion ApiVersion, string Host, int? Port)? GetNmosRegistryServerSettings()
        {
            var cip_NmosRegistryServer = default(Cip_NmosRegisterServer);

            var settings = default((bool IsEnabled, NmosRegistryServerSelectionType SelectionType, NmosApiVersion ApiVersion, string Host, ushort? Port));
            lock (SyncLock)
            {
                if (this.cipApi.Cip_GetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve NMOS register server settings.");
                    return null;
                }
            }

            var isEnabled = cip_NmosRegistryServer.m_oRegisterApiServer.m_bIsEnabled;
            var discoveryModeCip = cip_NmosRegistryServer.m_oRegisterApiServer.m_oSelectionType;
            // Unknown native selection types map to Disabled; SetNmosRegistryServerSettings uses
            // the same table in reverse.
            var discoveryMode = discoveryModeCip switch
            {
                Cip_RegistryServerSelectionType.Manual => NmosRegistryServerSelectionType.Manual,
                Cip_RegistryServerSelectionType.DNS_MDNS => NmosRegistryServerSelectionType.DnsMdns,
                Cip_RegistryServerSelectionType.DNS => NmosRegistryServerSelectionType.Dns,
                Cip_RegistryServerSelectionType.MDNS => NmosRegistryServerSelectionType.Mdns,
                _ => NmosRegistryServerSelectionType.Disabled,
            };
            var nmosVersionCip = cip_NmosRegistryServer.m_oRegisterApiServer.m_eApiVersion;
            // Unknown API versions map to None.
            var nmosVersion = nmosVersionCip switch
            {
                Cip_NmosAPIVersion.NMOS_API_VER_1_3 => NmosApiVersion.V1_3,
                Cip_NmosAPIVersion.NMOS_API_VER_1_2 => NmosApiVersion.V1_2,
                Cip_NmosAPIVersion.NMOS_API_VER_1_1 => NmosApiVersion.V1_1,
                Cip_NmosAPIVersion.NMOS_API_VER_1_0 => NmosApiVersion.V1_0,
                _ => NmosApiVersion.None,
            };

            // Port is always set from the native ushort, so the nullable Port in the result is
            // never null on success.
            settings = (
                    IsEnabled: isEnabled,
                    SelectionType: discoveryMode,
                    ApiVersion: nmosVersion,
                    Host: cip_NmosRegistryServer.m_oRegisterApiServer.m_oHost.szValue,
                    Port: cip_NmosRegistryServer.m_oRegisterApiServer.m_uiPort);

            this.logger.LogTrace("Successfully retrieved Nmos registry settings: {Settings}", settings);
            return (settings.IsEnabled, settings.SelectionType, settings.ApiVersion, settings.Host, settings.Port);
        }

        /// <inheritdoc />
        public bool SetNmosRegistryServerSettings(NmosRegistryServerSelectionType discoveryMode, NmosApiVersion nmosVersion, bool isSecured, string host, int? port)
        {
            var cip_NmosRegistryServer = default(Cip_NmosRegisterServer);

            lock (SyncLock)
            {
                // Read first so that fields this method does not set, such as the enable flags,
                // keep their device values.
                if (this.cipApi.Cip_GetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve NMOS register server settings.");
                    return false;
                }

                cip_NmosRegistryServer.m_bIsSecured = isSecured;

                // Unmapped selection values become Disabled, and unmapped versions become
                // NMOS_API_VER_NONE.
                var selectionType = discoveryMode switch
                {
                    NmosRegistryServerSelectionType.Manual => Cip_RegistryServerSelectionType.Manual,
                    NmosRegistryServerSelectionType.DnsMdns => Cip_RegistryServerSelectionType.DNS_MDNS,
                    NmosRegistryServerSelectionType.Dns => Cip_RegistryServerSelectionType.DNS,
                    NmosRegistryServerSelectionType.Mdns => Cip_RegistryServerSelectionType.MDNS,
                    _ => Cip_RegistryServerSelectionType.Disabled,
                };
                cip_NmosRegistryServer.m_oRegisterApiServer.m_oSelectionType = selectionType;

                var apiVersionType = nmosVersion switch
                {
                    NmosApiVersion.V1_3 => Cip_NmosAPIVersion.NMOS_API_VER_1_3,
                    NmosApiVersion.V1_2 => Cip_NmosAPIVersion.NMOS_API_VER_1_2,
                    NmosApiVersion.V1_1 => Cip_NmosAPIVersion.NMOS_API_VER_1_1,
                    NmosApiVersion.V1_0 => Cip_NmosAPIVersion.NMOS_API_VER_1_0,
                    _ => Cip_NmosAPIVersion.NMOS_API_VER_NONE,
                };
                cip_NmosRegistryServer.m_oRegisterApiServer.m_eApiVersion = apiVersionType;

                // A null host becomes an empty string and a null port 0. A non-null port is cast
                // to ushort without a range check, so 70000 is stored as 4464.
                cip_NmosRegistryServer.m_oRegisterApiServer.m_oHost.szValue = host ?? string.Empty;
                cip_NmosRegistryServer.m_oRegisterApiServer.m_uiPort = (ushort?)port ?? 0;

                if (this.cipApi.Cip_SetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set new NMOS register server settings: DiscoveryMode:{DiscoveryMode}, NmosVersion:{NmosVersion}, Host: {Host}, Port: {Port}.", discoveryMode, nmosVersion, host, port);
                    return false;
                }
            }

            // The trace logs the struct as sent, after the lock is released.
            this.logger.LogTrace("Successfully set Nmos registry settings: {RegistrySettings}", cip_NmosRegistryServer);
            return true;
        }

        /// <inheritdoc />
        public bool SetNmosEnabled(bool isEnabled)
        {
            var cip_NmosRegistryServer = default(Cip_NmosRegisterServer);

            lock (SyncLock)
            {
                if (this.cipApi.Cip_GetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve NMOS register server settings.");
                    return false;
                }

                // Both the outer enable flag and the registry API server flag take the same value.
                cip_NmosRegistryServer.m_bIsEnabled = isEnabled;
                cip_NmosRegistryServer.m_oRegisterApiServer.m_bIsEnabled = isEnabled;

                if (cip_NmosRegistryServer.m_oRegisterApiServer.m_oSelectionType != Cip_RegistryServerSelectionType.Manual)
                {
                    cip_NmosRegistryServer.m_oRegisterApiServer.m_oSelectionType = Cip_RegistryServerSelectionType.Manual;
                    cip_NmosRegistryServer.m_oRegisterApiServer.m_uiPort = 0;
                    cip_NmosRegistryServer.m_oRegisterApiServer.m_oHost = new String256() { szValue = "0.0.0.0" };
                }

                if (this.cipApi.Cip_SetNmosRegisterServer(ref cip_NmosRegistryServer) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set new NMOS enabled state: isEnabled:{IsEnabled}.", isEnabled);
                    return false;
                }
            }

            this.logger.LogTrace("Successfully set Nmos enabled state: {RegistrySettings}", cip_NmosRegistryServer);
            return true;
        }

        /// <inheritdoc />
        public bool SetIgmpControl(IgmpControl controlSetting)
        {
            lock (SyncLock)
            {
                // The whole network config is read and written back, so only the IGMP field
                // changes.
                var cip_NetworkConfigs = new Cip_NetworkConfigs();
                if (this.cipApi.Cip_GetNetworkConfig(ref cip_NetworkConfigs) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve network settings.");
                    return false;
                }

                // Direct numeric cast: the managed IgmpControl values must match the native
                // Cip_IgmpControl numbering.
                var igmp = (Cip_IgmpControl)controlSetting;
                cip_NetworkConfigs.m_oIgmpControl = igmp;
                if (this.cipApi.Cip_SetNetworkConfig(ref cip_NetworkConfigs) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set new network settings: igmp version: {Version}.", controlSetting);
                    return false;
                }
            }

            this.logger.LogTrace("Successfully set IGMP control setting.");
            return true;
        }

        /// <inheritdoc />
        public bool SetHostname(string hostname)
        {
            lock (SyncLock)
            {
                var cip_NetworkConfigs = default(Cip_NetworkConfigs);
                if (this.cipApi.Cip_GetNetworkConfig(ref cip_NetworkConfigs) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to retrieve network settings.");
                    return false;
                }

                // The hostname is stored as given; this method does no length or character check.
                cip_NetworkConfigs.m_szHostname = new String128 { szValue = hostname };
                if (this.cipApi.Cip_SetNetworkConfig(ref cip_NetworkConfigs) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set new network settings: set hostname: {Hostname}.", hostname);
                    return false;
                }
            }

            this.logger.LogTrace("Successfully set hostname on R5 to {Hostname}.", hostname);
            return true;
        }

        /// <inheritdoc />
        public bool SetEdid(int connector, byte[] newEdid)
        {
            // Connector 0 targets the video input and connector 1 the video output. Both branches
            // do the same steps on override slot 0, and any other connector is rejected without a
            // native call.
            switch (connector)
            {
                case 0:
                    Cip_VideoIn cipVideoIn = default;
                    lock (SyncLock)
                    {
                        // The whole video-in struct is read so that only the EDID fields change on
                        // write.
                        if (this.cipApi.Cip_GetVideoIn(ref cipVideoIn) == Cip_RetCode.CipRet_Fail)
                        {
                            this.logger.LogWarning("Failed to get the video in settings.");
                            return false;
                        }

                        // Slot 0 is cleared before copying, so a shorter new EDID leaves no bytes
                        // of the previous one at the end of the buffer.
                        Array.Clear(cipVideoIn.m_auiEdidOverrideBuffer[0].m_auiEdidBuffer);
                        if (newEdid != null)
                        {
                            cipVideoIn.m_bIsEdidOverrideEnabled = true;
                            cipVideoIn.m_eSelectEdid = Cip_SelectEdid.SELECT_EDID_CUSTOM_0;
                            // CopyTo throws ArgumentException when newEdid is longer than the slot
                            // buffer, and this method does not catch it.
                            newEdid.CopyTo(cipVideoIn.m_auiEdidOverrideBuffer[0].m_auiEdidBuffer, 0);
                            // The byte count is kept apart from the fixed buffer: a 256-byte EDID
                            // sets size 256 while the rest of the buffer stays zero.
                            cipVideoIn.m_uiEdidOverrideBufferSize[0] = (uint)newEdid.Length;
                            cipVideoIn.m_auiEdidVersion[0] = 1;
                        }
                        else
                        {
                            // A null EDID turns the override off and returns to the base EDID,
                            // with size and version 0.
                            cipVideoIn.m_bIsEdidOverrideEnabled = false;
                            cipVideoIn.m_eSelectEdid = Cip_SelectEdid.SELECT_EDID_BASE;
                            cipVideoIn.m_uiEdidOverrideBufferSize[0] = 0;
                            cipVideoIn.m_auiEdidVersion[0] = 0;
                        }

                        if (this.cipApi.Cip_SetVideoIn(ref cipVideoIn) == Cip_RetCode.CipRet_Fail)
                        {
                            this.logger.LogWarning("Failed to set the Edid on video in.");
                            return false;
                        }
                    }

                    this.logger.LogInformation("Successfully set the Edid on video in.");
                    return true;
                case 1:
                    Cip_VideoOut cipVideoOut = default;
                    lock (SyncLock)
                    {
                        if (this.cipApi.Cip_GetVideoOut(ref cipVideoOut) == Cip_RetCode.CipRet_Fail)
                        {
                            this.logger.LogWarning("Failed to get the current video out settings.");
                            return false;
                        }

                        // Same clearing and copying as connector 0, applied to the video output
                        // struct.
                        Array.Clear(cipVideoOut.m_auiEdidOverrideBuffer[0].m_auiEdidBuffer);
                        if (newEdid != null)
                        {
                            cipVideoOut.m_bIsEdidOverrideEnabled = true;
                            cipVideoOut.m_eSelectEdid = Cip_SelectEdid.SELECT_EDID_CUSTOM_0;
                            newEdid.CopyTo(cipVideoOut.m_auiEdidOverrideBuffer[0].m_auiEdidBuffer, 0);
                            cipVideoOut.m_uiEdidOverrideBufferSize[0] = (uint)newEdid.Length;
                            cipVideoOut.m_auiEdidVersion[0] = 1;
                        }
                        else
                        {
                            // Same reset to the base EDID as connector 0 when no EDID is given.
                            cipVideoOut.m_bIsEdidOverrideEnabled = false;
                            cipVideoOut.m_eSelectEdid = Cip_SelectEdid.SELECT_EDID_BASE;
                            cipVideoOut.m_uiEdidOverrideBufferSize[0] = 0;
                            cipVideoOut.m_auiEdidVersion[0] = 0;
                        }

                        if (this.cipApi.Cip_SetVideoOut(ref cipVideoOut) == Cip_RetCode.CipRet_Fail)
                        {
                            this.logger.LogWarning("Failed to set the Edid on video out.");
                            return false;
                        }
                    }

                    this.logger.LogInformation("Successfully set the Edid on video out.");
                    return true;
                default:
                    this.logger.LogError("Failed to set the Edid. Connector id: {ConnectorId} our of range.", connector);
                    return false;
            }
        }

        /// <inheritdoc />
        public byte[] ReadOutputEdidSetting()
        {
            var videoOut = default(Cip_VideoOut);
            lock (SyncLock)
            {
                if (this.cipApi.Cip_GetVideoOut(ref videoOut) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogWarning("Failed to get the current video out settings.");
                    return null;
                }
            }

            try
            {
                // When the stored size is non-zero, the whole slot-0 buffer is returned, not just
                // the first size bytes. A size of 0 yields an empty array.
                var edid = videoOut.m_uiEdidOverrideBufferSize[0] > 0 ? videoOut.m_auiEdidOverrideBuffer[0].m_auiEdidBuffer : Array.Empty<byte>();
                return edid;
            }
            catch (Exception ex)
            {
                // The caller gets null here, the same value as a failed read.
                this.logger.LogError(ex, "Exception encountered when parsing edid.");
                return null;
            }
        }

        /// <inheritdoc />
        public byte[] ReadOutputEdidStatus()
        {
            var videoOut = new Cip_CurrentHdmiState();
            lock (SyncLock)
            {
                if (this.cipApi.Cip_GetCurrentHdmiState(ref videoOut) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogWarning("Failed to get the current hdmi status.");
                    return null;
                }
            }

            try
            {
                // Same rule as ReadOutputEdidSetting but for the live HDMI state: a non-zero size
                // returns the array as received, and a zero size returns an empty array.
                var edid = videoOut.m_uiCurrentOuputEdidSize > 0 ? videoOut.m_auiCurrentOutputEdid : Array.Empty<byte>();
                return edid;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception encountered when parsing edid.");
                return null;
            }
        }

        /// <inheritdoc />
        public Types.AudioSource GetAudioSource()
        {
            var videoInSettings = new Cip_VideoIn();
            lock (SyncLock)
            {
                if (this.cipApi.Cip_GetVideoIn(ref videoInSettings) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogWarning("Failed to get the selected audio source.");
                    return Types.AudioSource.Unknown;
                }
            }

            // The native uint is narrowed to int and then cast to AudioSource, so the enum numbers
            // must match the native ones. An unknown number yields an undefined enum value rather
            // than Unknown.
            return (Types.AudioSource)(int)videoInSettings.m_uiAudioSelectSource;
        }

        /// <inheritdoc />
        public bool SetAudioSource(Types.AudioSource audioSource)
        {
            // Unknown is what GetAudioSource returns on failure; it is rejected before any native
            // call.
            if (audioSource == Types.AudioSource.Unknown)
            {
                this.logger.LogWarning("Cannot set unknown audio source.");
                return false;
            }

            var videoInSettings = new Cip_VideoIn();
            lock (SyncLock)
            {
                if (this.cipApi.Cip_GetVideoIn(ref videoInSettings) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogWarning("Failed to get the selected audio source.");
                    return false;
                }

                // The audio source lives inside the video-in struct, so the whole struct is read
                // and written back.
                videoInSettings.m_uiAudioSelectSource = (uint)audioSource;
                if (this.cipApi.Cip_SetVideoIn(ref videoInSettings) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogWarning("Failed to set the selected audio source.");
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool SetOtherSettings(OtherSettings otherSettings)
        {
            // Cip_GetOther fills this struct first, so fields not set below keep their device
            // values.
            var cip_OtherStruct = new Cip_Other();
            lock (SyncLock)
            {
                // Get current values first
                this.cipApi.Cip_GetOther(ref cip_OtherStruct);

                // Insert user values
                cip_OtherStruct.m_bIsClientServerRole = otherSettings.IsClientServerRole;
                cip_OtherStruct.m_bIsTestSignalEnabled = otherSettings.EnableTestSignal;
                // The native test signal mode is 0 when the flags include Video and 1 otherwise,
                // so Audio | Video still gives 0 and Audio alone gives 1.
                cip_OtherStruct.m_eTestSignalMode = (Cip_TestSignalMode)(otherSettings.TestSignalMode.HasFlag(StreamType.Video) ? 0 : 1);
                cip_OtherStruct.m_bIsWatchdogEnabled = otherSettings.EnableWatchdog;
                // Troubleshooting control, hub position and reserved value are cast to uint as
                // given.
                cip_OtherStruct.m_uiTroubleshootingControl = (uint)otherSettings.TroubleshootingControl;
                cip_OtherStruct.m_uiHubPosition = (uint)otherSettings.DaisyChainingPosition;
                cip_OtherStruct.m_uiReserved = (uint)otherSettings.Reserved;

                // Insert into A/R5
                var result = this.cipApi.Cip_SetOther(ref cip_OtherStruct);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogTrace("Cip_Other: {cipOtherStruct}", cip_OtherStruct);
                }
                else
                {
                    this.logger.LogError("Cip_SetOther returned: {returnCode}", result);
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool SetControlSettings(TelemetryControlSettings controlSettings)
        {
            // As in SetOtherSettings, the telemetry control is read first so unchanged fields keep
            // their device values.
            var cip_ControlStruct = new Cip_TelemetryControl();
            lock (SyncLock)
            {
                // Get current values first
                this.cipApi.Cip_GetTelemetryControl(ref cip_ControlStruct);

                // Get an valid enum alternative to user setting
                var captureRejectedPackets = controlSettings.CaptureRejectedPackets switch
                {
                    PacketResolution.Disabled => Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_DISABLED,
                    PacketResolution.Low => Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_LOW,
                    PacketResolution.Medium => Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_MEDIUM,
                    PacketResolution.High => Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_HIGH,
                    _ => Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_DISABLED,
                };

                // Change the remaining values and send to R5
                cip_ControlStruct.m_uiDiagStreamIndex = (uint)controlSettings.DiagStreamIndex;
                // Diagnostic index and expected jitter are cast to uint as given; unknown packet
                // resolutions were mapped to DISABLED above.
                cip_ControlStruct.m_uiDiagExpectedJitter = (uint)controlSettings.DiagExpectedJitter;
                cip_ControlStruct.m_eCaptureRejectedPackets = captureRejectedPackets;
                cip_ControlStruct.m_bPushIGMPReports = controlSettings.PushIgmpReports;

                // The write result alone decides the return value.
                var result = this.cipApi.Cip_SetTelemetryControl(ref cip_ControlStruct);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogTrace("Cip_SetTelemetryControl: {cip_ControlStruct}", cip_ControlStruct);
                }
                else
                {
                    this.logger.LogError("Cip_SetTelemetryControl returned: {ReturnCode}", result);
                    return false;
                }

                return true;
            }
        }

        /// <inheritdoc />
        public bool ShowOverlay(uint width, uint height, uint top, uint left, bool halfOpacity)
        {
            // Validate width
            if (width > OverlayMaxWidth || width < OverlayMinWidth || width % OverlayWidthStep != 0)
            {
                this.logger.LogError("Invalid overlay width value. Overlay width must be between {MinValue} and {MaxValue} while also being a multiple of {StepValue}.", OverlayMinWidth, OverlayMaxWidth, OverlayWidthStep);
                return false;
            }

            // Validate height
            if (height > OverlayMaxHeight || height < OverlayMinHeight || height % OverlayHeightStep != 0)
            {
                this.logger.LogError("Invalid overlay height value. Overlay height must be between {MinValue} and {MaxValue} while also being a multiple of {StepValue}.", OverlayMinHeight, OverlayMaxHeight, OverlayHeightStep);
                return false;
            }

            // Create overlay struct
            var cipOverlay = default(Cip_Overlay);

            // Starts as Fail only so the variable has a value; both native calls overwrite it.
            var result = Cip_RetCode.CipRet_Fail;
            lock (SyncLock)
            {
                // Get current values first
                result = this.cipApi.Cip_GetOverlay(ref cipOverlay);
                // If the current overlay cannot be read, nothing is written.
                if (result != Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogError("Cip_GetOverlay returned: {ReturnCode}", result);
                    return false;
                }

                // Insert user data
                cipOverlay.m_bEnable = true;
                cipOverlay.m_uiWidth = width;
                cipOverlay.m_uiHeight = height;
                // Left maps to X and top to Y. Positions are not checked against the overlay size
                // or any display bounds.
                cipOverlay.m_uiPositionX = left;
                cipOverlay.m_uiPositionY = top;
                cipOverlay.m_eOpacity = halfOpacity ? Cip_OverlayOpacity.HALF : Cip_OverlayOpacity.FULL;
                // The overlay surface index is always reset to 0.
                cipOverlay.m_uiSrfIndex = 0;

                // Store in R5
                result = this.cipApi.Cip_SetOverlay(ref cipOverlay);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogTrace("Cip_SetOverlay: {cipOverlay}", cipOverlay);
                }
                else
                {
                    this.logger.LogError("Cip_SetOverlay returned: {ReturnCode}", result);
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool HideOverlay()
        {
            // Create overlay struct
            var cipOverlay = default(Cip_Overlay);

            var result = Cip_RetCode.CipRet_Fail;
            lock (SyncLock)
            {
                // Get current values first
                result = this.cipApi.Cip_GetOverlay(ref cipOverlay);
                // Only the enable flag changes; size, position and opacity stay as read, and
                // ShowOverlay sets all of them again anyway.
                if (result != Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogError("Cip_GetOverlay returned: {ReturnCode}", result);
                    return false;
                }

                // Disable overlay
                cipOverlay.m_bEnable = false;

                // Store in R5
                result = this.cipApi.Cip_SetOverlay(ref cipOverlay);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogTrace("Cip_SetOverlay: {cipOverlay}", cipOverlay);
                }
                else
                {
                    this.logger.LogError("Cip_SetOverlay returned: {ReturnCode}", result);
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool GetForcedDisplaySize(out uint width, out uint height)
        {
            var cipVideoOut = default(Cip_VideoOut);
            // Both outputs are 0 on failure.
            width = 0;
            height = 0;

            var result = Cip_RetCode.CipRet_Fail;
            lock (SyncLock)
            {
                result = this.cipApi.Cip_GetVideoOut(ref cipVideoOut);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    // Width and height come from the video-out settings, not from the live HDMI
                    // state.
                    width = cipVideoOut.m_uiWidth;
                    height = cipVideoOut.m_uiHeight;
                }
                else
                {
                    this.logger.LogError("Cip_GetVideoOut returned: {ReturnCode}", result);
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool SetVolume(int newVolume)
        {
            var cipVolume = default(Cip_Volume);

            var result = Cip_RetCode.CipRet_Fail;
            lock (SyncLock)
            {
                // Get current values first
                result = this.cipApi.Cip_GetVolume(ref cipVolume);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    // Set the new volume
                    cipVolume.m_uiVolRight = (uint)newVolume;
                    cipVolume.m_uiVolLeft = (uint)newVolume;

                    // The mute flag read from the device is written back unchanged.
                    result = this.cipApi.Cip_SetVolume(ref cipVolume);
                    if (result == Cip_RetCode.CipRet_Ok)
                    {
                        this.logger.LogTrace("Cip_SetVolume: {cipOverlay}", cipVolume);
                    }
                    else
                    {
                        this.logger.LogError("Cip_SetVolume returned: {ReturnCode}", result);
                        return false;
                    }
                }
                else
                {
                    this.logger.LogError("Cip_GetVolume returned: {ReturnCode}", result);
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool SetMute(bool isMute)
        {
            var cipVolume = default(Cip_Volume);

            var result = Cip_RetCode.CipRet_Fail;
            lock (SyncLock)
            {
                // Get current values first
                result = this.cipApi.Cip_GetVolume(ref cipVolume);
                // Only the mute flag changes; the channel volumes read from the device are written
                // back unchanged.
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    // Set the new volume
                    cipVolume.m_bIsMuteEnabled = isMute;

                    result = this.cipApi.Cip_SetVolume(ref cipVolume);
                    if (result == Cip_RetCode.CipRet_Ok)
                    {
                        this.logger.LogTrace("Cip_SetVolume(Mute): {cipOverlay}", cipVolume);
                    }
                    else
                    {
                        this.logger.LogError("Cip_SetVolume(Mute) returned: {ReturnCode}", result);
                        return false;
                    }
                }
                else
                {
                    this.logger.LogError("Cip_GetVolume returned: {ReturnCode}", result);
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public ReturnCode ConfigurePrivacy(Dictionary<ulong, byte[]> pskByIds, Dictionary<StreamType, ulong> pskIdsByEncryptedStream)
        {
            // Maximum number of keys; it sizes both native arrays below and bounds the count
            // check. Both dictionaries must be non-null.
            const int CipMaxPSKKey = 4;           // Number of PSK Key supported

            // Validate size
            if (pskByIds.Count > CipMaxPSKKey)
            {
                this.logger.LogError("Invalid PSK count. Expected 4 or fewer PSKs, got {PskCount}.", pskByIds.Count);
                return ReturnCode.Fail;
            }

            foreach (var pskBytes in pskByIds.Values)
            {
                // Every key must be exactly 16 bytes, even though each native slot holds 32.
                if (pskBytes.Length != 16)
                {
                    this.logger.LogError("Invalid PSK length. Expected 16 bytes, got {PskLength}.", pskBytes.Length);
                    return ReturnCode.Fail;
                }
            }

            // Each stream must point to a key id present in pskByIds. The check runs before any
            // native state is built, so a bad mapping changes nothing.
            if (pskIdsByEncryptedStream.Values.Any(pskId => !pskByIds.ContainsKey(pskId)))
            {
                this.logger.LogError("Invalid PSK id. The PSK id used to protect the stream must be defined in the PSK list.");
                return ReturnCode.Fail;
            }

            // Create privacy struct
            var cipPrivacy = default(Cip_Privacy);

            // Fresh four-entry arrays: key slots and stream key ids that are not filled below are
            // sent at their default values.
            cipPrivacy.m_aoPSK = new PSK_Info[CipMaxPSKKey];
            cipPrivacy.m_aui64KeyId = new ulong[CipMaxPSKKey];

            // Keys fill slots 0..n-1 in dictionary enumeration order; the stream key ids below
            // refer to keys by id, not by slot.
            var pskIds = pskByIds.Keys.ToArray();
            for (var i = 0; i < pskIds.Length; i++)
            {
                var pskId = pskIds[i];
                var psk = pskByIds[pskId];

                // Each 16-byte key is copied into the front of a zeroed 32-byte buffer, and
                // uiLength records 16.
                var pskBytes = new byte[32];
                Array.Copy(psk, pskBytes, Math.Min(psk.Length, pskBytes.Length));

                cipPrivacy.m_aoPSK[i].uiLength = (uint)psk.Length;
                cipPrivacy.m_aoPSK[i].aPSK = pskBytes;
                cipPrivacy.m_aoPSK[i].ui64KeyId = pskId;
            }

            /*
            * The PSK key id is also the validation mechanism to ensure that the user have set the PSK.
            * This way the sender(s) and receivers can be up and running (without privacy key id) and then be up and running with new Keys
            * that can be active in the exact same moment for all senders and receivers, no matter where (R5) the key is stored.
            *
            * Current mapping for firmware version 1.5 and later.
            * m_aui64KeyId[0]              // Video Stream index
            * m_aui64KeyId[1]              // Audio Stream index
            * m_aui64KeyId[2]              // Reserved, since KSV is not used in A/R
            * m_aui64KeyId[3]              // USB Stream index
            *
            * If passed as a parameter the above are also mapped in the flag control data.
            * This doesn't seem to active, possible that settings is missing.
            *
            * m_oPrivacyControl
            * PRIVACY_PROTECT_AUDIO
            * PRIVACY_PROTECT_VIDEO
            * PRIVACY_PROTECT_USB
            * PRIVACY_PROTECT_KSV
            * PRIVACY_PROTECT_TRANSPORT
            */
            foreach (var (streamType, pskId) in pskIdsByEncryptedStream)
            {
                // Each entry sets one protection flag and stores its key id at the slot given by
                // the stream's Cip_StreamIndex value. Stream types other than audio, video and USB
                // are skipped without an error.
                if (streamType == StreamType.Audio)
                {
                    cipPrivacy.m_oPrivacyControl |= ProtectionFlags.ProtectAudio;
                    cipPrivacy.m_aui64KeyId[(int)Cip_StreamIndex.RenderNmosMain] = pskId; // Sdk doc: PSK key id for audio stream index
                }
                else if (streamType == StreamType.Video)
                {
                    cipPrivacy.m_oPrivacyControl |= ProtectionFlags.ProtectVideo;
                    cipPrivacy.m_aui64KeyId[(int)Cip_StreamIndex.Render] = pskId;         // Sdk doc: PSK key id for video stream index
                }
                else if (streamType == StreamType.Usb)
                {
                    cipPrivacy.m_oPrivacyControl |= ProtectionFlags.ProtectUSB;
                    cipPrivacy.m_aui64KeyId[(int)Cip_StreamIndex.Usb] = pskId;            // Sdk doc: PSK key id for usb stream index
                }
            }

            lock (SyncLock)
            {
                // Only the native write needs the lock, since everything before it works on local
                // data.
                if (this.cipApi.Cip_SetPrivacy(ref cipPrivacy) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set new privacy settings");
                    return ReturnCode.Fail;
                }
            }

            return ReturnCode.OK;
        }

        /// <inheritdoc />
        public ReturnCode EnablePrivacyOnStream(StreamType streamType, int index, bool enablePrivacy)
        {
            lock (SyncLock)
            {
                // Audio and video follow the same read, update and write steps on the stream at
                // the given index; other types return Fail.
                if (streamType == StreamType.Audio)
                {
                    var cipAudioStream = default(Cip_AudioStream);
                    if (this.cipApi.Cip_GetAudioStream((uint)index, ref cipAudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the audio stream settings {StreamIndex}.", index);
                        return ReturnCode.Fail;
                    }

                    // A new 8-byte random initial vector is drawn on every call. When enabling,
                    // Cacb_Enable also raises the key version by one.
                    Cacb_Enable(ref cipAudioStream.m_oBaseStream, enablePrivacy, RandomNumberGenerator.GetBytes(8));

                    // Sender RX - SDK Documentation: When setting from sender use packettime =1ms enable redundancy/dscp etc..
                    cipAudioStream.m_fPacketTime = 1;
                    if (this.cipApi.Cip_SetAudioStream((uint)index, ref cipAudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to set the audio stream settings {StreamIndex}.", index);
                        return ReturnCode.Fail;
                    }
                }
                else if (streamType == StreamType.Video)
                {
                    var cipVideoStream = default(Cip_VideoStream);
                    if (this.cipApi.Cip_GetVideoStream((uint)index, ref cipVideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the video stream settings {StreamIndex}.", index);
                        return ReturnCode.Fail;
                    }

                    // Same privacy update for video; no packet time is written on this path.
                    Cacb_Enable(ref cipVideoStream.m_oBaseStream, enablePrivacy, RandomNumberGenerator.GetBytes(8));

                    if (this.cipApi.Cip_SetVideoStream((uint)index, ref cipVideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to set the video stream settings {StreamIndex}.", index);
                        return ReturnCode.Fail;
                    }
                }
                else
                {
                    this.logger.LogError("Stream type not supported {StreamType}.", streamType);
                    return ReturnCode.Fail;
                }

                this.logger.LogTrace("Successfully set security settings.");
                return ReturnCode.OK;
            }
        }

        /// <inheritdoc />
        public ReturnCode SetPassThroughEnable(bool enable)
        {
            // The passthrough struct is built from scratch rather than read first, so only
            // m_bEnablePassthrough carries a chosen value.
            lock (SyncLock)
            {
                // Build struct
                var cip_Passthrough = new Cip_Passthrough()
                {
                    m_bEnablePassthrough = enable,
                };

                // Update ARs controlled by this tray
                var result = this.cipApi.Cip_SetPassthrough(ref cip_Passthrough);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogTrace("Cip_SetPassthrough: {cipPassthrough}", cip_Passthrough);
                    return ReturnCode.OK;
                }
                else
                {
                    this.logger.LogError("Cip_SetPassthrough returned: {ReturnCode}", result);
                    return ReturnCode.Fail;
                }
            }
        }

        /// <inheritdoc />
        public bool GetPassThroughEnable()
        {
            bool enable;

            lock (SyncLock)
            {
                // Build struct
                var cip_Passthrough = new Cip_Passthrough();

                // Update ARs controlled by this tray
                var result = this.cipApi.Cip_GetPassthrough(ref cip_Passthrough);
                // A failed read returns false, the same value as passthrough being off; only the
                // log tells the two apart.
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogTrace("Cip_GetPassthrough: {cipPassthrough}", cip_Passthrough);
                    enable = cip_Passthrough.m_bEnablePassthrough;
                }
                else
                {
                    this.logger.LogError("Cip_GetPassthrough returned: {ReturnCode}", result);
                    enable = false;
                }
            }

            return enable;
        }

        /// <inheritdoc />
        public bool SetStreamRedundancy(StreamType streamType, int index, bool isEnabled)
        {
            lock (SyncLock)
            {
                if (streamType == StreamType.Audio)
                {
                    var cip_AudioStream = default(Cip_AudioStream);
                    if (this.cipApi.Cip_GetAudioStream((uint)index, ref cip_AudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the audio stream settings.");
                        return false;
                    }

                    // Only the redundancy flag changes. The redundancy destination is set by
                    // SetStreamRoutingSettings, which checks and applies it only when this flag is
                    // already on.
                    cip_AudioStream.m_oBaseStream.m_bIsRedundancyEnabled = isEnabled;
                    cip_AudioStream.m_fPacketTime = 1; // Legacy Hack, should have a valid value

                    if (this.cipApi.Cip_SetAudioStream((uint)index, ref cip_AudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to set the audio stream settings.");
                        return false;
                    }
                }
                else if (streamType == StreamType.Video)
                {
                    var cip_VideoStream = default(Cip_VideoStream);
                    if (this.cipApi.Cip_GetVideoStream((uint)index, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the video stream settings.");
                        return false;
                    }

                    // Same flag change for video, without a packet time.
                    cip_VideoStream.m_oBaseStream.m_bIsRedundancyEnabled = isEnabled;
                    if (this.cipApi.Cip_SetVideoStream((uint)index, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the video stream settings.");
                        return false;
                    }
                }
                else
                {
                    this.logger.LogError("Invalid stream type.");
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool TryGetStreamRedundancy(StreamType streamType, int index, out bool isEnabled)
        {
            lock (SyncLock)
            {
                if (streamType == StreamType.Audio)
                {
                    var cip_AudioStream = default(Cip_AudioStream);
                    if (this.cipApi.Cip_GetAudioStream((uint)index, ref cip_AudioStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the audio stream settings.");
                        isEnabled = false;
                        return false;
                    }

                    isEnabled = cip_AudioStream.m_oBaseStream.m_bIsRedundancyEnabled;
                    return true;
                }
                else if (streamType == StreamType.Video)
                {
                    var cip_VideoStream = default(Cip_VideoStream);
                    if (this.cipApi.Cip_GetVideoStream((uint)index, ref cip_VideoStream) == Cip_RetCode.CipRet_Fail)
                    {
                        this.logger.LogWarning("Failed to get the video stream settings.");
                        isEnabled = false;
                        return false;
                    }

                    isEnabled = cip_VideoStream.m_oBaseStream.m_bIsRedundancyEnabled;
                    return true;
                }
            }

            // USB and any other stream type fall through to a false result with the out value
            // false.
            isEnabled = false;
            return false;
        }

        /// <inheritdoc />
        public ReturnCode SetUSBSettings(string senderIP, uint senderPort, ulong pskId, byte[] keyGenerator, ulong iv, uint keyVersion)
        {
            lock (SyncLock)
            {
                // Get the current settings
                var cipUsb = new Cip_Usb();
                // Read first so that fields not set below, such as the enable flag, keep their
                // device values.
                var result = this.cipApi.Cip_GetUsb(ref cipUsb);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    // The USB settings are logged at information level before and after the
                    // change.
                    this.logger.LogInformation("Cip_GetUsb: {cipUsb}", cipUsb);

                    // Set new values
                    cipUsb.m_szSenderIP = senderIP;
                    cipUsb.m_uiServerPort = senderPort;
                    cipUsb.m_ui64KeyId = pskId; // Privacy [2024-09-04] See notes in ConfigurePrivacy.
                    // ToArray copies the key generator, so later changes to the caller's array do
                    // not reach the struct. A null keyGenerator throws ArgumentNullException.
                    cipUsb.m_aucKeyGenerator = keyGenerator.ToArray();
                    cipUsb.m_uiIV = iv;
                    cipUsb.m_uiKeyVersion = keyVersion;

                    // Update R5
                    result = this.cipApi.Cip_SetUsb(ref cipUsb);
                    if (result == Cip_RetCode.CipRet_Ok)
                    {
                        this.logger.LogInformation("Cip_SetUsb: {cipUsb}", cipUsb);
                        return ReturnCode.OK;
                    }
                    else
                    {
                        this.logger.LogError("Cip_SetUsb returned: {ReturnCode}", result);
                        return ReturnCode.Fail;
                    }
                }
                else
                {
                    this.logger.LogError("Cip_GetUsb returned: {ReturnCode}", result);
                    return ReturnCode.Fail;
                }
            }
        }

        /// <inheritdoc />
        public ReturnCode SetUSBEnable(bool isEnabled)
        {
            lock (SyncLock)
            {
                // Get the current settings
                var cipUsb = new Cip_Usb();
                // Only m_Enable changes; the sender address, port and key fields written by
                // SetUSBSettings go back unchanged.
                var result = this.cipApi.Cip_GetUsb(ref cipUsb);
                if (result == Cip_RetCode.CipRet_Ok)
                {
                    this.logger.LogInformation("Cip_GetUsb: {cipUsb}", cipUsb);

                    // Set new values
                    cipUsb.m_Enable = isEnabled;

                    // Update R5
                    result = this.cipApi.Cip_SetUsb(ref cipUsb);
                    if (result == Cip_RetCode.CipRet_Ok)
                    {
                        this.logger.LogInformation("Cip_SetUsb: {cipUsb}", cipUsb);
                        return ReturnCode.OK;
                    }
                    else
                    {
                        this.logger.LogError("Cip_SetUsb returned: {ReturnCode}", result);
                        return ReturnCode.Fail;
                    }
                }
                else
                {
                    this.logger.LogError("Cip_GetUsb returned: {ReturnCode}", result);
                    return ReturnCode.Fail;
                }
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Runs the shared release path, then stops the finalizer from running it again later.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Converts the pixel color format to pixel format.
        /// </summary>
        /// <param name="colorFmt">Color format to convert.</param>
        /// <returns>Converted pixel format value.</returns>
        internal static XwPixelFormat ConvertColorFmtToXwPixelFormat(XwColorFmt colorFmt)
        {
            // Undefined is the result for any combination not listed: an RGB-family space with
            // chroma other than 4:4:4, a bit depth other than 8, 10 or 12, or a color space
            // outside both groups.
            var pixelFormat = XwPixelFormat.Undefined;
            switch (colorFmt.eSpace)
            {
                case XwColorSpace.RGB_601:
                case XwColorSpace.RGB_709:
                case XwColorSpace.RGB_2020:
                case XwColorSpace.DCIP3:
                case XwColorSpace.SGAMUT3:
                case XwColorSpace.SGAMUT3_CINE:
                    // RGB-family spaces, DCIP3, SGAMUT3 and SGAMUT3_CINE included, map only for
                    // 4:4:4 sampling.
                    if (colorFmt.eChromaSub == XwChromaSub._444)
                    {
                        switch (colorFmt.eBitDepth)
                        {
                            case XwBitDepth._8: pixelFormat = XwPixelFormat.RGB_8_444; break;
                            case XwBitDepth._10: pixelFormat = XwPixelFormat.RGB_10_444; break;
                            case XwBitDepth._12: pixelFormat = XwPixelFormat.RGB_12_444; break;
                        }
                    }

                    break;
                // The three YUV spaces share one table, so the colorimetry is not kept in the
                // result: YUV_709 with 4:2:2 sampling and 10-bit depth gives YUV_10_422, just as
                // YUV_601 would.
                case XwColorSpace.YUV_601:
                case XwColorSpace.YUV_709:
                case XwColorSpace.YUV_2020:
                    if (colorFmt.eChromaSub == XwChromaSub._444)
                    {
                        switch (colorFmt.eBitDepth)
                        {
                            case XwBitDepth._8: pixelFormat = XwPixelFormat.YUV_8_444; break;
                            case XwBitDepth._10: pixelFormat = XwPixelFormat.YUV_10_444; break;
                            case XwBitDepth._12: pixelFormat = XwPixelFormat.YUV_12_444; break;
                        }
                    }
                    else if (colorFmt.eChromaSub == XwChromaSub._422)
                    {
                        switch (colorFmt.eBitDepth)
                        {
                            case XwBitDepth._8: pixelFormat = XwPixelFormat.YUV_8_422; break;
                            case XwBitDepth._10: pixelFormat = XwPixelFormat.YUV_10_422; break;
                            case XwBitDepth._12: pixelFormat = XwPixelFormat.YUV_12_422; break;
                        }
                    }
                    else
                    {
                        // Any YUV chroma value other than 4:4:4 and 4:2:2 is treated as 4:2:0.
                        switch (colorFmt.eBitDepth)
                        {
                            case XwBitDepth._8: pixelFormat = XwPixelFormat.YUV_8_420; break;
                            case XwBitDepth._10: pixelFormat = XwPixelFormat.YUV_10_420; break;
                            case XwBitDepth._12: pixelFormat = XwPixelFormat.YUV_12_420; break;
                        }
                    }

                    break;
                default:
                    break;
            }

            return pixelFormat;
        }

        /// <summary>
        /// Retrieves the NMOS status from CIP.
        /// </summary>
        /// <param name="latestStatus">Null unless return value is true.</param>
        /// <returns>True on success.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1021:Avoid out parameters", Justification = "Might result in an unnecessary allocation of a wrapper object.")]
        internal bool GetStatus([NotNullWhen(true)] out Cip_Status? latestStatus)
        {
            // The nullable out, together with NotNullWhen(true), tells callers that the value is
            // present after a true result.
            latestStatus = null;

            // Get the status
            var cipStatus = new Cip_Status();
            // No lock is taken here; the callers in this class hold SyncLock when they call it.
            if (this.cipApi.Cip_GetStatus(ref cipStatus) == (uint)Cip_RetCode.CipRet_Ok)
            {
                latestStatus = cipStatus;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Retrieves the current HDMI status from CIP.
        /// </summary>
        /// <param name="latestStatus">Null unless return value is true.</param>
        /// <returns>True on success.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1021:Avoid out parameters", Justification = "Might result in an unnecessary allocation of a wrapper object.")]
        internal bool GetHdmiStatus([NotNullWhen(true)] out Cip_CurrentHdmiState? latestStatus)
        {
            latestStatus = null;

            // Get the status
            var cipHdmiStatus = new Cip_CurrentHdmiState();
            // Same pattern as GetStatus, for the live HDMI state; the caller is expected to hold
            // SyncLock.
            if (this.cipApi.Cip_GetCurrentHdmiState(ref cipHdmiStatus) == (uint)Cip_RetCode.CipRet_Ok)
            {
                latestStatus = cipHdmiStatus;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Retrieves the current overlay values from CIP.
        /// </summary>
        /// <param name="latestStatus">Null unless return value is true.</param>
        /// <returns>True on success.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1021:Avoid out parameters", Justification = "Might result in an unnecessary allocation of a wrapper object.")]
        internal bool GetOverlayStatus([NotNullWhen(true)] out Cip_Overlay? latestStatus)
        {
            latestStatus = null;

            // Get overlay status
            Cip_Overlay cipOverlayStatus = new Cip_Overlay();
            // Same pattern for the overlay settings.
            if (this.cipApi.Cip_GetOverlay(ref cipOverlayStatus) == (uint)Cip_RetCode.CipRet_Ok)
            {
                latestStatus = cipOverlayStatus;
                return true;
            }

            return false;
        }

        /// <summary>
        /// This is a temporary conversion for the current IM-PDK as we are unable to modify the backend at this time.
        /// The next major release of the IM-PDK will replace index values with a strongly defined type, this will alleviate the need for this conversion.
        /// </summary>
        /// <param name="streamType">Type of stream.</param>
        /// <param name="streamIndex">Index of the stream.</param>
        /// <returns>The stream index.</returns>
        internal int ConvertToNmosIndex(StreamType streamType, int streamIndex)
        {
            // Mapping, based on the cached receive flag: video 0 gives 1 on a receiver and 0 on a
            // transmitter; audio 0 gives 1 on a transmitter and is invalid on a receiver; audio 1
            // gives 2 on both; USB 0 gives 3. Every other index logs an error and returns -1.
            switch (streamType)
            {
                case StreamType.Video:
                    if (streamIndex == 0)
                    {
                        return this.caps.m_bIsRX ? 1 : 0;
                    }

                    break;
                case StreamType.Audio:
                    if (streamIndex == 0)
                    {
                        if (!this.caps.m_bIsRX)
                        {
                            return 1;
                        }
                    }
                    else if (streamIndex == 1)
                    {
                        return 2;
                    }

                    break;
                case StreamType.Usb:
                    if (streamIndex == 0)
                    {
                        return 3;
                    }

                    break;
                default:
                    // Unknown stream types return -1 straight away, without the combination
                    // message.
                    this.logger.LogError("Invalid stream type {StreamType}.", streamType);
                    return -1;
            }

            this.logger.LogError("Invalid combination of stream type {StreamType} and stream index {StreamIndex} for {DeviceType}.", streamType, streamIndex, this.caps.m_bIsRX ? "Rx" : "Tx");
            return -1;
        }

        /// <summary>
        /// Gets the Nmos, Hw and Storage index for selected stream type.
        /// </summary>
        /// <param name="streamType">Type of stream.</param>
        /// <param name="isHDMI">HDMI audio stream defined in CIP-bridge as audio stream index 2.</param>
        /// <returns>Indexes for the stream type.</returns>
        internal R5IndexObject GetAllIndexesForStream(StreamType streamType, bool isHDMI = false)
        {
            // Unlike ConvertToNmosIndex, this never rejects a combination for a known type.
            // Receiver audio, or any HDMI audio, falls to NMOS index 2 with hardware index 1, and
            // only unknown types give -1 in every field.
            switch (streamType)
            {
                case StreamType.Video:
                    return new R5IndexObject
                    {
                        NmosIndex = this.caps.m_bIsRX ? 1 : 0,  // Same for tx/rx
                        HwStreamIndex = 0,
                        StorageIndex = 0,
                        R5StreamIndex = 0,
                    };
                case StreamType.Audio:
                    // Transmitter audio that is not HDMI uses NMOS index 1 and hardware index 0.
                    if (!this.caps.m_bIsRX && !isHDMI)
                    {
                        return new R5IndexObject
                        {
                            NmosIndex = 1,
                            HwStreamIndex = 0,
                            StorageIndex = 1,
                            R5StreamIndex = 0,
                        };
                    }
                    else
                    {
                        return new R5IndexObject
                        {
                            NmosIndex = 2,
                            HwStreamIndex = 1,
                            StorageIndex = 1,
                            R5StreamIndex = 0,
                        };
                    }
                case StreamType.Usb:
                    // USB uses NMOS index 3 whatever the receive flag says.
                    return new R5IndexObject
                    {
                        NmosIndex = 3,                          // Same for tx/rx
                        HwStreamIndex = 0,
                        StorageIndex = 0,
                        R5StreamIndex = 0,
                    };
                default:
                    this.logger.LogError("Invalid stream type {StreamType}.", streamType);
                    return new R5IndexObject
                    {
                        NmosIndex = -1,
                        HwStreamIndex = -1,
                        StorageIndex = -1,
                        R5StreamIndex = -1,
                    };
            }
        }

        /// <summary>
        /// Clears the flag that SetNmosNodeInterface raises after a port change.
        /// </summary>
        protected void ResetSdpNmosChange()
        {
            this.SdpUrlChanged = false;
        }

        /// <summary>
        /// Shared release path for Dispose and the finalizer. IsDisposed makes a second call do
        /// nothing, and the disposing flag does not change what happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                cipApi.Cip_Release();
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Unknown native modes read as Follower, the same fallback SetPtpSettings uses when
        /// writing.
        /// </summary>
        private static PtpMode ConvertToPtpMode(Cip_PtpMode ciPtpMode) => ciPtpMode switch
        {
            Cip_PtpMode.PTP_MODE_FOLLOWER => PtpMode.Follower,
            Cip_PtpMode.PTP_MODE_BMC => PtpMode.BestMasterClock,
            Cip_PtpMode.PTP_MODE_LEADER => PtpMode.Leader,
            _ => PtpMode.Follower,
        };

        private static uint GetAddressBytes(string adress)
        {
            return IPAddress.TryParse(adress, out var address) ? BitConverter.ToUInt32(address.GetAddressBytes()) : 0;
        }

        /// <summary>
        /// Unknown native states map to Disabled.
        /// </summary>
        private static PtpState ConvertToPtpState(Cip_PtpState cipState) => cipState switch
        {
            Cip_PtpState.PTP_STATE_DISABLED => PtpState.Disabled,
            Cip_PtpState.PTP_STATE_LEADER => PtpState.Leader,
            Cip_PtpState.PTP_STATE_FOLLOWER_NO_LEADER_FOUND => PtpState.FollowerNoLeaderFound,
            Cip_PtpState.PTP_STATE_FOLLOWER_UNLOCKED => PtpState.FollowerUnlocked,
            Cip_PtpState.PTP_STATE_FOLLOWER_LOCKING_IN_RESET => PtpState.FollowerLockingInReset,
            Cip_PtpState.PTP_STATE_FOLLOWER_LOCKING_IN_PROGRESS => PtpState.FollowerLockingInProgress,
            Cip_PtpState.PTP_STATE_FOLLOWER_LOCKED => PtpState.FollowerLocked,
            Cip_PtpState.PTP_STATE_CHANGE_IN_PROGRESS => PtpState.ChangeInProgress,
            _ => PtpState.Disabled,
        };

        /// <summary>
        /// Unknown service types map to Last, the same value as the native LAST entry.
        /// </summary>
        private static ServiceType ConvertToServiceType(Cip_ServiceStatusType cipService) => cipService switch
        {
            Cip_ServiceStatusType.USERLOG_SRV_WEBSERVER => ServiceType.WebServer,
            Cip_ServiceStatusType.USERLOG_SRV_VIDEOSTREAM => ServiceType.VideoStream,
            Cip_ServiceStatusType.USERLOG_SRV_AUDIOSTREAM => ServiceType.AudioStream,
            Cip_ServiceStatusType.USERLOG_SRV_ANCSTREAM => ServiceType.AncStream,
            Cip_ServiceStatusType.USERLOG_SRV_AUTO_MODE => ServiceType.AutoMode,
            Cip_ServiceStatusType.USERLOG_SRV_SDP_MODE => ServiceType.SdpMode,
            Cip_ServiceStatusType.USERLOG_SRV_NTP => ServiceType.NTP,
            Cip_ServiceStatusType.USERLOG_SRV_PTP => ServiceType.PTP,
            Cip_ServiceStatusType.USERLOG_SRV_NMOS_SERVER => ServiceType.NmosServer,
            Cip_ServiceStatusType.USERLOG_SRV_NMOS_REGISTRY_SERVER => ServiceType.NmosRegistryServer,
            Cip_ServiceStatusType.USERLOG_SRC_HDCP => ServiceType.HDCP,
            Cip_ServiceStatusType.USERLOG_SRV_LAST => ServiceType.Last,
            _ => ServiceType.Last,
        };

        /// <summary>
        /// Shared by both manual connect methods. It validates the source and privacy data, then
        /// overwrites addressing, IPMX, link offset and privacy fields in the caller's struct
        /// through ref. On false the struct is unchanged, because both checks run before any write.
        /// </summary>
        private bool UpdateBaseStream(BaseStreamDetails baseStreamDetails, ref Cip_BaseStream cipBaseStream)
        {
            if (baseStreamDetails.Source.Trim() == "0.0.0.0")
            {
                this.logger.LogError("IPv4 address of the stream source is not valid.");
                return false;
            }

            // Privacy data
            if (baseStreamDetails.PrivacyData.IsActive)
            {
                // With privacy active, a key id of 0 or a blank protocol or mode rejects the
                // stream; inactive privacy skips these checks.
                if (baseStreamDetails.PrivacyData.KeyId == 0 ||
                    string.IsNullOrWhiteSpace(baseStreamDetails.PrivacyData.Protocol) ||
                    string.IsNullOrWhiteSpace(baseStreamDetails.PrivacyData.Mode))
                {
                    this.logger.LogError("Privacy is enabled but data is invalid.");
                    return false;
                }
            }

            // Master enable is forced on and the SDP URL cleared, so manual parameters replace any
            // SDP-based setup written by the string overloads.
            cipBaseStream.m_bMasterEnable = true;
            cipBaseStream.m_oSdpUrl.szValue = string.Empty;
            cipBaseStream.m_oDst.m_oAddress4 = GetAddressBytes(baseStreamDetails.Destination);
            // Ports are cast to ushort without a range check, so 70000 would be stored as 4464.
            cipBaseStream.m_oDst.m_uiPort = (ushort)baseStreamDetails.DestinationPort;
            cipBaseStream.m_oRedundancyDst.m_oAddress4 = GetAddressBytes(baseStreamDetails.RedundancyDestination);
            cipBaseStream.m_oRedundancyDst.m_uiPort = (ushort)baseStreamDetails.RedundancyDestinationPort;
            // The source and redundancy source carry no port; only their addresses are written.
            cipBaseStream.m_oSrc.m_oAddress4 = GetAddressBytes(baseStreamDetails.Source);
            cipBaseStream.m_oRedundancySrc.m_oAddress4 = GetAddressBytes(baseStreamDetails.RedundancySource);
            cipBaseStream.m_uiRtpPayloadType = (uint)baseStreamDetails.RtpPayloadType;
            cipBaseStream.m_bIsRedundancyEnabled = baseStreamDetails.IsRedundancyEnabled;
            cipBaseStream.m_uiMediaCount = 2; // HW media count, should always be 2

            // Only used by Vidproc and Audiorun
            cipBaseStream.m_bIsIPMXEnabled = baseStreamDetails.IsIpmxMode;

            // Link offset is cast from int to uint, so a negative offset would wrap to a large
            // value.
            cipBaseStream.m_uiLinkOffsetDelay = (uint)baseStreamDetails.LinkOffset;

            // Privacy data
            cipBaseStream.m_oPrivacyInfo.m_bActive = baseStreamDetails.PrivacyData.IsActive;
            // Privacy fields are copied even when privacy is inactive, so the stored values always
            // match the caller's data.
            cipBaseStream.m_oPrivacyInfo.m_szProtocol = baseStreamDetails.PrivacyData.Protocol;
            cipBaseStream.m_oPrivacyInfo.m_szMode = baseStreamDetails.PrivacyData.Mode;
            cipBaseStream.m_oPrivacyInfo.m_oRiv = baseStreamDetails.PrivacyData.InitVector;
            cipBaseStream.m_oPrivacyInfo.m_oKeyGenerator = baseStreamDetails.PrivacyData.KeyGenerator;
            cipBaseStream.m_oPrivacyInfo.m_uiKeyVersion = baseStreamDetails.PrivacyData.KeyVersion;
            cipBaseStream.m_oPrivacyInfo.m_ui64KeyId = baseStreamDetails.PrivacyData.KeyId;
            cipBaseStream.m_oPrivacyInfo.m_uiPepFullRefreshId = baseStreamDetails.PrivacyData.PepFullRefreshId;
            cipBaseStream.m_oPrivacyInfo.m_uiPepShortRefreshId = baseStreamDetails.PrivacyData.PepShortRefreshId;

            return true;
        }

        /// <summary>
        /// Called only with SyncLock held, and takes no lock itself. It reads the master-enable
        /// struct and writes it back only when the mode or quick-connect flag differ, so repeated
        /// connects in the same mode cause no extra native write.
        /// </summary>
        private bool SetConnectionMode(Cip_ConnectionMode connectionMode)
        {
            var masterEnable = default(Cip_MasterEnable);
            if (this.cipApi.Cip_GetMasterEnable(ref masterEnable) == Cip_RetCode.CipRet_Fail)
            {
                this.logger.LogError("Failed to get the master enable settings");
                return false;
            }

            // Quick connect is on for SDP and QUICK_CONNECT and off for every other mode, so
            // MANUAL gives false.
            var isQuickConnectEnabled = (connectionMode == Cip_ConnectionMode.SDP) || (connectionMode == Cip_ConnectionMode.QUICK_CONNECT);

            if ((masterEnable.m_eConnectionMode != connectionMode) || (masterEnable.m_bSdpQuickConnectEnable != isQuickConnectEnabled))
            {
                masterEnable.m_eConnectionMode = connectionMode;
                masterEnable.m_bSdpQuickConnectEnable = isQuickConnectEnabled;

                if (this.cipApi.Cip_SetMasterEnable(ref masterEnable) == Cip_RetCode.CipRet_Fail)
                {
                    this.logger.LogError("Failed to set the master enable settings");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Turns privacy on or off in a base stream in place. Enabling sets active, stores the
        /// given initial vector and raises the key version by one, e.g. 3 becomes 4. Disabling
        /// replaces the whole privacy block with its default value.
        /// </summary>
        internal static void Cacb_Enable(ref Cip_BaseStream baseStream, bool enablePrivacy, byte[] riv)
        {
            if (enablePrivacy)
            {
                baseStream.m_oPrivacyInfo.m_bActive = true;
                // The increment is unchecked, so the version wraps to 0 after its maximum value.
                baseStream.m_oPrivacyInfo.m_uiKeyVersion++;
                baseStream.m_oPrivacyInfo.m_oRiv = riv;
            }
            else
            {
                // Current key version should not be changed in insecure mode in case of fallback to secure mode
                baseStream.m_oPrivacyInfo = (default);
            }
        }
    }
}
