using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using FrameworkExt;

namespace AppService.Managers
{
    /// <UseCase> It is an object that is being used as a generic class
    /// to be used for managers that need to have the thread synchronized
    /// e.g. instead of using ManagerUpdateController, unless there is a need to wait
    /// for reply and return it - e.g. updating values to server   
    /// </UseCase>
    /// <typeparam name="TTypeEvent"> The type of the event used for establishing the link between the controler and the GUI</typeparam>
    /// <typeparam name="TReturn">It is a type od return that anticipate to deliver TaskCompletionSource - it can be async or not async</typeparam>
    public abstract class ManagerSyncBase<TTypeEvent, TReturn> : IManager<TReturn>, IInternalDataEventSource
                                                                            where TTypeEvent : class
    {
        #region Events Handling

        /// <summary>
        /// Serialises add and remove of Changed so concurrent subscribers don't lose each other's
        /// handlers.
        /// </summary>
        private readonly object eventLock = new();

        private event EventHandler<EventArgs> ChangedInternal;

        public event EventHandler<EventArgs> Changed
        {
            add
            {
                lock (eventLock)
                {
                    ChangedInternal += value;
                    // The braces are escaped, so the template holds literal placeholder names
                    // filled by position from the four arguments.
                    Logger.LogDebug($"{{this.ControllerTag}} {{this.GetType().Name}}.Changed += {{value.Target}}.{{value.Method.Name}}", ManagerTag, GetType().Name, value.Target?.ToString(), value.Method.Name);
                }
            }
            remove
            {
                lock (eventLock)
                {
                    ChangedInternal -= value;
                    Logger.LogDebug($"{{this.ControllerTag}} {{this.GetType().Name}}.Changed -= {{value.Target}}.{{value.Method.Name}}", ManagerTag, GetType().Name, value.Target?.ToString(), value.Method.Name);
                }
            }
        }

        /// <summary>
        /// Raised without a lock, unlike Changed.
        /// </summary>
        public event EventHandler<EventArgs<(DataOperation, object)>> InternalDataChanged;

        #endregion

        #region Private fields
        protected const string InitializationString = "First event for observers";

        #endregion


        protected object SyncLock { get; } = new();
        protected bool InitDone { get; set; } = false;

        protected abstract string ManagerTag { get; }

        #region Constructors

        protected ManagerSyncBase(ILoggerFactory loggerFactory)
        {
            // The logger is created before InitBaseObject runs, so overrides may log; the override
            // runs before the derived constructor body, so it must not rely on derived fields.
            Logger = loggerFactory.CreateLogger(GetType());
            BaseObject = InitBaseObject();
        }
        #endregion

        #region Protected abstract methods

        public abstract Task<TReturn> InitializeManagerAsync();

        protected abstract TTypeEvent InitBaseObject();

        protected void SignalInternalDataChanged(object sender, DataOperation operation, object value, object oldValue, string keyOverride)
        {
            // Wraps both values with the key so listeners receive the key with the value; the
            // change check then compares the tuples.
            SignalInternalDataChanged(sender, operation, new ValueTuple<string, object>(keyOverride, value), new ValueTuple<string, object>(keyOverride, oldValue));
        }

        /// <summary>
        /// Nothing is raised when value equals oldValue or when nothing non-null remains to report.
        /// Example: value null and oldValue 5 sends 5; value 3 and oldValue 3 sends nothing.
        /// </summary>
        protected void SignalInternalDataChanged(object sender, DataOperation operation, object value, object oldValue = null)
        {
            if (value == null || !value.Equals(oldValue))
            {
                var validValue = value ?? oldValue;
                if (value is ValueTuple<string, object> tuple)
                {
                    // A keyed tuple with a null value reports oldValue, which may be an unkeyed
                    // value or a keyed tuple.
                    validValue = tuple.Item2 is null ? oldValue : value;
                }
                if (validValue != null)
                {
                    InternalDataChanged?.Invoke(sender, new EventArgs<(DataOperation operation, object value)>((operation, validValue)));
                }
            }
        }

        protected void SignalBaseChanges(TTypeEvent typeEvent)
        {
            // Values that are already EventArgs are passed as they are.
            if (typeEvent is EventArgs e)
            {
                ChangedInternal?.Invoke(this, e);
            }
            else if (typeEvent is null || ReferenceEquals(typeEvent, BaseObject))
            {
                // BaseObject is refused so the shared base instance is never handed to listeners.
                throw new InvalidOperationException("Condition not met to signal the event: it's null, it's not an EventArgs type or you are trying to send the BaseObject directly.");
            }
            else
            {
                ChangedInternal?.Invoke(this, new EventArgs<TTypeEvent>(typeEvent));
            }
        }
        #endregion

        #region Properties and fields

        protected TTypeEvent BaseObject
        {
            get;
            set;
        }

        protected ILogger Logger { get; private set; }
        #endregion

        #region Logging

        /// <summary>
        /// Writes a warning with a message template and its arguments.
        /// </summary>
        protected void LogWarning(string message, params object[] args) => Logger.LogWarning(message, args);

        /// <summary>
        /// Writes an information message with a message template and its arguments.
        /// </summary>
        protected void LogInformation(string message, params object[] args) => Logger.LogInformation(message, args);

        /// <summary>
        /// Writes an error with a message template and its arguments.
        /// </summary>
        protected void LogError(string message, params object[] args) => Logger.LogError(message, args);
        #endregion
    }
}
