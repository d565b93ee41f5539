/*
 * Records a trophy's world name, winner name and award time in ticks. It serializes these to BSON,
 * restores them, and copies them from an inventory trophy. GetWeek and GetFormattedTime turn the
 * ticks into a Monday-based week number with four-day first weeks, and pair it with the year of
 * that week's Thursday. GetYear instead returns the plain calendar year, so near New Year the two
 * years can differ.
 */
using System;
using System.Globalization;

public class WotwTrophyData : WorldItemBase, ITrophy
{
    private static readonly string worldnameKey = "worldname";

    private static readonly string winnernameKey = "winnername";

    private static readonly string awardedticksKey = "awardedticks";

    public string worldname = string.Empty;

    public string winnername = string.Empty;

    public long awardedticks = 0L;

    public WotwTrophyData() : base(0, World.BlockType.WotwTrophy)
    {
    }

    public WotwTrophyData(int itemId) : base(itemId, World.BlockType.WotwTrophy)
    {
    }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject bson = new Kernys.Bson.BSONObject();
        base.WriteBaseDataToBSON(bson, base.GetType().Name);
        bson[WotwTrophyData.worldnameKey] = worldname;
        bson[WotwTrophyData.winnernameKey] = winnername;
        bson[WotwTrophyData.awardedticksKey] = awardedticks;
        return bson;
    }

    public override void SetViaBSON(Kernys.Bson.BSONObject bson)
    {
        base.ReadBaseDataFromBSON(bson);
        
        // Each value is read only if its key is present, so missing keys keep the defaults of an
        // empty string or 0 ticks.
        if (bson.ContainsKey(WotwTrophyData.worldnameKey))
            worldname = (string)bson[WotwTrophyData.worldnameKey];
        if (bson.ContainsKey(WotwTrophyData.winnernameKey))
            winnername = (string)bson[WotwTrophyData.winnernameKey];
        if (bson.ContainsKey(WotwTrophyData.awardedticksKey))
            awardedticks = (long)bson[WotwTrophyData.awardedticksKey];
    }

    public override bool DoesValidate(Kernys.Bson.BSONObject bson)
    {
        if (!ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(Kernys.Bson.BSONObject bson)
    {
        // Validation requires all three trophy keys. The value types are not checked.
        return bson.ContainsKey(WotwTrophyData.worldnameKey) && bson.ContainsKey(WotwTrophyData.winnernameKey) &&
                bson.ContainsKey(WotwTrophyData.awardedticksKey);
    }

    public void SetInfo(InventoryItemBase inventoryTrophy)
    {
        // Copies data only from items implementing InventoryIWotwTrophy. Any other item, including
        // null, leaves the fields unchanged.
        if (inventoryTrophy is InventoryIWotwTrophy)
        {
            InventoryIWotwTrophy inventoryWotwTrophy = inventoryTrophy as InventoryIWotwTrophy;

            worldname = inventoryWotwTrophy.GetWorldName();
            winnername = inventoryWotwTrophy.GetWinnerName();
            awardedticks = inventoryWotwTrophy.GetAwardedTicks();
        }
    }

    public string GetWorldName()
    {
        return worldname;
    }

    public string GetWinnerName()
    {
        return winnername;
    }

    public long GetAwardedTicks()
    {
        return awardedticks;
    }

    public int GetYear()
    {
        DateTime date = new DateTime(awardedticks);

        // Calendar year of the award date. For example, on Monday 31 Dec 2007 it returns 2007,
        // while GetFormattedTime gives 1/2008.
        return date.Year;
    }

    public int GetWeek()
    {
        DateTime date = new DateTime(awardedticks);

        DayOfWeek day = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(date);
        // Moving Monday–Wednesday dates three days ahead makes GetWeekOfYear give the week whose
        // Thursday decides it. For example, Monday 31 Dec 2007 becomes 3 Jan 2008, which is week
        // 1, instead of week 53 of 2007.
        if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
        {
            date = date.AddDays(3);
        }

        // Return the week of our adjusted day
        return System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
    }

    public string GetFormattedTime()
    {
        int week = GetWeek();
        DateTime date = new DateTime(awardedticks);
        // Maps DayOfWeek so that Monday is 0 and Sunday is 6. Then AddDays(3 - dayIndex) lands on
        // that week's Thursday, whose year goes with the week number. For example, 31 Dec 2007
        // gives index 0, then 3 Jan 2008, so the string is 1/2008.
        int dayIndex = ((int)System.Globalization.CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(date) + 6) % 7;
        int year = date.AddDays(3 - dayIndex).Year;

        string week_str = String.Format("{0}/{1}", week, year);

        return week_str;
    }
}
