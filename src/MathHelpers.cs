/*
 * Rounds a positive odd integer up to the next even number, in place.
 */
using UnityEngine;

public static class MathHelpers
{
    public static void RoundUpToEven(ref int num)
    {
        // In C#, a negative odd number gives a remainder of -1, so negative values stay unchanged;
        // 7 becomes 8.
        if ((num % 2) == 1)
        {
            num += 1;
        }
    }
}
