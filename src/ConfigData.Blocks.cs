/*
 * The per-block tables of ConfigData, indexed by (int)World.BlockType, and their readers.
 * oCsvParser.ParseWorldBlocks calls each Set*(cell, blockNumber) with one cell of the world blocks
 * file: numbers are written plainly, yes/no as 1/0, enums by name (or number), pairs and colours as
 * numbers separated by spaces ("min max", "r g b a", "h s l", "x y z"). The physics values of a
 * block (gravity, speed, jump...) are left unset unless the file gives them; an unset one reads as
 * the player's common value.
 */
using System;
using UnityEngine;

public static partial class ConfigData
{
	static readonly int blockCount = (int)World.BlockType.END_OF_THE_ENUM;

	static PlayerData.InventoryItemType[] blockInventoryItemType;
	static BlockSortingLayerType[] blockSortingLayerType;
	static int[] blockSortingOrderInLayer;
	static World.BlockClass[] blockClass;
	static bool[] doesBlockHaveCollider;
	static bool[] isBlockColliderOneWay;
	static int[] hitsRequired;
	static int[] treeDropSeedPercentage;
	static int[][] treeDropBlockRange;
	static int[][] treeDropGemRange;
	static int[] blockDropSeedPercentage;
	static int[] blockDropBlockPercentage;
	static int[][] blockDropGemRangeOrPercentage;
	static World.BlockType[] treeExtraDropBlock;
	static int[] treeExtraDropChance;
	static World.BlockType[] blockExtraDropBlock;
	static int[] blockExtraDropChance;
	static int[] recycleValue;
	static bool[] shouldBelowSpriteUseAlternativeSprite;
	static float[] blockGroundDamping;
	static float[] blockRunSpeed;
	static float[] blockGravity;
	static float[] blockMaxFallVelocity;
	static float[] blockAirResistance;
	static float[] blockJumpHeight;
	static bool[] isBlockTrampolin;
	static bool[] isBlockSpring;
	static bool[] isBlockHot;
	static bool[] isBlockPinball;
	static float[] blockBounceForce;
	static bool[] isBlockSwimming;
	static bool[] isBlockTradeable;
	static Color[] blockParticleColor;
	static int[][] treeHSL;
	static int[][] seedHSL;
	static bool[] isSeed;
	static int[] blockTreeSpriteIndex;
	static int[] blockSeedSpriteIndex;
	static int[] growthTimeInSeconds;
	static bool[] canBlockBeBehindWater;
	static bool[] shouldBlockUseSpriteAnimation;
	static float[] blockSpriteAnimationSpeed;
	static bool[] shouldBlockUseEffectSpriteAnimation;
	static float[] blockEffectSpriteAnimationSpeed;
	static bool[] shouldBlockUseLight;
	static SpriteAnimation.SpriteAnimationType[] blockLightSpriteAnimationType;
	static float[][] blockHitEffectOffsetX;
	static float[][] blockHitEffectOffsetY;
	static float[] offsetAnimationSpeedX;
	static float[] offsetAnimationSpeedY;
	static PlayerData.HandItemType[] blockHandItemType;
	static PlayerTool[] toolUsableForBlock;
	static int[] blockStorageIndex;
	static int[] blockRange;
	static bool[] canSitDownToBlock;
	static int[] hitBuffer;
	static bool[] newBlockAnimationOn;
	static bool[] showButtonWhenPlayerIsNearEnough;
	static int[] showButtonWhenPlayerIsNearEnoughDistance;
	static Vector3[] blockFadeInOutEffect;
	static SpriteAnimation.SpriteAnimationType[] blockEffectSpriteAnimationType;
	static bool[] shouldBlockUseAnimalAnimation;
	static bool[] hidePlayerBlock;
	static BlockDirection[] blockDirection;
	static int[] spriteAnimationLoopCount;
	static bool[] isBlockWind;
	static int[] hitForce;
	static World.BlockMaterialClass[] blockMaterialClass;
	static int[] blockComplexity;
	static bool[] spriteContainsAlpha;
	static PlayerJumpMode[] playerJumpModeForBlock;
	static bool[] isBlockElastic;
	static bool[] shouldGiveBlockBackIntoInventory;
	static int[] blockSkinColorIndex;

