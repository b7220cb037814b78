namespace AuthClient
{
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Http;

    /// <summary>
    /// Defines requests to the service which provides auth functionality
    /// </summary>
    public interface IAuthRequestsProvider
    {
        /// <summary>
        /// Gets version of Auth Service
        /// </summary>
        /// <param name="request">Incoming request.</param>
        /// <param name="token">Cancelation token</param>
        /// <returns>Auth Service version</returns>
        Task<string> GetAuthServiceVersion(HttpRequest request, CancellationToken token = default);

        /// <summary>
        /// Gets user profile asynchronously.
        /// </summary>
        /// <param name="request">Incoming request.</param>
        /// <param name="token">Cancel token.</param>
        /// <returns>A task result which provides information about the user in form of a <see cref="GenericUserProfile"/> type.</returns>
        Task<GenericUserProfile?> GetSelfUserProfileAsync(HttpRequest request, CancellationToken token = default);
    }
}
