/*
 * Inventory data for a trophy block that records a world name, a winner name and the award time in
 * ticks. It round-trips these values through BSON next to the base class name and block type. It
 * copies them to and from a WotwTrophyData world item, and formats the award time as an ISO week
 * and week-year.
 */
using System;
using System.Globalization;
using Kernys.Bson;

public class WotwTrophyInventoryData : InventoryItemBase, InventoryIWotwTrophy
{
	public WotwTrophyInventoryData() : base(World.BlockType.WotwTrophy)
	{
	}

	public override BSONObject GetAsBSON()
	{
		BSONObject bsonobject = new BSONObject();
		base.WriteBaseDataToBSON(bsonobject, base.GetType().Name);
		bsonobject[WotwTrophyInventoryData.worldnameKey] = this.worldname;
		bsonobject[WotwTrophyInventoryData.winnernameKey] = this.winnername;
		bsonobject[WotwTrophyInventoryData.awardedticksKey] = this.awardedticks;
		return bsonobject;
	}

	/// <summary>
	/// Missing keys leave the current values in place, so a partial document gives a fresh object
	/// empty names or zero ticks. DoesValidate is the check that all three keys are present.
	/// </summary>
	public override void SetViaBSON(BSONObject bson)
	{
		base.ReadBaseDataFromBSON(bson);
		if (bson.ContainsKey(WotwTrophyInventoryData.worldnameKey))
		{
			this.worldname = (string)bson[WotwTrophyInventoryData.worldnameKey];
		}
		if (bson.ContainsKey(WotwTrophyInventoryData.winnernameKey))
		{
			this.winnername = (string)bson[WotwTrophyInventoryData.winnernameKey];
		}
		if (bson.ContainsKey(WotwTrophyInventoryData.awardedticksKey))
		{
			this.awardedticks = (long)bson[WotwTrophyInventoryData.awardedticksKey];
		}
	}

	public override bool DoesValidate(BSONObject bson)
	{
		return this.ValidateKeys(bson);
	}

	private bool ValidateKeys(BSONObject bson)
	{
		return bson.ContainsKey(WotwTrophyInventoryData.worldnameKey) && bson.ContainsKey(WotwTrophyInventoryData.winnernameKey) && bson.ContainsKey(WotwTrophyInventoryData.awardedticksKey);
	}

	/// <summary>
	/// The casts run only after base.Equals has confirmed the same runtime type. Hashing on block
	/// type alone stays consistent, because equal objects share it.
	/// </summary>
	public override bool Equals(object obj)
	{
		return base.Equals(obj) && this.worldname.Equals(((WotwTrophyInventoryData)obj).worldname) && this.winnername.Equals(((WotwTrophyInventoryData)obj).winnername) && this.awardedticks == ((WotwTrophyInventoryData)obj).awardedticks;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public void SetInfo(string worldname, string playername, long awardedtimeinticks)
	{
		this.worldname = worldname;
		this.winnername = playername;
		this.awardedticks = awardedtimeinticks;
	}

	public void SetInfo(ITrophy trophyBlock)
	{
		this.worldname = trophyBlock.GetWorldName();
		this.winnername = trophyBlock.GetWinnerName();
		this.awardedticks = trophyBlock.GetAwardedTicks();
	}

	/// <summary>
	/// Writes this data into the given item when it is a WotwTrophyData and returns that same
	/// object. Any other item gives null with success false.
	/// </summary>
	public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success)
	{
		WotwTrophyData wotwTrophyData = itemToConvert as WotwTrophyData;
		if (wotwTrophyData != null)
		{
			wotwTrophyData.SetInfo(this);
			success = true;
			return wotwTrophyData;
		}
		success = false;
		return null;
	}

	public sealed override bool CopyFromWorldItemBase(WorldItemBase itemToConvert)
	{
		WotwTrophyData wotwTrophyData = itemToConvert as WotwTrophyData;
		if (wotwTrophyData != null)
		{
			this.SetInfo(wotwTrophyData);
			return true;
		}
		return false;
	}

	public string GetWorldName()
	{
		return this.worldname;
	}

	public string GetWinnerName()
	{
		return this.winnername;
	}

	public long GetAwardedTicks()
	{
		return this.awardedticks;
	}

	/// <summary>
	/// Computes the ISO 8601 week-year. Sunday is renumbered 7, and the date moves to the Thursday
	/// of its Monday-based week, whose year is the week's year. A Sunday moves 4 - 7 = -3 days, so
	/// days near the turn of the year can report the neighbouring year.
	/// </summary>
	public int GetYear()
	{
		DateTime dateTime = new DateTime(this.awardedticks);
		int isoDayOfWeek = (dateTime.DayOfWeek == DayOfWeek.Sunday) ? 7 : (int)dateTime.DayOfWeek;
		return dateTime.AddDays(4 - isoDayOfWeek).Year;
	}

	/// <summary>
	/// Moving Monday to Wednesday forward three days places them in the same week as their
	/// Thursday. That makes GetWeekOfYear with FirstFourDayWeek and Monday match ISO 8601 week
	/// numbers, including week 1 for some late-December days.
	/// </summary>
	public int GetWeek()
	{
		DateTime d = new DateTime(this.awardedticks);
		DayOfWeek dayOfWeek = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(d);
		if (dayOfWeek >= DayOfWeek.Monday && dayOfWeek <= DayOfWeek.Wednesday)
		{
			d = d.AddDays(3.0);
		}
		return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
	}

	public string GetFormattedTime()
	{
		return string.Format("{0}/{1}", this.GetWeek(), this.GetYear());
	}

	private static readonly string worldnameKey = "worldname";

	private static readonly string winnernameKey = "winnername";

	private static readonly string awardedticksKey = "awardedticks";

	public string worldname = string.Empty;

	public string winnername = string.Empty;

	public long awardedticks;
}
