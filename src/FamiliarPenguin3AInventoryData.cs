/*
 * Saves and restores a FamiliarPenguin3A familiar's name, rename flag, birth ticks, level and food
 * eaten as BSON. The base item data is written and read before the five familiar keys.
 * DoesValidate accepts a document only if all five keys exist. Accessors expose each field: the
 * level ones clamp at ConfigData.familiarMaxLevel, and the food ones add to or clear a simple
 * counter.
 */
using System;
using Kernys.Bson;
using UnityEngine;

public class FamiliarPenguin3AInventoryData : InventoryItemBase, InventoryIFamiliar {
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

	public FamiliarPenguin3AInventoryData() : base(World.BlockType.FamiliarPenguin3A) {
		dateOfBirthTicks = JalvovikTime.Get().Ticks;
	}

	// SERIALIZATION

	public override BSONObject GetAsBSON() {
		BSONObject bson = new BSONObject();
		// Base fields go first under the runtime type name. The five keys after them are the ones
		// SetViaBSON reads and ValidateKeys requires.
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
			// The level is taken as stored, without the ConfigData.familiarMaxLevel cap that
			// SetLevel and IncreaseLevel apply.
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
		// True only when all five familiar keys exist. The types of their values are not examined.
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
		// The casts happen only after base.Equals returns true, because && stops early. Every
		// familiar field must then match, with the name compared ordinally.
		bool isEqual =
			base.Equals(obj) &&
			name.Equals(((FamiliarPenguin3AInventoryData)obj).name) &&
			isNameChanged == ((FamiliarPenguin3AInventoryData)obj).isNameChanged &&
			dateOfBirthTicks == ((FamiliarPenguin3AInventoryData)obj).dateOfBirthTicks &&
			level == ((FamiliarPenguin3AInventoryData)obj).level &&
			foodEaten == ((FamiliarPenguin3AInventoryData)obj).foodEaten;
		return isEqual;
	}

	public override int GetHashCode() {
		return base.GetHashCode();
	}

	public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success) {
		// Conversion always fails: success is set to false and null is returned. Because the
		// method is sealed, subclasses cannot override it.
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
		// The flag can be set to true here, but no method in this class clears it. Only a load can
		// bring back false.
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
		// Only the upper bound is enforced. With a max of 10, 20 becomes 10, and negative levels
		// pass through unchanged.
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
		// Adds the amount without a limit. GetFoodEatenThisLevel returns the running total until
		// ClearFoodEaten sets it back to 0.
		foodEaten += amount;
	}

}
