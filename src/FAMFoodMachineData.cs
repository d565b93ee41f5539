using Kernys.Bson;

public class FAMFoodMachineData : WorldItemBase, IFAMFoodMachine
{
	/// <summary>
	/// A value of 0 marks the slot as empty for StartCraftingItem.
	/// </summary>
	public int itemBeingCraftedAsBlockType = 0;
	public long craftingStartTimeInTicks = long.MaxValue;

	private static readonly string itemBeingCraftedAsBlockTypeKey = "itemBeingCraftedAsBlockType";
	private static readonly string craftingStartTimeInTicksKey = "craftingStartTimeInTicks";

	public FAMFoodMachineData() : base(0, World.BlockType.FAMFoodMachine)
	{
	}

	public FAMFoodMachineData(int itemId) : base(itemId, World.BlockType.FAMFoodMachine)
	{
	}

	public override BSONObject GetAsBSON()
	{
		BSONObject bson = new BSONObject();
		WriteBaseDataToBSON(bson, GetType().Name);
		bson[itemBeingCraftedAsBlockTypeKey] = itemBeingCraftedAsBlockType;
		bson[craftingStartTimeInTicksKey] = craftingStartTimeInTicks;
		return bson;
	}

	public override void SetViaBSON(BSONObject bson)
	{
		ReadBaseDataFromBSON(bson);
		if (bson.ContainsKey(itemBeingCraftedAsBlockTypeKey))
		{
			itemBeingCraftedAsBlockType = (int)bson[itemBeingCraftedAsBlockTypeKey];
		}
		if (bson.ContainsKey(craftingStartTimeInTicksKey))
		{
			craftingStartTimeInTicks = (long)bson[craftingStartTimeInTicksKey];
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
		return bson.ContainsKey(itemBeingCraftedAsBlockTypeKey) && bson.ContainsKey(craftingStartTimeInTicksKey);
	}

    public World.BlockType GetBlockTypeOfItemBeingCrafted()
	{
		return (World.BlockType)itemBeingCraftedAsBlockType;
	}

	public long GetTimeLeftInTicks(long currentTicks, long craftingTotalDurationInTicks)
	{
		// For example, a start of 2000, a duration of 600 and a current time of 2400 give 200
		// ticks left. Any negative result is clamped to 0.
		long timeLeftInTicks = (craftingStartTimeInTicks + craftingTotalDurationInTicks) - currentTicks;
		if (timeLeftInTicks > 0)
		{
			return timeLeftInTicks;
		}
		return 0;
	}

    /// <summary>
    /// Takes the craft time in hours from FamiliarFoodDatas and converts it to ticks; 2 hours is
    /// 72,000,000,000 ticks. It returns long.MaxValue if the slot is None or the food has no data.
    /// </summary>
    public long GetTimeLeftInTicks()
    {
        World.BlockType blockTypeObj = (World.BlockType)itemBeingCraftedAsBlockType;
        if (blockTypeObj != World.BlockType.None)
        {
            FamiliarFoodDatas.FamiliarFoodData famFoodDat = FamiliarFoodDatas.GetFamiliarFoodData(blockTypeObj);
            if (famFoodDat != null)
            {
                return GetTimeLeftInTicks(JalvovikTime.Get().Ticks, new System.TimeSpan(famFoodDat.GetTotalTimeRequiredToCraftInHours(), 0, 0).Ticks);
            }
        }
        return long.MaxValue;
    }

    public bool HasCraftingFinished()
	{
		return this.GetTimeLeftInTicks() <= 0;
	}

	public bool StartCraftingItem(long currentTicks, World.BlockType itemType)
	{
		if (itemBeingCraftedAsBlockType == 0)
		{
			itemBeingCraftedAsBlockType = (int)itemType;
			craftingStartTimeInTicks = currentTicks;
			return true;
		}
		return false;
    }

    public void SkipCraftTime(long currentTicks)
    {
        if (itemBeingCraftedAsBlockType != (int)World.BlockType.None)
        {
            // Moves the start back by the clock-based time left, so the next check sees 0
            // remaining; currentTicks is not used here.
            craftingStartTimeInTicks -= GetTimeLeftInTicks();
        }
    }

	public bool TakeItemFromFFM(long currentTicks, long craftingTotalDurationInTicks, out World.BlockType completeItem)
	{
		if (itemBeingCraftedAsBlockType != (int)World.BlockType.None &&
            craftingStartTimeInTicks + craftingTotalDurationInTicks < currentTicks)
        {
            completeItem = (World.BlockType)itemBeingCraftedAsBlockType;
			// Resets the start to its initial long.MaxValue along with clearing the type, so the
			// slot looks like a new instance.
			craftingStartTimeInTicks = long.MaxValue;
            itemBeingCraftedAsBlockType = (int)World.BlockType.None;
            return true;
        }
		completeItem = World.BlockType.None;
		return false;
	}
}
