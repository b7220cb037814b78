namespace FrameworkExt;

public static class MathHelper
{
    /// <summary>
    /// Smallest prime number greater than or equal to <paramref name="value"/> (2 for anything below 2).
    /// </summary>
    public static int GetNextPrimeNumber(int value)
    {
        for (int candidate = Math.Max(value, 2); ; candidate++)
        {
            if (IsPrime(candidate))
            {
                return candidate;
            }
        }
    }

    private static bool IsPrime(int value)
    {
        for (int divisor = 2; (long)divisor * divisor <= value; divisor++)
        {
            if (value % divisor == 0)
            {
                return false;
            }
        }

        return true;
    }
}
