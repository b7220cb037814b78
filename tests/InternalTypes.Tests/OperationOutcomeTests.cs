/*
 * Checks the outcome extension methods: which codes count as success, and that the RemoteError bit
 * is recognised and stripped without changing success or failure.
 */
using InternalTypes.Device;
using Xunit;

namespace InternalTypes.Tests;

public class OperationOutcomeTests
{
    [Fact]
    public void IsSuccess_HoldsForCodesOneToLastSuccess_WithOrWithoutTheRemoteBit()
    {
        var remoteNoChange = OperationOutcome.NoChange | OperationOutcome.RemoteError;

        Assert.True(OperationOutcome.Success.IsSuccess());
        Assert.True(OperationOutcome.LastSuccess.IsSuccess());
        Assert.True(OperationOutcome.AlreadyDone.IsSuccess());
        Assert.True(remoteNoChange.IsSuccess());
        Assert.True(remoteNoChange.IsRemote());
        // ExtractOperationOutcome removes the RemoteError bit and returns the plain code.
        Assert.Equal(OperationOutcome.NoChange, remoteNoChange.ExtractOperationOutcome());

        Assert.False(OperationOutcome.None.IsSuccess());
        Assert.False(OperationOutcome.MalformedBody.IsSuccess());
        Assert.True((OperationOutcome.FailureTechnical | OperationOutcome.RemoteError).IsFailure());
    }
}
