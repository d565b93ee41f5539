/*
 * Keeps a static registry of quest givers keyed by ID. Each giver holds an ordered quest line of
 * phases, and a phase's position in that line is its phase ID. A phase stores up to three
 * requirement items and one prize, and it checks a player's gems, level, VIP state or inventory to
 * decide whether it is complete. A giver must be registered with AddNewQuestGiver before
 * AddPhaseToQuest can append phases to it. Wave phases are numbered within their wave as they are
 * added.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;

public static class QuestGivers
{
	/// <summary>
	/// Returns null for an unknown ID instead of throwing.
	/// </summary>
	public static QuestGivers.QuestGiver GetQuestGiver(string id)
	{
		if (QuestGivers.questGiverList.ContainsKey(id))
		{
			return QuestGivers.questGiverList[id];
		}
		return null;
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException on a duplicate ID, so reloading givers needs
	/// ClearQuestGivers first.
	/// </summary>
	public static void AddNewQuestGiver(QuestGivers.QuestGiver giver)
	{
		QuestGivers.questGiverList.Add(giver.GetID(), giver);
	}

	/// <summary>
	/// The indexer throws KeyNotFoundException if the giver has not been registered yet. Phases are
	/// appended in call order, and that order becomes their phase IDs.
	/// </summary>
	public static void AddPhaseToQuest(string questID, QuestGivers.QuestGiverPhase phase)
	{
		QuestGivers.questGiverList[questID].AddToQuestLine(phase);
	}

	/// <summary>
	/// Replaces the dictionary, so every registered giver is dropped. Giver objects already handed
	/// out stay usable but can no longer be found by ID.
	/// </summary>
	public static void ClearQuestGivers()
	{
		QuestGivers.questGiverList = new Dictionary<string, QuestGivers.QuestGiver>();
	}

	/// <summary>
	/// Returns a new list of the registered IDs, in dictionary enumeration order.
	/// </summary>
	public static List<string> GetIDs()
	{
		List<string> ids = new List<string>();
		foreach (KeyValuePair<string, QuestGivers.QuestGiver> keyValuePair in QuestGivers.questGiverList)
		{
			ids.Add(keyValuePair.Key);
		}
		return ids;
	}

	/// <summary>
	/// VIP, XP and every value without its own case (NONE and GEM) fall back to Block. IsCompleted
	/// handles NONE, VIP, GEM and XP before calling this, so only item-like types reach it from
	/// there.
	/// </summary>
	public static PlayerData.InventoryItemType QuestItemTypeToInventoryType(QuestGivers.QuestItem.QuestItemType questItemType)
	{
		switch (questItemType)
		{
		case QuestGivers.QuestItem.QuestItemType.SEED:
			return PlayerData.InventoryItemType.Seed;
		case QuestGivers.QuestItem.QuestItemType.VIP:
			return PlayerData.InventoryItemType.Block;
		case QuestGivers.QuestItem.QuestItemType.BLOCK:
			return PlayerData.InventoryItemType.Block;
		case QuestGivers.QuestItem.QuestItemType.XP:
			return PlayerData.InventoryItemType.Block;
		case QuestGivers.QuestItem.QuestItemType.CONSUMABLE:
			return PlayerData.InventoryItemType.Consumable;
		case QuestGivers.QuestItem.QuestItemType.BLOCKBACKGROUND:
			return PlayerData.InventoryItemType.BlockBackground;
		case QuestGivers.QuestItem.QuestItemType.BLOCKWATER:
			return PlayerData.InventoryItemType.BlockWater;
		case QuestGivers.QuestItem.QuestItemType.THROWABLE:
			return PlayerData.InventoryItemType.Throwable;
		case QuestGivers.QuestItem.QuestItemType.WEAPON:
			return PlayerData.InventoryItemType.Weapon;
		case QuestGivers.QuestItem.QuestItemType.WEARABLEITEM:
			return PlayerData.InventoryItemType.WearableItem;
		case QuestGivers.QuestItem.QuestItemType.FAMILIAR:
			return PlayerData.InventoryItemType.Familiar;
		case QuestGivers.QuestItem.QuestItemType.FAMFOOD:
			return PlayerData.InventoryItemType.FAMFood;
		default:
			return PlayerData.InventoryItemType.Block;
		}
	}

	/// <summary>
	/// Assumes QuestNPCVisualType values run contiguously from 0 up to the END_OF_THE_ENUM
	/// sentinel, which is itself left out. If a value in that range is undefined, its number is
	/// listed as a string instead of a name.
	/// </summary>
	public static List<string> GetVisualTypes()
	{
		List<string> visualTypes = new List<string>();
		for (int i = 0; i < (int)QuestNPCVisualType.END_OF_THE_ENUM; i++)
		{
			visualTypes.Add(((QuestNPCVisualType)i).ToString());
		}
		return visualTypes;
	}

	/// <summary>
	/// Shared by every caller of this class for the lifetime of the process.
	/// </summary>
	private static Dictionary<string, QuestGivers.QuestGiver> questGiverList = new Dictionary<string, QuestGivers.QuestGiver>();

	/// <summary>
	/// One requirement or prize entry. The id is its key inside a phase's dictionaries, and for
	/// item-like types it is also read as a block type name. An entry defaults to the BLOCK type.
	/// </summary>
	public class QuestItem
	{
		public string id;

		public short amount;

		public World.BlockType blockType;

		public QuestGivers.QuestItem.QuestItemType itemType = QuestGivers.QuestItem.QuestItemType.BLOCK;

		public enum QuestItemType
		{
			NONE,
			GEM,
			VIP,
			XP,
			BLOCK,
			SEED,
			CONSUMABLE,
			BLOCKWATER,
			WEAPON,
			THROWABLE,
			BLOCKBACKGROUND,
			WEARABLEITEM,
			FAMILIAR,
			FAMFOOD
		}
	}

	public class QuestGiverPhase
	{
		/// <summary>
		/// Null items are skipped, so a phase can have zero to three requirements and zero or one
		/// prize. Two requirement items with the same id make Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		public QuestGiverPhase(string _startTitle, string _endTitle, string _startDescription, string _endDescription, string _shortDescription, string _confirm, QuestGivers.QuestItem requirementItem1, QuestGivers.QuestItem requirementItem2, QuestGivers.QuestItem requirementItem3, bool altRequirements, QuestGivers.QuestItem prizeItem, int wave, bool isWaveStep, WorldRandomEventType eventRequirement)
		{
			this.startTitle = _startTitle;
			this.startDescription = _startDescription;
			this.shortDescription = _shortDescription;
			this.endTitle = _endTitle;
			this.endDescription = _endDescription;
			this.confirmPopupText = _confirm;
			if (requirementItem1 != null)
			{
				this.completeRequirements.Add(requirementItem1.id, requirementItem1);
			}
			if (requirementItem2 != null)
			{
				this.completeRequirements.Add(requirementItem2.id, requirementItem2);
			}
			if (requirementItem3 != null)
			{
				this.completeRequirements.Add(requirementItem3.id, requirementItem3);
			}
			this.requirementsAreAlternative = altRequirements;
			if (prizeItem != null)
			{
				this.prizes.Add(prizeItem.id, prizeItem);
			}
			this.wave = wave;
			this.isWaveStep = isWaveStep;
			this.eventRequirement = eventRequirement;
		}

		public int GetWave()
		{
			return this.wave;
		}

		public bool IsWaveStep()
		{
			return this.isWaveStep;
		}

		public string StartTitle
		{
			get
			{
				return this.startTitle;
			}
		}

		public string StartDescription
		{
			get
			{
				return this.startDescription;
			}
		}

		public string ShortDescription
		{
			get
			{
				return this.shortDescription;
			}
		}

		public string EndTtitle
		{
			get
			{
				return this.endTitle;
			}
		}

		public string EndDescription
		{
			get
			{
				return this.endDescription;
			}
		}

		public string ConfirmText
		{
			get
			{
				return this.confirmPopupText;
			}
		}

		/// <summary>
		/// Returns the live dictionary rather than a copy, so changes to it affect IsCompleted.
		/// </summary>
		public Dictionary<string, QuestGivers.QuestItem> GetCompleteRequirements()
		{
			return this.completeRequirements;
		}

		public Dictionary<string, QuestGivers.QuestItem> GetPrizes()
		{
			return this.prizes;
		}

		/// <summary>
		/// Becomes true as soon as any requirement has an amount above zero. An empty dictionary,
		/// or one where every amount is zero or negative, gives false.
		/// </summary>
		public bool DoesQuestPhaseHaveRequirements()
		{
			bool result = false;
			Dictionary<string, QuestGivers.QuestItem> completeRequirements = this.GetCompleteRequirements();
			using (Dictionary<string, QuestGivers.QuestItem>.Enumerator enumerator = completeRequirements.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, QuestGivers.QuestItem> keyValuePair = enumerator.Current;
					if (keyValuePair.Value.amount > 0)
					{
						result = true;
						break;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Without alternatives, all requirements must be met: the loop stops at the first unmet
		/// one. With alternatives, one met requirement is enough: the loop stops at the first met
		/// one, and false means every requirement failed. An empty or null dictionary counts as
		/// complete. Example: GEM 50 and XP 10 against a player with 40 gems at level 12 gives
		/// false in all-of mode and true in alternative mode.
		/// </summary>
		public bool IsCompleted(PlayerData playerData)
		{
			bool requirementMet = true;
			if (this.completeRequirements != null)
			{
				foreach (KeyValuePair<string, QuestGivers.QuestItem> keyValuePair in this.completeRequirements)
				{
					if (keyValuePair.Value.itemType == QuestGivers.QuestItem.QuestItemType.NONE)
					{
						// A NONE entry always counts as met, so in alternative mode it alone
						// completes the phase.
						requirementMet = true;
					}
					else if (keyValuePair.Value.itemType == QuestGivers.QuestItem.QuestItemType.VIP)
					{
						requirementMet = playerData.IsPlayerCurrentlyVIP();
					}
					else if (keyValuePair.Value.itemType == QuestGivers.QuestItem.QuestItemType.GEM)
					{
						requirementMet = (keyValuePair.Value.amount <= playerData.GetGemAmount());
					}
					else if (keyValuePair.Value.itemType == QuestGivers.QuestItem.QuestItemType.XP)
					{
						// Compared against the player's experience level, not accumulated points.
						requirementMet = (keyValuePair.Value.amount <= playerData.experienceLevel);
					}
					else
					{
						PlayerData.InventoryItemType type = PlayerData.InventoryItemType.Block;
						type = QuestGivers.QuestItemTypeToInventoryType(keyValuePair.Value.itemType);
						// The requirement id is parsed as a block type name, and the short amount
						// is widened to int for the inventory check.
						requirementMet = playerData.HasItemAmountInInventory((World.BlockType)EnumTools.TurnBlockTypeStringToInt(keyValuePair.Value.id), type, (int)keyValuePair.Value.amount);
					}
					if (!requirementMet && !this.requirementsAreAlternative)
					{
						break;
					}
					if (requirementMet && this.requirementsAreAlternative)
					{
						break;
					}
				}
			}
			return requirementMet;
		}

		/// <summary>
		/// True when the phase needs no event. Otherwise the gameplay UI must exist and report that
		/// event as active, so with no gameplay UI the result is false.
		/// </summary>
		public bool IsRequiredEventActive()
		{
			return this.eventRequirement == WorldRandomEventType.None || (!(ControllerHelper.gameplayUI == null) && ControllerHelper.gameplayUI.IsWorldRandomEventActive(this.eventRequirement));
		}

		private WorldRandomEventType eventRequirement;

		private string startTitle = string.Empty;

		private string endTitle = string.Empty;

		private string startDescription = string.Empty;

		private string shortDescription = string.Empty;

		private string endDescription = string.Empty;

		private string confirmPopupText = string.Empty;

		private int wave;

		private bool isWaveStep;

		/// <summary>
		/// One-based position of this phase within its wave, set by AddToQuestLine. Non-wave phases
		/// keep 0.
		/// </summary>
		public int myQuestStep;

		private Dictionary<string, QuestGivers.QuestItem> completeRequirements = new Dictionary<string, QuestGivers.QuestItem>();

		private bool requirementsAreAlternative;

		private Dictionary<string, QuestGivers.QuestItem> prizes = new Dictionary<string, QuestGivers.QuestItem>();
	}

	public class QuestGiver
	{
		public QuestGiver(string id)
		{
			this.ID = id;
			// Only the text key is built here. GetUnavailableText resolves it through TextManager
			// on each call.
			this.unavailableText = "QUEST_GIVER_UNAVAILABLE_" + id;
		}

		/// <summary>
		/// Returns 0 for a wave that no wave phase has been added to yet.
		/// </summary>
		public int GetWaveStepCount(int wave)
		{
			if (this.waveCounts.Count > wave)
			{
				return this.waveCounts[wave];
			}
			return 0;
		}

		public string GetID()
		{
			return this.ID;
		}

		public string GetUnavailableText()
		{
			return TextManager.GetText(this.unavailableText);
		}

		/// <summary>
		/// A phase ID past the end of the quest line gives false rather than an error.
		/// </summary>
		public bool CheckCanPlayerCompletePhase(int phaseID, PlayerData playerData)
		{
			bool result = false;
			if (phaseID < this.questLine.Count)
			{
				QuestGivers.QuestGiverPhase questGiverPhase = this.questLine[phaseID];
				result = questGiverPhase.IsCompleted(playerData);
			}
			return result;
		}

		public bool IsSimpleQuest()
		{
			return this.isSimpleQuest;
		}

		public void SetSimpleQuest(bool simple)
		{
			this.isSimpleQuest = simple;
		}

		/// <summary>
		/// Waves must first appear in ascending order from 0 without gaps, because a new wave's
		/// count is appended at the end of the list rather than stored at its wave index. Example:
		/// wave steps for waves 0, 0, 1 give counts [2, 1] and myQuestStep values 1, 2, 1. Non-wave
		/// phases join the line without touching the counts.
		/// </summary>
		public void AddToQuestLine(QuestGivers.QuestGiverPhase phase)
		{
			this.questLine.Add(phase);
			if (this.waveCounts.Count > phase.GetWave() && phase.IsWaveStep())
			{
				this.waveCounts[phase.GetWave()]++;
				phase.myQuestStep = this.waveCounts[phase.GetWave()];
				return;
			}
			if (phase.IsWaveStep())
			{
				this.waveCounts.Add(1);
				phase.myQuestStep = 1;
			}
		}

		public int GetQuestlineLength()
		{
			return this.questLine.Count;
		}

		/// <summary>
		/// Returns null for an ID past the end of the quest line.
		/// </summary>
		public QuestGivers.QuestGiverPhase GetPhaseInfo(short phaseID)
		{
			if (phaseID < this.questLine.Count)
			{
				return this.questLine[phaseID];
			}
			return null;
		}

		private string ID = string.Empty;

		private string unavailableText = string.Empty;

		private List<QuestGivers.QuestGiverPhase> questLine = new List<QuestGivers.QuestGiverPhase>();

		/// <summary>
		/// Index is the wave number; value is the number of wave-step phases added for that wave.
		/// </summary>
		private List<int> waveCounts = new List<int>();

		private bool isSimpleQuest;
	}
}
