/*
 * Daily quest whose UpdateTracking only remembers the last PlayerData passed in and never changes
 * step progress. Clone rebuilds the step definitions through Init.
 */
using Kernys.Bson;

public class InventoryTrackingQuest : DailyQuest
{
	public override void UpdateTracking(DailyQuest.ExtraArgsType extraArgs, params object[] args)
	{
		if (args != null)
		{
			for (int i = 0; i < args.Length; i++)
			{
				// Null entries are skipped. The exact type is compared, so subclasses of
				// PlayerData are not picked up, and when several PlayerData appear the last one
				// wins.
				if (args[i] != null && args[i].GetType() == typeof(PlayerData))
				{
					this.targetPlayerData = (PlayerData)args[i];
				}
			}
		}
	}

	/// <summary>
	/// Copies the icon and step definitions only. targetPlayerData is left unset in the copy.
	/// </summary>
	public override object Clone()
	{
		InventoryTrackingQuest inventoryTrackingQuest = new InventoryTrackingQuest();
		inventoryTrackingQuest.SetIconName(this.iconString);
		for (int i = 0; i < this.steps.Count; i++)
		{
			inventoryTrackingQuest.Init(this._ID, this.name, this.worldName, this.steps[i].GetTitle(), this.steps[i].GetDescription(), this.steps[i].GetFullDescription(), this.steps[i].GetCompleteMessage(), ((DailyQuest.Step)this.steps[i]).extraArgs, ((DailyQuest.Step)this.steps[i]).requirementItemType, ((DailyQuest.Step)this.steps[i]).requirementItemName, ((DailyQuest.Step)this.steps[i]).requirementAmount, ((DailyQuest.Step)this.steps[i]).isRequirementSeed, ((DailyQuest.Step)this.steps[i]).prizeItemType, ((DailyQuest.Step)this.steps[i]).isPrizeSeed, ((DailyQuest.Step)this.steps[i]).prizeNames, ((DailyQuest.Step)this.steps[i]).prizeAmounts, ((DailyQuest.Step)this.steps[i]).prizeWeights);
		}
		return inventoryTrackingQuest;
	}
}
