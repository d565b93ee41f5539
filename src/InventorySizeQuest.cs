/*
 * Tracking quest that copies the most recent integer argument into the current step's progress and
 * remembers it as an inventory size. It persists that value in BSON next to the base tracking
 * data, under a key prefixed with the quest ID.
 */
using Kernys.Bson;

public class InventorySizeQuest : TrackingQuest
{
	public override void UpdateTracking(DailyQuest.ExtraArgsType extraArgs, params object[] args)
	{
		// Once the quest is completed, later updates cannot change the stored size or the step
		// progress.
		if (this.isCompleted)
		{
			return;
		}
		if (args != null)
		{
			for (int i = 0; i < args.Length; i++)
			{
				// GetType is called on every element, so args must not contain null entries. Only
				// exact int values are matched.
				if (args[i].GetType() == typeof(int))
				{
					// The step amount is overwritten, not added to. If several ints arrive in one
					// call, the last one wins: args (5, 12) leaves inventorySize and currentAmount
					// at 12.
					this.inventorySize = (int)args[i];
					((DailyQuest.Step)this.steps[this.currentStep]).currentAmount = this.inventorySize;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the quest through Init, one call per step, so the copy has the same step
	/// definitions. Step progress and inventorySize start fresh.
	/// </summary>
	public override object Clone()
	{
		InventorySizeQuest inventorySizeQuest = new InventorySizeQuest();
		inventorySizeQuest.isTutorialQuest = this.isTutorialQuest;
		inventorySizeQuest.SetIconName(this.iconString);
		for (int i = 0; i < this.steps.Count; i++)
		{
			inventorySizeQuest.Init(this._ID, this.name, this.worldName, this.steps[i].GetTitle(), this.steps[i].GetDescription(), this.steps[i].GetFullDescription(), this.steps[i].GetCompleteMessage(), ((DailyQuest.Step)this.steps[i]).extraArgs, ((DailyQuest.Step)this.steps[i]).requirementItemType, ((DailyQuest.Step)this.steps[i]).requirementItemName, ((DailyQuest.Step)this.steps[i]).requirementAmount, ((DailyQuest.Step)this.steps[i]).isRequirementSeed, ((DailyQuest.Step)this.steps[i]).prizeItemType, ((DailyQuest.Step)this.steps[i]).isPrizeSeed, ((DailyQuest.Step)this.steps[i]).prizeNames, ((DailyQuest.Step)this.steps[i]).prizeAmounts, ((DailyQuest.Step)this.steps[i]).prizeWeights);
		}
		return inventorySizeQuest;
	}

	public override void SaveToBson(BSONObject bson)
	{
		base.SaveToBson(bson);
		// The key is the quest ID concatenated with the suffix, so ID "q1" is stored as
		// "q1InventorySizeKey". ReadFromBSON looks the value up under the same key.
		bson[this._ID + "InventorySizeKey"] = this.inventorySize;
	}

	public override void ReadFromBSON(BSONObject bson)
	{
		base.ReadFromBSON(bson);
		if (bson.ContainsKey(this._ID + "InventorySizeKey"))
		{
			this.inventorySize = (int)bson[this._ID + "InventorySizeKey"];
		}
	}

	private int inventorySize;

	private const string inventorySizeKey = "InventorySizeKey";
}
