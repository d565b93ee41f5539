/*
 * Turns CSV text into game configuration. ParseOCSV looks up the parser for a CSVType in a static
 * table and hands it the whole file text. Each parser reads the text line by line with a
 * StringReader and splits each line on commas, or on tabs for localization, with no quote
 * handling. The cells then go by column position into static stores such as ConfigData, ItemPacks,
 * Blueprints, QuestGivers and DailyQuestGiver. Blocks and common values use arrays that map each
 * column index to a setter delegate and skip empty cells; the other parsers read fixed column
 * positions, and several clear their store first so a second parse replaces the old data.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Parses a CSV and sets the content in the Datastructure of this project, using delegates
/// </summary>
public static class oCsvParser {
#region dictionary for reading csv-files

	/// <summary>
	/// Maps each CSVType to the method that parses it, and ParseOCSV is its only reader. A type
	/// with no entry here is silently ignored, so a new CSV kind needs both a parser and a line in
	/// this table.
	/// </summary>
	static Dictionary<CSVType, CSVParserDelegate> parserDictionary = new Dictionary<CSVType, CSVParserDelegate>(6) {
		{CSVType.Blocks, ParseWorldBlocks},
		{CSVType.CommonValues, ParseCommonValues},
		{CSVType.DefaultsForBlocks, ParseDefaultsForBlocks},
		{CSVType.ItemPacks, ParseItemPacks},
		{CSVType.IapItems, ParseIAPs},
		{CSVType.DailyBonuses, ParseDailyBonuses},
		{CSVType.ProfanityFilter, ParseProfanityFilterWords},
		{CSVType.InventorySpace, ParseInventorySpace},
		{CSVType.LocalizationGeneric, ParseLocalizationGeneric},
		{CSVType.LocalizationItems, ParseLocalizationItems},
		{CSVType.FacialExpressions, ParseFacialExpressions},
		{CSVType.Blueprints, ParseBlueprints},
		{CSVType.Familiars, ParseFamiliars},
		{CSVType.FamiliarFoods, ParseFamiliarFoods},
		{CSVType.QuestGivers, ParseQuestGivers},
		{CSVType.DailyQuests, ParseDailyQuests}
	};
#endregion

	/// <summary>
	/// Cell separator for every format except the two localization files. Lines are split on it
	/// directly, so a cell cannot contain a comma, and any quotes stay in the cell text.
	/// </summary>
	static readonly char splitChar = ',';
	/// <summary>
	/// Used only by the two localization parsers, whose text cells may contain commas.
	/// </summary>
	static readonly char tabSplitChar = '\t';

#region csv-parsers

	/// <summary>
	/// Entry point that passes the whole file text to the parser registered for csvType. An
	/// unregistered type does nothing. Exceptions thrown by a parser, such as int.Parse failing on
	/// a bad cell, pass through to the caller.
	/// </summary>
	public static void ParseOCSV(CSVType csvType, string input) {
		if (parserDictionary.ContainsKey(csvType)) {
			parserDictionary[csvType].Invoke(input);
		}
	}


	//Parse worldBlocks
	static void ParseWorldBlocks(string inputString) {
		// Index in this array equals CSV column index. Column 0 is not applied and column 1 holds
		// the item number read by ParseWorldBlockItemNumber, so both entries are null. Each setter
		// receives the cell text and that row's item number. Adding or removing an entry shifts
		// every later column, so the order must match the file exactly.
		SetConfigDataValue[] dataSetters = new SetConfigDataValue[] {
			null,
			null,
			(SetConfigDataValue)ConfigData.SetBlockTypeInventoryItemType,
			(SetConfigDataValue)ConfigData.SetBlockSortingLayerType,
			(SetConfigDataValue)ConfigData.SetBlockSortingOrderInLayer,
			(SetConfigDataValue)ConfigData.SetBlockClass,
			(SetConfigDataValue)ConfigData.SetDoesBlockHaveCollider,
			(SetConfigDataValue)ConfigData.SetIsBlockColliderOneWay,
			(SetConfigDataValue)ConfigData.SetHitsRequired,
			(SetConfigDataValue)ConfigData.SetTreeDropSeedPercentage,
			(SetConfigDataValue)ConfigData.SetTreeDropBlockRange,
			(SetConfigDataValue)ConfigData.SetTreeDropGemRange,
			(SetConfigDataValue)ConfigData.SetBlockDropSeedPercentage,
			(SetConfigDataValue)ConfigData.SetBlockDropBlockPercentage,
			(SetConfigDataValue)ConfigData.SetBlockDropGemRangeOrPercentage,
			(SetConfigDataValue)ConfigData.SetTreeExtraDropBlock,
			(SetConfigDataValue)ConfigData.SetTreeExtraDropChance,
			(SetConfigDataValue)ConfigData.SetBlockExtraDropBlock,
			(SetConfigDataValue)ConfigData.SetBlockExtraDropChance,
			(SetConfigDataValue)ConfigData.SetRecycleValue,
			(SetConfigDataValue)Seeds.SetFirstCrossBreedingPart,
			(SetConfigDataValue)Seeds.AddCrossBreeding,
			(SetConfigDataValue)ConfigData.SetShouldBelowSpriteUseAlternativeSprite,
			(SetConfigDataValue)ConfigData.SetBlockGroundDamping,
			(SetConfigDataValue)ConfigData.SetBlockRunSpeed,
			(SetConfigDataValue)ConfigData.SetBlockGravity,
			(SetConfigDataValue)ConfigData.SetBlockMaxFallVelocity,
			(SetConfigDataValue)ConfigData.SetBlockAirResistance,
			(SetConfigDataValue)ConfigData.SetBlockJumpHeight,
			(SetConfigDataValue)ConfigData.SetIsBlockTrampolin,
			(SetConfigDataValue)ConfigData.SetIsBlockSpring,
			(SetConfigDataValue)ConfigData.SetIsBlockHot,
			(SetConfigDataValue)ConfigData.SetIsBlockPinball,
			(SetConfigDataValue)ConfigData.SetBlockBounceForce,
			(SetConfigDataValue)ConfigData.SetIsBlockSwimming,
			(SetConfigDataValue)ConfigData.SetIsBlockTradeable,
			(SetConfigDataValue)ConfigData.SetBlockParticleColor,
			(SetConfigDataValue)ConfigData.SetTreeHSL,
			(SetConfigDataValue)ConfigData.SetSeedHSL,
			(SetConfigDataValue)ConfigData.SetIsSeed,
			(SetConfigDataValue)ConfigData.SetBlockTreeSpriteIndex,
			(SetConfigDataValue)ConfigData.SetBlockSeedSpriteIndex,
			(SetConfigDataValue)ConfigData.SetGrowthTimeInSeconds,
			(SetConfigDataValue)ConfigData.SetCanBlockBeBehindWater,
			(SetConfigDataValue)ConfigData.SetShouldBlockUseSpriteAnimation,
			(SetConfigDataValue)ConfigData.SetBlockSpriteAnimationSpeed,
			(SetConfigDataValue)ConfigData.SetShouldBlockUseEffectSpriteAnimation,
			(SetConfigDataValue)ConfigData.SetBlockEffectSpriteAnimationSpeed,
			(SetConfigDataValue)ConfigData.SetShouldBlockUseLight,
			(SetConfigDataValue)ConfigData.SetBlockLightSpriteAnimationType,
			(SetConfigDataValue)ConfigData.SetBlockHitEffectOffsetX,
			(SetConfigDataValue)ConfigData.SetBlockHitEffectOffsetY,
			(SetConfigDataValue)ConfigData.SetOffsetAnimationSpeedX,
			(SetConfigDataValue)ConfigData.SetOffsetAnimationSpeedY,
			(SetConfigDataValue)ConfigData.SetBlockHandItemType,
			(SetConfigDataValue)ConfigData.SetToolUsableForBlock,
			(SetConfigDataValue)ConfigData.SetBlockStorageIndex,
			(SetConfigDataValue)ConfigData.SetBlockRange,
			(SetConfigDataValue)ConfigData.SetCanSitDownToBlock,
			(SetConfigDataValue)ConfigData.SetHitBuffer,
			(SetConfigDataValue)ConfigData.SetNewBlockAnimationOn,
			(SetConfigDataValue)ConfigData.SetShowButtonWhenPlayerIsNearEnough,
			(SetConfigDataValue)ConfigData.SetShowButtonWhenPlayerIsNearEnoughDistance,
			(SetConfigDataValue)ConfigData.SetBlockFadeInOutEffect,
			(SetConfigDataValue)ConfigData.SetBlockEffectSpriteAnimationType,
			(SetConfigDataValue)ConfigData.SetShouldBlockUseAnimalAnimation,
			(SetConfigDataValue)ConfigData.SetHidePlayerBlock,
			(SetConfigDataValue)ConfigData.SetBlockDirection,
			(SetConfigDataValue)ConfigData.SetSpriteAnimationLoopCount,
			(SetConfigDataValue)ConfigData.SetIsBlockWind,
			(SetConfigDataValue)ConfigData.SetHitForce,
			(SetConfigDataValue)ConfigData.SetBlockMaterialClass,
			(SetConfigDataValue)ConfigData.SetBlockComplexity,
			(SetConfigDataValue)ConfigData.SetSpriteContainsAlpha,
			(SetConfigDataValue)ConfigData.SetPlayerJumpModeForBlock,
			(SetConfigDataValue)ConfigData.SetIsBlockElastic,
			(SetConfigDataValue)ConfigData.SetShouldGiveBlockBackIntoInventory,
			(SetConfigDataValue)ConfigData.SetBlockSkinColorIndex
		};
		// All rows are applied before the shard pass below, which reads back the inventory item
		// types set from column 2.
		ParseSomeCSV(inputString, dataSetters, ParseWorldBlockItemNumber);

		//the shards, in the rarity class their complexity gives
		Blueprints.ClearShardRarityClasses();
		// Steps through every integer value from None up to, but not including, END_OF_THE_ENUM.
		// Each block whose inventory type is Shard is filed under the rarity class ConfigData
		// gives it, after the old classes were cleared.
		for (World.BlockType blockType = World.BlockType.None; blockType < World.BlockType.END_OF_THE_ENUM; blockType++) {
			if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.Shard) {
				Blueprints.AddShardToRarityClass(ConfigData.GetShardRarity(blockType), blockType);
			}
		}
	}

	//Parse Common values
	static void ParseCommonValues(string inputString) {
		// Same column-to-setter scheme as ParseWorldBlocks but with no item number: each setter
		// takes only the cell text, and column 0 has a setter too, so every column is applied.
		SetConfigDataValueBasic[] dataSetters = new SetConfigDataValueBasic[] {
			(SetConfigDataValueBasic)ConfigData.SetPlayerNormalColor,
			(SetConfigDataValueBasic)ConfigData.SetPlayerDying1Color,
			(SetConfigDataValueBasic)ConfigData.SetPlayerDying2Color,
			(SetConfigDataValueBasic)ConfigData.SetPlayerDying3Color,
			(SetConfigDataValueBasic)ConfigData.SetPlayerDyingHueSatBright1,
			(SetConfigDataValueBasic)ConfigData.SetPlayerDyingHueSatBright2,
			(SetConfigDataValueBasic)ConfigData.SetPlayerTakeHitHueSatBright,
			(SetConfigDataValueBasic)ConfigData.SetPlayerTakeHitHueSatBrightRGBFactor,
			(SetConfigDataValueBasic)ConfigData.SetPlayerNormalEyleballsHueSatBright,
			(SetConfigDataValueBasic)ConfigData.SetPlayerDyingEyeballsHueSatBright,
			(SetConfigDataValueBasic)ConfigData.SetPlayerNormalOtherHueSatBright,
			(SetConfigDataValueBasic)ConfigData.SetHitParticlesCount,
			(SetConfigDataValueBasic)ConfigData.SetDestroyParticlesCount,
			(SetConfigDataValueBasic)ConfigData.SetThrowBlockSpeed,
			(SetConfigDataValueBasic)ConfigData.SetTimeToWaitHitEffectForBlocks,
			(SetConfigDataValueBasic)ConfigData.SetTimeToWaitHitEffectForBlocksServer,
			(SetConfigDataValueBasic)ConfigData.SetTouchBlockShakeTime,
			(SetConfigDataValueBasic)ConfigData.SetThrowBlockShakeTime,
			(SetConfigDataValueBasic)ConfigData.SetDoEyeLidsBlinkMinCooldown,
			(SetConfigDataValueBasic)ConfigData.SetDoEyeLidsBlinkMaxCooldown,
			(SetConfigDataValueBasic)ConfigData.SetEyeLidsBlinkTime,
			(SetConfigDataValueBasic)ConfigData.SetForceKeepHeadTimeWhenPlayerHitPointIsTooFar,
			(SetConfigDataValueBasic)ConfigData.SetGravity,
			(SetConfigDataValueBasic)ConfigData.SetRunSpeed,
			(SetConfigDataValueBasic)ConfigData.SetGroundDamping,
			(SetConfigDataValueBasic)ConfigData.SetInAirDamping,
			(SetConfigDataValueBasic)ConfigData.SetJumpNormalHeight,
			(SetConfigDataValueBasic)ConfigData.SetJumpMinHeight,
			(SetConfigDataValueBasic)ConfigData.SetJumpMinHeightRocket,
			(SetConfigDataValueBasic)ConfigData.SetJumpHeightReductionSpeed,
			(SetConfigDataValueBasic)ConfigData.SetfullRocketFuel,
			(SetConfigDataValueBasic)ConfigData.SetRocketFuelRegenerationSpeed,
			(SetConfigDataValueBasic)ConfigData.SetRocketStartKick,
			(SetConfigDataValueBasic)ConfigData.SetRocketHeightIncreaseSpeedFactor,
			(SetConfigDataValueBasic)ConfigData.SetRocketHeightReductionSpeedFactor,
			(SetConfigDataValueBasic)ConfigData.SetAirResistance,
			(SetConfigDataValueBasic)ConfigData.SetMaxFallVelocity,
			(SetConfigDataValueBasic)ConfigData.SetMaxFallVelocityParachute,
			(SetConfigDataValueBasic)ConfigData.SetCooldownToUseFist,
			(SetConfigDataValueBasic)ConfigData.SetJumpHeightFactorWhenJumpIsFromSwimming,
			(SetConfigDataValueBasic)ConfigData.SetVelocityYWhenActivatingSpring,
			(SetConfigDataValueBasic)ConfigData.SetWindForceXGrounded,
			(SetConfigDataValueBasic)ConfigData.SetWindForceXNotGrounded,
			(SetConfigDataValueBasic)ConfigData.SetWindForceY,
			(SetConfigDataValueBasic)ConfigData.SetMaxWindDistance,
			(SetConfigDataValueBasic)ConfigData.SetPlayerHitPoints,
			(SetConfigDataValueBasic)ConfigData.SetGem1Value,
			(SetConfigDataValueBasic)ConfigData.SetGem2Value,
			(SetConfigDataValueBasic)ConfigData.SetGem3Value,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundGenericWithWeaponGeneric,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundGenericWithWeaponBlade,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundGenericWithWeaponPickaxe,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundGenericWithWeaponGun,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundSoftWithWeaponGeneric,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundSoftWithWeaponBlade,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundSoftWithWeaponPickaxe,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundSoftWithWeaponGun,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundHardWithWeaponGeneric,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundHardWithWeaponBlade,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundHardWithWeaponPickaxe,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundHardWithWeaponGun,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundVegetationWithWeaponGeneric,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundVegetationWithWeaponBlade,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundVegetationWithWeaponPickaxe,
			(SetConfigDataValueBasic)ConfigData.SetHitForceChangeGroundVegetationWithWeaponGun,
			(SetConfigDataValueBasic)ConfigData.SetGem4Value,
			(SetConfigDataValueBasic)ConfigData.SetGem5Value,
			(SetConfigDataValueBasic)ConfigData.SetCooldownToPlaceBlock,
		};
		// Rows are applied in file order, so if several rows fill the same column, the setter sees
		// each value in turn.
		ParseSomeCSV(inputString, dataSetters);
	}

	//Parse facial expressions
	static void ParseFacialExpressions(string inputString) {
		Debug.Log("Parsing Facial Expresssions" + inputString);

		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();

		while (line != null) {
			string[] items = line.Split(splitChar);
			// Every line, including any blank line, needs at least four cells: columns 0, 1 and 3
			// are passed on and column 2 is not read. A shorter line throws
			// IndexOutOfRangeException.
			ConfigData.AddFacialConfig(items[0], items[1], items[3]);
			line = tr.ReadLine();
		}
	}

	/// <summary>
	/// Reads column 1 as the row's item number. If the cell is empty or not an integer, as in a
	/// header row, the result is -1, and ParseSomeCSV still calls the setters for that row with -1.
	/// </summary>
	static int ParseWorldBlockItemNumber(string[] strings) {
		//parse item number
		int itemNumber = -1;
		int parsedNumber;
		if (int.TryParse(strings[1], out parsedNumber)) {
			itemNumber = parsedNumber;
		}

		return itemNumber;
	}

	/// <summary>
	/// Shared loop for item-based tables. For each line it works out the item number once, then
	/// calls the setter of every column whose cell is non-empty and whose setter is not null. A row
	/// must not have more cells than dataSetters has entries, because the index is bounded only by
	/// items.Length.
	/// </summary>
	static void ParseSomeCSV(string inputString, SetConfigDataValue[] dataSetters, ParseItemNumber itemNumberParser) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		while (line != null) {
			string[] items = line.Split(splitChar);

			//parse item number
			int itemNumber = itemNumberParser(items);

			// Example: for the line ",12,,4" the item number is 12, columns 0 and 2 are skipped as
			// empty, and dataSetters[3] is called with "4" and 12.
			for (int itemIndex=0; itemIndex<items.Length; itemIndex++) {
				// An empty cell makes no call, so this row leaves that column's stored value as it
				// was.
				if (items[itemIndex].Length > 0 && dataSetters[itemIndex] != null) {

					dataSetters[itemIndex](items[itemIndex], itemNumber);
				}
			}
			line = tr.ReadLine();
		}
	}

	/// <summary>
	/// Same loop for tables without an item number, such as common values. The same limit on row
	/// width applies.
	/// </summary>
	static void ParseSomeCSV(string inputString, SetConfigDataValueBasic[] dataSetters) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		while (line != null) {
			string[] items = line.Split(splitChar);
			
			for (int itemIndex=0; itemIndex<items.Length; itemIndex++) {
				if (items [itemIndex].Length > 0 && dataSetters[itemIndex] != null) {
					
					dataSetters [itemIndex] (items[itemIndex]);
				}
			}
			line = tr.ReadLine();
		}
	}

	//Parse blockDefaults
	static void ParseDefaultsForBlocks(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		// Only the first line is read and handed over whole, without splitting; later lines are
		// ignored. For empty input the line is null and InitDefaultValues receives null.
		ConfigData.InitDefaultValues(line);
	}

	//Parse ItemPacks.csv
	static void ParseItemPacks(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		
		// Existing packs are dropped first, so the file replaces all packs rather than adding to
		// them.
		ItemPacks.ClearItemPacks ();
		
		// These locals hold the pack being built. They live across rows because a pack spans one
		// header row plus any continuation rows.
		string itemPackName = null;
		string categoryAccess = null;
		string categoryTable = null;
		byte behavior1 = 0;
		byte behavior2 = 0;
		int price = 0;
		int isOwned = 0;
		// inventoryIds also marks whether a pack is open: it stays null until the first header
		// row.
		List<PlayerData.InventoryKey> inventoryIds = null;
		List<byte> minMaxAmount = null;
		List<PlayerData.InventoryKey> rngInventoryIds = null;
		List<byte> rngAmount = null;
		List<int> rngWeight = null;
		List<ItemRollValuation> rollEvaluation = null;
		List<PlayerData.InventoryKey> wonderPackInventoryIds = null;
		List<byte> wonderPackAmount = null;
		List<int> wonderPackWeight = null;
		List<ItemRollValuation> wonderPackRollEvaluation = null;

		while (line != null) {
			string[] items = line.Split(splitChar);
			// A first cell longer than two characters starts a new pack. A shorter or empty first
			// cell marks a continuation row that adds items to the open pack. A continuation row
			// with item cells before any header row would add to null lists and throw.
			if (items [0].Length > 2) {//begin new packs

				// A pack is complete only when the next header appears, so the previous one is
				// saved here; the last pack is saved after the loop.
				if (inventoryIds != null) {
					//new pack? save the old one.
					ItemPacks.AddNewItemPack(
						itemPackName,
						categoryAccess,
						categoryTable,
						behavior1,
						behavior2,
						price,
						isOwned,
						inventoryIds.ToArray(),
						minMaxAmount.ToArray(),
						rngInventoryIds.ToArray(),
						rngAmount.ToArray(),
						rngWeight.ToArray(),
						rollEvaluation.ToArray(),
						wonderPackInventoryIds.ToArray(),
						wonderPackAmount.ToArray(),
						wonderPackWeight.ToArray(),
						wonderPackRollEvaluation.ToArray()
					);
				}
				

				// Each pack gets fresh lists, because ToArray has already copied the previous
				// pack's lists out.
				inventoryIds = new List<PlayerData.InventoryKey>();
				minMaxAmount = new List<byte>();
				rngInventoryIds = new List<PlayerData.InventoryKey>();
				rngAmount = new List<byte>();
				rngWeight = new List<int>();
				rollEvaluation = new List<ItemRollValuation>();
				wonderPackInventoryIds = new List<PlayerData.InventoryKey>();
				wonderPackAmount = new List<byte>();
				wonderPackWeight = new List<int>();
				wonderPackRollEvaluation = new List<ItemRollValuation>();
				
				itemPackName = items [1];
				categoryAccess = items [2];
				categoryTable = items [3];
				behavior1 = StringHelper.GetByte (items [4]);
				behavior2 = StringHelper.GetByte (items [5]);
				price = StringHelper.GetInt (items [6]);
				isOwned = StringHelper.GetInt (items [7]);
				// Columns 8 to 10 (block type, seed flag, amount) give a fixed item. Weight and
				// roll valuation don't apply to it, so passing null lists grows only the key and
				// amount lists.
				if (items [8].Length > 0 && items [9].Length > 0 && items [10].Length > 0) {
					FillItemPackValuesFromStrings (items [8], items [9], items [10],
					                      string.Empty, string.Empty,
					                      inventoryIds, minMaxAmount,
					                      null, null);
				}
				// Columns 11 to 14 and 16 give a random item with weight and roll valuation;
				// column 15 is not read. All five must be non-empty or the entry is skipped, which
				// keeps the four random lists the same length.
				if (items [11].Length > 0 && items [12].Length > 0 && items [13].Length > 0 &&
					items [14].Length > 0 && items [16].Length > 0) {
					FillItemPackValuesFromStrings (items [11], items [12], items [13],
					                      items [14], items [16],
					                      rngInventoryIds, rngAmount,
					                      rngWeight, rollEvaluation);
				}
				// Columns 17 to 20 and 22 give a wonder pack entry in the same layout; column 21
				// is not read. Every row needs at least 18 cells, since column 17 is always
				// checked, and 23 once columns 17 to 20 are filled.
				if (items [17].Length > 0 && items [18].Length > 0 && items [19].Length > 0 &&
					items [20].Length > 0 && items [22].Length > 0) {
					FillItemPackValuesFromStrings (items [17], items [18], items [19],
					                      items [20], items [22],
					                      wonderPackInventoryIds, wonderPackAmount,
					                      wonderPackWeight, wonderPackRollEvaluation);
				}
				
			} else {
				// A continuation row reads the same three groups into the open pack and ignores
				// columns 1 to 7.
				if (items [8].Length > 0 && items [9].Length > 0 && items [10].Length > 0) {
					FillItemPackValuesFromStrings (items [8], items [9], items [10],
					                      string.Empty, string.Empty,
					                      inventoryIds, minMaxAmount,
					                      null, null);
				}
				if (items [11].Length > 0 && items [12].Length > 0 && items [13].Length > 0 &&
					items [14].Length > 0 && items [16].Length > 0) {
					FillItemPackValuesFromStrings (items [11], items [12], items [13],
					                      items [14], items [16],
					                      rngInventoryIds, rngAmount,
					                      rngWeight, rollEvaluation);
				}
				if (items [17].Length > 0 && items [18].Length > 0 && items [19].Length > 0 &&
					items [20].Length > 0 && items [22].Length > 0) {
					FillItemPackValuesFromStrings (items [17], items [18], items [19],
					                      items [20], items [22],
					                      wonderPackInventoryIds, wonderPackAmount,
					                      wonderPackWeight, wonderPackRollEvaluation);
				}
			}
			line = tr.ReadLine();
		}
		//add last
		if (inventoryIds != null) {
			// Saves the pack still open at the end of input. If the file has no header row,
			// nothing is added.
			ItemPacks.AddNewItemPack (
				itemPackName,
				categoryAccess,
				categoryTable,
				behavior1,
				behavior2,
				price,
				isOwned,
				inventoryIds.ToArray (),
				minMaxAmount.ToArray (),
				rngInventoryIds.ToArray (),
				rngAmount.ToArray (),
				rngWeight.ToArray (),
				rollEvaluation.ToArray (),
				wonderPackInventoryIds.ToArray (),
				wonderPackAmount.ToArray (),
				wonderPackWeight.ToArray (),
				wonderPackRollEvaluation.ToArray ()
			);
		}
	}

	/// <summary>
	/// Turns one group of cells into an inventory key and an amount, plus a weight and roll
	/// valuation when those lists are given. Each value is appended to its list, so index i in
	/// every list describes the same item. Example: type "12", seed "1", amount "3" adds the key
	/// (block type 12, Seed) and the amount 3.
	/// </summary>
	static void FillItemPackValuesFromStrings(
		string dropTypeAsString, string isSeedAsString, string dropAmountAsString,
		string weightAmountAsString, string rollValuationAsString,
		List<PlayerData.InventoryKey> ikList,
		List<byte> amountList,
		List<int> weightList,//if null it does not fill
		List<ItemRollValuation> rollValuationList) {
		// Only the exact text "1" marks a seed; "0", "yes" or an empty cell all mean not a seed.
		bool isSeed = isSeedAsString == "1";
		World.BlockType dropType = (World.BlockType)StringHelper.GetInt (dropTypeAsString);
		PlayerData.InventoryItemType iit = PlayerData.InventoryItemType.Block;
		if (isSeed) {
			iit = PlayerData.InventoryItemType.Seed;
		} else {
			// A non-seed takes the inventory type stored for its block, the same lookup the shard
			// pass in ParseWorldBlocks uses, so the result depends on block data already loaded.
			iit = ConfigData.GetBlockTypeInventoryItemType (dropType);
		}
		ikList.Add (new PlayerData.InventoryKey (dropType, iit));
		amountList.Add (StringHelper.GetByte (dropAmountAsString));
		if (weightList != null) {
			weightList.Add (StringHelper.GetInt (weightAmountAsString));
		}
		if (rollValuationList != null) {
			rollValuationList.Add ((ItemRollValuation)StringHelper.GetInt (rollValuationAsString));
		}
	}

	//Parse IAPs.csv
	static void ParseIAPs(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		while (line != null) {
			string[] items = line.Split(splitChar);
			
			// Column 1 is parsed as an int and narrowed to byte before it becomes an iapId, so in
			// an unchecked context only its low eight bits count: 300 becomes 44. Column 3 is
			// passed before column 2, and column 4 is not read. Every line must parse, so a header
			// or blank line throws FormatException.
			IapItems.AddNewItem ((iapId)(byte)int.Parse (items [1]),
			                     items [3],
			                     items [2],
			                     int.Parse (items [5]),
			                     int.Parse (items [6]));
			                     
			line = tr.ReadLine();
		}
	}

	//Parse DailyBonuses.csv
	static void ParseDailyBonuses(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		// Six parallel lists with one entry per row, so index i in every array passed to
		// InitRollDailyBonus describes row i.
		List<DailyBonusRollId> dailybonusIds = new List<DailyBonusRollId>();
		List<bool> isFirstList = new List<bool>();
		List<World.BlockType> blockTypes = new List<World.BlockType>();
		List<PlayerData.InventoryItemType> inventoryItemTypes = new List<PlayerData.InventoryItemType>();
		List<int> dropAmounts = new List<int>();
		List<int> dropPercentages = new List<int>();

		while (line != null) {
			string[] items = line.Split(splitChar);

			// Column 0 is not read; the roll id comes from column 1 and must fit in a byte, or
			// byte.Parse throws.
			dailybonusIds.Add ((DailyBonusRollId)byte.Parse (items [1]));
			isFirstList.Add (items [2] == "1");
			World.BlockType blockType = (World.BlockType)int.Parse (items [3]);
			blockTypes.Add (blockType);

			PlayerData.InventoryItemType inventoryItemType =
				ConfigData.GetBlockTypeInventoryItemType (blockType);
			// The seed flag in column 4 overrides the looked-up type. Otherwise the block's own
			// inventory type stands, which again depends on block data already loaded.
			if (items [4] == "1") {
				inventoryItemType = PlayerData.InventoryItemType.Seed;
			}
			inventoryItemTypes.Add (inventoryItemType);

			dropAmounts.Add (int.Parse (items [5]));
			dropPercentages.Add (int.Parse (items [6]));

			line = tr.ReadLine();
		}
		// All rows are handed over together once the file ends; an empty file passes six empty
		// arrays.
		RollDailyBonus.InitRollDailyBonus (
			dailybonusIds.ToArray (),
			isFirstList.ToArray (),
			blockTypes.ToArray (),
			inventoryItemTypes.ToArray (),
			dropAmounts.ToArray (),
			dropPercentages.ToArray ());
	}

	//Parse profanityFilter.csv
	static void ParseProfanityFilterWords(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		
		Dictionary<string, int> LeaveDefaultPhraseDictionary = null;
		Dictionary<string, int> PutInDefaultPhraseDictionary = null;
		
		//first line
		List<int> languageIndices = new List<int>();
		
		List<string> defaultSubstituteWords = new List<string>();
		List<bool> isDefaultSubstitutePhraseUsable = new List<bool>();
		
		List<string> phraseWordList = null;
		phraseWordList = new List<string>();

		LeaveDefaultPhraseDictionary = new Dictionary<string, int>();
		PutInDefaultPhraseDictionary = new Dictionary<string, int>();
		
		// First pass: skip lines until one whose first cell is "#", then record every column
		// holding exactly "BadWord" as a language column. The break leaves the reader on the line
		// after that header, and the next loop continues from there. Example:
		// "#,BadWord,,,BadWord" gives language columns 1 and 4.
		while (line != null) {
			string[] items = line.Split(splitChar);
			if (items[0] == "#") {//new language section

				for (int itemIndex=0; itemIndex<items.Length; itemIndex++) {
					if (items [itemIndex].Equals ("BadWord")) {
						//language identified
						languageIndices.Add (itemIndex);
					}
				}

				//defaults follow in next line
				
				line = tr.ReadLine();
				break;
			}
			line = tr.ReadLine();
		}
		
		// Second pass: find the line whose first cell is "DEFAULT". For language column c, cell
		// c+1 is that language's default substitute word and cell c+2 says whether it is usable;
		// any text except "NO" counts as usable. With columns 1 and 4, cells 2, 3, 5 and 6 are
		// read.
		while (line != null) {
			string[] items = line.Split(splitChar);
			if (items [0] == "DEFAULT") {//defaults line
				for (int languageIndex = 0; languageIndex < languageIndices.Count; languageIndex++) {
					defaultSubstituteWords.Add (items [languageIndices [languageIndex] + 1]);
					isDefaultSubstitutePhraseUsable.Add (items [languageIndices [languageIndex] + 2] != "NO");
				}
				
				//data follows in next line
				line = tr.ReadLine();
				break;
			}
			line = tr.ReadLine();
		}
		
		// Third pass: data rows, whose first cell is empty. Rows with anything in the first cell
		// are skipped, including later "#" headers, so the language columns found in the first
		// section apply to the rest of the file.
		while (line != null) {
			string[] items = line.Split(splitChar);
			if (items[0] != string.Empty) {//we are in a new language section, but at this time this is not needed anymore
				line = tr.ReadLine();
				continue;
			}
			//one data set per line
			//data sets become local dictionaries
			for (int languageIndex = 0; languageIndex < languageIndices.Count; languageIndex++) {
				// Each language column that holds a word makes one entry. Its cell c+2 may say
				// "YES" or "NO" to choose the dictionary directly; any other value falls back to
				// that language's DEFAULT flag.
				if (items [languageIndices [languageIndex]].Length > 0) {
					//init for each set
					
					//is there a warning flag somewhere?
					bool isDefaultSubstitutePhrase = 
						items [languageIndices [languageIndex] + 2] == "YES" ? true : 
							items [languageIndices [languageIndex] + 2] == "NO" ? false : isDefaultSubstitutePhraseUsable [languageIndex];
					
					//is there an override word?
					string defaultSubstituteWord = items [languageIndices [languageIndex] + 1];
					// An empty cell c+1 means the word gets its language's default substitute.
					if (defaultSubstituteWord.Equals (string.Empty)) {
						defaultSubstituteWord = defaultSubstituteWords [languageIndex];
					}
					// phraseWordList stores each substitute once, and the dictionaries store its
					// index. Example: if "***" is already at index 0, a later word with the same
					// substitute maps to 0 and nothing is added.
					int indexFound = phraseWordList.IndexOf (defaultSubstituteWord);
					if (indexFound < 0) {
						phraseWordList.Add (defaultSubstituteWord);
						indexFound = phraseWordList.Count - 1;//index
					}
					
					// Words flagged for the default phrase go into one dictionary and all others
					// into the other. A word already in that dictionary keeps its first mapping,
					// so later duplicates are ignored rather than throwing.
					if (isDefaultSubstitutePhrase) {
						if (!PutInDefaultPhraseDictionary.ContainsKey (items [languageIndices [languageIndex]])) {
							PutInDefaultPhraseDictionary.Add (items [languageIndices [languageIndex]], indexFound);
						}
					} else {
						if (!LeaveDefaultPhraseDictionary.ContainsKey (items [languageIndices [languageIndex]])) {
							LeaveDefaultPhraseDictionary.Add (items [languageIndices [languageIndex]], indexFound);
						}
					}
				}
			}
			
			line = tr.ReadLine();
		}
		//all data sets have become dictionaries
		string Put_In_Default_Phrase = string.Empty;
		// The first language's default substitute becomes the default phrase; without a DEFAULT
		// line it stays an empty string.
		if (defaultSubstituteWords.Count != 0) {
			Put_In_Default_Phrase = defaultSubstituteWords [0];
		}
		// If no "#" line exists, the first pass consumes the whole input, the later passes do
		// nothing, and empty collections are loaded.
		ProfanityFilter.LoadWordLists (Put_In_Default_Phrase, LeaveDefaultPhraseDictionary, PutInDefaultPhraseDictionary, phraseWordList.ToArray ());
	}

	//Parse inventoryTable.csv
	static void ParseInventorySpace(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		// Existing upgrades are cleared, so the file replaces them.
		InventorySlotUpgrades.ClearSlotUpgrades ();

		while (line != null) {
			// Lines of two characters or fewer are skipped as blank. Other lines give a short from
			// column 0 and an int from column 1, and a non-numeric cell throws.
			if (line.Length > 2) {
				string[] items = line.Split(splitChar);
				InventorySlotUpgrades.AddUpgradeItem(
					short.Parse(items[0]),
					int.Parse(items[1]));
			}
			line = tr.ReadLine();
		}
	}
	
	//Parse textGeneric.csv
	static void ParseLocalizationGeneric(string inputString) {
		TextReader tr = new StringReader (inputString);
		string line = tr.ReadLine ();
		// Every cell of every line longer than one character goes into one flat list, so row
		// boundaries are lost. TextManager receives the cells in file order, and only their
		// positions tie them together. A line with an extra or missing tab shifts every later
		// cell.
		List <string> strippedLinesOld = new List<string> ();
		while (line != null) {
			if (line.Length > 1) {
				string[] items = line.Split (tabSplitChar);
				strippedLinesOld.AddRange (items);
			}
			line = tr.ReadLine();
		}
		TextManager.InitGenericEntries (strippedLinesOld);
	}

	//Parse textItems.csv
	static void ParseLocalizationItems(string inputString) {
		TextReader tr = new StringReader (inputString);
		string line = tr.ReadLine ();
		// Same flat layout as ParseLocalizationGeneric. A line whose cell count differs from the
		// expected two shifts every later cell.
		List <string> strippedLinesOld = new List <string> ();
		while (line!=null) {
			if (line.Length > 1) {//should have 2 values
				string[] items = line.Split (tabSplitChar);
				strippedLinesOld.AddRange (items);
			}
			line = tr.ReadLine();
		}
		TextManager.InitItemEntries (strippedLinesOld);
	}

	//Parse blueprints.csv: blueprint item, result item, then each required shard and its amount
	static void ParseBlueprints(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		// Clears existing blueprints, then adds one per line longer than two characters: column 0
		// is the blueprint and column 1 the result.
		Blueprints.ClearBlueprints();

		while (line != null) {
			if (line.Length > 2) {
				string[] items = line.Split(splitChar);
				Blueprints.Blueprint blueprint = Blueprints.AddBlueprint(ParseBlockType(items[0]), ParseBlockType(items[1]));
				// Cells from column 2 on are read as shard and amount pairs, and a trailing
				// unpaired cell is ignored. Example: "A,B,S1,3,S2,5,X" adds S1 x3 and S2 x5; at i
				// = 6 there is no column 7.
				for (int i = 2; i + 1 < items.Length; i += 2) {
					blueprint.AddRequiredShard(ParseBlockType(items[i]), int.Parse(items[i + 1]));
				}
			}
			line = tr.ReadLine();
		}
	}

	//Parse familiars.csv: familiar, the forms it evolves into, evolve time in hours, evolve price, what it eats and how much a level
	static void ParseFamiliars(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		Familiars.ClearAllFamiliarData();

		while (line != null) {
			if (line.Length > 2) {
				string[] items = line.Split(splitChar);
				// Columns 1 and 5 hold space-separated lists. Empty entries from repeated spaces
				// are dropped, and an empty cell gives an empty array. Example: "B C" gives two
				// forms, and "1 2 4" gives amounts 1, 2 and 4 per level.
				string[] evolvesInto = items[1].Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
				string[] eatsPerLevel = items[5].Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
				// Columns 2 and 3 must be integers, and every entry in column 5 too, or int.Parse
				// throws. Block names go through ParseBlockType, so an empty name becomes None.
				Familiars.AddFamiliarData(
					ParseBlockType(items[0]),
					System.Array.ConvertAll(evolvesInto, ParseBlockType),
					int.Parse(items[2]),
					int.Parse(items[3]),
					ParseBlockType(items[4]),
					System.Array.ConvertAll(eatsPerLevel, int.Parse));
			}
			line = tr.ReadLine();
		}
	}

	//Parse familiarFoods.csv: food, craft time in hours, instant buy price, uses stock (0/1), then each required item: name, item type, amount
	static void ParseFamiliarFoods(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		FamiliarFoodDatas.ClearFamiliarFoodDatas();

		while (line != null) {
			if (line.Length > 2) {
				string[] items = line.Split(splitChar);
				FamiliarFoodDatas.FamiliarFoodData food = FamiliarFoodDatas.AddFamiliarFoodData(ParseBlockType(items[0]), int.Parse(items[1]), int.Parse(items[2]), items[3] == "1");
				// From column 4, each required item is a triple of block name, item type name and
				// amount, and an incomplete triple at the end is skipped. The type name must match
				// an InventoryItemType member exactly, because Enum.Parse is called here without
				// ignoring case.
				for (int i = 4; i + 2 < items.Length; i += 3) {
					PlayerData.InventoryItemType itemType = (PlayerData.InventoryItemType)System.Enum.Parse(typeof(PlayerData.InventoryItemType), items[i + 1]);
					food.AddRequiredItem(new PlayerData.InventoryKey(ParseBlockType(items[i]), itemType), int.Parse(items[i + 2]));
				}
			}
			line = tr.ReadLine();
		}
	}

	//Parse questGivers.csv: a phase a line, in order. Quest id, simple quest (0/1), start title, end title, start description,
	//end description, short description, confirm text, three requirements, alternative requirements (0/1), prize, wave,
	//wave step (0/1), required world random event. An item is "id TYPE amount".
	static void ParseQuestGivers(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		QuestGivers.ClearQuestGivers();

		while (line != null) {
			if (line.Length > 2) {
				string[] items = line.Split(splitChar);
				// The first row for a quest id creates its giver and takes the simple-quest flag
				// from that row only. Later rows for the same id only add phases.
				if (QuestGivers.GetQuestGiver(items[0]) == null) {
					QuestGivers.QuestGiver giver = new QuestGivers.QuestGiver(items[0]);
					giver.SetSimpleQuest(items[1] == "1");
					QuestGivers.AddNewQuestGiver(giver);
				}
				// An empty column 15 means no world event is required. Otherwise the cell must
				// name a WorldRandomEventType member with exact case.
				WorldRandomEventType eventRequirement = items[15].Length > 0 ? (WorldRandomEventType)System.Enum.Parse(typeof(WorldRandomEventType), items[15]) : WorldRandomEventType.None;
				// Phases are appended in file order, so row order is phase order for each giver.
				// Empty requirement or prize cells become null items through ParseQuestItem.
				QuestGivers.AddPhaseToQuest(items[0], new QuestGivers.QuestGiverPhase(items[2], items[3], items[4], items[5], items[6], items[7],
					ParseQuestItem(items[8]), ParseQuestItem(items[9]), ParseQuestItem(items[10]), items[11] == "1",
					ParseQuestItem(items[12]), int.Parse(items[13]), items[14] == "1", eventRequirement));
			}
			line = tr.ReadLine();
		}
	}

	/// <summary>
	/// Reads "id TYPE amount" split on spaces. Fewer than three parts, as in an empty cell, gives
	/// null, and parts after the third are ignored. TYPE is matched ignoring case and amount must
	/// fit a short. The block type is set only when the id is a valid block type name; otherwise it
	/// is NONE.
	/// </summary>
	static QuestGivers.QuestItem ParseQuestItem(string value) {
		string[] parts = value.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < 3) {
			return null;
		}
		QuestGivers.QuestItem item = new QuestGivers.QuestItem();
		item.id = parts[0];
		item.itemType = (QuestGivers.QuestItem.QuestItemType)System.Enum.Parse(typeof(QuestGivers.QuestItem.QuestItemType), parts[1], true);
		item.amount = short.Parse(parts[2]);
		item.blockType = EnumTools.IsValidBlockTypeEnum(item.id) ? ParseBlockType(item.id) : World.BlockType.NONE;
		return item;
	}

	//Parse dailyQuests.csv: quest class, id, name, target world, title, description, dialogue and complete message (pages
	//split by |), extra args, requirement type, requirement item, requirement amount, requirement is a seed (0/1), prize type,
	//prize is a seed (0/1), prize items, amounts and weights (space separated), weight, tutorial quest (0/1), icon
	static void ParseDailyQuests(string inputString) {
		TextReader tr = new StringReader(inputString);
		string line = tr.ReadLine();
		// Both quest lists are reset to null before the rows are added through AddQuest.
		DailyQuestGiver.questList = null;
		DailyQuestGiver.tutorialQuestList = null;

		while (line != null) {
			if (line.Length > 2) {
				string[] items = line.Split(splitChar);
				DailyQuest quest;
				// Column 0 chooses the quest class. Any name not listed here, including a
				// misspelled one, silently becomes a TrackingQuest.
				switch (items[0]) {
					case "InventoryTrackingQuest": quest = new InventoryTrackingQuest(); break;
					case "WorldTrackingQuest": quest = new WorldTrackingQuest(); break;
					case "InventorySizeQuest": quest = new InventorySizeQuest(); break;
					default: quest = new TrackingQuest(); break;
				}
				// Columns 6 and 7 are split into pages on '|'. The enum columns 8, 9 and 13 are
				// matched ignoring case. Columns 15 to 17 are split on single spaces without
				// dropping empty entries, so a doubled or trailing space gives an empty string,
				// and int.Parse then throws for columns 16 and 17.
				quest.Init(items[1], items[2], items[3], items[4], items[5], items[6].Split('|'), items[7].Split('|'),
					(DailyQuest.ExtraArgsType)System.Enum.Parse(typeof(DailyQuest.ExtraArgsType), items[8], true),
					(DailyQuest.PrizeType)System.Enum.Parse(typeof(DailyQuest.PrizeType), items[9], true),
					items[10], int.Parse(items[11]), items[12] == "1",
					(DailyQuest.PrizeType)System.Enum.Parse(typeof(DailyQuest.PrizeType), items[13], true),
					items[14] == "1",
					items[15].Split(' '),
					System.Array.ConvertAll(items[16].Split(' '), int.Parse),
					System.Array.ConvertAll(items[17].Split(' '), int.Parse));
				// Columns 19 and 20 are applied after Init, and column 18 is the weight passed to
				// AddQuest, so each line needs at least 21 cells.
				quest.isTutorialQuest = items[19] == "1";
				quest.SetIconName(items[20]);
				DailyQuestGiver.AddQuest(quest, int.Parse(items[18]));
			}
			line = tr.ReadLine();
		}
	}

	/// <summary>
	/// An empty name maps to None. Any other text goes through EnumTools.TurnBlockTypeStringToInt,
	/// and the returned number is cast to BlockType.
	/// </summary>
	static World.BlockType ParseBlockType(string name) {
		return name.Length > 0 ? (World.BlockType)EnumTools.TurnBlockTypeStringToInt(name) : World.BlockType.None;
	}

#endregion
}
