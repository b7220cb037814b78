/*
 * Error response body tagged with ErrorLocation.Local: the parameterless constructor sets it after
 * the base runs, and the full constructor passes Local to the base instead of taking a location
 * from the caller.
 */
using System.Collections.Generic;
using AppService.Controllers;
using LocalService.Controllers;

namespace AppService.Controllers
{
    public class LocalErrorResponseStatus : ErrorResponseStatus
    {
        public LocalErrorResponseStatus()
        {
            this.ErrorLocation = ErrorLocation.Local;
        }

        public LocalErrorResponseStatus(IDictionary<string, object> additionalProperties, ErrorCause errorCause, string exceptionType, string message)
            : base(additionalProperties, errorCause, ErrorLocation.Local, exceptionType, message)
        {
        }
    }
}
