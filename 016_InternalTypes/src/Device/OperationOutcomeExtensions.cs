/*
 * Classifies operation outcomes, with helpers to test a remote flag and to strip the high bit from
 * a code.
 */
namespace InternalTypes.Device
{
    public static class OperationOutcomeExtensions
    {

        public static bool IsSuccess(this OperationOutcome error)
        {
            // After bit 31 is cleared, codes 1 through 64 count as success, while 0 and 65 fail.
            return ((uint)error & int.MaxValue) <= 64 && 
                   ((uint)error & int.MaxValue) != 0;
        }

        public static bool IsFailure(this OperationOutcome error) => !error.IsSuccess();

        public static bool IsRemote(this OperationOutcome error) => error.HasFlag(OperationOutcome.RemoteError);

        public static OperationOutcome ExtractOperationOutcome(this OperationOutcome error) => error & (OperationOutcome)int.MaxValue;
        
    }
}
