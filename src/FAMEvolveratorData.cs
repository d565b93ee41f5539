using Kernys.Bson;

public class FAMEvolveratorData : WorldItemBase, IFAMEvolverator
{
	/// <summary>
	/// A value of 0 means the slot is empty; StartEvolvingFamiliar only fills the slot when it
	/// holds 0.
	/// </summary>
	public int familiarBeingEvolvedAsBlockType = 0;
	public long evolveStartTimeInTicks = long.MaxValue;
    public InventoryItemBase inventoryData;

    private static readonly string familiarBeingEvolvedAsBlockTypeKey = "familiarBeingEvolvedAsBlockType";
	private static readonly string evolveStartTimeInTicksKey = "evolveStartTimeInTicks";
    private static readonly string inventoryDataKey = "inventoryData";

    public FAMEvolveratorData() : base(0, World.BlockType.FAMEvolverator)
	{
	}

	public FAMEvolveratorData(int itemId) : base(itemId, World.BlockType.FAMEvolverator)
	{
	}

	public override BSONObject GetAsBSON()
	{
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[familiarBeingEvolvedAsBlockTypeKey] = familiarBeingEvolvedAsBlockType;
		bson[evolveStartTimeInTicksKey] = evolveStartTimeInTicks;
        // The inventory item is written only when one is present, which is why ValidateKeys does
        // not require its key.
        if (inventoryData != null)
        {
            bson[inventoryDataKey] = inventoryData.GetAsBSON();
        }
		return bson;
	}

	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
		if (bson.ContainsKey(familiarBeingEvolvedAsBlockTypeKey))
		{
			familiarBeingEvolvedAsBlockType = (int)bson[familiarBeingEvolvedAsBlockTypeKey];
		}
		if (bson.ContainsKey(evolveStartTimeInTicksKey))
		{
			evolveStartTimeInTicks = (long)bson[evolveStartTimeInTicksKey];
        }
        if (bson.ContainsKey(inventoryDataKey))
        {
            BSONObject inventoryDataAsBSONObject = bson[inventoryDataKey] as BSONObject;
            // Rebuilds the stored item by mapping the class name saved in its BSON to a block
            // type, then creating a fresh instance through the factory. If the factory returns
            // null, the item is cleared. If the key is absent, the current item is kept.
            InventoryItemBase tempData = InventoryDataFactory.SpawnDataClassForEnum(InventoryItemBase.GetBlockTypeViaClassNameInBSON(inventoryDataAsBSONObject));
            if (tempData != null)
            {
                tempData.SetViaBSON(inventoryDataAsBSONObject);
                inventoryData = tempData;
            }
            else
            {
                inventoryData = null;
            }
        }
    }

	public override bool DoesValidate(BSONObject bson)
	{
		if (!ValidateKeys(bson))
		{
			return false;
		}
		return true;
	}
	private bool ValidateKeys(BSONObject bson)
	{
		return bson.ContainsKey(familiarBeingEvolvedAsBlockTypeKey) && bson.ContainsKey(evolveStartTimeInTicksKey);
	}

	public World.BlockType GetBlockTypeOfFamiliarBeingEvolved()
	{
		return (World.BlockType)familiarBeingEvolvedAsBlockType;
	}

    /// <summary>
    /// Looks up the familiar's total evolve time in hours and converts it to ticks, then measures
    /// it against the current time from JalvovikTime. For example, 24 hours gives 864,000,000,000
    /// ticks. It returns long.MaxValue when the slot is None or no familiar data is found.
    /// </summary>
    public long GetTimeLeftInTicks()
    {
        World.BlockType blockTypeObj = (World.BlockType)familiarBeingEvolvedAsBlockType;
        if (blockTypeObj != World.BlockType.None)
        {
            Familiars.FamiliarData fmpImagExDat = Familiars.GetFamiliarData(blockTypeObj);
            if (fmpImagExDat != null)
            {
                return GetTimeLeftInTicks(JalvovikTime.Get().Ticks, new System.TimeSpan(fmpImagExDat.GetTotalEvolveTimeInHours(), 0, 0).Ticks);
            }
        }
        return long.MaxValue;
    }

    public long GetTimeLeftInTicks(long currentTicks, long evolveTotalDurationInTicks)
	{
        // Worked example: a start of 1000, a duration of 500 and a current time of 1200 leave 300.
        // A current time of 1600 would give -100, which is clamped to 0.
        long timeLeftInTicks = (evolveStartTimeInTicks + evolveTotalDurationInTicks) - currentTicks;
		if (timeLeftInTicks > 0)
		{
            return timeLeftInTicks;
        }
        return 0;
    }

	public bool HasEvolvingFinished()
	{
		// Uses the clock-based overload, so an empty slot or unknown familiar gives long.MaxValue
		// and reads as not finished.
		return this.GetTimeLeftInTicks() <= 0;
	}

	public bool StartEvolvingFamiliar(long currentTicks, World.BlockType newFamiliarType, InventoryIFamiliar inventoryItemBase)
	{
		if (familiarBeingEvolvedAsBlockType == 0)
		{
			familiarBeingEvolvedAsBlockType = (int)newFamiliarType;
			evolveStartTimeInTicks = currentTicks;
            // Creates the evolved item for the new type and copies over the name, the birth ticks
            // and the name-changed flag. It then sets the level to 1 and clears the food eaten.
            // The factory's result for newFamiliarType must implement InventoryIFamiliar for these
            // casts to succeed.
            InventoryItemBase tempInvFam = InventoryDataFactory.SpawnDataClassForEnum(newFamiliarType);
            ((InventoryIFamiliar)tempInvFam).SetName(inventoryItemBase.GetName());
            ((InventoryIFamiliar)tempInvFam).SetDateOfBirthTicks(inventoryItemBase.GetDateOfBirthTicks());
            if(inventoryItemBase.GetIsNameChanged() == true)
                ((InventoryIFamiliar)tempInvFam).SetNameIsChanged();
            ((InventoryIFamiliar)tempInvFam).SetLevel(1);
            ((InventoryIFamiliar)tempInvFam).ClearFoodEaten();
            inventoryData = tempInvFam;
			return true;
        }
		return false;
    }

    public void SkipCraftTime(long currentTicks)
    {
        if (familiarBeingEvolvedAsBlockType != (int)World.BlockType.None)
        {
            // Moves the start back by exactly the remaining time, so the time left becomes 0. For
            // example, 300 ticks remaining moves the start 300 ticks earlier. The remaining time
            // comes from the clock-based overload, not from currentTicks.
            evolveStartTimeInTicks -= GetTimeLeftInTicks();
        }
    }

	public bool TakeEvolvedFamiliar(long currentTicks, long evolveTotalDurationInTicks, out World.BlockType completedFamiliar, out InventoryIFamiliar familiarData)
	{        
        // The end time must be strictly earlier than currentTicks, so a call on the exact end tick
        // fails. The stored item must also be an InventoryIFamiliar.
        if (familiarBeingEvolvedAsBlockType != (int)World.BlockType.None && (evolveStartTimeInTicks + evolveTotalDurationInTicks) < currentTicks && inventoryData != null && inventoryData is InventoryIFamiliar)
        {
            completedFamiliar = (World.BlockType)familiarBeingEvolvedAsBlockType;
            familiarData = inventoryData as InventoryIFamiliar;
            familiarBeingEvolvedAsBlockType = (int)World.BlockType.None;
            // Only the type and the item are cleared; the start time stays, and the next
            // StartEvolvingFamiliar overwrites it.
            inventoryData = null;
            return true;
        }
        completedFamiliar = World.BlockType.None;
        familiarData = null;
        return false;
    }

    public InventoryItemBase GetInventoryData()
    {
        return this.inventoryData;
    }
}
