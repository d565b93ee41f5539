/*
 * Holds a FamiliarGremlin5A familiar's name, rename flag, birth ticks, level and food eaten this
 * level, and moves them through BSON. GetAsBSON puts the base data and the five fields into one
 * document. SetViaBSON loads those fields whose keys exist, and DoesValidate checks only that all
 * keys exist. The level is limited to ConfigData.familiarMaxLevel through SetLevel and
 * IncreaseLevel, while the public fields are unlimited. Converting with world items always fails.
 */
using UnityEngine;
using Kernys.Bson;

public class FamiliarGremlin5AInventoryData : InventoryItemBase, InventoryIFamiliar
{
    public bool isNameChanged = false;
    public long dateOfBirthTicks = 0;
    public int foodEaten = 0;
    public string name = string.Empty;
    public int level = 1;

    /// <summary>
    /// These keys link GetAsBSON, SetViaBSON and ValidateKeys. Renaming one leaves older documents
    /// without that field on load and makes them fail validation.
    /// </summary>
    private static readonly string nameKey = "name";
    private static readonly string isNameChangedKey = "isNameChanged";
    private static readonly string dateOfBirthTicksKey = "dateOfBirthTicks";
    private static readonly string levelKey = "level";
    private static readonly string foodEatenKey = "foodEaten";

    public FamiliarGremlin5AInventoryData()
        : base(World.BlockType.FamiliarGremlin5A)
    {
        // The birth time is set to now on creation and replaced by SetViaBSON when a stored value
        // exists.
        dateOfBirthTicks = JalvovikTime.Get().Ticks;
    }

    public override BSONObject GetAsBSON()
    {
        BSONObject bson = new BSONObject();

        WriteBaseDataToBSON(bson, this.GetType().Name);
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

        // Every read is conditional, so a document missing some keys loads the rest and keeps
        // current values for the others.
        if (bson.ContainsKey(nameKey)) { name = (string)bson[nameKey]; }
        if (bson.ContainsKey(isNameChangedKey)) { isNameChanged = (bool)bson[isNameChangedKey]; }
        if (bson.ContainsKey(dateOfBirthTicksKey)) { dateOfBirthTicks = (long)bson[dateOfBirthTicksKey]; }
        if (bson.ContainsKey(levelKey)) { level = (int)bson[levelKey]; }
        if (bson.ContainsKey(foodEatenKey)) { foodEaten = (int)bson[foodEatenKey]; }
    }

    public override bool DoesValidate(BSONObject bson)
    {
        // Only key presence is tested, not value types or level bounds.
        if (!ValidateKeys(bson)) { return false; }

        return true;
    }

    bool ValidateKeys(BSONObject bson)
    {
        return (bson.ContainsKey(nameKey)
            && bson.ContainsKey(isNameChangedKey)
            && bson.ContainsKey(dateOfBirthTicksKey)
            && bson.ContainsKey(levelKey)
            && bson.ContainsKey(foodEatenKey));
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj)
            && name.Equals(((FamiliarGremlin5AInventoryData)obj).name)
            && isNameChanged.Equals(((FamiliarGremlin5AInventoryData)obj).isNameChanged)
            && dateOfBirthTicks == ((FamiliarGremlin5AInventoryData)obj).dateOfBirthTicks
            && level == ((FamiliarGremlin5AInventoryData)obj).level
            && foodEaten == ((FamiliarGremlin5AInventoryData)obj).foodEaten;
    }

    public override int GetHashCode()
    {
        // The hash uses base state only, which Equals respects by also requiring base.Equals.
        return base.GetHashCode();
    }

    public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success)
    {
        // The conversion is never supported: success is false and null is returned; subclasses
        // cannot override it.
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
        level = newLevel;

        // Values above the cap are lowered to it, and values below 1 are stored unchanged: with a
        // cap of 7, SetLevel(20) gives 7.
        if (level > ConfigData.familiarMaxLevel)
        {
            level = ConfigData.familiarMaxLevel;
        }
    }
    public void IncreaseLevel()
    {
        // With a cap of 7, level 6 rises to 7, while level 7 goes to 8 and is clamped back to 7.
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
        // The count is cleared only here; IncreaseLevel keeps it.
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
    
}
