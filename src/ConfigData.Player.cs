/*
 * ConfigData's player values: the common values file (one row, read by
 * oCsvParser.ParseCommonValues into the Set* methods below in its column order), the skin
 * colours, the face and body expressions (the facial expressions file: name, experience level
 * needed, kind, price in gems), experience levels, and the small rules about items, music, traps,
 * worlds and time that other classes ask for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class ConfigData
{
	#region Common values
	public static HueSaturationBrightnessTint playerDyingHueSatBright1 = new HueSaturationBrightnessTint(0, 0, -40);
	public static HueSaturationBrightnessTint playerDyingHueSatBright2 = new HueSaturationBrightnessTint(0, 0, -80);
	public static HueSaturationBrightnessTint playerTakeHitHueSatBright = new HueSaturationBrightnessTint(0, 0, 0, 255, 120, 120, 255);
	public static float playerTakeHitHueSatBrightRGBFactor = 0.5f;
	public static HueSaturationBrightnessTint playerNormalEyeballsHueSatBright = new HueSaturationBrightnessTint(0, 0, 0);
	public static HueSaturationBrightnessTint playerDyingEyeballsHueSatBright = new HueSaturationBrightnessTint(0, 0, -60);
	public static HueSaturationBrightnessTint playerNormalOtherHueSatBright = new HueSaturationBrightnessTint(0, 0, 0);
	public static float playerNormalAlpha = 1f;
	public static float playerDying1Alpha = 0.75f;
	public static float playerDying2Alpha = 0.5f;
	public static float playerDying3Alpha = 0.25f;
	public static int hitParticlesCount = 10;
	public static int destroyParticlesCount = 10;
	public static float throwBlockSpeed = 8f;
	public static float timeToWaitHitEffectForBlocks = 0.15f;
	public static float timeToWaitHitEffectForBlocksServer = 0.15f;
	public static float touchBlockShakeTime = 0.1f;
	public static float throwBlockShakeTime = 0.1f;
	public static float doEyeLidsBlinkMinCooldown = 2f;
	public static float doEyeLidsBlinkMaxCooldown = 6f;
	public static float eyeLidsBlinkTime = 0.15f;
	public static float forceKeepHeadTimeWhenPlayerHitPointIsTooFar = 1f;
	public static float gravity = -25f;
	public static float runSpeed = 3f;
	public static float groundDamping = 20f;
	public static float inAirDamping = 5f;
	public static float jumpNormalHeight = 1.1f;
	public static float jumpMinHeight = 0f;
	public static float jumpMinHeightRocket = 0.2f;
	/// <summary>
	/// How fast a held jump loses height, for each PlayerJumpMode.
	/// </summary>
	public static float[] jumpHeightReductionSpeed = { 1f, 1f, 1f, 1f, 1f, 1f };
	public static float fullRocketFuel = 1f;
	public static float rocketFuelRegenerationSpeed = 0.5f;
	public static float rocketStartKick = 1f;
	public static float rocketHeightIncreaseSpeedFactor = 1f;
	public static float rocketHeightReductionSpeedFactor = 1f;
	public static float airResistance = 50f;
	public static float maxFallVelocity = -10f;
	public static float maxFallVelocityParachute = -2f;
	public static float cooldownToUseFist = 0.25f;
	public static float cooldownToPlaceBlock = 0.2f;
	public static float jumpHeightFactorWhenJumpIsFromSwimming = 0.5f;
	public static float velocityYWhenActivatingSpring = -1f;
	public static float windForceXGrounded = 2f;
	public static float windForceXNotGrounded = 3f;
	public static float windForceY = 3f;
	public static float maxWindDistance = 3f;
	public static int playerHitPoints = 3;
	static int[] gemValues = { 1, 5, 10, 50, 100 };
	/// <summary>
	/// How a hit's force changes by ground (generic, soft, hard, vegetation) and weapon (generic,
	/// blade, pickaxe, gun).
	/// </summary>
	static float[,] hitForceChange = new float[4, 4];

	public static void SetPlayerNormalColor(string value) { playerNormalAlpha = ParseColor(value).a; }
	public static void SetPlayerDying1Color(string value) { playerDying1Alpha = ParseColor(value).a; }
	public static void SetPlayerDying2Color(string value) { playerDying2Alpha = ParseColor(value).a; }
	public static void SetPlayerDying3Color(string value) { playerDying3Alpha = ParseColor(value).a; }
	public static void SetPlayerDyingHueSatBright1(string value) { playerDyingHueSatBright1 = new HueSaturationBrightnessTint(value); }
	public static void SetPlayerDyingHueSatBright2(string value) { playerDyingHueSatBright2 = new HueSaturationBrightnessTint(value); }
	public static void SetPlayerTakeHitHueSatBright(string value) { playerTakeHitHueSatBright = new HueSaturationBrightnessTint(value); }
	public static void SetPlayerTakeHitHueSatBrightRGBFactor(string value) { playerTakeHitHueSatBrightRGBFactor = ParseFloat(value); }
	public static void SetPlayerNormalEyleballsHueSatBright(string value) { playerNormalEyeballsHueSatBright = new HueSaturationBrightnessTint(value); }
	public static void SetPlayerDyingEyeballsHueSatBright(string value) { playerDyingEyeballsHueSatBright = new HueSaturationBrightnessTint(value); }
	public static void SetPlayerNormalOtherHueSatBright(string value) { playerNormalOtherHueSatBright = new HueSaturationBrightnessTint(value); }
	public static void SetHitParticlesCount(string value) { hitParticlesCount = ParseInt(value); }
	public static void SetDestroyParticlesCount(string value) { destroyParticlesCount = ParseInt(value); }
	public static void SetThrowBlockSpeed(string value) { throwBlockSpeed = ParseFloat(value); }
	public static void SetTimeToWaitHitEffectForBlocks(string value) { timeToWaitHitEffectForBlocks = ParseFloat(value); }
	public static void SetTimeToWaitHitEffectForBlocksServer(string value) { timeToWaitHitEffectForBlocksServer = ParseFloat(value); }
	public static void SetTouchBlockShakeTime(string value) { touchBlockShakeTime = ParseFloat(value); }
	public static void SetThrowBlockShakeTime(string value) { throwBlockShakeTime = ParseFloat(value); }
	public static void SetDoEyeLidsBlinkMinCooldown(string value) { doEyeLidsBlinkMinCooldown = ParseFloat(value); }
	public static void SetDoEyeLidsBlinkMaxCooldown(string value) { doEyeLidsBlinkMaxCooldown = ParseFloat(value); }
	public static void SetEyeLidsBlinkTime(string value) { eyeLidsBlinkTime = ParseFloat(value); }
	public static void SetForceKeepHeadTimeWhenPlayerHitPointIsTooFar(string value) { forceKeepHeadTimeWhenPlayerHitPointIsTooFar = ParseFloat(value); }
	public static void SetGravity(string value) { gravity = ParseFloat(value); }
	public static void SetRunSpeed(string value) { runSpeed = ParseFloat(value); }
	public static void SetGroundDamping(string value) { groundDamping = ParseFloat(value); }
	public static void SetInAirDamping(string value) { inAirDamping = ParseFloat(value); }
	public static void SetJumpNormalHeight(string value) { jumpNormalHeight = ParseFloat(value); }
	public static void SetJumpMinHeight(string value) { jumpMinHeight = ParseFloat(value); }
	public static void SetJumpMinHeightRocket(string value) { jumpMinHeightRocket = ParseFloat(value); }
	public static void SetJumpHeightReductionSpeed(string value) { jumpHeightReductionSpeed = ParseFloats(value); }
	public static void SetfullRocketFuel(string value) { fullRocketFuel = ParseFloat(value); }
	public static void SetRocketFuelRegenerationSpeed(string value) { rocketFuelRegenerationSpeed = ParseFloat(value); }
	public static void SetRocketStartKick(string value) { rocketStartKick = ParseFloat(value); }
	public static void SetRocketHeightIncreaseSpeedFactor(string value) { rocketHeightIncreaseSpeedFactor = ParseFloat(value); }
	public static void SetRocketHeightReductionSpeedFactor(string value) { rocketHeightReductionSpeedFactor = ParseFloat(value); }
	public static void SetAirResistance(string value) { airResistance = ParseFloat(value); }
	public static void SetMaxFallVelocity(string value) { maxFallVelocity = ParseFloat(value); }
	public static void SetMaxFallVelocityParachute(string value) { maxFallVelocityParachute = ParseFloat(value); }
	public static void SetCooldownToUseFist(string value) { cooldownToUseFist = ParseFloat(value); }
	public static void SetCooldownToPlaceBlock(string value) { cooldownToPlaceBlock = ParseFloat(value); }
	public static void SetJumpHeightFactorWhenJumpIsFromSwimming(string value) { jumpHeightFactorWhenJumpIsFromSwimming = ParseFloat(value); }
	public static void SetVelocityYWhenActivatingSpring(string value) { velocityYWhenActivatingSpring = ParseFloat(value); }
	public static void SetWindForceXGrounded(string value) { windForceXGrounded = ParseFloat(value); }
	public static void SetWindForceXNotGrounded(string value) { windForceXNotGrounded = ParseFloat(value); }
	public static void SetWindForceY(string value) { windForceY = ParseFloat(value); }
	public static void SetMaxWindDistance(string value) { maxWindDistance = ParseFloat(value); }
	public static void SetPlayerHitPoints(string value) { playerHitPoints = ParseInt(value); }
	public static void SetGem1Value(string value) { gemValues[0] = ParseInt(value); }
	public static void SetGem2Value(string value) { gemValues[1] = ParseInt(value); }
	public static void SetGem3Value(string value) { gemValues[2] = ParseInt(value); }
	public static void SetGem4Value(string value) { gemValues[3] = ParseInt(value); }
	public static void SetGem5Value(string value) { gemValues[4] = ParseInt(value); }
	public static void SetHitForceChangeGroundGenericWithWeaponGeneric(string value) { hitForceChange[0, 0] = ParseFloat(value); }
	public static void SetHitForceChangeGroundGenericWithWeaponBlade(string value) { hitForceChange[0, 1] = ParseFloat(value); }
	public static void SetHitForceChangeGroundGenericWithWeaponPickaxe(string value) { hitForceChange[0, 2] = ParseFloat(value); }
	public static void SetHitForceChangeGroundGenericWithWeaponGun(string value) { hitForceChange[0, 3] = ParseFloat(value); }
	public static void SetHitForceChangeGroundSoftWithWeaponGeneric(string value) { hitForceChange[1, 0] = ParseFloat(value); }
	public static void SetHitForceChangeGroundSoftWithWeaponBlade(string value) { hitForceChange[1, 1] = ParseFloat(value); }
	public static void SetHitForceChangeGroundSoftWithWeaponPickaxe(string value) { hitForceChange[1, 2] = ParseFloat(value); }
	public static void SetHitForceChangeGroundSoftWithWeaponGun(string value) { hitForceChange[1, 3] = ParseFloat(value); }
	public static void SetHitForceChangeGroundHardWithWeaponGeneric(string value) { hitForceChange[2, 0] = ParseFloat(value); }
	public static void SetHitForceChangeGroundHardWithWeaponBlade(string value) { hitForceChange[2, 1] = ParseFloat(value); }
	public static void SetHitForceChangeGroundHardWithWeaponPickaxe(string value) { hitForceChange[2, 2] = ParseFloat(value); }
	public static void SetHitForceChangeGroundHardWithWeaponGun(string value) { hitForceChange[2, 3] = ParseFloat(value); }
	public static void SetHitForceChangeGroundVegetationWithWeaponGeneric(string value) { hitForceChange[3, 0] = ParseFloat(value); }
	public static void SetHitForceChangeGroundVegetationWithWeaponBlade(string value) { hitForceChange[3, 1] = ParseFloat(value); }
	public static void SetHitForceChangeGroundVegetationWithWeaponPickaxe(string value) { hitForceChange[3, 2] = ParseFloat(value); }
	public static void SetHitForceChangeGroundVegetationWithWeaponGun(string value) { hitForceChange[3, 3] = ParseFloat(value); }

	public static float GetCooldownToUseFist() { return cooldownToUseFist; }
	public static float GetCooldownToPlaceBlock() { return cooldownToPlaceBlock; }
	public static int GetGemValue(World.GemType gemType) { return gemValues[(int)gemType]; }

	public static float GetPlayerJumpMinHeight(World.BlockType blockType, PlayerJumpMode jumpMode)
	{
		return jumpMode == PlayerJumpMode.Rocket ? jumpMinHeightRocket : jumpMinHeight;
	}

	public static float GetPlayerMaxFallVelocity(World.BlockType blockType, PlayerJumpMode jumpMode)
	{
		return jumpMode == PlayerJumpMode.Parachute ? maxFallVelocityParachute : GetBlockMaxFallVelocity(blockType);
	}

	/// <summary>
	/// The wearable place whose item sets the jump mode (wings, parachute, rocket on the back).
	/// </summary>
	public static AnimationHotSpots GetPlayerJumpModeAnimationHotSpot() { return AnimationHotSpots.Back; }

	/// <summary>
	/// Wings give the double jump.
	/// </summary>
	public static bool IsBlockTypeWings(World.BlockType blockType) { return GetPlayerJumpModeForBlock(blockType) == PlayerJumpMode.Double; }
	#endregion

	#region Skin colours
	public static readonly HueSaturationBrightnessTint[] skinHueSatBrightValues = {
		new HueSaturationBrightnessTint(0, 0, 0),
		new HueSaturationBrightnessTint(-5, 5, -10),
		new HueSaturationBrightnessTint(-8, 10, -20),
		new HueSaturationBrightnessTint(-10, 15, -35),
		new HueSaturationBrightnessTint(-12, 20, -50),
		new HueSaturationBrightnessTint(-15, 20, -65),
		new HueSaturationBrightnessTint(5, -10, 10),
		new HueSaturationBrightnessTint(3, -5, 5),
		new HueSaturationBrightnessTint(-3, 25, -5),
		new HueSaturationBrightnessTint(-6, 30, -25),
		// colours only wearables give
		new HueSaturationBrightnessTint(60, -20, -20),
		new HueSaturationBrightnessTint(-120, 40, 0)
	};
	/// <summary>
	/// The first colours of skinHueSatBrightValues, the ones a player can choose.
	/// </summary>
	public const int normalPlayerSkinColorSettingsAmount = 10;
	public const int defaultSkinColorIndex = 0;
	public static readonly HueSaturationBrightnessTint defaultSkinHueSatBright = skinHueSatBrightValues[defaultSkinColorIndex];
	public static readonly HueSaturationBrightnessTint defaultEyebrowsHueSatBright = new HueSaturationBrightnessTint(0, 0, -60);

	public static HueSaturationBrightnessTint GetSkinColor(int skinColorIndex)
	{
		if (skinColorIndex < 0 || skinColorIndex >= skinHueSatBrightValues.Length)
		{
			return defaultSkinHueSatBright;
		}
		return skinHueSatBrightValues[skinColorIndex];
	}

	/// <summary>
	/// Eyebrows are the skin's colour, darker.
	/// </summary>
	public static HueSaturationBrightnessTint GetEyebrowsColor(int skinColorIndex)
	{
		HueSaturationBrightnessTint skin = GetSkinColor(skinColorIndex);
		return new HueSaturationBrightnessTint(skin.hue, skin.saturation, skin.brightness + defaultEyebrowsHueSatBright.brightness);
	}

	public static int GetSkinColorIndex(HueSaturationBrightnessTint skinColor)
	{
		for (int i = 0; i < skinHueSatBrightValues.Length; i++)
		{
			if (skinHueSatBrightValues[i] == skinColor)
			{
				return i;
			}
		}
		return defaultSkinColorIndex;
	}
	#endregion

	#region Faces and expressions
	/// <summary>
	/// An expression of the facial expressions file: the experience level that opens it and its
	/// price in gems.
	/// </summary>
	public class ExpressionConfig
	{
		public int experienceNeeded;
		public int unlockPrize;

		public ExpressionConfig(int experienceNeeded, int unlockPrize)
		{
			this.experienceNeeded = experienceNeeded;
			this.unlockPrize = unlockPrize;
		}
	}

	static Dictionary<AnimationNames, ExpressionConfig> facialExpressionList = new Dictionary<AnimationNames, ExpressionConfig>();

	/// <summary>
	/// The faces a player can keep as the default face; PlayerData.defaultFaceAnimationIndex
	/// indexes this.
	/// </summary>
	public static readonly AnimationNames[] faceAnimations = {
		AnimationNames.FaceContent, AnimationNames.FaceHappy, AnimationNames.FaceSad, AnimationNames.FaceAngry,
		AnimationNames.FaceAngryMutru, AnimationNames.FaceSurprised, AnimationNames.FaceSuspicious, AnimationNames.FaceSerious,
		AnimationNames.FaceVicious, AnimationNames.FaceTired, AnimationNames.FaceFurious, AnimationNames.FaceGoofySmile,
		AnimationNames.FaceJoyfull, AnimationNames.FaceLaugh, AnimationNames.FaceDevastated
	};

	public static readonly AnimationNames[] bodyExpressions = {
		AnimationNames.Wave, AnimationNames.Waveone, AnimationNames.Applause, AnimationNames.ThumbsUp,
		AnimationNames.PointForward, AnimationNames.Dunno, AnimationNames.Surprised, AnimationNames.Furious,
		AnimationNames.Depressed, AnimationNames.JollyArms, AnimationNames.RockRock, AnimationNames.Honk,
		AnimationNames.Wink, AnimationNames.Tired, AnimationNames.Sleep
	};

	/// <summary>
	/// The face a body animation shows; the ones not listed keep the player's default face.
	/// </summary>
	static readonly Dictionary<AnimationNames, AnimationNames> bodyAnimationFaces = new Dictionary<AnimationNames, AnimationNames> {
		{ AnimationNames.Hit, AnimationNames.FaceSerious },
		{ AnimationNames.TakeHit, AnimationNames.FaceSurprised },
		{ AnimationNames.Dying, AnimationNames.FaceDying },
		{ AnimationNames.Furious, AnimationNames.FaceFurious },
		{ AnimationNames.Wink, AnimationNames.FaceJoyfull },
		{ AnimationNames.Sleep, AnimationNames.FaceTired },
		{ AnimationNames.SleepInBed, AnimationNames.FaceTired },
		{ AnimationNames.Tired, AnimationNames.FaceTired },
		{ AnimationNames.Surprised, AnimationNames.FaceSurprised },
		{ AnimationNames.Depressed, AnimationNames.FaceDevastated },
		{ AnimationNames.DepressedLoop, AnimationNames.FaceDevastated },
		{ AnimationNames.Dunno, AnimationNames.FaceSuspicious },
		{ AnimationNames.Applause, AnimationNames.FaceHappy },
		{ AnimationNames.JollyArms, AnimationNames.FaceLaugh },
		{ AnimationNames.RockRock, AnimationNames.FaceGoofySmile }
	};

	/// <summary>
	/// The body animation the head shows when the player hits too far away.
	/// </summary>
	public const AnimationNames forceKeepHeadAnimationWhenPlayerHitPointIsTooFar = AnimationNames.Dunno;
	/// <summary>
	/// The head animation under a mask that covers the face.
	/// </summary>
	public const AnimationNames playerHeadAnimationWhenMaskShouldNotChangeIt = AnimationNames.FaceContent;

	static void ClearFacialConfigs()
	{
		facialExpressionList.Clear();
	}

	/// <summary>
	/// One row of the facial expressions file: the animation's name, the experience level needed
	/// and the price in gems.
	/// </summary>
	public static void AddFacialConfig(string animationName, string experienceNeeded, string unlockPrize)
	{
		AnimationNames animation = ParseEnum<AnimationNames>(animationName);
		facialExpressionList[animation] = new ExpressionConfig(ParseInt(experienceNeeded), ParseInt(unlockPrize));
	}

	public static Dictionary<AnimationNames, ExpressionConfig> GetFacialExpressionList()
	{
		return facialExpressionList;
	}

	public static AnimationNames GetFaceAnimation(int index)
	{
		if (index < 0 || index >= faceAnimations.Length)
		{
			return faceAnimations[0];
		}
		return faceAnimations[index];
	}

	public static int GetIndexOfFaceAnimation(AnimationNames face)
	{
		return Math.Max(0, Array.IndexOf(faceAnimations, face));
	}

	public static AnimationNames GetBodyExpression(int index)
	{
		if (index < 0 || index >= bodyExpressions.Length)
		{
			return bodyExpressions[0];
		}
		return bodyExpressions[index];
	}

	public static int GetIndexOfBodyExpression(AnimationNames bodyExpression)
	{
		return Math.Max(0, Array.IndexOf(bodyExpressions, bodyExpression));
	}

	public static AnimationNames GetAnimationDefaultFacialExpression(AnimationNames bodyAnimation, AnimationNames defaultFace, int frame = -1)
	{
		AnimationNames face;
		if (bodyAnimationFaces.TryGetValue(bodyAnimation, out face))
		{
			return face;
		}
		return defaultFace;
	}

	public static bool IsAnimationTalkAnimation(AnimationNames animation)
	{
		return animation.ToString().EndsWith("Talk");
	}

	/// <summary>
	/// The talking version of a face, or the face itself when it has none.
	/// </summary>
	public static AnimationNames GetFacialExpressionTalkAnimation(AnimationNames face)
	{
		AnimationNames talk;
		if (!IsAnimationTalkAnimation(face) && Enum.TryParse(face.ToString() + "Talk", out talk))
		{
			return talk;
		}
		return face;
	}

	/// <summary>
	/// A mask that covers the face keeps the head still.
	/// </summary>
	public static bool ShouldChangeHeadAnimationByMask(World.BlockType maskBlockType)
	{
		return !WearableHotSpotsValidity.DoesWearableContainHotSpot(maskBlockType, AnimationHotSpots.Face);
	}

	public static bool ShouldUseEyeLidsBlinkingByMask(World.BlockType maskBlockType)
	{
		return !WearableHotSpotsValidity.DoesWearableContainHotSpot(maskBlockType, AnimationHotSpots.Eyeballs);
	}

	/// <summary>
	/// A hat that also covers the hair hides the normal hair.
	/// </summary>
	public static bool ShouldUseNormalHair(World.BlockType hatBlockType)
	{
		return !WearableHotSpotsValidity.DoesWearableContainHotSpot(hatBlockType, AnimationHotSpots.Hair);
	}

	public static bool ShouldPlayBackAnimation(World.BlockType backBlockType, AnimationNames torsoAnimation)
	{
		return backBlockType != World.BlockType.None && torsoAnimation != AnimationNames.Invisible;
	}

	public static bool PreventPupilsToGoRight(AnimationNames face, World.BlockType contactLensesBlockType)
	{
		return face == AnimationNames.FaceSuspicious || face == AnimationNames.FaceSuspiciousTalk;
	}

	public static bool PreventPupilsToGoUp(AnimationNames face)
	{
		return face == AnimationNames.FaceTired || face == AnimationNames.FaceTiredTalk || face == AnimationNames.FaceSad
			|| face == AnimationNames.FaceSadTalk || face == AnimationNames.FaceDevastated;
	}

	public static bool PreventPupilsToGoDown(AnimationNames face)
	{
		return face == AnimationNames.FaceSurprised || face == AnimationNames.FaceSurprisedTalk;
	}
	#endregion

	#region Experience
	/// <summary>
	/// Going from level L to L + 1 takes 100 * L experience, so reaching level L takes
	/// 50 * L * (L - 1) in all.
	/// </summary>
	public static int GetExperienceAmountFromCurrentLevelToNextLevel(int level)
	{
		return 100 * level;
	}

	public static int GetTotalExperienceAmountToLevel(int level)
	{
		return 50 * level * (level - 1);
	}

	public static int GetExperienceLevel(int experienceAmount)
	{
		int level = 1;
		while (level < experienceMaxLevel && GetTotalExperienceAmountToLevel(level + 1) <= experienceAmount)
		{
			level++;
		}
		return level;
	}

	public static int GetExperienceAmountInCurrentLevel(int level, int experienceAmount)
	{
		return experienceAmount - GetTotalExperienceAmountToLevel(level);
	}
	#endregion

	#region Items
	public class NewPlayerInventoryItem
	{
		public World.BlockType blockType;
		public PlayerData.InventoryItemType inventoryItemType;
		public short amount;

		public NewPlayerInventoryItem(World.BlockType blockType, PlayerData.InventoryItemType inventoryItemType, short amount)
		{
			this.blockType = blockType;
			this.inventoryItemType = inventoryItemType;
			this.amount = amount;
		}
	}

	/// <summary>
	/// A new player's inventory: the jumpsuit the character is dressed in, and a few blocks and
	/// seeds to start with.
	/// </summary>
	public static NewPlayerInventoryItem[] GetNewPlayerInventoryItems(PlayerData.Gender gender)
	{
		bool isFemale = gender == PlayerData.Gender.Female;
		return new NewPlayerInventoryItem[] {
			new NewPlayerInventoryItem(isFemale ? World.BlockType.JumpsuitFemale : World.BlockType.JumpsuitMale, PlayerData.InventoryItemType.WearableItem, 1),
			new NewPlayerInventoryItem(isFemale ? World.BlockType.HatJumpsuitFemale : World.BlockType.HatJumpsuitMale, PlayerData.InventoryItemType.WearableItem, 1),
			new NewPlayerInventoryItem(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Block, 20),
			new NewPlayerInventoryItem(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Seed, 5)
		};
	}

	/// <summary>
	/// Familiars are one to a slot.
	/// </summary>
	public static int GetMaxItemsPerSlot(PlayerData.InventoryKey inventoryKey)
	{
		if (inventoryKey.itemType == PlayerData.InventoryItemType.Familiar || inventoryKey.itemType == PlayerData.InventoryItemType.FamiliarInProgress)
		{
			return 1;
		}
		return maxItemsPerSlot;
	}

	/// <summary>
	/// Only blocks, backgrounds, water and seeds go to the belt.
	/// </summary>
	public static bool ShouldAddToInventoryBelt(PlayerData.InventoryItemType inventoryItemType)
	{
		return inventoryItemType == PlayerData.InventoryItemType.Block || inventoryItemType == PlayerData.InventoryItemType.BlockBackground
			|| inventoryItemType == PlayerData.InventoryItemType.BlockWater || inventoryItemType == PlayerData.InventoryItemType.Seed;
	}

	/// <summary>
	/// The tool an item selects; items that are not placed keep the current tool.
	/// </summary>
	public static WorldController.SelectedTool GetSelectedToolByInventoryItemType(PlayerData.InventoryItemType inventoryItemType)
	{
		switch (inventoryItemType)
		{
			case PlayerData.InventoryItemType.Block:
				return WorldController.SelectedTool.SetBlockLayer;
			case PlayerData.InventoryItemType.BlockBackground:
				return WorldController.SelectedTool.SetBlockBackgroundLayer;
			case PlayerData.InventoryItemType.BlockWater:
				return WorldController.SelectedTool.SetBlockWaterLayer;
			case PlayerData.InventoryItemType.Seed:
				return WorldController.SelectedTool.SetSeed;
			default:
				return WorldController.SelectedTool.ToolSelectBlock;
		}
	}

	/// <summary>
	/// A collectable lying in a VIP door's cell is for VIPs only.
	/// </summary>
	public static bool CanPlayerPickCollectableFromMapPoint(World world, BasicTypes.Vector2i mapPoint, bool isPlayerVIP, PlayerData playerData)
	{
		return isPlayerVIP || !IsVIPDoor(world.GetBlockType(mapPoint));
	}

	/// <summary>
	/// Gems to skip waiting: one for each started minute.
	/// </summary>
	public static int CalculateTimeToGems(int secondsLeft)
	{
		return Mathf.CeilToInt(Mathf.Max(0, secondsLeft) / 60f);
	}

	static readonly Dictionary<World.BlockType, World.LayerBackgroundType> backgroundOrbs = new Dictionary<World.BlockType, World.LayerBackgroundType> {
		{ World.BlockType.OrbCandyBackground, World.LayerBackgroundType.CandyBackground },
		{ World.BlockType.OrbCandyBackgroundRed, World.LayerBackgroundType.CandyBackground },
		{ World.BlockType.OrbCandyBackgroundYellow, World.LayerBackgroundType.CandyBackground }
	};

	public static bool IsConsumableChangeBackground(World.BlockType blockType)
	{
		return backgroundOrbs.ContainsKey(blockType);
	}

	public static World.LayerBackgroundType GetWorldBackgroundTypeByBlockType(World.BlockType blockType)
	{
		return backgroundOrbs[blockType];
	}

	public static World.BlockType GetBlockTypeByWorldBackgroundType(World.LayerBackgroundType backgroundType)
	{
		foreach (KeyValuePair<World.BlockType, World.LayerBackgroundType> orb in backgroundOrbs)
		{
			if (orb.Value == backgroundType)
			{
				return orb.Key;
			}
		}
		return World.BlockType.None;
	}
	#endregion

	#region Music, traps, events and worlds
	/// <summary>
	/// A world's music index as AudioManager's track index; 0 (no music) for an unknown one.
	/// </summary>
	public static int GetMusicRealIndex(int musicIndex)
	{
		return musicIndex > 0 && musicIndex < AudioManager.musicNames.Length ? musicIndex : 0;
	}

	public static int GetMusicIndexFromWorldRandomEventType(WorldRandomEventType eventType)
	{
		return eventType == WorldRandomEventType.HalloweenTower ? 16 : 0;
	}

	public static float GetEventUIAnimationFrameDuration(WorldRandomEventType eventType)
	{
		return 0.1f;
	}

	/// <summary>
	/// Fixed updates in one on-off cycle of a trap.
	/// </summary>
	public static int GetTrapFrequenceTypeFixedUpdateCount(TrapFrequencyType frequencyType)
	{
		switch (frequencyType)
		{
			case TrapFrequencyType.ExtraFast: return 25;
			case TrapFrequencyType.Fast: return 50;
			case TrapFrequencyType.Slow: return 100;
			case TrapFrequencyType.ExtraSlow: return 125;
			default: return 75;
		}
	}

	/// <summary>
	/// The same for the frequency as a trap stores it (ITrap.GetTrapFrequencyType).
	/// </summary>
	public static int GetTrapFrequenceTypeFixedUpdateCount(int frequencyType)
	{
		return GetTrapFrequenceTypeFixedUpdateCount((TrapFrequencyType)frequencyType);
	}

	/// <summary>
	/// Traps with sync index i start i / (trapMaxSyncIndex + 1) of a cycle later than index 0.
	/// </summary>
	public static int GetTrapSyncFixedUpdateCountFromZeroToIndex(int trapFrequencyFixedUpdateCount, int syncIndex)
	{
		return trapFrequencyFixedUpdateCount * syncIndex / (trapMaxSyncIndex + 1);
	}

	public static string GetWorldNameFromWorldType(WorldType worldType)
	{
		if (worldType == WorldType.Tutorial)
		{
			return tutorialWorldName;
		}
		return worldType.ToString().ToUpperInvariant();
	}
	#endregion
}
