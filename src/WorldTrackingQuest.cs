/*
 * Tracking quest that counts distinct world names. A name counts only the first time it is seen,
 * and the same seen-list is shared by every step. Harvest and Rate steps count names that arrive
 * with their matching event. Other steps count names from None events that match the requirement
 * name, or any name when that requirement is empty or "NONE". The seen-list is saved and restored
 * in BSON after the base progress.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;

public class WorldTrackingQuest : TrackingQuest
{
	public override void UpdateTracking(DailyQuest.ExtraArgsType extraArgs, params object[] args)
	{
		if (this.isCompleted)
		{
			return;
		}
		if (args != null)
		{
			for (int i = 0; i < args.Length; i++)
			{
				// Checked again before each argument, so counting stops as soon as the quest
				// reports completion.
				if (!this.IsQuestCompleted())
				{
					if (((DailyQuest.Step)this.steps[this.currentStep]).extraArgs == DailyQuest.ExtraArgsType.Harvest)
					{
						if (extraArgs == DailyQuest.ExtraArgsType.Harvest)
						{
							// In Harvest and Rate modes every argument is cast to string, so a
							// non-string argument throws InvalidCastException.
							string visitedWorldName = (string)args[i];
							// Repeats do not count: visits "a", "b", "a" add 2. Because the list
							// spans all steps, a world counted earlier cannot count again in a
							// later step.
							if (!this.visitedWorlds.Contains(visitedWorldName))
							{
								this.visitedWorlds.Add(visitedWorldName);
								DailyQuest.Step step = (DailyQuest.Step)this.steps[this.currentStep];
								step.currentAmount++;
							}
						}
					}
					else if (((DailyQuest.Step)this.steps[this.currentStep]).extraArgs == DailyQuest.ExtraArgsType.Rate)
					{
						if (extraArgs == DailyQuest.ExtraArgsType.Rate)
						{
							string visitedWorldName = (string)args[i];
							if (!this.visitedWorlds.Contains(visitedWorldName))
							{
								this.visitedWorlds.Add(visitedWorldName);
								DailyQuest.Step step = (DailyQuest.Step)this.steps[this.currentStep];
								step.currentAmount++;
							}
						}
					}
					else if (args[i].GetType() == typeof(string) && extraArgs == DailyQuest.ExtraArgsType.None)
					{
						string requirementItemName = this.GetRequirementItemName();
						string text = (string)args[i];
						// "NONE" is matched ignoring case under the current culture. Any other
						// name must match exactly.
						if (string.IsNullOrEmpty(requirementItemName) || requirementItemName.Equals("NONE", StringComparison.CurrentCultureIgnoreCase) || requirementItemName.Equals(text))
						{
							if (!this.visitedWorlds.Contains(text))
							{
								this.visitedWorlds.Add(text);
								DailyQuest.Step step = (DailyQuest.Step)this.steps[this.currentStep];
								step.currentAmount++;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies step definitions and the tutorial flag. The visited list starts empty in the copy.
	/// </summary>
	public override object Clone()
	{
		WorldTrackingQuest worldTrackingQuest = new WorldTrackingQuest();
		worldTrackingQuest.isTutorialQuest = this.isTutorialQuest;
		worldTrackingQuest.SetIconName(this.iconString);
		for (int i = 0; i < this.steps.Count; i++)
		{
			worldTrackingQuest.Init(this._ID, this.name, this.worldName, this.steps[i].GetTitle(), this.steps[i].GetDescription(), this.steps[i].GetFullDescription(), this.steps[i].GetCompleteMessage(), ((DailyQuest.Step)this.steps[i]).extraArgs, ((DailyQuest.Step)this.steps[i]).requirementItemType, ((DailyQuest.Step)this.steps[i]).requirementItemName, ((DailyQuest.Step)this.steps[i]).requirementAmount, ((DailyQuest.Step)this.steps[i]).isRequirementSeed, ((DailyQuest.Step)this.steps[i]).prizeItemType, ((DailyQuest.Step)this.steps[i]).isPrizeSeed, ((DailyQuest.Step)this.steps[i]).prizeNames, ((DailyQuest.Step)this.steps[i]).prizeAmounts, ((DailyQuest.Step)this.steps[i]).prizeWeights);
		}
		return worldTrackingQuest;
	}

	public override void SaveToBson(BSONObject bson)
	{
		base.SaveToBson(bson);
		// Stored under the quest ID plus the suffix, next to the base class's keys.
		bson[this._ID + "questVisitedWorldsListKey"] = this.visitedWorlds;
	}

	public override void ReadFromBSON(BSONObject bson)
	{
		base.ReadFromBSON(bson);
		if (bson.ContainsKey(this._ID + "questVisitedWorldsListKey"))
		{
			this.visitedWorlds = (List<string>)bson[this._ID + "questVisitedWorldsListKey"];
			return;
		}
		// With no saved list the quest starts with an empty one, so worlds from an earlier load do
		// not carry over.
		this.visitedWorlds = new List<string>();
	}

	private const string visitedWorldsList = "questVisitedWorldsListKey";

	private List<string> visitedWorlds = new List<string>();
}