	static void ResetBlockTables()
	{
		blockInventoryItemType = new PlayerData.InventoryItemType[blockCount];
		blockSortingLayerType = new BlockSortingLayerType[blockCount];
		blockSortingOrderInLayer = new int[blockCount];
		blockClass = new World.BlockClass[blockCount];
		doesBlockHaveCollider = new bool[blockCount];
		isBlockColliderOneWay = new bool[blockCount];
		hitsRequired = new int[blockCount];
		treeDropSeedPercentage = new int[blockCount];
		treeDropBlockRange = new int[blockCount][];
		treeDropGemRange = new int[blockCount][];
		blockDropSeedPercentage = new int[blockCount];
		blockDropBlockPercentage = new int[blockCount];
		blockDropGemRangeOrPercentage = new int[blockCount][];
		treeExtraDropBlock = new World.BlockType[blockCount];
		treeExtraDropChance = new int[blockCount];
		blockExtraDropBlock = new World.BlockType[blockCount];
		blockExtraDropChance = new int[blockCount];
		recycleValue = new int[blockCount];
		shouldBelowSpriteUseAlternativeSprite = new bool[blockCount];
		blockGroundDamping = NewUnsetFloats();
		blockRunSpeed = NewUnsetFloats();
		blockGravity = NewUnsetFloats();
		blockMaxFallVelocity = NewUnsetFloats();
		blockAirResistance = NewUnsetFloats();
		blockJumpHeight = NewUnsetFloats();
		isBlockTrampolin = new bool[blockCount];
		isBlockSpring = new bool[blockCount];
		isBlockHot = new bool[blockCount];
		isBlockPinball = new bool[blockCount];
		blockBounceForce = new float[blockCount];
		isBlockSwimming = new bool[blockCount];
		isBlockTradeable = new bool[blockCount];
		blockParticleColor = new Color[blockCount];
		treeHSL = new int[blockCount][];
		seedHSL = new int[blockCount][];
		isSeed = new bool[blockCount];
		blockTreeSpriteIndex = new int[blockCount];
		blockSeedSpriteIndex = new int[blockCount];
		growthTimeInSeconds = new int[blockCount];
		canBlockBeBehindWater = new bool[blockCount];
		shouldBlockUseSpriteAnimation = new bool[blockCount];
		blockSpriteAnimationSpeed = new float[blockCount];
		shouldBlockUseEffectSpriteAnimation = new bool[blockCount];
		blockEffectSpriteAnimationSpeed = new float[blockCount];
		shouldBlockUseLight = new bool[blockCount];
		blockLightSpriteAnimationType = new SpriteAnimation.SpriteAnimationType[blockCount];
		blockHitEffectOffsetX = new float[blockCount][];
		blockHitEffectOffsetY = new float[blockCount][];
		offsetAnimationSpeedX = new float[blockCount];
		offsetAnimationSpeedY = new float[blockCount];
		blockHandItemType = new PlayerData.HandItemType[blockCount];
		toolUsableForBlock = new PlayerTool[blockCount];
		blockStorageIndex = new int[blockCount];
		blockRange = new int[blockCount];
		canSitDownToBlock = new bool[blockCount];
		hitBuffer = new int[blockCount];
		newBlockAnimationOn = new bool[blockCount];
		showButtonWhenPlayerIsNearEnough = new bool[blockCount];
		showButtonWhenPlayerIsNearEnoughDistance = new int[blockCount];
		blockFadeInOutEffect = new Vector3[blockCount];
		blockEffectSpriteAnimationType = new SpriteAnimation.SpriteAnimationType[blockCount];
		shouldBlockUseAnimalAnimation = new bool[blockCount];
		hidePlayerBlock = new bool[blockCount];
		blockDirection = new BlockDirection[blockCount];
		spriteAnimationLoopCount = new int[blockCount];
		isBlockWind = new bool[blockCount];
		hitForce = new int[blockCount];
		blockMaterialClass = new World.BlockMaterialClass[blockCount];
		blockComplexity = new int[blockCount];
		spriteContainsAlpha = new bool[blockCount];
		playerJumpModeForBlock = new PlayerJumpMode[blockCount];
		isBlockElastic = new bool[blockCount];
		shouldGiveBlockBackIntoInventory = new bool[blockCount];
		blockSkinColorIndex = new int[blockCount];
		for (int i = 0; i < blockCount; i++)
		{
			blockRange[i] = defaultRange;
			blockSkinColorIndex[i] = -1;
			blockHitEffectOffsetX[i] = new float[] { 0f, 0f };
			blockHitEffectOffsetY[i] = new float[] { 0f, 0f };
			treeHSL[i] = new int[] { 0, 0, 0 };
			seedHSL[i] = new int[] { 0, 0, 0 };
			blockParticleColor[i] = Color.white;
		}
	}

	static float[] NewUnsetFloats()
	{
		float[] values = new float[blockCount];
		for (int i = 0; i < blockCount; i++)
		{
			values[i] = float.NaN;
		}
		return values;
	}

	static float BlockValueOr(float[] table, World.BlockType blockType, float commonValue)
	{
		float value = table[(int)blockType];
		return float.IsNaN(value) ? commonValue : value;
	}

