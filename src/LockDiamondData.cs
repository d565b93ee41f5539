/*
 * Holds the saved state of a LockDiamond block: owner id and name, an access list, open and
 * punching flags, and creation and last-activation times. GetAsBSON writes the base data and then
 * each field under its key. SetViaBSON reads the base data and then only the keys that are
 * present, while DoesValidate needs all seven keys. Access checks always let the owner id through,
 * and otherwise match the id part of each access-list entry.
 */
using System.Collections.Generic;

public class LockDiamondData : WorldItemBase, ILockWorld {
    /// <summary>
    /// Each key string is used both to write and to read its field, so renaming one changes the
    /// stored format and stops earlier documents from loading that field.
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
    /// Both times start at DateTime.MinValue and keep it until they are set or loaded from a
    /// document that has the key.
    /// </summary>
    public System.DateTime creationTime = System.DateTime.MinValue;

    private static readonly string lastActivatedTimeKey = "lastActivatedTime";
    public System.DateTime lastActivatedTime = System.DateTime.MinValue;


    public LockDiamondData() : base(0, World.BlockType.LockDiamond) {
    }
    public LockDiamondData(int itemId) : base(itemId, World.BlockType.LockDiamond) {
    }
    public override Kernys.Bson.BSONObject GetAsBSON() {
        Kernys.Bson.BSONObject bsonObj = new Kernys.Bson.BSONObject();
        // The base data goes first and is tagged with the runtime class name, so a subclass would
        // be tagged with its own name.
        WriteBaseDataToBSON(bsonObj, (this.GetType()).Name);
        bsonObj[LockDiamondData.playerWhoOwnsLockIdKey] = playerWhoOwnsLockId;
        bsonObj[LockDiamondData.playerWhoOwnsLockNameKey] = playerWhoOwnsLockName;
        bsonObj[LockDiamondData.playersWhoHaveAccessToLockKey] = playersWhoHaveAccessToLock;
        bsonObj[LockDiamondData.isOpenKey] = isOpen;
        bsonObj[LockDiamondData.punchingAllowedKey] = punchingAllowed;
        bsonObj[LockDiamondData.creationTimeKey] = creationTime;
        bsonObj[LockDiamondData.lastActivatedTimeKey] = lastActivatedTime;
        return bsonObj;
    }
    public override void SetViaBSON(Kernys.Bson.BSONObject bson) {
        // A field is overwritten only when its key is present. A missing key keeps the current
        // value, so a new instance keeps its defaults: empty owner, empty list, closed, punching
        // allowed.
        ReadBaseDataFromBSON(bson);
        if (bson.ContainsKey(LockDiamondData.playerWhoOwnsLockIdKey))
            playerWhoOwnsLockId = (string)bson[LockDiamondData.playerWhoOwnsLockIdKey];
        if (bson.ContainsKey(LockDiamondData.playerWhoOwnsLockNameKey)) {
            playerWhoOwnsLockName = (string)bson[LockDiamondData.playerWhoOwnsLockNameKey];
        }
        if (bson.ContainsKey(LockDiamondData.playersWhoHaveAccessToLockKey)) {
            playersWhoHaveAccessToLock = (List<string>)bson[LockDiamondData.playersWhoHaveAccessToLockKey];
        }
        if (bson.ContainsKey(LockDiamondData.isOpenKey)) {
            isOpen = (bool)bson[LockDiamondData.isOpenKey];
        }
        if (bson.ContainsKey(LockDiamondData.punchingAllowedKey)) {
            punchingAllowed = (bool)bson[LockDiamondData.punchingAllowedKey];
        }
        if (bson.ContainsKey(LockDiamondData.creationTimeKey)) {
            creationTime = (System.DateTime)bson[LockDiamondData.creationTimeKey];
        }
        if (bson.ContainsKey(LockDiamondData.lastActivatedTimeKey)) {
            lastActivatedTime = (System.DateTime)bson[LockDiamondData.lastActivatedTimeKey];
        }
    }
    public override bool DoesValidate(Kernys.Bson.BSONObject bson) {
        if (!ValidateKeys(bson)) return false;
        return true;
    }
    /// <summary>
    /// Validation fails if any one of the seven keys is missing, even though SetViaBSON alone would
    /// accept that document and keep the default.
    /// </summary>
    private bool ValidateKeys(Kernys.Bson.BSONObject bson) {
        if (!bson.ContainsKey(LockDiamondData.playerWhoOwnsLockIdKey) ||
            !bson.ContainsKey(LockDiamondData.playerWhoOwnsLockNameKey) ||
            !bson.ContainsKey(LockDiamondData.playersWhoHaveAccessToLockKey) ||
            !bson.ContainsKey(LockDiamondData.isOpenKey) ||
            !bson.ContainsKey(LockDiamondData.punchingAllowedKey) ||
            !bson.ContainsKey(LockDiamondData.creationTimeKey) ||
            !bson.ContainsKey(LockDiamondData.lastActivatedTimeKey))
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
    /// Closing turns the animation on and opening turns it off, so SetIsOpen(false) leaves isOpen
    /// false and isAnimationOn true.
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
    /// Stores the caller's list reference itself, so later changes to that list change the access
    /// list. A null here makes DoesPlayerHaveAccessToLock accept only the owner.
    /// </summary>
    public void SetPlayersWhoHaveAccessToLock(List<string> newPlayersWhoHaveAccessToLock) {
        playersWhoHaveAccessToLock = newPlayersWhoHaveAccessToLock;
    }
    /// <summary>
    /// Returns the live list, so edits made by the caller skip the size limit in
    /// AddPlayerToPlayersWhoHaveAccessToLock.
    /// </summary>
    public List<string> GetPlayersWhoHaveAccessToLock() {
        return playersWhoHaveAccessToLock;
    }
    public void AddPlayerToPlayersWhoHaveAccessToLock(string playerId) {
        // The add is skipped without notice once the list holds
        // ConfigData.playersWhoHaveAccessToLockMaxAmount entries. There is no duplicate check, so
        // adding the same string twice uses two slots.
        if (playersWhoHaveAccessToLock.Count < ConfigData.playersWhoHaveAccessToLockMaxAmount)
            playersWhoHaveAccessToLock.Add(playerId);
    }
    public void RemovePlayerFromPlayersWhoHaveAccessToLock(string playerId) {
        // List.Remove drops only the first entry equal to the whole string and does nothing when
        // none matches.
        playersWhoHaveAccessToLock.Remove(playerId);
    }
    public bool DoesPlayerHaveAccessToLock(string playerId) {
        if (playerWhoOwnsLockId.Equals(playerId))
            return true;
        if (playersWhoHaveAccessToLock != null && playersWhoHaveAccessToLock.Count > 0) {
            for (int i = 0; i < playersWhoHaveAccessToLock.Count; i++) {
                // Each entry is compared by the id that PlayerIdNameHelper takes out of it, not by
                // the whole entry string.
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
