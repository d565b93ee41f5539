/*
 * Holds the saved state of a LockGold block: owner id and name, an access list, open and punching
 * flags, and creation and last-activation times. Saving writes the base data and then the seven
 * fields. Loading reads the base data and then whichever of those keys exist, and validation needs
 * every one of them. Access is granted to the owner id, or to any entry whose extracted id
 * matches.
 */
using System.Collections.Generic;

public class LockGoldData : WorldItemBase, ILockWorld {
    /// <summary>
    /// These key strings are shared by GetAsBSON, SetViaBSON and ValidateKeys, so a change here
    /// changes what all three expect in stored documents.
    /// </summary>
    private static readonly string playerWhoOwnsLockIdKey = "playerWhoOwnsLockId";
    public string playerWhoOwnsLockId = string.Empty;

    private static readonly string playerWhoOwnsLockNameKey = "playerWhoOwnsLockName";
    public string playerWhoOwnsLockName = string.Empty;

    private static readonly string playersWhoHaveAccessToLockKey = "playersWhoHaveAccessToLock";
    public List<string> playersWhoHaveAccessToLock = new List<string>();

    private static readonly string isOpenKey = "isOpen";
    public bool isOpen = false;

    private static readonly string punchingAllowedKey = "punchingAllowed";
    public bool punchingAllowed = true;

    private static readonly string creationTimeKey = "creationTime";
    /// <summary>
    /// Both times stay at DateTime.MinValue until they are assigned or read from a document that
    /// holds the key.
    /// </summary>
    public System.DateTime creationTime = System.DateTime.MinValue;

    private static readonly string lastActivatedTimeKey = "lastActivatedTime";
    public System.DateTime lastActivatedTime = System.DateTime.MinValue;


    public LockGoldData() : base(0, World.BlockType.LockGold) {
    }
    public LockGoldData(int itemId) : base(itemId, World.BlockType.LockGold) {
    }
    public override Kernys.Bson.BSONObject GetAsBSON() {
        Kernys.Bson.BSONObject bsonObj = new Kernys.Bson.BSONObject();
        // The base data is tagged with the runtime class name before the lock fields are added.
        WriteBaseDataToBSON(bsonObj, (this.GetType()).Name);
        bsonObj[LockGoldData.playerWhoOwnsLockIdKey] = playerWhoOwnsLockId;
        bsonObj[LockGoldData.playerWhoOwnsLockNameKey] = playerWhoOwnsLockName;
        bsonObj[LockGoldData.playersWhoHaveAccessToLockKey] = playersWhoHaveAccessToLock;
        bsonObj[LockGoldData.isOpenKey] = isOpen;
        bsonObj[LockGoldData.punchingAllowedKey] = punchingAllowed;
        bsonObj[LockGoldData.creationTimeKey] = creationTime;
        bsonObj[LockGoldData.lastActivatedTimeKey] = lastActivatedTime;
        return bsonObj;
    }
    public override void SetViaBSON(Kernys.Bson.BSONObject bson) {
        // Keys are read only if present. An absent key keeps the current value, so a new instance
        // stays with an empty owner, an empty list, closed, and punching allowed.
        ReadBaseDataFromBSON(bson);
        if (bson.ContainsKey(LockGoldData.playerWhoOwnsLockIdKey))
            playerWhoOwnsLockId = (string)bson[LockGoldData.playerWhoOwnsLockIdKey];
        if (bson.ContainsKey(LockGoldData.playerWhoOwnsLockNameKey)) {
            playerWhoOwnsLockName = (string)bson[LockGoldData.playerWhoOwnsLockNameKey];
        }
        if (bson.ContainsKey(LockGoldData.playersWhoHaveAccessToLockKey)) {
            playersWhoHaveAccessToLock = (List<string>)bson[LockGoldData.playersWhoHaveAccessToLockKey];
        }
        if (bson.ContainsKey(LockGoldData.isOpenKey)) {
            isOpen = (bool)bson[LockGoldData.isOpenKey];
        }
        if (bson.ContainsKey(LockGoldData.punchingAllowedKey)) {
            punchingAllowed = (bool)bson[LockGoldData.punchingAllowedKey];
        }
        if (bson.ContainsKey(LockGoldData.creationTimeKey)) {
            creationTime = (System.DateTime)bson[LockGoldData.creationTimeKey];
        }
        if (bson.ContainsKey(LockGoldData.lastActivatedTimeKey)) {
            lastActivatedTime = (System.DateTime)bson[LockGoldData.lastActivatedTimeKey];
        }
    }
    public override bool DoesValidate(Kernys.Bson.BSONObject bson) {
        if (!ValidateKeys(bson)) return false;
        return true;
    }
    private bool ValidateKeys(Kernys.Bson.BSONObject bson) {
        // All seven field keys must be present. Lacking even one fails validation, even though
        // SetViaBSON would load such a document using defaults.
        if (!bson.ContainsKey(LockGoldData.playerWhoOwnsLockIdKey) ||
            !bson.ContainsKey(LockGoldData.playerWhoOwnsLockNameKey) ||
            !bson.ContainsKey(LockGoldData.playersWhoHaveAccessToLockKey) ||
            !bson.ContainsKey(LockGoldData.isOpenKey) ||
            !bson.ContainsKey(LockGoldData.punchingAllowedKey) ||
            !bson.ContainsKey(LockGoldData.creationTimeKey) ||
            !bson.ContainsKey(LockGoldData.lastActivatedTimeKey))
            return false;
        return true;
    }

