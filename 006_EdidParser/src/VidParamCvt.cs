/*
 * Computes CVT or CVT reduced-blanking timings for a requested active width, height and vertical
 * rate using unsigned integer arithmetic, and writes them into a VidParamTiming. GetVidParam
 * derives the line period, blanking, totals and pixel clock in one pass. It takes the vertical
 * sync width from GetVSyncLines, which both sets the minimum vertical blank and is stored as the
 * vertical sync. Non-reduced results must pass a sync-placement check before anything is written,
 * while reduced results are always accepted. A null target only reports whether the mode would
 * succeed.
 */
using System;

namespace EdidParser
{
    public class VidParamCvt
    {
        /* Standard CVT parameters. */
        private const UInt32 RbMinVBlank = 460;
        private const UInt32 RbMinVBPorch = 6;
        private const UInt32 MinVPorch = 3;
        private const UInt32 MinVSyncBp = 550;
        private const UInt32 CellGranRnd = 8;
        private const UInt32 MarginPer = 18;
        private const UInt32 HSyncPer = 80;
        private const UInt32 Mp = 300;
        private const UInt32 Cp = 30;
        private const UInt32 ClockStep = 25;
        private const UInt32 RbHBlank = 160;
        private const UInt32 RbHSync = 32;
        private const UInt32 RbVFPorch = 3;

