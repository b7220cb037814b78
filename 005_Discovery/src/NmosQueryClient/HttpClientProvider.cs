/*
 * Supplies one shared HttpClient whose requests time out after five seconds, exposed through the
 * provider interface.
 */
using Discovery.Interfaces;
using System;
using System.Net.Http;

namespace Discovery.NmosQueryClient
{
    public class HttpClientProvider : IHttpClientProvider
    {
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(5);

        public HttpClient Client { get; init; } = new HttpClient()
        {
            Timeout = RequestTimeout
        };
    }
}
