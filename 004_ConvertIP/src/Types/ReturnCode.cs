/*
 * Call results with OK as 0, and every non-zero value is a Fail variant.
 */
namespace ConvertIP.Types
{
    public enum ReturnCode
    {
        OK = 0,
        Fail = 1,
        FailStreamEnabled = 2,
        FailNoSignal = 3,
        FailTimeout = 4,
    }
}
