namespace AuthLocalClient
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines requests for the local auth service
    /// </summary>
    public interface IAuthLocalRequestsProvider
    {
        /// <summary>
        /// Determines if any OSD user is connected to Auth
        /// </summary>
        /// <param name="token">Cancelation token.</param>
        /// <returns>Does any otd user is connected being represented by <see cref="bool"/> value.</returns>
        Task<bool> AnyOsdUserConnectedAsync(CancellationToken token = default);
    }
}
