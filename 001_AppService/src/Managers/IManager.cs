using SignalR.Events;

namespace AppService.Managers;

/// <summary>
///     Defines the interface for Internal Manager classes that use the SignalR events server.
/// </summary>
/// <remarks>
///     Inheriting this interface define an interface requirements that the class to initialize all required services and
///     start the event source server.
/// </remarks>
/// <typeparam name="TReturn"> The return type for the task that initializes the manager's services. </typeparam>
public interface IManager<TReturn> : IInternalDataEventSource
{
    /// <summary>
    ///     Initialize all services and kick off events server.
    /// </summary>
    /// <returns>Task with return code signifying success or failure</returns>
    Task<TReturn> InitializeManagerAsync();
}
