using AppService.Managers;

namespace AppService.Connection;

/// <summary>
/// Last parameter is the callback routine to notify the handler of the event
/// </summary>
public record TxKeepAliveInfo(ITxKeepAliveProcessor.ConnectionExpiredHandler Handler);
