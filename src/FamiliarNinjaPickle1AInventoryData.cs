/*
 * Models one FamiliarNinjaPickle1A familiar as a plain record of name, rename flag, birth ticks,
 * level and food eaten. GetAsBSON saves it and SetViaBSON restores it under the same five keys.
 * DoesValidate tells whether a document has every key before it is used. SetLevel and
 * IncreaseLevel cap the level at ConfigData.familiarMaxLevel, and Feed and ClearFoodEaten manage
 * food separately from the level.
 */
using System;
using Kernys.Bson;
using UnityEngine;

public class FamiliarNinjaPickle1AInventoryData : InventoryItemBase, InventoryIFamiliar {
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

	public FamiliarNinjaPickle1AInventoryData() : base(World.BlockType.FamiliarNinjaPickle1A) {
		// The birth time defaults to the moment of construction. It is replaced on load whenever
		// the document has dateOfBirthTicks.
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
		// Base fields are read first. Each familiar key is then applied only if present, so a
		// document without foodEaten leaves the count at 0 from the field initializer.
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
		return
			bson.ContainsKey(nameKey) &&
			bson.ContainsKey(isNameChangedKey) &&
			bson.ContainsKey(dateOfBirthTicksKey) &&
			bson.ContainsKey(levelKey) &&
			bson.ContainsKey(foodEatenKey);
	}
		
	public override bool Equals(object obj) {
		// Because && short-circuits, the casts run only when base.Equals is true. All five fields
		// must then match, with the name compared ordinally.
		bool isEqual =
			base.Equals(obj) &&
			name.Equals(((FamiliarNinjaPickle1AInventoryData)obj).name) &&
			isNameChanged == ((FamiliarNinjaPickle1AInventoryData)obj).isNameChanged &&
			dateOfBirthTicks == ((FamiliarNinjaPickle1AInventoryData)obj).dateOfBirthTicks &&
			level == ((FamiliarNinjaPickle1AInventoryData)obj).level &&
			foodEaten == ((FamiliarNinjaPickle1AInventoryData)obj).foodEaten;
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
		// Copying from a world item always reports failure and changes nothing.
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
		// Only values above ConfigData.familiarMaxLevel are lowered. With a max of 10, 15 becomes
		// 10 and -3 stays -3.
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
		// This resets only the food counter and leaves the level untouched, so levelling up and
		// clearing food are separate calls.
		foodEaten = 0;
	}

	public int GetFoodEatenThisLevel() {
		return foodEaten;
	}

	public void Feed(int amount=1) {
		// The amount is added with no cap or check. Feed(-2) lowers the count, and int arithmetic
		// wraps if the total passes int.MaxValue.
		foodEaten += amount;
	}
}
