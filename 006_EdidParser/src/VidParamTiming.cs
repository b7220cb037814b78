/*
 * Defines the abstract video timing model: getters and setters that each concrete class maps onto
 * its own storage, plus shared arithmetic built only on those accessors. Line totals, horizontal
 * and vertical rates and the effective pixel clock are derived from the active, porch, sync and
 * overscan values the subclass reports. Equality compares structural fields exactly but tolerates
 * a 1 kHz gap in horizontal rate and a small relative gap in pixel clock. The hash covers only the
 * exactly compared fields, so timings that count as equal still hash alike. The attribute masks
 * defined here encode sync polarity and interlacing in the SMPTE table.
 */
using EdidParser;

namespace EdidParser;

public abstract class VidParamTiming
{
    /// <summary>
    /// These are bit masks combined into one uint attribute word. The SMPTE converter tests each
    /// one by ANDing with the mask and comparing the result to the mask.
    /// </summary>
    public enum EVidParamAttribute
    {
        InterlacedMask = 0x01,
        OverscanMask = 0x02,
        PositiveHSyncMask = 0x04,
        PositiveVSyncMask = 0x08,
        ReducedBlankingMask = 0x80,
        SpecialDviOutputFormat = 0x10000000
    }

    /// <summary>
    /// Family tag stored with a timing. FindVideoFamilyType returns one of these, and Custom there
    /// means that no family candidate matched.
    /// </summary>
    public enum EVidParamType : byte
    {
        Custom = 0,
        Dmt = 1,
        DmtRb = 2,
        Cvt = 3,
        CvtRb = 4,
        Gtf = 5,
        Cea = 6,
        Smpte = 16,
        Ddc = 32,
        NotValid = 255
    }

    public abstract void ClearData();

    public abstract uint GetHorizontalActive();
    public abstract uint GetVerticalActive();
    public abstract bool IsInterlaced();

    public abstract bool Is420ColorSpace();
    public abstract bool Is3D();

    public abstract uint GetPixelClockInHz();
    public abstract uint GetPixelClockInKiloHz();

    public abstract uint GetHorizontalRateInHz();
    public abstract uint GetHorizontalRateInKiloHz();
    public abstract uint GetHorizontalFrontPorch();
    public abstract uint GetHorizontalSync();
    public abstract uint GetHorizontalBackPorch();

    public abstract uint GetHorizontalOverscan();

    public abstract bool IsHorizontalPolarityPositive();

    public abstract uint GetVerticalRateInHz();
    public abstract uint GetVerticalFrontPorch();


    public abstract uint GetVerticalSync();
    public abstract uint GetVerticalBackPorch();

    public abstract bool IsVerticalPolarityPositive();

    public abstract uint GetVerticalOverscan();

    public abstract EVidParamType GetVideoFamilyType();

    public abstract void SetHorizontalActive(uint uiHorizontalActive);
    public abstract void SetVerticalActive(uint uiVerticalActive);
    public abstract void SetPixelClockInHz(uint uiPixelClockInHz);
    public abstract void SetPixelClockInKiloHz(uint uiPixelClockInKiloHz);
    public abstract void SetHorizontalRateInHz(uint uiHRateInHz);
    public abstract void SetHorizontalRateInKiloHz(uint uiHRateInKiloHz);
    public abstract void SetHorizontalFrontPorch(uint uiHFrontPorch);
    public abstract void SetHorizontalSync(uint uiHSync);
    public abstract void SetHorizontalBackPorch(uint uiHBackPorch);
    public abstract void SetHorizontalPolarityPositive(bool bHPolarityPositive);
    public abstract void SetVerticalRateInHz(uint uiVRateInHz);
    public abstract void SetVerticalFrontPorch(uint uiVFrontPorch);
    public abstract void SetVerticalSync(uint uiVSync);
    public abstract void SetVerticalBackPorch(uint uiVBackPorch);
    public abstract void SetVerticalPolarityPositive(bool bVPolarityPositive);
    public abstract void SetInterlaced(bool bInterlaced);
    public abstract void Set420ColorSpace(bool b420ColorSpace);
    public abstract void Set3D(bool b3D);
    public abstract void SetVideoFamilyType(EVidParamType eVidParamType);

    /// <summary>
    /// The same reference or two nulls give true, and exactly one null gives false. Otherwise the
    /// tolerant Equals below decides.
    /// </summary>
    public static bool operator ==(VidParamTiming? left, VidParamTiming? right)
    {
        if (ReferenceEquals(left, right)) return true;

        if (left is null || right is null) return false;
        return left.Equals(right);
    }

    public static bool operator !=(VidParamTiming? left, VidParamTiming? right)
    {
        return !(right == left);
    }

