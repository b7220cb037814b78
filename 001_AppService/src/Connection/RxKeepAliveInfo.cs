/*
 * Immutable record holding a transmitter's address, hostname, keep-alive interval and
 * connection-lost handler, compared by value.
 */
using AppService.Managers;

namespace AppService.Connection;

public record RxKeepAliveInfo (string TransmitterAddress, string TransmitterHostname, TimeSpan Interval, IRxKeepAliveProcessor.ConnectionLostHandler Handler);
