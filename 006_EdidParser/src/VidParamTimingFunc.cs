/*
 * Identifies which standard timing family a given timing belongs to, and fetches a timing of a
 * requested family. FindVideoFamilyType builds candidates for the same width, height and vertical
 * rate from DMT, CVT, reduced-blanking CVT, GTF, CEA and SMPTE, in that order. Each candidate is
 * written into one scratch object and compared with the input through the tolerant equality
 * operator, and the first hit fixes the family. GetTiming sends a single family request to the
 * matching source with index 0. The thin wrappers adapt the argument lists for each source.
 */
namespace EdidParser;

internal class VidParamTimingFunc
{
    /// <summary>
    /// Returns Custom when no candidate matches. Because equality requires identical runtime types,
    /// a match is only possible when vidParam is itself a VidParamTimingGeneric.
    /// </summary>
    public static VidParamTiming.EVidParamType FindVideoFamilyType<TVidParamSpecific>(TVidParamSpecific vidParam)
        where TVidParamSpecific : VidParamTiming
    {
        var result = VidParamTiming.EVidParamType.Custom;
        var found = false;

        var width = vidParam.GetHorizontalActive();
        var height = vidParam.GetVerticalActive();
        var vRateInHz = vidParam.GetVerticalRateInHz();
        // Each source fills tmpVidParam with its candidate, which is then compared with vidParam.
        VidParamTiming tmpVidParam = new VidParamTimingGeneric();

        uint dmtMode = 0;
        bool foundDmt;
        // The index walks through every DMT entry that passes the filters. The loop stops when the
        // source reports no entry at that index or when a match is found.
        do
        {
            foundDmt = GetDmtTiming(dmtMode, tmpVidParam, width, height, vRateInHz);
            if (foundDmt && vidParam == tmpVidParam)
            {
                result = tmpVidParam.GetVideoFamilyType();
                found = true;
            }

            dmtMode++;
        } while (foundDmt && !found);

        // The family reported is the tag the generator wrote into tmpVidParam, not a value chosen
        // by this branch.
        if (!found && ComputeCvt(width, height, vRateInHz, false, tmpVidParam) && vidParam == tmpVidParam)
        {
            result = tmpVidParam.GetVideoFamilyType();
            found = true;
        }

        if (!found && ComputeCvt(width, height, vRateInHz, true, tmpVidParam) && vidParam == tmpVidParam)
        {
            result = tmpVidParam.GetVideoFamilyType();
            found = true;
        }

        if (!found && ComputeGft(width, height, vRateInHz, tmpVidParam) && vidParam == tmpVidParam)
        {
            result = tmpVidParam.GetVideoFamilyType();
            found = true;
        }

        if (!found)
        {
            uint cevMode = 0;
            bool foundCeavMode;

            // Uses the same index walk as the DMT loop, over the CEA source.
            do
            {
                foundCeavMode = GetCeaTiming(cevMode, tmpVidParam, width, height, vRateInHz);
                if (foundCeavMode && vidParam == tmpVidParam)
                {
                    result = tmpVidParam.GetVideoFamilyType();
                    found = true;
                }

                cevMode++;
            } while (foundCeavMode && !found);
        }

        if (!found)
        {
            uint smpteMode = 0;
            bool foundSmpteMode;

            // SMPTE is tried last, so a timing that an earlier family also produces is reported as
            // that earlier family.
            do
            {
                foundSmpteMode = GetSmpteTiming(smpteMode, tmpVidParam, width, height, vRateInHz);
                if (foundSmpteMode && vidParam == tmpVidParam)
                {
                    result = tmpVidParam.GetVideoFamilyType();
                    found = true;
                }

                smpteMode++;
            } while (foundSmpteMode && !found);
        }

        return result;
    }

    public static bool ComputeCvt(uint width, uint height, uint refreshRate, bool reduceBlanking,
        VidParamTiming? vidParam)
    {
        return VidParamCvt.GetVidParam(width, height, refreshRate, reduceBlanking, vidParam);
    }

    public static bool ComputeGft(uint width, uint height, uint refreshRate, VidParamTiming? vidParam)
    {
        return VidParamGtf.GetVidParam(width, height, refreshRate, vidParam);
    }

    public static bool GetCeaTiming(uint index, VidParamTiming? vidParam,
        uint w = 0, uint height = 0, uint vRateInHz = 0)
    {
        return VidParamCea.GetVidParam(index, vidParam, w, height, vRateInHz, VidParamCea.EScanType.Invalid);
    }

    public static bool GetDmtTiming(uint index, VidParamTiming? vidParam,
        uint width = 0, uint height = 0, uint vRateInHz = 0)
    {
        return VidParamDmt.GetVidParam(index, vidParam, width, height, vRateInHz,
            VidParamDmt.EModeListType.AllMode);
    }


    public static bool GetSmpteTiming(uint index, VidParamTiming? vidParam,
        uint width = 0, uint height = 0, uint vRateInHz = 0)
    {
        // VidParamSmpte.GetVidParam checks for null itself, so a null vidParam turns this call
        // into a pure existence test.
        return VidParamSmpte.GetVidParam(index, vidParam!, width, height, vRateInHz);
    }

    /// <summary>
    /// Index 0 selects the first entry that passes the filters. Custom returns true without writing
    /// vidParam, while Ddc, NotValid and any unlisted code return false.
    /// </summary>
    public static bool GetTiming(uint width, uint height, uint vRateInHz,
        VidParamTiming.EVidParamType vidParamType, VidParamTiming? vidParam)
    {
        switch (vidParamType)
        {
            case VidParamTiming.EVidParamType.Dmt:
                if (!VidParamDmt.GetVidParam(0, vidParam, width, height, vRateInHz,
                        VidParamDmt.EModeListType.NormalMode))
                    return false;
                break;

            case VidParamTiming.EVidParamType.DmtRb:
                if (!VidParamDmt.GetVidParam(0, vidParam, width, height, vRateInHz,
                        VidParamDmt.EModeListType.RbMode))
                    return false;
                break;

            case VidParamTiming.EVidParamType.Cvt:
                if (!ComputeCvt(width, height, vRateInHz, false, vidParam))
                    return false;
                break;

            case VidParamTiming.EVidParamType.CvtRb:
                if (!ComputeCvt(width, height, vRateInHz, true, vidParam))
                    return false;
                break;

            case VidParamTiming.EVidParamType.Gtf:
                if (!ComputeGft(width, height, vRateInHz, vidParam))
                    return false;
                break;


            case VidParamTiming.EVidParamType.Cea:
                if (!GetCeaTiming(0, vidParam, width, height, vRateInHz))
                    return false;
                break;

            case VidParamTiming.EVidParamType.Smpte:
                if (!GetSmpteTiming(0, vidParam, width, height, vRateInHz))
                    return false;
                break;

            case VidParamTiming.EVidParamType.Ddc:
            case VidParamTiming.EVidParamType.NotValid:
            default:
                return false;

            case VidParamTiming.EVidParamType.Custom:
                break;
        }

        return true;
    }
}
