// Client of a transmitter's private API (PrivateService.Controllers.PrivateControllerBase, routes
// under BaseUrl = https://<transmitter>/private), in the style of an NSwag-generated client. Bodies
// are the contracts of Contracts.cs; an error status with an ErrorResponseStatus body throws
// ApiException<ErrorResponseStatus>, any other unexpected status ApiException.
namespace PrivateService.Clients
{
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Text.Json;
    using ErrorResponseStatus = PrivateService.Controllers.ErrorResponseStatus;

    public class Client
    {
        /// <summary>
        /// Shared by every instance; the Web defaults give camelCase property names and
        /// case-insensitive reading, and the added converter factory handles enums for both request
        /// and response bodies.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web) { Converters = { new JsonExt.JsonStringEnumConverterFactory() } };
        /// <summary>
        /// Supplied by the caller and never disposed here, so its lifetime and any default headers
        /// stay with the owner.
        /// </summary>
        private readonly HttpClient httpClient;

        public Client(HttpClient httpClient) => this.httpClient = httpClient;

        public string BaseUrl { get; set; } = string.Empty;

        /// <summary>POST v1/connection: asks the transmitter for the streams of a connection.</summary>
        public Task<ConnectionGrant> RequestConnectionAsync(ConnectionRequest body, CancellationToken cancellationToken = default)
            => SendAsync<ConnectionGrant>(HttpMethod.Post, "v1/connection", body, cancellationToken);

        /// <summary>POST v1/connection/{connectionToken}: the heartbeat of an established connection.</summary>
        public Task<ConnectionKeepAliveStatus> PulseConnectionHeartbeatAsync(string connectionToken, ConnectionContract body, CancellationToken cancellationToken = default)
            => SendAsync<ConnectionKeepAliveStatus>(HttpMethod.Post, "v1/connection/" + Uri.EscapeDataString(connectionToken), body, cancellationToken);

        /// <summary>DELETE v1/connection/{connectionToken}: ends the connection.</summary>
        public Task DisconnectAsync(string connectionToken, ConnectionContract body, CancellationToken cancellationToken = default)
            => SendAsync<object>(HttpMethod.Delete, "v1/connection/" + Uri.EscapeDataString(connectionToken), body, cancellationToken);

        /// <summary>
        /// Builds the request, reads the whole response body as text, then chooses the outcome from
        /// the status code, so every exception can carry the raw body.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpMethod method, string path, object body, CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(method, BaseUrl.TrimEnd('/') + "/" + path)
            {
                Content = JsonContent.Create(body, body.GetType(), options: JsonOptions),
            };
            using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var status = (int)response.StatusCode;
            // Read before the status check because both the success path and the error paths need
            // the text.
            var text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
                return status == 204 || typeof(T) == typeof(object) ? default! : Deserialize<T>(text, status);
            if (status >= 400)
            {
                // If this body cannot be parsed, Deserialize throws a plain ApiException instead
                // of the typed one; a body of JSON null leaves error null and the fallback
                // message.
                var error = Deserialize<ErrorResponseStatus>(text, status);
                throw new ApiException<ErrorResponseStatus>(error?.Message ?? "The HTTP status code of the response was not expected (" + status + ").", status, text, error!);
            }
            // Reached for non-success codes below 400, for example 304.
            throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, text, null);
        }

        private static T Deserialize<T>(string text, int status)
        {
            try
            {
                // A body of "null" yields null despite the operator; an empty body throws
                // JsonException and so ends in the catch below.
                return JsonSerializer.Deserialize<T>(text, JsonOptions)!;
            }
            catch (JsonException exception)
            {
                // For example a 200 with an empty body to RequestConnectionAsync ends here,
                // keeping the status and text.
                throw new ApiException("Could not deserialize the response body.", status, text, exception);
            }
        }
    }

    public class ApiException : Exception
    {
        public ApiException(string message, int statusCode, string response, Exception? innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + response, innerException)
        {
            StatusCode = statusCode;
            Response = response;
        }

        public int StatusCode { get; }

        public string Response { get; }
    }

    public class ApiException<TResult> : ApiException
    {
        public ApiException(string message, int statusCode, string response, TResult result)
            : base(message, statusCode, response, null) => Result = result;

        public TResult Result { get; }
    }
}

namespace PrivateService.Clients
{
    /// <summary>
    /// The client's form of the USB key material: the private API's own, so the receiver sends what
    /// the transmitter's controller reads.
    /// </summary>
    public class UsbEncryptionData : PrivateService.Controllers.UsbEncryptionData
    {
    }
}
