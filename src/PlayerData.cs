/*
 * Holds the local player's state on the client and converts it to and from a BSON document. That
 * state covers gems, a packed-key inventory with seen flags and per-item data, worn hot spots, VIP
 * and bonus times, statistics, experience, expressions, quests and offers. Loading goes through
 * the byte-array constructor into InitFromBBSONBinary, which sets a field only when its key is
 * present and otherwise keeps the field initializer; GetAsBSONBinary writes fields back under the
 * same keys. Inventory maps a packed int (item type in the top byte, block type in the low 24
 * bits) to a short amount, converted by the nested InventoryKey struct and stored as a flat
 * six-bytes-per-entry blob. Gem, VIP and inventory changes raise static events shared by every
 * PlayerData instance, some changes also send OutgoingMessages, and nested InstructionEventState
 * and AchievementState read and write their own keys in the same BSON object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Kernys.Bson;
using CodeStage.AntiCheat.ObscuredTypes;

/// Player data accessible by all the client scripts. This class is supposed to represent the in-memory cache of the data
/// stored in the cloud. An instance of this class is stored here:
/// StaticPlayer.playerData.
public class PlayerData {
    /// <summary>
    /// Builds a fresh record with an empty inventory while every other field keeps its initializer;
    /// inventorySeenItems stays null until CheckifNewItemInInventory creates it for the first new
    /// item. Both next-claim bonus times take the value JalvovikTime.Get returns, and the extra
    /// ad-based bonus starts as already claimed.
    /// </summary>
    public PlayerData() {
        inventory = new Dictionary<int, short>();

        DateTime now = JalvovikTime.Get();
        DateTime midnightToday = JalvovikTime.Get();
        nextNormalDailyBonusClaimTime = midnightToday;
        nextVIPDailyBonusClaimTime = midnightToday;
        hasClaimedAdditionalAdBasedDailyBonus = true;
    }

    /// <summary>
    /// Initializes a new instance of the PlayerData class from BSON.
    /// </summary>
    public PlayerData(byte[] bsonByteArray) {
        // Field initializers, including statisticsList, expressionList, instructionState and
        // achievementState, have already run here, so the loader can size-check and copy into
        // them. A null array gives an empty inventory and default fields.
        if (bsonByteArray != null) {
            this.InitFromBBSONBinary(bsonByteArray);
        } else {
            inventory = new Dictionary<int, short>();
        }
    }

    //Returns only active days. 0 if player's VIP has expired
    public int GetActiveVIPDays() {
        // Mathf.RoundToInt rounds halves to the even number, so 2.6 days left gives 3, 2.5 gives 2
        // and -0.4 gives 0; any negative result from an expired end time is clamped to 0.
        int days = Mathf.RoundToInt((float)(this.vipEndTime - JalvovikTime.Get()).TotalDays);
        return (days < 0 ? 0 : days);
    }

    /// <summary>
    /// The setter swaps the whole list reference, so code still holding the old list stops seeing
    /// the player's favorites, and it accepts null.
    /// </summary>
    public System.Collections.Generic.List<string> FavoriteWorldList {
        get { return favoriteWorldList; }
        set { favoriteWorldList = value; }
    }

    /// <summary>
    /// ObscuredInt converts implicitly to and from int, which is how the +=, -= and comparisons
    /// below work on it; storage and events cast it to int.
    /// </summary>
    public ObscuredInt gems = 0;

    public CameraZoomLevel cameraZoomLevel = CameraZoomLevel.Normal;

    public bool isPlayerBanned;
    public DateTime accountAge = DateTime.MinValue;
    public DateTime vipEndTime = DateTime.MinValue;
    public string playerId = string.Empty;
    public DateTime timeWhenPlayerCanDoNextHit = DateTime.MinValue;
    public DateTime timeWhenPlayerCanDoNextPlaceBlock = DateTime.MinValue;
    public DateTime lastDailyBonusGiveAwayClaimTime = DateTime.MinValue;
    public DateTime nextDailyBonusGiveAwayClaimTime = DateTime.MinValue;
    public DateTime lastNormalDailyBonusClaimTime = DateTime.MinValue;
    public DateTime nextNormalDailyBonusClaimTime = DateTime.MinValue;
    public DateTime lastVIPDailyBonusClaimTime = DateTime.MinValue;
    public DateTime nextVIPDailyBonusClaimTime = DateTime.MinValue;
    public Gender gender;
    /// <summary>
    /// One slot per StatisticsKey including LAST_VALUE, so seven zeros at start. The loader copies
    /// stored values into this fixed length rather than replacing the list, so a longer stored list
    /// is cut and a shorter one leaves later slots at zero.
    /// </summary>
    public List<int> statisticsList = new List<int>(new int[(int)PlayerData.StatisticsKey.LAST_VALUE + 1]);
    public DateTime lastShopAdWatchTime = DateTime.MinValue;
    public bool hasClaimedAdditionalAdBasedDailyBonus;
    public bool isReadyToWatchDailyBonusAd;
    public short countryCode = 999;
    public DateTime banEndDate = DateTime.MinValue;
    public string banUniversalReason = string.Empty;
    public string banState = string.Empty;
    public int nameChangeCounter = 0;
    /// <summary>
    /// Same default that LoadSkinColorFromBSON returns when the skin key is absent.
    /// </summary>
    public int skinColorIndex = 7;
    public string reasonForWarning = string.Empty;
    public int defaultFaceAnimationIndex = 0;
    public bool isInBonusWorld = false;
    /// <summary>
    /// The four admin preference flags are private and change only through setters that ignore
    /// calls while the status is not Admin.
    /// </summary>
    bool adminWantsToBeSummoned = true;
    public bool showLocation = true;
    public bool showOnlineStatus = true;
    public AdminStatus playerAdminStatus = AdminStatus.AdminStatus_None;
    bool adminWantsToGoThroughDoors;
    bool adminWantsToEditWorld;
    bool adminWantsToGoGhostMode = false;

    private System.Collections.Generic.List<string> favoriteWorldList = new System.Collections.Generic.List<string>();

    /// <summary>
    /// Packed InventoryKey int to stack amount; each key takes one slot whatever its amount, so
    /// Count is compared with inventorySlots for free space.
    /// </summary>
    private Dictionary<int, short> inventory;
    /// <summary>
    /// Same packed keys, valued 0 while the item is tagged new and 1 once seen. Entries are never
    /// removed when an item leaves the inventory, so a key keeps its seen state if it is added
    /// again later.
    /// </summary>
    private Dictionary<int, short> inventorySeenItems;
    /// <summary>
    /// Extra per-item objects keyed like inventory; ActualItemRemove drops an entry when its stack
    /// reaches zero.
    /// </summary>
    private Dictionary<int, InventoryItemBase> inventoryData = new Dictionary<int, InventoryItemBase>();

    public int currentNewsVersion;
    public int lastReadNewsVersion;

    public TutorialState tutorialState;

    /// <summary>
    /// Indexed by the AnimationHotSpots value cast to int, 35 entries; SetHotSpotsViaIntList and
    /// the stored spots list rely on that length.
    /// </summary>
    public World.BlockType[] hotSpotsBlockTypes = new World.BlockType[] {

        World.BlockType.None, // 0
        World.BlockType.BasicFace, // 1
        World.BlockType.BasicEyebrows, // 2
        World.BlockType.BasicEyeballs, // 3
        World.BlockType.None, // 4
        World.BlockType.BasicMouth, // 5
        World.BlockType.BasicTorso, // 6
        World.BlockType.BasicTopArm, // 7
        World.BlockType.BasicBottomArm, // 8
        World.BlockType.BasicLegs, // 9
        World.BlockType.None, // 10
        World.BlockType.None, // 11
        World.BlockType.None, // 12
        World.BlockType.None, // 13
        World.BlockType.None, // 14
        World.BlockType.None, // 15
        World.BlockType.None, // 16
        World.BlockType.None, // 17
        World.BlockType.None, // 18
        World.BlockType.None, // 19
        World.BlockType.None, // 20
        World.BlockType.Underwear, // 21
        World.BlockType.None, // 22
        World.BlockType.None, // 23
        World.BlockType.None, // 24
        World.BlockType.None, // 25
        World.BlockType.None, // 26
        World.BlockType.None, // 27
        World.BlockType.None, // 28
        World.BlockType.None, // 29
        World.BlockType.None, // 30
        World.BlockType.BasicEyelashes, // 31
        World.BlockType.Underwear, // 32
        World.BlockType.None, // 33
        World.BlockType.None  // 34
    };

    // Default clothes construction
    public static readonly World.BlockType[] defaultMaleHotSpotsBlockTypes = new World.BlockType[] {

        World.BlockType.None, // 0
        World.BlockType.BasicFace, // 1
        World.BlockType.BasicEyebrows, // 2
        World.BlockType.BasicEyeballs, // 3
        World.BlockType.None, // 4
        World.BlockType.BasicMouth, // 5
        World.BlockType.BasicTorso, // 6
        World.BlockType.BasicTopArm, // 7
        World.BlockType.BasicBottomArm, // 8
        World.BlockType.BasicLegs, // 9
        World.BlockType.None, // 10
        World.BlockType.None, // 11
        World.BlockType.None, // 12
        World.BlockType.None, // 13
        World.BlockType.None, // 14
        World.BlockType.None, // 15
        World.BlockType.None, // 16
        World.BlockType.None, // 17
        World.BlockType.None, // 18
        World.BlockType.None, // 19
        World.BlockType.None, // 20
        World.BlockType.Underwear, // 21
        World.BlockType.None, // 22
        World.BlockType.None, // 23
        World.BlockType.None, // 24
        World.BlockType.None, // 25
        World.BlockType.None, // 26
        World.BlockType.None, // 27
        World.BlockType.None, // 28
        World.BlockType.None, // 29
        World.BlockType.None, // 30
        World.BlockType.BasicEyelashes, // 31
        World.BlockType.Underwear, // 32
        World.BlockType.None, // 33
        World.BlockType.None  // 34
    };

    /// <summary>
    /// Same length and index scheme as the male table; GetAnimationHotSpotDefaultBlockType picks
    /// this one for every gender other than Male. As shown both tables hold the same entries, so a
    /// gender-specific default needs an edit in one of them.
    /// </summary>
    public static readonly World.BlockType[] defaultFemaleHotSpotsBlockTypes = new World.BlockType[] {

        World.BlockType.None, // 0
        World.BlockType.BasicFace, // 1
        World.BlockType.BasicEyebrows, // 2
        World.BlockType.BasicEyeballs, // 3
        World.BlockType.None, // 4
        World.BlockType.BasicMouth, // 5
        World.BlockType.BasicTorso, // 6
        World.BlockType.BasicTopArm, // 7
        World.BlockType.BasicBottomArm, // 8
        World.BlockType.BasicLegs, // 9
        World.BlockType.None, // 10
        World.BlockType.None, // 11
        World.BlockType.None, // 12
        World.BlockType.None, // 13
        World.BlockType.None, // 14
        World.BlockType.None, // 15
        World.BlockType.None, // 16
        World.BlockType.None, // 17
        World.BlockType.None, // 18
        World.BlockType.None, // 19
        World.BlockType.None, // 20
        World.BlockType.Underwear, // 21
        World.BlockType.None, // 22
        World.BlockType.None, // 23
        World.BlockType.None, // 24
        World.BlockType.None, // 25
        World.BlockType.None, // 26
        World.BlockType.None, // 27
        World.BlockType.None, // 28
        World.BlockType.None, // 29
        World.BlockType.None, // 30
        World.BlockType.BasicEyelashes, // 31
        World.BlockType.Underwear, // 32
        World.BlockType.None, // 33
        World.BlockType.None  // 34
    };

    /// <summary>
    /// Looks up by the hot spot's int value, so a value past the 35-entry tables throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static World.BlockType GetAnimationHotSpotDefaultBlockType(AnimationHotSpots hotSpot, Gender gender) {
        if (gender == Gender.Male) {
            return defaultMaleHotSpotsBlockTypes[(int)hotSpot];
        } else {
            return defaultFemaleHotSpotsBlockTypes[(int)hotSpot];
        }
    }

    // Shold only be called once right after a new charactes has been created
    public void FinalizeGenderSelectionBeforeTutorialStarts() {
        // Resets the inventory to the configured starter items first, then overwrites six clothing
        // hot spots with that gender's jumpsuit pieces; any gender other than Female takes the
        // male branch.
        AddNewPlayerInventoryItems();
        if (gender == Gender.Female) {
            SetPlayerHotSpot((int)AnimationHotSpots.Hat, World.BlockType.HatJumpsuitFemale);
            SetPlayerHotSpot((int)AnimationHotSpots.TorsoFront, World.BlockType.JumpsuitFemale);
            SetPlayerHotSpot((int)AnimationHotSpots.TorsoBack, World.BlockType.JumpsuitFemale);
            SetPlayerHotSpot((int)AnimationHotSpots.Pants, World.BlockType.JumpsuitFemale);
            SetPlayerHotSpot((int)AnimationHotSpots.ArmTopRight, World.BlockType.JumpsuitFemale);
            SetPlayerHotSpot((int)AnimationHotSpots.ArmTopLeft, World.BlockType.JumpsuitFemale);
        } else {
            SetPlayerHotSpot((int)AnimationHotSpots.Hat, World.BlockType.HatJumpsuitMale);
            SetPlayerHotSpot((int)AnimationHotSpots.TorsoFront, World.BlockType.JumpsuitMale);
            SetPlayerHotSpot((int)AnimationHotSpots.TorsoBack, World.BlockType.JumpsuitMale);
            SetPlayerHotSpot((int)AnimationHotSpots.Pants, World.BlockType.JumpsuitMale);
            SetPlayerHotSpot((int)AnimationHotSpots.ArmTopRight, World.BlockType.JumpsuitMale);
            SetPlayerHotSpot((int)AnimationHotSpots.ArmTopLeft, World.BlockType.JumpsuitMale);
        }
    }

    /// <summary>
    /// Works from the sorted key array rather than the dictionary, since removing keys while
    /// enumerating the dictionary would throw InvalidOperationException. Removing 666 of each key
    /// takes any stack of up to that amount to zero or less, so ActualItemRemove deletes it with
    /// its item data before the starter list for the gender is added.
    /// </summary>
    void AddNewPlayerInventoryItems() {
        // Clear inventory before adding
        var invItemsAsOrdered = GetInventoryAsOrderedByInventoryItemType();
        if (invItemsAsOrdered != null) {
            for (int i = 0; i < invItemsAsOrdered.Length; i++) {
                RemoveItemsFromInventory(invItemsAsOrdered[i], 666); // Just a big number
            }
        }
        // Add new items
        ConfigData.NewPlayerInventoryItem[] items = ConfigData.GetNewPlayerInventoryItems(gender);
        for (int i = 0; i < items.Length; i++) {
            // Goes through the amount overload, which ignores amounts below 1, adds to a stack
            // already held and fires the added event for a key not yet held.
            AddItemToInventory(new InventoryKey(items[i].blockType, items[i].inventoryItemType), items[i].amount);
        }
    }

    public TutorialState GetTutorialState() {
        return tutorialState;
    }

    /// <summary>
    /// Updates the local field first and then sends the new state with OutgoingMessages; nothing
    /// here rolls the field back.
    /// </summary>
    public void ChangeTutorialState(TutorialState newTutorialState) {
        tutorialState = newTutorialState;
        OutgoingMessages.SendTutorialStateMessage(tutorialState);
    }

    /// <summary>
    /// Damage accumulates only within a window: if healTime has passed, health first refills to
    /// ConfigData.playerHitPoints, and each hit moves healTime to playerHealthReviveTime seconds
    /// after the JalvovikTime.Get value. With 100 hit points, two hits of 40 inside the window
    /// leave 20, while a hit of 40 after the window refills first and leaves 60. Returns true once
    /// health is 0 or below.
    /// </summary>
    public bool HitPlayer(int hitForce) {
        if (healTime <= JalvovikTime.Get()) {
            ResetHealth();
        }
        health -= hitForce;
        healTime = JalvovikTime.Get().AddSeconds(ConfigData.playerHealthReviveTime);

        if (health <= 0) {
            return true;
        }
        return false;
    }

    public void RevivePlayer() {
        this.ResetHealth();
    }

    /// <summary>
    /// Setting healTime to DateTime.MinValue makes the next HitPlayer treat the window as expired
    /// and refill, which changes nothing since health is already full.
    /// </summary>
    public void ResetHealth() {
        health = ConfigData.playerHitPoints;
        healTime = DateTime.MinValue;
    }

    /// <summary>
    /// These instance methods attach to static events, so a listener stays registered across
    /// PlayerData instances until the matching Remove call.
    /// </summary>
    public void AddListenerForVIPAmountChanged(VIPAmountChangedDelegate add) {
        vipAmountChangedNew += add;
    }
    public void RemoveListenerFromVIPAmountChanged(VIPAmountChangedDelegate remove) {
        vipAmountChangedNew -= remove;
    }
    /// <summary>
    /// Passes playerId to listeners; IncreaseVipTime calls this after changing vipEndTime.
    /// </summary>
    public void CallVIPAmountChanged() {
        if (vipAmountChangedNew != null) {
            vipAmountChangedNew(this.playerId);
        }
    }

    /// <summary>
    /// Static and null until a listener subscribes; each Call method checks for null first, because
    /// invoking a null delegate throws NullReferenceException.
    /// </summary>
    private static event GemAmountChangedDelegate gemAmountChangedNew = null;
    private static event VIPAmountChangedDelegate vipAmountChangedNew = null;
    private static event InventoryItemAddedOrRemoved inventoryItemAddedOrRemoved = null;
    private static event InventoryItemAmountChanged inventoryItemAmountChanged = null;
    private static event InventoryINewItemSeen inventoryNewItemSeen = null;
    private static event InventoryNewItemHasSeen inventoryItemHasSeen = null;

    public void AddListenerForGemAmountChanged(GemAmountChangedDelegate add) {
        gemAmountChangedNew += add;
    }
    public void RemoveListenerFromGemAmountChanged(GemAmountChangedDelegate remove) {
        gemAmountChangedNew -= remove;
    }
    /// <summary>
    /// Listeners get the balance after the change, not the difference.
    /// </summary>
    void CallGemAmountChanged() {
        if (gemAmountChangedNew != null) {
            gemAmountChangedNew((int)this.gems);
        }
    }

    public void AddListenerForInventoryItemAddedOrRemoved(InventoryItemAddedOrRemoved add) {
        inventoryItemAddedOrRemoved += add;
    }
    public void RemoveListenerFromInventoryItemAddedOrRemoved(InventoryItemAddedOrRemoved remove) {
        inventoryItemAddedOrRemoved -= remove;
    }
    /// <summary>
    /// Raised when a key appears in or disappears from the inventory, as opposed to a change in an
    /// existing stack's amount.
    /// </summary>
    void CallInventoryItemAddedOrRemoved(InventoryKey ik) {
        if (inventoryItemAddedOrRemoved != null) {
            inventoryItemAddedOrRemoved(ik);
        }
    }

    public void AddListenerForInventoryItemAmountChanged(InventoryItemAmountChanged add) {
        inventoryItemAmountChanged += add;
    }
    public void RemoveListenerFromInventoryItemAmountChanged(InventoryItemAmountChanged remove) {
        inventoryItemAmountChanged -= remove;
    }
    /// <summary>
    /// newAmount is the stack after the change and difference is positive for adds and negative for
    /// partial removes; a remove that empties the stack raises the added-or-removed event instead.
    /// </summary>
    void CallInventoryItemAmountChanged(InventoryKey ik, short newAmount, int difference) {
        if (inventoryItemAmountChanged != null) {
            inventoryItemAmountChanged(ik, newAmount, difference);
        }
    }

    /// <summary>
    /// inventoryNewItemSeen is raised only through CallNewItemSeen, while inventoryItemHasSeen is
    /// raised by MarkItemAsSeen when a key's flag turns from new to seen.
    /// </summary>
    public void AddListenerNewItemSeen(InventoryINewItemSeen cb_itemSeen) {
        inventoryNewItemSeen += cb_itemSeen;
    }
    public void AddListenerNewItemHasSeen(InventoryNewItemHasSeen cb_hasItemSeen) {
        inventoryItemHasSeen += cb_hasItemSeen;
    }
    public void RemoveListenerNewItemHasSeen(InventoryNewItemHasSeen cb_hasItemSeen) {
        inventoryItemHasSeen -= cb_hasItemSeen;
    }
    public void RemoveListenerNewItemSeen(InventoryINewItemSeen cb_itemSeen) {
        inventoryNewItemSeen -= cb_itemSeen;
    }
    public void CallNewItemSeen(InventoryKey key) {
        if (inventoryNewItemSeen != null) {
            inventoryNewItemSeen(key);
        }
    }

    /// <summary>
    /// An index past the list is ignored without error, whereas GetStatistic throws for it.
    /// </summary>
    public void AddStatistics(StatisticsKey key, int amount) {
        int index = (int)key;
        if (index < statisticsList.Count) {
            statisticsList[index] += amount;
        }
    }

    /// <summary>
    /// Overwrites rather than adds, with the same bound check as AddStatistics.
    /// </summary>
    public void SetStatistics(StatisticsKey key, int amount) {
        int index = (int)key;
        if (index < statisticsList.Count) {
            statisticsList[index] = amount;
        }
    }

    /// <summary>
    /// Starts at 1 and is recomputed from experienceAmount through ConfigData.GetExperienceLevel on
    /// load and in GiveExperience, so only the amount is stored.
    /// </summary>
    public int experienceLevel = 1;
    public int experienceAmount = 0;

    /// <summary>
    /// An instance field, unlike the static events, so its subscribers go away when the PlayerData
    /// object is replaced.
    /// </summary>
    public System.Action<int> OnExperienceLevelChange;

    /// <summary>
    /// Does nothing once the level is above experienceMaxLevel. Otherwise the amount is capped at
    /// the total for the max level and the level is recomputed from it. Only a rise fires
    /// OnExperienceLevelChange and the level-up effects; a level that stays the same or drops
    /// raises nothing.
    /// </summary>
    public void GiveExperience(int amount) {
        if (experienceLevel <= ConfigData.experienceMaxLevel) {
            experienceAmount += amount;

            if (experienceAmount > ConfigData.GetTotalExperienceAmountToLevel(ConfigData.experienceMaxLevel)) {
                experienceAmount = ConfigData.GetTotalExperienceAmountToLevel(ConfigData.experienceMaxLevel);
            }

            int oldLevel = experienceLevel;
            experienceLevel = ConfigData.GetExperienceLevel(experienceAmount);
            if (experienceLevel > oldLevel) {
                if (this.OnExperienceLevelChange != null) {
                    OnExperienceLevelChange(experienceLevel);
                }
                if (experienceLevel <= ConfigData.experienceMaxLevel) {
                    // Needs ControllerHelper.worldController and its player to be set whenever a
                    // level rise happens.
                    ControllerHelper.worldController.player.DoLevelUpEffects(experienceLevel);
                }
            }
        }
    }

    public int GetPlayerExperienceAmount() {
        return experienceAmount;
    }
    public int GetPlayerExperienceLevel() {
        return experienceLevel;
    }

    // I realize this is dirty and relies on a feature of .NET and that byte[] need to be able of holding shorts

    private const int intSize = 4;
    private const int shortSize = 2;
    /// <summary>
    /// Writes each entry as the four-byte packed key followed by the two-byte amount in
    /// BitConverter's host byte order, so three items make 18 bytes. A null or empty inventory
    /// yields the one-byte array {1}, which InitInventoryFromBinary reads as empty because it is
    /// shorter than one six-byte entry.
    /// </summary>
    private byte[] GetInventoryAsBinary() {
        int inventoryItemSize = intSize + shortSize;  // key + (short) amount

        // special return for all empty inventories
        if (inventory == null || inventory.Count < 1) return new byte[] { (byte)1 };

        byte[] binary = new byte[inventoryItemSize * inventory.Count];
        int pos = 0;
        foreach (KeyValuePair<int, short> kvp in inventory) {
            byte[] keyAsByteArray = BitConverter.GetBytes(kvp.Key);
            byte[] valueAsByteArray = BitConverter.GetBytes(kvp.Value);
            Buffer.BlockCopy(keyAsByteArray, 0, binary, pos, intSize);
            pos += intSize;
            Buffer.BlockCopy(valueAsByteArray, 0, binary, pos, shortSize);
            pos += shortSize;
        }
        return binary;
    }

    /// <summary>
    /// Same layout and empty marker as GetInventoryAsBinary, with the short holding the seen flag,
    /// 0 for new and 1 for seen.
    /// </summary>
    private byte[] GetInventorySeenAsBinary() {
        int inventoryItemSize = intSize + shortSize;  // key + (short) amount

        // special return for all empty inventories
        if (inventorySeenItems == null || inventorySeenItems.Count < 1) return new byte[] { (byte)1 };

        byte[] binary = new byte[inventoryItemSize * inventorySeenItems.Count];
        int pos = 0;
        foreach (KeyValuePair<int, short> kvp in inventorySeenItems) {
            byte[] keyAsByteArray = BitConverter.GetBytes(kvp.Key);
            byte[] valueAsByteArray = BitConverter.GetBytes(kvp.Value);
            Buffer.BlockCopy(keyAsByteArray, 0, binary, pos, intSize);
            pos += intSize;
            Buffer.BlockCopy(valueAsByteArray, 0, binary, pos, shortSize);
            pos += shortSize;
        }
        return binary;
    }

    /// <summary>
    /// Replaces the inventory even when the input is null or shorter than six bytes, leaving it
    /// empty. Entries are read six bytes at a time and a repeated key keeps the later amount. The
    /// length is expected to be a multiple of six, because a trailing run of fewer bytes makes
    /// BitConverter throw.
    /// </summary>
    private void InitInventoryFromBinary(byte[] binary) {
        int inventoryItemSize = intSize + shortSize;  // key + (short) amount

        inventory = new Dictionary<int, short>();

        // Ignore non-existent binaries scream
        if (binary == null || binary.Length < inventoryItemSize) return;

        for (int pos = 0; pos < binary.Length; pos += inventoryItemSize) {
            inventory[BitConverter.ToInt32(binary, pos)] = BitConverter.ToInt16(binary, pos + intSize);
        }
    }

    /// <summary>
    /// Same reading rules as InitInventoryFromBinary, filling inventorySeenItems with the stored
    /// flags.
    /// </summary>
    private void InitInventorySeenFromBinary(byte[] binary) {
        int inventoryItemSize = intSize + shortSize;  // key + (short) amount

        inventorySeenItems = new Dictionary<int, short>();

        // Ignore non-existent binaries scream
        if (binary == null || binary.Length < inventoryItemSize) return;

        for (int pos = 0; pos < binary.Length; pos += inventoryItemSize) {
            inventorySeenItems[BitConverter.ToInt32(binary, pos)] = BitConverter.ToInt16(binary, pos + intSize);
        }
    }

    /// <summary>
    /// Used when a record has no seen list: it reads the inventory blob and marks every held key
    /// seen with 1, so nothing in such a record shows as new. The stored amounts are skipped.
    /// </summary>
    private void InitInventorySeenItemsFromBinary(byte[] binary) { //Without amount
        int inventoryItemSize = intSize + shortSize;  // key + (short) amount

        inventorySeenItems = new Dictionary<int, short>();

        // Ignore non-existent binaries scream
        if (binary == null || binary.Length < inventoryItemSize) return;

        for (int pos = 0; pos < binary.Length; pos += inventoryItemSize) {
            inventorySeenItems[BitConverter.ToInt32(binary, pos)] = 1;
        }
    }

    public short GetCurrentSlotsCount() {
        return inventorySlots;
    }
    public void UpdateSlotsCountTo(short newSlotsCount) {
        inventorySlots = newSlotsCount;
    }
    /// <summary>
    /// Each distinct key takes one slot, so 30 slots with 12 different items leave 18; the result
    /// is negative if more keys are held than there are slots.
    /// </summary>
    public short GetCurrentFreeSlotsCount() {
        return (short)(inventorySlots - inventory.Count);
    }
    /// <summary>
    /// Same value as GetCurrentSlotsCount, widened to int.
    /// </summary>
    public int GetInventorySize() {
        return inventorySlots;
    }

    /// <summary>
    /// Admin picks skip the map-point check; for others ConfigData decides from the world, the
    /// collectable's map point, VIP status and this data. A permitted gem always returns All
    /// because gems add to the balance, not to inventory slots; other collectables go through the
    /// key overload with their amount.
    /// </summary>
    public PickUpResult CanPlayerPick(CollectableData cd, bool isAdminPick = false) {
        if (!isAdminPick && !ConfigData.CanPlayerPickCollectableFromMapPoint(
            ControllerHelper.worldController.world,
            PositionConversions.ConvertCollectablePosToMapPoint(cd.posX, cd.posY),
            IsPlayerCurrentlyVIP(),
            this)) {
            return PickUpResult.NotAllowed;
        }
        if (cd.isGem) {
            return PickUpResult.All;
        } else {
            return CanPlayerPick(new InventoryKey(cd.blockType, cd.inventoryItemType), cd.amount, isAdminPick);
        }
    }

    /// <summary>
    /// Does not pass isAdminPick, so the CanPlayerHaveInInventory rule always applies to this
    /// one-item check.
    /// </summary>
    public PickUpResult CanPlayerPick(InventoryKey ik) {
        return CanPlayerPick(ik, 1);
    }

    /// <summary>
    /// Checks run in order: the item must be allowed unless an admin picks, then an amount below 1
    /// or a None block reports NoSpace, then stack room is checked. If maxItemsPerSlot were 200,
    /// holding 198 and picking 2 gives All, picking 5 gives Partial and holding 200 gives
    /// StackFull. For a key not yet held the result is All, or Partial above 200, while a slot is
    /// free, and NoSpace when every slot is taken.
    /// </summary>
    public PickUpResult CanPlayerPick(InventoryKey ik, short pickAmount, bool isAdminPick = false) {
        // Some special blocks might not be placed by players.
        if (!isAdminPick && !ConfigData.CanPlayerHaveInInventory(ik.blockType)) {
            return PickUpResult.NotAllowed;
        }

        // This condition should not come true, really
        // though we might wanna count when the empty space or air block is picked again and again?
        if (pickAmount < 1 || ik.blockType == World.BlockType.None) {
            return PickUpResult.NoSpace;
        }

        if (IsItemAvailable(ik)) {
            int currAmount = GetCount(ik);
            if (currAmount >= ConfigData.maxItemsPerSlot) {
                return PickUpResult.StackFull;
            }
            if (currAmount + pickAmount <= ConfigData.maxItemsPerSlot) {
                return PickUpResult.All;
            }
            return PickUpResult.Partial;
        } else {
            if (inventory.Count < inventorySlots) {
                if (pickAmount > ConfigData.maxItemsPerSlot) {
                    return PickUpResult.Partial;
                } else {
                    return PickUpResult.All;
                }
            } else {
                return PickUpResult.NoSpace;
            }
        }
    }

    /// <summary>
    /// Same rules as CanPlayerPick without an amount or admin override, returning the room left
    /// instead. That is maxItemsPerSlot minus the held amount for a held key, a full stack for a
    /// new key while a slot is free, and 0 otherwise.
    /// </summary>
    public short HowMuchCanPlayerPick(InventoryKey ik) {
        short leftToPick = 0;

        // Some special blocks might not be placed by players.
        if (!ConfigData.CanPlayerHaveInInventory(ik.blockType)) {
            return leftToPick;
        }

        // This condition should not come true, really
        // though we might wanna count when the empty space or air block is picked again and again?
        if (ik.blockType == World.BlockType.None) {
            return leftToPick;
        }

        if (IsItemAvailable(ik)) {
            short currAmount = GetCount(ik);
            if (currAmount >= ConfigData.maxItemsPerSlot) {
                leftToPick = 0;
            } else {
                leftToPick = (short)(ConfigData.maxItemsPerSlot - currAmount);
            }
        } else {
            if (inventory.Count < inventorySlots) {
                leftToPick = ConfigData.maxItemsPerSlot;
            } else {
                leftToPick = 0;
            }
        }

        return leftToPick;
    }

    /// <summary>
    /// Only item rewards need room, and only a full pickup counts, so Partial, StackFull, NoSpace
    /// and NotAllowed all block the claim; gem, VIP and XP rewards always pass.
    /// </summary>
    public bool CanPickUpAchievementReward(AchievementState.AchievementReward reward) {
        if (reward.type == AchievementState.AchievementReward.AchievementRewardType.Item) {
            PickUpResult result = CanPlayerPick(reward.GetItemType(), (short)reward.amount);

            if (result == PickUpResult.All) {
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// A gem collectable adds its amount times the configured value of its gem type to both the
    /// balance and Gems_Collected, so 3 gems of a type worth 5 add 15 to each. Other collectables
    /// go into the inventory under their key and amount.
    /// </summary>
    public void AddFromCollectable(CollectableData collectableData) {
        if (collectableData.isGem) {
            AddGems(collectableData.amount * ConfigData.GetGemValue(collectableData.gemType));
            AddStatistics(PlayerData.StatisticsKey.Gems_Collected, collectableData.amount * ConfigData.GetGemValue(collectableData.gemType));
            return;
        }
        AddItemToInventory(collectableData.blockType, collectableData.inventoryItemType, collectableData.amount);
    }

    // For admins only
    public void RemoveCollectable(CollectableData collectableData) {
        // Reverses AddFromCollectable's gem or item change but leaves Gems_Collected as it is;
        // removing more items than held deletes the stack.
        if (collectableData.isGem) {
            RemoveGems(collectableData.amount * ConfigData.GetGemValue(collectableData.gemType));
            return;
        }
        ActualItemRemove(collectableData.blockType, collectableData.inventoryItemType, collectableData.amount);
    }

    /// <summary>
    /// Unlike AddStatistics, an index outside statisticsList throws ArgumentOutOfRangeException.
    /// </summary>
    public int GetStatistic(StatisticsKey key) {
        return statisticsList[(int)key];
    }

    /// <summary>
    /// Every overload ends in the block type, item type and amount version below; the ones without
    /// an amount use 1.
    /// </summary>
    public void AddItemToInventory(InventoryKey ik) {
        this.AddItemToInventory(ik.blockType, ik.itemType);
    }

    public void AddItemToInventory(InventoryKey ik, short addAmount) {
        this.AddItemToInventory(ik.blockType, ik.itemType, addAmount);
    }

    public void AddItemToInventory(World.BlockType blockType, InventoryItemType inventoryItemType) {
        this.AddItemToInventory(blockType, inventoryItemType, 1);
    }

    // With item data (familiars, trophies ...): an item keeps the data it already has.
    public void AddItemToInventory(InventoryKey ik, InventoryItemBase inventoryItemBase) {
        this.AddItemToInventory(ik.blockType, ik.itemType, 1, inventoryItemBase);
    }

    public void AddItemToInventory(InventoryKey ik, short addAmount, InventoryItemBase inventoryItemBase) {
        this.AddItemToInventory(ik.blockType, ik.itemType, addAmount, inventoryItemBase);
    }

    /// <summary>
    /// Attaches the data only when something is actually added and the key has no data yet, and
    /// otherwise discards the given object; the amount is then added the usual way.
    /// </summary>
    public void AddItemToInventory(World.BlockType blockType, InventoryItemType inventoryItemType, short addAmount, InventoryItemBase inventoryItemBase) {
        int invItemKeytAsInt = InventoryKey.BlockTypeAndInventoryItemTypeToInt(blockType, inventoryItemType);
        if (addAmount > 0 && inventoryItemBase != null && !inventoryData.ContainsKey(invItemKeytAsInt)) {
            inventoryData[invItemKeytAsInt] = inventoryItemBase;
        }
        this.AddItemToInventory(blockType, inventoryItemType, addAmount);
    }

    /// <summary>
    /// Returns null when the key has no data, since TryGetValue leaves the out value at its
    /// default.
    /// </summary>
    public InventoryItemBase GetInventoryData(InventoryKey ik) {
        InventoryItemBase inventoryItemBase;
        inventoryData.TryGetValue(InventoryKey.InventoryKeyToInt(ik), out inventoryItemBase);
        return inventoryItemBase;
    }

    /// <summary>
    /// A held key's stack grows by the amount with no cap here and raises the amount-changed event.
    /// A new key is first registered in the seen list as new if it was never tracked, then stored
    /// and announced through the added-or-removed event. A key tracked earlier keeps its old seen
    /// flag.
    /// </summary>
    public void AddItemToInventory(World.BlockType blockType, InventoryItemType inventoryItemType, short addAmount) {
        if (addAmount < 1) return;

        int invItemKeytAsInt = InventoryKey.BlockTypeAndInventoryItemTypeToInt(blockType, inventoryItemType);

        if (inventory.ContainsKey(invItemKeytAsInt)) {
            inventory[invItemKeytAsInt] += addAmount;

            this.CallInventoryItemAmountChanged(new InventoryKey(blockType, inventoryItemType), inventory[invItemKeytAsInt], addAmount); // supplementary events for UI to handle more specific cases
        } else {
            this.CheckifNewItemInInventory(blockType, inventoryItemType);
            //Client side "new" tag
            inventory[invItemKeytAsInt] = addAmount;

            this.CallInventoryItemAddedOrRemoved(new InventoryKey(blockType, inventoryItemType)); // supplementary events for UI to handle more specific cases
        }
    }

    /// <summary>
    /// Acts only on a tracked key still flagged 0: it sets the flag to 1, raises
    /// inventoryItemHasSeen and saves the change with OutgoingMessages.SaveItemHasSeen. An
    /// untracked key, an already seen one or a null seen list changes nothing and sends nothing.
    /// </summary>
    public void MarkItemAsSeen(InventoryKey key) {
        if (inventorySeenItems != null) {
            int idKey = InventoryKey.BlockTypeAndInventoryItemTypeToInt(key.blockType, key.itemType);
            if (inventorySeenItems.ContainsKey(idKey) && inventorySeenItems[idKey] < 1) {
                inventorySeenItems[idKey] = 1;
                if (inventoryItemHasSeen != null) {
                    inventoryItemHasSeen(key);
                }
                OutgoingMessages.SaveItemHasSeen(idKey);
            }
        }
    }

    /// <summary>
    /// Adds the key with flag 0 only when it is not tracked yet, creating the dictionary on first
    /// use; an existing entry, seen or not, stays as it is.
    /// </summary>
    public void CheckifNewItemInInventory(World.BlockType blockType, InventoryItemType itemType) {
        int invItemKeytAsInt = InventoryKey.BlockTypeAndInventoryItemTypeToInt(blockType, itemType);
        if (inventorySeenItems != null && !inventorySeenItems.ContainsKey(invItemKeytAsInt)) {
            inventorySeenItems.Add(invItemKeytAsInt, 0);
        } else if (inventorySeenItems == null) {
            inventorySeenItems = new Dictionary<int, short>();
            inventorySeenItems.Add(invItemKeytAsInt, 0);
        }
    }

    /// <summary>
    /// Returns the live dictionary, which is null until a key has been tracked.
    /// </summary>
    public Dictionary<int, short> SeenItemsList() {
        return inventorySeenItems;
    }

    /// <summary>
    /// Same behaviour as CheckifNewItemInInventory, taking the key struct instead of its two parts.
    /// </summary>
    public void CheckIfNewItemInInventoryWithIK(InventoryKey ik) {
        int invItemKeytAsInt = InventoryKey.BlockTypeAndInventoryItemTypeToInt(ik.blockType, ik.itemType);
        if (inventorySeenItems != null && !inventorySeenItems.ContainsKey(invItemKeytAsInt)) {

            inventorySeenItems.Add(invItemKeytAsInt, 0);
        } else if (inventorySeenItems == null) {
            inventorySeenItems = new Dictionary<int, short>();
            inventorySeenItems.Add(invItemKeytAsInt, 0);
        }
    }

    /// <summary>
    /// True only for a tracked key whose flag is still below 1; untracked keys and a null list
    /// count as not new.
    /// </summary>
    public bool IsItemNew(InventoryKey key) {
        if (inventorySeenItems != null) {
            int invItemKeytAsInt = InventoryKey.BlockTypeAndInventoryItemTypeToInt(key.blockType, key.itemType);
            if (inventorySeenItems.ContainsKey(invItemKeytAsInt)) {
                if (inventorySeenItems[invItemKeytAsInt] < 1) {
                    return true;
                }
            }
        }
        return false;
    }

    /// Remove amount
    public void RemoveItemsFromInventory(InventoryKey inventoryKey, short amount) {
        this.ActualItemRemove(inventoryKey.blockType, inventoryKey.itemType, amount);
    }

    /// Remove one
    public void RemoveItemFromInventory(InventoryKey inventoryKey) {
        this.RemoveItemsFromInventory(inventoryKey, 1);
    }

    public void RemoveItemFromInventory(World.BlockType blockType, InventoryItemType inventoryItemType) {
        this.ActualItemRemove(blockType, inventoryItemType, 1);
    }

    /// <summary>
    /// Ignores amounts below 1 and keys not held. A positive remainder shrinks the stack and the
    /// amount-changed event gets the negative difference; otherwise the key and its item data are
    /// removed and the added-or-removed event fires. Holding 5, removing 2 leaves 3 with difference
    /// -2, while removing 5 or 666 deletes the entry; the seen list is left unchanged.
    /// </summary>
    private void ActualItemRemove(World.BlockType blockType, InventoryItemType inventoryItemType, short amount) {
        if (amount < 1) {
            return;
        }

        int invItemKeytAsInt = InventoryKey.BlockTypeAndInventoryItemTypeToInt(blockType, inventoryItemType);

        if (this.inventory.ContainsKey(invItemKeytAsInt)) {
            var newCount = (short)(this.inventory[invItemKeytAsInt] - amount);
            if (newCount > 0) {
                this.inventory[invItemKeytAsInt] = newCount;
                this.CallInventoryItemAmountChanged(new InventoryKey(blockType, inventoryItemType), newCount, -amount); //For UI
            } else {
                this.inventory.Remove(invItemKeytAsInt);
                this.inventoryData.Remove(invItemKeytAsInt);
                this.CallInventoryItemAddedOrRemoved(new InventoryKey(blockType, inventoryItemType)); //For UI
            }
        }
    }

    /// <summary>
    /// The int amount is narrowed to short before the comparison, so a value above 32767 wraps.
    /// </summary>
    public bool HasItemAmountInInventory(World.BlockType blockType, InventoryItemType inventoryItemType, int amount) {
        return this.HasItemAmountInInventory(new InventoryKey(blockType, inventoryItemType), (short)amount);
    }

    /// <summary>
    /// A key not held fails even for an amount of 0 or less, because the count is only compared
    /// when the key exists.
    /// </summary>
    public bool HasItemAmountInInventory(InventoryKey inventoryKey, short amount) {
        World.BlockType invItemBlockType = inventoryKey.blockType;
        InventoryItemType invItemInventoryItemType = inventoryKey.itemType;

        int invItemKeytAsInt = InventoryKey.BlockTypeAndInventoryItemTypeToInt(invItemBlockType, invItemInventoryItemType);
        if (this.inventory.ContainsKey(invItemKeytAsInt)) {
            int count = this.inventory[invItemKeytAsInt];
            if (count >= amount) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns 0 for a key not held; stacks that reach zero are removed, so 0 always means absent.
    /// </summary>
    public short GetCount(InventoryKey inventoryKey) {
        int invItemKeytAsInt = InventoryKey.InventoryKeyToInt(inventoryKey);
        if (this.inventory.ContainsKey(invItemKeytAsInt)) {
            return this.inventory[invItemKeytAsInt];
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Builds a new dictionary keyed by the unpacked struct; changing it does not change the
    /// inventory.
    /// </summary>
    public Dictionary<InventoryKey, short> GetCounts() {
        Dictionary<InventoryKey, short> ret = new Dictionary<InventoryKey, short>();
        foreach (KeyValuePair<int, short> kvp in this.inventory) {
            ret[InventoryKey.IntToInventoryKey(kvp.Key)] = kvp.Value;
        }
        return ret;
    }

    /// <summary>
    /// Unpacks every key into a new list and sorts it with inventoryKeyComparer; the returned array
    /// is a snapshot, so the inventory can change while it is iterated.
    /// </summary>
    public InventoryKey[] GetInventoryAsOrderedByInventoryItemType() {
        List<InventoryKey> unorderedInvKeys = new List<InventoryKey>();
        foreach (KeyValuePair<int, short> kvp in this.inventory) {
            InventoryKey invKey = InventoryKey.IntToInventoryKey(kvp.Key);
            unorderedInvKeys.Add(invKey);
        }

        unorderedInvKeys.Sort(inventoryKeyComparer);

        return unorderedInvKeys.ToArray();
    }

    public bool IsItemAvailable(InventoryKey inventoryKey) {
        return this.IsItemAvailable(inventoryKey.blockType, inventoryKey.itemType);
    }

    public bool IsItemAvailable(World.BlockType blockType, InventoryItemType inventoryItemType) {
        return this.inventory.ContainsKey(InventoryKey.BlockTypeAndInventoryItemTypeToInt(blockType, inventoryItemType));
    }

    /// <summary>
    /// A drop must be between 1 and the held amount; a key not held has count 0, so any drop of it
    /// fails.
    /// </summary>
    public bool CanDropCollectable(CollectableData cd) {
        InventoryKey ik = new InventoryKey(cd.blockType, cd.inventoryItemType);
        return cd.amount > 0 && cd.amount <= this.GetCount(ik);
    }

    /// <summary>
    /// Same rule as CanDropCollectable: between 1 and the held amount.
    /// </summary>
    public bool CanTransfer(InventoryKey inventoryKey, short amount) {
        return amount > 0 && amount <= this.GetCount(inventoryKey);
    }

    // Belt item related code
    InventoryKey beltItem1 = new InventoryKey(World.BlockType.SoilBlock, InventoryItemType.Block);

    /// <summary>
    /// The belt holds one key, SetBeltItem and RotateBeltWithNewItem both replace it, and
    /// GetAsBSONBinary stores it as a packed int.
    /// </summary>
    public void SetBeltItem(InventoryKey ik) {
        beltItem1 = ik;
    }

    public InventoryKey GetBeltItem() {
        return this.beltItem1;
    }

    public bool SeekFromBelt(InventoryKey ik) {
        // Equals-method (based on hash) leads to madness :D
        return ik == this.beltItem1;
    }

    public void RotateBeltWithNewItem(InventoryKey ik) {
        this.beltItem1 = ik;
    }

    // server side logic should be evaluated
    public void AddGems(int addAmount) {
        // Adds without a sign or range check, so a negative amount lowers the balance, and
        // listeners are told every time.
        gems += addAmount;
        CallGemAmountChanged();
    }

    public int GetGemAmount() {
        return gems;
    }

    public bool DoesPlayerHaveEnoughFor(int checkAmount) {
        return gems >= checkAmount;
    }

    /// <summary>
    /// With 100 gems, 30 leaves 70 and returns Success, 150 returns NotEnough and 0 returns
    /// InvalidAmount; only Success changes the balance and notifies listeners.
    /// </summary>
    public UseResult UseGemsIfPossible(int useAmount) {
        if (useAmount < 1) {
            return UseResult.InvalidAmount;
        } else if (useAmount > gems) {
            return UseResult.NotEnough;
        } else {
            gems -= useAmount;
            CallGemAmountChanged();
            return UseResult.Success;
        }
    }

    /// <summary>
    /// Unlike UseGemsIfPossible it does not compare with the balance first; it is private and
    /// called from RemoveCollectable.
    /// </summary>
    private void RemoveGems(int removeAmount) {
        gems -= removeAmount;
        CallGemAmountChanged();
    }

    // Animation overriding logic
    public static bool ShouldCheckIfInventoryContainsItemForHotSpot(AnimationHotSpots animationHotSpot) {
        // Body-part hot spots and the sentinel members return false; every other hot spot, for
        // example Hat, returns true.
        switch (animationHotSpot) {
            case AnimationHotSpots.None:
            case AnimationHotSpots.Face:
            case AnimationHotSpots.Eyebrows:
            case AnimationHotSpots.Eyeballs:
            case AnimationHotSpots.PupilLeft:
            case AnimationHotSpots.Mouth:
            case AnimationHotSpots.Torso:
            case AnimationHotSpots.TopArm:
            case AnimationHotSpots.BottomArm:
            case AnimationHotSpots.Legs:
            case AnimationHotSpots.PupilRight:
            case AnimationHotSpots.Eyelashes:
            case AnimationHotSpots.END_OF_THE_ENUM:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// No bounds or ownership check; the index is the AnimationHotSpots value, and one outside the
    /// 35-entry array throws.
    /// </summary>
    public void SetPlayerHotSpot(int hotSpotIndex, World.BlockType blockType) {
        hotSpotsBlockTypes[hotSpotIndex] = blockType;
    }

    public World.BlockType GetPlayerHotSpot(int hotSpotIndex) {
        return hotSpotsBlockTypes[hotSpotIndex];
    }

    /// <summary>
    /// Scans every hot spot, so passing World.BlockType.None returns true whenever any slot is
    /// empty.
    /// </summary>
    public bool DoPlayerWearWearable(World.BlockType blockType) {
        for (int i = 0; i < hotSpotsBlockTypes.Length; i++)
        {
            if (hotSpotsBlockTypes[i] == blockType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Widens each block type to int for the list stored under the spots key.
    /// </summary>
    private List<int> GetHotSpotsAsIntList() {
        List<int> l = new List<int>(hotSpotsBlockTypes.Length);
        for (int i = 0; i < hotSpotsBlockTypes.Length; i++) {
            l.Add((int)hotSpotsBlockTypes[i]);
        }
        return l;
    }

    /// <summary>
    /// Reads the first 35 entries in order; a shorter list throws ArgumentOutOfRangeException after
    /// some slots were already overwritten, and extra entries are ignored.
    /// </summary>
    public void SetHotSpotsViaIntList(List<int> intList) {
        for (int i = 0; i < hotSpotsBlockTypes.Length; i++) {
            hotSpotsBlockTypes[i] = (World.BlockType)intList[i];
        }
    }

    /// <summary>
    /// Extends from the current end while VIP is active and from the JalvovikTime.Get value once it
    /// has lapsed. With 3 days left, adding 7 gives 10, while a lapsed end time gives exactly 7;
    /// VIP listeners are told afterwards.
    /// </summary>
    public void IncreaseVipTime(int days) {
        if (IsPlayerCurrentlyVIP())
            vipEndTime = vipEndTime.AddDays(days);
        else
            vipEndTime = JalvovikTime.Get().AddDays(days);

        CallVIPAmountChanged();
    }

    /// <summary>
    /// The comparison is inclusive, so the player still counts as VIP at the exact end time.
    /// </summary>
    public bool IsPlayerCurrentlyVIP() {
        return JalvovikTime.Get() <= this.vipEndTime;
    }

    /// <summary>
    /// Each role check tests one exact status, so an Admin is not reported as a moderator or
    /// influencer.
    /// </summary>
    public bool IsPlayerCurrentlyAdmin() {
        if (this.playerAdminStatus == AdminStatus.AdminStatus_Admin) {
            return true;
        }
        return false;
    }
    public bool IsPlayerCurrentlyMod() {
        if (this.playerAdminStatus == AdminStatus.AdminStatus_Moderator) {
            return true;
        }
        return false;
    }

    public bool IsPlayerCurrentlyInfluencer() {
        if (this.playerAdminStatus == AdminStatus.AdminStatus_Influencer) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ignores the value unless the status is Admin, so a non-admin's flag keeps its previous
    /// value.
    /// </summary>
    public void SetAdminWantsToGoThroughDoors(bool value) {
        if (this.IsPlayerCurrentlyAdmin() == true) {
            this.adminWantsToGoThroughDoors = value;
        }
    }

    public bool DoesAdminWantToGoThroughDoors() {
        return this.adminWantsToGoThroughDoors;
    }

    public void SetAdminWantsToEditWorld(bool value) {
        if (this.IsPlayerCurrentlyAdmin() == true) {
            this.adminWantsToEditWorld = value;
        }
    }

    public bool DoesAdminWantToEditWorld() {
        return this.adminWantsToEditWorld;
    }

    public void SetAdminWantsToToBeSummoned(bool value) {
        if (this.IsPlayerCurrentlyAdmin() == true) {
            this.adminWantsToBeSummoned = value;
        }
    }

    public bool DoesAdminWantToBeSummoned() {
        return this.adminWantsToBeSummoned;
    }

    public void SetAdminWantsToGoGhostMode(bool value) {
        if (this.IsPlayerCurrentlyAdmin() == true) {
            this.adminWantsToGoGhostMode = value;
        }
    }

    /// <summary>
    /// The loaded ghost flag can be true while the status is not Admin; this check hides it then
    /// rather than resetting it.
    /// </summary>
    public bool IsAdminOnGhostMode() {
        if (this.IsPlayerCurrentlyAdmin() == true) {
            return this.adminWantsToGoGhostMode;
        } else {
            return false;
        }
    }

    #region Expressions
    // The expression belt: the first maxFaceExpressionCount are faces, the rest body expressions (AnimationNames as ints).
    private List<int> expressionList = GetDefaultExpressionList();
    private List<int> expressionNotifyList = new List<int>(); // expressions the player has already been shown as new
    /// <summary>
    /// Holds AnimationNames as ints; TryToUseGemsForExpression adds to it only after a successful
    /// payment.
    /// </summary>
    private List<int> boughtExpressionList = new List<int>();

    /// <summary>
    /// Static because a field initializer calls it. It yields maxFaceExpressionCount face entries
    /// followed by maxBodyExpressionCount body entries, and that total is the length the loader
    /// requires of a stored list.
    /// </summary>
    private static List<int> GetDefaultExpressionList() {
        List<int> list = new List<int>();
        for (int i = 0; i < ConfigData.maxFaceExpressionCount; i++) {
            list.Add((int)ConfigData.GetFaceAnimation(i));
        }
        for (int i = 0; i < ConfigData.maxBodyExpressionCount; i++) {
            list.Add((int)ConfigData.GetBodyExpression(i));
        }
        return list;
    }

    public List<int> GetExpressionList() {
        return expressionList;
    }

    /// <summary>
    /// GetRange returns a new list, so edits to the result do not reach the belt, which
    /// ReplaceExpression changes instead; it throws if the belt is shorter than
    /// maxFaceExpressionCount.
    /// </summary>
    public List<int> GetFacialExpressionList() {
        return expressionList.GetRange(0, ConfigData.maxFaceExpressionCount);
    }

    /// <summary>
    /// Everything after the face entries, which with the default layout is maxBodyExpressionCount
    /// entries.
    /// </summary>
    public List<int> GetBodyExpressionList() {
        return expressionList.GetRange(ConfigData.maxFaceExpressionCount, expressionList.Count - ConfigData.maxFaceExpressionCount);
    }

    /// <summary>
    /// Returns -1 when the expression is not on the belt, and the first index when it appears more
    /// than once.
    /// </summary>
    public int GetExpressionListIndex(AnimationNames expression) {
        return expressionList.IndexOf((int)expression);
    }

    /// <summary>
    /// No check keeps faces and body expressions in their own halves, and an index outside the list
    /// throws.
    /// </summary>
    public void ReplaceExpression(int slotIndex, int expression) {
        expressionList[slotIndex] = expression;
    }

    public List<int> GetExpressionNotifyList() {
        return expressionNotifyList;
    }

    public bool IsExpressionBought(AnimationNames expression) {
        return boughtExpressionList.Contains((int)expression);
    }

    /// Pays the expression's unlock price in gems and unlocks it; false when it is not for sale, already bought or the gems don't suffice.
    public bool TryToUseGemsForExpression(AnimationNames expression) {
        Dictionary<AnimationNames, ConfigData.ExpressionConfig> expressionConfigs = ConfigData.GetFacialExpressionList();
        if (!expressionConfigs.ContainsKey(expression) || IsExpressionBought(expression)) {
            return false;
        }
        // UseGemsIfPossible returns InvalidAmount for a price below 1, so an expression priced 0
        // cannot be unlocked this way; a failed payment leaves the gems unchanged.
        if (UseGemsIfPossible(expressionConfigs[expression].unlockPrize) != UseResult.Success) {
            return false;
        }
        boughtExpressionList.Add((int)expression);
        return true;
    }
    #endregion

    #region Quests
    /// <summary>
    /// Progress in one quest line; currentPhase is -1 until the first StartQuestNextPhase call
    /// moves it to 0.
    /// </summary>
    public class Quest {
        public enum PhaseState {
            NotStarted,
            OnGoing,
            Ended
        }

        public short currentPhase = -1;
        public PhaseState phaseState = PhaseState.NotStarted;
    }

    private Dictionary<string, Quest> quests = new Dictionary<string, Quest>();

    public bool IsQuestStarted(string questId) {
        return quests.ContainsKey(questId);
    }

    /// <summary>
    /// Overwrites any entry for the giver's ID, which restarts that quest at phase -1.
    /// </summary>
    public void StartQuest(QuestGivers.QuestGiver questGiver) {
        quests[questGiver.GetID()] = new Quest();
    }

    /// Moves to the next phase of the quest line; after its last phase the quest has ended.
    public void StartQuestNextPhase(string questId) {
        // Throws KeyNotFoundException unless StartQuest ran first for this ID. With a questline of
        // 3 phases, calls move the phase from -1 to 0, 1 and 2 as OnGoing, and the next call sets
        // Ended while the phase stays 2.
        Quest quest = quests[questId];
        if (quest.currentPhase + 1 < QuestGivers.GetQuestGiver(questId).GetQuestlineLength()) {
            quest.currentPhase++;
            quest.phaseState = Quest.PhaseState.OnGoing;
        } else {
            quest.phaseState = Quest.PhaseState.Ended;
        }
    }

    public short GetCurrentQuestPhase(string questId) {
        // An unknown quest reports phase 0 while a started quest that has not advanced reports -1,
        // so use IsQuestStarted to tell them apart.
        return quests.ContainsKey(questId) ? quests[questId].currentPhase : (short)0;
    }

    public Quest.PhaseState QuestPhaseState(string questId) {
        return quests.ContainsKey(questId) ? quests[questId].phaseState : Quest.PhaseState.NotStarted;
    }
    #endregion

    #region Daily quests
    /// <summary>
    /// One daily-quest slot: the quest found for the stored ID, bound to this player's data, plus
    /// the time stored under nextTimeSlot.
    /// </summary>
    public class DailyQuestHolder {
        private static readonly string questIdKey = "questId";
        private static readonly string nextTimeSlotKey = "nextTimeSlot";

        public DailyQuest currentQuest;
        public DateTime nextTimeSlotIsAvailable = DateTime.MinValue;

        /// A holder as the server sends it: the quest's ID (empty when the slot is free), when the slot is next free, and the quest's progress.
        public void ReadFromBSON(BSONObject bson, PlayerData playerData, bool isTutorialQuest = false) {
            // currentQuest is cleared first, so a missing or empty ID, or one the quest giver
            // cannot find, leaves the slot empty. nextTimeSlotIsAvailable keeps its previous value
            // when its key is absent, and is read as DateTime ticks.
            currentQuest = null;
            if (bson.ContainsKey(questIdKey) && bson[questIdKey].stringValue != string.Empty) {
                currentQuest = isTutorialQuest ? DailyQuestGiver.GetTutorialQuest(bson[questIdKey].stringValue) : DailyQuestGiver.FindQuest(bson[questIdKey].stringValue);
                if (currentQuest != null) {
                    currentQuest.SetTargetPlayerData(playerData);
                    currentQuest.ReadFromBSON(bson);
                }
            }
            if (bson.ContainsKey(nextTimeSlotKey)) {
                nextTimeSlotIsAvailable = new DateTime(bson[nextTimeSlotKey].int64Value);
            }
        }
    }

    /// <summary>
    /// Null until a loaded record contains dailyQuests.
    /// </summary>
    private DailyQuestHolder[] dailyQuestHolders = null;
    private DailyQuestHolder tutorialQuestHolder = new DailyQuestHolder();
    public bool isTutorialQuestsCompleted = false;

    public DailyQuestHolder[] GetDailyGuestHolders() {
        return dailyQuestHolders;
    }

    public DailyQuestHolder GetDailyQuestHolder(int index) {
        // Null when no holders were loaded or the index is past the end.
        return (dailyQuestHolders != null && index < dailyQuestHolders.Length) ? dailyQuestHolders[index] : null;
    }

    public DailyQuest GetOnGoingTutorialQuest() {
        return tutorialQuestHolder.currentQuest;
    }

    /// An event of the player's (a block broken, an item collected, a world entered) for the daily quests
    /// and the tutorial quest; a quest it moves on is told to the server, which keeps it.
    public void UpdateQuestTracking(DailyQuest.ExtraArgsType extraArgs, params object[] args) {
        // The tutorial holder goes after the daily ones, and a null daily array becomes empty so
        // the tutorial quest is still tracked.
        List<DailyQuestHolder> holders = new List<DailyQuestHolder>(dailyQuestHolders ?? new DailyQuestHolder[0]) { tutorialQuestHolder };
        foreach (DailyQuestHolder holder in holders) {
            if (holder.currentQuest != null) {
                // Progress is compared before and after UpdateTracking and a save is sent only
                // when the value changed, so events that affect no quest send nothing.
                int progress = holder.currentQuest.GetProgressCurrentValue();
                holder.currentQuest.UpdateTracking(extraArgs, args);
                if (holder.currentQuest.GetProgressCurrentValue() != progress) {
                    OutgoingMessages.SaveDailyQuestProgress(holder.currentQuest);
                }
            }
        }
    }
    #endregion

    #region Death counter, one-time items, limited offers and daily ads
    private int deathCounter = 0; // deaths of the local player in the current world

    public int GetDeathCounter() {
        return deathCounter;
    }

    public void IncreaseDeathCounter() {
        deathCounter++;
    }

    public void ResetDeathCounter() {
        deathCounter = 0;
    }

    private List<string> alreadyBoughtOneTimeItems = new List<string>();

    /// <summary>
    /// Keeps each ID once; a record with oneTimeItems replaces the whole list on load.
    /// </summary>
    public void AddAlreadyBoughtOneTimeItem(string id) {
        if (!alreadyBoughtOneTimeItems.Contains(id)) {
            alreadyBoughtOneTimeItems.Add(id);
        }
    }

    public bool HasPlayerAlreadyBoughtOneTimeItem(string id) {
        return alreadyBoughtOneTimeItems.Contains(id);
    }

    private List<LimitedOffer> limitedOffers = new List<LimitedOffer>();

    public bool IsLimitedTimeOfferAvailable(LimitedOfferType offerType) {
        // Find takes the first offer of the type, which must be Available with an end time
        // strictly after the JalvovikTime.Get value.
        LimitedOffer offer = limitedOffers.Find(o => o.type == offerType);
        return offer != null && offer.status == LimitedOfferStatus.Available && JalvovikTime.Get() < offer.endTime;
    }

    /// <summary>
    /// Returns TimeSpan.Zero for an unavailable offer, so the subtraction below only runs for an
    /// offer found available.
    /// </summary>
    public TimeSpan GetTimeLeftForLimitedOffer(LimitedOfferType offerType) {
        if (!IsLimitedTimeOfferAvailable(offerType)) {
            return TimeSpan.Zero;
        }
        return limitedOffers.Find(o => o.type == offerType).endTime - JalvovikTime.Get();
    }

    public int dailyAdsWatched = 0;
    public DateTime nextDailyAdsRefreshTime = DateTime.MinValue;
    #endregion

    #region BSON implementation
    // Serialize
    private static readonly string tutorialStateKey = "tutorialState";
    /// <summary>
    /// These strings are the field names in the stored document, so renaming one loses that field
    /// in records already stored.
    /// </summary>
    private static readonly string cameraZoomLevelKey = "cameraZoomLevel";
    private static readonly string gemKey = "gems";
    private static readonly string inventoryKey = "inv";
    private static readonly string slotAmountKey = "slots";
    private static readonly string beltItem1Key = "belt1";
    private static readonly string hotSpotKey = "spots";
    private static readonly string defaultFaceAnimationKey = "faceAnim";
    private static readonly string skinColorIndexKey = "skin";
    private static readonly string genderKey = "gender";
    private static readonly string lastNormalClaimTimeKey = "normalClaimTime";
    private static readonly string lastVIPClaimTimeKey = "vipClaimTime";
    private static readonly string hasClaimedAdditionalKey = "hasClaimedAdditional";
    private static readonly string lastShopAdWatchTimeKey = "shopAdWatchTime";
    private static readonly string statisticsKey = "statistics";
    private static readonly string accountAgeKey = "accountAge";
    private static readonly string countryCodeKey = "countryCode";
    private static readonly string vipEndTimeKey = "VIPendTime";
    private static readonly string nameChangeCounterKey = "nameChangeCounter";
    private static readonly string experienceAmountKey = "experienceAmount";
    private static readonly string emailKey = "email";
    private static readonly string lastdailyBonusGiveAwayKey = "lastdailybonusgiveawaykey";
    private static readonly string nextdailyBonusGiveAwayKey = "nextdailyBonusGiveAwayKey";
    private static readonly string nextNormalDailyBonusClaimKey = "nextNormalDailyBonusClaimKey";
    private static readonly string nextVIPDailyBonusClaimKey = "nextVIPDailyBonusClaimKey";
    private static readonly string playerAdminStatusKey = "playerAdminStatusKey";
    private static readonly string inventorySeenKey = "invSeen";
    private static readonly string showOnlineStatusKey = "showOnlineStatus";
    private static readonly string showLocationKey = "showLocation";
    private static readonly string lastReadNewsVersionKey = "lastReadNewsVersion";
    private static readonly string adminGhostModeKey = "adminGhostModeKey";
    private static readonly string inventoryDataKey = "invData";
    private static readonly string expressionsKey = "expressions";
    private static readonly string expressionsNotifyKey = "expressionsNotify";
    private static readonly string boughtExpressionsKey = "boughtExpressions";
    private static readonly string questsKey = "quests";
    private static readonly string questPhaseKey = "phase";
    private static readonly string questPhaseStateKey = "phaseState";
    private static readonly string dailyQuestsKey = "dailyQuests";
    private static readonly string tutorialQuestKey = "tutorialQuest";
    private static readonly string tutorialQuestsCompletedKey = "tutorialQuestsCompleted";
    private static readonly string oneTimeItemsKey = "oneTimeItems";
    private static readonly string limitedOffersKey = "limitedOffers";
    private static readonly string dailyAdsWatchedKey = "dailyAdsWatched";
    private static readonly string nextDailyAdsRefreshTimeKey = "nextDailyAdsRefreshTime";

    /// <summary>
    /// Writes every field into one BSON object: times as DateTime.Ticks longs, and enums, shorts
    /// and gems as ints. Inventory and seen flags go in as six-byte-per-entry blobs, then
    /// instructionState and achievementState add their own keys before SimpleBSON.Dump serializes
    /// the object.
    /// </summary>
    public byte[] GetAsBSONBinary() {
        BSONObject bson = new BSONObject();
        bson[tutorialStateKey] = (int)this.tutorialState;
        bson[cameraZoomLevelKey] = (int)cameraZoomLevel;
        bson[gemKey] = (int)this.gems;
        bson[slotAmountKey] = (int)this.inventorySlots;
        bson[inventoryKey] = this.GetInventoryAsBinary();
        bson[beltItem1Key] = InventoryKey.InventoryKeyToInt(this.beltItem1);
        bson[hotSpotKey] = this.GetHotSpotsAsIntList();
        bson[defaultFaceAnimationKey] = this.defaultFaceAnimationIndex;
        PlayerData.StoreSkinColorToBSON(bson, this);
        bson[genderKey] = (int)gender;
        bson[lastNormalClaimTimeKey] = lastNormalDailyBonusClaimTime.Ticks;
        bson[lastVIPClaimTimeKey] = lastVIPDailyBonusClaimTime.Ticks;
        bson[hasClaimedAdditionalKey] = hasClaimedAdditionalAdBasedDailyBonus;
        bson[lastShopAdWatchTimeKey] = lastShopAdWatchTime.Ticks;
        bson[statisticsKey] = statisticsList;
        bson[accountAgeKey] = accountAge.Ticks;
        bson[countryCodeKey] = (int)countryCode;
        bson[vipEndTimeKey] = vipEndTime.Ticks;
        bson[nameChangeCounterKey] = nameChangeCounter;
        bson[experienceAmountKey] = experienceAmount;
        bson[nextdailyBonusGiveAwayKey] = (long)nextDailyBonusGiveAwayClaimTime.Ticks;
        bson[lastdailyBonusGiveAwayKey] = (long)lastDailyBonusGiveAwayClaimTime.Ticks;
        bson[nextNormalDailyBonusClaimKey] = (long)nextNormalDailyBonusClaimTime.Ticks;
        bson[nextVIPDailyBonusClaimKey] = (long)nextVIPDailyBonusClaimTime.Ticks;
        bson[playerAdminStatusKey] = (int)playerAdminStatus;
        bson[inventorySeenKey] = GetInventorySeenAsBinary();
        bson[showLocationKey] = showLocation;
        bson[showOnlineStatusKey] = showOnlineStatus;
        bson[lastReadNewsVersionKey] = lastReadNewsVersion;
        bson[adminGhostModeKey] = adminWantsToGoGhostMode;

        // Both nested states write into the same object, so their keys must differ from the ones
        // above.
        instructionState.StoreToBSON(bson);
        achievementState.StoreToBSON(bson);

        return SimpleBSON.Dump(bson);
    }

    // Initialize
    private void InitFromBBSONBinary(byte[] binary) {
        // Unpack BSON data to client data
        BSONObject bson = SimpleBSON.Load(binary);
        // Each optional key is read only when present, so a record written before a field existed
        // loads that field with its initializer value.
        if (bson.ContainsKey(tutorialStateKey))
            this.tutorialState = (TutorialState)bson[tutorialStateKey].int32Value;
        if (bson.ContainsKey(cameraZoomLevelKey))
            cameraZoomLevel = (CameraZoomLevel)bson[cameraZoomLevelKey].int32Value;
        // gems, slots and inv are read with no presence check, so every record is expected to hold
        // all three.
        gems = bson[gemKey].int32Value;
        // slots was written as an int and is narrowed back to short.
        inventorySlots = (short)(int)bson[slotAmountKey];
        InitInventoryFromBinary((byte[])bson[inventoryKey]);
        // Without invSeen, the inventory blob seeds the seen list with every held item marked
        // seen, so such a record shows nothing as new.
        if (bson.ContainsKey(inventorySeenKey))
            InitInventorySeenFromBinary((byte[])bson[inventorySeenKey]);
        else {
            InitInventorySeenItemsFromBinary((byte[])bson[inventoryKey]);
        }
        if (bson.ContainsKey(beltItem1Key))
            beltItem1 = InventoryKey.IntToInventoryKey((int)bson[beltItem1Key]);
        if (bson.ContainsKey(hotSpotKey))
            this.SetHotSpotsViaIntList((List<int>)bson[hotSpotKey]);
        if (bson.ContainsKey(defaultFaceAnimationKey))
            this.defaultFaceAnimationIndex = (int)bson[defaultFaceAnimationKey];
        PlayerData.LoadSkinColorFromBSOM(bson, this);
        if (bson.ContainsKey(genderKey))
            this.gender = (Gender)bson[genderKey].int32Value;
        // Times are rebuilt with new DateTime(ticks), which gives Kind Unspecified whatever Kind
        // the stored value had.
        if (bson.ContainsKey(lastNormalClaimTimeKey))
            lastNormalDailyBonusClaimTime = new DateTime(bson[lastNormalClaimTimeKey].int64Value);
        if (bson.ContainsKey(lastVIPClaimTimeKey))
            lastVIPDailyBonusClaimTime = new DateTime(bson[lastVIPClaimTimeKey].int64Value);
        if (bson.ContainsKey(hasClaimedAdditionalKey))
            hasClaimedAdditionalAdBasedDailyBonus = (bool)bson[hasClaimedAdditionalKey];
        if (bson.ContainsKey(lastShopAdWatchTimeKey))
            lastShopAdWatchTime = new DateTime(bson[lastShopAdWatchTimeKey].int64Value);
        // Copies only the overlap: a stored list of 5 fills slots 0 to 4 and leaves the rest at 0,
        // and a longer list's extra values are dropped.
        if (bson.ContainsKey(statisticsKey)) {
            List<int> tmpList = (List<int>)bson[statisticsKey];
            for (int i = Math.Min(tmpList.Count, statisticsList.Count), j = 0; j < i; j++) {
                statisticsList[j] = tmpList[j];
            }
        }
        if (bson.ContainsKey(accountAgeKey))
            accountAge = new DateTime(bson[accountAgeKey].int64Value);
        if (bson.ContainsKey(countryCodeKey))
            countryCode = (short)(int)bson[countryCodeKey];
        if (bson.ContainsKey(vipEndTimeKey))
            vipEndTime = new DateTime(bson[vipEndTimeKey].int64Value);
        if (bson.ContainsKey(nameChangeCounterKey))
            nameChangeCounter = (int)bson[nameChangeCounterKey];
        // The level is not stored; it is recomputed from the stored amount.
        if (bson.ContainsKey(experienceAmountKey)) {
            experienceAmount = (int)bson[experienceAmountKey];
            experienceLevel = ConfigData.GetExperienceLevel(experienceAmount);
        }
        // These four bonus times are used only when stored as Int64, so a value of another BSON
        // type is skipped instead of failing the cast.
        if (bson.ContainsKey(lastdailyBonusGiveAwayKey) &&
            bson[lastdailyBonusGiveAwayKey].valueType == BSONValue.ValueType.Int64) //Stupid erroring
            lastDailyBonusGiveAwayClaimTime = new DateTime((long)bson[lastdailyBonusGiveAwayKey]);
        if (bson.ContainsKey(nextdailyBonusGiveAwayKey) &&
            bson[nextdailyBonusGiveAwayKey].valueType == BSONValue.ValueType.Int64)
            nextDailyBonusGiveAwayClaimTime = new DateTime((long)bson[nextdailyBonusGiveAwayKey]);
        if (bson.ContainsKey(nextNormalDailyBonusClaimKey) && bson[nextNormalDailyBonusClaimKey].valueType == BSONValue.ValueType.Int64)
            nextNormalDailyBonusClaimTime = new DateTime((long)bson[nextNormalDailyBonusClaimKey]);
        if (bson.ContainsKey(nextVIPDailyBonusClaimKey) && bson[nextVIPDailyBonusClaimKey].valueType == BSONValue.ValueType.Int64)
            nextVIPDailyBonusClaimTime = new DateTime((long)bson[nextVIPDailyBonusClaimKey]);
        // The admin status and the online and location flags also need the expected BSON type to
        // be read.
        if (bson.ContainsKey(playerAdminStatusKey) && bson[playerAdminStatusKey].valueType == BSONValue.ValueType.Int32)
            playerAdminStatus = (AdminStatus)bson[playerAdminStatusKey].int32Value;
        if (bson.ContainsKey(showOnlineStatusKey) && bson[showOnlineStatusKey].valueType == BSONValue.ValueType.Boolean)
            showOnlineStatus = bson[showOnlineStatusKey].boolValue;
        if (bson.ContainsKey(showLocationKey) && bson[showLocationKey].valueType == BSONValue.ValueType.Boolean)
            showLocation = bson[showLocationKey].boolValue;
        if (bson.ContainsKey(lastReadNewsVersionKey))
            lastReadNewsVersion = (int)bson[lastReadNewsVersionKey];
        if (bson.ContainsKey(adminGhostModeKey))
            adminWantsToGoGhostMode = bson[adminGhostModeKey].boolValue;
        // Keys are packed InventoryKey ints written as decimal strings, and int.Parse throws
        // FormatException for any other text. Each value becomes the data class
        // InventoryDataFactory spawns for the key's block type, which then fills itself from its
        // sub-document.
        if (bson.ContainsKey(inventoryDataKey)) {
            foreach (KeyValuePair<string, BSONValue> kvp in (BSONObject)bson[inventoryDataKey]) {
                int ikAsInt = int.Parse(kvp.Key);
                InventoryItemBase inventoryItemBase = InventoryDataFactory.SpawnDataClassForEnum(InventoryKey.IntToInventoryKey(ikAsInt).blockType);
                inventoryItemBase.SetViaBSON((BSONObject)kvp.Value);
                inventoryData[ikAsInt] = inventoryItemBase;
            }
        }
        // A stored belt is used only when its length equals the default layout's, so a change to
        // the face or body count discards stored belts instead of shifting faces into body slots.
        if (bson.ContainsKey(expressionsKey) && bson[expressionsKey].int32ListValue.Count == expressionList.Count)
            expressionList = bson[expressionsKey].int32ListValue;
        if (bson.ContainsKey(expressionsNotifyKey))
            expressionNotifyList = bson[expressionsNotifyKey].int32ListValue;
        if (bson.ContainsKey(boughtExpressionsKey))
            boughtExpressionList = bson[boughtExpressionsKey].int32ListValue;
        if (bson.ContainsKey(questsKey)) {
            foreach (KeyValuePair<string, BSONValue> kvp in (BSONObject)bson[questsKey]) {
                // The quest ID is the key, and each sub-document must contain phase and
                // phaseState.
                quests[kvp.Key] = new Quest() { currentPhase = (short)kvp.Value[questPhaseKey].int32Value, phaseState = (Quest.PhaseState)kvp.Value[questPhaseStateKey].int32Value };
            }
        }
        if (bson.ContainsKey(dailyQuestsKey)) {
            BSONArray holders = (BSONArray)bson[dailyQuestsKey];
            // The holder count comes from the stored array, which replaces any previous array.
            dailyQuestHolders = new DailyQuestHolder[holders.Count];
            for (int i = 0; i < holders.Count; i++) {
                dailyQuestHolders[i] = new DailyQuestHolder();
                dailyQuestHolders[i].ReadFromBSON((BSONObject)holders[i], this);
            }
        }
        if (bson.ContainsKey(tutorialQuestKey))
            tutorialQuestHolder.ReadFromBSON((BSONObject)bson[tutorialQuestKey], this, true);
        if (bson.ContainsKey(tutorialQuestsCompletedKey))
            isTutorialQuestsCompleted = bson[tutorialQuestsCompletedKey].boolValue;
        if (bson.ContainsKey(oneTimeItemsKey))
            alreadyBoughtOneTimeItems = bson[oneTimeItemsKey].stringListValue;
        // Offers are appended, which relies on this loader running once on a fresh object whose
        // list is still empty.
        if (bson.ContainsKey(limitedOffersKey)) {
            foreach (BSONValue offer in (BSONArray)bson[limitedOffersKey]) {
                limitedOffers.Add(new LimitedOffer((BSONObject)offer));
            }
        }
        if (bson.ContainsKey(dailyAdsWatchedKey))
            dailyAdsWatched = bson[dailyAdsWatchedKey].int32Value;
        if (bson.ContainsKey(nextDailyAdsRefreshTimeKey))
            nextDailyAdsRefreshTime = new DateTime(bson[nextDailyAdsRefreshTimeKey].int64Value);

        // Each nested state skips loading entirely when any of its own keys is missing.
        instructionState.ReadFromBSON(bson);
        achievementState.ReadFromBSON(bson);
    }

    public static void StoreSkinColorToBSON(BSONObject bson, PlayerData pd) {
        PlayerData.StoreSkinColorToBSON(bson, pd.skinColorIndex);
    }

    /// <summary>
    /// Static so a skin index can be written into any BSON object with no PlayerData, under the
    /// same key as the full record.
    /// </summary>
    public static void StoreSkinColorToBSON(BSONObject bson, int skinIndex) {
        bson[skinColorIndexKey] = skinIndex;
    }

    /// <summary>
    /// Leaves the current skin index in place when the key is absent.
    /// </summary>
    public static void LoadSkinColorFromBSOM(BSONObject bson, PlayerData pd) {
        if (bson.ContainsKey(skinColorIndexKey))
            pd.skinColorIndex = (int)bson[skinColorIndexKey];
    }

    /// <summary>
    /// 7 matches the skinColorIndex field default, so an absent key reads the same as a new
    /// player's skin.
    /// </summary>
    public static int LoadSkinColorFromBSON(BSONObject bson) {
        if (bson.ContainsKey(skinColorIndexKey)) {
            return (int)bson[skinColorIndexKey];
        } else {
            return 7;
        }
    }

    public static void StoreDefaultFaceAnimationIndexToBSON(BSONObject bson, int index) {
        bson[defaultFaceAnimationKey] = index;
    }

    /// <summary>
    /// 0 matches the defaultFaceAnimationIndex field default.
    /// </summary>
    public static int LoadDefaultFaceAnimationIndexFromBSON(BSONObject bson) {
        if (bson.ContainsKey(defaultFaceAnimationKey)) {
            return (int)bson[defaultFaceAnimationKey];
        } else {
            return 0;
        }
    }

    // Adding and removing items from inventory + transaction logging (needs market adding and removing though)
    private static readonly string inventoryKeyKey = "ik";
    private static readonly string inventoryAmountKey = "amount";

    /// <summary>
    /// A two-key document with the packed key under ik and the amount widened to int, which
    /// AddItemFromBSONBinary and RemoveItemFromBSONBinary read back.
    /// </summary>
    public static byte[] GetInventoryKeyAndAmountAsBSONBinary(InventoryKey inventoryKey, short amount) {
        return SimpleBSON.Dump(new BSONObject() { [inventoryKeyKey] = InventoryKey.InventoryKeyToInt(inventoryKey), [inventoryAmountKey] = (int)amount });
    }

    /// <summary>
    /// Narrows the amount back to short and uses the normal add path, so events and new-item
    /// tracking run as for any add.
    /// </summary>
    public void AddItemFromBSONBinary(byte[] binary) {
        BSONObject bson = SimpleBSON.Load(binary);
        InventoryKey inventoryKey = InventoryKey.IntToInventoryKey((int)bson[inventoryKeyKey]);
        short amount = (short)(int)bson[inventoryAmountKey];

        this.AddItemToInventory(inventoryKey, amount);
    }

    /// <summary>
    /// Goes through ActualItemRemove, so an amount beyond the held stack deletes the entry.
    /// </summary>
    public void RemoveItemFromBSONBinary(byte[] binary) {
        BSONObject bson = SimpleBSON.Load(binary);
        InventoryKey inventoryKey = InventoryKey.IntToInventoryKey((int)bson[inventoryKeyKey]);
        short amount = (short)(int)bson[inventoryAmountKey];

        this.RemoveItemsFromInventory(inventoryKey, amount);
    }

    public static void StoreShowOnlineStatusToBSON(BSONObject bson, PlayerData pd) { StoreShowOnlineStatusToBSON(bson, pd.showOnlineStatus); }
    public static void StoreShowOnlineStatusToBSON(BSONObject bson, bool showOnline) => bson[showOnlineStatusKey] = showOnline;
    public static void LoadShowOnlineStatusFromBSON(BSONObject bson, PlayerData pd) {
        if (bson.ContainsKey(showOnlineStatusKey))
            pd.showOnlineStatus = (bool)bson[showOnlineStatusKey];
    }
    /// <summary>
    /// Defaults to true like the showOnlineStatus field when the key is absent.
    /// </summary>
    public static bool LoadShowOnlineStatusFromBSON(BSONObject bson) {
        if (bson.ContainsKey(showOnlineStatusKey)) {
            return (bool)bson[showOnlineStatusKey];
        }

        return true;
    }

    public static void StoreShowLocationToBSON(BSONObject bson, PlayerData pd) { StoreShowLocationToBSON(bson, pd.showLocation); }
    public static void StoreShowLocationToBSON(BSONObject bson, bool showLocation) => bson[showLocationKey] = showLocation;
    public static void LoadShowLocationFromBSON(BSONObject bson, PlayerData pd) {
        if (bson.ContainsKey(showLocationKey))
            pd.showLocation = (bool)bson[showLocationKey];
    }
    /// <summary>
    /// Defaults to true like the showLocation field when the key is absent.
    /// </summary>
    public static bool LoadShowLocationFromBSON(BSONObject bson) {
        if (bson.ContainsKey(showLocationKey)) {
            return (bool)bson[showLocationKey];
        }

        return true;
    }
    #endregion
    #region InventoryKey
    /// <summary>
    /// Identifies an inventory entry by block type and item type; PlayerData's dictionaries store
    /// its packed int form rather than the struct.
    /// </summary>
    public struct InventoryKey : IEquatable<InventoryKey> {
        public World.BlockType blockType;
        public InventoryItemType itemType; // short would be kinda enough

        public InventoryKey(World.BlockType bt, InventoryItemType itt) {
            this.blockType = bt;
            this.itemType = itt;
        }

        /// The item type is the block's own inventory item type.
        public InventoryKey(World.BlockType bt) : this(bt, ConfigData.GetBlockTypeInventoryItemType(bt)) {
        }

        public static int InventoryKeyToInt(InventoryKey ik) {
            return InventoryKey.BlockTypeAndInventoryItemTypeToInt(ik.blockType, ik.itemType);
        }

        // Probably should not do magic with inventory keys when dealing with server authoritative game logic
        private const int magicValue = 24;

        /// <summary>
        /// Puts the item type's byte in bits 24 to 31 and the block type in the low bits: block
        /// type 5 with Seed (2) gives 2 &lt;&lt; 24 | 5 = 33554437. A block type of 2^24 or more
        /// would overlap the item type bits and not survive IntToInventoryKey.
        /// </summary>
        public static int BlockTypeAndInventoryItemTypeToInt(World.BlockType blockType, InventoryItemType inventoryItemType) {
            return ((byte)inventoryItemType << magicValue) | (int)blockType;
        }

        /// <summary>
        /// Masks the low 24 bits for the block type and shifts the top byte down for the item type:
        /// 33554437 &amp; 0xFFFFFF is 5 and 33554437 &gt;&gt; 24 is 2. The byte cast also recovers
        /// item types of 128 or more, whose packed int is negative and shifts down sign-extended.
        /// </summary>
        public static InventoryKey IntToInventoryKey(int asInt) {
            return new InventoryKey((World.BlockType)(asInt & 0xFFFFFF), (InventoryItemType)(byte)(asInt >> magicValue));
        }

        public bool Equals(InventoryKey other) {
            return this.blockType == other.blockType && this.itemType == other.itemType;
        }
        // Needed in hashing used in some collections
        public override bool Equals(object other) {
            if (other is InventoryKey)
                return Equals((InventoryKey)other);
            return false;
        }

        /// <summary>
        /// Returns the same packed value as InventoryKeyToInt, which matches Equals because equal
        /// fields give equal hashes.
        /// </summary>
        public override int GetHashCode() {
            // Using the struct itself into dictionary keys is unlikely case on these occasions
            return ((byte)this.itemType << magicValue) | (int)this.blockType;
        }

        /// <summary>
        /// The right side is typed object, so comparing two keys boxes the second and goes through
        /// Equals(object); anything that is not an InventoryKey compares unequal.
        /// </summary>
        public static bool operator ==(InventoryKey lhs, System.Object rhs) {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(InventoryKey lhs, System.Object rhs) {
            return !(lhs == rhs);
        }

        public static InventoryKey GetNoneBlockKey() {
            return new InventoryKey(World.BlockType.None, InventoryItemType.Block);
        }

        public static List<int> GetInventoryKeysAsIntList(List<InventoryKey> iks) {
            List<int> iksAsInt = new List<int>(iks.Count);
            for (int i = 0; i < iks.Count; i++) {
                iksAsInt.Add(InventoryKey.InventoryKeyToInt(iks[i]));
            }
            return iksAsInt;
        }

        public static List<InventoryKey> IntListToInventoryKeyList(List<int> intList) {
            List<InventoryKey> inventoryKeys = new List<InventoryKey>(intList.Count);
            for (int i = 0; i < intList.Count; i++) {
                inventoryKeys.Add(IntToInventoryKey(intList[i]));
            }
            return inventoryKeys;
        }

        /// <summary>
        /// Enum aliases share values, so itemType.ToString may print an alias such as BlockFront in
        /// place of Block; this text is not meant to be parsed back.
        /// </summary>
        public override string ToString() {
            return this.blockType.ToString() + " " + this.itemType.ToString();
        }

    }
    #endregion

    #region Instructions
    /// <summary>
    /// Values index instructionStates, so reordering them remaps stored flags; the last member sets
    /// the array length of 10.
    /// </summary>
    public enum InstructionEventsCompleted {
        GotFirstInventoryItem,
        GotCrossBreedSeeds,
        GotFiftyGems,
        SelectedFirstSeed,
        SelectedFirstBlock,
        SelectedFirstWrenchItem,
        SelectedFirstLock,
        VisitedMainMenuTwice,
        InventoryFullForFirstTime,
        FirstTimeInMainMenu,
        InstructionEventVariables_Count //Not an actual variable, just a variable in the C++ sense
    }
    /// <summary>
    /// Values index playerAmounts and amountRequirements, so the requirements must be listed in
    /// this order.
    /// </summary>
    public enum InstructionEventAmountChanged {
        GemRequirement,
        MainMenuVisitRequirement,
        InstructionEventAmountChanged_Count
    }

    public InstructionEventState instructionState = new InstructionEventState();

    /// <summary>
    /// Tracks one-time instruction events as flags and two counters with thresholds, where a
    /// counter reaching its threshold completes its related event.
    /// </summary>
    public class InstructionEventState {
        private readonly string playerAmountsKey = "playerAmounts";
        private readonly string instructionStatesKey = "instructionStates";

        // These amountsrequirements are manual! They have to be edited
        private readonly int[] amountRequirements = new int[] {
		50, //GemRequirement
		2, //MainMenuVisitRequirement
    };
        /// <summary>
        /// Both arrays are sized from the enums' count members, so adding an event grows them and
        /// the loader copies older data into the new size.
        /// </summary>
        private int[] playerAmounts = new int[(int)InstructionEventAmountChanged.InstructionEventAmountChanged_Count];
        private bool[] instructionStates = new bool[(int)InstructionEventsCompleted.InstructionEventVariables_Count];

        public InstructionEventState() { }

        /// <summary>
        /// True while at least one event is not yet completed.
        /// </summary>
        public bool AreInstructionsNeeded() {
            return !Array.TrueForAll<bool>(instructionStates, x => x);
        }
        public bool CompleteEvent(InstructionEventsCompleted completedEvent) {
            if (instructionStates[(int)completedEvent] == true) {
                return false; //does not mean a failure
            } else {
                instructionStates[(int)completedEvent] = true;
                return true; //First time
            }
        }
        public int GetEventCurrentAmount(InstructionEventAmountChanged amountEvent) {
            return playerAmounts[(int)amountEvent];
        }
        /// <summary>
        /// Records the amount even below the threshold; with the gem threshold of 50, an amount of
        /// 60 completes relatedEvent and returns true the first time, and returns false on later
        /// calls or below 50.
        /// </summary>
        public bool SetEventAmount(InstructionEventsCompleted relatedEvent, InstructionEventAmountChanged amountEvent, int newAmount) {
            playerAmounts[(int)amountEvent] = newAmount;
            if (newAmount >= amountRequirements[(int)amountEvent]) {
                return this.CompleteEvent(relatedEvent);
            }
            return false; //Not yet done
        }

        /// <summary>
        /// Amounts are stored as an int list and flags as one byte each, 1 or 0.
        /// </summary>
        public void StoreToBSON(BSONObject storeToThisBSON) {
            storeToThisBSON[playerAmountsKey] = new List<int>(playerAmounts);
            byte[] boolsAsBytes = BoolArrayToByteArray(instructionStates);
            storeToThisBSON[instructionStatesKey] = boolsAsBytes;
        }

        /// <summary>
        /// Equal-length stored arrays replace the fields; otherwise the overlap is copied and the
        /// rest keep their current values, so a record with fewer events leaves the added ones
        /// incomplete.
        /// </summary>
        public void ReadFromBSON(BSONObject bson) {
            if (!bson.ContainsKey(playerAmountsKey) || !bson.ContainsKey(instructionStatesKey))
                return; //No Key - ignore  (compability - all older accounts don't have this feature so	
            List<int> playerAmountsLoaded = (List<int>)bson[playerAmountsKey];
            if (playerAmounts.Length == playerAmountsLoaded.Count) {
                playerAmounts = playerAmountsLoaded.ToArray(); //If the count is not in sync, it means that there is a patch
            } else {
                //Copy as much as possible
                for (int i = Math.Min(playerAmounts.Length, playerAmountsLoaded.Count), j = 0; j < i; j++) {
                    playerAmounts[j] = playerAmountsLoaded[j];
                }
            }

            byte[] boolsAsBytes = (byte[])bson[instructionStatesKey];
            bool[] boolsLoaded = ByteArrayToBoolArray(boolsAsBytes);
            if (boolsLoaded.Length == instructionStates.Length) {
                instructionStates = boolsLoaded;
            } else {
                //Copy as much as possible
                for (int i = Math.Min(boolsLoaded.Length, instructionStates.Length), j = 0; j < i; j++) {
                    instructionStates[j] = boolsLoaded[j];
                }
            }
        }

        static byte[] BoolArrayToByteArray(bool[] boolArray) {
            byte[] store = new byte[boolArray.Length];
            for (int i = 0; i < store.Length; i++) {
                store[i] = boolArray[i] == true ? (byte)1 : (byte)0;
            }
            return store;
        }

        /// <summary>
        /// Only a byte equal to 1 reads as true; any other value, including 2, reads as false.
        /// </summary>
        static bool[] ByteArrayToBoolArray(byte[] byteArray) {
            bool[] store = new bool[byteArray.Length];
            for (int i = 0; i < store.Length; i++) {
                store[i] = byteArray[i] == 1 ? true : false;
            }
            return store;
        }
    }
    #endregion

    #region Achievements

    /// <summary>
    /// Stored as an int under playerAdminStatusKey, so the member order fixes the stored values.
    /// </summary>
    public enum AdminStatus {
        AdminStatus_None,
        AdminStatus_Moderator,
        AdminStatus_Admin,
        AdminStatus_Influencer
    }

    /// <summary>
    /// Values index statisticsList; LAST_VALUE is a real index too, since the list is sized
    /// LAST_VALUE + 1.
    /// </summary>
    public enum StatisticsKey {
        Blocks_Destroyed,
        Gems_Collected,
        Blocks_Placed,
        Items_Trashed,
        Trees_Harvested,
        Gems_Spent_In_Shop,
        LAST_VALUE
    }

    /// <summary>
    /// Values index the achievement arrays, all sized Achievement_Count (11); General lies past
    /// that count, so passing it to AchievementState's lookups throws IndexOutOfRangeException.
    /// </summary>
    public enum Achievement {
        Total,
        Smasher,
        Hoarder,
        MyWorld,
        GemFarmer,
        WellConnected,
        Fashionista,
        TrustedFriend,
        Instagram,
        Youtube,
        Secret1,
        Achievement_Count, //Not an actual achievement, just a variable in the C++ sense
        General //Not an achievement either: a notification with no achievement of its own
    }

    /// All of these functions might not be strictly valid but simply approximate to reduce the amount of network traffic
    public class AchievementState {
        /// <summary>
        /// IsAchievementClientTriggered checks membership in this list.
        /// </summary>
        private readonly Achievement[] achievementsClientTriggered = new Achievement[] { Achievement.Instagram, Achievement.Youtube };

        /// <summary>
        /// Entries must stay in Achievement enum order, since the enum value indexes them, and each
        /// gives a requirement and a reward per level. Total's three levels reward one bronze, one
        /// silver and one gold medal item.
        /// </summary>
        private readonly AchievementState.AchievementData[] achievementData = new AchievementState.AchievementData[] {
            new AchievementState.AchievementData(new int[] {10, 20, 30 }, new InventoryKey[] { new InventoryKey(World.BlockType.AchievementMedalBronze, InventoryItemType.Block), new InventoryKey(World.BlockType.AchievementMedalSilver, InventoryItemType.Block), new InventoryKey(World.BlockType.AchievementMedalGold, InventoryItemType.Block) }, 1, AchievementState.AchievementReward.AchievementRewardType.Item), //Total
		    new AchievementState.AchievementData(new int[] {5000, 25000, 100000, 300000, 1000000}, new int[] { 1, 2, 3, 4, 10}, AchievementState.AchievementReward.AchievementRewardType.VIP), //Smasher
		    new AchievementState.AchievementData(new int[] {20, 40, 60, 80, 100}, new int[] {200, 500, 1000, 2000, 4500}, AchievementState.AchievementReward.AchievementRewardType.XP), //Hoarder
		    new AchievementState.AchievementData(1, 1000, AchievementState.AchievementReward.AchievementRewardType.XP), //MyWorld, Note: MyWorld doesn't use XP or VIP, but for Achievement completion event the vals might not match (not a real local check type)
		    new AchievementState.AchievementData(new int[] {5000, 25000, 100000, 250000, 1000000}, new int[] { 1, 2, 3, 4, 10 }, AchievementState.AchievementReward.AchievementRewardType.VIP), //GemFarmer
		    new AchievementState.AchievementData(new int[] {20, 40, 60, 80, 100}, new int[] {250, 500, 1000, 1500, 2000}, AchievementState.AchievementReward.AchievementRewardType.XP), //WellConnected
		    new AchievementState.AchievementData(new int[] {10, 20, 35, 50, 90}, new int[] {100, 250, 1000, 1500, 2500}, AchievementState.AchievementReward.AchievementRewardType.XP), //Fashionista
		    new AchievementState.AchievementData(1, new InventoryKey(World.BlockType.CapeAchievementBlue, InventoryItemType.WearableItem), 1, AchievementState.AchievementReward.AchievementRewardType.Item), //TrustedFriend
		    new AchievementState.AchievementData(1, 50, AchievementState.AchievementReward.AchievementRewardType.Gem), //Instagram
            new AchievementState.AchievementData(1, 50, AchievementState.AchievementReward.AchievementRewardType.Gem), //Youtube
            new AchievementState.AchievementData(15, 1000, AchievementState.AchievementReward.AchievementRewardType.XP), //Secret1
        };

        /// <summary>
        /// Per achievement: the current progress amount, levels completed and rewards claimed; the
        /// last two are bytes, so they top out at 255.
        /// </summary>
        private int[] playerAchievementAmounts = new int[(int)Achievement.Achievement_Count];
        private byte[] achievementsCompletedStates = new byte[(int)Achievement.Achievement_Count];
        private byte[] achievementRewardsClaimed = new byte[(int)Achievement.Achievement_Count];

        private readonly string achievementCurrentValuesKey = "achievementCurrentValues";
        private readonly string achievementsCompletedStatesKey = "achievementsCompletedStates";
        private readonly string achievementRewardsClaimedKey = "achievementRewardsClaimed";

        public enum AchievementFailureReason {
            Unknown,
            RewardNoInventorySpace,
            InvalidClaimRequest
        };

        public class AchievementReward {
            public enum AchievementRewardType {
                Gem,
                VIP,
                XP,
                Item
            }

            public AchievementRewardType type;
            public int amount;
            public InventoryKey itemRewardType = PlayerData.InventoryKey.GetNoneBlockKey(); //Should be used if the type is item, otherwise ignored

            public AchievementReward() {
            }

            /// <summary>
            /// Non-item rewards report the None block key whatever itemRewardType holds.
            /// </summary>
            public InventoryKey GetItemType() {
                if (this.type == AchievementReward.AchievementRewardType.Item) {
                    return this.itemRewardType;
                }
                return InventoryKey.GetNoneBlockKey();
            }
        }

        /// <summary>
        /// Requirement amounts and rewards per level, level n at index n - 1; the constructors
        /// differ only in how the reward list is built.
        /// </summary>
        public class AchievementData {
            int[] requirementAmounts = null;
            AchievementReward[] rewards;
            /// <summary>
            /// The reward count follows rewardAmounts, not requirementAmounts, so the two arrays
            /// are expected to have the same length.
            /// </summary>
            public AchievementData(int[] requirementAmounts, int[] rewardAmounts, AchievementReward.AchievementRewardType rewardType) {
                this.requirementAmounts = requirementAmounts;
                this.rewards = new AchievementReward[rewardAmounts.Length];
                for (int i = 0; i < this.rewards.Length; i++) {
                    this.rewards[i] = new AchievementReward();
                    this.rewards[i].amount = rewardAmounts[i];
                    this.rewards[i].type = rewardType;
                }
            }

            public AchievementData(int requirementAmount, int rewardAmount, AchievementReward.AchievementRewardType rewardType) {
                this.requirementAmounts = new int[] { requirementAmount };
                this.rewards = new AchievementReward[1];
                this.rewards[0] = new AchievementReward();
                this.rewards[0].amount = rewardAmount;
                this.rewards[0].type = rewardType;
            }

            public AchievementData(int[] requirementAmounts, InventoryKey[] rewardItems, int[] rewardAmounts, AchievementReward.AchievementRewardType rewardTypes = AchievementReward.AchievementRewardType.Item) {
                this.requirementAmounts = requirementAmounts;
                this.rewards = new AchievementReward[rewardAmounts.Length];
                for (int i = 0; i < this.rewards.Length; i++) {
                    this.rewards[i] = new AchievementReward();
                    this.rewards[i].amount = rewardAmounts[i];
                    this.rewards[i].type = rewardTypes;
                    this.rewards[i].itemRewardType = rewardItems[i];
                }
            }

            /// <summary>
            /// One reward per item, each with the same amount; Total uses this form with amount 1.
            /// </summary>
            public AchievementData(int[] requirementAmounts, InventoryKey[] rewardItems, int rewardAmounts = 1, AchievementReward.AchievementRewardType rewardTypes = AchievementReward.AchievementRewardType.Item) {
                this.requirementAmounts = requirementAmounts;
                this.rewards = new AchievementReward[rewardItems.Length];
                for (int i = 0; i < this.rewards.Length; i++) {
                    this.rewards[i] = new AchievementReward();
                    this.rewards[i].amount = rewardAmounts;
                    this.rewards[i].type = rewardTypes;
                    this.rewards[i].itemRewardType = rewardItems[i];
                }
            }

            public AchievementData(int[] requirementAmounts, InventoryKey rewardItems, int[] rewardAmounts, AchievementReward.AchievementRewardType rewardTypes = AchievementReward.AchievementRewardType.Item) {
                this.requirementAmounts = requirementAmounts;
                this.rewards = new AchievementReward[rewardAmounts.Length];
                for (int i = 0; i < this.rewards.Length; i++) {
                    this.rewards[i] = new AchievementReward();
                    this.rewards[i].amount = rewardAmounts[i];
                    this.rewards[i].type = rewardTypes;
                    this.rewards[i].itemRewardType = rewardItems;
                }
            }

            public AchievementData(int requirementAmount, InventoryKey rewardItem, int rewardAmount = 1, AchievementReward.AchievementRewardType rewardType = AchievementReward.AchievementRewardType.Item) {
                this.requirementAmounts = new int[] { requirementAmount };
                this.rewards = new AchievementReward[1];
                this.rewards[0] = new AchievementReward();
                this.rewards[0].itemRewardType = rewardItem;
                this.rewards[0].amount = rewardAmount;
                this.rewards[0].type = rewardType;
            }

            /// <summary>
            /// Takes a zero-based index and returns int.MaxValue outside the array, which no
            /// progress amount below that value reaches.
            /// </summary>
            public int GetAmountRequirement(int level) {
                if (this.requirementAmounts != null && level >= 0 && level < this.requirementAmounts.Length) {
                    return requirementAmounts[level];
                }
                return int.MaxValue; // Return a overflow number (so SimulateAchievementCompletion returns false
            }

            /// <summary>
            /// The number of levels, or -1 only when no requirements were given.
            /// </summary>
            public int GetMaxLevel() {
                if (this.requirementAmounts != null) {
                    return this.requirementAmounts.Length;
                }
                return -1;
            }

            public AchievementReward GetReward(int level) {
                if (this.rewards != null && level >= 0 && level < this.rewards.Length) {
                    return rewards[level];
                }
                return null;
            }
        }

        /// <summary>
        /// Compares levels completed with the level count, so Smasher, with 5 levels, counts as
        /// completed at a stored 5 or more.
        /// </summary>
        public bool HasCompletedAchievement(Achievement achievement) {
            if (this.achievementsCompletedStates[(int)achievement] >= this.achievementData[(int)achievement].GetMaxLevel()) {
                return true;
            } else {
                return false;
            }
        }

        public bool HasCompletedAchievementLevel(Achievement achievement, byte level) {
            if (this.achievementsCompletedStates[(int)achievement] >= level) {
                return true;
            } else {
                return false;
            }
        }

        public byte GetCurrentAchievementCompletionLevel(Achievement achievement) {
            return this.achievementsCompletedStates[(int)achievement];
        }

        public bool IsAchievementClientTriggered(Achievement achievement) {
            for (int i = 0; i < this.achievementsClientTriggered.Length; i++) {
                if (achievement == this.achievementsClientTriggered[i])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rewards are claimed strictly in order: with 1 claimed and 3 levels completed, level 2
        /// can be claimed but not 3, and level 2 is refused while completion is below 2.
        /// </summary>
        public bool CanClaimReward(Achievement achievement, int rewardLevel) {
            if (this.achievementRewardsClaimed[(int)achievement] + 1 == rewardLevel) {
                if (this.achievementsCompletedStates[(int)achievement] >= rewardLevel) {
                    return true;
                }
                return false;
            }
            return false;
        }

        // Does not count the Achievement_Count
        public int GetTotalAchievementsCount() {
            // Sums the level counts of every achievement except Total, which with the table above
            // gives 5+5+1+5+5+5+1+1+1+1 = 30.
            int allAchievementCount = 0;
            for (int i = 0; i < this.achievementData.Length; i++) {
                if (i != (int)Achievement.Total) {
                    allAchievementCount += this.achievementData[i].GetMaxLevel();
                }
            }
            return allAchievementCount;
        }

        /// <summary>
        /// Sums completed levels, again without Total, so it compares directly with
        /// GetTotalAchievementsCount.
        /// </summary>
        public int GetTotalAchievementsUnlocked() {
            int allAchievementUnlocked = 0;
            for (int i = 0; i < this.achievementsCompletedStates.Length; i++) {
                if (i != (int)Achievement.Total) {
                    allAchievementUnlocked += this.achievementsCompletedStates[i];
                }
            }
            return allAchievementUnlocked;
        }

        public int GetTotalAchievementsClaimed() {
            int rewardsClaimed = 0;
            for (int i = 0; i < this.achievementRewardsClaimed.Length; i++) {
                if (i != (int)Achievement.Total) {
                    rewardsClaimed += (int)this.achievementRewardsClaimed[i];
                }
            }
            return rewardsClaimed;
        }

        /// <summary>
        /// Takes a one-based level and returns null for 0 or past the last level.
        /// </summary>
        public AchievementReward GetReward(Achievement achievement, int level) {
            if (level > 0 && level <= this.achievementData[(int)achievement].GetMaxLevel()) {
                return this.achievementData[(int)achievement].GetReward(level - 1);
            }

            return null;
        }

        /// <summary>
        /// Completed levels double as the zero-based index of the next requirement: Smasher with 2
        /// levels done needs 100000, and once all levels are done this returns int.MaxValue.
        /// </summary>
        public int GetAmountRequirementForNextLevel(Achievement achievement) {
            return this.achievementData[(int)achievement].GetAmountRequirement(this.achievementsCompletedStates[(int)achievement]);
        }

        /// <summary>
        /// Takes a one-based level, so Hoarder level 1 reads index 0 and returns 20.
        /// </summary>
        public int GetAmountRequirementForLevel(Achievement achievement, byte lvl) {
            if (lvl == 0) {
                return 0; // Not achived at all (0 is the default reward got/requirement value)
            }
            return this.achievementData[(int)achievement].GetAmountRequirement(lvl - 1);
        }

        public int GetLastRewardLevelClaimed(Achievement achievement) {
            return this.achievementRewardsClaimed[(int)achievement];
        }

        public int GetAchievementMaxLevel(Achievement achievement) {
            return this.achievementData[(int)achievement].GetMaxLevel();
        }

        public int GetAchievementAmount(Achievement achievement) {
            return this.playerAchievementAmounts[(int)achievement];
        }

        /// <summary>
        /// Includes Total, unlike the totals above; any achievement with more levels completed than
        /// rewards claimed makes this false.
        /// </summary>
        public bool HasClaimedAllRewards() {
            for (int i = 0; i < this.achievementsCompletedStates.Length; i++) {
                if (this.achievementsCompletedStates[i] > this.achievementRewardsClaimed[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// GemFarmer with 1 level completed looks up index 1, 25000, so an amount of 30000 returns
        /// true. At the max level the lookup is out of range, and the int.MaxValue result makes it
        /// false.
        /// </summary>
        public bool CouldCompleteNextLevel(Achievement achievement, int amount) {
            byte nextLvl = (byte)(this.achievementsCompletedStates[(int)achievement] + 1);
            if (amount >= this.achievementData[(int)achievement].GetAmountRequirement(nextLvl - 1)) {
                return true;
            }

            return false;
        }

        public void SetLocalAchievementProgress(Achievement achievement, int progress) {
            this.playerAchievementAmounts[(int)achievement] = progress; // This just sets the amount, nothing else occurs
        }

        /// <summary>
        /// Sets the amount to that level's requirement, so Hoarder level 3 stores 60; level 0 and
        /// levels past the maximum change nothing.
        /// </summary>
        public void SetLocalAchievementLevel(Achievement achievement, byte lvl) {
            if (lvl == 0)
                return; // Not achieved at all (0 is the default reward got/requirement value)
            if (lvl <= this.achievementData[(int)achievement].GetMaxLevel()) {
                this.playerAchievementAmounts[(int)achievement] = this.achievementData[(int)achievement].GetAmountRequirement(lvl - 1); //If achieved, there cannot be progress
                this.achievementsCompletedStates[(int)achievement] = lvl;
            }
        }

        /// <summary>
        /// Accepts 0 up to the maximum level and ignores larger values.
        /// </summary>
        public void SetLocalAchievementRewardLevel(Achievement achievement, byte lvl) {
            if (lvl <= this.achievementData[(int)achievement].GetMaxLevel()) {
                this.achievementRewardsClaimed[(int)achievement] = lvl;
            }
        }

        /// <summary>
        /// Progress is stored as an int list, completion and claims as raw byte arrays.
        /// </summary>
        public void StoreToBSON(BSONObject storeToThisBSON) {
            storeToThisBSON[achievementCurrentValuesKey] = new List<int>(this.playerAchievementAmounts);
            storeToThisBSON[achievementsCompletedStatesKey] = achievementsCompletedStates;
            storeToThisBSON[achievementRewardsClaimedKey] = achievementRewardsClaimed;
        }

        /// <summary>
        /// Same merge rule as InstructionEventState: equal lengths replace each array, otherwise
        /// the overlap is copied, and all three keys must be present or nothing loads.
        /// </summary>
        public void ReadFromBSON(BSONObject bson) {
            if (!bson.ContainsKey(achievementCurrentValuesKey) || !bson.ContainsKey(achievementsCompletedStatesKey) || !bson.ContainsKey(achievementRewardsClaimedKey))
                return; //No Key - ignore  (compability - all older accounts don't have this feature so	
            List<int> playerAchievementAmountsLoaded = (List<int>)bson[achievementCurrentValuesKey];
            if (this.playerAchievementAmounts.Length == playerAchievementAmountsLoaded.Count) {
                this.playerAchievementAmounts = playerAchievementAmountsLoaded.ToArray(); //If the count is not in sync, it means that there is a patch
            } else {
                //Copy as much as possible
                for (int i = Math.Min(this.playerAchievementAmounts.Length, playerAchievementAmountsLoaded.Count), j = 0; j < i; j++) {
                    this.playerAchievementAmounts[j] = playerAchievementAmountsLoaded[j];
                }
            }

            byte[] achievementsCompletedStatesLoaded = (byte[])bson[achievementsCompletedStatesKey];
            if (achievementsCompletedStatesLoaded.Length == this.achievementsCompletedStates.Length) {
                this.achievementsCompletedStates = achievementsCompletedStatesLoaded; //If the count is not in sync, it means that there is a patch
            } else {
                //Copy as much as possible
                for (int i = Math.Min(achievementsCompletedStatesLoaded.Length, this.achievementsCompletedStates.Length), j = 0; j < i; j++) {
                    this.achievementsCompletedStates[j] = achievementsCompletedStatesLoaded[j];
                }
            }

            byte[] achievementRewardsClaimedLoaded = (byte[])bson[achievementRewardsClaimedKey];
            if (achievementRewardsClaimedLoaded.Length == this.achievementRewardsClaimed.Length) {
                this.achievementRewardsClaimed = achievementRewardsClaimedLoaded; //If the count is not in sync, it means that there is a patch
            } else {
                //Copy as much as possible
                for (int i = Math.Min(achievementRewardsClaimedLoaded.Length, this.achievementRewardsClaimed.Length), j = 0; j < i; j++) {
                    this.achievementRewardsClaimed[j] = achievementRewardsClaimedLoaded[j];
                }
            }
        }
    }

    public AchievementState achievementState = new AchievementState();

    #endregion

    #region HealthSystem

    /// <summary>
    /// Starts at full hit points; HitPlayer uses healTime to decide when health refills.
    /// </summary>
    public int health = ConfigData.playerHitPoints;
    public DateTime healTime = DateTime.MinValue;

    #endregion

    #region inventoryChanges

    /// <summary>
    /// The byte base keeps each item type within the eight bits InventoryKey packs into the key's
    /// top byte. The aliases below share values with the main members, and Count equals Currency
    /// rather than the number of members.
    /// </summary>
    public enum InventoryItemType : byte {
        Block,
        BlockBackground,
        Seed,
        BlockWater,
        WearableItem,
        Weapon,
        Throwable,
        Consumable,
        Blueprint,
        Familiar,
        FamiliarInProgress,
        FAMFood,
        Shard,
        Currency,
        Undefined,
        // Names other files use for the same item types.
        BlockFront = Block,
        Elements = Block,
        Simple = Block,
        Music = Block,
        Decoration = BlockBackground,
        FluidElements = BlockWater,
        BlockStandardSeed = Seed,
        Plant = Seed,
        Helmet = WearableItem,
        Sword = Weapon,
        FightingGear = Weapon,
        Gear = Throwable,
        blueprintsItem = Blueprint,
        Count = Currency,
    }

    public enum TutorialState {
        NotStarted,
        CharacterCreation,
        TutorialWorld,
        TutorialCompleted, //When this is reached, the player will never enter a tutorial again
        NONE = NotStarted
    }
    
    public enum Gender {
        Male,
        Female
    };
    
    // The hot spot that holds the item in the player's hand
    public enum HotSpotItemType {
        /// <summary>
        /// Shares TopArm's value, so it can be used directly as a hot spot index.
        /// </summary>
        Block = (int)AnimationHotSpots.TopArm
    };

    public enum HandItemType {
        Melee,
        Gun
    };

    /// <summary>
    /// Starting slot count from InventorySlotUpgrades, which a loaded record overwrites from its
    /// slots key.
    /// </summary>
    short inventorySlots = InventorySlotUpgrades.GetSlotCountAtStart();
    #endregion

    /// <summary>
    /// Orders the key array in GetInventoryAsOrderedByInventoryItemType.
    /// </summary>
    IComparer<InventoryKey> inventoryKeyComparer = new MyInventoryKeyOrderingClass();
}
