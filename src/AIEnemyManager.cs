using Kernys.Bson;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The type of behavior the enemy will use.
/// </summary>
public enum AIBehaviorType
{
    None,
    PingPong,
    Walk,
    StandAndGuard,
    Charge,
    ChargeThrough,
    AimingSpellCaster,
    HorizontalShooter,
    ProjectileColliding,
    ProjectileNonColliding,
    ProjectileNonCollidingCurve,
    Patrol,
    MultiSpellCaster,
	GuardHomingNonColliding,

    END_OF_ENUM
}

/// <summary>
/// The enum containing all the command.
/// </summary>
public enum AICommand
{
    None,
    Spawn,
    SpawnWithParameters,
    Death,
    Sync,
    UpdateBehaviorType,
    UpdateBehaviorParameters,
    UpdateBehaviorTypeAndParameters,
    UpdateBehaviorStartTime,
    UpdateTargetPlayer,
    END_OF_ENUM
}

/// <summary>
/// The different types of DamageModels that should be applied to players 
/// when they touch an enemy.
/// </summary>
public enum AIDamageModelType
{
    None,
    TouchStun,
    TouchKnockbackWeak,
    TouchKnockbackMedium,
    TouchKnockbackStrong,
    TouchInstaKill,
    END_OF_ENUM
}

/// <summary>
/// All animation names for AIEnemyAnimation.
/// </summary>
public enum AIEnemyAnimationAnimationNames
{
    None,
    Idle,
    Walk,
    Fly,
    Hit,
    TakeHit,
    Dying,
    PreCharge,
    Charge,
    LateCharge,
    Shoot,
    PreSpell,
    CastSpell,

    END_OF_THE_ENUM
}

/// <summary>
/// The different directions that blocks (like spawners) can face 
/// </summary>
public enum AIEnemyDirection
{
	None,
	Up,
	Right,
	Down,
	Left,
	
	END_OF_THE_ENUM
}

/// <summary>
/// The different types of enemies used 
/// throughout the game.
/// </summary>
public enum AIEnemyType
{
    None,
    TestBlob, 
    FlameBallGround,
    FlameBallAir,
    FlameBallCharging,
    ArmoredWalkerCharge,
    RobeCaster,
    TentacleShooter,
    RobeCasterSpell,
    TentacleShooterBullet,
    StaffCaster,
	StaffCasterSpell,
	Wraith,
	
    END_OF_ENUM,
    Nil = None
}

/// <summary>
/// The different types of DamageModel that should be applied to the AIEnemy. 
/// </summary>
public enum AIHurtModelType
{
    None,
    Default,
    Immortal,
    
    END_OF_ENUM
}

public static class CustomAdReward
{
    public static CollectableData adReward = null;
    public static Action<BSONObject> customAdWatchedCallback = null;
}

public enum ElectrocutedAnimationNames
{
	Stand,
	Sit
}

/// <summary>
/// All different animations for the familiars
/// </summary>
public enum FamiliarAnimationNames
{
    None,
    Idle,
    Expression,
    Dying,

    END_OF_THE_ENUM
}

/// <summary>
/// Different movement types for familiars
/// </summary>
public enum FamiliarMovementType
{
    None,
    RandomXY,
    Circle
}

/// <summary>
/// List of familiars the player can own/collect
/// </summary>
public enum FamiliarType
{
    None,
    Gremlin1A,
    Gremlin2A,
    Gremlin3A,
    Gremlin4A,
    Gremlin4B,
    Gremlin5A,
    Gremlin5C,
    Crow1A,
    Crow2A,
    Bunny1A,
    Bunny2A,
    Bunny3A,
    Bunny4A,
    Bunny4B,
    Bot1A,
    Bot2A,
    Bot3A,
    Bot3B,
    NinjaPickle1A,
    Whale1A,
    Ghost1A,
    Skull1A,
    Pumpkin1A,
    Eye1A,
    Ghost2A,
    Ghost2B,
    Skull2A,
    NetherBall1A,
    NinjaPickle2A,
    Snowman1A,
    Snowman2A,
    Snowman3A,
    Bunny2B,
    Gremlin2B,
    Penguin1A,
    Penguin2A,
    Penguin3A,

    END_OF_THE_ENUM
}

/// <summary>
/// An interface for managing AI Enemy Spawners.
/// </summary>
public interface IAIEnemySpawner
{
    /// <summary> 
    /// Sets the list of possible enemies. Each value is an index 
    /// in the AIEnemyType enum.
    /// </summary>
    void SetPossibleAIEnemyTypes(List<int> newPossibleAIEnemyTypes);

    /// <summary>
    /// Gets all the available enemies.
    /// </summary>
    List<int> GetPossibleAIEnemyTypes();

