/*
 * An error status that both constructors mark with the Remote location: the parameterless one
 * assigns it directly, the other passes Remote to the base constructor along with the remaining
 * details.
 */
using System.Collections.Generic;

namespace AppService.Controllers;

public class RemoteErrorResponseStatus : ErrorResponseStatus
{
    public RemoteErrorResponseStatus()
    {
        ErrorLocation = ErrorLocation.Remote;
    }
    
    public RemoteErrorResponseStatus(IDictionary<string, object?> additionalProperties, ErrorCause errorCause,
        string? exceptionType, string? message) :
        base(additionalProperties, errorCause, ErrorLocation.Remote, exceptionType, message)
    {
    }
}
