/// <summary>
/// Holds the inventory-side state of a FamiliarBot1A familiar: its name, whether it has been
/// renamed, its birth time in ticks, its level and the food eaten at the current level. GetAsBSON
/// writes the base data and then these five fields. SetViaBSON reads them back key by key, and
/// DoesValidate checks that all five keys exist. The accessors rename the familiar, raise its level
/// up to ConfigData.familiarMaxLevel and count feeding. Both world-item conversion overrides report
/// failure, so this item never becomes a world item.
/// </summary>
public class FamiliarBot1AInventoryData : InventoryItemBase, InventoryIFamiliar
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

    public FamiliarBot1AInventoryData() : base(World.BlockType.FamiliarBot1A)
    {
        // Stamps the birth time when the object is created. Loading from BSON or calling
        // SetDateOfBirthTicks replaces it later.
        dateOfBirthTicks = JalvovikTime.Get().Ticks;
    }

    public override Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject result = new Kernys.Bson.BSONObject();
        // base.GetType() still returns the runtime type, so the name passed here is
        // FamiliarBot1AInventoryData.
        base.WriteBaseDataToBSON(result, base.GetType().Name);
        result[FamiliarBot1AInventoryData.nameKey] = name;
        result[FamiliarBot1AInventoryData.isNameChangedKey] = isNameChanged;
        result[FamiliarBot1AInventoryData.dateOfBirthTicksKey] = dateOfBirthTicks;
        result[FamiliarBot1AInventoryData.levelKey] = level;
        result[FamiliarBot1AInventoryData.foodEatenKey] = foodEaten;
        return result;
    }

    public override void SetViaBSON(Kernys.Bson.BSONObject bson)
    {
        base.ReadBaseDataFromBSON(bson);

        // Each field is read only when its key exists. A record missing a key keeps the current
        // value, for example level 1 or foodEaten 0 on a new object.
        if (bson.ContainsKey(FamiliarBot1AInventoryData.nameKey))
            name = (string)bson[FamiliarBot1AInventoryData.nameKey];
        if (bson.ContainsKey(FamiliarBot1AInventoryData.isNameChangedKey))
            isNameChanged = (bool)bson[FamiliarBot1AInventoryData.isNameChangedKey];
        if (bson.ContainsKey(FamiliarBot1AInventoryData.dateOfBirthTicksKey))
            dateOfBirthTicks = (long)bson[FamiliarBot1AInventoryData.dateOfBirthTicksKey];
        if (bson.ContainsKey(FamiliarBot1AInventoryData.levelKey))
            level = (int)bson[FamiliarBot1AInventoryData.levelKey];
        if (bson.ContainsKey(FamiliarBot1AInventoryData.foodEatenKey))
            foodEaten = (int)bson[FamiliarBot1AInventoryData.foodEatenKey];
    }

    public override bool DoesValidate(Kernys.Bson.BSONObject bson)
    {
        // Passes only when all five familiar keys are present. The types of their values are not
        // checked.
        if (!ValidateKeys(bson))
            return false;

        return true;
    }

    private bool ValidateKeys(Kernys.Bson.BSONObject bson)
    {
        return bson.ContainsKey(FamiliarBot1AInventoryData.nameKey) && bson.ContainsKey(FamiliarBot1AInventoryData.isNameChangedKey) &&
                bson.ContainsKey(FamiliarBot1AInventoryData.dateOfBirthTicksKey) && bson.ContainsKey(FamiliarBot1AInventoryData.levelKey) &&
                bson.ContainsKey(FamiliarBot1AInventoryData.foodEatenKey);
    }

    public override bool Equals(object obj)
    {
        // base.Equals runs first and && short-circuits, so the casts to FamiliarBot1AInventoryData
        // are reached only after the base check returns true.
        return base.Equals(obj) &&
                this.name.Equals(((FamiliarBot1AInventoryData)obj).name) &&
                this.isNameChanged == ((FamiliarBot1AInventoryData)obj).isNameChanged &&
                this.dateOfBirthTicks == ((FamiliarBot1AInventoryData)obj).dateOfBirthTicks &&
                this.level == ((FamiliarBot1AInventoryData)obj).level &&
                this.foodEaten == ((FamiliarBot1AInventoryData)obj).foodEaten;
    }

    public override int GetHashCode()
    {
        // Uses only the base hash, so two items that differ only in familiar fields get the same
        // hash.
        return base.GetHashCode();
    }

    public sealed override WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success)
    {
        // Always sets success to false and returns null. Sealing the method keeps subclasses from
        // changing that.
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
        // Only the upper bound is enforced. With a max of 10, SetLevel(15) stores 10, while 0 or a
        // negative value is stored as given.
        this.level = newLevel;
        //Let's make sure the level doesn't go over the max level
        if (this.level > ConfigData.familiarMaxLevel)
        {
            this.level = ConfigData.familiarMaxLevel;
        }
    }

    public void IncreaseLevel()
    {
        // At the cap the clamp undoes the increment, so a familiar already at max level stays
        // there.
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
        // Adds amount with no cap, and a negative amount lowers the count. ClearFoodEaten sets it
        // back to 0.
        this.foodEaten += amount;
    }
}
