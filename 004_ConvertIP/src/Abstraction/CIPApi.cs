/*
 * Wraps the native libcipapi library behind ICIPApi, so that each interface call maps to one Cdecl
 * P/Invoke entry point and returns that entry point's Cip_RetCode unchanged. Every wrapper runs
 * its native call inside an interval watch taken from one shared factory. Most wrappers also pass
 * their struct to SafeLog: setters log the input before the call, and getters log what the library
 * wrote back after it. The watch factory and the data logger both come from the constructor's
 * logger, so a null logger turns both off. Apart from those two fields the class keeps no state
 * between calls. It does not inspect return codes, and it does not order Cip_Init and Cip_Release
 * against the other calls.
 */
using System;
using CipNative = ConvertIP.NativeMethods.NativeMethods;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using FrameworkExt.IntervalWatch;

namespace ConvertIP.Abstraction
{
    /// <summary>
    /// 通过 P/INVOKE 机制调用 C++ 动态链接库
    /// </summary>
    internal class CIPApi : ICIPApi
    {
        #region NativeMethods
        private class NM : NativeMethods { }
        #endregion

        /// <summary>
        /// Holds the raw extern declarations. Name lookup finds a nested type before the enclosing
        /// ConvertIP.NativeMethods namespace, so the unqualified NativeMethods.X calls in this
        /// class bind here. The struct and enum types are reached through the CipNative alias
        /// instead.
        /// </summary>
        private class NativeMethods
        {
            /// <summary>
            /// Each import names the library without an extension, so the runtime adds the platform
            /// suffix, such as .dll or .so, when probing. The library is loaded on the first call,
            /// so a missing library or entry point throws at that call rather than at construction.
            /// The Cdecl convention and the EntryPoint strings must match the native exports
            /// exactly.
            /// </summary>
            [DllImport("libcipapi", EntryPoint = "Cip_Init", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_Init();

            /// <summary>
            /// Release takes no arguments and reports only through its return code, like Init.
            /// </summary>
            [DllImport("libcipapi", EntryPoint = "Cip_Release", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_Release();

            /// <summary>
            /// The struct is passed by ref, so the native side receives a pointer to the caller's
            /// struct. Any fields it writes become visible in the caller's variable after the call
            /// returns, which is how every Get wrapper delivers its output.
            /// </summary>
            [DllImport("libcipapi", EntryPoint = "Cip_GetVersion", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetVersion(ref CipNative.Cip_Version poVersion);

            [DllImport("libcipapi", EntryPoint = "Cip_GetCaps", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetCaps(ref CipNative.Cip_Caps poCaps);

            [DllImport("libcipapi", EntryPoint = "Cip_GetStatus", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetStatus(ref CipNative.Cip_Status poStatus);

            [DllImport("libcipapi", EntryPoint = "Cip_GetCurrentHdmiState", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetCurrentHdmiState(ref CipNative.Cip_CurrentHdmiState poStatus);

            [DllImport("libcipapi", EntryPoint = "Cip_SetNetworkConfig", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetNetworkConfig(ref CipNative.Cip_NetworkConfigs poDataIn);

            [DllImport("libcipapi", EntryPoint = "Cip_GetNetworkConfig", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetNetworkConfig(ref CipNative.Cip_NetworkConfigs poDataIn);

            [DllImport("libcipapi", EntryPoint = "Cip_SetVideoIn", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetVideoIn(ref CipNative.Cip_VideoIn poVideoIn);

            [DllImport("libcipapi", EntryPoint = "Cip_GetVideoIn", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetVideoIn(ref CipNative.Cip_VideoIn poVideoIn);

            [DllImport("libcipapi", EntryPoint = "Cip_SetVideoOut", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetVideoOut(ref CipNative.Cip_VideoOut poVideoOut);

            [DllImport("libcipapi", EntryPoint = "Cip_GetVideoOut", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetVideoOut(ref CipNative.Cip_VideoOut poVideoOut);

            [DllImport("libcipapi", EntryPoint = "Cip_SetPtpControl", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetPtpControl(ref CipNative.Cip_PtpControl poPtpControl);

            [DllImport("libcipapi", EntryPoint = "Cip_GetPtpControl", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetPtpControl(ref CipNative.Cip_PtpControl poPtpControl);

            [DllImport("libcipapi", EntryPoint = "Cip_SetMasterEnable", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetMasterEnable(ref CipNative.Cip_MasterEnable poMasterEnable);

            [DllImport("libcipapi", EntryPoint = "Cip_GetMasterEnable", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetMasterEnable(ref CipNative.Cip_MasterEnable poMasterEnable);

            [DllImport("libcipapi", EntryPoint = "Cip_SetOther", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetOther(ref CipNative.Cip_Other poOther);

            [DllImport("libcipapi", EntryPoint = "Cip_GetOther", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetOther(ref CipNative.Cip_Other poOther);

            /// <summary>
            /// The stream index is passed by value as a 32-bit unsigned integer, ahead of the
            /// struct pointer. Because the type is unsigned, a negative index cannot be expressed
            /// from C#.
            /// </summary>
            [DllImport("libcipapi", EntryPoint = "Cip_SetVideoStream", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetVideoStream(uint uiStreamIndex, ref CipNative.Cip_VideoStream poVideoStream);

            [DllImport("libcipapi", EntryPoint = "Cip_GetVideoStream", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetVideoStream(uint uiStreamIndex, ref CipNative.Cip_VideoStream poVideoStream);

            [DllImport("libcipapi", EntryPoint = "Cip_SetAudioStream", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetAudioStream(uint uiStreamIndex, ref CipNative.Cip_AudioStream poAudioStream);

            [DllImport("libcipapi", EntryPoint = "Cip_GetAudioStream", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetAudioStream(uint uiStreamIndex, ref CipNative.Cip_AudioStream poAudioStream);

            [DllImport("libcipapi", EntryPoint = "Cip_SetNmosInterface", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetNmosInterface(ref CipNative.Cip_NmosInterface poNnmosInterface);

            [DllImport("libcipapi", EntryPoint = "Cip_GetNmosInterface", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetNmosInterface(ref CipNative.Cip_NmosInterface poNnmosInterface);

            [DllImport("libcipapi", EntryPoint = "Cip_SetNmosRegisterServer", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetNmosRegisterServer(ref CipNative.Cip_NmosRegisterServer poNnmosRegisterServer);

            [DllImport("libcipapi", EntryPoint = "Cip_GetNmosRegisterServer", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetNmosRegisterServer(ref CipNative.Cip_NmosRegisterServer poNnmosRegisterServer);

            [DllImport("libcipapi", EntryPoint = "Cip_SetOverlay", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetOverlay(ref CipNative.Cip_Overlay poOverlayInfo);

            [DllImport("libcipapi", EntryPoint = "Cip_GetOverlay", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetOverlay(ref CipNative.Cip_Overlay poOverlayInfo);

            [DllImport("libcipapi", EntryPoint = "Cip_SetPrivacy", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetPrivacy(ref CipNative.Cip_Privacy poPrivacyInfo);

            [DllImport("libcipapi", EntryPoint = "Cip_GetPrivacy", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetPrivacy(ref CipNative.Cip_Privacy poPrivacyInfo);

            [DllImport("libcipapi", EntryPoint = "Cip_GetTelemetryInfo", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetTelemetryInfo(ref CipNative.Cip_TelemetryInfo poTelemetryInfo);

            [DllImport("libcipapi", EntryPoint = "Cip_SetTelemetryControl", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetTelemetryControl(ref CipNative.Cip_TelemetryControl poTelemetryControl);

            [DllImport("libcipapi", EntryPoint = "Cip_GetTelemetryControl", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetTelemetryControl(ref CipNative.Cip_TelemetryControl poTelemetryControl);

            [DllImport("libcipapi", EntryPoint = "Cip_GetDeviceStatus", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetDeviceStatus(ref CipNative.Cip_DeviceStatus poTelemetryControl);

            [DllImport("libcipapi", EntryPoint = "Cip_SetVolume", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetVolume(ref CipNative.Cip_Volume poVolume);

            [DllImport("libcipapi", EntryPoint = "Cip_GetVolume", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetVolume(ref CipNative.Cip_Volume poVolume);

            /// <summary>
            /// Parameter names in these declarations have no effect on marshalling. Only the types,
            /// their order and the calling convention must match the native signature.
            /// </summary>
            [DllImport("libcipapi", EntryPoint = "Cip_SetPassthrough", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetPassthrough(ref CipNative.Cip_Passthrough poDataIn);

            [DllImport("libcipapi", EntryPoint = "Cip_GetPassthrough", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetPassthrough(ref CipNative.Cip_Passthrough poDataOut);

            [DllImport("libcipapi", EntryPoint = "Cip_SetLocateDevice", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetLocateDevice(ref CipNative.Cip_LocateDevice poDataIn);

            [DllImport("libcipapi", EntryPoint = "Cip_GetLocateDevice", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetLocateDevice(ref CipNative.Cip_LocateDevice poDataOut);

            [DllImport("libcipapi", EntryPoint = "Cip_SetUsb", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_SetUsb(ref CipNative.Cip_Usb poDataIn);

            [DllImport("libcipapi", EntryPoint = "Cip_GetUsb", CallingConvention = CallingConvention.Cdecl)]
            public static extern CipNative.Cip_RetCode Cip_GetUsb(ref CipNative.Cip_Usb poDataOut);
        }

        /// <summary>
        /// This tag starts every SafeLog entry. It differs from the "[CIP]" prefix given to the
        /// watch factory, so data dumps can be filtered apart from watch output.
        /// </summary>
        private const string DataStructPrefix = "[CIP/DATA]";

        /// <summary>
        /// Created once per instance and shared by all wrappers. Each wrapper call asks it for a
        /// new disposable watch, so no watch is reused across calls.
        /// </summary>
        private readonly IntervalWatchFactory intervalWatchFactory;
        /// <summary>
        /// May be null. SafeLog checks it on every call, so a null logger turns data logging off
        /// without any other branching in the wrappers.
        /// </summary>
        private readonly ILogger dataStructureLogger;

        internal CIPApi(ILogger logger)
        {
            // Enable and Prefix both depend on whether a logger is present. With a null logger the
            // factory is switched off and gets an empty prefix; with a logger its output carries
            // "[CIP]".
            intervalWatchFactory = new IntervalWatchFactory(logger)
            {
                Enable = logger != null,
                Prefix = logger != null ? "[CIP]" : string.Empty
            };
            // This is the same logger instance the factory received, kept in its own field so that
            // SafeLog can reach it.
            this.dataStructureLogger = logger;
        }

        #region 初始化
        /// <summary>
        /// Init has no struct to show, so it is only watched and never passed to SafeLog.
        /// </summary>
        public CipNative.Cip_RetCode Cip_Init()
        {
            // The using declaration keeps the watch alive until the method returns. The return
            // expression, and with it the native call, is evaluated before the watch is disposed.
            using var i = this.intervalWatchFactory.Create();

            return NativeMethods.Cip_Init();
        }
        #endregion

        #region 释放资源
        /// <summary>
        /// Like Init, Release is watched but not data-logged.
        /// </summary>
        public CipNative.Cip_RetCode Cip_Release()
        {
            // The using declaration expands to try/finally, so the watch is still disposed if the
            // native call throws, for example because the library cannot be loaded.
            using var i = this.intervalWatchFactory.Create();

            return NativeMethods.Cip_Release();
        }
        #endregion

        #region 能力集
        /// <summary>
        /// 获取能力集
        /// </summary>
        /// <param name="poCaps">CIP能力集</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetCaps(ref CipNative.Cip_Caps poCaps)
        {
            // Capability and status reads are watched but never passed to SafeLog, so their
            // contents do not appear in the debug log.
            using var i = this.intervalWatchFactory.Create();

            // Whatever the library writes into poCaps reaches the caller through the ref argument,
            // whatever the return code.
            return NativeMethods.Cip_GetCaps(ref poCaps);
        }
        #endregion

        #region 运行状态
        /// <summary>
        /// 获取运行状态
        /// </summary>
        /// <param name="poStatus">CIP运行状态</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetStatus(ref CipNative.Cip_Status poStatus)
        {
            // Only the watch wraps this read. The status struct is handed back without a SafeLog
            // entry, unlike the HDMI state read further down.
            using var i = this.intervalWatchFactory.Create();

            return NativeMethods.Cip_GetStatus(ref poStatus);
        }
        #endregion

        #region 软件版本号
        /// <summary>
        /// 获取软件版本号
        /// </summary>
        /// <param name="poVersion">软件版本号</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetVersion(ref CipNative.Cip_Version poVersion)
        {
            // Declared outside the block so the result is still available after the watch's scope
            // has closed.
            CipNative.Cip_RetCode ret;
            // This explicit using block, unlike the using declarations in the setters, ends the
            // watch right after the native call. That keeps SafeLog's formatting and writing
            // outside the watched span.
            using (var i = this.intervalWatchFactory.Create())
            {
                // On return, poVersion holds whatever the library wrote into it. Nothing inspects
                // ret, so the struct is logged and handed back the same way for any return code.
                ret = NativeMethods.Cip_GetVersion(ref poVersion);
            }

            // Passing the struct as object boxes a copy, so logging cannot change the caller's ref
            // variable.
            this.SafeLog(nameof(this.Cip_GetVersion), poVersion);

            // Returned only after logging. If the native call throws, neither this line nor the
            // log entry is reached.
            return ret;
        }
        #endregion

        #region 当前HDMI输入状态
        /// <summary>
        /// 获取当前HDMI输入状态
        /// </summary>
        /// <param name="poStatus">当前HDMI输入状态</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetCurrentHdmiState(ref CipNative.Cip_CurrentHdmiState poStatus)
        {
            // Holds the code so it can be returned after the log entry, which must wait until the
            // watch block has closed.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library overwrites poStatus in place through the ref pointer.
                ret = NativeMethods.Cip_GetCurrentHdmiState(ref poStatus);
            }

            // Logged after the call, so the entry shows the state the library reported rather than
            // the caller's prior value.
            this.SafeLog(nameof(this.Cip_GetCurrentHdmiState), poStatus);

            return ret;
        }
        #endregion

        #region 设置网络配置
        /// <summary>
        /// 设置网络配置
        /// </summary>
        /// <param name="poDataIn">网络配置</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetNetworkConfig(ref CipNative.Cip_NetworkConfigs poDataIn)
        {
            // Setters log first, so the entry records exactly what is about to be sent, even if
            // the native call then fails or throws.
            this.SafeLog(nameof(this.Cip_SetNetworkConfig), poDataIn);

            // The watch is created after logging, so only the native call falls inside its span.
            using var i = this.intervalWatchFactory.Create();

            // The struct goes by ref, so anything the library writes back is visible to the
            // caller. This wrapper does not log that post-call state.
            return NativeMethods.Cip_SetNetworkConfig(ref poDataIn);
        }
        #endregion

        #region 获取网络配置
        /// <summary>
        /// 获取网络配置
        /// </summary>
        /// <param name="poDataIn">网络配置</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetNetworkConfig(ref CipNative.Cip_NetworkConfigs poDataIn)
        {
            // Same shape as the other getters: the result is kept, the watch is closed, the filled
            // struct is logged, and then the code is returned.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The same struct type serves both directions, so a configuration read here can be
                // edited and passed to Cip_SetNetworkConfig.
                ret = NativeMethods.Cip_GetNetworkConfig(ref poDataIn);
            }

            // The logged text is the struct's ToString output after the library has filled it in.
            this.SafeLog(nameof(this.Cip_GetNetworkConfig), poDataIn);

            return ret;
        }
        #endregion

        #region 设置视频输入
        /// <summary>
        /// 设置视频输入
        /// </summary>
        /// <param name="poVideoIn">视频输入参数</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetVideoIn(ref CipNative.Cip_VideoIn poVideoIn)
        {
            // The boxed copy passed here is a snapshot of the input. Changes the library makes
            // during the call are not reflected in this entry.
            this.SafeLog(nameof(this.Cip_SetVideoIn), poVideoIn);

            using var i = this.intervalWatchFactory.Create();

            // Any return code is passed through as is. No exception is raised for a non-success
            // code.
            return NativeMethods.Cip_SetVideoIn(ref poVideoIn);
        }
        #endregion

        #region 获取视频输入
        /// <summary>
        /// 获取视频输入
        /// </summary>
        /// <param name="poVideoIn">视频输入参数</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetVideoIn(ref CipNative.Cip_VideoIn poVideoIn)
        {
            // Kept outside the block so the code outlives the watch's scope.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // poVideoIn is filled in place. Fields the library does not write keep whatever
                // value the caller put there before the call.
                ret = NativeMethods.Cip_GetVideoIn(ref poVideoIn);
            }

            // Placing the log after the block keeps the time spent on string formatting out of the
            // watched interval.
            this.SafeLog(nameof(this.Cip_GetVideoIn), poVideoIn);

            return ret;
        }
        #endregion

        #region 设置视频输出
        /// <summary>
        /// 设置视频输出
        /// </summary>
        /// <param name="poVideoOut">视频输出参数</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetVideoOut(ref CipNative.Cip_VideoOut poVideoOut)
        {
            // Logged before the call, so a failing native call still leaves a record of the output
            // settings that were attempted.
            this.SafeLog(nameof(this.Cip_SetVideoOut), poVideoOut);

            using var i = this.intervalWatchFactory.Create();

            // The ref argument stays pinned or copied back by the marshaller for the call's
            // duration only; nothing here keeps a reference to it.
            return NativeMethods.Cip_SetVideoOut(ref poVideoOut);
        }
        #endregion

        #region 获取视频输出
        /// <summary>
        /// 获取视频输出
        /// </summary>
        /// <param name="poVideoOut">视频输出参数</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetVideoOut(ref CipNative.Cip_VideoOut poVideoOut)
        {
            // Result holder, needed because the watch block must end before logging.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library writes the current output settings into the caller's struct.
                ret = NativeMethods.Cip_GetVideoOut(ref poVideoOut);
            }

            // Records the values that were read, so a later Cip_SetVideoOut entry can be compared
            // against them in the log.
            this.SafeLog(nameof(this.Cip_GetVideoOut), poVideoOut);

            return ret;
        }
        #endregion

        #region 设置PTP控制
        /// <summary>
        /// 设置PTP控制
        /// </summary>
        /// <param name="poPtpControl">PTP控制</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetPtpControl(ref CipNative.Cip_PtpControl poPtpControl)
        {
            // PTP settings are logged before sending, like every other setter here.
            this.SafeLog(nameof(this.Cip_SetPtpControl), poPtpControl);

            using var i = this.intervalWatchFactory.Create();

            // The watch created just above is disposed after this call returns or throws.
            return NativeMethods.Cip_SetPtpControl(ref poPtpControl);
        }
        #endregion

        #region 获取PTP控制
        /// <summary>
        /// 获取PTP控制
        /// </summary>
        /// <param name="poPtpControl">PTP控制</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetPtpControl(ref CipNative.Cip_PtpControl poPtpControl)
        {
            // Holds the native code across the end of the watch block.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The struct passed in is overwritten with the library's current PTP control
                // values.
                ret = NativeMethods.Cip_GetPtpControl(ref poPtpControl);
            }

            // Logged only after the watch has been disposed.
            this.SafeLog(nameof(this.Cip_GetPtpControl), poPtpControl);

            return ret;
        }
        #endregion

        #region 设置从机MASTER使能Bitfiled
        /// <summary>
        /// 设置从机MASTER使能Bitfiled
        /// </summary>
        /// <param name="poMasterEnable">从机MASTER使能Bitfiled</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetMasterEnable(ref CipNative.Cip_MasterEnable poMasterEnable)
        {
            // The entry records the master-enable struct as the caller passes it, before the
            // library sees it.
            this.SafeLog(nameof(this.Cip_SetMasterEnable), poMasterEnable);

            using var i = this.intervalWatchFactory.Create();

            // No validation of the struct's fields happens in this wrapper; the native return code
            // is the only report back.
            return NativeMethods.Cip_SetMasterEnable(ref poMasterEnable);
        }
        #endregion

        #region 获取从机MASTER使能Bitfiled
        /// <summary>
        /// 获取从机MASTER使能Bitfiled
        /// </summary>
        /// <param name="poMasterEnable">从机MASTER使能Bitfiled</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetMasterEnable(ref CipNative.Cip_MasterEnable poMasterEnable)
        {
            // Same getter pattern: native call inside the block, log outside it.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // On return, poMasterEnable holds what the library wrote into it.
                ret = NativeMethods.Cip_GetMasterEnable(ref poMasterEnable);
            }

            // Logged whatever ret is, because the code is not inspected before logging.
            this.SafeLog(nameof(this.Cip_GetMasterEnable), poMasterEnable);

            return ret;
        }
        #endregion

        #region 设置短视频拍摄、视频记录或截屏
        /// <summary>
        /// 设置短视频拍摄、视频记录或截屏
        /// </summary>
        /// <param name="poOther"></param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetOther(ref CipNative.Cip_Other poOther)
        {
            // The input struct is logged before the native call.
            this.SafeLog(nameof(this.Cip_SetOther), poOther);

            using var i = this.intervalWatchFactory.Create();

            // The caller's variable may be updated through the ref if the library writes to it.
            return NativeMethods.Cip_SetOther(ref poOther);
        }
        #endregion

        #region 获取短视频拍摄、视频记录或截屏
        /// <summary>
        /// 获取短视频拍摄、视频记录或截屏
        /// </summary>
        /// <param name="poOther"></param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetOther(ref CipNative.Cip_Other poOther)
        {
            // Declared before the block so it can be returned after SafeLog.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library fills poOther in place.
                ret = NativeMethods.Cip_GetOther(ref poOther);
            }

            // The post-call struct goes to the debug log.
            this.SafeLog(nameof(this.Cip_GetOther), poOther);

            return ret;
        }
        #endregion

        #region 设置RTSP/RTP视频流
        /// <summary>
        /// 设置RTSP/RTP视频流
        /// </summary>
        /// <param name="uiStreamIndex">流序号，下标从0开始。表示第几个URI。</param>
        /// <param name="poVideoStream">视频流配置参数设置</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetVideoStream(uint uiStreamIndex, ref CipNative.Cip_VideoStream poVideoStream)
        {
            // The index is converted to text so that SafeLog prints it in brackets. For example,
            // index 2 gives an entry like "[CIP/DATA] Cip_SetVideoStream [2]: ..." so that entries
            // for different streams can be told apart.
            this.SafeLog(nameof(this.Cip_SetVideoStream), poVideoStream, uiStreamIndex.ToString());

            using var i = this.intervalWatchFactory.Create();

            // The index is passed through as given; no range check happens in this wrapper.
            return NativeMethods.Cip_SetVideoStream(uiStreamIndex, ref poVideoStream);
        }
        #endregion

        #region 获取RTSP/RTP视频流
        /// <summary>
        /// 获取RTSP/RTP视频流
        /// </summary>
        /// <param name="uiStreamIndex">流序号，下标从0开始。表示第几个URI。</param>
        /// <param name="poVideoStream">视频流配置参数设置</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetVideoStream(uint uiStreamIndex, ref CipNative.Cip_VideoStream poVideoStream)
        {
            // Holds the native result until the watch block has closed and the entry has been
            // written.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The index picks which stream the library reads into poVideoStream.
                ret = NativeMethods.Cip_GetVideoStream(uiStreamIndex, ref poVideoStream);
            }

            // The same bracketed index is logged here as in the setter, so reads and writes of one
            // stream line up in the log.
            this.SafeLog(nameof(this.Cip_GetVideoStream), poVideoStream, uiStreamIndex.ToString());

            return ret;
        }
        #endregion

        #region 设置RTSP/RTP音频流
        /// <summary>
        /// 设置RTSP/RTP音频流
        /// </summary>
        /// <param name="uiStreamIndex">流序号，下标从0开始。表示第几个URI。</param>
        /// <param name="poAudioStream">音频流配置参数设置</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetAudioStream(uint uiStreamIndex, ref CipNative.Cip_AudioStream poAudioStream)
        {
            // Audio stream settings are logged with their index before sending. For example, index
            // 0 is shown as "[0]".
            this.SafeLog(nameof(this.Cip_SetAudioStream), poAudioStream, uiStreamIndex.ToString());

            using var i = this.intervalWatchFactory.Create();

            // As with video streams, the index is not checked before it reaches the library.
            return NativeMethods.Cip_SetAudioStream(uiStreamIndex, ref poAudioStream);
        }
        #endregion

        #region 获取RTSP/RTP音频流
        /// <summary>
        /// 获取RTSP/RTP音频流
        /// </summary>
        /// <param name="uiStreamIndex">流序号，下标从0开始。表示第几个URI。</param>
        /// <param name="poAudioStream">音频流配置参数设置</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetAudioStream(uint uiStreamIndex, ref CipNative.Cip_AudioStream poAudioStream)
        {
            // Result holder for the audio stream read.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library writes the settings for the given index into poAudioStream.
                ret = NativeMethods.Cip_GetAudioStream(uiStreamIndex, ref poAudioStream);
            }

            // Logged with the bracketed index after the read completes.
            this.SafeLog(nameof(this.Cip_GetAudioStream), poAudioStream, uiStreamIndex.ToString());

            return ret;
        }
        #endregion

        #region 设置NMOS接口信息
        /// <summary>
        /// 设置NMOS接口信息
        /// </summary>
        /// <param name="poNmosInterface">NMOS接口信息</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetNmosInterface(ref CipNative.Cip_NmosInterface poNmosInterface)
        {
            // Logged before sending, so the attempted NMOS interface values are recorded whatever
            // the outcome.
            this.SafeLog(nameof(this.Cip_SetNmosInterface), poNmosInterface);

            using var i = this.intervalWatchFactory.Create();

            // The struct goes by ref and is passed to the native entry point unchanged by this
            // wrapper.
            return NativeMethods.Cip_SetNmosInterface(ref poNmosInterface);
        }
        #endregion

        #region 获取NMOS接口信息
        /// <summary>
        /// 获取NMOS接口信息
        /// </summary>
        /// <param name="poNmosInterface">NMOS接口信息</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetNmosInterface(ref CipNative.Cip_NmosInterface poNmosInterface)
        {
            // Kept outside the watch block for return after logging.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // poNmosInterface is filled in by the library.
                ret = NativeMethods.Cip_GetNmosInterface(ref poNmosInterface);
            }

            // Logs the interface values the library reported.
            this.SafeLog(nameof(this.Cip_GetNmosInterface), poNmosInterface);

            return ret;
        }
        #endregion

        #region 设置NMOS注册服务器信息
        /// <summary>
        /// 设置NMOS注册服务器信息
        /// </summary>
        /// <param name="poNmosRegisterServer">NMOS注册服务器信息</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetNmosRegisterServer(ref CipNative.Cip_NmosRegisterServer poNmosRegisterServer)
        {
            // The register-server struct is logged as the caller passes it.
            this.SafeLog(nameof(this.Cip_SetNmosRegisterServer), poNmosRegisterServer);

            using var i = this.intervalWatchFactory.Create();

            // Returns the native code untouched.
            return NativeMethods.Cip_SetNmosRegisterServer(ref poNmosRegisterServer);
        }
        #endregion

        #region 获取NMOS注册服务器信息
        /// <summary>
        /// 获取NMOS注册服务器信息
        /// </summary>
        /// <param name="poNmosRegisterServer">NMOS注册服务器信息</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetNmosRegisterServer(ref CipNative.Cip_NmosRegisterServer poNmosRegisterServer)
        {
            // Holds the result across the watch scope.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library writes into the caller's register-server struct.
                ret = NativeMethods.Cip_GetNmosRegisterServer(ref poNmosRegisterServer);
            }

            // Logged after the watch closes.
            this.SafeLog(nameof(this.Cip_GetNmosRegisterServer), poNmosRegisterServer);

            return ret;
        }
        #endregion

        #region 设置OSD信息
        /// <summary>
        /// 设置OSD信息
        /// </summary>
        /// <param name="poOverlayInfo">OSD信息</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetOverlay(ref CipNative.Cip_Overlay poOverlayInfo)
        {
            // Overlay settings are logged before the call.
            this.SafeLog(nameof(this.Cip_SetOverlay), poOverlayInfo);

            using var i = this.intervalWatchFactory.Create();

            // Whatever the library writes into the struct during the call stays in the caller's
            // variable.
            return NativeMethods.Cip_SetOverlay(ref poOverlayInfo);
        }
        #endregion

        #region 获取OSD信息
        /// <summary>
        /// 获取OSD信息
        /// </summary>
        /// <param name="poOverlayInfo">OSD信息</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetOverlay(ref CipNative.Cip_Overlay poOverlayInfo)
        {
            // Result holder, as in the other getters.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // poOverlayInfo is overwritten by the library.
                ret = NativeMethods.Cip_GetOverlay(ref poOverlayInfo);
            }

            // The logged text comes from the struct's ToString after the read.
            this.SafeLog(nameof(this.Cip_GetOverlay), poOverlayInfo);

            return ret;
        }
        #endregion

        #region 设置隐私模式参数
        /// <summary>
        /// 设置隐私模式参数
        /// </summary>
        /// <param name="poPrivacyInfo">隐私模式参数</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetPrivacy(ref CipNative.Cip_Privacy poPrivacyInfo)
        {
            // Privacy parameters are logged before the call, in the same way as the other setters.
            this.SafeLog(nameof(this.Cip_SetPrivacy), poPrivacyInfo);

            using var i = this.intervalWatchFactory.Create();

            // Passed through with no checks in this wrapper.
            return NativeMethods.Cip_SetPrivacy(ref poPrivacyInfo);
        }
        #endregion

        #region 获取隐私模式参数
        /// <summary>
        /// 获取隐私模式参数
        /// </summary>
        /// <param name="poPrivacyInfo">隐私模式参数</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetPrivacy(ref CipNative.Cip_Privacy poPrivacyInfo)
        {
            // Keeps the code for return after logging.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library fills poPrivacyInfo.
                ret = NativeMethods.Cip_GetPrivacy(ref poPrivacyInfo);
            }

            // Logged after the native call returns.
            this.SafeLog(nameof(this.Cip_GetPrivacy), poPrivacyInfo);

            return ret;
        }
        #endregion

        #region 获取遥测信息
        /// <summary>
        /// 获取遥测信息
        /// </summary>
        /// <param name="poTelemetryInfo">遥测信息</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetTelemetryInfo(ref CipNative.Cip_TelemetryInfo poTelemetryInfo)
        {
            // Telemetry info is read-only here; there is no matching setter, only the separate
            // telemetry control pair.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library fills the caller's telemetry struct.
                ret = NativeMethods.Cip_GetTelemetryInfo(ref poTelemetryInfo);
            }

            // If ToString on this struct fails, SafeLog logs an error and the read result is still
            // returned.
            this.SafeLog(nameof(this.Cip_GetTelemetryInfo), poTelemetryInfo);

            return ret;
        }
        #endregion

        #region 设置遥测信息控制
        /// <summary>
        /// 设置遥测信息控制
        /// </summary>
        /// <param name="poTelemetryControl">遥测信息控制</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetTelemetryControl(ref CipNative.Cip_TelemetryControl poTelemetryControl)
        {
            // The control struct is logged before it is sent.
            this.SafeLog(nameof(this.Cip_SetTelemetryControl), poTelemetryControl);

            using var i = this.intervalWatchFactory.Create();

            // The native return code is the only feedback; no exception is raised for a
            // non-success code.
            return NativeMethods.Cip_SetTelemetryControl(ref poTelemetryControl);
        }
        #endregion

        #region 获取遥测信息控制
        /// <summary>
        /// 获取遥测信息控制
        /// </summary>
        /// <param name="poTelemetryControl">遥测信息控制</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetTelemetryControl(ref CipNative.Cip_TelemetryControl poTelemetryControl)
        {
            // Result holder for the control read.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library writes the current control values into the caller's struct.
                ret = NativeMethods.Cip_GetTelemetryControl(ref poTelemetryControl);
            }

            // Logged after the watch ends.
            this.SafeLog(nameof(this.Cip_GetTelemetryControl), poTelemetryControl);

            return ret;
        }
        #endregion

        #region 获取设备状态
        /// <summary>
        /// 获取设备状态
        /// </summary>
        /// <param name="poDeviceStatus">设备状态</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetDeviceStatus(ref CipNative.Cip_DeviceStatus poDeviceStatus)
        {
            // Unlike Cip_GetStatus, this status read is passed to SafeLog.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library fills poDeviceStatus in place.
                ret = NativeMethods.Cip_GetDeviceStatus(ref poDeviceStatus);
            }

            // The device status text appears in the debug log after every call, whatever the
            // return code.
            this.SafeLog(nameof(this.Cip_GetDeviceStatus), poDeviceStatus);

            return ret;
        }
        #endregion

        #region 设置音量
        /// <summary>
        /// 设置音量控制
        /// </summary>
        /// <param name="poVolume">音量控制</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetVolume(ref CipNative.Cip_Volume poVolume)
        {
            // The volume struct is logged before sending.
            this.SafeLog(nameof(this.Cip_SetVolume), poVolume);

            using var i = this.intervalWatchFactory.Create();

            // Returned unchanged to the caller.
            return NativeMethods.Cip_SetVolume(ref poVolume);
        }
        #endregion

        #region 获取音量
        /// <summary>
        /// 获取音量控制
        /// </summary>
        /// <param name="poVolume">音量控制</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetVolume(ref CipNative.Cip_Volume poVolume)
        {
            // Holds the result across the watch block.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library writes the current volume into poVolume.
                ret = NativeMethods.Cip_GetVolume(ref poVolume);
            }

            // Logged once the read has finished.
            this.SafeLog(nameof(this.Cip_GetVolume), poVolume);

            return ret;
        }
        #endregion

        #region 设置PASSTHROUGH通道
        /// <summary>
        /// 设置PASSTHROUGH通道
        /// </summary>
        /// <param name="poDataIn">PASSTHROUGH通道</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetPassthrough(ref CipNative.Cip_Passthrough poDataIn)
        {
            // The passthrough input is logged before the call.
            this.SafeLog(nameof(this.Cip_SetPassthrough), poDataIn);

            using var i = this.intervalWatchFactory.Create();

            // The watch span covers only this native call.
            return NativeMethods.Cip_SetPassthrough(ref poDataIn);
        }
        #endregion

        #region 获取虚拟IDE和重导向HID设备定位
        /// <summary>
        /// 获取虚拟IDE和重导向HID设备定位
        /// </summary>
        /// <param name="poDataOut">虚拟IDE和重导向HID设备定位</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetLocateDevice(ref CipNative.Cip_LocateDevice poDataOut)
        {
            // Result holder for the locate-device read.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // poDataOut is written by the library through the ref pointer.
                ret = NativeMethods.Cip_GetLocateDevice(ref poDataOut);
            }

            // Logged after the watch closes.
            this.SafeLog(nameof(this.Cip_GetLocateDevice), poDataOut);

            return ret;
        }
        #endregion

        #region 设置虚拟IDE和重导向HID设备定位
        /// <summary>
        /// 设置虚拟IDE和重导向HID设备定位
        /// </summary>
        /// <param name="poDataIn">虚拟IDE和重导向HID设备定位</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetLocateDevice(ref CipNative.Cip_LocateDevice poDataIn)
        {
            // The locate-device struct is logged as the caller passes it.
            this.SafeLog(nameof(this.Cip_SetLocateDevice), poDataIn);

            using var i = this.intervalWatchFactory.Create();

            // Native code returned as is.
            return NativeMethods.Cip_SetLocateDevice(ref poDataIn);
        }
        #endregion

        #region 获取PASSTHROUGH通道
        /// <summary>
        /// 获取PASSTHROUGH通道
        /// </summary>
        /// <param name="poDataOut">PASSTHROUGH通道</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetPassthrough(ref CipNative.Cip_Passthrough poDataOut)
        {
            // Keeps the passthrough read's code for return after logging.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // The library fills the caller's passthrough struct.
                ret = NativeMethods.Cip_GetPassthrough(ref poDataOut);
            }

            // Logged after the read completes.
            this.SafeLog(nameof(this.Cip_GetPassthrough), poDataOut);

            return ret;
        }
        #endregion

        #region 设置USB通道
        /// <summary>
        /// 设置USB通道
        /// </summary>
        /// <param name="poDataIn">USB通道</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_SetUsb(ref CipNative.Cip_Usb poDataIn)
        {
            // USB settings are logged before sending.
            this.SafeLog(nameof(this.Cip_SetUsb), poDataIn);

            using var i = this.intervalWatchFactory.Create();

            // The caller's struct may be updated through the ref argument.
            return NativeMethods.Cip_SetUsb(ref poDataIn);
        }
        #endregion

        #region 获取USB通道
        /// <summary>
        /// 获取USB通道
        /// </summary>
        /// <param name="poDataOut">USB通道</param>
        /// <returns></returns>
        public CipNative.Cip_RetCode Cip_GetUsb(ref CipNative.Cip_Usb poDataOut)
        {
            // Result holder for the USB read.
            CipNative.Cip_RetCode ret;
            using (var i = this.intervalWatchFactory.Create())
            {
                // poDataOut is filled by the library.
                ret = NativeMethods.Cip_GetUsb(ref poDataOut);
            }

            // Logs the USB state read from the library.
            this.SafeLog(nameof(this.Cip_GetUsb), poDataOut);

            return ret;
        }
        #endregion

        /// <summary>
        /// Writes one debug entry per call, built from the prefix, the calling method's name, an
        /// optional bracketed index and the struct's ToString text. It does nothing when no logger
        /// was supplied. An exception from ToString or LogDebug becomes an error entry instead of
        /// escaping to the wrapper. Every caller passes a struct, which boxes to a non-null object,
        /// so poObject.ToString has a target.
        /// </summary>
        private void SafeLog(string methodName, object poObject, string? index = null)
        {
            // The check comes before any formatting, so with no logger ToString is never called on
            // the struct.
            if (this.dataStructureLogger != null)
            {
                // ToString runs on every call, even when Debug level is disabled, because the
                // argument is evaluated before LogDebug decides whether to write.
                try
                {
                    // Named placeholders keep the prefix, method, index and data as separate
                    // structured values. A null index gives an empty IndexStr, and an index of "0"
                    // gives "[0]".
                    this.dataStructureLogger.LogDebug("{Prefix} {MethodName} {IndexStr}: {Data}",
                        DataStructPrefix,
                        methodName,
                        index == null ? string.Empty : $"[{index}]",
                        poObject.ToString());
                }
                catch(Exception e)
                {
                    // Logged at error level with the exception attached. The data itself is left
                    // out here, since producing it may be what failed.
                    this.dataStructureLogger.LogError(e,
                        "{Prefix} Failed to log message for method {MethodName} {Index}",
                        DataStructPrefix,
                        methodName,
                        index == null ? string.Empty : $"[{index}]");
                }
            }
        }
    }
}
