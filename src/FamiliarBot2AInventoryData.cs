/// <summary>
/// Holds the inventory-side state of a FamiliarBot2A familiar: its name, whether it has been
/// renamed, its birth time in ticks, its level and the food eaten at the current level. It mirrors
/// FamiliarBot1AInventoryData field for field and differs only in the block type passed to the base
/// constructor. Serialization writes the base data and then five keys, and loading reads each key
/// that is present. DoesValidate requires all five keys. Levels are capped at
/// ConfigData.familiarMaxLevel, and neither world-item conversion ever succeeds.
/// </summary>
public class FamiliarBot2AInventoryData : InventoryItemBase, InventoryIFamiliar
{
    private static readonly string nameKey = "name";

    private static readonly string isNameChangedKey = "isNameChanged";

    private static readonly string dateOfBirthTicksKey = "dateOfBirthTicks";

    private static readonly string levelKey = "level";

    private static readonly string foodEatenKey = "foodEaten";

    public string name = string.Empty;

    public bool isNameChanged = false;

    public long dateOfBirthTicks = 0L;

    public int level = 1;

    public int foodEaten = 0;

    public FamiliarBot2AInventoryData() : base(World.BlockType.FamiliarBot2A)
    {
        // The birth time is taken when the object is constructed. A later SetViaBSON or
        // SetDateOfBirthTicks call overwrites it.
        dateOfBirthTicks = JalvovikTime.Get().Ticks;
    }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject result = new Kernys.Bson.BSONObject();
        // base.GetType() resolves to the runtime class, so FamiliarBot2AInventoryData is the type
        // name handed to the base writer.
        base.WriteBaseDataToBSON(result, base.GetType().Name);
        result[FamiliarBot2AInventoryData.nameKey] = name;
        result[FamiliarBot2AInventoryData.isNameChangedKey] = isNameChanged;
        result[FamiliarBot2AInventoryData.dateOfBirthTicksKey] = dateOfBirthTicks;
        result[FamiliarBot2AInventoryData.levelKey] = level;
        result[FamiliarBot2AInventoryData.foodEatenKey] = foodEaten;
        return result;
    }

    public override void SetViaBSON(Kernys.Bson.BSONObject bson)
    {
        base.ReadBaseDataFromBSON(bson);

        // Missing keys are skipped, so older records keep the defaults, for example name empty and
        // isNameChanged false.
        if (bson.ContainsKey(FamiliarBot2AInventoryData.nameKey))
            name = (string)bson[FamiliarBot2AInventoryData.nameKey];
        if (bson.ContainsKey(FamiliarBot2AInventoryData.isNameChangedKey))
            isNameChanged = (bool)bson[FamiliarBot2AInventoryData.isNameChangedKey];
        if (bson.ContainsKey(FamiliarBot2AInventoryData.dateOfBirthTicksKey))
            dateOfBirthTicks = (long)bson[FamiliarBot2AInventoryData.dateOfBirthTicksKey];
        if (bson.ContainsKey(FamiliarBot2AInventoryData.levelKey))
            level = (int)bson[FamiliarBot2AInventoryData.levelKey];
        if (bson.ContainsKey(FamiliarBot2AInventoryData.foodEatenKey))
            foodEaten = (int)bson[FamiliarBot2AInventoryData.foodEatenKey];
    }

    public override bool DoesValidate(Kernys.Bson.BSONObject bson)
    {
        // Requires every familiar key to exist. The stored values themselves are not type-checked.
        if (!ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(Kernys.Bson.BSONObject bson)
    {
        return bson.ContainsKey(FamiliarBot2AInventoryData.nameKey) && bson.ContainsKey(FamiliarBot2AInventoryData.isNameChangedKey) &&
                bson.ContainsKey(FamiliarBot2AInventoryData.dateOfBirthTicksKey) && bson.ContainsKey(FamiliarBot2AInventoryData.levelKey) &&
                bson.ContainsKey(FamiliarBot2AInventoryData.foodEatenKey);
    }

    public override bool Equals(object obj)
    {
        // The && chain stops at a false base.Equals, so the cast to FamiliarBot2AInventoryData
        // runs only once the base comparison succeeds.
        return base.Equals(obj) &&
                this.name.Equals(((FamiliarBot2AInventoryData)obj).name) &&
                this.isNameChanged == ((FamiliarBot2AInventoryData)obj).isNameChanged &&
                this.dateOfBirthTicks == ((FamiliarBot2AInventoryData)obj).dateOfBirthTicks &&
                this.level == ((FamiliarBot2AInventoryData)obj).level &&
                this.foodEaten == ((FamiliarBot2AInventoryData)obj).foodEaten;
    }

    public override int GetHashCode()
    {
        // The hash comes from the base alone, so items that differ only in name, level or food
        // count hash alike.
        return base.GetHashCode();
    }

    public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success)
    {
        // Always reports failure with a null result. The sealed override fixes this for
        // subclasses.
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
        return this.name;
    }

    public void SetNameIsChanged()
    {
        this.isNameChanged = true;
    }

    public bool GetIsNameChanged()
    {
        return this.isNameChanged;
    }

    public void SetDateOfBirthTicks(long dateOfBirthTicks)
    {
        this.dateOfBirthTicks = dateOfBirthTicks;
    }

    public long GetDateOfBirthTicks()
    {
        return this.dateOfBirthTicks;
    }

    public void SetLevel(int newLevel)
    {
        // Values above the cap are clamped, for example 12 becomes 10 when the max is 10. Values
        // below 1 are not raised.
        this.level = newLevel;
        //Let's make sure the level doesn't go over the max level
        if (this.level > ConfigData.familiarMaxLevel)
        {
            this.level = ConfigData.familiarMaxLevel;
        }
    }

    public void IncreaseLevel()
    {
        // Incrementing at max level is immediately clamped back, so the level never exceeds
        // ConfigData.familiarMaxLevel here.
        this.level++;
        //Let's make sure the level doesn't go over the max level
        if (this.level > ConfigData.familiarMaxLevel)
        {
            this.level = ConfigData.familiarMaxLevel;
        }
    }

    public int GetLevel()
    {
        return this.level;
    }

    public void ClearFoodEaten()
    {
        this.foodEaten = 0;
    }

    public int GetFoodEatenThisLevel()
    {
        return this.foodEaten;
    }

    public void Feed(int amount = 1)
    {
        // Accumulates without a limit. Only ClearFoodEaten or loading a record resets the count.
        this.foodEaten += amount;
    }
}
