using System.Text.Json.Serialization;

namespace LocalService.Controllers
{
    /// <summary>
    /// Error body of the local API: the HTTP status code as a string and a message.
    /// </summary>
    public class ErrorResponseStatus
    {
        [JsonPropertyName("code")]
        public string Code { get; init; }

        [JsonPropertyName("message")]
        public string Message { get; init; }
    }
}
