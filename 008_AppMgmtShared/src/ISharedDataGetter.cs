using System.Diagnostics.CodeAnalysis;

namespace AppMgmtShared
{
    /// <summary>
    /// Expose an interface to get shared data.
    /// </summary>
    public interface ISharedDataGetter
    {
        /// <summary>
        /// Try to get the shared data.
        /// </summary>
        /// <param name="sharedData">The shared data.</param>
        /// <returns><c>true</c> if shared data is available, <c>false</c> otherwise.</returns>
        bool TryGetSharedData([NotNullWhen(true)] out SharedData? sharedData);
    }
}
