/*
 * Keeps the saved state of one FamiliarGremlin5C familiar: its name, a renamed flag, birth ticks,
 * level and food eaten. GetAsBSON writes the base item data and then five fixed keys, and
 * SetViaBSON reads the same keys back. DoesValidate only confirms that all five keys exist. The
 * level setters cap the level at ConfigData.familiarMaxLevel, while Feed raises the food counter
 * and ClearFoodEaten resets it.
 */
using System;
using Kernys.Bson;
using UnityEngine;

public class FamiliarGremlin5CInventoryData : InventoryItemBase, InventoryIFamiliar {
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

	public FamiliarGremlin5CInventoryData() : base(World.BlockType.FamiliarGremlin5C) {
		// The birth time is stamped when the object is built. SetViaBSON overwrites it whenever
		// the stored document carries the key, so only a new familiar keeps this time.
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
		// Each key is read only if it is present, so a missing key leaves the current value. For a
		// new object that means an empty name, false, the construction time, level 1 and 0 food.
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
		// This checks that the keys are present, not what type their values have. The && chain
		// stops at the first absent key, and any one missing key makes DoesValidate return false.
		return
			bson.ContainsKey(nameKey) &&
			bson.ContainsKey(isNameChangedKey) &&
			bson.ContainsKey(dateOfBirthTicksKey) &&
			bson.ContainsKey(levelKey) &&
			bson.ContainsKey(foodEatenKey);
	}
		
	public override bool Equals(object obj) {
		// Because && short-circuits, the casts below run only after base.Equals returns true. The
		// name comparison is ordinal and case-sensitive.
		bool isEqual =
			base.Equals(obj) &&
			name.Equals(((FamiliarGremlin5CInventoryData)obj).name) &&
			isNameChanged == ((FamiliarGremlin5CInventoryData)obj).isNameChanged &&
			dateOfBirthTicks == ((FamiliarGremlin5CInventoryData)obj).dateOfBirthTicks &&
			level == ((FamiliarGremlin5CInventoryData)obj).level &&
			foodEaten == ((FamiliarGremlin5CInventoryData)obj).foodEaten;
		return isEqual;
	}

	public override int GetHashCode() {
		return base.GetHashCode();
	}

	public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success) {
		success = false;
		return null;
	}

	public sealed override bool CopyFromWorldItemBase(WorldItemBase itemToConvert) {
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
		this.dateOfBirthTicks = dateOfBirthTicks;
	}

	public long GetDateOfBirthTicks() {
		return dateOfBirthTicks;
	}

	// Level management
	public void SetLevel(int newLevel) {
		level = newLevel;
		// The level is clamped from above only. With a max of 10, SetLevel(12) stores 10, while 0
		// or a negative value is kept as given.
		if (level > ConfigData.familiarMaxLevel) {
			level = ConfigData.familiarMaxLevel;
		}
	}

	public void IncreaseLevel() {
		level++;
		if (level > ConfigData.familiarMaxLevel) {
			level = ConfigData.familiarMaxLevel;
		}
	}

	public int GetLevel() {
		return level;
	}

	public void ClearFoodEaten() {
		foodEaten = 0;
	}

	public int GetFoodEatenThisLevel() {
		return foodEaten;
	}

	public void Feed(int amount=1) {
		// The count has no bound. The amount is added as given, so a negative amount lowers it,
		// and only ClearFoodEaten or a load resets it.
		foodEaten += amount;
	}


}
