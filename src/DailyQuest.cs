/*
 * Holds quests as ordered steps, each pairing a requirement with a weighted prize table. The base
 * class answers every query from the step at currentStep, falling back to a default once
 * currentStep passes the end of steps. Progress comes from counters set through SetCurrentProgress
 * or from subclass UpdateTracking, and inventory-item requirements are re-read from
 * targetPlayerData, so SetTargetPlayerData must run first for those checks to happen.
 * CompleteAndClaimPrize takes the requirement items and pays the rolled prize; for item prizes a
 * server message can override the roll. Persistence and copying are left to subclasses through
 * ReadFromBSON, SaveToBson and Clone.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Kernys.Bson;

/// <summary>
/// Daily quest will have steps. When the player completes a step then will get a reward. After all steps are completed 
/// the player will get a bigger reward. 
/// This class will serialize and have all info such as rewards, current step, etc.
/// It will need to be saved on the player data
/// </summary>
public abstract class DailyQuest
{
	public enum ExtraArgsType
	{
		NONE,
		Plant,
		CrossBreed,
		Break,
		Trade,
		Place,
		Harvest,
		Buy,
		Add_Friend,
		Remove_Friend,
		ChatWorld,
		ChatPrivate,
		ChatGlobal,
		FreeGems,
		Daily_Quest,
		Collect,
		Rate,
		CollectXP,
		BreakComplexity,
		Die,
		ChangeMusic,
		BattleKill,
		AIEnemyKill,
		/// <summary>
		/// Alias of NONE with the same underlying value, so both names compare equal.
		/// </summary>
		None = NONE,
    }

	public enum PrizeType
	{
		NONE,
		World_Block,
		InventoryItem,
		ItemPack,
		VIP,
		GEM,
		XP,
		ShopItem,
		AIEnemy,
		None = NONE
	}

	public enum Rarity
	{
		Common,
		UnCommon,
		Rare,
		UltraRare,
		Legendary
	}

	public class Prize
	{
        public PrizeType prizeType;
		public World.BlockType blockType;
		public int amount;
		public string prizeName;
	}

	/// <summary>
	/// Every query on the quest goes through this interface, but most getters cast the entry back
	/// to Step, so any IStep stored in steps must in practice be a Step.
	/// </summary>
	protected interface IStep
	{
		float GetProgress();
		string GetTitle();
		string[] GetFullDescription();
		string GetDescription();
		string[] GetCompleteMessage();
		bool IsCompleted();
    }

	protected class Step : IStep
	{
		public string title;
		public string description;
		public string[] completeMessage;

		public int currentAmount;

		/// <summary>
		/// Kept per step, but CompleteAndClaimPrize only reads it together with a GEM requirement,
		/// where it takes nothing from the inventory.
		/// </summary>
		public DailyQuest.ExtraArgsType extraArgs;

		// rand prize
		public string[] prizeNames;
		public bool isPrizeSeed;

		// requirement
		public PrizeType requirementItemType;
		public bool isRequirementSeed;
		public string requirementItemName;
		public int requirementAmount;

		public PrizeType prizeItemType;
		public int[] prizeAmounts;
		public int[] prizeWeights;

		public string[] fullDescription;

		/// <summary>
		/// Adds each index with its weight to a fresh bag and uses the index the bag returns to
		/// pick both the name and the amount. All three arrays must be set and as long as
		/// prizeWeights. Example: weights {3,1} enter index 0 with weight 3 and index 1 with weight
		/// 1, and the result reads prizeNames[k] and prizeAmounts[k] for the drawn k.
		/// </summary>
		public void GetPrize(out string prizeName, out int prizeAmount)
		{
			int totalWeight = 0;
			ShuffleBagInt weightsShuffleBag = new ShuffleBagInt();
            for (int i = 0; i < prizeWeights.Length; i++)
            {
				weightsShuffleBag.Add(i, prizeWeights[i]);
				totalWeight += prizeWeights[i];
            }
			int index = weightsShuffleBag.Next();
			prizeName = prizeNames[index];
			prizeAmount = prizeAmounts[index];
        }

		public string[] GetFullDescription()
		{
			return fullDescription;
		}

		public string[] GetCompleteMessage()
		{
			return completeMessage;
		}

		/// <summary>
		/// Ratio of collected to required, e.g. 3 of 10 gives 0.3. It is not clamped, so 12 of 10
		/// gives 1.2; with requirementAmount 0, float division yields infinity, or NaN when
		/// currentAmount is also 0.
		/// </summary>
		public float GetProgress()
		{
			return ((float)currentAmount / (float)requirementAmount);
		}

		public string GetTitle()
		{
			return title;
		}

		public string GetDescription()
		{
			return description;
		}

		public bool IsCompleted()
		{
			// Met once the count reaches the requirement, e.g. 10 of 10 or 12 of 10 is true and 9
			// of 10 is false.
			return requirementAmount <= currentAmount;
		}
	}

	protected string _ID = string.Empty;
	protected string name = string.Empty;
	protected string worldName = string.Empty;

	/// <summary>
	/// Ordered steps; currentStep indexes into this list, and the getters treat an index at or past
	/// Count as no current step.
	/// </summary>
	protected List<IStep> steps = new List<IStep>();
	protected int currentStep = 0;

	protected string iconString = string.Empty;

	protected Rarity rarity;

	// should not serialze
	protected PlayerData targetPlayerData = null;

	// visual tutorial
	protected bool isCompleted = false;

	public System.Action<DailyQuest> OnQuestCompleted;
	public System.Action<DailyQuest> OnStepCompleted;

	public bool isTutorialQuest = false;

	protected DailyQuest() { }

	public void SetTargetPlayerData(PlayerData data)
	{
		targetPlayerData = data;
	}

	/// <summary>
	/// if the quest has prizes that are random, only one will be selected.
	/// </summary>
	public virtual void Init(string id, string name, string targetWorld, string title, string description, string[] dialogue, string[] completeMessage, ExtraArgsType extraArgs, PrizeType requirementType, string requirementItem, int requirementAmount, bool isSeed, PrizeType prizeType, bool isPrizeSeed, string[] prizeItemNames, int[] prizeAmounts, int[] prizeItemWeights)
	{
		this._ID = id;
		this.worldName = targetWorld;
        this.name = name;

		Step newStep = new Step();
		InitStep(newStep, title,description, dialogue, completeMessage, extraArgs, requirementType, requirementItem, requirementAmount, isSeed, prizeType, isPrizeSeed, prizeItemNames, prizeAmounts, prizeItemWeights);
		steps.Add(newStep);
	}

	/// <summary>
	/// Copies every argument onto the given step; dialogue becomes fullDescription. It also resets
	/// currentStep to 0, so each call restarts the quest at its first step.
	/// </summary>
	protected void InitStep(Step wantedStep, string title, string description, string[] dialogue, string[] _completeMessage, ExtraArgsType extraArgs, PrizeType requirementType, string requirementItem, int requirementAmount, bool isSeed, PrizeType prizeType, bool isPrizeSeed, string[] prizeItemNames, int[] prizeItemAmounts, int[] prizeItemWeights)
    {
        wantedStep.title = title;
        wantedStep.description = description;
        wantedStep.extraArgs = extraArgs;

        wantedStep.requirementAmount = requirementAmount;
        wantedStep.requirementItemName = requirementItem;
        wantedStep.requirementItemType = requirementType;
        wantedStep.isRequirementSeed = isSeed;

        wantedStep.prizeItemType = prizeType;
        wantedStep.isPrizeSeed = isPrizeSeed;
        wantedStep.prizeNames = prizeItemNames;
        wantedStep.prizeAmounts = prizeItemAmounts;
        wantedStep.prizeWeights = prizeItemWeights;

        wantedStep.completeMessage = _completeMessage;

        wantedStep.fullDescription = dialogue;

        currentStep = 0;
	}

	public void SetIconName(string _icon)
	{
		iconString = _icon;
	}

	/// <summary>
	/// An empty iconString returns null. Any other value must exactly name a DailyQuestIcon member,
	/// otherwise Enum.Parse throws ArgumentException.
	/// </summary>
	public Sprite GetIcon()
	{
		if (iconString != string.Empty)
		{
			return ControllerHelper.uiSpriteStorage.GetDailyQuestSprite((UISpriteStorage.DailyQuestIcon)Enum.Parse(typeof(UISpriteStorage.DailyQuestIcon), iconString));
		}

		return null;
	}

	/// <summary>
	/// Checks for requirement completion.
	/// </summary>
	/// <returns><c>true</c>, if if current step is completed, <c>false</c> otherwise.</returns>
	public bool IsQuestCompleted()
	{
		// The requirement type comes from the current step, but the general check at the end reads
		// the last step, so the two match only for single-step quests or once currentStep is on
		// the last step.
		PrizeType type = GetRequirementType();

		// Inventory-item requirements are judged only by what the player holds now; step counters
		// are ignored. A seed requirement looks up the seed key, any other requirement uses the
		// configured item type for the block.
		if(type == PrizeType.InventoryItem && targetPlayerData != null)
		{
			World.BlockType bType = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(GetRequirementItemName());

            PlayerData.InventoryKey itemToFind;
            if (GetIsRequirementSeed())
            {
                itemToFind = new PlayerData.InventoryKey(bType, PlayerData.InventoryItemType.Seed);
            }
            else
            {
                itemToFind = new PlayerData.InventoryKey(bType, ConfigData.GetBlockTypeInventoryItemType(bType));
            }
            
            bool hasItem = targetPlayerData.HasItemAmountInInventory(itemToFind, (short)GetRequirementAmount());
            return hasItem;
		}
		else if (this is InventorySizeQuest && targetPlayerData != null)
		{
			UpdateTracking(ExtraArgsType.NONE, targetPlayerData.GetInventorySize());
		}

		// Requires at least one step, since an empty list makes index Count - 1 invalid.
		return steps[steps.Count - 1].IsCompleted();
	}

	/// <summary>
	/// Sets the current progress.
	/// </summary>
	/// <param name="step">Step.</param>
	/// <param name="value">Value.</param>
	public void SetCurrentProgress(int step, int value)
	{
		// Out-of-range steps and steps that are already complete are ignored, so a finished step's
		// count is frozen. A negative step is not filtered and would make the list indexer throw.
		if(steps != null && step < steps.Count && !steps[step].IsCompleted())
		{
			((Step)steps[step]).currentAmount = value;
		}
	}

	// In the case that InventoryItems is the prize. Determines if the player has room to pick up all items
	public PickUpResult CanPlayerClaimPrize(PlayerData playerData)
	{
		// Decision order: a non-item prize always fits; no free slot gives NoSpace; a single fixed
		// prize is checked exactly through CanPlayerPick; random prize tables, with more than one
		// name, return All without checking which entry will be rolled.
		Step getStep = (Step)steps[currentStep];

		if (getStep.prizeItemType != PrizeType.InventoryItem) return PickUpResult.All;

		if(playerData.GetCurrentFreeSlotsCount() > 0)
		{
			if (getStep.prizeNames != null)
			{
				if (getStep.prizeNames.Length == 1)
				{
					World.BlockType newType = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(getStep.prizeNames[0]);

					bool isSeed = getStep.isPrizeSeed;
					PlayerData.InventoryKey itemToAdd = new PlayerData.InventoryKey(newType, isSeed ? PlayerData.InventoryItemType.Seed : ConfigData.GetBlockTypeInventoryItemType(newType));

					PickUpResult result = playerData.CanPlayerPick(itemToAdd, (short)getStep.prizeAmounts[0]);
                    return result;
				}
			}
			return PickUpResult.All;
		}
		return PickUpResult.NoSpace;
	}


	/// <summary>
	/// Completes and claim prize. Returns null if its not MP. Or the message to send to the server.
	/// </summary>
	/// <returns>The and claim prize.</returns>
	public BSONObject CompleteAndClaimPrize(PlayerData playerData, BSONObject currentMessage = null)
	{
		Step currentStepData = (Step)steps[currentStep];
		// Inventory-item requirements are allowed through even when the step counter is not
		// complete, because the items are checked and taken from the inventory below.
		if(currentStepData.requirementItemType == PrizeType.InventoryItem || currentStepData.IsCompleted())
		{
			if(currentStepData.extraArgs == ExtraArgsType.NONE && currentStepData.requirementItemType == PrizeType.GEM)
			{
				
			}
			// NORMAL
			else if(currentStepData.requirementItemType == PrizeType.InventoryItem && EnumTools.IsValidBlockTypeEnum(currentStepData.requirementItemName))
			{
				// take the requirements
				World.BlockType bType = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(currentStepData.requirementItemName);

                PlayerData.InventoryKey itemToRemove;
                if (currentStepData.isRequirementSeed)
                {
                    itemToRemove = new PlayerData.InventoryKey(bType, PlayerData.InventoryItemType.Seed);
                }
                else
                {
                    itemToRemove = new PlayerData.InventoryKey(bType, ConfigData.GetBlockTypeInventoryItemType(bType));
                }

				// Items are taken only when the full amount is present; otherwise the requirement
				// is left in place and the prize is still paid below.
				if (playerData.HasItemAmountInInventory(itemToRemove, (Int16)currentStepData.requirementAmount))
				{
					playerData.RemoveItemsFromInventory(itemToRemove, (Int16)currentStepData.requirementAmount);
				}
                else
                {
                    // Do not worry about it -> in the Quest UI,
                    // one can only give the current amount in the player data back to the quest and it would never overflow
                }
			}

			// PRIZES
            string prizeItemName = string.Empty;
            int prizeAmount = 0;
			// The roll happens for every prize type, so GEM, VIP, XP and ItemPack steps also need
			// their prize arrays set; for VIP and XP only the rolled amount is used.
			currentStepData.GetPrize(out prizeItemName, out prizeAmount);
			if (currentStepData.prizeItemType == PrizeType.GEM)
			{
				playerData.AddGems(prizeAmount);
			}
			// ITEMS
			else if (currentStepData.prizeItemType == PrizeType.InventoryItem)
			{
				if (EnumTools.IsValidBlockTypeEnum(prizeItemName))
				{
                    PlayerData.InventoryKey itemToAdd = PlayerData.InventoryKey.GetNoneBlockKey();
                    InventoryItemBase dataToAdd = null;

                    // SERVER PRECEDENCE
                    if (currentMessage != null && currentMessage.ContainsKey(NetStrings.QuestPrizeItem) 
                                               && currentMessage.ContainsKey(NetStrings.QuestPrizeAmount) 
                                               && currentMessage.ContainsKey(NetStrings.InventoryDataKey)
                    )
                    {
                        // AmmendPrize
                        itemToAdd = PlayerData.InventoryKey.IntToInventoryKey(currentMessage[NetStrings.QuestPrizeItem].int32Value);
                        prizeAmount = (int)currentMessage[NetStrings.QuestPrizeAmount];

                        InventoryItemBase itemData = InventoryDataFactory.SpawnDataClassForEnum(itemToAdd.blockType);
                        if (itemData != null)
                        {
                            BSONObject packBson = currentMessage[NetStrings.InventoryDataKey] as BSONObject;
                            itemData.SetViaBSON(packBson);
                            dataToAdd = itemData;
                        }
                        else
                        {
                            dataToAdd = null;
                        }
                    }
                    else
                    {
                        World.BlockType wType = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(prizeItemName);

                        PlayerData.InventoryItemType blockItemType = currentStepData.isPrizeSeed ? PlayerData.InventoryItemType.Seed : ConfigData.GetBlockTypeInventoryItemType(wType);
                        itemToAdd = new PlayerData.InventoryKey(wType, blockItemType);
                    }                    

					// The prize is added only when all of it fits; on a partial fit or no space,
					// nothing is granted and no error is returned.
					PickUpResult result = playerData.CanPlayerPick(itemToAdd, (short)prizeAmount, false);

					if (result == PickUpResult.All)
					{
                        // CLIENT CALCULATED
                        if(!currentStepData.isPrizeSeed && dataToAdd == null)
                        {
                            dataToAdd = InventoryDataFactory.SpawnDataClassForEnum(itemToAdd.blockType);
                        }

                        playerData.AddItemToInventory(itemToAdd, (short)prizeAmount, dataToAdd);

                        // sync specific inventory item data (creates default, if there is none yet)
                        if (dataToAdd != null)
                        {
                            OutgoingMessages.SendGetInventoryDataMessage(itemToAdd);
                        }
					}
					else
					{
					}
				}
				else
				{
					Debug.Log("The Quest " + name + " Inventory Item Block name is not valid ");
				}
			}
			else if (currentStepData.prizeItemType == PrizeType.VIP)
			{
				playerData.IncreaseVipTime(prizeAmount);
			}
			else if (currentStepData.prizeItemType == PrizeType.XP)
			{
				playerData.GiveExperience(prizeAmount);
            }
            else if (currentStepData.prizeItemType == PrizeType.ItemPack)
            {
                string packType = prizeItemName;
                ItemPacks.ItemPack pack = ItemPacks.GetItemPack(packType);
                int amount;
                PlayerData.InventoryKey invKey;
                ItemPacks.CouldPackFitToInventory(packType, playerData, out amount, out invKey, ItemPacks.AdSupportType.NONE);

                // Inventory FULL
                if(amount > 0 && amount > playerData.GetCurrentFreeSlotsCount())
                {
                    List<BSONObject> listOfErrorPacks = new List<BSONObject>();
                    BSONObject packItemStructure = new BSONObject();
                    packItemStructure["ID"] = new BSONValue("BuyItemPack");
                    packItemStructure[NetStrings.ErrorReason] = new BSONValue(NetStrings.InventoryFULL);
                    packItemStructure[NetStrings.Count] = new BSONValue(amount);
                    listOfErrorPacks.Add(packItemStructure);

                    return packItemStructure;
                }
                else
                {
                    List<int> itemsThatDidntFit = new List<int>();
                    List<int> itemsAmountsThatDidntFit = new List<int>();
                    ItemPacks.RollItemsFromPackAndAddToInventory(packType, playerData, itemsThatDidntFit, itemsAmountsThatDidntFit, pack.isExclusiveRandom);
                }
            }
        }

		// Null also comes back when the requirement gate fails, so callers cannot tell a skipped
		// claim from a granted one by the return value alone.
		return null;
	}

	public string GetID()
	{
		return _ID;
	}

	public string GetName()
	{
		return name;
	}

	public string[] GetCompleteMessage()
	{
		if (currentStep < steps.Count)
		{
			return ((Step)steps[currentStep]).GetCompleteMessage();
		}

		return null;
	}

	public PrizeType GetRequirementType()
	{
		if (currentStep < steps.Count)
		{
			return ((Step)steps[currentStep]).requirementItemType;
		}

		return PrizeType.NONE;
	}

	// not random
	public int GetPrizeAmount()
	{
		if (currentStep < steps.Count)
		{
			Step getStep = (Step)steps[currentStep];
			if (getStep.prizeAmounts != null)
			{
				if (getStep.prizeAmounts.Length == 1)
				{

					return getStep.prizeAmounts[0];
				}
			}

		}

		return 0;
	}

	/// <summary>
	/// True only when the current step has more than one prize amount, i.e. the prize is rolled.
	/// </summary>
	public bool IsRandomPrize()
	{
		if (currentStep < steps.Count)
		{
			Step getStep = (Step)steps[currentStep];
			if (getStep.prizeAmounts != null)
			{
				if (getStep.prizeAmounts.Length > 1)
				{

					return getStep.prizeAmounts.Length > 0;
				}
			}
		}
		return false;
	}

	public int GetRequirementAmount()
	{
		if (currentStep < steps.Count)
		{
            return ((Step)steps[currentStep]).requirementAmount;
        }

        return 0;
	}

	public string GetRequirementItemName()
	{
		if (currentStep < steps.Count)
		{
			return ((Step)steps[currentStep]).requirementItemName;
		}

		return string.Empty;
	}

	public bool GetIsRequirementSeed()
	{
		if (currentStep < steps.Count)
		{
			return ((Step)steps[currentStep]).isRequirementSeed;
		}

		return false;
	}

	/// <summary>
	/// Like GetPrizeAmount, a name is returned only for a single fixed prize; random tables give an
	/// empty string.
	/// </summary>
	public string GetPrizeItemName()
	{
		if(currentStep < steps.Count)
		{
			Step getStep = (Step)steps[currentStep];

			if(getStep.prizeNames != null )
			{
				// single item check
				if(getStep.prizeNames.Length == 1)
				{
					return getStep.prizeNames[0];
				}
			}
		}
		return string.Empty;
	}

	public PrizeType GetPrizeType()
	{
		if(currentStep < steps.Count)
		{
			return ((Step)steps[currentStep]).prizeItemType;
		}

		return PrizeType.NONE;
	}

	public string GetTitle()
	{
		if(currentStep < steps.Count)
		{
			if(steps[currentStep] != null)
			{
				return steps[currentStep].GetTitle();
			}
		}

		return string.Empty;
	}

	public string GetDescription()
	{
		if(currentStep < steps.Count)
		{
			if(steps[currentStep] != null)
			{
				return steps[currentStep].GetDescription();
			}
		}

		return string.Empty;
	}

	public string[] GetDialogue()
	{
		if(currentStep < steps.Count)
		{
			if(steps[currentStep] != null)
			{
				return steps[currentStep].GetFullDescription();
			}
		}

		return null;
	}

	public string GetTargetWorld()
	{
		return worldName;
    }

	/// <summary>
	/// Share of steps passed, e.g. currentStep 1 of 4 steps gives 0.25. An empty list gives 0/0,
	/// which is NaN.
	/// </summary>
	public float GetQuestCompleteProgress()
	{
		return (float)currentStep / steps.Count;
	}

	public float GetQuestProgress()
	{
		if(currentStep < steps.Count)
		{
			if( steps[currentStep] !=null)
			{
				return steps[currentStep].GetProgress();
			}
		}

		return 0;
    }

	/// <summary>
	/// For inventory-item requirements this recomputes and stores currentAmount from the inventory,
	/// capped at the requirement: needing 10 while holding 15 stores 10, holding 4 stores 4. Other
	/// requirement types return the stored counter unchanged.
	/// </summary>
	public int GetProgressCurrentValue()
	{
		if(currentStep < steps.Count && steps[currentStep] != null)
		{
			Step getStep = (Step)steps[currentStep];
			if(getStep.requirementItemType == PrizeType.InventoryItem )
			{
				// requirement item name is not empty
				if(getStep.requirementItemName != string.Empty)
				{
					// player data was initialized
					if(targetPlayerData != null)
					{
						if(EnumTools.IsValidBlockTypeEnum(getStep.requirementItemName)) // is valid
						{
							World.BlockType bType = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(getStep.requirementItemName);

                            PlayerData.InventoryKey itemToFind;
                            if (getStep.isRequirementSeed)
                            {
                                itemToFind = new PlayerData.InventoryKey(bType, PlayerData.InventoryItemType.Seed);
                            }
                            else
                            {
                                itemToFind = new PlayerData.InventoryKey(bType, ConfigData.GetBlockTypeInventoryItemType(bType));
                            }
                            
                            bool hasItemAmountInInventory = targetPlayerData.HasItemAmountInInventory(itemToFind, (Int16)getStep.requirementAmount);
                            if (hasItemAmountInInventory)
                            {
                                getStep.currentAmount = getStep.requirementAmount;
                            }
                            else
                            {
                                int amount = targetPlayerData.GetCount(itemToFind);
                                getStep.currentAmount = amount;
                            }
						}
					}
				}
			}

			return getStep.currentAmount;
		}
		else
		{
			// Past the last step, the last step's counter is reported, so a finished quest still
			// shows its final count.
			if(steps[steps.Count - 1] != null)
			{
				return ((Step)(steps[steps.Count - 1])).currentAmount;
			}
		}

		return 0;
	}

	public int GetCurrentStep()
	{
		return currentStep;
	}

	public int GetProgressMaxValue()
	{
		if(currentStep < steps.Count)
		{
			if(steps[currentStep] != null)
			{
				Step getStep = (Step)steps[currentStep];

				return getStep.requirementAmount;
			}
		}

		// With no current step the maximum is 1 rather than 0.
		return 1;
    }

    public Rarity GetRarity()
    {
        return rarity;
    }

	/// <summary>
	/// Subclasses feed game events in here and update step counters from the extra args;
	/// IsQuestCompleted also calls it with NONE and the inventory size for InventorySizeQuest.
	/// </summary>
	public abstract void UpdateTracking(ExtraArgsType extraArgs, params object[] args);

    /// <summary>
    /// Base versions do nothing, so a subclass that adds no override keeps no progress across a
    /// save and load.
    /// </summary>
    public virtual void ReadFromBSON(BSONObject bson)
    {

    }

	public virtual void SaveToBson(BSONObject bson)
    {

    }

	/// <summary>
	/// DailyQuestGiver hands out the result of this instead of its registered instances, so
	/// per-player progress lives on the copies.
	/// </summary>
	public abstract object Clone();
}