    /// <summary>
    /// Sets the list of values for the shuffle bag. Each value is an index 
    /// in the AIEnemyType enum.
    /// </summary>
    void SetAIEnemyTypesShuffleBagValues(List<int> newAIEnemyTypesShuffleBagValue);

    /// <summary>
    /// Gets all the shuffle bag values. Each value is an index 
    /// in the AIEnemyType enum.
    /// </summary>
    List<int> GetAIEnemyTypesShuffleBagValues();

    /// <summary>
    /// Gets a random AIEnemyType index from the shuffle bag.
    /// </summary>
    int GetRandomAIEnemyIndex();

    /// <summary>
    /// Sets the X offset to spawn the enemies at. 
    /// </summary>
    void SetOffsetX(int x);

    /// <summary>
    /// Gets the X offset to spawn the enemies at.
    /// </summary>
    int GetOffsetX();

    /// <summary>
    /// Sets the Y offset to spawn the enemies at.
    /// </summary>
    void SetOffsetY(int y);

    /// <summary>
    /// Gets the Y offset to spawn the enemies at.
    /// </summary>
    int GetOffsetY();

    void SetAIEnemyDirections(List<int> newAIEnemyDirections);
    List<int> GetAIEnemyDirections();
}
public interface IBattleBarrier
{
	void SetIsOpen(bool newValue);
	bool GetIsOpen();
}

/// <summary>
/// An interface for managing Block Spawners.
/// </summary>
public interface IBlockSpawner
{
    /// <summary> 
    /// Sets the list of possible blocks. Each value is an index 
    /// in the World.BlockType enum.
    /// </summary>
    void SetPossibleBlockTypes(List<int> newPossibleBlockTypes);

    /// <summary>
    /// Gets all the available blocks.
    /// </summary>
    List<int> GetPossibleBlockTypes();

    /// <summary>
    /// Sets the list of values for the shuffle bag. Each value is an index 
    /// in the World.BlockType enum.
    /// </summary>
    void SetBlockTypesShuffleBagValues(List<int> newBlockTypesShuffleBagValue);

    /// <summary>
    /// Gets all the shuffle bag values. Each value is an index 
    /// in the World.BlockType enum.
    /// </summary>
    List<int> GetBlockTypesShuffleBagValues();

    /// <summary>
    /// Gets a random BlockType from the shuffle bag.
    /// </summary>
    int GetRandomBlockType();

    /// <summary>
    /// Sets the X offset to spawn the blocks at. 
    /// </summary>
    void SetOffsetX(int x);

    /// <summary>
    /// Gets the X offset to spawn the blocks at.
    /// </summary>
    int GetOffsetX();

    /// <summary>
    /// Sets the Y offset to spawn the blocks at.
    /// </summary>
    void SetOffsetY(int y);

    /// <summary>
    /// Gets the Y offset to spawn the blocks at.
    /// </summary>
    int GetOffsetY();
}
public interface IFAMEvolverator
{
	World.BlockType GetBlockTypeOfFamiliarBeingEvolved();
	long GetTimeLeftInTicks();
	long GetTimeLeftInTicks(long currentTicks, long evolveTotalDurationInTicks);
	bool HasEvolvingFinished();
	bool StartEvolvingFamiliar(long currentTicks, World.BlockType newFamiliarType, InventoryIFamiliar inventoryItemBase);
	void SkipCraftTime(long currentTicks);
	bool TakeEvolvedFamiliar(long currentTicks, long evolveTotalDurationInTicks, out World.BlockType completedFamiliar, out InventoryIFamiliar familiarData);
	InventoryItemBase GetInventoryData();
}
public interface IFAMFoodMachine
{
	World.BlockType GetBlockTypeOfItemBeingCrafted();
	long GetTimeLeftInTicks(long currentTicks, long craftingTotalDurationInTicks);
	long GetTimeLeftInTicks();
	bool HasCraftingFinished();
	bool StartCraftingItem(long currentTicks, World.BlockType itemType);
	void SkipCraftTime(long currentTicks);
	bool TakeItemFromFFM(long currentTicks, long craftingTotalDurationInTicks, out World.BlockType completeItem);
}
public interface IFrequencyItem 
{
	int GetMaxFrequency();
	int GetMinFrequency();
	void SetFrequency (int newValue);
	int GetFrequency();
}

public interface IGiftBox
{
	bool GetIsSomethingIn();
	PlayerData.InventoryKey GetItemInventoryKey();
	void AddItemToGiftBox(PlayerData.InventoryKey itemIk, int amount, InventoryItemBase inventoryItemBase);
	void RemoveItemFromGiftBox();
	void SetTakeAmount(int takeAmount);
	int GetTakeAmount();
	void AdjustAmountInGiftBox(int newAmount);
	int GetItemAmount();

