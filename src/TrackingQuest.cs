/*
 * Daily quest made of Tracking steps, each with an optional block filter. UpdateTracking examines
 * the event arguments by runtime type and raises the current step's currentAmount. It then clamps
 * that amount to the step's requirementAmount. Every Init call appends one step, and Clone
 * rebuilds a quest the same way. SaveToBson and ReadFromBSON store the current step index and each
 * step's amount under keys prefixed with the quest ID.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;

public class TrackingQuest : DailyQuest
{
	public override void UpdateTracking(DailyQuest.ExtraArgsType extraArgs, params object[] args)
	{
		if (this.isCompleted)
		{
			return;
		}
		// Only the current step moves forward. If currentStep is out of range, nothing happens.
		if (args != null && this.currentStep < this.steps.Count)
		{
			TrackingQuest.Tracking tracking = (TrackingQuest.Tracking)this.steps[this.currentStep];
			// A step whose extraArgs is None accepts any kind of event. Any other step only reacts
			// to its own event kind.
			if (tracking.extraArgs == DailyQuest.ExtraArgsType.None || tracking.extraArgs == extraArgs)
			{
				if (args.Length > 0)
				{
					for (int i = 0; i < args.Length; i++)
					{
						// For a harvest step with a block filter, the SeedData is taken from the
						// element after position i. The first matching seed adds one and ends the
						// loop, so a call adds at most one.
						if (tracking.extraArgs == DailyQuest.ExtraArgsType.Harvest && tracking.trackBlock != World.BlockType.NONE)
						{
							if (i + 1 < args.Length)
							{
								SeedData seedData = args[i + 1] as SeedData;
								if (seedData != null && tracking.trackBlock == seedData.blockType)
								{
									if (!tracking.IsCompleted())
									{
										tracking.currentAmount++;
									}
									break;
								}
							}
						}
						else if (tracking.requirementItemType == DailyQuest.PrizeType.World_Block && args[i].GetType() == typeof(World.BlockType))
						{
							World.BlockType blockType = (World.BlockType)args[i];
							if (tracking.trackBlock == World.BlockType.NONE || blockType == tracking.trackBlock)
							{
								if (!tracking.IsCompleted())
								{
									tracking.currentAmount++;
									if (this.OnStepCompleted != null)
									{
										this.OnStepCompleted(this);
									}
								}
								break;
							}
							break;
						}
						else if (args[i].GetType() == typeof(PlayerData.InventoryKey))
						{
							PlayerData.InventoryKey inventoryKey = (PlayerData.InventoryKey)args[i];
							// A step whose requirementItemName is "Props" never counts inventory
							// keys. Each matching key adds one, and any overshoot is trimmed by
							// the clamp below.
							if (tracking.requirementItemName != "Props" && (tracking.trackBlock == World.BlockType.NONE || inventoryKey.blockType == tracking.trackBlock))
							{
								tracking.currentAmount++;
							}
						}
						else if (args[i].GetType() == typeof(SeedData))
						{
							SeedData seedData = (SeedData)args[i];
							if ((tracking.trackBlock == World.BlockType.NONE || seedData.blockType == tracking.trackBlock) && !tracking.IsCompleted())
							{
								tracking.currentAmount++;
							}
						}
						else if (extraArgs == DailyQuest.ExtraArgsType.BreakComplexity && args[i].GetType() == typeof(int))
						{
							if (!tracking.IsCompleted())
							{
								// Adds the whole value. Example: 25 arriving at 90 of 100 gives
								// 115, which the clamp below cuts to 100.
								tracking.currentAmount += (int)args[i];
							}
						}
						else if (extraArgs == DailyQuest.ExtraArgsType.CollectXP && args[i].GetType() == typeof(int))
						{
							if (!tracking.IsCompleted())
							{
								tracking.currentAmount += (int)args[i];
							}
						}
						else if (args[i].GetType() == typeof(string))
						{
							string itemName = (string)args[i];
							// String.CompareTo compares using the current culture. Each matching
							// string adds one.
							if (tracking.requirementItemName.CompareTo(itemName) == 0)
							{
								tracking.currentAmount++;
							}
						}
						else if (args[i].GetType() == typeof(PlayerData))
						{
							this.targetPlayerData = (PlayerData)args[i];
						}
						else if (args[i].GetType().IsSubclassOf(typeof(DailyQuest)))
						{
							DailyQuest dailyQuest = (DailyQuest)args[i];
							if (tracking.requirementItemName == string.Empty || tracking.requirementItemName.CompareTo(dailyQuest.GetID()) == 0)
							{
								tracking.currentAmount++;
							}
						}
						else if (args[i].GetType() == typeof(CollectableData))
						{
							CollectableData collectableData = (CollectableData)args[i];
							// With no requirement type, the collectable's amount replaces the
							// progress instead of adding to it.
							if (tracking.requirementItemType == DailyQuest.PrizeType.None)
							{
								tracking.currentAmount = collectableData.amount;
							}
							if (tracking.requirementItemType == DailyQuest.PrizeType.GEM && collectableData.isGem)
							{
								// Gems are weighted by their type. Example: 3 gems worth 5 each
								// add 15.
								tracking.currentAmount += collectableData.amount * ConfigData.GetGemValue(collectableData.gemType);
							}
							else if (tracking.requirementItemType == DailyQuest.PrizeType.World_Block)
							{
								if (tracking.requirementItemName != string.Empty)
								{
									PlayerData.InventoryKey inventoryKey = collectableData.GetInventoryKey();
									if (tracking.isRequirementSeed && inventoryKey.itemType == PlayerData.InventoryItemType.Seed)
									{
										// Both branches compare against the block parsed from
										// GetRequirementItemName(). The seed branch applies only
										// when the step wants a seed and the collected key is a
										// seed.
										if (EnumTools.IsValidBlockTypeEnum(this.GetRequirementItemName()))
										{
											World.BlockType blockType = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(this.GetRequirementItemName());
											if (blockType == collectableData.blockType)
											{
												tracking.currentAmount += collectableData.amount;
											}
										}
									}
									else if (EnumTools.IsValidBlockTypeEnum(this.GetRequirementItemName()))
									{
										World.BlockType blockType = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(this.GetRequirementItemName());
										if (blockType == collectableData.blockType)
										{
											tracking.currentAmount += collectableData.amount;
										}
									}
								}
								else
								{
									tracking.currentAmount += collectableData.amount;
								}
							}
						}
						else if (extraArgs == DailyQuest.ExtraArgsType.AIEnemyKill && args[i].GetType() == typeof(AIEnemyType) && tracking.requirementItemName.Equals(args[i].ToString()))
						{
							tracking.currentAmount++;
						}
					}
				}
				else if (tracking.extraArgs == extraArgs)
				{
					tracking.currentAmount++;
				}
			}
			// Keeps progress from passing the requirement, however much one call added.
			if (tracking.currentAmount > tracking.requirementAmount)
			{
				tracking.currentAmount = tracking.requirementAmount;
			}
		}
	}

	public override void Init(string id, string name, string targetWorld, string title, string description, string[] dialogue, string[] endMesasge, DailyQuest.ExtraArgsType extraArgs, DailyQuest.PrizeType requirementType, string requirementItem, int requirementAmount, bool isSeed, DailyQuest.PrizeType prizeType, bool isPrizeSeed, string[] prizeItemNames, int[] prizeAmounts, int[] prizeWeights)
	{
		TrackingQuest.Tracking tracking = new TrackingQuest.Tracking();
		// && binds tighter than ||, so a block filter is set for World_Block steps, or for
		// InventoryItem steps with a non-empty name. In both cases the name must be a valid block
		// type. Otherwise trackBlock stays NONE and matches any block.
		if ((requirementItem != string.Empty && requirementType == DailyQuest.PrizeType.InventoryItem || requirementType == DailyQuest.PrizeType.World_Block) && EnumTools.IsValidBlockTypeEnum(requirementItem))
		{
			tracking.trackBlock = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(requirementItem);
		}
		// ID, world and name are overwritten on every call, so the last step's values stay.
		this._ID = id;
		this.worldName = targetWorld;
		this.name = name;
		this.InitStep(tracking, title, description, dialogue, endMesasge, extraArgs, requirementType, requirementItem, requirementAmount, isSeed, prizeType, isPrizeSeed, prizeItemNames, prizeAmounts, prizeWeights);
		this.steps.Add(tracking);
	}

	/// <summary>
	/// Copies the icon, tutorial flag and step definitions. Step progress and currentStep are not
	/// carried over.
	/// </summary>
	public override object Clone()
	{
		TrackingQuest trackingQuest = new TrackingQuest();
		trackingQuest.SetIconName(this.iconString);
		trackingQuest.isTutorialQuest = this.isTutorialQuest;
		for (int i = 0; i < this.steps.Count; i++)
		{
			trackingQuest.Init(this._ID, this.name, this.worldName, this.steps[i].GetTitle(), this.steps[i].GetDescription(), this.steps[i].GetFullDescription(), this.steps[i].GetCompleteMessage(), ((TrackingQuest.Tracking)this.steps[i]).extraArgs, ((DailyQuest.Step)this.steps[i]).requirementItemType, ((DailyQuest.Step)this.steps[i]).requirementItemName, ((DailyQuest.Step)this.steps[i]).requirementAmount, ((DailyQuest.Step)this.steps[i]).isRequirementSeed, ((DailyQuest.Step)this.steps[i]).prizeItemType, ((DailyQuest.Step)this.steps[i]).isPrizeSeed, ((DailyQuest.Step)this.steps[i]).prizeNames, ((DailyQuest.Step)this.steps[i]).prizeAmounts, ((DailyQuest.Step)this.steps[i]).prizeWeights);
		}
		return trackingQuest;
	}

	/// <summary>
	/// Null steps are skipped, so any step after a null one would be saved one slot earlier than
	/// its index.
	/// </summary>
	public override void SaveToBson(BSONObject bson)
	{
		List<int> stepProgress = new List<int>();
		bson[this._ID + "currentStep"] = this.currentStep;
		foreach (DailyQuest.IStep step in this.steps)
		{
			if (step != null)
			{
				TrackingQuest.Tracking tracking = (TrackingQuest.Tracking)step;
				stepProgress.Add(tracking.currentAmount);
			}
		}
		bson[this._ID + "trackQuestStepProgress"] = stepProgress;
	}

	/// <summary>
	/// Restores progress by position, so steps must already be built by Init before this is called.
	/// Missing keys leave the current values. Saved entries beyond the step count are ignored.
	/// </summary>
	public override void ReadFromBSON(BSONObject bson)
	{
		if (bson.ContainsKey(this._ID + "currentStep"))
		{
			this.currentStep = bson[this._ID + "currentStep"].int32Value;
		}
		if (bson.ContainsKey(this._ID + "trackQuestStepProgress"))
		{
			List<int> stepProgress = bson[this._ID + "trackQuestStepProgress"].int32ListValue;
			for (int i = 0; i < this.steps.Count; i++)
			{
				if (i < stepProgress.Count)
				{
					((TrackingQuest.Tracking)this.steps[i]).currentAmount = stepProgress[i];
				}
			}
		}
	}

	protected const string currentStepBSONKey = "currentStep";

	protected const string trackQuestStepProgress = "trackQuestStepProgress";

	/// <summary>
	/// Step with a block filter, where NONE means any block.
	/// </summary>
	private class Tracking : DailyQuest.Step
	{
		public World.BlockType trackBlock;
	}
}
