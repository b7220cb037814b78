namespace ConvertIP.Types;

/// <summary>
/// Temperatures in degrees Celsius read from the R5 status: the board, its limit, and the two
/// SFP modules.
/// </summary>
public record TemperatureStatus
{
    public int Temperature { get; init; }
    public int TemperatureLimit { get; init; }
    public int Sfp1ModuleTemperature { get; init; }
    public int Sfp2ModuleTemperature { get; init; }
}
