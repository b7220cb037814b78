/*
 * Hosts AppService as an ASP.NET Core web application. The static constructor attaches the crash
 * handler and sets up NLog and the statistics logger before Main runs. Main registers every
 * provider, manager and adapter through AddShared, so that one instance answers for all of its
 * interfaces, and configures Kestrel, CORS, JSON, SignalR and authentication. After building the
 * app it initialises, in order, the device, each manager, the SignalR tracker, the boot state and
 * the watchdog handler, and only then starts the server. After WaitForShutdown returns, the app is
 * stopped and disposed, and the finally block flushes NLog on both the normal and the failed path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AppService.AutoMapperProfile;
using AppService.Audio;
using AppService.BootSkuState;
using AppService.Certificates;
using AppService.Connection;
using AppService.Controllers;
using AppService.Controllers.Network;
using AppService.Controllers.PublicDataAdapters;
using AppService.Controllers.PublicDataAdapters.Locale;
using AppService.DeviceData;
using AppService.Diagnostics;
using AppService.Encryption;
using AppService.Hotkeys;
using AppService.Licenses;
using AppService.Locale;
using AppService.Managers;
using AppService.Network;
using AppService.NetworkDiscoverySettings;
using AppService.Nmos;
using AppService.OSD;
using AppService.Reboot;
using AppService.SourceMonitoring;
using AppService.SourcesSettings;
using AppService.Stats;
using AppService.Streaming;
using AppService.TimeSettings;
using AppService.USB;
using AppService.VideoSettings;
using AuthClient;
using AuthLocalClient;
using AuthService.Client;
using ConvertIP;
using Discovery;
using Discovery.LLMNR;
using Discovery.MulticastDns;
using Discovery.Nmos;
using Discovery.NmosQueryClient;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Discovery;
using JsonExt;
using KeepAlive;
using KeepAlive.Interfaces;
using LinuxExt.FileOperation;
using LinuxExt.FilePath;
using LinuxExt.Info;
using LinuxExt.Providers;
using LinuxExt.Tools;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NativeMethods.USB;
using NLog;
using NLog.Web;
using SignalR.Connection;
using SignalRHub;
using WebAppService.Controllers;
using WebAppService.WebSettings;

namespace AppService
{
    public class Program
    {
        /// <summary>
        /// Chosen once, when the type is initialised. If the device's config directory exists it is
        /// used, otherwise a folder under the current working directory. StorePersisterFactory
        /// receives it, so every persisted store is kept there.
        /// </summary>
        public static readonly string ConfigDirectory = Directory.Exists("/rw/config/kvm/") ? "/rw/config/kvm/" :
                                                                                              Path.Combine(Directory.GetCurrentDirectory(), "windows-dev-config");

        /// <summary>
        /// This is the only origin the CORS policy admits. A named origin is needed because ASP.NET
        /// Core refuses AllowCredentials together with AllowAnyOrigin.
        /// </summary>
        private static readonly string WEBUIHOST = "http://localhost:4200";
        /// <summary>
        /// The policy name used by AddPolicy and by UseCors must be the same string, or the
        /// middleware finds no policy.
        /// </summary>
        private static readonly string AllowSpecificOrigins = "_allowSpecific";

        /// <summary>
        /// Kestrel listens on this socket only under Linux. A file left at this path is deleted
        /// before binding.
        /// </summary>
        private static readonly string UnixDomainSocketPipePath = "/var/lib/SolvitraApp/REST.sock";

        /// <summary>
        /// Assigned in the static constructor, so it is already set when Main and the finally block
        /// use it.
        /// </summary>
        private static readonly NLog.ILogger Logger;

        /// <summary>
        /// Created in the static constructor and disposed in Main's finally block.
        /// </summary>
        private static readonly LinuxStatisticsLogger LinuxStatisticsLogger;

        /// <summary>
        /// The unhandled-exception handler is attached first, before NLog is loaded, so any later
        /// unhandled exception still reaches it.
        /// </summary>
        static Program()
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
            Logger = LogManager.Setup().LoadConfigurationFromFile("AppService.nlog.config", true).GetCurrentClassLogger();
            // The AutoMapper profiles and LogGetService write through the same logger.
            InitProfilingExtensions.Logger = Logger;
            // Created here, not in Main, so it exists from the start and its disposal in the
            // finally block covers both exit paths.
            LinuxStatisticsLogger = new LinuxStatisticsLogger(Logger, TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(70));
        }

        public static void Main(string[] args)
        {
            // Each phase is logged as the difference between two readings. For example, the build
            // time is logged as buildTime minus builderInitTime, and startup time is logged in
            // total.
            Stopwatch stopwatch = Stopwatch.StartNew();
            Console.WriteLine("Launching AppService...");
            Logger.Info("[INIT] Launching AppService...");
            try
            {
                Logger.Info("[INIT] Initializing AppService builder...");

                WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
                IServiceCollection services = builder.Services;

                // The default logging providers are removed, so log output goes only through NLog,
                // which UseNLog installs next.
                builder.Logging.ClearProviders();
                services.AddOptions();
                services.AddSingleton<ILoggerFactory, LoggerFactory>();
                builder.Host.UseNLog();
                // Ties the host lifetime to systemd when the process runs as a systemd service.
                builder.Host.UseSystemd();

                // AutoMapper profiles are taken from the assembly that holds PublicMappingProfile.
                // The resulting configuration is validated after the build.
                services.AddAutoMapper(typeof(PublicMappingProfile));

                // A factory is needed here because the persister factory also takes
                // ConfigDirectory, which the container cannot supply.
                services.AddSingleton<IStorePersisterFactory>(provider => new StorePersisterFactory(provider.GetRequiredService<ILoggerFactory>(), ConfigDirectory));
                services.AddSingleton<IStoreTimerFactory, StoreTimerFactory>();
                services.AddSingleton<IFileStoreFactory, FileStoreFactory>();

                // The device: the board's library on Linux, the development double elsewhere. One
                // instance serves IConvertIP and IR5StatusProvider.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    AddShared<R5Provider>(services);
                }
                else
                {
                    AddShared<ConvertIPWindowsDev>(services);
                }
                AddShared<CipNetworkProvider>(services);
                AddShared<CipDiagnosticsProvider>(services);

                // Host providers
                AddShared<BasicFileSystemOperationProvider>(services);
                AddShared<LinuxProcessControlProvider>(services);
                AddShared<StaticInfo>(services);
                AddShared<R5BootModeProvider>(services);
                AddShared<RebootProvider>(services);
                AddShared<NginxProvider>(services);
                AddShared<DnsSdAnnouncementProvider>(services);
                AddShared<LinuxHostnameProvider>(services);
                AddShared<NetworkDiscoveryAnnouncerProvider>(services);
                AddShared<TimesyncdConfigOperations>(services);
                AddShared<NtpTimeProvider>(services);
                AddShared<KeyboardLayoutProvider>(services);
                AddShared<CertificateAuthorityProvider>(services);
                AddShared<AuthRequestsProvider>(services);
                AddShared<AuthLocalRequestsProvider>(services);
                // Registered by its concrete type only, not through AddShared, so only that type
                // resolves it. Main resolves it explicitly after the managers are initialised.
                services.AddSingleton<SystemdWatchdogHandler>();

                // Discovery of the other devices and of the NMOS registry
                AddShared<HttpClientProvider>(services);
                AddShared<MulticastServiceFactory>(services);
                // ActivatorUtilities takes the extra argument true for the constructor parameter
                // the container cannot fill, and resolves the other parameters from the container.
                AddShared(services, provider => ActivatorUtilities.CreateInstance<NmosRegistryServerProvider>(provider, true));
                // The browsed service name is built from the same ServiceType constant that the
                // announcement provider uses, with ".local" appended.
                AddShared(services, _ => new MulticastDnsDiscoveryClientSettings { ServiceName = DnsSdAnnouncementProvider.ServiceType + ".local" });
                AddShared<LinkLocalMulticastAnnouncerSettings>(services);
                // The strings "NMOS" and "mDNS" fill a string constructor parameter of each
                // client; everything else comes from the container.
                AddShared(services, provider => ActivatorUtilities.CreateInstance<NmosRegistryDiscoveryClient>(provider, "NMOS"));
                AddShared(services, provider => ActivatorUtilities.CreateInstance<MulticastDnsDiscoveryClient>(provider, "mDNS"));
                AddShared<DeviceDiscoveryClientTracker>(services);

                // AppService's own providers
                AddShared<RebootListenerProvider>(services);
                AddShared<PortStore>(services);
                AddShared<LinkSpeedParser>(services);
                AddShared<NetworkConfigurationYamlSerializer>(services);
                AddShared<EncryptionProvider>(services);
                AddShared<CPUUsageProvider>(services);
                AddShared<MemoryUsageProvider>(services);
                AddShared<BasicTimeProvider>(services);
                AddShared<UsbProviderConfigurationsSingletonBuilder>(services);
                AddShared<UsbLowLevelReceiver>(services);
                AddShared<UsbLowLevelTransmitter>(services);
                AddShared<UsbReceiverProvider>(services);
                AddShared<UsbTransmitterProvider>(services);
                // Open generic registration: each closed IKeepAliveManager<A,B> that is requested
                // gets its own KeepAliveManager<A,B> singleton.
                services.AddSingleton(typeof(IKeepAliveManager<,>), typeof(KeepAliveManager<,>));
                AddShared<RxKeepAliveProcessor>(services);
                AddShared<TxKeepAliveProcessor>(services);
                AddShared<BootState>(services);

                // Managers, in the order they are initialised
                AddShared<DeviceStatusManager>(services);
                AddShared<NetworkStatusManager>(services);
                AddShared<DeviceSettingsManager>(services);
                AddShared<NetworkSettingsManager>(services);
                AddShared<NetworkDiscoverySettingsManager>(services);
                AddShared<NetworkControlInterfaceManager>(services);
                AddShared<NmosSettingsManager>(services);
                AddShared<NmosStatusManager>(services);
                AddShared<StreamingSettingsManager>(services);
                AddShared<SourceInfoManager>(services);
                AddShared<SourceSettingsManager>(services);
                AddShared<EncryptionManager>(services);
                AddShared<UsbReceiverManager>(services);
                AddShared<UsbTransmitterManager>(services);
                AddShared<HotkeysManager>(services);
                AddShared<ReceiverConnectionManager>(services);
                AddShared<TransmitterConnectionManager>(services);
                AddShared<DiagnosticR5Manager>(services);
                AddShared<LicensesStatusManager>(services);
                AddShared<LicensesSettingsManager>(services);
                AddShared<CertificatesManager>(services);
                AddShared<AudioManager>(services);
                AddShared<VideoManager>(services);
                AddShared<TimeSettingsManager>(services);
                AddShared<OSDManager>(services);
                AddShared<LocaleManager>(services);
                AddShared<WebSettingsManager>(services);
                AddShared<StatsManager>(services);

                // Adapters between the managers and the REST and SignalR API
                AddShared<AudioAdapter>(services);
                AddShared<CertificatesAdapter>(services);
                AddShared<DevicePublicDataAdapter>(services);
                AddShared<DiagnosticsR5Adapter>(services);
                AddShared<EncryptionAdapter>(services);
                AddShared<HotkeysDataAdapter>(services);
                AddShared<LicensesAdapter>(services);
                AddShared<LocaleAdapter>(services);
                AddShared<NetworkDiscoverySettingsAdapter>(services);
                AddShared<NetworkSettingsAdapter>(services);
                AddShared<NetworkStatusAdapter>(services);
                AddShared<NmosPublicDataAdapter>(services);
                AddShared<OSDDataAdapter>(services);
                AddShared<ReceiverConnectionAdapter>(services);
                AddShared<SourceInfoAdapter>(services);
                AddShared<SourceSettingsAdapter>(services);
                AddShared<StreamingAdapter>(services);
                AddShared<TimeSettingsAdapter>(services);
                AddShared<TransmitterConnectionAdapter>(services);
                AddShared<UsbReceiverDataAdapter>(services);
                AddShared<UsbTransmitterDataAdapter>(services);
                AddShared<VideoAdapter>(services);
                AddShared<WebSettingsAdapter>(services);

                services.AddControllers();
                services.AddEndpointsApiExplorer();

                services.AddSingleton<SignalRDtoProvider>();
                services.AddSingleton<ISignalRConnectionsTracker, SignalRConnectionsTracker>();
                // Detailed errors send exception messages to hub clients. The Newtonsoft protocol
                // with StringEnumConverter sends enums as names on the SignalR channel.
                services.AddSignalR(o => o.EnableDetailedErrors = true)
                        .AddNewtonsoftJsonProtocol(options => options.PayloadSerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter()));

                services.AddSwaggerGen();
                // Registered with default options; the middleware that uses it is added in the
                // pipeline below.
                services.AddHttpLogging(_ => { });

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    // Kestrel cannot bind a Unix socket whose file already exists.
                    if (File.Exists(UnixDomainSocketPipePath))
                    {
                        Console.WriteLine("UNIX pipe {0} already exists, deleting it.", UnixDomainSocketPipePath);
                        // Deleting the stale socket file lets ListenUnixSocket bind on a restart
                        // after an unclean exit.
                        File.Delete(UnixDomainSocketPipePath);
                    }

                    builder.WebHost.ConfigureKestrel((context, serverOptions) =>
                    {
                        // The Unix socket is the only listener configured here under Linux, so the
                        // REST endpoints and hubs are reached through it.
                        serverOptions.ListenUnixSocket(UnixDomainSocketPipePath);
                    });
                }
                else
                {
                    // Off Linux: HTTPS on localhost, on the port after the other two services' 7005.
                    builder.WebHost.ConfigureKestrel((context, serverOptions) =>
                    {
                        // HTTPS on localhost port 7006, with a certificate file named server.pfx
                        // in the working directory.
                        serverOptions.ListenLocalhost(7006, listenOptions => listenOptions.UseHttps("server.pfx", "<pfx-password>"));
                        // No client certificate is requested during the TLS handshake.
                        serverOptions.ConfigureHttpsDefaults(options => options.ClientCertificateMode = Microsoft.AspNetCore.Server.Kestrel.Https.ClientCertificateMode.NoCertificate);
                    });
                }

                services.AddCors(options =>
                {
                    options.AddPolicy(AllowSpecificOrigins, policy =>
                    {
                        // WithExposedHeaders lets browser script read the Internal-Error-Code
                        // response header, which CORS would otherwise hide.
                        policy.WithOrigins(WEBUIHOST)
                              .AllowAnyMethod()
                              .AllowCredentials()
                              .AllowAnyHeader()
                              .WithExposedHeaders("Internal-Error-Code");
                    });
                });

                services.AddMvc().AddJsonOptions(options => { options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverterFactory()); });

                // "Bearer" is both the default scheme and the only one registered;
                // ExternalAuthenticationHandler handles it, with no options to configure.
                services.AddAuthentication("Bearer").AddScheme<Microsoft.AspNetCore.Authentication.AuthenticationSchemeOptions, ExternalAuthenticationHandler>("Bearer", null);

                double builderInitTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Initializing AppService builder took {Time:N3}ms.", builderInitTime);

                Logger.Info("[INIT] Building AppService...");
                // After Build the service collection is fixed: every registration above must come
                // before this call.
                WebApplication app = builder.Build();
                double buildTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Building AppService took {Time:N3}ms.", buildTime - builderInitTime);

                Logger.Info("[INIT] Initializing AppService...");
                // Checks the AutoMapper configuration once at start-up and logs the result. If the
                // lookup yields null, the check is skipped.
                app.Services.LogGetService<AutoMapper.IMapper>()?.ConfigurationProvider.LogAssertConfigurationIsValid();

                // Swagger and its UI are served only when the host environment is Development.
                if (app.Environment.IsDevelopment())
                {
                    app.UseSwagger();
                    app.UseSwaggerUI();
                }

                // The socket carries no client address: the web server's X-Forwarded-For gives it, which the
                // local-only settings (keyboard layout) read.
                app.UseForwardedHeaders(new Microsoft.AspNetCore.Builder.ForwardedHeadersOptions { ForwardedHeaders = Microsoft.AspNetCore.HttpOverrides.ForwardedHeaders.XForwardedFor });
                app.UseHttpsRedirection();
                // UseCors must come before UseAuthorization so that preflight requests get their
                // CORS headers before authorization runs.
                app.UseCors(AllowSpecificOrigins);
                app.UseAuthorization();
                app.UseHttpLogging();
                app.MapControllers();
                // Both hubs are mapped under /app/ws, beside the controllers' routes, on the same
                // listener.
                app.MapHub<WebUIHub>("/app/ws/monitoring/v1");
                app.MapHub<VitalSignsHub>("/app/ws/vitalsigns/v1");

                double initTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Initializing AppService took {Time:N3}ms.", initTime - buildTime);

                Logger.Info("[INIT] Instantiating services of AppService...");

                // The device first: its first status poll gives the current state that the
                // managers take when they are initialised; their events report the changes after it.
                bool deviceInitialized = app.Services.LogGetService<IConvertIP>()?.Initialize() ?? false;
                // A false result is only logged; start-up goes on with the managers.
                Logger.Info("[INIT] Device initialized: {Result}", deviceInitialized);

                // Every manager is created, and so subscribed to the others, before the first one is
                // initialised.
                foreach (IManager<OperationOutcome> manager in app.Services.GetServices<IManager<OperationOutcome>>())
                {
                    // Each manager is awaited synchronously before the next one starts, in
                    // registration order, because GetServices yields registrations in that order.
                    // The outcome is logged but not checked, so a failed manager does not stop
                    // start-up.
                    OperationOutcome outcome = manager.InitializeManagerAsync().GetAwaiter().GetResult();
                    Logger.Info("[INIT] {Manager} initialized: {Outcome}", manager.GetType().Name, outcome);
                }

                // The tracker takes every event source, so creating it creates the adapters, which
                // read their first values from the initialised managers.
                _ = app.Services.LogGetService<ISignalRConnectionsTracker>();

                // Called only after every manager is initialised. If the boot state cannot be
                // resolved, the call is skipped.
                app.Services.LogGetService<IBootState>()?.ConformToState();
                // Resolving the handler is what creates it; the instance itself is discarded here.
                _ = app.Services.LogGetService<SystemdWatchdogHandler>();

                double servicesInitTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Instantiating services of AppService took {Time:N3}ms.", servicesInitTime - initTime);

                Logger.Info("[INIT] Starting AppService...");
                Console.WriteLine("AppService init completed. Starting...");
                // Start returns once the server is listening; WaitForShutdown then blocks until
                // the host is asked to stop.
                app.Start();
                double startTime = stopwatch.Elapsed.TotalMilliseconds;
                Logger.Info("[INIT] Starting AppService took {Time:N3}ms.", startTime - servicesInitTime);
                Logger.Info("[INIT] AppService launched and ready in {Time:N3}ms.", startTime);
                Console.WriteLine("AppService launched and ready");

                stopwatch.Stop();
                app.WaitForShutdown();
                // The stopwatch is restarted so that the time logged below covers only the
                // shutdown.
                stopwatch.Restart();

                Logger.Info("[INIT] Stopping AppService...");
                Console.WriteLine("Stopping AppService...");

                app.StopAsync().GetAwaiter().GetResult();
                // Disposing the app disposes the container, and with it the singletons it created.
                app.DisposeAsync().AsTask().GetAwaiter().GetResult();
                Logger.Info("[INIT] Stopping AppService took {Time:N3}ms.", stopwatch.Elapsed.TotalMilliseconds);
                Console.WriteLine("AppService stopped.");
                stopwatch.Stop();
            }
            catch (Exception exception)
            {
                Logger.Fatal("[INIT] AppService stopped because of exception.");
                Logger.Fatal(exception, "Stopped program because of exception.");
                Console.WriteLine("AppService caught a fatal exception.");
                // A non-zero exit code marks the failed start for the service manager, while the
                // finally block still runs.
                Environment.ExitCode = -1;
            }
            finally
            {
                Logger.Info("[INIT] AppService exiting.");
                Console.WriteLine("AppService exiting.");
                // The null-conditional call guards the disposal, although the static constructor
                // assigns the field.
                LinuxStatisticsLogger?.Dispose();
                // Ensure to flush and stop internal timers/threads before application-exit (Avoid segmentation fault on Linux)
                NLog.LogManager.Shutdown();
            }
        }

        /// <summary>
        /// Registers one singleton of <typeparamref name="T"/> and forwards every interface it
        /// implements to it, so getters, setters and event sources all reach the same instance.
        /// </summary>
        private static void AddShared<T>(IServiceCollection services, Func<IServiceProvider, T> factory = null) where T : class
        {
            // Without a factory, the container builds T itself and fills its constructor from
            // other registrations.
            if (factory == null)
            {
                services.AddSingleton<T>();
            }
            else
            {
                services.AddSingleton(factory);
            }

            // Every interface T implements, including inherited ones, is forwarded except
            // IDisposable. A class whose interface extends two others gets three forwarding
            // registrations. When two types share an interface, a single lookup returns the last
            // registration and GetServices returns all of them, in order.
            foreach (Type type in typeof(T).GetInterfaces().Where(i => i != typeof(IDisposable)))
            {
                // The forwarding factory resolves T, so every interface lookup returns the one T
                // singleton.
                services.AddSingleton(type, provider => provider.GetRequiredService<T>());
            }
        }

        /// <summary>
        /// Last-chance handler: writes to the console whether or not NLog could be reloaded, and
        /// ends the process with Environment.Exit(-1).
        /// </summary>
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs exception)
        {
            // A separate logger is loaded from the config file here. If loading throws, the
            // failure goes to the console and the null-conditional calls below skip logging.
            NLog.ILogger localLogger = null;
            try
            {
                localLogger = LogManager.Setup().LoadConfigurationFromFile("AppService.nlog.config", true).GetCurrentClassLogger();
            }
            catch (Exception nLogException)
            {
                Console.WriteLine($"Unhandled exception while trying to configure NLog: {nLogException}");
            }

            // ExceptionObject is typed as object, so it is checked before being logged as an
            // Exception.
            if (exception.ExceptionObject is Exception localException)
            {
                localLogger?.Fatal(localException, "Unhandled exception - process crash:");
                Console.WriteLine($"Unhandled exception - process crash: {localException}");
            }
            else
            {
                localLogger?.Fatal($"Unhandled exception, not an exception type: {exception}");
                Console.WriteLine($"Unhandled exception, not an exception type: {exception}");
            }

            localLogger?.Info("[INIT] AppService exiting.");
            Console.WriteLine("AppService exiting because of unhandled exception.");
            // NLog is flushed before Environment.Exit ends the process.
            NLog.LogManager.Shutdown();

            Environment.Exit(-1);
        }
    }
}
