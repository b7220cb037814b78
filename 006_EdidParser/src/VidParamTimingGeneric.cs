/*
 * Stores timing values in one SVidParamGenericData field and maps every VidParamTiming accessor
 * onto it. The clock and horizontal rate are kept only in Hz, so the kHz setters multiply by 1000
 * and the kHz getters divide with truncation. Boolean flags are held as numbers and converted on
 * each access. Overscan is fixed at zero, so the totals the base class derives are plain sums of
 * active, porch and sync values. FindVideoFamilyType uses this class as its scratch candidate, and
 * GetData hands the stored data back to callers.
 */
using System;

namespace EdidParser
{
    /// <summary>
    /// This class only contains data read from structure. Some are redundant
    /// but it allows to directly access information without conversion.
    /// </summary>
    public class VidParamTimingGeneric : VidParamTiming
    {
        /// <summary>
        /// This is the only backing store for every getter and setter. Derived values such as the
        /// horizontal rate are never recomputed here; they stay at whatever was last set.
        /// </summary>
        private SVidParamGenericData videoParamData;

        /// <summary>
        /// A new object reports the NotValid family and zero values until the setters run.
        /// </summary>
        public VidParamTimingGeneric()
        {
            videoParamData = new SVidParamGenericData();
            ClearData();
        }

        /// <summary>
        /// Takes the given data as it is. ClearData is not called, so Type and every field keep the
        /// caller's values.
        /// </summary>
        public VidParamTimingGeneric(ref SVidParamGenericData vidParam)
        {
            videoParamData = vidParam;
        }

        /// <summary>
        /// IsBottomFieldFirst and Reserved1 are reset here, although in this class only GetData
        /// exposes them.
        /// </summary>
        public override void ClearData()
        {
            videoParamData.Is3D = 0;
            videoParamData.Is420ColorSpace = 0;
            videoParamData.IsBottomFieldFirst = 0;
            videoParamData.IsHorizontalSyncPositive = 0;
            videoParamData.IsInterlaced = 0;
            videoParamData.IsVerticalSyncPositive = 0;
            videoParamData.Type = EVidParamType.NotValid;
            videoParamData.HActive = 0;
            videoParamData.HBPorch = 0;
            videoParamData.HFPorch = 0;
            videoParamData.HRateInHz = 0;
            videoParamData.HSync = 0;
            videoParamData.PixelClockInHz = 0;
            videoParamData.Reserved1 = 0;
            videoParamData.VActive = 0;
            videoParamData.VBPorch = 0;
            videoParamData.VFPorch = 0;
            videoParamData.VRateInHz = 0;
            videoParamData.VSync = 0;
        }

        public override uint GetHorizontalActive()
        {
            return videoParamData.HActive;
        }

        public override uint GetVerticalActive()
        {
            return videoParamData.VActive;
        }

        /// <summary>
        /// Convert.ToBoolean treats any non-zero value as true, so data supplied through the ref
        /// constructor need not hold exactly 1.
        /// </summary>
        public override bool IsInterlaced()
        {
            return Convert.ToBoolean(videoParamData.IsInterlaced);
        }

        public override bool Is420ColorSpace()
        {
            return Convert.ToBoolean(videoParamData.Is420ColorSpace);
        }

        public override bool Is3D()
        {
            return Convert.ToBoolean(videoParamData.Is3D);
        }

        public override uint GetPixelClockInHz()
        {
            return videoParamData.PixelClockInHz;
        }

        public override uint GetPixelClockInKiloHz()
        {
            // Truncates, so 74175824 Hz reads back as 74175 kHz, which is the value
            // IsPixelClockInHzEquivalent compares.
            return videoParamData.PixelClockInHz / 1000;
        }

        public override uint GetHorizontalRateInHz()
        {
            return videoParamData.HRateInHz;
        }

        public override uint GetHorizontalRateInKiloHz()
        {
            // Also truncates, so 67500 Hz reads as 67. Equals compares these kHz values with a 1
            // kHz allowance.
            return videoParamData.HRateInHz / 1000;
        }

        public override uint GetHorizontalFrontPorch()
        {
            return videoParamData.HFPorch;
        }

        public override uint GetHorizontalSync()
        {
            return videoParamData.HSync;
        }

        public override uint GetHorizontalBackPorch()
        {
            return videoParamData.HBPorch;
        }

        /// <summary>
        /// Always returns zero, so overscan drops out of ComputeHorizontalTotalPixel and
        /// ComputeVerticalTotalLine.
        /// </summary>
        public override uint GetHorizontalOverscan()
        {
            return 0;
        }

