/*
 * Records one FamiliarPenguin2A familiar: its name, whether it was renamed, its birth ticks, its
 * level and the food eaten since the last reset. The fields round-trip through BSON under five
 * keys that GetAsBSON writes, SetViaBSON reads when present and DoesValidate requires. Level
 * updates through the methods stop at ConfigData.familiarMaxLevel, and conversion to or from a
 * world item always fails.
 */
using System;
using Kernys.Bson;
using UnityEngine;

public class FamiliarPenguin2AInventoryData : InventoryItemBase, InventoryIFamiliar {
	private static readonly string nameKey = "name";
	private static readonly string isNameChangedKey = "isNameChanged";
	private static readonly string dateOfBirthTicksKey = "dateOfBirthTicks";
	private static readonly string levelKey = "level";
	private static readonly string foodEatenKey = "foodEaten";

	public bool isNameChanged = false;
	public long dateOfBirthTicks;
	public string name = string.Empty;
	public int foodEaten = 0;

	public int level = 1;

	public FamiliarPenguin2AInventoryData() : base(World.BlockType.FamiliarPenguin2A) {
		// Every new instance is stamped with the current JalvovikTime ticks. A load that carries
		// the key replaces the stamp.
		dateOfBirthTicks = JalvovikTime.Get().Ticks;
	}

	// SERIALIZATION

	public override BSONObject GetAsBSON() {
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[nameKey] = name;
		bson[isNameChangedKey] = isNameChanged;
		bson[dateOfBirthTicksKey] = dateOfBirthTicks;
		bson[levelKey] = level;
		bson[foodEatenKey] = foodEaten;
		return bson;
	}

	public override void SetViaBSON(BSONObject bson) {
		// Base data is read before the familiar keys. Any key that is not in the document is
		// skipped and its field is left as it was.
		ReadBaseDataFromBSON(bson);
		if (bson.ContainsKey(nameKey)) {
			name = (string)bson[nameKey];
		}

		if (bson.ContainsKey(isNameChangedKey)) {
			isNameChanged = (bool)bson[isNameChangedKey];
		}

		if (bson.ContainsKey(dateOfBirthTicksKey)) {
			dateOfBirthTicks = (long)bson[dateOfBirthTicksKey];
		}

		if (bson.ContainsKey(levelKey)) {
			level = (int)bson[levelKey];
		}

		if (bson.ContainsKey(foodEatenKey)) {
			foodEaten = (int)bson[foodEatenKey];
		}
	}
		
	// Helper for serialization validation.  A top-level TryParse should happen somewhere,
	// unserializing into a BSONObject.  From there, the upper-level serialization base
	// is parsed, then specific-serialization is checked with this function.  The
	// converse is then true:  the false of this function means presistence should not occur.
	public override bool DoesValidate(BSONObject bson) {
		if (!ValidateKeys(bson)) {
			return false;
		}
		return true;
	}

	private bool ValidateKeys(BSONObject bson) {
		// Stops at the first missing key. Only the five familiar keys are checked here, and only
		// for presence.
		return
			bson.ContainsKey(nameKey) &&
			bson.ContainsKey(isNameChangedKey) &&
			bson.ContainsKey(dateOfBirthTicksKey) &&
			bson.ContainsKey(levelKey) &&
			bson.ContainsKey(foodEatenKey);
	}
		
	public override bool Equals(object obj) {
		bool isEqual =
			base.Equals(obj) &&
			name.Equals(((FamiliarPenguin2AInventoryData)obj).name) &&
			isNameChanged == ((FamiliarPenguin2AInventoryData)obj).isNameChanged &&
			dateOfBirthTicks == ((FamiliarPenguin2AInventoryData)obj).dateOfBirthTicks &&
			level == ((FamiliarPenguin2AInventoryData)obj).level &&
			foodEaten == ((FamiliarPenguin2AInventoryData)obj).foodEaten;
		return isEqual;
	}

	public override int GetHashCode() {
		// Only base state is hashed, so familiars that differ just in name, level or food land on
		// the same hash.
		return base.GetHashCode();
	}

	public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success) {
		success = false;
		return null;
	}

	public sealed override bool CopyFromWorldItemBase(WorldItemBase itemToConvert) {
		// Always returns false, and nothing is copied from the world item.
		return false;
	}

	// INVENTORY IFamiliar INTERFACE

	public void SetName(string name) {
		this.name = name;
	}

	public string GetName() {
		return name;
	}

	public void SetNameIsChanged() {
		isNameChanged = true;
	}

	public bool GetIsNameChanged() {
		return isNameChanged;
	}

	// Date of birth
	public void SetDateOfBirthTicks(long dateOfBirthTicks) {
		// Accepts any tick value, with no range check against the current time.
		this.dateOfBirthTicks = dateOfBirthTicks;
	}

	public long GetDateOfBirthTicks() {
		return dateOfBirthTicks;
	}

	// Level management
	public void SetLevel(int newLevel) {
		level = newLevel;
		if (level > ConfigData.familiarMaxLevel) {
			level = ConfigData.familiarMaxLevel;
		}
	}

	public void IncreaseLevel() {
		level++;
		// The level is incremented and then clamped. If the max is 3, a level-3 familiar goes to 4
		// and back to 3.
		if (level > ConfigData.familiarMaxLevel) {
			level = ConfigData.familiarMaxLevel;
		}
	}

	public int GetLevel() {
		return level;
	}

	public void ClearFoodEaten() {
		// Clears only the food count and leaves the level as it is.
		foodEaten = 0;
	}

	public int GetFoodEatenThisLevel() {
		return foodEaten;
	}

	public void Feed(int amount=1) {
		foodEaten += amount;
	}

}
