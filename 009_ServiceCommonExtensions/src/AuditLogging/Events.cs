namespace ServiceCommon.AuditLogging;

/// <summary>
/// Settings names that audit entries record for the setting a request changes.
/// </summary>
public static class Events
{
    public const string Stream_Routing_Settings = "Stream routing settings";
    public const string Redundancy = "Stream redundancy";
    public const string Time_Settings = "Time settings";
    public const string NTP_Settings = "NTP settings";
}
