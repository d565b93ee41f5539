/*
 * Converts configuration text into the game's enum values, stores and reads those values under
 * fixed keys in BSON objects, and finds and checksums the cached .ocsv file for each CSVType. Each
 * string conversion works as a pair: the IsValid… check runs first, then the matching Turn…
 * method, because the Turn… methods call Enum.Parse with no guard and throw on bad text. The BSON
 * helpers follow the same order: where a BSONContainsValid… check exists, it should run before the
 * Get… read, because the read indexes the key directly and checks no range. Every member is
 * static, and the only shared state is the read-only key strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Kernys.Bson;

/// <summary>
/// Class with static helper functions for various enums.
/// </summary>
public static class EnumTools {
	
	/// <summary>
	/// These are the key names the BSON helpers below write and read. A value saved under one
	/// spelling is not found under another, so renaming a key makes objects saved earlier fail the
	/// BSONContainsValid… checks.
	/// </summary>
	private static readonly string blockTypeKey = "BlockType";
	private static readonly string tutorialStateKey = "TutState";
	private static readonly string cameraZoomLevelKey = "CameraZoomLevel";
	private static readonly string animationNamesKey = "AnimationNames";
	private static readonly string backgroundTypeKey = "BackgroundType";
	private static readonly string genderKey = "Gender";
	private static readonly string topArmBlockTypeKey = "TopArmBlockType";
	private static readonly string playerToolTypeKey = "PlayerTool";
	private static readonly string instructionEventsCompletedKey = "InstructionEvent";

	private const string csvFileExtension = ".csv";
	private const string ocsvFileExtension = ".ocsv";

	/// <summary>
	/// Builds a relative path with no extension from the lower-cased member name. For a member
	/// named Blocks, the result is ocsvfiles/ocsvcache_blocks.
	/// </summary>
	public static string GetOcsvResourceFolderPath(CSVType csvType) {
		return "ocsvfiles/ocsvcache_" + csvType.ToString().ToLower();
	}

	/// <summary>
	/// Returns an absolute path under Unity's persistent data folder, using the same lower-cased
	/// name as the resource path plus .ocsv. CalculateMD5foroCSV and GetLastModificationTimeOfOcsv
	/// both find the cached file through this method.
	/// </summary>
	public static string GetOcsvFilePath(CSVType csvType) {
		char slash = '/';
		return Application.persistentDataPath + slash + "ocsvcache_" + csvType.ToString().ToLower() + ocsvFileExtension;
	}

	public static string CalculateMD5foroCSV(CSVType csvType) {
		// The result stays "error" when the cache file does not exist, so comparing it with a real
		// 32-character digest gives a mismatch rather than an exception.
		string computedMd5 = "error";

		string path = GetOcsvFilePath(csvType);
		if (File.Exists(path)) {
			using (MD5 md5Instance = MD5.Create()) {
				using (var stream = File.OpenRead(path)) {
					// BitConverter gives upper-case pairs joined by dashes, such as "9E-10-7D".
					// Removing the dashes and lower-casing gives the same 32-character lower-case
					// hex that FileVersionHelper.Md5Sum returns, so the two can be compared
					// directly.
					computedMd5 = BitConverter.ToString(md5Instance.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
				}
			}
		}
		return computedMd5;
	}


	public static DateTime GetLastModificationTimeOfOcsv(CSVType csvType) {
		string path = GetOcsvFilePath(csvType);
		if (File.Exists(path)) {
			FileInfo fileInfo = new FileInfo(path);
			// LastWriteTime is in local time, so compare it only with other local times.
			return fileInfo.LastWriteTime;
		}
		else {
			// A missing file gives a fixed early DateTime instead of throwing, so it compares as
			// older than any normal write time.
			return new DateTime(1900, 1, 1);
		}
	}

	/// <summary>
	/// determines if input string can be parsed as allowed World.BlockType member
	/// </summary>
	public static bool IsValidBlockTypeEnum(string blockTypeString) {
		// Purely numeric text is rejected first. Enum.Parse also accepts digits and returns that
		// raw value even when no member has it, so "5" or "-1" never counts as valid here.
		int numericTest;
		bool isNumber = Int32.TryParse(blockTypeString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
			// Parsing ignores case, so "abc" and "ABC" give the same member. A null or empty
			// string makes Enum.Parse throw an ArgumentException or its subclass
			// ArgumentNullException, which the catch below turns into false.
			World.BlockType enumFromString = (World.BlockType)Enum.Parse(typeof(World.BlockType), blockTypeString, true);
			// END_OF_THE_ENUM parses like any other name but is still reported as invalid, so only
			// real block members pass.
			if (enumFromString != World.BlockType.END_OF_THE_ENUM) {
				result = true;
			}
		}
		catch (ArgumentException){
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
    /// Takes a string that is an allowed World.BlockType member name and turns it to the corresponding value.
	/// </summary>
	public static int TurnBlockTypeStringToInt(string blockTypeString) {
		// Throws for any text that IsValidBlockTypeEnum rejects, so call that check first. Numeric
		// text is not filtered here and would come back as its own value.
		World.BlockType convertedBlockType = ((World.BlockType)Enum.Parse(typeof(World.BlockType), blockTypeString, true));
		int convertedBlockTypeValue = ((int)convertedBlockType);
		return convertedBlockTypeValue;
	}

	/// <summary>
	/// Test if an int is in the valid range for a BlockType enum.
	/// </summary>
	public static bool IsIntInValidRangeForBlock(int intToTest) {
		// Accepts 0 through 749 inclusive. BSONContainsValidBlockType uses the same bound, so the
		// two must change together.
		return 0 <= intToTest && intToTest < 750;
	}

	#region item rolls
	/// <summary>
	/// determines if input string can be parsed as allowed ItemRollValuation member
	/// </summary>
	public static bool IsValidItemRollValuationTypeEnum(string itemRollValuationTypeString) {
		int numericTest;
		bool isNumber = Int32.TryParse(itemRollValuationTypeString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
			ItemRollValuation itemRollValuationEnumFromString = (ItemRollValuation)Enum.Parse(typeof(ItemRollValuation), itemRollValuationTypeString, true);
			// As with block types, the END_OF_ENUM member parses but is refused.
			if (itemRollValuationEnumFromString != ItemRollValuation.END_OF_ENUM) {
				result = true;
			}
		}
		catch (ArgumentException) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed ItemRollValuation member name and turns it to the corresponding value.
	/// </summary>
	public static int TurnItemRollValuationTypeStringToInt(string itemRollValuationString) {
		// There is no END_OF_ENUM check here, so the sentinel name converts to its value. Only
		// IsValidItemRollValuationTypeEnum keeps it out.
		ItemRollValuation convertedItemRollValuation = ((ItemRollValuation)Enum.Parse(typeof(ItemRollValuation), itemRollValuationString, true));
		int intFromItemRollValuation = ((int)convertedItemRollValuation);
		return intFromItemRollValuation;
	}

	/// <summary>
	/// Test if an int is in the valid range for a ItemRollValuation enum.
	/// </summary>
	public static bool IsIntInValidRangeForItemRollValuation(int intToTest) {
		// Accepts only 0, 1, 2 and 3. A value of 4 or any negative value fails.
		return 0 <= intToTest && intToTest < 4;
	}
	#endregion

	#region sprite animation
	/// <summary>
	/// Determines whether the input string can be parsed as allowed SpriteAnimation.SpriteAnimationType member.
	/// </summary>
	public static bool IsValidSpriteAnimationTypeEnum( string spriteAnimationTypeString ) {
		int numericTest;
		var isNumber = Int32.TryParse( spriteAnimationTypeString, out numericTest );
		if( isNumber ) { return false; }
		var result = false;
        try {
            var spriteAnimationEnumFromString = (SpriteAnimation.SpriteAnimationType)Enum.Parse(typeof(SpriteAnimation.SpriteAnimationType), spriteAnimationTypeString, true);
			// Unlike the block type and item roll checks, any successful parse counts and no
			// sentinel member is excluded. The parsed value is never inspected, and the same holds
			// for every validator after this one.
			result = true;

		}
		catch( ArgumentException ) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed SpriteAnimation.SpriteAnimationType member name and converts the corresponding value to int.
	/// </summary>
	public static int TurnSpriteAnimationTypeStringToInt( string spriteAnimationTypeString ) {
        // Requires that IsValidSpriteAnimationTypeEnum returned true for the same string;
        // otherwise Enum.Parse throws an ArgumentException here.
        var convertedSpriteAnimationType = ((SpriteAnimation.SpriteAnimationType)Enum.Parse(typeof(SpriteAnimation.SpriteAnimationType), spriteAnimationTypeString, true));
		var intFromSpriteAnimationType = ((int)convertedSpriteAnimationType);
		return intFromSpriteAnimationType;
	}
	#endregion

	#region hand item
	/// <summary>
	/// Determines whether the input string can be parsed as allowed PlayerData.HandItemType member.
	/// </summary>
	public static bool IsValidHandItemTypeEnum(string handItemTypeString) {
		int numericTest;
		bool isNumber = Int32.TryParse(handItemTypeString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
            var handItemTypeFromString = (PlayerData.HandItemType)Enum.Parse(typeof(PlayerData.HandItemType), handItemTypeString, true);
			result = true;

		}
		catch (ArgumentException) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed PlayerData.HandItemType member name and converts the corresponding value to int.
	/// </summary>
	public static int TurnHandItemTypeStringToInt(string handItemTypeString) {
        // Returns the member's declared numeric value widened to int. A member declared as 2
        // returns 2.
        var convertedHandItemType = ((PlayerData.HandItemType)Enum.Parse(typeof(PlayerData.HandItemType), handItemTypeString, true));
		var intFromHandItemType = ((int)convertedHandItemType);
		return intFromHandItemType;
	}
	#endregion

	#region player tool
	/// <summary>
	/// Determines whether the input string can be parsed as allowed PlayerTool member.
	/// </summary>
	public static bool IsValidPlayerToolEnum(string playerToolString) {
		int numericTest;
		bool isNumber = Int32.TryParse(playerToolString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
			// The check passes only when Enum.Parse does not throw. The parsed value is discarded.
			PlayerTool playerToolFromString = (PlayerTool)Enum.Parse(typeof(PlayerTool), playerToolString, true);
			result = true;

		}
		catch (ArgumentException) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed PlayerTool member name and converts the corresponding value to int.
	/// </summary>
	public static int TurnPlayerToolStringToInt(string playerToolString) {
		PlayerTool convertedPlayerTool = ((PlayerTool)Enum.Parse(typeof(PlayerTool), playerToolString, true));
		// The member is narrowed to byte before it is widened to int, so the result is always
		// between 0 and 255. StorePlayerToolTypeToBSON and GetPlayerToolTypeFromBSON narrow the
		// value to byte in the same way.
		return (byte)convertedPlayerTool;
	}
	#endregion

	#region jump mode
	/// <summary>
	/// Determines whether the input string can be parsed as allowed PlayerJumpMode member.
	/// </summary>
	public static bool IsValidJumpModeEnum(string playerJumpModeString) {
		int numericTest;
		bool isNumber = Int32.TryParse(playerJumpModeString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
			PlayerJumpMode playerJumpModeFromString = (PlayerJumpMode)Enum.Parse(typeof(PlayerJumpMode), playerJumpModeString, true);
			result = true;

		}
		catch (ArgumentException) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed PlayerJumpMode member name and converts the corresponding value to int.
	/// </summary>
	public static int TurnJumpModeStringToInt(string playerJumpModeString) {
		// Requires that IsValidJumpModeEnum accepted the string first; this line does no checking
		// of its own.
		PlayerJumpMode convertedJumpMode = ((PlayerJumpMode)Enum.Parse(typeof(PlayerJumpMode), playerJumpModeString, true));
		return (int)convertedJumpMode;
	}

    #endregion

	#region inventory item
	/// <summary>
	/// Determines whether the input string can be parsed as allowed PlayerData.InventoryItemType member.
	/// </summary>
	public static bool IsValidInventoryItemTypeEnum(string inventoryItemString) {
		int numericTest;
		bool isNumber = Int32.TryParse(inventoryItemString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
            // Case is ignored here as in the other checks, so the same member name in any casing
            // passes.
            PlayerData.InventoryItemType playerInventoryItemFromString = (PlayerData.InventoryItemType)Enum.Parse(typeof(PlayerData.InventoryItemType), inventoryItemString, true);
			result = true;

		}
		catch (ArgumentException) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed PlayerData.InventoryItemType member name and converts the corresponding value to byte.
	/// </summary>
	public static int TurnInventoryItemTypeStringToByte(string inventoryItemString) {
        var convertedInventoryItem = ((PlayerData.InventoryItemType)Enum.Parse(typeof(PlayerData.InventoryItemType), inventoryItemString, true));
        // The return type is int, but the value goes through a byte cast, so it stays within 0 to
        // 255. In the default unchecked context, a member value of 256 would come back as 0.
        return (byte)convertedInventoryItem;
	}

	#endregion


	#region block direction
	/// <summary>
	/// Determines whether the input string can be parsed as allowed BlockDirection member.
	/// </summary>
	public static bool IsValidBlockDirectionEnum(string blockDirectionString) {
		int numericTest;
		bool isNumber = Int32.TryParse(blockDirectionString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
			BlockDirection enumFromString = (BlockDirection)Enum.Parse(typeof(BlockDirection), blockDirectionString, true);
			result = true;

		}
		catch (ArgumentException) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed BlockDirection member name and converts the corresponding value to int.
	/// </summary>
	public static int TurnBlockDirectionStringToInt(string blockDirectionString) {
		// Requires that IsValidBlockDirectionEnum returned true for the same text; otherwise the
		// parse throws.
		BlockDirection convertedBlockDirection = ((BlockDirection)Enum.Parse(typeof(BlockDirection), blockDirectionString, true));
		int convertedBlockDirectionValue = ((int)convertedBlockDirection);
		return convertedBlockDirectionValue;
	}
	#endregion

	#region sorting layer
	/// <summary>
	/// Determines whether the input string can be parsed as allowed BlockSortingLayerType member.
	/// </summary>
	public static bool IsValidBlockSortingLayerTypeEnum(string blockSortingLayerString) {
		int numericTest;
		bool isNumber = Int32.TryParse(blockSortingLayerString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
			BlockSortingLayerType enumFromString = (BlockSortingLayerType)Enum.Parse(typeof(BlockSortingLayerType), blockSortingLayerString, true);
			result = true;

		}
		catch (ArgumentException) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed BlockSortingLayerType member name and converts the corresponding value to byte.
	/// </summary>
	public static byte TurnBlockSortingLayerTypeStringToByte(string blockSortingLayerString) {
		BlockSortingLayerType convertedBlockSortingLayer = ((BlockSortingLayerType)Enum.Parse(typeof(BlockSortingLayerType), blockSortingLayerString, true));
		// The byte cast keeps only the low eight bits of the member's value.
		byte convertedBlockSortingLayerValue = ((byte)convertedBlockSortingLayer);
		return convertedBlockSortingLayerValue;
	}
	#endregion

	#region block class
	/// <summary>
	/// Determines whether the input string can be parsed as allowed World.BlockClass member.
	/// </summary>
	public static bool IsValidBlockClassEnum(string blockClassString) {
		int numericTest;
		bool isNumber = Int32.TryParse(blockClassString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
			World.BlockClass enumFromString = (World.BlockClass)Enum.Parse(typeof(World.BlockClass), blockClassString, true);
			result = true;

		}
		catch (ArgumentException) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed World.BlockClass member name and converts the corresponding value to byte.
	/// </summary>
	public static byte TurnBlockClassStringToByte(string blockClassString) {
		World.BlockClass convertedBlockClass = ((World.BlockClass)Enum.Parse(typeof(World.BlockClass), blockClassString, true));
		// Narrows to byte in the same way as the sorting layer conversion above.
		byte convertedBlockClassValue = ((byte)convertedBlockClass);
		return convertedBlockClassValue;
	}
	#endregion

	#region block material class
	/// <summary>
	/// Determines whether the input string can be parsed as allowed BlockMaterialClass member.
	/// </summary>
	public static bool IsValidBlockMaterialClassEnum(string blockMaterialClassString) {
		int numericTest;
		bool isNumber = Int32.TryParse(blockMaterialClassString, out numericTest);
		if (isNumber) { return false; }
		bool result = false;
		try {
			World.BlockMaterialClass enumFromString = (World.BlockMaterialClass)Enum.Parse(typeof(World.BlockMaterialClass), blockMaterialClassString, true);
			result = true;

		}
		catch (ArgumentException) {
			//don't print any errors for this one, not our responsibility
		}
		return result;
	}

	/// <summary>
	/// Takes a string that is an allowed BlockMaterialClass member name and converts the corresponding value to int.
	/// </summary>
	public static int TurnBlockMaterialClassStringToInt(string blockSortingLayerString) {
		// The parameter is named blockSortingLayerString, but the text is parsed as a
		// World.BlockMaterialClass name.
		World.BlockMaterialClass convertedBlockMaterialClass = ((World.BlockMaterialClass)Enum.Parse(typeof(World.BlockMaterialClass), blockSortingLayerString, true));
		var convertedBlockMaterialClassValue = ((int)convertedBlockMaterialClass);
		return convertedBlockMaterialClassValue;
	}
	#endregion


    #region iap
    /// <summary>
    /// Determines whether the input string can be parsed as allowed IapId member.
    /// </summary>
    public static bool IsValidIapIdEnum(string IapIdString) {
        byte numericTest;
        // This check uses byte.TryParse rather than Int32.TryParse. Only
        // numeric text from 0 to 255 is rejected here, so "300" passes this test and goes on to
        // Enum.Parse.
        bool isNumber = byte.TryParse(IapIdString, out numericTest);
        if (isNumber) { return false; }
        bool result = false;
        try {
            iapId enumFromString = (iapId)Enum.Parse(typeof(iapId), IapIdString, true);
            result = true;

        }
        catch (ArgumentException) {
            //don't print any errors for this one, not our responsibility
        }
        return result;
    }

    /// <summary>
    /// Takes a string that is an allowed IapId member name and converts the corresponding value to byte.
    /// </summary>
    public static byte TurnIapIdStringToByte(string IapIdString) {
        iapId convertedIapId = ((iapId)Enum.Parse(typeof(iapId), IapIdString, true));
        // Narrows to byte like the other …ToByte conversions, so the result is the member value's
        // low eight bits.
        byte convertedIapIdValue = ((byte)convertedIapId);
        return convertedIapIdValue;
    }
    #endregion


    #region daily bonus roll
    /// <summary>
    /// Determines whether the input string can be parsed as allowed DailyBonusRollId member.
    /// </summary>
    public static bool IsValidDailyBonusRollIdEnum(string dailyBonusRollIdString) {
        int numericTest;
        // Rejects numeric text with the same Int32.TryParse pre-check as the other validators.
        bool isNumber = Int32.TryParse(dailyBonusRollIdString, out numericTest);
        if (isNumber) { return false; }
        bool result = false;
        try {
            DailyBonusRollId enumFromString = (DailyBonusRollId)Enum.Parse(typeof(DailyBonusRollId), dailyBonusRollIdString, true);
            result = true;

        }
        catch (ArgumentException) {
            //don't print any errors for this one, not our responsibility
        }
        return result;
    }

    /// <summary>
    /// Takes a string that is an allowed DailyBonusRollId member name and converts the corresponding value to byte.
    /// </summary>
    public static byte TurnDailyBonusRollIdStringToByte(string dailyBonusRollIdString) {
        DailyBonusRollId convertedDailyBonusRollId = ((DailyBonusRollId)Enum.Parse(typeof(DailyBonusRollId), dailyBonusRollIdString, true));
        // The caller must have checked the text with IsValidDailyBonusRollIdEnum, because the
        // parse throws on unknown names.
        byte convertedDailyBonusRollIdValue = ((byte)convertedDailyBonusRollId);
        return convertedDailyBonusRollIdValue;
    }
    #endregion

    #region BSON
    /// <summary>
    /// Retrieve the BlockType from a BSONObject, which must contain that information
    /// </summary>
    public static World.BlockType GetBlockTypeFromBSON(BSONObject bson) {
		// Indexes the key directly and casts with no range check, so an out-of-range number still
		// comes back as a BlockType. Run BSONContainsValidBlockType first.
		return (World.BlockType)bson[blockTypeKey].int32Value;
	}

	/// <summary>
	/// Store the BlockType in a BSONObject
	/// </summary>
	public static void StoreBlockTypeToBSON(World.BlockType bt, BSONObject bson) {
		// Writes the enum as its int value, which is the form GetBlockTypeFromBSON reads back
		// through int32Value.
		bson[blockTypeKey] = (BSONValue)(int)bt;
	}

	/// <summary>
	/// Checks if the BSONObject given contains a valid BlockType. False if the BSONObject doesn't contain the blockTypeKey string too.
	/// </summary>
	public static bool BSONContainsValidBlockType(BSONObject bson) {
		// A missing key returns false before any value is read, so an object without the key never
		// reaches the range test.
		if (!bson.ContainsKey(blockTypeKey)) {
			return false;
		}
		int blockTypeAsInt = (int)bson[blockTypeKey];
        // Uses the same 0 to 749 bound as IsIntInValidRangeForBlock: 749 passes and 750 fails.
        return 0 <= blockTypeAsInt && blockTypeAsInt < 750;
	}



	/// <summary>
	/// Retrieve the PlayerData.TutorialState from a BSONObject, which must contain that information
	/// </summary>
	public static PlayerData.TutorialState GetTutorialStateFromBSON(BSONObject bson) {
		// Casts the stored int without checking it; BSONContainsValidTutorialState is the guard
		// for this key.
		return (PlayerData.TutorialState)bson[tutorialStateKey].int32Value;
	}

	/// <summary>
	/// Store the PlayerData.TutorialState in a BSONObject
	/// </summary>
	public static void StoreTutorialStateToBSON(PlayerData.TutorialState tutorialState, BSONObject bson) {
		bson[tutorialStateKey] = (BSONValue)(int)tutorialState;
	}

	/// <summary>
	/// Checks if the BSONObject given contains a valid PlayerData.TutorialState. False if the BSONObject doesn't contain the tutorialStateKey string too.
	/// </summary>
	public static bool BSONContainsValidTutorialState(BSONObject bson) {
		if (!bson.ContainsKey(tutorialStateKey)) {
			return false;
		}
		int playerControlsAsInt = (int)bson[tutorialStateKey];
		// Both bounds are inclusive: 0 to 3 pass, so a state stored as 4 is rejected.
		return (0 <= playerControlsAsInt && playerControlsAsInt <= 3);
	}


	/// <summary>
	/// Retrieve the CameraZoomLevel from a BSONObject, which must contain that information
	/// </summary>
	public static CameraZoomLevel GetCameraZoomLevelFromBSON(BSONObject bson) {
		return (CameraZoomLevel)bson[cameraZoomLevelKey].int32Value;
	}

	/// <summary>
	/// Store the CameraZoomLevel in a BSONObject
	/// </summary>
	public static void StoreCameraZoomLevelToBSON(CameraZoomLevel cameraZoomLevel, BSONObject bson) {
		bson[cameraZoomLevelKey] = (BSONValue)(int)cameraZoomLevel;
	}

	/// <summary>
	/// Checks if the BSONObject given contains a valid CameraZoomLevel. False if the BSONObject doesn't contain the cameraZoomLevelKey string too.
	/// </summary>
	public static bool BSONContainsValidCameraZoomLevel(BSONObject bson) {
		if (!bson.ContainsKey(cameraZoomLevelKey)) {
			return false;
		}
		int cameraZoomLevelAsInt = (int)bson[cameraZoomLevelKey];
		// The upper bound is inclusive, so five zoom values, 0 to 4, pass.
		return (0 <= cameraZoomLevelAsInt && cameraZoomLevelAsInt <= 4);
	}


	/// <summary>
	/// Retrieve the AnimationNames from a BSONObject, which must contain that information
	/// </summary>
	public static AnimationNames GetAnimationNamesFromBSON(BSONObject bson) {
		return (AnimationNames)bson[animationNamesKey].int32Value;
	}

	/// <summary>
	/// Store the AnimationNames in a BSONObject
	/// </summary>
	public static void StoreAnimationNamesToBSON(AnimationNames animationNames, BSONObject bson) {
		bson[animationNamesKey] = (BSONValue)(int)animationNames;
	}

	/// <summary>
	/// Checks if the BSONObject given contains a valid AnimationNames. False if the BSONObject doesn't contain the animationNamesKey string too.
	/// </summary>
	public static bool BSONContainsValidAnimationNames(BSONObject bson) {
		if (!bson.ContainsKey(animationNamesKey)) {
			return false;
		}
        int animationNamesAsInt = (int)bson[animationNamesKey];
        // The upper bound is exclusive: 0 to 72 pass and 73 fails.
        return (0 <= animationNamesAsInt && animationNamesAsInt < 73);
	}

	/// <summary>
	/// Retrieve the LayerBackgroundType from a BSONObject, which must contain that information
	/// </summary>
	public static World.LayerBackgroundType GetBackgroundTypeFromBSON(BSONObject bson) {
		return (World.LayerBackgroundType)bson[backgroundTypeKey].int32Value;
	}

	/// <summary>
	/// Store the LayerBackgroundType in a BSONObject
	/// </summary>
	public static void StoreBackgroundTypeToBSON(World.LayerBackgroundType backgroundType, BSONObject bson) {
		bson[backgroundTypeKey] = (BSONValue)(int)backgroundType;
	}

	/// <summary>
	/// Checks if the BSONObject given contains a valid LayerBackgroundType. False if the BSONObject doesn't contain the backgroundTypeKey string too.
	/// </summary>
	public static bool BSONContainsValidBackgroundType(BSONObject bson) {
		if (!bson.ContainsKey(backgroundTypeKey)) {
			return false;
		}
		int backgroundTypeAsInt = (int)bson[backgroundTypeKey];
		// Values 0 to 6 inclusive pass.
		return (0 <= backgroundTypeAsInt && backgroundTypeAsInt <= 6);
	}

	/// <summary>
	/// Retrieve the Gender from a BSONObject, which must contain that information
	/// </summary>
	public static PlayerData.Gender GetGenderFromBSON(BSONObject bson) {
		return (PlayerData.Gender)bson[genderKey].int32Value;
	}

	/// <summary>
	/// Store the Gender in a BSONObject
	/// </summary>
	public static void StoreGenderToBSON(PlayerData.Gender gender, BSONObject bson) {
		bson[genderKey] = (BSONValue)(int)gender;
	}

	/// <summary>
	/// Checks if the BSONObject given contains a valid Gender. False if the BSONObject doesn't contain the genderKey string too.
	/// </summary>
	public static bool BSONContainsValidGender(BSONObject bson) {
		if (!bson.ContainsKey(genderKey)) {
			return false;
		}
		int genderAsInt = (int)bson[genderKey];
		// Only 0 and 1 pass.
		return (0 <= genderAsInt && genderAsInt <= 1);
	}

	/// <summary>
	/// Retrieve the TopArmBlockType from a BSONObject, which must contain that information
	/// </summary>
	public static World.BlockType GetTopArmBlockTypeFromBSON(BSONObject bson) {
		// Uses its own key but the same BlockType cast as GetBlockTypeFromBSON. The stored number
		// is cast with no range check.
		return (World.BlockType)bson[topArmBlockTypeKey].int32Value;
	}

	/// <summary>
	/// Store the TopArmBlockType in a BSONObject
	/// </summary>
	public static void StoreTopArmBlockTypeToBSON(World.BlockType bt, BSONObject bson) {
		bson[topArmBlockTypeKey] = (BSONValue)(int)bt;
	}



	/// <summary>
	/// Retrieve the PlayerToolType from a BSONObject, which must contain that information
	/// </summary>
	public static PlayerTool GetPlayerToolTypeFromBSON(BSONObject bson) {
		// The value is read as int32 and then narrowed to byte before the enum cast. A stored 300
		// comes back as 44, because only the low eight bits are kept.
		return (PlayerTool)(byte)bson[playerToolTypeKey].int32Value;
	}

	/// <summary>
	/// Store the PlayerToolType in a BSONObject
	/// </summary>
	public static void StorePlayerToolTypeToBSON(PlayerTool pt, BSONObject bson) {
		// Narrowing to byte first keeps the stored int within 0 to 255, which matches how
		// GetPlayerToolTypeFromBSON reads it back.
		bson[playerToolTypeKey] = (BSONValue)(int)(byte)pt;
	}


	/// <summary>
	/// Retrieve the InstructionEventsCompleted from a BSONObject, which must contain that information
	/// </summary>
	public static PlayerData.InstructionEventsCompleted GetInstructionEventFromBSON(BSONObject bson) {
		// Casts without a range check; BSONContainsValidInstructionEvent limits this key to 0
		// through 9.
		return (PlayerData.InstructionEventsCompleted)bson[instructionEventsCompletedKey].int32Value;
	}

	/// <summary>
	/// Store the InstructionEventsCompleted in a BSONObject
	/// </summary>
	public static void StoreInstructionEventToBSON(PlayerData.InstructionEventsCompleted instructionEvent, BSONObject bson) {
		bson[instructionEventsCompletedKey] = (BSONValue)(int)instructionEvent;
	}

	/// <summary>
	/// Checks if the BSONObject given contains a valid InstructionEventsCompleted. False if the BSONObject doesn't contain the instructionEventsCompletedKey string too.
	/// </summary>
	public static bool BSONContainsValidInstructionEvent(BSONObject bson) {
		if (!bson.ContainsKey(instructionEventsCompletedKey)) {
			return false;
		}
		int instructionEventAsInt = (int)bson[instructionEventsCompletedKey];
		// The upper bound is exclusive: 0 through 9 pass and 10 fails.
		return (0 <= instructionEventAsInt && instructionEventAsInt < 10);
	}
	#endregion

	#region other

	/// <summary>
	/// Turns a PickUpResult into an ItemPackFitResult.
	/// </summary>
	public static ItemPackFitResult TurnFailedPickResultToItemPackFitResult(PickUpResult pur) {
		// All maps to Ok, NoSpace maps to NotEnoughSpace, both Partial and None map to
		// WouldHaveTooMuch, and any other value maps to ItemNotAllowed.
		if (pur == PickUpResult.All) {
			return ItemPackFitResult.Ok;
		}
		else if (pur == PickUpResult.NoSpace) {
			return ItemPackFitResult.NotEnoughSpace;
		}
		else if (pur == PickUpResult.Partial) {
			// Partial and None give the same result, so a caller cannot tell them apart after the
			// conversion.
			return ItemPackFitResult.WouldHaveTooMuch;
		}
		else if (pur == PickUpResult.None) {
			return ItemPackFitResult.WouldHaveTooMuch;
		}
		else {
			// Reached by any PickUpResult value that is not tested above.
			return ItemPackFitResult.ItemNotAllowed;
		}
	}
	#endregion
}