    public void SetPlayerWhoOwnsLockId(string newPlayerId) {
        playerWhoOwnsLockId = newPlayerId;
    }
    public string GetPlayerWhoOwnsLockId() {
        return playerWhoOwnsLockId;
    }
    public void SetPlayerWhoOwnsLockName(string newPlayerName) {
        playerWhoOwnsLockName = newPlayerName;
    }
    public string GetPlayerWhoOwnsLockName() {
        return playerWhoOwnsLockName;
    }
    /// <summary>
    /// isAnimationOn always ends as the opposite of isOpen: opening stops the animation and closing
    /// starts it.
    /// </summary>
    public void SetIsOpen(bool newIsOpen) {
        //Set
        isOpen = newIsOpen;
        if (isOpen == false)
            isAnimationOn = true;
        else
            isAnimationOn = false;
    }
    public bool GetIsOpen() {
        return isOpen;
    }
    public void SetIsPunchingAllowed(bool newPunchingAllowed) {
        punchingAllowed = newPunchingAllowed;
    }
    public bool GetIsPunchingAllowed() {
        return punchingAllowed;
    }
    /// <summary>
    /// The given list is kept by reference, not copied. Passing null leaves only the owner with
    /// access in DoesPlayerHaveAccessToLock.
    /// </summary>
    public void SetPlayersWhoHaveAccessToLock(List<string> newPlayersWhoHaveAccessToLock) {
        playersWhoHaveAccessToLock = newPlayersWhoHaveAccessToLock;
    }
    /// <summary>
    /// Hands out the stored list itself, so changes made through it are not held to the size limit
    /// in the add method.
    /// </summary>
    public List<string> GetPlayersWhoHaveAccessToLock() {
        return playersWhoHaveAccessToLock;
    }
    public void AddPlayerToPlayersWhoHaveAccessToLock(string playerId) {
        // Once the list is at ConfigData.playersWhoHaveAccessToLockMaxAmount entries the call does
        // nothing. Entries are not checked for duplicates, so a repeated string fills another
        // slot.
        if (playersWhoHaveAccessToLock.Count < ConfigData.playersWhoHaveAccessToLockMaxAmount)
            playersWhoHaveAccessToLock.Add(playerId);
    }
    public void RemovePlayerFromPlayersWhoHaveAccessToLock(string playerId) {
        // Removes only the first entry exactly equal to the given string, and nothing if there is
        // no match.
        playersWhoHaveAccessToLock.Remove(playerId);
    }
    public bool DoesPlayerHaveAccessToLock(string playerId) {
        // The owner is accepted without needing an entry in the access list.
        if (playerWhoOwnsLockId.Equals(playerId))
            return true;
        if (playersWhoHaveAccessToLock != null && playersWhoHaveAccessToLock.Count > 0) {
            for (int i = 0; i < playersWhoHaveAccessToLock.Count; i++) {
                // Entries are matched by the id that PlayerIdNameHelper extracts, so only that
                // part of each entry has to equal playerId.
                if (PlayerIdNameHelper.GetPlayerIdFromCombined(playersWhoHaveAccessToLock[i]).Equals(playerId))
                    return true;
            }
        }
        return false;
    }
    public void SetCreationTime(System.DateTime time) {
        creationTime = time;
    }
    public System.DateTime GetCreationTime() {
        return creationTime;
    }
    public void SetLastActivatedTime(System.DateTime time) {
        lastActivatedTime = time;
    }
    public System.DateTime GetLastActivatedTime() {
        return lastActivatedTime;
    }
}
