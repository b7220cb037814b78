/*
 * Checks that the private API client, when the transmitter answers a heartbeat with a JSON error
 * body, throws an ApiException typed with ErrorResponseStatus. That exception must carry both the
 * HTTP status and the parsed error cause, and the test also checks the method and URL of the
 * request sent.
 */
using System.Net;
using System.Text;
using PrivateService.Clients;
using Xunit;
using ErrorResponseStatus = PrivateService.Controllers.ErrorResponseStatus;

namespace PrivateService.Tests
{
    /// <summary>
    /// The receiver's keep-alive tells a lost connection from a timeout by the error the client
    /// throws for the transmitter's error answer.
    /// </summary>
    public class PrivateApiClientTests
    {
        [Fact]
        public async Task Heartbeat_ErrorAnswer_ThrowsItsStatusAndErrorCause()
        {
            HttpRequestMessage? sent = null;
            var answer = new HttpResponseMessage(HttpStatusCode.NotFound)
            {
                Content = new StringContent("{\"errorCause\":\"NotFound\",\"errorLocation\":\"Local\",\"message\":\"No such connection.\"}", Encoding.UTF8, "application/json"),
            };
            // The stub handler records the outgoing request and returns the canned 404, so the
            // test uses no network.
            var client = new Client(new HttpClient(new AnswerHandler(request => { sent = request; return answer; }))) { BaseUrl = "https://transmitter/private" };

            var error = await Assert.ThrowsAsync<ApiException<ErrorResponseStatus>>(
                () => client.PulseConnectionHeartbeatAsync("token 1", new ConnectionContract { KeepAliveToken = "k" }));

            Assert.Equal(HttpMethod.Post, sent!.Method);
            // BaseUrl and v1/connection/{token} are joined, and the space in the token is escaped
            // as %20.
            Assert.Equal("https://transmitter/private/v1/connection/token%201", sent.RequestUri!.AbsoluteUri);
            Assert.Equal(404, error.StatusCode);
            Assert.Equal(PrivateService.Controllers.ErrorCause.NotFound, error.Result.ErrorCause);
        }

        /// <summary>
        /// Each SendAsync call hands the request to the delegate and returns its answer as an
        /// already completed task, without looking at the cancellation token.
        /// </summary>
        private sealed class AnswerHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                Task.FromResult(answer(request));
        }
    }
}
