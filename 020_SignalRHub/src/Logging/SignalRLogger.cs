using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SignalRHub.Logging
{
    /// <summary>
    /// Represents a logger that uses SignalR to send log messages to a hub.
    /// </summary>
    public class SignalRLogger : ILogger
    {
        /// <summary>
        /// The provider is kept instead of the hub context because the logger may be created before
        /// SignalR services can be resolved.
        /// </summary>
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Cached after the first successful resolve; a null result is retried on each later call.
        /// </summary>
        private IHubContext<VitalSignsHub>? hubContext;


        /// <summary>
        /// Gets the hub context for the VitalSignsHub.
        /// </summary>
        private IHubContext<VitalSignsHub>? HubContext => this.hubContext ??= this.serviceProvider.GetService<IHubContext<VitalSignsHub>>();


        /// <summary>
        /// Initializes a new instance of the <see cref="SignalRLogger" /> class.
        /// </summary>
        /// <param name="serviceProvider">A service provider to get services handled by dependency injection.</param>
        public SignalRLogger(IServiceProvider serviceProvider) {
            // The hub context is not resolved here; resolving it during logger construction could
            // recurse through logging set-up.
            this.serviceProvider = serviceProvider;
        }


        /// <summary>
        /// Begins a logical operation scope. Scopes are not supported, so no scope is returned.
        /// </summary>
        /// <param name="state">Indicates the state.</param>
        /// <remarks>It represents the structured logging of an object.</remarks>
        public IDisposable? BeginScope<TState>(TState state) => null;


        /// <summary>
        /// Checks if the given log level is enabled.
        /// </summary>
        /// <param name="logLevel">When there is a log message with a severity equal to or higher than the severity of the given log level then the message will be logged.</param>
        /// <returns>True if the <paramref name="logLevel"/> is Debug or higher, otherwise, false.</returns>
        public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Debug;


        /// <summary>
        /// Logs a message with the specified log level.
        /// </summary>
        /// <param name="logLevel">When there is a log message with a severity equal to or higher than the severity of the given log level then the message will be logged.</param>
        /// <param name="eventId">The specific identifier of the log entry or exceptions.</param>
        /// <param name="state">The state.</param>
        /// <param name="exception">Exception that may have occurred while executing the corresponding process.</param>
        /// <param name="formatter">Function used to format log entries and transform them into a string.</param>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            // If there is an existing connection to the VitalSigns SignalR hub...)
            if (this.HubContext is IHubContext<VitalSignsHub> hubContext && this.IsEnabled(logLevel))
            {
                // Crear la información para el log
                var logInfo = new
                {
                    Timestamp = DateTime.Now,
                    LogLevel = (int)logLevel,
                    Message = $"[{logLevel}] {formatter(state, exception)}"
                };
                // Broadcast to every client of the vital-signs hub on the "log" method; the send
                // is not awaited, so logging never blocks, and failures are not observed.
                hubContext.Clients.All.SendAsync("log", logInfo);
            }
        }
    }


    /// <summary>
    /// Proveedor de SignalRLogger. Utiliza el proveedor de servicios para obtener el hub context.
    /// </summary>
    public class SignalRLoggerProvider : ILoggerProvider
    {
        /// <summary>
        /// Passed to each logger so it can resolve the hub context lazily.
        /// </summary>
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// One logger is shared by all categories, so the category name is never used and messages
        /// carry no category.
        /// </summary>
        private SignalRLogger? logger;


        /// <summary>
        /// Initializes a new instance of the <see cref="SignalRLoggerProvider" /> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        public SignalRLoggerProvider(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }


        /// <summary>
        /// Creates a new instance of the SignalRLogger class.
        /// </summary>
        /// <param name="categoryName">It is used as a formatter for log entries.</param>
        /// <returns>A new instance of a SignalR Logger, if not created before.</returns>
        public ILogger CreateLogger(string categoryName)
        {
            // The null-coalescing assignment is not synchronized; concurrent first calls may build
            // two loggers, and the last one is kept.
            return this.logger ??= new SignalRLogger(this.serviceProvider);
        }


        /// <summary>
        /// Dispose the SignalRLoggerProvider.
        /// </summary>
        public void Dispose()
        {
            // Nothing is held that needs releasing; the loggers keep no disposable resources of
            // their own.
            GC.SuppressFinalize(this);
        }
    }
}
