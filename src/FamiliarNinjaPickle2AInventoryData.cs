/*
 * Carries the persistent state of a FamiliarNinjaPickle2A familiar and converts it to and from
 * BSON. GetAsBSON and SetViaBSON share five fixed keys on top of the base item data, and
 * DoesValidate reports whether all five are present. Accessors read and write the fields. Only the
 * level setters apply a bound, ConfigData.familiarMaxLevel, and conversion to a world item is
 * never supported.
 */
using System;
using Kernys.Bson;
using UnityEngine;

public class FamiliarNinjaPickle2AInventoryData : InventoryItemBase, InventoryIFamiliar {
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

	public FamiliarNinjaPickle2AInventoryData() : base(World.BlockType.FamiliarNinjaPickle2A) {
		dateOfBirthTicks = JalvovikTime.Get().Ticks;
	}

	// SERIALIZATION

	public override BSONObject GetAsBSON() {
		BSONObject bson = new BSONObject();
		// GetType().Name tags the base data with the runtime class name before the five familiar
		// keys are added.
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[nameKey] = name;
		bson[isNameChangedKey] = isNameChanged;
		bson[dateOfBirthTicksKey] = dateOfBirthTicks;
		bson[levelKey] = level;
		bson[foodEatenKey] = foodEaten;
		return bson;
	}

	public override void SetViaBSON(BSONObject bson) {
		// Loading is lenient: absent keys are skipped rather than rejected, and rejecting
		// incomplete data is left to DoesValidate.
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
			// There is no clamp on load. A stored level above ConfigData.familiarMaxLevel stays
			// until SetLevel or IncreaseLevel runs.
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
		// All five keys must be present. Only their presence is checked; the types of their values
		// are not examined here.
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
			name.Equals(((FamiliarNinjaPickle2AInventoryData)obj).name) &&
			isNameChanged == ((FamiliarNinjaPickle2AInventoryData)obj).isNameChanged &&
			dateOfBirthTicks == ((FamiliarNinjaPickle2AInventoryData)obj).dateOfBirthTicks &&
			level == ((FamiliarNinjaPickle2AInventoryData)obj).level &&
			foodEaten == ((FamiliarNinjaPickle2AInventoryData)obj).foodEaten;
		return isEqual;
	}

	public override int GetHashCode() {
		// Uses only base state, so two familiars that differ only in name, level or food get the
		// same hash code.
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
		// Stores the name exactly as given, with no length or null check, and does not set
		// isNameChanged. SetNameIsChanged is a separate call.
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
		if (level > ConfigData.familiarMaxLevel) {
			level = ConfigData.familiarMaxLevel;
		}
	}

	public void IncreaseLevel() {
		level++;
		// The level is incremented and then clamped. With a max of 5, level 5 rises to 6 and drops
		// back to 5.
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