	#region Setters for the world blocks file
	public static void SetBlockTypeInventoryItemType(string value, int index) { blockInventoryItemType[index] = ParseEnum<PlayerData.InventoryItemType>(value); }
	public static void SetBlockSortingLayerType(string value, int index) { blockSortingLayerType[index] = ParseEnum<BlockSortingLayerType>(value); }
	public static void SetBlockSortingOrderInLayer(string value, int index) { blockSortingOrderInLayer[index] = ParseInt(value); }
	public static void SetBlockClass(string value, int index) { blockClass[index] = ParseEnum<World.BlockClass>(value); }
	public static void SetDoesBlockHaveCollider(string value, int index) { doesBlockHaveCollider[index] = ParseBool(value); }
	public static void SetIsBlockColliderOneWay(string value, int index) { isBlockColliderOneWay[index] = ParseBool(value); }
	public static void SetHitsRequired(string value, int index) { hitsRequired[index] = ParseInt(value); }
	public static void SetTreeDropSeedPercentage(string value, int index) { treeDropSeedPercentage[index] = ParseInt(value); }
	public static void SetTreeDropBlockRange(string value, int index) { treeDropBlockRange[index] = ParseInts(value); }
	public static void SetTreeDropGemRange(string value, int index) { treeDropGemRange[index] = ParseInts(value); }
	public static void SetBlockDropSeedPercentage(string value, int index) { blockDropSeedPercentage[index] = ParseInt(value); }
	public static void SetBlockDropBlockPercentage(string value, int index) { blockDropBlockPercentage[index] = ParseInt(value); }
	public static void SetBlockDropGemRangeOrPercentage(string value, int index) { blockDropGemRangeOrPercentage[index] = ParseInts(value); }
	public static void SetTreeExtraDropBlock(string value, int index) { treeExtraDropBlock[index] = ParseEnum<World.BlockType>(value); }
	public static void SetTreeExtraDropChance(string value, int index) { treeExtraDropChance[index] = ParseInt(value); }
	public static void SetBlockExtraDropBlock(string value, int index) { blockExtraDropBlock[index] = ParseEnum<World.BlockType>(value); }
	public static void SetBlockExtraDropChance(string value, int index) { blockExtraDropChance[index] = ParseInt(value); }
	public static void SetRecycleValue(string value, int index) { recycleValue[index] = ParseInt(value); }
	public static void SetShouldBelowSpriteUseAlternativeSprite(string value, int index) { shouldBelowSpriteUseAlternativeSprite[index] = ParseBool(value); }
	public static void SetBlockGroundDamping(string value, int index) { blockGroundDamping[index] = ParseFloat(value); }
	public static void SetBlockRunSpeed(string value, int index) { blockRunSpeed[index] = ParseFloat(value); }
	public static void SetBlockGravity(string value, int index) { blockGravity[index] = ParseFloat(value); }
	public static void SetBlockMaxFallVelocity(string value, int index) { blockMaxFallVelocity[index] = ParseFloat(value); }
	public static void SetBlockAirResistance(string value, int index) { blockAirResistance[index] = ParseFloat(value); }
	public static void SetBlockJumpHeight(string value, int index) { blockJumpHeight[index] = ParseFloat(value); }
	public static void SetIsBlockTrampolin(string value, int index) { isBlockTrampolin[index] = ParseBool(value); }
	public static void SetIsBlockSpring(string value, int index) { isBlockSpring[index] = ParseBool(value); }
	public static void SetIsBlockHot(string value, int index) { isBlockHot[index] = ParseBool(value); }
	public static void SetIsBlockPinball(string value, int index) { isBlockPinball[index] = ParseBool(value); }
	public static void SetBlockBounceForce(string value, int index) { blockBounceForce[index] = ParseFloat(value); }
	public static void SetIsBlockSwimming(string value, int index) { isBlockSwimming[index] = ParseBool(value); }
	public static void SetIsBlockTradeable(string value, int index) { isBlockTradeable[index] = ParseBool(value); }
	public static void SetBlockParticleColor(string value, int index) { blockParticleColor[index] = ParseColor(value); }
	public static void SetTreeHSL(string value, int index) { treeHSL[index] = ParseInts(value); }
	public static void SetSeedHSL(string value, int index) { seedHSL[index] = ParseInts(value); }
	public static void SetIsSeed(string value, int index) { isSeed[index] = ParseBool(value); }
	public static void SetBlockTreeSpriteIndex(string value, int index) { blockTreeSpriteIndex[index] = ParseInt(value); }
	public static void SetBlockSeedSpriteIndex(string value, int index) { blockSeedSpriteIndex[index] = ParseInt(value); }
	public static void SetGrowthTimeInSeconds(string value, int index) { growthTimeInSeconds[index] = ParseInt(value); }
	public static void SetCanBlockBeBehindWater(string value, int index) { canBlockBeBehindWater[index] = ParseBool(value); }
	public static void SetShouldBlockUseSpriteAnimation(string value, int index) { shouldBlockUseSpriteAnimation[index] = ParseBool(value); }
	public static void SetBlockSpriteAnimationSpeed(string value, int index) { blockSpriteAnimationSpeed[index] = ParseFloat(value); }
	public static void SetShouldBlockUseEffectSpriteAnimation(string value, int index) { shouldBlockUseEffectSpriteAnimation[index] = ParseBool(value); }
	public static void SetBlockEffectSpriteAnimationSpeed(string value, int index) { blockEffectSpriteAnimationSpeed[index] = ParseFloat(value); }
	public static void SetShouldBlockUseLight(string value, int index) { shouldBlockUseLight[index] = ParseBool(value); }
	public static void SetBlockLightSpriteAnimationType(string value, int index) { blockLightSpriteAnimationType[index] = ParseEnum<SpriteAnimation.SpriteAnimationType>(value); }
	public static void SetBlockHitEffectOffsetX(string value, int index) { blockHitEffectOffsetX[index] = ParseFloats(value); }
	public static void SetBlockHitEffectOffsetY(string value, int index) { blockHitEffectOffsetY[index] = ParseFloats(value); }
	public static void SetOffsetAnimationSpeedX(string value, int index) { offsetAnimationSpeedX[index] = ParseFloat(value); }
	public static void SetOffsetAnimationSpeedY(string value, int index) { offsetAnimationSpeedY[index] = ParseFloat(value); }
	public static void SetBlockHandItemType(string value, int index) { blockHandItemType[index] = ParseEnum<PlayerData.HandItemType>(value); }
	public static void SetToolUsableForBlock(string value, int index) { toolUsableForBlock[index] = ParseEnum<PlayerTool>(value); }
	public static void SetBlockStorageIndex(string value, int index) { blockStorageIndex[index] = ParseInt(value); }
	public static void SetBlockRange(string value, int index) { blockRange[index] = ParseInt(value); }
	public static void SetCanSitDownToBlock(string value, int index) { canSitDownToBlock[index] = ParseBool(value); }
	public static void SetHitBuffer(string value, int index) { hitBuffer[index] = ParseInt(value); }
	public static void SetNewBlockAnimationOn(string value, int index) { newBlockAnimationOn[index] = ParseBool(value); }
	public static void SetShowButtonWhenPlayerIsNearEnough(string value, int index) { showButtonWhenPlayerIsNearEnough[index] = ParseBool(value); }
	public static void SetShowButtonWhenPlayerIsNearEnoughDistance(string value, int index) { showButtonWhenPlayerIsNearEnoughDistance[index] = ParseInt(value); }
	public static void SetBlockFadeInOutEffect(string value, int index)
	{
		float[] v = ParseFloats(value);
		blockFadeInOutEffect[index] = new Vector3(v[0], v[1], v[2]);
	}
	public static void SetBlockEffectSpriteAnimationType(string value, int index) { blockEffectSpriteAnimationType[index] = ParseEnum<SpriteAnimation.SpriteAnimationType>(value); }
	public static void SetShouldBlockUseAnimalAnimation(string value, int index) { shouldBlockUseAnimalAnimation[index] = ParseBool(value); }
	public static void SetHidePlayerBlock(string value, int index) { hidePlayerBlock[index] = ParseBool(value); }
	public static void SetBlockDirection(string value, int index) { blockDirection[index] = ParseEnum<BlockDirection>(value); }
	public static void SetSpriteAnimationLoopCount(string value, int index) { spriteAnimationLoopCount[index] = ParseInt(value); }
	public static void SetIsBlockWind(string value, int index) { isBlockWind[index] = ParseBool(value); }
	public static void SetHitForce(string value, int index) { hitForce[index] = ParseInt(value); }
	public static void SetBlockMaterialClass(string value, int index) { blockMaterialClass[index] = ParseEnum<World.BlockMaterialClass>(value); }
	public static void SetBlockComplexity(string value, int index) { blockComplexity[index] = ParseInt(value); }
	public static void SetSpriteContainsAlpha(string value, int index) { spriteContainsAlpha[index] = ParseBool(value); }
	public static void SetPlayerJumpModeForBlock(string value, int index) { playerJumpModeForBlock[index] = ParseEnum<PlayerJumpMode>(value); }
	public static void SetIsBlockElastic(string value, int index) { isBlockElastic[index] = ParseBool(value); }
	public static void SetShouldGiveBlockBackIntoInventory(string value, int index) { shouldGiveBlockBackIntoInventory[index] = ParseBool(value); }
	public static void SetBlockSkinColorIndex(string value, int index) { blockSkinColorIndex[index] = ParseInt(value); }
	#endregion

