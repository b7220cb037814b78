using System.Net.Http;

namespace Discovery.Interfaces
{
    /// <summary>
    /// Provides a shared HTTP client
    /// </summary>
    public interface IHttpClientProvider
    {
        /// <summary>
        /// One shared client is handed out so callers do not each create their own HttpClient.
        /// </summary>
        HttpClient Client { get; }
    }
}
