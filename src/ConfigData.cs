/*
 * The game's settings and data tables, all static. Three kinds of members:
 * - the player's settings (shadows, backgrounds, audio, slot size, drawer positions...), which
 *   Updater, SettingsUI and the drawers read from and save to PlayerPrefs under the *SaveKey names;
 * - constants of the game (tile size, limits, names of prefab children, the tutorial world...);
 * - the tables the data files fill: oCsvParser hands each CSV cell to a Set* method (the world
 *   blocks file one row per block type, the common values file one row of player values), and the
 *   rest of the game reads them through the Get*, Is*, Should* and Can* methods.
 * Init loads every data file: the copy the server sent (EnumTools.GetOcsvFilePath) if there is
 * one, else the one shipped under Resources/ocsvfiles. The defaults file goes first: its single
 * row, in the world blocks columns, is given to every block type, and the world blocks file then
 * sets the blocks it lists. This file holds the settings, the constants and the loading; the block
 * tables are in ConfigData.Blocks.cs, the player values, expressions and the other rules in
 * ConfigData.Player.cs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static partial class ConfigData
{
	#region Settings saved in PlayerPrefs
	public static bool useShadows = true;
	public static readonly string useShadowsSaveKey = "UseShadows";
	public static bool useBackground = true;
	public static readonly string useBackgroundSaveKey = "UseBackground";
	public static bool useCollectableAnimation = true;
	public static readonly string useCollectableAnimationSaveKey = "UseCollectableAnimation";
	public static bool useDebrisParticles = true;
	public static readonly string useDebrisParticlesSaveKey = "UseDebrisParticles";
	public static bool useDefaultControlLayout = true;
	public static readonly string useDefaultControlLayoutSaveKey = "UseDefaultControlLayout";
	public static bool muteAudio = false;
	public static readonly string muteAudioSaveKey = "MuteAudio";
	public static int slotSizeSetting = -1;
	public static readonly string slotSizeSettingSaveKey = "SlotSizeSetting";
	/// <summary>
	/// The drawers' saved heights; -1 means never saved.
	/// </summary>
	public static int chatDrawerPosition = -1;
	public static readonly string chatPosSettingSaveKey = "ChatDrawerPosition";
	public static int inventoryDrawerPosition = -1;
	public static readonly string inventoryPosSettingSaveKey = "InventoryDrawerPosition";
	public static bool legalTextsShown = false;
	public static readonly string legalTextsShownKey = "LegalTextsShown";
	/// <summary>
	/// Set by Updater once the settings above have been read from PlayerPrefs.
	/// </summary>
	public static bool isOptimizationValuesLoadedFromSave = false;
	public static float sfxVolume = 1f;
	#endregion

	#region Level editor and local worlds
	public static bool loadSceneFromSaveNotNetworkGame = false;
	/// <summary>
	/// Id of the saved world the level editor loads.
	/// </summary>
	public static string loadFromBson = string.Empty;
	public static World.WorldLayoutType worldLayoutType = World.WorldLayoutType.Basic;
	public const int performanceBotsOffsetFromPlayer = 10;
	#endregion

	#region Constants
	public const float tileSizeX = 0.32f;
	public const float tileSizeY = 0.32f;
	public static readonly Vector3 convertWorldPointToMapPointPlayerPositionHelper = new Vector3(0f, tileSizeY * 0.5f, 0f);
	public static readonly Vector3 convertWorldPointToMapPointColliderPositionHelper = new Vector3(0f, tileSizeY * 0.5f, 0f);
	public static readonly Vector3 entrancePortalBackgroundLocalPosition = new Vector3(0f, 0f, 0.1f);
	public const float blockShakeFactor = 0.9f;

	public const short maxItemsPerSlot = 999;
	public const int defaultRange = 4;
	public const int maxCharsPerSign = 256;
	public const int chatCharacterLimit = 120;
	public const int maxFriends = 100;
	public const int maxNameChangeCount = 1;
	public const int favoriteWorldListMaxCount = 20;
	public const int maxDailyAds = 5;
	public const int shopAdWatchCooldownInHours = 4;
	public const int shopAdWatchRewardInGems = 10;
	public const int maxCollectableInstantiateAmount = 200;
	public const int playerMaxAmount = 30;
	public const int lockRightsMaxPlayerAmount = 20;
	public const int playersWhoHaveAccessToLockMaxAmount = 20;
	public const int worldLockConversionRate = 100;
	public const int worldLockPartConversionRate = 100;
	public const int worldLockTradeExperienceLevelLimit = 5;
	public const int shardConversionRate = 5;
	public const int experienceMaxLevel = 100;
	public const int familiarMaxLevel = 10;
	public const int playerMinDeathCount = 1;
	public const int playerMaxDeathCount = 999;
	public const int trapMaxSyncIndex = 7;
	public const int maxFaceExpressionCount = 4;
	public const int maxBodyExpressionCount = 4;
	public const float playerListFacesUpdatedPerFrame = 2f;
	public const float playerMaxTouchDistance = 0.5f;
	public const float playerMaxTouchXAxelDistance = 0.25f;
	public const float playerHealthReviveTime = 5f;
	public const float playerIsDeadBackupTimerCheck = 3f;
	public const float playerFadeInTimeFromCheckPoint = 0.5f;
	public const float playerHitOtherPlayerVelocityChangeSpeed = 4f;
	public const float playerHitOtherPlayerVelocityMax = 3f;
	public const float swimmingFailSafeMaxYVelocity = 6f;
	public const float elasticBounceMaxX = 0.8f;
	public const float elasticBounceMaxY = 0.8f;
	public const float vortexPortalActivateDistance = 0.2f;
	public const float keepFaceExpressionOnTime = 3f;
	public const float snowflakeFallSpeed = 0.5f;
	public const float spiritMoveSpeed = 0.6f;
	public const float spiritRotationSpeed = 2f;
	public const int playerSortingOrderLevelAdd = 20;

	public const string lockMasterUserOwnerID = "0";
	public const string masterUserName = "Game Master";
	public const string tutorialWorldName = "TUTORIAL";
	public const string halloweencastlePortalEntryPointID = "CASTLE";
	public const string mouseScrollWheelName = "Mouse ScrollWheel";
	#endregion

	#region Names of prefab children
	public const string playerWrapper = "Wrapper";
	public const string playerWrapperDirectionScale = "Wrapper/DirectionScale";
	public const string playerLegs = "Wrapper/DirectionScale/Legs";
	public const string playerTorso = "Wrapper/DirectionScale/Torso";
	public const string playerHead = "Wrapper/DirectionScale/Head";
	public const string playerTopArm = "Wrapper/DirectionScale/TopArm";
	public const string playerBottomArm = "Wrapper/DirectionScale/BottomArm";
	public const string playerBack = "Wrapper/DirectionScale/Back";
	public const string playerName = "UIWrapper/PlayerName";
	public const string familiarName = "UIWrapper/FamiliarName";
	public const string aiEnemyDirectionWrapper = "DirectionWrapper";
	public const string aiEnemyBodySpriteWrapper = "DirectionWrapper/Body";
	public const string aiEnemyEyeLidsSpriteWrapper = "DirectionWrapper/Body/EyeLids";

	public const string blockChildSpriteName = "Sprite";
	public const string blockChildEffectName = "Effect";
	public const string blockChildLightName = "Light";
	public const string blockChildShadowCenterName = "ShadowCenter";
	public const string blockChildShadowRightName = "ShadowRight";
	public const string blockChildShadowBottomName = "ShadowBottom";
	public const string blockChildShadowCornerName = "ShadowCorner";
	public const string blockDamageName = "Damage";
	public const string blockShakeWithoutDamageName = "ShakeWithoutDamage";
	public const string blockQuadName = "Quad";
	public const string blockQuadAlternativeName = "QuadAlternative";
	public const string blockEntrancePortalBackgroundSpriteName = "EntrancePortalBackground";
	public const string blockShadowSortingLayerName = "BlockShadow";
	public const string treeChildSpriteTopName = "SpriteTop";
	public const string treeChildSpriteBotName = "SpriteBot";
	public const string treeChildShadowName = "Shadow";
	public const string treeLeafsEffectName = "TreeLeafs";
	public const string bonusGrandPrizeName = "BonusGrandPrize";
	public const string tutorialBotName = "TutorialBot";
	#endregion

	#region Loading
	/// <summary>
	/// The block tables exist, all unset, before the first Init.
	/// </summary>
	static ConfigData()
	{
		ResetBlockTables();
	}

	/// <summary>
	/// Loads every data file into the tables, the defaults for blocks first.
	/// </summary>
	public static void Init()
	{
		ResetBlockTables();
		ClearFacialConfigs();
		IapItems.ClearItems();
		LoadCsv(CSVType.DefaultsForBlocks);
		foreach (CSVType csvType in Enum.GetValues(typeof(CSVType)))
		{
			if (csvType != CSVType.DefaultsForBlocks)
			{
				LoadCsv(csvType);
			}
		}
	}

	static void LoadCsv(CSVType csvType)
	{
		string text = null;
		string cachedFile = EnumTools.GetOcsvFilePath(csvType);
		if (File.Exists(cachedFile))
		{
			text = File.ReadAllText(cachedFile);
		}
		else
		{
			TextAsset asset = Resources.Load<TextAsset>(EnumTools.GetOcsvResourceFolderPath(csvType));
			if (asset != null)
			{
				text = asset.text;
			}
		}
		if (text == null)
		{
			Debug.LogWarning("ConfigData: no data file for " + csvType);
			return;
		}
		oCsvParser.ParseOCSV(csvType, text);
	}

	/// <summary>
	/// Gives the defaults row (the world blocks columns, its block number left empty) to every
	/// block type, through the world blocks parser.
	/// </summary>
	public static void InitDefaultValues(string defaultsLine)
	{
		ResetBlockTables();
		if (string.IsNullOrEmpty(defaultsLine))
		{
			return;
		}
		string[] items = defaultsLine.Split(',');
		System.Text.StringBuilder allBlocks = new System.Text.StringBuilder();
		for (int i = 0; i < blockCount; i++)
		{
			items[1] = i.ToString();
			allBlocks.Append(string.Join(",", items)).Append('\n');
		}
		oCsvParser.ParseOCSV(CSVType.Blocks, allBlocks.ToString());
	}
	#endregion

	#region Parsing helpers
	static int ParseInt(string value)
	{
		return int.Parse(value.Trim(), CultureInfo.InvariantCulture);
	}

	static float ParseFloat(string value)
	{
		return float.Parse(value.Trim(), CultureInfo.InvariantCulture);
	}

	static bool ParseBool(string value)
	{
		string v = value.Trim().ToLowerInvariant();
		return v == "1" || v == "true" || v == "yes";
	}

	/// <summary>
	/// Reads an enum value written either as its name or as its number.
	/// </summary>
	static T ParseEnum<T>(string value) where T : struct
	{
		return (T)Enum.Parse(typeof(T), value.Trim(), true);
	}

	/// <summary>
	/// Numbers separated by spaces, e.g. "-0.1 0.1".
	/// </summary>
	static float[] ParseFloats(string value)
	{
		string[] parts = value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float[] result = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			result[i] = ParseFloat(parts[i]);
		}
		return result;
	}

	static int[] ParseInts(string value)
	{
		string[] parts = value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		int[] result = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			result[i] = ParseInt(parts[i]);
		}
		return result;
	}

	/// <summary>
	/// A colour as "r g b" or "r g b a", each 0 to 255.
	/// </summary>
	static Color ParseColor(string value)
	{
		float[] c = ParseFloats(value);
		return new Color(c[0] / 255f, c[1] / 255f, c[2] / 255f, c.Length > 3 ? c[3] / 255f : 1f);
	}
	#endregion
}