    public static uint ComputeHorizontalTotalPixel(uint hActive, uint hFrontPorch, uint hSync,
        uint hBackPorch, uint hOverscan)
    {
        return hActive + hFrontPorch + hSync + hBackPorch + hOverscan;
    }

    /// <summary>
    /// A 4:2:0-only timing halves the clock and a 3D-only timing doubles it. With both flags or
    /// neither set, the clock is returned unchanged. Example: 148500000 Hz with only 4:2:0 set
    /// gives 74250000.
    /// </summary>
    public uint GetEffectivePixelClockInHz()
    {
        var result = GetPixelClockInHz();

        if (!Is3D() && Is420ColorSpace()) result >>= 1;
        else if (Is3D() && !Is420ColorSpace()) result <<= 1;
        return result;
    }

    /// <summary>
    /// Applies the same rule as the Hz version to the kHz value, so 148500 kHz with only 3D set
    /// gives 297000.
    /// </summary>
    public uint GetEffectivePixelClockInKiloHz()
    {
        var result = GetPixelClockInKiloHz();

        if (Is3D() && !Is420ColorSpace()) result <<= 1;
        else if (!Is3D() && Is420ColorSpace()) result >>= 1;
        return result;
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as VidParamTiming);
    }

    public bool Equals(VidParamTiming? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;

        // Objects of different runtime types never compare equal, even when their timings are
        // identical.
        if (GetType() != other.GetType()) return false;

        if (GetHorizontalActive() != other.GetHorizontalActive() ||
            GetVerticalActive() != other.GetVerticalActive() ||
            IsInterlaced() != other.IsInterlaced() ||
            GetHorizontalFrontPorch() != other.GetHorizontalFrontPorch() ||
            GetHorizontalSync() != other.GetHorizontalSync() ||
            GetHorizontalBackPorch() != other.GetHorizontalBackPorch() ||
            GetVerticalRateInHz() != other.GetVerticalRateInHz() ||
            GetVerticalFrontPorch() != other.GetVerticalFrontPorch() ||
            GetVerticalSync() != other.GetVerticalSync() ||
            GetVerticalBackPorch() != other.GetVerticalBackPorch() ||
            Is420ColorSpace() != other.Is420ColorSpace() ||
            Is3D() != other.Is3D()) return false;


        // Horizontal rates within 1 kHz of each other count as equal, and a gap of 2 or more
        // returns false. Example: 67 against 68 passes, while 67 against 69 fails.
        if (GetHorizontalRateInKiloHz() != other.GetHorizontalRateInKiloHz())
        {
            var deltaIS = (int)GetHorizontalRateInKiloHz() - (int)other.GetHorizontalRateInKiloHz();
            if (deltaIS > 0)
            {
                if (deltaIS > 1) return false;
            }
            else if (deltaIS < -1)
            {
                return false;
            }
        }

        // The pixel clock is compared with a relative tolerance rather than exactly; the rule is
        // described on IsPixelClockInHzEquivalent.
        if (!IsPixelClockInHzEquivalent(other.GetPixelClockInHz())) return false;

        return true;
    }

    /// <summary>
    /// Combines the same twelve fields that Equals compares exactly and leaves out the horizontal
    /// rate and pixel clock. Timings that Equals accepts despite small clock differences therefore
    /// produce the same hash.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = GetHorizontalActive().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + GetVerticalActive().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + IsInterlaced().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + GetHorizontalFrontPorch().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + GetHorizontalSync().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + GetHorizontalBackPorch().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + GetVerticalRateInHz().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + GetVerticalFrontPorch().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + GetVerticalSync().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + GetVerticalBackPorch().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + Is420ColorSpace().GetHashCode();
        hashCode = ((hashCode << 2) | (hashCode >> 30)) + Is3D().GetHashCode();
        return hashCode;
    }

    /// <summary>
    /// Compares this timing's kHz clock with a source clock given in Hz. Both are reduced to kHz,
    /// and the gap is expressed in parts per 10000 of the larger clock. The limit is 10 (0.1%) up
    /// to 75000 kHz and 50 (0.5%) above that. Example: 148500 kHz against 148350000 Hz leaves a gap
    /// of 150, and 150*10000/148500 = 10, which is within 50, so the result is true.
    /// </summary>
    public bool IsPixelClockInHzEquivalent(uint sourcePixelClockInHz)
    {
        var sourcePixelClockKiloHz = sourcePixelClockInHz / 1000;

        // If either clock is zero, the relative test is skipped and the raw Hz values must match
        // exactly.
        if (GetPixelClockInKiloHz() != 0 && sourcePixelClockInHz != 0)
        {
            // Consider ClockKhz as the same when the ratio is within +/-0.1% up to 75MHz and +/-0.5% above 75MHz
            int ClockDeltaRatioNumerator;
            if (GetPixelClockInKiloHz() > 75000)
            {
                ClockDeltaRatioNumerator = 50;
            }
            else
            {
                ClockDeltaRatioNumerator = 10;
            }

            // The uint difference is cast to int, so a source larger than this clock gives a
            // negative variation, which the else branch handles.
            var variation = (int) (GetPixelClockInKiloHz() - sourcePixelClockKiloHz);
            if (variation != 0)
            {
                long variationRatio = variation;
                if (variationRatio > 0)
                {
                    variationRatio *= 10000;
                    variationRatio /= GetPixelClockInKiloHz();
                }
                else
                {
                    variationRatio *= -10000;
                    variationRatio /= sourcePixelClockKiloHz;
                }

                if (variationRatio >= 0xFFFFFFFFu) return false;

                if ((int) variationRatio > ClockDeltaRatioNumerator) return false;
            }
        }
        else
        {
            if ((uint) GetPixelClockInHz() != sourcePixelClockInHz) return false;
        }

        return true;
    }


    /// <summary>
    /// Total width of a line, including any overscan the subclass reports. Example: 2048+24+44+84
    /// with no overscan gives 2200.
    /// </summary>
    public uint ComputeHorizontalTotalPixel()
    {
        return ComputeHorizontalTotalPixel(GetHorizontalActive(), GetHorizontalSync(), GetHorizontalFrontPorch(),
            GetHorizontalBackPorch(), GetHorizontalOverscan());
    }

    /// <summary>
    /// Example: a progressive timing with 1080 active lines and 4, 5 and 36 lines of front porch,
    /// sync and back porch totals 1125.
    /// </summary>
    public uint ComputeVerticalTotalLine()
    {
        return ComputeVerticalTotalLine(GetVerticalActive(), GetVerticalFrontPorch(),
            GetVerticalSync(), GetVerticalBackPorch(), GetVerticalOverscan(), IsInterlaced());
    }

    public uint ComputeHorizontalRateInHz()
    {
        return ComputeHorizontalRateInHz(ComputeHorizontalTotalPixel(), GetPixelClockInHz());
    }

    public uint ComputeHorizontalRateInKiloHz()
    {
        return ComputeHorizontalRateInKiloHz(ComputeHorizontalTotalPixel(), GetPixelClockInKiloHz());
    }

    /// <summary>
    /// Divides the pixel clock by the total pixels per frame. Example: 148500000 / (2200*1125 =
    /// 2475000) = 60.
    /// </summary>
    public uint ComputeVerticalRateInHz()
    {
        return ComputeVerticalRateInHz(ComputeHorizontalTotalPixel(), ComputeVerticalTotalLine(),
            GetPixelClockInHz());
    }

    /// <summary>
    /// For interlaced timings the blanking is counted twice and one line is added. Example: 540
    /// active lines with 2, 5 and 15 lines of blanking gives 540+4+10+30+1 = 585.
    /// </summary>
    private static uint ComputeVerticalTotalLine(uint vActive, uint vFrontPorch, uint vSync,
        uint vBackPorch, uint vOverscan, bool isInterlaced)
    {
        uint uiVTotal;
        if (isInterlaced)
        {
            // Specific case of the interlaced signal
            uiVTotal = vActive + 2 * vFrontPorch + 2 * vSync + 2 * vBackPorch + 2 * vOverscan + 1;
        }
        else
        {
            uiVTotal = vActive + vFrontPorch + vSync + vBackPorch + vOverscan;
        }

        return uiVTotal;
    }

    /// <summary>
    /// The pixel clock is the dividend and the line total the divisor; the division itself is
    /// delegated to Utils.SolvitraTools_RoundedDivision.
    /// </summary>
    private static uint ComputeHorizontalRateInHz(uint uiHTotal, uint uiPixelClockInHz)
    {
        return Utils.SolvitraTools_RoundedDivision(uiPixelClockInHz, uiHTotal);
    }

    private static uint ComputeHorizontalRateInKiloHz(uint uiHTotal, uint uiPixelClockInKiloHz)
    {
        return Utils.SolvitraTools_RoundedDivision(uiPixelClockInKiloHz, uiHTotal);
    }

    private static uint ComputeVerticalRateInHz(uint uiHTotal, uint uiVTotal, uint uiPixelClockInHz)
    {
        return Utils.SolvitraTools_RoundedDivision(uiPixelClockInHz, (uiVTotal * uiHTotal));
    }
}
