namespace AppService.Stats;

/// <summary>
/// Base object of the stats manager; the figures are published as they are read, none is held.
/// </summary>
public class StatsData
{
}
