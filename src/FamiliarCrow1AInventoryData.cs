/*
 * Keeps the persistent state of one FamiliarCrow1A familiar item: name, name-changed flag, birth
 * ticks, level and food eaten. Saving goes through GetAsBSON, which writes the base item data and
 * then the five keys. Loading goes through SetViaBSON, which reads the base data and then
 * whichever of those keys exist. DoesValidate checks only that the five keys are present. SetLevel
 * and IncreaseLevel cap the level at ConfigData.familiarMaxLevel, and both world-item conversions
 * return failure.
 */
using System;
using Kernys.Bson;
using UnityEngine;


public class FamiliarCrow1AInventoryData : InventoryItemBase, InventoryIFamiliar
{
    //--KEYS--
    private static readonly string nameKey = "name";
    private static readonly string isNameChangedKey = "isNameChanged";
    private static readonly string dateOfBirthTicksKey = "dateOfBirthTicks";
    private static readonly string levelKey = "level";
    private static readonly string foodEatenKey = "foodEaten";
    //--Fields--
    public string name = string.Empty;
    public bool isNameChanged = false;
    /// <summary>
    /// This is filled from JalvovikTime in the constructor and replaced by SetViaBSON only when the
    /// saved object carries the birth key.
    /// </summary>
    public long dateOfBirthTicks;
    public int level = 1;
    public int foodEaten = 0;

    public FamiliarCrow1AInventoryData() : base(World.BlockType.FamiliarCrow1A)
    {
        dateOfBirthTicks = JalvovikTime.Get().Ticks;
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject returnObject = new BSONObject();
        // The runtime type name, FamiliarCrow1AInventoryData, goes to WriteBaseDataToBSON along
        // with the shared base fields, ahead of the familiar keys.
        WriteBaseDataToBSON(returnObject, GetType().Name);

        returnObject[nameKey] = name;
        returnObject[isNameChangedKey] = isNameChanged;
        returnObject[dateOfBirthTicksKey] = dateOfBirthTicks;
        returnObject[levelKey] = level;
        returnObject[foodEatenKey] = foodEaten;

        return returnObject;
    } // GetAsBSON

    public override void SetViaBSON(BSONObject bson)
    {
        // Base fields load before the familiar fields. A key missing from the BSON leaves its
        // field as built, for example foodEaten stays 0.
        ReadBaseDataFromBSON(bson);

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
        } // if ()
    } // SetViaBSON

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
        {
            return false;
        } // if

        return true;
    } // DoesValidate

    private bool ValidateKeys(BSONObject bson)
    {
        // The && chain stops at the first missing key. Values and their types are not inspected,
        // and any output of GetAsBSON passes.
        return bson.ContainsKey(nameKey) &&
            bson.ContainsKey(isNameChangedKey) &&
            bson.ContainsKey(dateOfBirthTicksKey) &&
            bson.ContainsKey(levelKey) &&
            bson.ContainsKey(foodEatenKey);
    } // ValidateKeys

    public override bool Equals(object obj)
    {
        // The cast to FamiliarCrow1AInventoryData is reached only if base.Equals returns true.
        // Then the five fields are compared one after another.
        return base.Equals(obj) &&
            name.Equals(((FamiliarCrow1AInventoryData)obj).name) &&
            isNameChanged == ((FamiliarCrow1AInventoryData)obj).isNameChanged &&
            dateOfBirthTicks == ((FamiliarCrow1AInventoryData)obj).dateOfBirthTicks &&
            level == ((FamiliarCrow1AInventoryData)obj).level &&
            foodEaten == ((FamiliarCrow1AInventoryData)obj).foodEaten;
    } // Equals

    public override int GetHashCode()
    {
        // Only base state feeds the hash. Objects that differ just in name, level or the other
        // fields can collide, which Equals resolves.
        return base.GetHashCode();
    } // GetHashCode

    public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success)
    {
        // This type does not support turning into a world item. The result is always null with
        // success false, and sealed fixes that for subclasses.
        success = false;
        return null;
    } // ToWorldItemBase

    public sealed override bool CopyFromWorldItemBase(WorldItemBase itemToConvert)
    {
        return false;
    } // CopyFromWorldItemBase
    public void SetName(string name)
    {
        this.name = name;
    } // SetName

    public string GetName()
    {
        return name;
    } // GetName

    public void SetNameIsChanged()
    {
        isNameChanged = true;
    } // SetNameIsChanged

    public bool GetIsNameChanged()
    {
        return isNameChanged;
    } // GetIsNameChanged

    public void SetDateOfBirthTicks(long dateOfBirthTicks)
    {
        this.dateOfBirthTicks = dateOfBirthTicks;
    } // SetDateOfBirthTicks

    public long GetDateOfBirthTicks()
    {
        return dateOfBirthTicks;
    } // GetDateOfBirthTicks

    public void SetLevel(int newLevel)
    {
        level = newLevel;
        // A value above the cap is clamped, for example 15 becomes 10 if the cap is 10. Values at
        // or below 1 are kept unchanged.
        if (level > ConfigData.familiarMaxLevel)
        {
            level = ConfigData.familiarMaxLevel;
        } // if
    } // SetLevel

    public void IncreaseLevel()
    {
        level++;
        // Once the level reaches the cap, further calls leave it there, since each increment past
        // the cap is clamped back.
        if (level > ConfigData.familiarMaxLevel)
        {
            level = ConfigData.familiarMaxLevel;
        } // if
    } // IncreaseLevel

    public int GetLevel()
    {
        return level;
    } // GetLevel

    public void ClearFoodEaten()
    {
        foodEaten = 0;
    } // ClearFoodEaten

    public int GetFoodEatenThisLevel()
    {
        return foodEaten;
    } // GetFoodEatenThisLevel

    public void Feed(int amount = 1)
    {
        // The default call adds 1, and there is no lower or upper bound. The counter is reset only
        // by ClearFoodEaten, not by a level change.
        foodEaten += amount;
    } // Feed
} // FamiliarCrow1AInventoryData