	#region Readers of the tables
	public static PlayerData.InventoryItemType GetBlockTypeInventoryItemType(World.BlockType blockType) { return blockInventoryItemType[(int)blockType]; }
	public static BlockSortingLayerType GetBlockSortingLayerType(World.BlockType blockType) { return blockSortingLayerType[(int)blockType]; }
	public static string GetBlockSortingLayerName(World.BlockType blockType) { return blockSortingLayerType[(int)blockType].ToString(); }
	public static int GetBlockSortingOrderInLayer(World.BlockType blockType) { return blockSortingOrderInLayer[(int)blockType]; }
	public static World.BlockClass GetBlockClass(World.BlockType blockType) { return blockClass[(int)blockType]; }
	public static bool DoesBlockHaveCollider(World.BlockType blockType) { return doesBlockHaveCollider[(int)blockType]; }
	public static bool IsBlockColliderOneWay(World.BlockType blockType) { return isBlockColliderOneWay[(int)blockType]; }
	/// <summary>
	/// Hits to break the block; a negative number means it does not break.
	/// </summary>
	public static int GetHitsRequired(World.BlockType blockType) { return hitsRequired[(int)blockType]; }
	public static bool ShouldBelowSpriteUseAlternativeSprite(World.BlockType blockType) { return shouldBelowSpriteUseAlternativeSprite[(int)blockType]; }
	public static float GetBlockGroundDamping(World.BlockType blockType) { return BlockValueOr(blockGroundDamping, blockType, groundDamping); }
	public static float GetBlockRunSpeed(World.BlockType blockType) { return BlockValueOr(blockRunSpeed, blockType, runSpeed); }
	public static float GetBlockGravity(World.BlockType blockType) { return BlockValueOr(blockGravity, blockType, gravity); }
	public static float GetBlockMaxFallVelocity(World.BlockType blockType) { return BlockValueOr(blockMaxFallVelocity, blockType, maxFallVelocity); }
	public static float GetBlockAirReisistance(World.BlockType blockType) { return BlockValueOr(blockAirResistance, blockType, airResistance); }
	/// <summary>
	/// The jump height in or on the block; a jump out of water is cut by
	/// jumpHeightFactorWhenJumpIsFromSwimming.
	/// </summary>
	public static float GetBlockJumpHeight(World.BlockType blockType, bool isJumpFromSwimming)
	{
		float height = BlockValueOr(blockJumpHeight, blockType, jumpNormalHeight);
		return isJumpFromSwimming ? height * jumpHeightFactorWhenJumpIsFromSwimming : height;
	}
	public static bool IsBlockTrampolin(World.BlockType blockType) { return isBlockTrampolin[(int)blockType]; }
	public static bool IsBlockSpring(World.BlockType blockType) { return isBlockSpring[(int)blockType]; }
	public static bool IsBlockHot(World.BlockType blockType) { return isBlockHot[(int)blockType]; }
	public static bool IsBlockPinball(World.BlockType blockType) { return isBlockPinball[(int)blockType]; }
	public static float GetBlockBounceForce(World.BlockType blockType) { return blockBounceForce[(int)blockType]; }
	public static bool IsBlockSwimming(World.BlockType blockType) { return isBlockSwimming[(int)blockType]; }
	public static Color GetBlockParticleColor(World.BlockType blockType) { return blockParticleColor[(int)blockType]; }
	public static void GetTreeHSLViaRef(World.BlockType blockType, ref int hue, ref int saturation, ref int lightness)
	{
		int[] hsl = treeHSL[(int)blockType];
		hue = hsl[0];
		saturation = hsl[1];
		lightness = hsl[2];
	}
	public static void GetSeedHSLViaRef(World.BlockType blockType, ref int hue, ref int saturation, ref int lightness)
	{
		int[] hsl = seedHSL[(int)blockType];
		hue = hsl[0];
		saturation = hsl[1];
		lightness = hsl[2];
	}
	public static bool GetIsSeed(World.BlockType blockType) { return isSeed[(int)blockType]; }
	public static int GetBlockTreeSpriteIndex(World.BlockType blockType) { return blockTreeSpriteIndex[(int)blockType]; }
	public static int GetBlockSeedSpriteIndex(World.BlockType blockType) { return blockSeedSpriteIndex[(int)blockType]; }
	public static bool CanBlockBeBehindWater(World.BlockType blockType) { return canBlockBeBehindWater[(int)blockType]; }
	public static bool ShouldBlockUseSpriteAnimation(World.BlockType blockType) { return shouldBlockUseSpriteAnimation[(int)blockType]; }
	public static float BlockSpriteAnimationSpeed(World.BlockType blockType) { return blockSpriteAnimationSpeed[(int)blockType]; }
	public static bool ShouldBlockUseEffectSpriteAnimation(World.BlockType blockType) { return shouldBlockUseEffectSpriteAnimation[(int)blockType]; }
	public static float BlockEffectSpriteAnimationSpeed(World.BlockType blockType) { return blockEffectSpriteAnimationSpeed[(int)blockType]; }
	public static bool ShouldBlockUseLight(World.BlockType blockType) { return shouldBlockUseLight[(int)blockType]; }
	public static SpriteAnimation.SpriteAnimationType BlockLightSpriteAnimationType(World.BlockType blockType) { return blockLightSpriteAnimationType[(int)blockType]; }
	/// <summary>
	/// {min, max} of the random offset of the block's hit effect.
	/// </summary>
	public static float[] GetBlockHitEffectOffsetX(World.BlockType blockType) { return blockHitEffectOffsetX[(int)blockType]; }
	public static float[] GetBlockHitEffectOffsetY(World.BlockType blockType) { return blockHitEffectOffsetY[(int)blockType]; }
	public static float GetOffsetAnimationSpeedX(World.BlockType blockType) { return offsetAnimationSpeedX[(int)blockType]; }
	public static float GetOffsetAnimationSpeedY(World.BlockType blockType) { return offsetAnimationSpeedY[(int)blockType]; }
	public static PlayerData.HandItemType GetBlockHandItemType(World.BlockType blockType) { return blockHandItemType[(int)blockType]; }
	public static PlayerTool GetToolUsableForBlock(World.BlockType blockType) { return toolUsableForBlock[(int)blockType]; }
	public static int GetBlockStorageIndex(World.BlockType blockType) { return blockStorageIndex[(int)blockType]; }
	public static int GetBlockRange(World.BlockType blockType) { return blockRange[(int)blockType]; }
	public static bool CanSitDownToBlock(World.BlockType blockType) { return canSitDownToBlock[(int)blockType]; }
	public static bool IsNewBlockAnimationOn(World.BlockType blockType) { return newBlockAnimationOn[(int)blockType]; }
	public static bool GetShowButtonWhenPlayerIsNearEnough(World.BlockType blockType) { return showButtonWhenPlayerIsNearEnough[(int)blockType]; }
	public static int GetShowButtonWhenPlayerIsNearEnoughDistance(World.BlockType blockType) { return showButtonWhenPlayerIsNearEnoughDistance[(int)blockType]; }
	/// <summary>
	/// x: the fade's length, y and z: the lower and upper factor of the random wait between fades.
	/// </summary>
	public static Vector3 GetBlockFadeInOutEffect(World.BlockType blockType) { return blockFadeInOutEffect[(int)blockType]; }
	public static SpriteAnimation.SpriteAnimationType GetBlockEffectSpriteAnimationType(World.BlockType blockType) { return blockEffectSpriteAnimationType[(int)blockType]; }
	public static bool GetShouldBlockUseAnimalAnimation(World.BlockType blockType) { return shouldBlockUseAnimalAnimation[(int)blockType]; }
	public static bool GetHidePlayerBlock(World.BlockType blockType) { return hidePlayerBlock[(int)blockType]; }
	public static BlockDirection GetBlockDirection(World.BlockType blockType) { return blockDirection[(int)blockType]; }
	public static int GetSpriteAnimationLoopCount(World.BlockType blockType) { return spriteAnimationLoopCount[(int)blockType]; }
	public static bool IsBlockWind(World.BlockType blockType) { return isBlockWind[(int)blockType]; }
	public static int GetHitForce(World.BlockType blockType) { return hitForce[(int)blockType]; }
	public static World.BlockMaterialClass GetBlockMaterialClass(World.BlockType blockType) { return blockMaterialClass[(int)blockType]; }
	public static int GetBlockComplexity(World.BlockType blockType) { return blockComplexity[(int)blockType]; }
	public static bool GetSpriteContainsAlpha(World.BlockType blockType) { return spriteContainsAlpha[(int)blockType]; }
	public static PlayerJumpMode GetPlayerJumpModeForBlock(World.BlockType blockType) { return playerJumpModeForBlock[(int)blockType]; }
	public static bool IsBlockElastic(World.BlockType blockType) { return isBlockElastic[(int)blockType]; }
	public static bool GetShouldGiveBlockBackIntoInventory(World.BlockType blockType) { return shouldGiveBlockBackIntoInventory[(int)blockType]; }
	/// <summary>
	/// The skin colour a wearable forces on its wearer, -1 for none.
	/// </summary>
	public static int GetBlockSkinColorIndex(World.BlockType blockType) { return blockSkinColorIndex[(int)blockType]; }
	public static bool IsBlockSkinColorIndexOverriding(int skinColorIndex) { return skinColorIndex >= 0; }
	#endregion

