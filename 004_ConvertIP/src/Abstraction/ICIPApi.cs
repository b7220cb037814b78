/*
 * Declares the device control calls: each returns a Cip_RetCode status and passes its data in a
 * struct by ref. The using static import brings the Cip_ structs and Cip_RetCode in from
 * NativeMethods, so they appear unqualified here. Most settings come as a Set/Get pair that shares
 * one struct type, so a caller can read a struct, change fields and write the same value back. A
 * few members are read-only, and the stream calls also take an index that picks the stream.
 */
using static ConvertIP.NativeMethods.NativeMethods;

namespace ConvertIP.Abstraction
{
    internal interface ICIPApi
    {
        /// <summary>
        /// Cip_Init and Cip_Release exchange no data; the returned code is their only result.
        /// </summary>
        Cip_RetCode Cip_Init();

        Cip_RetCode Cip_Release();

        Cip_RetCode Cip_GetVersion(ref Cip_Version poVersion);

        Cip_RetCode Cip_GetCaps(ref Cip_Caps poCaps);

        Cip_RetCode Cip_GetStatus(ref Cip_Status poStatus);

        /// <summary>
        /// Read-only, because there is no matching setter, so the HDMI state can only be queried.
        /// </summary>
        Cip_RetCode Cip_GetCurrentHdmiState(ref Cip_CurrentHdmiState poStatus);

        Cip_RetCode Cip_SetNetworkConfig(ref Cip_NetworkConfigs poDataIn);

        Cip_RetCode Cip_GetNetworkConfig(ref Cip_NetworkConfigs poDataIn);

        Cip_RetCode Cip_SetVideoIn(ref Cip_VideoIn poVideoIn);

        Cip_RetCode Cip_GetVideoIn(ref Cip_VideoIn poVideoIn);

        Cip_RetCode Cip_SetVideoOut(ref Cip_VideoOut poVideoOut);

        Cip_RetCode Cip_GetVideoOut(ref Cip_VideoOut poVideoOut);

        Cip_RetCode Cip_SetPtpControl(ref Cip_PtpControl poPtpControl);

        Cip_RetCode Cip_GetPtpControl(ref Cip_PtpControl poPtpControl);

        Cip_RetCode Cip_SetMasterEnable(ref Cip_MasterEnable poMasterEnable);

        Cip_RetCode Cip_GetMasterEnable(ref Cip_MasterEnable poMasterEnable);

        Cip_RetCode Cip_SetOther(ref Cip_Other poOther);

        Cip_RetCode Cip_GetOther(ref Cip_Other poOther);

        /// <summary>
        /// uiStreamIndex is passed by value and picks the video stream the struct describes. Set
        /// and Get for the same index use the same struct type.
        /// </summary>
        Cip_RetCode Cip_SetVideoStream(uint uiStreamIndex, ref Cip_VideoStream poVideoStream);

        Cip_RetCode Cip_GetVideoStream(uint uiStreamIndex, ref Cip_VideoStream poVideoStream);

        Cip_RetCode Cip_SetAudioStream(uint uiStreamIndex, ref Cip_AudioStream poAudioStream);

        Cip_RetCode Cip_GetAudioStream(uint uiStreamIndex, ref Cip_AudioStream poAudioStream);

        Cip_RetCode Cip_SetNmosInterface(ref Cip_NmosInterface poNmosInterface);

        Cip_RetCode Cip_GetNmosInterface(ref Cip_NmosInterface poNmosInterface);

        Cip_RetCode Cip_SetNmosRegisterServer(ref Cip_NmosRegisterServer poNmosRegisterServer);

        Cip_RetCode Cip_GetNmosRegisterServer(ref Cip_NmosRegisterServer poNmosRegisterServer);

        Cip_RetCode Cip_SetOverlay(ref Cip_Overlay poOverlayInfo);

        Cip_RetCode Cip_GetOverlay(ref Cip_Overlay poOverlayInfo);

        Cip_RetCode Cip_SetPrivacy(ref Cip_Privacy poPrivacyInfo);

        Cip_RetCode Cip_GetPrivacy(ref Cip_Privacy poPrivacyInfo);

        /// <summary>
        /// Telemetry info has only a getter, while telemetry control has its own Set/Get pair
        /// below.
        /// </summary>
        Cip_RetCode Cip_GetTelemetryInfo(ref Cip_TelemetryInfo poTelemetryInfo);

        Cip_RetCode Cip_SetTelemetryControl(ref Cip_TelemetryControl poTelemetryControl);

        Cip_RetCode Cip_GetTelemetryControl(ref Cip_TelemetryControl poTelemetryControl);

        /// <summary>
        /// Also read-only, and its result fills a Cip_DeviceStatus struct.
        /// </summary>
        Cip_RetCode Cip_GetDeviceStatus(ref Cip_DeviceStatus poTelemetryControl);

        Cip_RetCode Cip_SetVolume(ref Cip_Volume poVolume);

        Cip_RetCode Cip_GetVolume(ref Cip_Volume poVolume);

        Cip_RetCode Cip_SetPassthrough(ref Cip_Passthrough poDataIn);

        Cip_RetCode Cip_GetPassthrough(ref Cip_Passthrough poDataOut);

        Cip_RetCode Cip_SetLocateDevice(ref Cip_LocateDevice poDataIn);

        Cip_RetCode Cip_GetLocateDevice(ref Cip_LocateDevice poDataOut);

        Cip_RetCode Cip_SetUsb(ref Cip_Usb poDataIn);

        Cip_RetCode Cip_GetUsb(ref Cip_Usb poDataOut);
    }
}
