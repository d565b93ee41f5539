/*
 * Supplies fixed one-letter suffixes for days, hours, minutes and seconds; the language enum is
 * never consulted.
 */
using UnityEngine;

public static class LocalizationHelper
{
    public enum LocalizationLanguages
    {
        English = 1,
        Gibberish = 2
    }

    public static string GetDay()
    {
        
        return "d";
    }
    public static string GetHour()
    {
        
        return "h";
    }
    public static string GetMinute()
    {
        
        return "m";
    }
    public static string GetSecond()
    {
        return "s";
    }


}