	InventoryItemBase GetInventoryData();
}
public interface IQuestNPC
{
	void SetQuestLineType(string questID);
	string GetQuestLineType();
	void SetQuestNPCVisualLookType(int newValue);
	int GetQuestNPCVisualLookType();
}
public interface IRule 
{
	void SetIsDoubleJumpAllowed(bool newValue);
	bool GetIsDoubleJumpAllowed();
	void SetIsLongJumpAllowed(bool newValue);
	bool GetIsLongJumpAllowed();
	void SetIsParachuteAllowed(bool newValue);
	bool GetIsParachuteAllowed();
	void SetIsRocketAllowed(bool newValue);
	bool GetIsRocketAllowed();
	void SetIsContinuousJumpingAllowed(bool newValue);
	bool GetIsContinuousJumpingAllowed();

	bool IsJumpModeAllowed (PlayerJumpMode playerJumpMode);
	bool AreRulesChanged(IRule originalRules);
}

public interface ITrophy
{
	void SetInfo(InventoryItemBase inventoryTrophy);
	string GetWorldName();
	string GetWinnerName();
	long GetAwardedTicks();
	int GetYear();
	int GetWeek();
	string GetFormattedTime();
}

public interface InventoryIFamiliar
{
	void SetName(string name);
	string GetName();
	void SetNameIsChanged();
	bool GetIsNameChanged();

	void SetDateOfBirthTicks(long dateOfBirthTicks);
	long GetDateOfBirthTicks();
	void SetLevel(int newLevel);
	void IncreaseLevel();
	int GetLevel();
	void ClearFoodEaten();
	int GetFoodEatenThisLevel();
	void Feed(int amount = 1);
}
public interface InventoryIWotwTrophy
{
	void SetInfo(string worldname, string playername, long awardedtimeinticks);
	void SetInfo(ITrophy trophyBlock);
	WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success);
	bool CopyFromWorldItemBase(WorldItemBase itemToConvert);
	string GetWorldName();
	string GetWinnerName();
	long GetAwardedTicks();
	int GetYear();
	int GetWeek();
	string GetFormattedTime();
}
public enum LimitedOfferDataKeys: byte
{
	LimitedOfferTypeKey,
	LimitedOfferStatusKey,
	ReminderTimeKey,
	EndTimeKey,
	ENDVALUE
}

/// <summary>
/// The possible statuses a Limited Offer can be in
/// </summary>
public enum LimitedOfferStatus
{
	Unknown,
	Available,
	Expired,
	Bought
}

/// <summary>
/// The types of Limited Offer that exist
/// </summary>
public enum LimitedOfferType
{
	Unknown,
	StarterPack
}
public enum MiniGameActionResult
{
	Unknown,
	Cancelled,
	SuccessfulAction,
	InvalidAction,
	OutOfTime,
	Complete
}

/// <summary>
/// The different types of Mini Games that exist
/// </summary>
public enum MiniGameType
{
	Unknown,
	Archaeology
}
/// <summary>
/// All types of costumes the player has
/// </summary>
public enum PlayerCostumeType
{
    None,
    Werewolf
}

/// <summary>
/// Available visual types for the Quest NPC 
/// </summary>
public enum QuestNPCVisualType
{
	Leprechaun,
	EasterBunny,
	Summer,
	Igor,

	END_OF_THE_ENUM
}

/// <summary>
/// The rarity types of any shards found in the world
/// </summary>
public enum ShardRarity
{
    Common,
    Uncommon, 
    Rare,
    UltraRare,
    Legendary
}

/// <summary>
/// The type of amount of time needed to reach The Top List 
/// </summary>
public enum TopListType
{
	SevenDays,
	Month,
	AllTime
}

/// <summary>
/// All data keys used to work with World Random Event data
/// </summary>
public enum WorldRandomEventDataKeys : byte
{
	EventTypeKey,
	NextStartTimeKey,
	CurrentlyRunningKey,
	ENDVALUE
};

/// <summary>
/// The types of all possible Random Events that can run
/// </summary>
public enum WorldRandomEventType
{
	Unknown,
	None,
	StPatricks,
	EasterEggHunt,
	Summer,
	HalloweenSpirits,
	HalloweenTower,
	ThanksGiving,
    FindependenceDay,
	XmasSnowflakes
}

/// <summary>
/// Different types of tags that a world can have 
/// </summary>
public enum WorldTag
{
    None,
    Trading,
    Platformer,
    Farming,
    Hangout,
    Informative,
    Story,
    PixelArt,
    Breaking,
    UnderConstruction,
	PvP
}

/// <summary>
/// Different types of worlds
/// </summary>
public enum WorldType
{
	Default,
	Tutorial,
	DailyBonus,
	Igor,
	HalloweenTower,
	NetherWorld,
	LeprechaunCave,
	SummerQuest,
	DailyQuest
}
