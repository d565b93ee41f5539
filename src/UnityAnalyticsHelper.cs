/*
 * Sends custom Unity Analytics events for the start and end of a nether round. Gem counts are
 * reported as range strings, not raw numbers. The end and success events add crystal gems to the
 * round total and bucket the sum with GetTotalGemsString. The fail event reports crystal gems
 * alone, using the finer GetNetherCrystalGemsString buckets.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public static class UnityAnalyticsHelper
{
    public static void TrackNetherEnd(bool survivedToEnd, int totalGems, int gemsFromNetherCrystals)
    {
        // Example: 250 gems plus 60 from crystals gives 310, reported as "301-500".
        totalGems += gemsFromNetherCrystals;
        string totalGemsString = GetTotalGemsString( totalGems );
        Analytics.CustomEvent("netherEnd", new Dictionary<string, object>
        {
            { "survivedToEnd", survivedToEnd },
            { "totalGems", totalGemsString }
        });
    }

    public static void TrackNetherEndSuccess(int totalGems, int gemsFromNetherCrystals)
    {
        totalGems += gemsFromNetherCrystals;
        string totalGemsString = GetTotalGemsString( totalGems );
        Analytics.CustomEvent("netherEndSuccess", new Dictionary<string, object>
        {
            { "totalGems", totalGemsString }
        });
    }

    public static void TrackNetherEndFail(int gemsFromNetherCrystals)
    {
        // Only crystal gems are counted on failure. For example, 150 is reported as "101-200".
        int totalGems = gemsFromNetherCrystals;
        string totalGemsString = GetNetherCrystalGemsString( totalGems );
        Analytics.CustomEvent("netherEndFail", new Dictionary<string, object>
        {
            { "totalGems", totalGemsString }
        });
    }

    public static void TrackNetherStart()
    {
        Analytics.CustomEvent("netherStart");
    }

    /// <summary>
    /// The chain covers every int, so the initial "0" is never what gets returned. Boundaries are
    /// inclusive at the top: 100 gives "0-100", 101 gives "101-300", 1000 gives "901-xxx". Negative
    /// totals fall into "0-100".
    /// </summary>
    private static string GetTotalGemsString(int totalGems)
    {
        string totalGemsString = "0";
        if (totalGems == 0) totalGemsString = "0";
        else if (totalGems <= 100) totalGemsString = "0-100";
        else if (totalGems > 100 && totalGems <= 300) totalGemsString = "101-300";
        else if (totalGems > 300 && totalGems <= 500) totalGemsString = "301-500";
        else if (totalGems > 500 && totalGems <= 700) totalGemsString = "501-700";
        else if (totalGems > 700 && totalGems <= 900) totalGemsString = "701-900";
        else if (totalGems > 900) totalGemsString = "901-xxx";

        return totalGemsString;
    }

    /// <summary>
    /// Uses 100-wide buckets up to 500. For example, 200 gives "101-200", 201 gives "201-300", and
    /// anything above 500 gives "501-xxx".
    /// </summary>
    private static string GetNetherCrystalGemsString(int totalGems)
    {
        string totalGemsString = "0";
        if (totalGems == 0) totalGemsString = "0";
        else if (totalGems <= 100) totalGemsString = "0-100";
        else if (totalGems > 100 && totalGems <= 200) totalGemsString = "101-200";
        else if (totalGems > 200 && totalGems <= 300) totalGemsString = "201-300";
        else if (totalGems > 300 && totalGems <= 400) totalGemsString = "301-400";
        else if (totalGems > 400 && totalGems <= 500) totalGemsString = "401-500";
        else if (totalGems > 500) totalGemsString = "501-xxx";

        return totalGemsString;
    }
}