	#region Rules from the block's class and values
	public static bool IsBlockLock(World.BlockType blockType) { return IsBlockLockSmall(blockType) || IsBlockLockWorld(blockType); }
	public static bool IsBlockLockSmall(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.LockSmall; }
	public static bool IsBlockLockWorld(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.LockWorld; }
	public static bool IsNormalDoor(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.Door; }
	public static bool IsVIPDoor(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.DoorVIP; }
	public static bool IsScifiDoor(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.DoorScifi; }
	public static bool IsAnyDoor(World.BlockType blockType) { return IsNormalDoor(blockType) || IsVIPDoor(blockType) || IsScifiDoor(blockType); }
	public static bool IsBlockHatch(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.Hatch; }
	public static bool IsBlockPlatform(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.Platform; }
	public static bool IsBlockPortal(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.Portal; }
	public static bool IsBlockCheckPoint(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.CheckPoint; }
	public static bool IsBlockTrap(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.Trap; }
	public static bool IsBlockMusicPlayer(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.MusicPlayer; }
	public static bool IsBlockBonusBox(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.BonusBox; }
	public static bool IsBlockBonusBoxVIP(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.BonusBoxVIP; }
	public static bool IsBlockFamiliar(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.Familiar; }

	/// <summary>
	/// A trap that takes all of a player's hit points at once.
	/// </summary>
	public static bool IsBlockInstakill(World.BlockType blockType) { return IsBlockTrap(blockType) && GetHitForce(blockType) >= playerHitPoints; }

