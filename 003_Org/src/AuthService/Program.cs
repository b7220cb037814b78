/*
 * Hosts the authentication web service. The static constructor runs before Main: it picks the
 * config directory, hooks the crash handler, sets up NLog and starts a memory statistics logger.
 * Main registers the user, LDAP, token, hashing, SignalR and watchdog singletons, and sets up
 * three authentication schemes behind a policy scheme that picks one from the Authorization
 * header. It listens on a Unix socket on Linux or on an HTTPS localhost port elsewhere. It then
 * builds, validates and starts the app, blocks until shutdown and logs how long each phase took;
 * on any fatal exception the exit code becomes -1, and the finally block always shuts NLog down.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;

using AuthService.AutoMapperProfile;
using AuthService.Controllers;

using EncryptionExt;

using FileStore;

using LinuxExt;
using LinuxExt.Tools;

using Ldap;

using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Newtonsoft.Json.Converters;

using SignalR.Connection;
using SignalR.Events;

using SignalRHub;

using UserAuth.Authentication;
using UserAuth.Users;

using UserAuthLdap;

using NLog;
using NLog.Web;

using AutoMapper;

using JsonExt;

using ILogger = NLog.ILogger;


namespace AuthService
{
    public class Program
    {
        /// <summary>
        /// Root folder handed to StorePersisterFactory; it is public, so other code can read the
        /// same location.
        /// </summary>
        public static readonly string ConfigDirectory;
        /// <summary>
        /// Name of the policy scheme that is registered as the default; it forwards each request to
        /// Bearer, Basic or ldap.
        /// </summary>
        private const string AuthenticationSelectorScheme = "selectAuthScheme";
        private static readonly ILogger Logger;
        /// <summary>
        /// Created once here and disposed in the finally block of Main.
        /// </summary>
        private static readonly LinuxStatisticsLogger LinuxStatisticsLogger;
        /// <summary>
        /// The only origin the CORS policy named by AllowSpecificOrigins accepts.
        /// </summary>
        private static readonly string WEBUIHOST;
        private static readonly string AllowSpecificOrigins;
        /// <summary>
        /// Socket file Kestrel binds on Linux; a leftover file at this path is deleted before
        /// binding.
        /// </summary>
        private static readonly string UnixDomainSocketPipePath;

        static Program()
        {
            // Uses the fixed device path when it exists, otherwise a folder under the current
            // working directory, so the same build also runs off the target.
            ConfigDirectory = Directory.Exists("/rw/config/kvm/") ? "/rw/config/kvm/" : Path.Combine(Directory.GetCurrentDirectory(), "windows-dev-config");

            WEBUIHOST = "http://localhost:4200";
            AllowSpecificOrigins = "_allowSpecific";
            UnixDomainSocketPipePath = "/var/lib/SolvitraAuth/REST.sock";

            // Catch global unhandled exceptions
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;


            // Configure logger
            Logger = LogManager.Setup()
                .LoadConfigurationFromFile("AuthService.nlog.config")
                .GetCurrentClassLogger();


            // Must come after Logger is assigned above, because the profiling helpers get this
            // exact instance.
            InitProfilingExtensions.Logger = Logger;


            // Initialize memory statistics logger
            LinuxStatisticsLogger = new LinuxStatisticsLogger(Logger, TimeSpan.FromMinutes(1.0), TimeSpan.FromSeconds(60.0));
        }


        /// <summary>
        /// Runs the startup phases (builder setup, build, pipeline setup, eager service creation,
        /// start) and logs each phase as the difference between successive Stopwatch readings; for
        /// example, readings of 120 ms after setup and 300 ms after build log the build as 180 ms.
        /// </summary>
        public static void Main(string[] args)
        {
            // Covers the whole startup; it is stopped once the app is ready and restarted later to
            // time the shutdown on its own.
            Stopwatch timer = Stopwatch.StartNew();

            Console.WriteLine("Launching AuthService...");
            Logger.Info("[INIT] Launching AuthService...");

            try
            {
                Logger.Info("[INIT] Initializing AuthService builder...");
                WebApplicationBuilder builder = WebApplication.CreateBuilder(args);

                // Drops the default providers so that, once UseNLog is applied below, log output
                // goes through NLog alone.
                builder.Logging.ClearProviders();
                builder.Services.AddOptions();

                // StorePersisterFactory resolves this factory below.
                builder.Services.AddSingleton<ILoggerFactory, LoggerFactory>();
                
                builder.Host.UseNLog();

                // When running as a systemd service, the host reports start and stop to systemd;
                // otherwise this has no effect.
                builder.Host.UseSystemd();

                // Initialize automapper
                builder.Services.AddAutoMapper(typeof(PublicMappingProfile));

                // User services
                builder.Services.AddSingleton<IStorePersisterFactory>(provider =>
                {
                    ILoggerFactory loggerFactory = provider.GetRequiredService<ILoggerFactory>();
                    // A factory lambda is needed because the container cannot supply the
                    // ConfigDirectory string argument.
                    return new StorePersisterFactory(loggerFactory, ConfigDirectory);
                });
                builder.Services.AddSingleton<IStoreTimerFactory, StoreTimerFactory>();
                builder.Services.AddSingleton<IFileStoreFactory, FileStoreFactory>();

                // Registered once as the concrete type, so the two interface registrations below
                // hand out this same instance rather than separate copies with their own state.
                builder.Services.AddSingleton<UsersManager>();

                builder.Services.AddSingleton<ILdapHelper, LdapHelper>();
                builder.Services.AddSingleton<ILdapLimitedTimeConnectionStore, LdapLimitedTimeConnectionStore>();

                // Users management adapter which manages calls from WebUI made through REST API
                builder.Services.AddSingleton<IUsersManagementAdapter, UsersManagementAdapter>();

                builder.Services.AddSingleton<IUsersManager>(provider => provider.GetRequiredService<UsersManager>());
                builder.Services.AddSingleton<IUsersAuthenticationValidation>(provider => provider.GetRequiredService<UsersManager>());

                builder.Services.AddSingleton<IUserTokenManager, UserTokenManager>();
                builder.Services.AddSingleton<IRolesAndPermissionsVerifier, LdapRolesAndPermissionsVerifier>();

                // Encryption services
                builder.Services.AddSingleton<IHashProvider, HashProviderPbkfdf2>();

                // Housekeeping service
                builder.Services.AddSingleton<SystemdWatchdogHandler>();

                // Internal & public event source
                builder.Services.AddSingleton<IInternalDataEventSource>(provider => provider.GetRequiredService<IUsersManagementAdapter>());
                // Both event source interfaces resolve to the single IUsersManagementAdapter
                // instance, so internal and public consumers see the same events.
                builder.Services.AddSingleton<IPublicDataEventSource>(provider => provider.GetRequiredService<IUsersManagementAdapter>());

                // Add services to the container.
                builder.Services.AddControllers();

                // Services of the UseHttpLogging middleware below.
                builder.Services.AddHttpLogging(_ => { });

                // Learn more about configuring Swagger/OpenAPI at https://aka.ms/aspnetcore/swashbuckle
                builder.Services.AddEndpointsApiExplorer();
                // Requests that don't name a scheme go through the policy scheme, whose selector
                // below chooses the handler that actually authenticates.
                builder.Services.AddAuthentication(AuthenticationSelectorScheme)
                    .AddScheme<AuthenticationSchemeOptions, BearerAuthenticationHandler>("Bearer", null)
                    .AddScheme<AuthenticationSchemeOptions, BasicAuthenticationHandler>("Basic", null)
                    .AddScheme<AuthenticationSchemeOptions, LdapAuthenticationHandler>("ldap", null)
                    .AddPolicyScheme(AuthenticationSelectorScheme, "Select the authentication scheme", options =>
                    {
                        // Rules for deciding if authentication is done on bearer token or on basic authentication
                        // Based on Authorization header field
                        options.ForwardDefaultSelector = context =>
                        {
                            // Yields null when the request has no Authorization header, which
                            // leads to the Basic fallback.
                            string authHeader = context.Request.Headers.Authorization.FirstOrDefault();

                            // An empty or missing header, or any prefix other than the three
                            // checked, ends at the Basic fallback; for example, a "Digest ..."
                            // header is sent to the Basic handler.
                            if (!string.IsNullOrEmpty(authHeader))
                            {
                                // Matching is a case-insensitive prefix test run in order, with
                                // the first hit winning, so "bearer abc" selects Bearer.
                                if (authHeader.StartsWith("Bearer", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    return "Bearer";
                                }
                                else if (authHeader.StartsWith("Basic", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    return "Basic";
                                }
                                else if (authHeader.StartsWith("ldap", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    return "ldap";
                                }
                            }

                            // Returning basic auth by default
                            return "Basic";
                        };
                    });

                // Each per-scheme policy is named after its scheme and requires a user
                // authenticated by that scheme. loginPolicy accepts either Basic or ldap
                // credentials, but not a bearer token.
                builder.Services.AddAuthorization(options =>
                {
                    var BasicAuthorizePolicy = new AuthorizationPolicyBuilder("Basic");
                    options.AddPolicy("Basic", BasicAuthorizePolicy.RequireAuthenticatedUser().Build());

                    var BearerAuthorizePolicy = new AuthorizationPolicyBuilder("Bearer");
                    options.AddPolicy("Bearer", BearerAuthorizePolicy.RequireAuthenticatedUser().Build());

                    var ldapAuthorizePolicy = new AuthorizationPolicyBuilder("ldap");
                    options.AddPolicy("ldap", ldapAuthorizePolicy.RequireAuthenticatedUser().Build());

                    options.AddPolicy("loginPolicy", policy =>
                    {
                        policy.AddAuthenticationSchemes("Basic", "ldap");
                        policy.RequireAuthenticatedUser();
                    });
                });

                // SignalR
                builder.Services.AddSingleton<SignalRDtoProvider>();
                builder.Services.AddSingleton<ISignalRConnectionsTracker, SignalRConnectionsTracker>();
                builder.Services.AddSignalR(o =>
                    {
                        // Hub exceptions send their detailed messages to clients.
                        o.EnableDetailedErrors = true;
                    })
                    .AddNewtonsoftJsonProtocol(options =>
                    {
                        // Convert enumerations to name instead of value
                        options.PayloadSerializerSettings.Converters.Add(new StringEnumConverter());
                    });

                // Learn more about configuring Swagger/OpenAPI at https://aka.ms/aspnetcore/swashbuckle
                builder.Services.AddSwaggerGen();

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    // Remove UNIX pipe if already exists, otherwise exception will be thrown
                    if (File.Exists(UnixDomainSocketPipePath))
                    {
                        Console.WriteLine("UNIX pipe {0} already exists, deleting it.", UnixDomainSocketPipePath);
                        // Binding fails if a socket file from an earlier run is still there, so it
                        // is removed first.
                        File.Delete(UnixDomainSocketPipePath);
                    }

                    // Listen only through UNIX named socket
                    // This forces to have a systemd socket watchdog for the application
                    builder.WebHost.ConfigureKestrel((context, serverOptions) =>
                    {
                        // On Linux, this socket is the only listener; no TCP port is opened.
                        serverOptions.ListenUnixSocket(UnixDomainSocketPipePath);
                    });
                }
                else
                {
                    builder.WebHost.ConfigureKestrel((context, serverOptions) =>
                    {
                        // Off Linux, the service listens on localhost port 7005 over HTTPS, using
                        // a certificate file resolved relative to the working directory.
                        serverOptions.ListenLocalhost(7005, listenOptions =>
                        {
                            listenOptions.UseHttps("server.pfx", "<certificate-password>");
                        });

                        serverOptions.ConfigureHttpsDefaults(options =>
                        {
                            // Clients are never asked for a certificate.
                            options.ClientCertificateMode = Microsoft.AspNetCore.Server.Kestrel.Https.ClientCertificateMode.NoCertificate;
                        });
                    });
                }

                builder.Services.AddCors(options =>
                {
                    options.AddPolicy(name: AllowSpecificOrigins, policy =>
                    {
                        // Allowing credentials requires an explicit origin, because ASP.NET Core
                        // rejects a wildcard together with credentials. Internal-Error-Code is
                        // exposed so browser scripts can read that response header.
                        policy.WithOrigins(WEBUIHOST)
                            .AllowAnyMethod()
                            .AllowCredentials()
                            .AllowAnyHeader()
                            .WithExposedHeaders("Internal-Error-Code");
                    });
                });

                // Controller JSON writes enums as names, matching the StringEnumConverter used for
                // SignalR payloads.
                builder.Services.AddMvc().AddJsonOptions(options =>
                {
                    options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverterFactory());
                });


                double initServiceBuilderTime = timer.Elapsed.TotalMilliseconds;


                Logger.Info("[INIT] Initializing AuthService builder took {Time:N3}ms.", initServiceBuilderTime);


                Logger.Info("[INIT] Building AuthService...");
                var app = builder.Build();


                double buildServiceBuilderTime = timer.Elapsed.TotalMilliseconds;


                // Elapsed time since the builder phase ended, not since launch.
                Logger.Info("[INIT] Building AuthService took {Time:N3}ms.", buildServiceBuilderTime - initServiceBuilderTime);


                Logger.Info("[INIT] Initializing AuthService...");


                // The null-conditional below skips validation if no mapper was resolved; otherwise
                // the mapping profiles are checked once here, before any request arrives.
                IMapper mapper = app.Services.LogGetService<IMapper>();
                mapper?.ConfigurationProvider.LogAssertConfigurationIsValid();

                // Configure the HTTP request pipeline.
                if (app.Environment.IsDevelopment())
                {
                    // Swagger is only exposed when the host environment is Development.
                    app.UseSwagger();
                    app.UseSwaggerUI();
                }

                app.UseHttpsRedirection();
                // CORS sits ahead of authorization so that cross-origin preflight requests get
                // their CORS headers before any authentication challenge.
                app.UseCors(AllowSpecificOrigins);
                app.UseAuthorization();
                app.UseHttpLogging();
                app.MapControllers();
                // SignalR clients of WebUIHub connect at this path.
                app.MapHub<WebUIHub>("/auth/ws/monitoring/v1");


                double initAppTime = timer.Elapsed.TotalMilliseconds;


                Logger.Info("[INIT] Initializing AuthService took {Time:N3}ms.", initAppTime - buildServiceBuilderTime);

                // Start service(s) that should be started on boot
                Logger.Info("[INIT] Instantiating services of AuthService...");

                // Housekeeping of service to keep it alive
                app.Services.LogGetService<SystemdWatchdogHandler>();


                // Taken after the watchdog handler has been resolved. Singletons are otherwise
                // only created on first use, so resolving it eagerly makes it exist from boot.
                double instantiateServicesTime = timer.Elapsed.TotalMilliseconds;

                Logger.Info("[INIT] Instantiating services of AuthService took {Time:N3}ms.", instantiateServicesTime - initAppTime);


                Logger.Info("[INIT] Starting AuthService...");

                // Start app
                Console.WriteLine("AuthService init completed. Starting...");
                // Start returns as soon as the server listens, unlike Run, so the ready time can
                // be logged before blocking.
                app.Start();


                double startServiceTime = timer.Elapsed.TotalMilliseconds;

                
                Logger.Info("[INIT] Starting AuthService took {Time:N3}ms.", startServiceTime - instantiateServicesTime);

                Logger.Info("[INIT] AuthService launched and ready in {Time:N3}ms.", startServiceTime);
                Console.WriteLine("AuthService launched and ready");

                timer.Stop();


                // Blocks until the host is asked to stop, for example by SIGTERM or Ctrl+C.
                app.WaitForShutdown();


                // Resets the count to zero so the shutdown log below reports only the stop and
                // dispose time.
                timer.Restart();

                Logger.Info("[INIT] Stopping AuthService...");
                Console.WriteLine("Stopping AuthService...");

                // Stop app
                app.StopAsync().GetAwaiter().GetResult();
                // Main is synchronous, so both async calls are waited on to finish stopping and
                // disposing before the log line below.
                app.DisposeAsync().GetAwaiter().GetResult();

                Logger.Info("[INIT] Stopping AuthService took {Time:N3}ms.", timer.Elapsed.TotalMilliseconds);
                Console.WriteLine("AuthService stopped.");

                timer.Stop();
            }
            catch (Exception ex)
            {
                Logger.Fatal("[INIT] AuthService stopped because of exception.");
                Logger.Fatal(ex, "Stopped program because of exception.");
                Console.WriteLine("AuthService caught a fatal exception.");
                // Becomes the process exit status once Main returns, after the finally block has
                // run; on Linux it shows as 255.
                Environment.ExitCode = -1;
            }
            finally
            {
                Logger.Info("[INIT] AuthService exiting.");
                Console.WriteLine("AuthService exiting.");

                // Stops the periodic statistics logging before NLog is shut down below.
                LinuxStatisticsLogger?.Dispose();

                // Ensure to flush and stop internal timers/threads before application-exit (Avoid segmentation faults on Linux)
                LogManager.Shutdown();
            }
        }

        /// <summary>
        /// Builds a fresh logger instead of reading the static Logger, because reading a static
        /// field of a type whose static constructor failed throws again; this handler is hooked
        /// before Logger is set up. If NLog setup itself fails, logger stays null and the details
        /// go to the console only.
        /// </summary>
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs exception)
        {
            ILogger logger;

            try
            {
                logger = LogManager.Setup()
                    .LoadConfigurationFromFile("AuthService.nlog.config")
                    .GetCurrentClassLogger();
            }
            catch (Exception exc)
            {
                logger = null;
                Console.WriteLine($"Unhandled exception while trying to configure NLog: {exc}");
            }

            // ExceptionObject is typed as object, so a thrown value that is not an Exception takes
            // the else branch and is logged through the event args' string form.
            Exception pipeException = exception.ExceptionObject as Exception;
            if (pipeException != null)
            {
                logger?.Fatal(pipeException, "Unhandled exception - process crash:");
                Console.WriteLine($"Unhandled exception - process crash: {pipeException}");
            }
            else
            {
                logger?.Fatal($"Unhandled exception, not an exception type: {exception}");
                Console.WriteLine($"Unhandled exception, not an exception type: {exception}");
            }

            logger?.Info("[INIT] AuthService exiting.");
            Console.WriteLine("AuthService exiting because of unhandled exception.");

            // Ensure to flush and stop internal timers/threads before application-exit (Avoid segmentation faults on Linux)
            LogManager.Shutdown();

            // Ends the process with the same -1 code Main uses for fatal errors, only after the
            // logs have been flushed.
            Environment.Exit(-1);
        }
    }
}
