namespace EdidParser;

/// <summary>
/// Integer division helpers used by the CVT/GTF formulas and the rate computations.
/// </summary>
internal static class Utils
{
    /// <summary>
    /// dividend / divisor rounded to the nearest integer, halves up: 7 / 2 gives 4.
    /// </summary>
    public static uint SolvitraTools_RoundedDivision(uint dividend, uint divisor)
    {
        return (uint)(((ulong)dividend + divisor / 2) / divisor);
    }

    /// <summary>
    /// dividend / divisor rounded down: 7 / 2 gives 3.
    /// </summary>
    public static uint SolvitraTools_RoundedDownDivision(uint dividend, uint divisor)
    {
        return dividend / divisor;
    }
}
