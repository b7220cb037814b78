/*
 * Hosts the management service as an ASP.NET Core web application. The static constructor sets up
 * crash handling, NLog and a Linux statistics logger before Main runs. Main registers singletons
 * and web services, builds the app, wires middleware, controllers and the SignalR hub, then
 * resolves a few services eagerly so their construction and start-up work finishes before the
 * server begins listening. On Linux the server listens only on a Unix domain socket; elsewhere it
 * uses HTTPS on localhost. Every start-up phase and the shutdown are timed, and any exception
 * reaching Main sets exit code -1 before logging is flushed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using AppClient;
using AppMgmtShared;
using AuthClient;
using AuthService.Client;
using JsonExt;
using LinuxExt;
using LinuxExt.FileOperation;
using LinuxExt.Info;
using LinuxExt.Interfaces;
using LinuxExt.Providers;
using LinuxExt.Tools;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MgmtService.Agreement;
using MgmtService.CriticalServices;
using MgmtService.FirmwareUpdate;
using MgmtService.Reboot;
using MgmtService.Versioning;
using NLog;
using NLog.Web;
using SignalR.Connection;
using SignalR.Events;
using SignalRHub;

namespace MgmtService
{
    public class Program
    {
        /// <summary>
        /// Evaluated once when the type initializes: the device configuration directory if it
        /// exists, otherwise a development folder under the working directory, so a directory
        /// created later is not picked up.
        /// </summary>
        public static readonly string ConfigDirectory = Directory.Exists("/rw/config/kvm/") ? "/rw/config/kvm/" :
                                                                                              Path.Combine(Directory.GetCurrentDirectory(), "windows-dev-config");

        private static readonly string WEBUIHOST = "http://localhost:4200";
        private static readonly string AllowSpecificOrigins = "_allowSpecific";

        /// <summary>
        /// Kestrel binds to this socket file on Linux; an existing file at this path is deleted
        /// before binding.
        /// </summary>
        private static readonly string UnixDomainSocketPipePath = "/var/lib/SolvitraMgmt/REST.sock";

        private static readonly NLog.ILogger Logger;

        /// <summary>
        /// Lives in a static field so it runs for the whole process, independent of the web host;
        /// it is disposed in Main's finally block.
        /// </summary>
        private static readonly LinuxStatisticsLogger LinuxStatisticsLogger;

        // This MUST be static to avoid being garbage collected!
        // https://stackoverflow.com/questions/6306418/timer-being-garbage-collected
        static Program()
        {
            // Registered before logging is configured, and the handler loads its own logger
            // instead of relying on the Logger field being set.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
            Logger = LogManager.Setup().LoadConfigurationFromFile("MgmtService.nlog.config", true).GetCurrentClassLogger();
            // Shares this logger with LogGetService so the timing of eager service resolution in
            // Main lands in the same log; it has to be set before Main makes those calls.
            InitProfilingExtensions.Logger = Logger;
            LinuxStatisticsLogger = new LinuxStatisticsLogger(Logger, TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(65));
        }

        public static void Main(string[] args)
        {
            // One stopwatch spans all of start-up; each phase's duration is the difference between
            // cumulative readings, e.g. builder setup ending at 120 ms and build at 300 ms logs
            // 180 ms for the build.
            Stopwatch stopwatch = Stopwatch.StartNew();
            Console.WriteLine("Launching MgmtService...");
            Logger.Info("[INIT] Launching MgmtService...");
            try
            {
                Logger.Info("[INIT] Initializing MgmtService builder...");

                WebApplicationBuilder builder = WebApplication.CreateBuilder(args);

                // Removes the default providers so that, together with UseNLog below, NLog is the
                // only logging output.
                builder.Logging.ClearProviders();
                builder.Services.AddOptions();
                builder.Services.AddSingleton<ILoggerFactory, LoggerFactory>();
                builder.Host.UseNLog();
                builder.Host.UseSystemd();
                builder.Services.AddSingleton<IDeviceLogsProvider, DeviceLogsProvider>();
                builder.Services.AddSingleton<IRebootProvider, RebootProvider>();
                builder.Services.AddSingleton<IConfigResetProvider, ConfigResetProvider>();
                builder.Services.AddSingleton<IStaticInfo, StaticInfo>();
                builder.Services.AddSingleton<ILinuxProcessControlProvider, LinuxProcessControlProvider>();
                builder.Services.AddSingleton<IFileSystemInformationProvider, FileSystemInformationProvider>();
                builder.Services.AddSingleton<IFileSystemOperationProvider, BasicFileSystemOperationProvider>();
                builder.Services.AddSingleton<IAuthRequestsProvider, AuthRequestsProvider>();

                builder.Services.AddSingleton<IAppRequestsProvider, AppRequestsProvider>();
                builder.Services.AddSingleton<ILinuxHostnameProvider, LinuxHostnameProvider>();

                // Built through a factory because SharedDataProvider also needs the configuration
                // directory string, which the container cannot supply; its logger comes from the
                // registered ILoggerFactory.
                builder.Services.AddSingleton<ISharedDataGetter>( provider => new SharedDataProvider( provider.GetRequiredService<ILoggerFactory>().CreateLogger<SharedDataProvider>(), ConfigDirectory ) );

                builder.Services.AddSingleton<IFirmwareUpdate, FirmwareUpdate.FirmwareUpdate>();
                builder.Services.AddSingleton<VersionFileProvider>();
                builder.Services.AddSingleton<SystemdWatchdogHandler>();
                builder.Services.AddSingleton<IRebootManager, RebootManager>();
                builder.Services.AddSingleton<IAgreementManager, AgreementManager>();
                builder.Services.AddSingleton<ICriticalServicesStartProvider, CriticalServicesStartProvider>();

                // Expose events using interfaces only
                builder.Services.AddSingleton<IPublicDataEventSource>(provider => provider.GetRequiredService<IFirmwareUpdate>());

                builder.Services.AddControllers();
                builder.Services.AddEndpointsApiExplorer();

                builder.Services.AddSingleton<SignalRDtoProvider>();
                builder.Services.AddSingleton<ISignalRConnectionsTracker, SignalRConnectionsTracker>();

                // Detailed errors make hub exceptions visible to clients, and the converter sends
                // enums in SignalR payloads as their names instead of numbers.
                builder.Services.AddSignalR(o => o.EnableDetailedErrors = true)
                                .AddNewtonsoftJsonProtocol(options => options.PayloadSerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter()));

                builder.Services.AddSwaggerGen();
                builder.Services.AddHttpLogging(_ => { });
                
                // The endpoint depends on the platform: a Unix domain socket on Linux, an HTTPS
                // loopback port everywhere else.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    // Binding a Unix socket fails while a file already exists at its path, so a
                    // socket file left from an earlier run is removed first.
                    if (File.Exists(UnixDomainSocketPipePath))
                    {
                        Console.WriteLine("UNIX pipe {0} already exists, deleting it.", UnixDomainSocketPipePath);
                        File.Delete(UnixDomainSocketPipePath);
                    }

                    builder.WebHost.ConfigureKestrel((context, serverOptions) =>
                    {
                        serverOptions.ListenUnixSocket(UnixDomainSocketPipePath);
                    });
                }
                else
                {
                    builder.WebHost.ConfigureKestrel((context, serverOptions) =>
                    {
                        // Listens only on the loopback interface, port 7005, using the certificate
                        // file in the working directory; no client certificate is requested.
                        serverOptions.ListenLocalhost(7005, listenOptions => listenOptions.UseHttps("server.pfx", "<pfx-password>"));
                        serverOptions.ConfigureHttpsDefaults(options => options.ClientCertificateMode = Microsoft.AspNetCore.Server.Kestrel.Https.ClientCertificateMode.NoCertificate);
                    });
                }

                // Only the web UI origin may call with credentials, and the Internal-Error-Code
                // response header is exposed so browser code can read it.
                builder.Services.AddCors(options =>
                {
                    options.AddPolicy(AllowSpecificOrigins, policy =>
                    {
                        policy.WithOrigins(WEBUIHOST)
                              .AllowAnyMethod()
                              .AllowCredentials()
                              .AllowAnyHeader()
                              .WithExposedHeaders("Internal-Error-Code");
                    });
                });

                // Enums in MVC JSON request and response bodies are read and written as strings.
                builder.Services.AddMvc().AddJsonOptions(options => { options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverterFactory()); });

                // Bearer is both the default scheme and the only registered one, so request
                // authentication is handled by ExternalAuthenticationHandler.
                builder.Services.AddAuthentication("Bearer").AddScheme<Microsoft.AspNetCore.Authentication.AuthenticationSchemeOptions, ExternalAuthenticationHandler>("Bearer", null);

                double builderInitTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Initializing MgmtService builder took {Time:N3}ms.", builderInitTime);
                
                Logger.Info("[INIT] Building MgmtService...");
                WebApplication app = builder.Build();
                double buildTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Building MgmtService took {Time:N3}ms.", buildTime - builderInitTime);

                Logger.Info("[INIT] Initializing MgmtService...");
                // Swagger document and UI are served only in the Development environment.
                if (app.Environment.IsDevelopment())
                {
                    app.UseSwagger();
                    app.UseSwaggerUI();
                }

                app.UseHttpsRedirection();

                app.UseCors(AllowSpecificOrigins);

                app.UseAuthorization();
                
                app.UseHttpLogging();

                app.MapControllers();
                
                // WebUIHub is reachable at this path and uses the Newtonsoft JSON protocol
                // configured above.
                app.MapHub<WebUIHub>("/mgmt/ws/monitoring/v1");
                
                double initTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Initializing MgmtService took {Time:N3}ms.", initTime - buildTime);

                Logger.Info("[INIT] Instantiating services of MgmtService...");

                // Singletons are otherwise created on first use; resolving these now moves their
                // construction, the version-file check and the critical-service start-up before
                // the server starts, each timed by LogGetService. The null-conditional calls skip
                // the work if a service resolves to null.
                _ = app.Services.LogGetService<IStaticInfo>();
                _ = app.Services.LogGetService<IFileSystemInformationProvider>();
                // Writes the version file only when it is missing; the returned bool is discarded.
                _ = app.Services.LogGetService<VersionFileProvider>()?.CreateVersionFile();
                app.Services.LogGetService<ICriticalServicesStartProvider>()?.Init();
                // Resolved only so the instance is created before start-up completes.
                _ = app.Services.LogGetService<SystemdWatchdogHandler>();
                
                double servicesInitTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Instantiating services of MgmtService took {Time:N3}ms.", servicesInitTime - initTime);
                
                Logger.Info("[INIT] Starting MgmtService...");
                Console.WriteLine("MgmtService init completed. Starting...");
                // Start returns once the server is listening, so the ready time can be logged
                // before the thread blocks below.
                app.Start();
                double startTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Starting MgmtService took {Time:N3}ms.", startTime - servicesInitTime);
                Logger.Info("[INIT] MgmtService launched and ready in {Time:N3}ms.", startTime);
                Console.WriteLine("MgmtService launched and ready");

                stopwatch.Stop();
                // Blocks until host shutdown is triggered, such as by a systemd stop or Ctrl+C;
                // the stopwatch is restarted so the logged stop time covers shutdown alone.
                app.WaitForShutdown();
                stopwatch.Restart();

                Logger.Info("[INIT] Stopping MgmtService...");
                Console.WriteLine("Stopping MgmtService...");

                // Stop and dispose are both waited for synchronously because Main is not async, so
                // the stop time logged next includes both.
                app.StopAsync().GetAwaiter().GetResult();
                // The disposal of WebApplication has to be called here as app is running in a different thread.
                // The interrupt scenario is handled in this method.
                // https://learn.microsoft.com/en-us/aspnet/core/fundamentals/host/generic-host?view=aspnetcore-7.0
                app.DisposeAsync().AsTask().GetAwaiter().GetResult();
                Logger.Info("[INIT] Stopping MgmtService took {Time:N3}ms.", stopwatch.Elapsed.TotalMilliseconds);
                Console.WriteLine("MgmtService stopped.");
                stopwatch.Stop();
            }
            catch (Exception exception)
            {
                Logger.Fatal("[INIT] MgmtService stopped because of exception.");
                // NLog: catch any exception and log it.
                Logger.Fatal(exception, "Stopped program because of exception.");
                Console.WriteLine("MgmtService caught a fatal exception.");
                // Main then returns normally, but the process reports -1 as its exit code; the
                // finally block still runs.
                Environment.ExitCode = -1;
            }
            finally
            {
                Logger.Info("[INIT] MgmtService exiting.");
                Console.WriteLine("MgmtService exiting.");
                // Disposed before NLog shuts down, since it was given the same logger.
                LinuxStatisticsLogger?.Dispose();
                // Ensure to flush and stop internal timers/threads before application-exit (Avoid segmentation fault on Linux)
                NLog.LogManager.Shutdown();
            }
        }

        /// <summary>
        /// Last-resort handler for exceptions no code caught: it logs what it can to NLog and the
        /// console, flushes NLog, then ends the process with exit code -1.
        /// </summary>
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs exception)
        {
            // In rare circumstances, NLogging was not configured the second time the app was launched (ie : update due to no more free memory),
            // so we're trying to reconfigure it.
            NLog.ILogger localLogger = null;
            try
            {
                // Configuration is loaded afresh, and any failure is caught so the crash is still
                // reported on the console even without a logger.
                localLogger = LogManager.Setup().LoadConfigurationFromFile("MgmtService.nlog.config", true).GetCurrentClassLogger();
            }
            catch (Exception nLogException)
            {
                localLogger = null;
                Console.WriteLine($"Unhandled exception while trying to configure NLog: {nLogException}");
            }

            // ExceptionObject is typed as object, so when it is not an Exception the event args
            // themselves are logged instead.
            Exception localException = exception.ExceptionObject as Exception;
            if (localException != null)
            {
                if (localLogger != null)
                {
                    localLogger.Fatal(localException, "Unhandled exception - process crash:");
                }
                Console.WriteLine($"Unhandled exception - process crash: {localException}");
            }
            else
            {
                if (localLogger != null)
                {
                    localLogger.Fatal($"Unhandled exception, not an exception type: {exception}");
                }
                Console.WriteLine($"Unhandled exception, not an exception type: {exception}");
            }

            if (localLogger != null)
            {
                localLogger.Info("[INIT] MgmtService exiting.");
            }
            Console.WriteLine("MgmtService exiting because of unhandled exception.");
            // Flushes buffered log entries, because Environment.Exit ends the process right after.
            NLog.LogManager.Shutdown();

            Environment.Exit(-1);
        }
    }
}
