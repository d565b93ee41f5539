/*
 * Holds a FamiliarPenguin1A familiar's name, rename flag, birth ticks, level and food eaten. It
 * saves and loads them as BSON over five fixed keys added after the base item data. SetViaBSON
 * tolerates missing keys, while DoesValidate rejects any document that lacks one. The two level
 * setters cap the level at ConfigData.familiarMaxLevel, and food is a free counter raised by Feed.
 */
using System;
using Kernys.Bson;
using UnityEngine;

public class FamiliarPenguin1AInventoryData : InventoryItemBase, InventoryIFamiliar {
	private static readonly string nameKey = "name";
	private static readonly string isNameChangedKey = "isNameChanged";
	private static readonly string dateOfBirthTicksKey = "dateOfBirthTicks";
	private static readonly string levelKey = "level";
	private static readonly string foodEatenKey = "foodEaten";

	public bool isNameChanged = false;
	public long dateOfBirthTicks;
	public string name = string.Empty;
	/// <summary>
	/// Counts food eaten since the counter was last cleared. Nothing in this class ties it to the
	/// level.
	/// </summary>
	public int foodEaten = 0;

	public int level = 1;

	public FamiliarPenguin1AInventoryData() : base(World.BlockType.FamiliarPenguin1A) {
		dateOfBirthTicks = JalvovikTime.Get().Ticks;
	}

	// SERIALIZATION

	public override BSONObject GetAsBSON() {
		BSONObject bson = new BSONObject();
		// Base data is written first, then five keys whose names must match SetViaBSON and
		// ValidateKeys for a round trip to work.
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[nameKey] = name;
		bson[isNameChangedKey] = isNameChanged;
		bson[dateOfBirthTicksKey] = dateOfBirthTicks;
		bson[levelKey] = level;
		bson[foodEatenKey] = foodEaten;
		return bson;
	}

	public override void SetViaBSON(BSONObject bson) {
		// Keys are applied only when present, so missing ones keep their current values. For a new
		// object that means an empty name, false, the construction time, level 1 and 0 food.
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
		// Fails exactly when ValidateKeys finds a missing familiar key.
		if (!ValidateKeys(bson)) {
			return false;
		}
		return true;
	}

	private bool ValidateKeys(BSONObject bson) {
		return
			bson.ContainsKey(nameKey) &&
			bson.ContainsKey(isNameChangedKey) &&
			bson.ContainsKey(dateOfBirthTicksKey) &&
			bson.ContainsKey(levelKey) &&
			bson.ContainsKey(foodEatenKey);
	}
		
	public override bool Equals(object obj) {
		// The && chain casts obj only after base.Equals succeeds. It then requires every familiar
		// field to match, with the name compared ordinally.
		bool isEqual =
			base.Equals(obj) &&
			name.Equals(((FamiliarPenguin1AInventoryData)obj).name) &&
			isNameChanged == ((FamiliarPenguin1AInventoryData)obj).isNameChanged &&
			dateOfBirthTicks == ((FamiliarPenguin1AInventoryData)obj).dateOfBirthTicks &&
			level == ((FamiliarPenguin1AInventoryData)obj).level &&
			foodEaten == ((FamiliarPenguin1AInventoryData)obj).foodEaten;
		return isEqual;
	}

	public override int GetHashCode() {
		return base.GetHashCode();
	}

	public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success) {
		// Never converts: success is always false and null is returned. Because the method is
		// sealed, subclasses keep this behaviour.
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
		// Only the top is capped. With a max of 10, SetLevel(11) stores 10 and SetLevel(0) stores
		// 0.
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
		// The count has no bound. Feed() adds 1 and Feed(3) adds 3, and the total only drops
		// through a negative amount, ClearFoodEaten or a load.
		foodEaten += amount;
	}
}
