/*
 * Computes GTF timings for a requested width, height and vertical rate using scaled unsigned
 * integer arithmetic. It writes them into a VidParamTiming only if a final consistency check
 * passes. The line period is estimated from the frame period and refined once through a field-rate
 * estimate. That period then drives the blanking duty cycle, horizontal total, sync split, pixel
 * clock and vertical porches. The interlaced and withMargin flags are fixed to false, so margins
 * and the half-line term are 0, and a null target makes the call a pure feasibility check.
 */
namespace EdidParser
{
    public class VidParamGtf
    {
        /// <summary>
        /// These values are used as cast integers in fixed-point formulas. GtfCellGranularity is
        /// the 8-pixel step that width and sync are rounded to, and GtfVSyncWidth is the reported
        /// vertical sync.
        /// </summary>
        enum EDefaultCoefficient
        {
            GtfMarginPercentage = 18,
            GtfCellGranularity = 8,
            GtfMinFrontPorch = 1,
            GtfVSyncWidth = 3,
            GtfHSyncWidthPercentage = 80,
            GtfMinVSyncPlusBackPorch = 550,
            GtfMGradient = 3000,
            GtfCOffset = 300,
            GtfKScalingFactor = 128,
            GtfJScalingFactorWeight = 200,
        }

        /*
	 * This function provides the GTF parameters for a given mode considering
	 * the GTF formula.
	 */
        public static bool GetVidParam(uint hActive, uint vActive, uint vRateInHz, VidParamTiming vidParam)
        {
            bool success;
            bool interlaced = false;
            uint uVRateInHz = vRateInHz;
            uint width = hActive;
            uint height = vActive;

            width = Utils.SolvitraTools_RoundedDivision(width, (int)EDefaultCoefficient.GtfCellGranularity) * (int)EDefaultCoefficient.GtfCellGranularity;

            uint uVRateIn100HzUnits;
            uint wInterlaceHalfLine;

            if (interlaced != false)
            {
                height = Utils.SolvitraTools_RoundedDivision(height, 2);
                uVRateIn100HzUnits = uVRateInHz * 2;
                wInterlaceHalfLine = 5;
            }
            else
            {
                uVRateIn100HzUnits = uVRateInHz;
                wInterlaceHalfLine = 0;
            }

            uint wHMargin;
            uint wVMargin;
            bool withMargin = false;
            if (withMargin != false)
            {
                wHMargin = Utils.SolvitraTools_RoundedDivision((int)EDefaultCoefficient.GtfMarginPercentage * height, 1000);
                wVMargin = Utils.SolvitraTools_RoundedDivision((int)EDefaultCoefficient.GtfMarginPercentage * height, 1000);
            }
            else
            {
                wVMargin = 0;
                wHMargin = 0;
            }
            // Tracing 1024x768 at 60 Hz with nearest rounding: 16,666,667 − 550,000 = 16,116,667,
            // spread over (768 + 1) × 10, gives wVTot ≈ 2096, which acts as the line period below.
            // Then 55,000 / 2096 gives about 26 sync-plus-porch lines, or 23 after removing the
            // 3-line sync.
            uint wHPeriodEstimate = Utils.SolvitraTools_RoundedDivision(1000000000, uVRateIn100HzUnits) - (uint)EDefaultCoefficient.GtfMinVSyncPlusBackPorch * 1000;

            uint wHHTotal = (height + 2 * wVMargin + (uint)EDefaultCoefficient.GtfMinFrontPorch) * 10 + wInterlaceHalfLine;
            uint wVTot = Utils.SolvitraTools_RoundedDivision(wHPeriodEstimate, wHHTotal);

            uint wVFPAndVsync = Utils.SolvitraTools_RoundedDivision(((uint)EDefaultCoefficient.GtfMinVSyncPlusBackPorch * 100), wVTot);

            uint wVSyncBpLine = wVFPAndVsync - (uint)EDefaultCoefficient.GtfVSyncWidth;

            uint wTotalLines = (height + wVMargin + wHMargin + wVFPAndVsync + (uint)EDefaultCoefficient.GtfMinFrontPorch) * 10 + wInterlaceHalfLine;

            // Total lines are kept ×10, so 7950 stands for 795 lines. The refinement gives 2096 ×
            // 7950 / 10 = 1,666,320, and 1e9 divided by that is about 600. This yields wHPeriod =
            // 2096 and a rate of 600 in tenths of a Hz.
            wHPeriodEstimate = Utils.SolvitraTools_RoundedDivision(wVTot * wTotalLines, 10);
            uint wVFieldRateEstimate = Utils.SolvitraTools_RoundedDivision(1000000000, wHPeriodEstimate);
            uint wHPeriod = Utils.SolvitraTools_RoundedDivision(wVTot * wVFieldRateEstimate, uVRateIn100HzUnits * 10);
            wHPeriodEstimate = Utils.SolvitraTools_RoundedDivision(wHPeriod * wTotalLines, 10);
            uVRateIn100HzUnits = Utils.SolvitraTools_RoundedDivision(1000000000, wHPeriodEstimate);

            uint wHLeftMargin = 0;
            uint wHRightMargin = 0;
            if (withMargin != false)
            {
                wHLeftMargin = Utils.SolvitraTools_RoundedDivision(width * (int)EDefaultCoefficient.GtfMarginPercentage, 8000) * (int)EDefaultCoefficient.GtfCellGranularity;
                wHRightMargin = Utils.SolvitraTools_RoundedDivision(width * (int)EDefaultCoefficient.GtfMarginPercentage, 8000) * (int)EDefaultCoefficient.GtfCellGranularity;
            }

            uint wHTotActive = width + wHLeftMargin + wHRightMargin;
            // The duty cycle is in hundredths of a percent: 3000 − 629 = 2371. Then 1024 × 2371
            // over 7629 × 16 rounds to 20, so the blank is 320 and wHTot is 1344; the blank is
            // always a multiple of 16.
            uint wIdealDutyCycle = 3000 - Utils.SolvitraTools_RoundedDivision(3000 * wHPeriod, 10000);
            uint wHBlankNumerator = wHTotActive * wIdealDutyCycle;
            uint wHBlankDenominator = (10000 - wIdealDutyCycle) * 2 * (int)EDefaultCoefficient.GtfCellGranularity;

            uint wHHorTotalBlank = Utils.SolvitraTools_RoundedDivision(wHBlankNumerator, wHBlankDenominator) * 16;

            uint wHTot = wHTotActive + wHHorTotalBlank;

            // The back porch is half the blank on an 8-pixel step, giving 160. The sync is 8 % of
            // the total floored to 8, so 108 becomes 104. As a result, wHTot − hSync = 1080 is the
            // sync start and wHTot − 160 = 1184 is the sync end.
            uint wHHTot100usDiv2MinusLimit = Utils.SolvitraTools_RoundedDivision(wHHorTotalBlank/2, 8) * 8;
            uint wNumberOfCell = Utils.SolvitraTools_RoundedDivision(80*wHTot, 1000);
            uint wHActivePerCellMultipleLimit = (wNumberOfCell/ 8) * 8;
            uint hSync = wHHTot100usDiv2MinusLimit + wHActivePerCellMultipleLimit;

            // In the example this gives 47710, reported as 47 kHz after dividing by 1000, and
            // 64122, which is passed on as the pixel clock.
            uint HorizontalPeriodEstimateIn100ns = Utils.SolvitraTools_RoundedDivision(100000000, wHPeriod);
            uint wVRateIn100us = Utils.SolvitraTools_RoundedDivision(wHTot * 100000, wHPeriod);

            if (interlaced != false)
            {
                uVRateInHz = Utils.SolvitraTools_RoundedDivision(uVRateIn100HzUnits, 20);
            }
            else
            {
                uVRateInHz = Utils.SolvitraTools_RoundedDivision(uVRateIn100HzUnits, 10);
            }

            uint wHFPorch = wHTot- hSync;
            uint wVFPorch = wHTot - wHHTot100usDiv2MinusLimit;

            uint wVTotalLines = Utils.SolvitraTools_RoundedDivision(wTotalLines, 10);

            // Vertical sync runs from 795 − 26 = 769 to 795 − 23 = 772 in the example.
            uint wVSyncStart = wVTotalLines - wVFPAndVsync;
            uint wVSyncBackPorch = wVTotalLines - wVSyncBpLine;
            // GTF results are accepted only when the check finds plausible timings.
            if ((wHFPorch < wVFPorch) && (wVSyncStart < wVSyncBackPorch) && (wHFPorch >= hActive) && (wVSyncStart >= vActive))
            {
                // In the example, 1080 < 1184, 769 < 772, 1080 ≥ 1024 and 769 ≥ 768, so the mode
                // is accepted.
                success = true;
            }
            else 
            {
                success = false;
            }

            if (success && vidParam != null)
            {
                vidParam.ClearData();
                vidParam.SetHorizontalActive(hActive);
                vidParam.SetVerticalActive(vActive);
                vidParam.SetVerticalRateInHz(uVRateInHz);
                vidParam.SetHorizontalRateInKiloHz((uint)(HorizontalPeriodEstimateIn100ns / 1000));
                vidParam.SetPixelClockInKiloHz(wVRateIn100us);
                // Front porches are the sync starts minus the requested active size, 56 pixels and
                // 1 line here. With the 104/160 horizontal and 3/23 vertical parts, the totals
                // come to 1344 × 795.
                vidParam.SetHorizontalFrontPorch(wHFPorch - hActive);
                vidParam.SetHorizontalSync(wHActivePerCellMultipleLimit);
                vidParam.SetHorizontalBackPorch(wHHTot100usDiv2MinusLimit);
                vidParam.SetVerticalFrontPorch(wVSyncStart - vActive);
                vidParam.SetVerticalSync((uint)EDefaultCoefficient.GtfVSyncWidth);
                vidParam.SetVerticalBackPorch(wVSyncBpLine);
                vidParam.SetVerticalPolarityPositive(true);
                vidParam.SetHorizontalPolarityPositive(false);
                vidParam.SetInterlaced(false);
                vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.Gtf);
            }
            return success;
        }
    }
}
