/*
 * Holds one FamiliarWhale1A familiar's saved state: name, renamed flag, birth ticks, level and
 * food count. GetAsBSON stores the base item data and then the five fields. SetViaBSON restores
 * the base data and any fields whose keys are found, and DoesValidate checks that every key is
 * there. Level changes stop at ConfigData.familiarMaxLevel, and both world-item conversions report
 * failure.
 */
using System;
using Kernys.Bson;
using UnityEngine;

public class FamiliarWhale1AInventoryData : InventoryItemBase, InventoryIFamiliar
{
	public FamiliarWhale1AInventoryData()
		: base(World.BlockType.FamiliarWhale1A)
	{
		// Stamped with the current JalvovikTime ticks; a loaded birth-ticks value replaces it.
		dateOfBirthTicks = JalvovikTime.Get().Ticks;
	}
	
	public override BSONObject GetAsBSON()
	{
		var bson = new BSONObject();
		WriteBaseDataToBSON(bson, GetType().Name);
		
		bson[nameKey] = name;
		bson[isNameChangedKey] = isNameChanged;
		bson[dateOfBirthTicksKey] = dateOfBirthTicks;
		bson[levelKey] = level;
		bson[foodEatenKey] = foodEaten;
		
		return bson;
	}
	
	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
		
		// Reads are guarded per key, so a document without foodEaten leaves the count at 0 on a
		// new object.
		if (bson.ContainsKey(nameKey))
		{
			name = (string)bson[nameKey];
		}
		if (bson.ContainsKey(isNameChangedKey))
		{
			isNameChanged = (bool)bson[isNameChangedKey];
		}
		if (bson.ContainsKey(dateOfBirthTicksKey))
		{
			dateOfBirthTicks = (long)bson[dateOfBirthTicksKey];
		}
		if (bson.ContainsKey(levelKey))
		{
			level = (int)bson[levelKey];
		}
		
		if (bson.ContainsKey(foodEatenKey))
		{
			foodEaten = (int)bson[foodEatenKey];
		}
	}
	
	public override bool DoesValidate(BSONObject bson)
	{
		// Key presence is the only test; value types and base data are not checked here.
		if (!ValidateKeys(bson)) { return false; }
		return true;
	}
	
	private bool ValidateKeys(BSONObject bson)
	{
		return (bson.ContainsKey(nameKey) && bson.ContainsKey(isNameChangedKey) 
		        && bson.ContainsKey(dateOfBirthTicksKey) 
		        && bson.ContainsKey(levelKey) && bson.ContainsKey(foodEatenKey));
	}
	
	public override bool Equals(object obj)
	{
		FamiliarWhale1AInventoryData other = obj as FamiliarWhale1AInventoryData;
		// Base data and all five fields must match, birth ticks included.
		return other != null && base.Equals(obj) 
		&& name.Equals(other.name) 
		&& isNameChanged == other.isNameChanged
		&& dateOfBirthTicks == other.dateOfBirthTicks
		&& level == other.level
		&& foodEaten == other.foodEaten;
	}
	
	public override int GetHashCode()
	{
		return base.GetHashCode(); // This is overridden to make the compiler shut up
	}
	
	public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success)
	{
		success = false;
		return null;
	}
	
	public sealed override bool CopyFromWorldItemBase(WorldItemBase itemToConvert)
	{
		return false;
	}
	
	public void SetName(string name)
	{
		this.name = name;
	}
	
	public string GetName()
	{
		return name;
	}
	
	public void SetNameIsChanged()
	{
		isNameChanged = true;
	}
	
	public bool GetIsNameChanged()
	{
		return isNameChanged;
	}
	
	public void SetDateOfBirthTicks(long dateOfBirthTicks)
	{
		this.dateOfBirthTicks = dateOfBirthTicks;
	}
	
	public long GetDateOfBirthTicks()
	{
		return dateOfBirthTicks;
	}
	
	public void SetLevel(int newLevel)
	{
		// Only the upper bound is enforced: with a maximum of 10, SetLevel(11) stores 10.
		level = newLevel;
		if (level > ConfigData.familiarMaxLevel)
		{
			level = ConfigData.familiarMaxLevel;
		}
	}
	
	public void IncreaseLevel()
	{
		level++;
		if (level > ConfigData.familiarMaxLevel)
		{
			level = ConfigData.familiarMaxLevel;
		}
	}
	
	public int GetLevel()
	{
		return level;
	}
	
	public void ClearFoodEaten()
	{
		// The only way the food count returns to zero; IncreaseLevel does not call it.
		foodEaten = 0;
	}
	
	public int GetFoodEatenThisLevel()
	{
		return foodEaten;
	}
	
	public void Feed(int amount = 1)
	{
		foodEaten += amount;
	}
	
	/// <summary>
	/// GetAsBSON, SetViaBSON and ValidateKeys read these keys, so changing one changes the stored
	/// format in all three.
	/// </summary>
	private static readonly string nameKey =					"name";
	private static readonly string isNameChangedKey = 			"isNameChanged";
	private static readonly string dateOfBirthTicksKey = 		"dateOfBirthTicks";
	private static readonly string levelKey =					"level";
	private static readonly string foodEatenKey =					"foodEaten";
	
	public string		name = string.Empty;
	public bool 		isNameChanged;
	public long			dateOfBirthTicks;
	/// <summary>
	/// Starts at 1; assigning this public field directly skips the cap.
	/// </summary>
	public int			level = 1;
	public int			foodEaten;
}