        public override bool IsHorizontalPolarityPositive()
        {
            return Convert.ToBoolean(videoParamData.IsHorizontalSyncPositive);
        }

        public override uint GetVerticalRateInHz()
        {
            return videoParamData.VRateInHz;
        }

        public override uint GetVerticalFrontPorch()
        {
            return videoParamData.VFPorch;
        }


        public override uint GetVerticalSync()
        {
            return videoParamData.VSync;
        }

        public override uint GetVerticalBackPorch()
        {
            return videoParamData.VBPorch;
        }

        public override bool IsVerticalPolarityPositive()
        {
            return Convert.ToBoolean(videoParamData.IsVerticalSyncPositive);
        }

        public override uint GetVerticalOverscan()
        {
            return 0;
        }

        /// <summary>
        /// This is not part of the base contract. It is virtual, and here it always returns false,
        /// consistent with the zero overscan getters.
        /// </summary>
        public virtual bool IsOverscan()
        {
            return false;
        }

        public override EVidParamType GetVideoFamilyType()
        {
            return videoParamData.Type;
        }

        public override void SetHorizontalActive(uint horizontalActive)
        {
            videoParamData.HActive = horizontalActive;
        }

        public override void SetVerticalActive(uint verticalActive)
        {
            videoParamData.VActive = verticalActive;
        }

        public override void SetPixelClockInHz(uint pixelClockHz)
        {
            videoParamData.PixelClockInHz = pixelClockHz;
        }

        public override void SetPixelClockInKiloHz(uint pixelClockKiloHz)
        {
            // The value is stored in Hz, so 148350 kHz becomes 148350000. The product must fit in
            // a uint, so inputs above 4294967 kHz do not round-trip.
            videoParamData.PixelClockInHz = pixelClockKiloHz * 1000;
        }

        public override void SetHorizontalRateInHz(uint hRefreshRateHz)
        {
            videoParamData.HRateInHz = hRefreshRateHz;
        }

        public override void SetHorizontalRateInKiloHz(uint hRefreshRateKiloHz)
        {
            // Follows the same times-1000 storage rule as the pixel clock, so 67 kHz is stored as
            // 67000 Hz.
            videoParamData.HRateInHz = hRefreshRateKiloHz * 1000;
        }

        public override void SetHorizontalFrontPorch(uint hFrontPorch)
        {
            videoParamData.HFPorch = hFrontPorch;
        }

        public override void SetHorizontalSync(uint hSync)
        {
            videoParamData.HSync = hSync;
        }

        public override void SetHorizontalBackPorch(uint hBackPorch)
        {
            videoParamData.HBPorch = hBackPorch;
        }

        public override void SetHorizontalPolarityPositive(bool isHPolarityPositive)
        {
            // Flags are stored as 1 for true and 0 for false.
            videoParamData.IsHorizontalSyncPositive = Convert.ToUInt32(isHPolarityPositive);
        }

        public override void SetVerticalRateInHz(uint verticalRefresh)
        {
            videoParamData.VRateInHz = verticalRefresh;
        }

        public override void SetVerticalFrontPorch(uint vFrontPorch)
        {
            videoParamData.VFPorch = vFrontPorch;
        }

        public override void SetVerticalSync(uint vSync)
        {
            videoParamData.VSync = vSync;
        }

        public override void SetVerticalBackPorch(uint vBackPorch)
        {
            videoParamData.VBPorch = vBackPorch;
        }

        public override void SetVerticalPolarityPositive(bool isVPolarityPositive)
        {
            videoParamData.IsVerticalSyncPositive = Convert.ToUInt32(isVPolarityPositive);
        }

        public override void SetInterlaced(bool isInterlaced)
        {
            videoParamData.IsInterlaced = Convert.ToUInt32(isInterlaced);
        }

        public override void Set420ColorSpace(bool is420ColorSpace)
        {
            videoParamData.Is420ColorSpace = Convert.ToUInt32(is420ColorSpace);
        }

        public override void Set3D(bool is3D)
        {
            videoParamData.Is3D = Convert.ToUInt32(is3D);
        }

        public override void SetVideoFamilyType(EVidParamType vidParamType)
        {
            videoParamData.Type = vidParamType;
        }

        /// <summary>
        /// Returns the stored data directly, so callers can read the fields without the accessor
        /// conversions.
        /// </summary>
        public SVidParamGenericData GetData()
        {
            return videoParamData;
        }
    }
}
