/*
 * Stands in for a DNS client by answering a fixed DNS-SD chain built from the values passed to its
 * constructor. A PTR query for the service name returns one instance name, and SRV and TXT queries
 * on that instance return its target host, port and priority. Forward and reverse resolves map the
 * two configured hosts to their addresses and back. NmosRegisterProviderTestsData supplies shared
 * constants and builds registry information records.
 */
using System.Net;
using InternalTypes.Nmos;
using Makaretu.Dns;
using Microsoft.Extensions.Logging.Abstractions;

namespace Discovery.Tests.NmosRegister;

internal class MockDnsClient : IDnsClient
{
    private readonly string baseServerDomain;

    private readonly string nmosServerPrefix;

    private readonly string serviceName;

    private readonly IPAddress baseServerAddress;

    private readonly IPAddress nmosServerTargetAddress;

    /// <summary>
    /// Cast to ushort when it is placed in the SRV record.
    /// </summary>
    private readonly int nmostPort;

    private readonly int priority;
    
    internal MockDnsClient(
        string baseServerDomain,
        string nmosServerPrefix,
        string serviceName,
        IPAddress baseServerAddress,
        IPAddress nmosServerTargetAddress,
        int port,
        int priority)
    {
        this.baseServerDomain = baseServerDomain;
        this.nmosServerPrefix = nmosServerPrefix;
        this.serviceName = serviceName;
        this.baseServerAddress = baseServerAddress;
        this.nmosServerTargetAddress = nmosServerTargetAddress;
        this.nmostPort = port;
        this.priority = priority;
    }
    
    /// <summary>
    /// Always reads false and ignores any assignment.
    /// </summary>
    public bool ThrowResponseError { get => false; set { } }

    /// <summary>
    /// With baseServerDomain "domain1.com", prefix "prefix" and service name S, a PTR query for
    /// "S.domain1.com" answers "prefix.S.domain1.com". An SRV query on that name answers target
    /// "prefix.domain1.com" with the configured port, and a TXT query answers four strings
    /// including "pri=" followed by the configured priority. Any other name or record type returns
    /// a Message with no answers.
    /// </summary>
    public Task<Message> QueryAsync(DomainName name, DnsType rtype, CancellationToken cancel = default)
    {
        Message response = new Message();
        
        if (name.ToString() == $"{serviceName}.{baseServerDomain}")
        {
            if (rtype == DnsType.PTR)
            {
                PTRRecord ptrRecord = new PTRRecord
                {
                    DomainName = $"{nmosServerPrefix}.{serviceName}.{baseServerDomain}",
                };
                
                response.Answers.Add(ptrRecord);
            }
        }
        else if (name.ToString() == $"{nmosServerPrefix}.{serviceName}.{baseServerDomain}")
        {
            if (rtype == DnsType.SRV)
            {
                SRVRecord item = new SRVRecord
                {
                    Target = $"{nmosServerPrefix}.{baseServerDomain}",
                    Port = (ushort)nmostPort
                };
                
                response.Answers.Add(item);
            }
            else if (rtype == DnsType.TXT)
            {
                TXTRecord item = new TXTRecord
                {
                    Strings = new List<string> { "api_ver=v1.0,v1.1,v1.2,v1.3", $"pri={priority}", "api_proto=http", "api_auth=false"},
                };
                
                response.Answers.Add(item);
            }
        }
        
        return Task.FromResult(response);
    }

    /// <summary>
    /// Only the base domain and the prefixed host resolve, each to a single address; any other name
    /// yields an empty sequence.
    /// </summary>
    public Task<IEnumerable<IPAddress>> ResolveAsync(DomainName name, CancellationToken cancel = default)
    {
        List<IPAddress> addresses = new List<IPAddress>();
        
        if (name == baseServerDomain)
        {
            addresses.Add(baseServerAddress);
        }
        else if (name == $"{nmosServerPrefix}.{baseServerDomain}")
        {
            addresses.Add(nmosServerTargetAddress);
        }
        
        return Task.FromResult(addresses.AsEnumerable());
    }

    /// <summary>
    /// Reverses the forward map: the base address gives the base domain, and the target address
    /// gives the prefixed host.
    /// </summary>
    public Task<DomainName> ResolveAsync(IPAddress address, CancellationToken cancel = default)
    {
        string host = string.Empty;
        
        if (address == baseServerAddress)
        {
            host = baseServerDomain;
        }
        else if (address == nmosServerTargetAddress)
        {
            host = $"{nmosServerPrefix}.{baseServerDomain}";
        }
        
        return Task.FromResult(new DomainName(host));
    }

    /// <summary>
    /// This and the members below are not modelled and throw NotSupportedException, so a test that
    /// reaches one fails with that exception.
    /// </summary>
    public void Dispose()
    {
        throw new NotSupportedException();
    }

    public ushort NextQueryId()
    {
        throw new NotSupportedException();
    }

    public Task<Message> QueryAsync(Message request, CancellationToken cancel = default)
    {
        throw new NotSupportedException();
    }

    public Task<Message> ResolveAsync(Message request, CancellationToken cancel = default)
    {
        throw new NotSupportedException();
    }

    public Task<Message> SecureQueryAsync(DomainName name, DnsType rtype, CancellationToken cancel = default)
    {
        throw new NotSupportedException();
    }
}

internal static class NmosRegisterProviderTestsData
{
    internal const string Domain1 = "domain1.com";

    internal const string Domain2 = "domain2.com";

    internal const string DomainPrefix1 = "prefix";

    internal const string Domain4 = "domain4.com";

    internal static readonly IPAddress ServerAddress1 = new IPAddress(new byte[] {192, 168, 0, 1 });

    internal static readonly IPAddress ServerAddress2 = new IPAddress(new byte[] { 192, 168, 0, 2 });

    internal static readonly IPAddress ServerAddress3 = new IPAddress(new byte[] { 192, 168, 0, 3 });

    internal static readonly IPAddress ServerAddress4 = new IPAddress(new byte[] { 192, 168, 0, 4 });

    internal const int Port1 = 1;

    internal const int Port2 = 2;

    internal const int Port3 = 3;
    
    /// <summary>
    /// Puts the same method, address, API version V1_3, priority, Http protocol and false flag into
    /// both entries. Query and Registration differ only in the third argument, 1 versus 2.
    /// </summary>
    internal static NmosRegistryServerInformation CreateRegistryInfo(NmosAnnouncementMethod method, string ipAddress, int priority)
    {
        return new NmosRegistryServerInformation
        {
            Query = new NmosRegistryServiceInformation(method, ipAddress, 1, new List<NmosApiVersion> { NmosApiVersion.V1_3 }, priority, NmosHttpProtocol.Http, false),
            Registration = new NmosRegistryServiceInformation(method, ipAddress, 2, new List<NmosApiVersion> { NmosApiVersion.V1_3 }, priority, NmosHttpProtocol.Http, false),
        };
    }
}
