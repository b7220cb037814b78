using System.Reflection;
using System.Runtime.CompilerServices;
using FrameworkExt;
using SignalR.Attributes;
using SignalR.Events;

namespace SignalR.Connection
{
    /// <summary>
    /// One change of the clients' data store: the key of the value and what happened to it.
    /// </summary>
    public record DatastoreUpdate(DataOperation Operation, string Key, object? Value);

    /// <summary>
    /// Turns a data event into the update the hubs send to their clients.
    /// </summary>
    public class SignalRDtoProvider
    {
        /// <summary>
        /// A (key, value) payload is sent under its key; any other payload under the
        /// SignalRPublicName of its type. Null when the payload has neither: nothing is sent.
        /// </summary>
        public DatastoreUpdate? GetDatastoreUpdateDTO(EventArgs<(DataOperation, object)> args)
        {
            var (operation, payload) = args.Value;
            if (payload is ITuple { Length: 2 } keyed && keyed[0] is string key)
            {
                return new DatastoreUpdate(operation, key, keyed[1]);
            }
            var name = payload?.GetType().GetCustomAttribute<SignalRPublicNameAttribute>()?.Name;
            return name == null ? null : new DatastoreUpdate(operation, name, payload);
        }
    }
}