        /*
		 * This function provides the CVT parameters for a given mode considering
		 * the CVT formula.
		 */
        public static bool GetVidParam(UInt32 hActive, UInt32 vActive, UInt32 vRateInHz,
                      bool useReducedTimings, VidParamTiming vidParam)
        {
            bool success = false;
            UInt32 uVRateInHz = vRateInHz;
            UInt32 wWidth = hActive;
            UInt32 wHeight = vActive;

            // Held in 10 kHz units; it is multiplied by 10 only when stored.
            UInt32 wPixClockKHz;    /* 10 KHz units */
            UInt32 wHTot;    /* pixels */
            UInt32 wVTot;    /* lines */
            bool isReducedBlankTiming;

            // Only this working width is snapped to a multiple of 8; hActive itself is what is
            // stored, checked and passed to GetVSyncLines.
            wWidth = Utils.SolvitraTools_RoundedDivision(wWidth, CellGranRnd) * CellGranRnd;
            isReducedBlankTiming = useReducedTimings;

            UInt32 uVRateIn100HzUnits = uVRateInHz;
            UInt32 wInterlaceHalfLine = 0;

            UInt32 wHMargin;
            UInt32 wVMargin;
            // withMargin is fixed to false, so both margins and the two horizontal margin terms
            // stay 0 throughout.
            bool withMargin = false;
            if (withMargin != false)
            {
                wHMargin = Utils.SolvitraTools_RoundedDownDivision(MarginPer * wHeight, 1000);
                wVMargin = wHMargin;
            }
            else
            {
                wVMargin = 0;
                wHMargin = 0;
            }
            UInt32 wHTotHalf = 0;
            UInt32 wHTotMargin = 0;

            if (withMargin != false)
            {
                wHTotHalf = (Utils.SolvitraTools_RoundedDownDivision(wWidth * MarginPer, 8000) * CellGranRnd);
                wHTotMargin = wHTotHalf;
            }

            UInt32 wFPorchAndVSync = VidParamCvt.GetVSyncLines(hActive, vActive);
            UInt32 wHHTotal;
            UInt32 wHPeriod;
            UInt32 wHBlank;
            UInt32 wHSync;
            UInt32 wHRateKHz;
            UInt32 wVBlank;
            UInt32 vPorch;
            UInt32 wVSyncBpLine = 0;
            UInt32 wVRateHz;
            bool isVSyncPositive;
            bool isHSyncPositive;

            /* Check for Reduced Timings */
            if (isReducedBlankTiming == true)
            {
                // Tracing 1920x1080 at 60 Hz with nearest rounding: 16,666,667 − 460,000 =
                // 16,206,667, and dividing by 1080 gives a line period of 15006. Then 460,000 /
                // 15006 floored is 30, and one more gives 31 blank lines.
                UInt32 wHPeriodEstimate = Utils.SolvitraTools_RoundedDivision(1000 * 1000 * 1000, uVRateIn100HzUnits) - RbMinVBlank * 1000;

                wHHTotal = wHeight + wHMargin + wVMargin;
                wHPeriod = Utils.SolvitraTools_RoundedDivision(wHPeriodEstimate, wHHTotal);
                UInt32 wVBlankLines = Utils.SolvitraTools_RoundedDownDivision(RbMinVBlank * 1000, wHPeriod) + 1;

                // The 3 + 5 + 6 = 14-line floor for 16:9 loses to 31, so wVTot = 1111 and wHTot =
                // 2080.
                UInt32 wRbVBlank = System.Math.Max((MinVPorch + wFPorchAndVSync + RbMinVBPorch), wVBlankLines);

                wVTot = wRbVBlank + wHeight + wHMargin + wVMargin + wInterlaceHalfLine;
                wHTot = wWidth + wHTotHalf + wHTotMargin + RbHBlank;

                // 60 × 1111 × 2080 = 138,652,800, formed in UInt32. Dividing by 10000 gives 13865,
                // and flooring to a multiple of 25 gives 13850, which is stored as 138,500 kHz.
                wPixClockKHz = Utils.SolvitraTools_RoundedDownDivision(Utils.SolvitraTools_RoundedDivision(uVRateIn100HzUnits * wVTot * wHTot, 10000), ClockStep) * ClockStep;
                wHRateKHz = Utils.SolvitraTools_RoundedDivision(10 * wPixClockKHz, wHTot);
                wHBlank = RbHBlank;
                wHSync = RbHSync;
                wVBlank = wRbVBlank;
                vPorch = RbVFPorch;
                isVSyncPositive = false;
                isHSyncPositive = true;
                // The requested rate is reported unchanged, not recomputed from the stepped clock.
                wVRateHz = vRateInHz;
            }
            else
            {
                // Tracing 1024x768 at 60 Hz: 16,116,666 over 771 lines gives a line period of
                // 20904. Then 550,000 / 20904 floored, plus one, is 27 lines, which is above the 4
                // + 6 = 10 minimum, so wVTot = 798.
                UInt32 wHPeriodEstimate = Utils.SolvitraTools_RoundedDownDivision(1000 * 1000 * 1000, uVRateIn100HzUnits) - MinVSyncBp * 1000;

                wHHTotal = wHeight + 2 * wHMargin + MinVPorch + wInterlaceHalfLine;
                wHPeriod = Utils.SolvitraTools_RoundedDivision(wHPeriodEstimate, wHHTotal);

                UInt32 wVSyncBpEstimate = Utils.SolvitraTools_RoundedDownDivision(MinVSyncBp * 1000, wHPeriod) + 1;
                UInt32 wMinVSyncBp = wFPorchAndVSync + 6;
                wVSyncBpLine = System.Math.Max(wVSyncBpEstimate, wMinVSyncBp);

                wVTot = wHeight + wHMargin + wVMargin + wVSyncBpLine + MinVPorch + wInterlaceHalfLine;

                /* Image + Margins. */
                UInt32 wHTotActive = wWidth + wHTotHalf + wHTotMargin;
                // The duty is in thousandths of a percent: (30,000,000 − 300 × 20904) / 1000 =
                // 23728, and after the Max it is never below 20000.
                UInt32 wIdealDuty = (30000000u - Mp * wHPeriod) / 1000u;
                wIdealDuty = System.Math.Max(wIdealDuty, 20000u);
                UInt32 wHBlankNumerator = wHTotActive * wIdealDuty;

                // wHHTotal is reused as the denominator: 1024 × 23728 / 1,220,352 floors to 19,
                // and times 16 gives a 304-pixel blank, so wHTot = 1328.
                wHHTotal = (100000 - wIdealDuty) * 2 * CellGranRnd;
                wHBlank = Utils.SolvitraTools_RoundedDownDivision(wHBlankNumerator, wHHTotal) * 2 * CellGranRnd;
                /* Image + Margins + Blanking. */
                wHTot = wHTotActive + wHBlank;
                UInt32 wHTotRounded;
                // Adds one extra cell only when hActive is not a multiple of 8; this total feeds
                // only the pixel clock.
                if ((hActive % CellGranRnd) == 0)
                {
                    wHTotRounded = wHTot;
                }
                else
                {
                    wHTotRounded = wHTot + CellGranRnd;
                }

                // The sync is 8 % of 1328 floored to a multiple of 8, giving 104. For the clock,
                // 132,800,000 / 20904 = 6352, and flooring to steps of 25 gives 6350. The vertical
                // rate is then 47,820 / 798, which rounds to 60 Hz, and 4782 / 100 truncates to 47
                // kHz.
                wHSync = Utils.SolvitraTools_RoundedDownDivision(Utils.SolvitraTools_RoundedDownDivision(HSyncPer * wHTot, 1000), CellGranRnd) * CellGranRnd;
                wHHTotal = Utils.SolvitraTools_RoundedDownDivision(Utils.SolvitraTools_RoundedDownDivision(100000 * wHTotRounded, wHPeriod), ClockStep);
                wPixClockKHz = wHHTotal * ClockStep;
                wHRateKHz = Utils.SolvitraTools_RoundedDivision(1000 * wPixClockKHz, wHTot);
                wVRateHz = Utils.SolvitraTools_RoundedDivision(10 * wHRateKHz, wVTot);
                wVRateHz = Utils.SolvitraTools_RoundedDivision(wVRateHz, 1);
                wHRateKHz = wHRateKHz / 100;
                wVBlank = wVSyncBpLine + MinVPorch;
                vPorch = MinVPorch;
                isVSyncPositive = true;
                isHSyncPositive = false;
            }

            // The back porch is half the blank and the front porch is the rest after sync: 152 and
            // 48 for the 1024 example, and 80 and 48 under reduced blanking. Vertically the back
            // porch is 30 − 3 − 4 = 23.
            UInt32 hBackPorch = wHBlank / 2;
            UInt32 hFrontPorch = wHBlank - hBackPorch - wHSync;
            UInt32 vBackPorch = wVBlank - vPorch - wFPorchAndVSync;

            if (isReducedBlankTiming == false)
            {
                // For 1024x768 the syncs span 1072–1176 and 771–775; both are non-empty and start
                // past the active area, so the mode succeeds.
                UInt32 hSyncStart = wHTot - (hBackPorch + wHSync);
                UInt32 hSyncEnd = wHTot - hBackPorch;
                UInt32 vSyncStart = wVTot - wVSyncBpLine;
                UInt32 vSyncEnd = wVTot - vBackPorch;

                if ((hSyncStart < hSyncEnd) && (vSyncStart < vSyncEnd) && (hSyncStart >= hActive) && (vSyncStart >= vActive))
                {
                    success = true;
                }
            }
            else
            {
                success = true;
            }

            if (success && vidParam != null)
            {
                vidParam.ClearData();
                vidParam.SetHorizontalRateInKiloHz(wHRateKHz);
                vidParam.SetPixelClockInKiloHz(wPixClockKHz * 10);
                vidParam.SetVerticalRateInHz(wVRateHz);
                vidParam.SetHorizontalFrontPorch(hFrontPorch);
                vidParam.SetHorizontalSync(wHSync);
                vidParam.SetHorizontalBackPorch(hBackPorch);
                vidParam.SetHorizontalActive(hActive);
                vidParam.SetVerticalFrontPorch(vPorch);
                vidParam.SetVerticalSync(wFPorchAndVSync);
                vidParam.SetVerticalBackPorch(vBackPorch);
                vidParam.SetVerticalActive(vActive);
                vidParam.SetVerticalPolarityPositive(isVSyncPositive);
                vidParam.SetHorizontalPolarityPositive(isHSyncPositive);
                vidParam.SetInterlaced(false);
                if (isReducedBlankTiming == true)
                {
                    vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.CvtRb);
                }
                else
                {
                    vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.Cvt);
                }
            }
            return success;
        }

        /// <summary>
        /// Picks the vertical sync width by aspect ratio: width must equal the height scaled by
        /// 4:3, 16:9, 16:10, 5:4 or 15:9 and floored to a multiple of 8, tried in that order. No
        /// match gives 10, and a zero height gives 0. For 1280x1024 only 5:4 matches, giving 7.
        /// </summary>
        private static uint GetVSyncLines(uint width, uint height)
        {
            uint result = 0;

            if (height != 0)
            {
                if (width == (8 * ((height * 4 / 3) / 8)))
                    result = 4; /* CVT_4_3 */
                else if (width == (8 * ((height * 16 / 9) / 8)))
                    result = 5; /* CVT_16_9 */
                else if (width == (8 * ((height * 16 / 10) / 8)))
                    result = 6; /* CVT_16_10 */
                else if (width == (8 * ((height * 5 / 4) / 8)))
                    result = 7; /* CVT_5_4 */
                else if (width == (8 * ((height * 15 / 9) / 8)))
                    result = 7; /* CVT_15_9 */
                else
                    result = 10; /* Arbitrary, not Auto ratio (CVT_Custom) */
            }

            return result;
        }

    }
}
