/*
 * Stores one FamiliarNetherBall1A familiar's name, renamed flag, birth ticks, level and food
 * count, and moves them to and from a BSONObject. Saving writes the base item data and then five
 * familiar keys. Loading reads the base data and then each key that is present, and DoesValidate
 * requires all five keys. The level methods cap at ConfigData.familiarMaxLevel, and conversion to
 * or from a world item always fails.
 */
using System;
using Kernys.Bson;
using UnityEngine;

public class FamiliarNetherBall1AInventoryData : InventoryItemBase, InventoryIFamiliar {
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

	public FamiliarNetherBall1AInventoryData() : base(World.BlockType.FamiliarNetherBall1A) {
		dateOfBirthTicks = JalvovikTime.Get().Ticks;
	}

	// SERIALIZATION

	public override BSONObject GetAsBSON() {
		BSONObject bson = new BSONObject();
		// Base item data goes first, tagged with the runtime type name. The five keys after it
		// must stay in step with SetViaBSON and ValidateKeys.
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[nameKey] = name;
		bson[isNameChangedKey] = isNameChanged;
		bson[dateOfBirthTicksKey] = dateOfBirthTicks;
		bson[levelKey] = level;
		bson[foodEatenKey] = foodEaten;
		return bson;
	}

	public override void SetViaBSON(BSONObject bson) {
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
			// The stored level is taken as it is. The ConfigData.familiarMaxLevel cap applies only
			// through SetLevel and IncreaseLevel.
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
		// Returns false as soon as any of the five familiar keys is missing. A document that has
		// all five keys but values of the wrong type still passes here.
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
		bool isEqual =
			base.Equals(obj) &&
			name.Equals(((FamiliarNetherBall1AInventoryData)obj).name) &&
			isNameChanged == ((FamiliarNetherBall1AInventoryData)obj).isNameChanged &&
			dateOfBirthTicks == ((FamiliarNetherBall1AInventoryData)obj).dateOfBirthTicks &&
			level == ((FamiliarNetherBall1AInventoryData)obj).level &&
			foodEaten == ((FamiliarNetherBall1AInventoryData)obj).foodEaten;
		return isEqual;
	}

	public override int GetHashCode() {
		// Only base state feeds the hash, so familiars that differ just in name, level or food
		// share a hash code.
		return base.GetHashCode();
	}

	public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success) {
		// Always fails: success is false and the result is null. Because the method is sealed, no
		// subclass can change that.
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
		// This only ever sets the flag to true. Nothing in this class clears it except a loaded
		// document that holds false.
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
		if (level > ConfigData.familiarMaxLevel) {
			level = ConfigData.familiarMaxLevel;
		}
	}

	public void IncreaseLevel() {
		level++;
		// The level is incremented and then clamped. With a max of 10, level 10 goes to 11 and
		// back to 10, so repeated calls stay at the cap.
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
		foodEaten += amount;
	}
}
