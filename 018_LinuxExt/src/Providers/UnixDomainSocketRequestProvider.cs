using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LinuxExt.Providers;

/// <summary>
/// Provides communication capabilities with Unix domain socket-based HTTP services.
/// </summary>
public class UnixDomainSocketRequestProvider
{
    /// <summary>
    /// Constructs a request provider with a valid socketPath to an HTTP service.
    /// </summary>
    /// <param name="logger">Instance to the ILogger</param>
    /// <param name="socketPath">socketPath used to communicate with the HTTP service.</param>
    public UnixDomainSocketRequestProvider(ILogger<UnixDomainSocketRequestProvider> logger, string socketPath)
    {
        this.logger = logger;
        this.socketPath = socketPath;

        // Every connection is redirected to the Unix socket by the callback, so the host in the
        // request URI is never resolved; the proxy is disabled so requests are never sent
        // elsewhere.
        var handler = new SocketsHttpHandler()
        {
            ConnectCallback = this.ConnectCallbackAsync,
            UseProxy = false,
            Proxy = null
        };

        // One client per instance reuses pooled socket connections across requests.
        this.httpClient = new HttpClient(handler);
    }

    /// <summary>
    /// Sends a request to the unix domain socket endpoint and deserializes the result into an object of type T.
    /// </summary>
    /// <typeparam name="T">A type of the object that the result will be deserialized to.</typeparam>
    /// <param name="method">A http method instance: GET/PUT/POST/DELETE</param>
    /// <param name="path">Endpoint path under the http base url</param>
    /// <param name="query">Endpoint request query</param>
    /// <param name="headers">Endpoint request http headers</param>
    /// <param name="contentStream">Endpoint request http content to be sent within the request</param>
    /// <param name="token">Cancellation token, if the awaited task should be cancelled</param>
    /// <returns>An object of type T from the request result</returns>
    /// <exception cref="HttpRequestException">Thrown when a bad response code has been returned from the destination</exception>
    public async Task<T?> SendAsync<T>(HttpMethod method, string path, string query = "", IHeaderDictionary? headers = null, Stream? contentStream = null, CancellationToken token = default)
    {
        try
        {
            using var response = await this
                .SendAsync(method, path, query, headers, contentStream, token)
                .ConfigureAwait(false);

            if (response == null)
            {
                this.logger.LogError("Unexpected response object is null.");
                throw new HttpRequestException("Unexpected response object is null.", null, HttpStatusCode.InternalServerError);
            }

            if (!response.IsSuccessStatusCode)
            {
                // Non-success codes are surfaced as exceptions carrying the original status code.
                throw new HttpRequestException(response.ReasonPhrase, null, response.StatusCode);
            }

            await using var stream = await response.Content
                .ReadAsStreamAsync(token)
                .ConfigureAwait(false);

            var options = new JsonSerializerOptions();
            // Enum values in responses are expected as names rather than numbers.
            options.Converters.Add(new JsonStringEnumConverter());
            var content = await JsonSerializer.DeserializeAsync<T>(stream, options, token)
                .ConfigureAwait(false);

            if (content == null)
            {
                this.logger.LogError("Could not parse response.");
                // A JSON null body is treated as unparseable and reported as BadRequest.
                throw new HttpRequestException("Could not parse response.", null, HttpStatusCode.BadRequest);
            }

            return content;
        }
        catch (HttpRequestException e) when (e.InnerException is SocketException soEx)
        {
            this.logger.LogError("Service unavailable.");
            throw new HttpRequestException("Service unavailable", soEx, HttpStatusCode.ServiceUnavailable);
        }
    }

    /// <summary>
    /// Constructs a http request message from a provided pathname and http headers
    /// </summary>
    /// <param name="headers">Http headers with specific keys like Authorization, Accept and Content-Type</param>
    /// <param name="method">The type of http request method to construct the message for</param>
    /// <param name="uri">Uri path</param>
    /// <returns></returns>
    private static HttpRequestMessage CreateMessage(IHeaderDictionary headers, HttpMethod method, string uri)
    {
        ArgumentNullException.ThrowIfNull(headers, nameof(headers));

        var message = new HttpRequestMessage(method, uri);

        // Only Authorization and Accept are copied; every other incoming header is ignored, and
        // values that fail to parse are dropped silently.
        if (headers.TryGetValue("Authorization", out var authHeaderValue) &&
            AuthenticationHeaderValue.TryParse(authHeaderValue, out var authHeader))
        {
            message.Headers.Authorization = authHeader;
        }

        if (headers.TryGetValue("Accept", out var supportedTypes))
        {
            foreach (var supportedType in supportedTypes)
            {
                if (supportedType != null &&
                    MediaTypeWithQualityHeaderValue.TryParse(supportedType, out var acceptType))
                {
                    message.Headers.Accept.Add(acceptType);
                }
            }
        }

        return message;
    }

    /// <summary>
    /// Constructs and Sends a request asynchronously to a service listening on a unix domain socket
    /// </summary>
    /// <param name="method">The type of http request method to use</param>
    /// <param name="path">Service path</param>
    /// <param name="query">Service query</param>
    /// <param name="headers">Http headers</param>
    /// <param name="contentStream">Optional stream content to send within the body of the request</param>
    /// <param name="token">Cancellation token</param>
    /// <returns>The response received</returns>
    private async Task<HttpResponseMessage> SendAsync(HttpMethod method,
        string path,
        string query = "",
        IHeaderDictionary? headers = null,
        Stream? contentStream = null,
        CancellationToken token = default)
    {
        ArgumentNullException.ThrowIfNull(method, nameof(method));
        // Null or empty paths are refused before building a URI.
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentException($"'{nameof(path)}' cannot be null or empty.", nameof(path));
        }

        // Create the Uri to the endpoint with provided path and query
        var uri = new UriBuilder("http", "_")
        {
            Path = path,
            Query = query
        }.Uri;

        //  Construct the request message from method, headers and content stream
        using var message = headers == null ? new HttpRequestMessage(method,
            uri.ToString()) : CreateMessage(headers, method, uri.ToString());
        if (contentStream != null)
        {
            // The body stream is not disposed here and its content type is always set to JSON.
            message.Content = new StreamContent(contentStream);
            message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        }

        // Send the request asynchronously using the HTTP client
        return await this.httpClient
            .SendAsync(message, token)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Socket connect callback to be invoked when attempting to connect to a targeted socket stream.
    /// </summary>
    /// <param name="context">Connection context from SocketHttpHandler</param>
    /// <param name="token">Cancellation token</param>
    /// <returns>A network stream where the socket has connected to a targeted HTTP endpoint.</returns>
    private async ValueTask<Stream> ConnectCallbackAsync(SocketsHttpConnectionContext context,
        CancellationToken token)
    {
        // Create a unix domain socket endpoint with the provided socket path
        var endPoint = new UnixDomainSocketEndPoint(this.socketPath);
        Socket? socket = null;
        try
        {
            // Create and setup the socket for unix domain socket connection type
            socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.IP);

            // Await socket connection with the unix domain endpoint and returns a network stream
            await socket.ConnectAsync(endPoint, token).ConfigureAwait(false);
            // The stream owns the socket, so disposing the stream closes it.
            return new NetworkStream(socket, true);
        }
        catch
        {
            // Disposes a socket that failed to connect or was cancelled, so it is not leaked.
            socket?.Dispose();
            throw;
        }
    }

    private readonly string socketPath;
    private readonly HttpClient httpClient;
    private readonly ILogger logger;
}
