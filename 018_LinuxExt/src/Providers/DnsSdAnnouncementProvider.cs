namespace LinuxExt.Providers
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using LinuxExt.Interfaces;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// This class provides the information about the platform to be announced via DNS-SD (dnssd/bonjour) protocol.
    /// </summary>
    public class DnsSdAnnouncementProvider : IDnsSdAnnouncementProvider
    {
        /// <summary>
        /// The DNS-SD service type this device announces, and under which it discovers the others.
        /// </summary>
        public const string ServiceType = "_matrox-netapi-avio2._tcp";
        private const string DnssdAvahiServiceFilePath = "/etc/avahi/services/matrox-netapi-avio2.service";
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsSdAnnouncementProvider"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        public DnsSdAnnouncementProvider(ILoggerFactory loggerFactory)
        {
            this.logger = loggerFactory.CreateLogger<DnsSdAnnouncementProvider>();
        }

        /// <inheritdoc/>
        public void UpdateDnsSdAnnouncedInfo(string key, string value)
        {
            // The key is matched case-insensitively against the name before '=' in each txt-record
            // value; if several records carry the same name, SingleOrDefault throws and the catch
            // below logs it without writing.
            var keyValue = key + "=" + value;
            try
            {
                if (File.Exists(DnssdAvahiServiceFilePath))
                {
                    var dnssdServiceFile = XDocument.Load(DnssdAvahiServiceFilePath);
                    var dnssdServiceTxtRecord = dnssdServiceFile.XPathSelectElements("/service-group/service/txt-record").Where(c => c.Value.StartsWith(key + "=", StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
                    if (dnssdServiceTxtRecord != null)
                    {
                        // The file is saved only when the value really changes, so repeated calls
                        // with the same pair never rewrite it.
                        if (!string.Equals(dnssdServiceTxtRecord.Value, keyValue, StringComparison.InvariantCultureIgnoreCase))
                        {
                            dnssdServiceTxtRecord.SetValue(keyValue);
                            dnssdServiceFile.Save(DnssdAvahiServiceFilePath);
                        }
                        else
                        {
                            // ignore.
                        }
                    }
                    else
                    {
                        // A record is added only to a service of this exact type; if there is
                        // none, nothing is written and nothing is logged.
                        var dnssdServiceType = dnssdServiceFile.XPathSelectElements("/service-group/service/type").Where(c => c.Value.Equals(ServiceType, StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
                        if (dnssdServiceType != null)
                        {
                            // Add a new 'txt-record' element to the service.
                            var newTxtRecord = new XElement("txt-record")
                            {
                                Value = keyValue,
                            };

                            // Insert the new txt-record element
                            if (dnssdServiceType.Parent != null)
                            {
                                dnssdServiceType.Parent?.Add(newTxtRecord);
                            }
                            else
                            {
                                dnssdServiceType.AddAfterSelf(newTxtRecord);
                            }

                            // Save the updated XML back to the file
                            dnssdServiceFile.Save(DnssdAvahiServiceFilePath);

                            this.logger.LogInformation("Successfully wrote {KeyValue} to DNS-SD configuration file.", keyValue);
                        }
                        else
                        {
                            // ignore.
                        }
                    }
                }
                else
                {
                    this.logger.LogError("Could not find DNS-SD service configuration file in path {Path}.", DnssdAvahiServiceFilePath);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including malformed XML, more than one matching record or a
                // failed save, is logged and swallowed; the caller gets no signal.
                this.logger.LogError(ex, "Failed to update the DNS-SD configuration file.");
            }
        }
    }
}