	/// <summary>
	/// A plain solid block with none of the special ground behaviours.
	/// </summary>
	public static bool IsDefaultLogicBlock(World.BlockType blockType)
	{
		return GetBlockClass(blockType) == World.BlockClass.Generic && !IsBlockSpring(blockType) && !IsBlockTrampolin(blockType)
			&& !IsBlockHot(blockType) && !IsBlockPinball(blockType) && !IsBlockElastic(blockType);
	}

	/// <summary>
	/// A solid block that kills a player found inside it.
	/// </summary>
	public static bool DoesBlockCauseDeathByCollider(World.BlockType blockType) { return DoesBlockHaveCollider(blockType) && !IsBlockColliderOneWay(blockType); }

	/// <summary>
	/// Decorations do not count as the block the player stands in.
	/// </summary>
	public static bool ShouldHandleLikeNoneBlockInPlayerPositionChecks(World.BlockType blockType) { return GetBlockClass(blockType) == World.BlockClass.Decoration; }

	public static bool IsBlockSimilarThanBed(World.BlockType blockType) { return blockType == World.BlockType.Bed || blockType == World.BlockType.WaterBed; }
	public static bool IsBlockSimilarThanBathTube(World.BlockType blockType) { return blockType == World.BlockType.Bathtub || blockType == World.BlockType.HotTub; }
	public static bool ShouldPlayerBeSameSortingLayerThanSwimming(World.BlockType blockType) { return IsBlockSimilarThanBathTube(blockType); }

