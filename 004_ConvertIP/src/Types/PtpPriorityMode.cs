/*
 * PTP priority choice, Automatic 1 or Custom 2; 0 matches neither.
 */
namespace ConvertIP.Types
{
    public enum PtpPriorityMode
    {
        Automatic = 1,
        Custom = 2
    }
}
