/*
 * Asks a local service, over a Unix domain socket at a fixed path, whether any OSD user is
 * connected; the socket provider is built once in the constructor and reused by each call.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LinuxExt.Providers;
using Microsoft.Extensions.Logging;

namespace AuthLocalClient;

public class AuthLocalRequestsProvider : IAuthLocalRequestsProvider
{
    private const string SocketPath = "/var/lib/SolvitraAuth/REST.sock";

    private readonly UnixDomainSocketRequestProvider domainSocketProvider;

    public AuthLocalRequestsProvider(ILoggerFactory loggerFactory)
    {
        domainSocketProvider = new(loggerFactory.CreateLogger<UnixDomainSocketRequestProvider>(), SocketPath);
    }

    public async Task<bool> AnyOsdUserConnectedAsync(CancellationToken token = default)
    {
        // Sends a GET and returns the reply read as a bool.
        return await domainSocketProvider.SendAsync<bool>(HttpMethod.Get,
            $"auth_local/users/anyOsdUserConnected", "", null, null, token);
    }
}