	/// <summary>
	/// A seed grows only on a solid block.
	/// </summary>
	public static bool CanPlaceSeedTopOf(World.BlockType blockType) { return blockType != World.BlockType.None && DoesBlockHaveCollider(blockType); }

	/// <summary>
	/// Indestructible blocks (bedrock, the entrance portal) never go to an inventory.
	/// </summary>
	public static bool CanPlayerHaveInInventory(World.BlockType blockType)
	{
		return blockType != World.BlockType.None && GetBlockMaterialClass(blockType) != World.BlockMaterialClass.Indestructible;
	}

	/// <summary>
	/// Animations that run a set number of loops end by themselves; the others stay on until the
	/// server turns them off.
	/// </summary>
	public static bool ShouldSetIsAnimationOnToFalseAfterServerMessage(World.BlockType blockType) { return GetSpriteAnimationLoopCount(blockType) > 0; }

	public static bool ShouldForceSortingLayerNameToBlockWithAlpha(World.BlockType blockType)
	{
		return GetSpriteContainsAlpha(blockType) && GetBlockSortingLayerType(blockType) == BlockSortingLayerType.Block;
	}

	/// <summary>
	/// The shadow layer that goes with the block's own layer.
	/// </summary>
	public static string GetBlockShadowSortingLayerName(World.BlockType blockType)
	{
		switch (GetBlockSortingLayerType(blockType))
		{
			case BlockSortingLayerType.Props:
				return BlockSortingLayerType.PropsShadow.ToString();
			case BlockSortingLayerType.PropsWithAlpha:
				return BlockSortingLayerType.PropsShadowWithAlpha.ToString();
			case BlockSortingLayerType.BlockWithAlpha:
				return BlockSortingLayerType.BlockShadowWithAlpha.ToString();
			case BlockSortingLayerType.Front:
				return BlockSortingLayerType.FrontShadow.ToString();
			case BlockSortingLayerType.FrontWithAlpha:
				return BlockSortingLayerType.FrontShadowWithAlpha.ToString();
			default:
				return blockShadowSortingLayerName;
		}
	}

	public static Vector3 GetBlockEffectEulerAnglesByDirection(BlockDirection direction)
	{
		switch (direction)
		{
			case BlockDirection.Right:
				return new Vector3(0f, 0f, -90f);
			case BlockDirection.Down:
				return new Vector3(0f, 0f, 180f);
			case BlockDirection.Left:
				return new Vector3(0f, 0f, 90f);
			default:
				return Vector3.zero;
		}
	}

	public static float GetWindForceXGrounded(World.BlockType blockType) { return IsBlockWind(blockType) ? windForceXGrounded : 0f; }
	public static float GetWindForceXNotGrounded(World.BlockType blockType) { return IsBlockWind(blockType) ? windForceXNotGrounded : 0f; }
	public static float GetWindForceUp(World.BlockType blockType) { return IsBlockWind(blockType) ? windForceY : 0f; }
	public static float GetWindForceDown(World.BlockType blockType) { return IsBlockWind(blockType) ? windForceY : 0f; }

	/// <summary>
	/// The first and the last frames of a trap's animation do no damage. The same for every trap:
	/// neither the blocks file's columns nor the traps' data (ITrap, SpriteAnimation) give a trap
	/// its own damage frames.
	/// </summary>
	public static int GetTrapStartDamageFrame(World.BlockType blockType) { return 1; }
	public static int GetTrapEndDamageFrame(World.BlockType blockType) { return 1; }

	/// <summary>
	/// A splash is drawn as the liquid it comes from; what is not a liquid splashes as water.
	/// </summary>
	public static World.BlockType ConvertBlockTypeToSplashBlockType(World.BlockType blockType) { return IsBlockSwimming(blockType) ? blockType : World.BlockType.Water; }

	public static FamiliarType GetFamiliarTypeFromBlockType(World.BlockType blockType)
	{
		FamiliarType familiarType;
		string name = blockType.ToString();
		if (name.StartsWith("Familiar") && Enum.TryParse(name.Substring("Familiar".Length), out familiarType))
		{
			return familiarType;
		}
		return FamiliarType.None;
	}

	/// <summary>
	/// The shard an item gives by its complexity: up to 20 common, 40 uncommon, 60 rare, 80 ultra
	/// rare, above that legendary.
	/// </summary>
	public static ShardRarity GetShardRarity(World.BlockType blockType)
	{
		int complexity = GetBlockComplexity(blockType);
		if (complexity <= 20) return ShardRarity.Common;
		if (complexity <= 40) return ShardRarity.Uncommon;
		if (complexity <= 60) return ShardRarity.Rare;
		if (complexity <= 80) return ShardRarity.UltraRare;
		return ShardRarity.Legendary;
	}

	/// <summary>
	/// An item converts into the shard of its rarity class (the lowest-numbered, if it holds several);
	/// none when the data has no shard of that rarity.
	/// </summary>
	public static PlayerData.InventoryKey GetConversionResultBySourceType(World.BlockType blockType)
	{
		var shards = Blueprints.GetShardsInRarityClass(GetShardRarity(blockType));
		return shards == null ? PlayerData.InventoryKey.GetNoneBlockKey() : new PlayerData.InventoryKey(shards[0], PlayerData.InventoryItemType.Shard);
	}

	/// <summary>
	/// Armour and elemental resistances of wearables: nothing the project holds gives them (the
	/// blocks file has no such columns, the wearables' data only their hot spots), so they are 0
	/// for every block.
	/// </summary>
	public static int GetArmor(World.BlockType blockType) { return 0; }
	public static int GetFireElement(World.BlockType blockType) { return 0; }
	public static int GetWaterElement(World.BlockType blockType) { return 0; }
	public static int GetEarthElement(World.BlockType blockType) { return 0; }
	public static int GetAirElement(World.BlockType blockType) { return 0; }
	public static int GetLightElement(World.BlockType blockType) { return 0; }
	public static int GetDarkElement(World.BlockType blockType) { return 0; }
	#endregion
}
