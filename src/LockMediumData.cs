/*
 * Holds the saved state of a LockMedium block: owner id and name, an access list, an open flag, an
 * ignoreEmptyArea flag, map points, and creation and last-activation times. Saving writes the base
 * data and then the eight fields, with the points converted by Vector2i.ListToBSON. Loading reads
 * only the keys present and converts the points back with ListFromBSON. Validation needs all eight
 * keys. The owner id always passes the access check, and anyone else needs an access entry whose
 * extracted id matches.
 */
using System.Collections.Generic;

public class LockMediumData : WorldItemBase, ILockSmall {
    /// <summary>
    /// GetAsBSON, SetViaBSON and ValidateKeys all use these key strings, so a change here changes
    /// what each of them expects in stored documents.
    /// </summary>
    private static readonly string playerWhoOwnsLockIdKey = "playerWhoOwnsLockId";
    public string playerWhoOwnsLockId = string.Empty;

    private static readonly string playerWhoOwnsLockNameKey = "playerWhoOwnsLockName";
    public string playerWhoOwnsLockName = string.Empty;

    private static readonly string playersWhoHaveAccessToLockKey = "playersWhoHaveAccessToLock";
    public List<string> playersWhoHaveAccessToLock = new List<string>();

    private static readonly string isOpenKey = "isOpen";
    public bool isOpen = false;

    private static readonly string ignoreEmptyAreaKey = "ignoreEmptyArea";
    public bool ignoreEmptyArea = false;

    private static readonly string lockMapPointsKey = "lockMapPoints";
    /// <summary>
    /// Grid points stored with the lock. They start as an empty list and are emptied in place by
    /// ReleaseLockMapPoints.
    /// </summary>
    public List<BasicTypes.Vector2i> lockMapPoints = new List<BasicTypes.Vector2i>();

    private static readonly string creationTimeKey = "creationTime";
    /// <summary>
    /// Both times stay at DateTime.MinValue until assigned or read from a document that holds the
    /// key.
    /// </summary>
    public System.DateTime creationTime = System.DateTime.MinValue;

    private static readonly string lastActivatedTimeKey = "lastActivatedTime";
    public System.DateTime lastActivatedTime = System.DateTime.MinValue;


    public LockMediumData() : base(0, World.BlockType.LockMedium) {
    }
    public LockMediumData(int itemId) : base(itemId, World.BlockType.LockMedium) {
    }
    public override Kernys.Bson.BSONObject GetAsBSON() {
        Kernys.Bson.BSONObject bsonObj = new Kernys.Bson.BSONObject();
        // The base data is tagged with the runtime class name before any lock field is added.
        WriteBaseDataToBSON(bsonObj, (this.GetType()).Name);
        bsonObj[LockMediumData.playerWhoOwnsLockIdKey] = playerWhoOwnsLockId;
        bsonObj[LockMediumData.playerWhoOwnsLockNameKey] = playerWhoOwnsLockName;
        bsonObj[LockMediumData.playersWhoHaveAccessToLockKey] = playersWhoHaveAccessToLock;
        bsonObj[LockMediumData.isOpenKey] = isOpen;
        bsonObj[LockMediumData.ignoreEmptyAreaKey] = ignoreEmptyArea;
        // Unlike the access list, which is assigned directly, the points are converted with
        // Vector2i.ListToBSON, and SetViaBSON reverses this with ListFromBSON.
        bsonObj[LockMediumData.lockMapPointsKey] = BasicTypes.Vector2i.ListToBSON(lockMapPoints);
        bsonObj[LockMediumData.creationTimeKey] = creationTime;
        bsonObj[LockMediumData.lastActivatedTimeKey] = lastActivatedTime;
        return bsonObj;
    }
    public override void SetViaBSON(Kernys.Bson.BSONObject bson) {
        // Keys are read only when present. An absent key keeps the current value, so a new
        // instance stays with an empty owner, empty lists, closed, and ignoreEmptyArea false.
        ReadBaseDataFromBSON(bson);
        if (bson.ContainsKey(LockMediumData.playerWhoOwnsLockIdKey))
            playerWhoOwnsLockId = (string)bson[LockMediumData.playerWhoOwnsLockIdKey];
        if (bson.ContainsKey(LockMediumData.playerWhoOwnsLockNameKey)) {
            playerWhoOwnsLockName = (string)bson[LockMediumData.playerWhoOwnsLockNameKey];
        }
        if (bson.ContainsKey(LockMediumData.playersWhoHaveAccessToLockKey)) {
            playersWhoHaveAccessToLock = (List<string>)bson[LockMediumData.playersWhoHaveAccessToLockKey];
        }
        if (bson.ContainsKey(LockMediumData.isOpenKey)) {
            isOpen = (bool)bson[LockMediumData.isOpenKey];
        }
        if (bson.ContainsKey(LockMediumData.ignoreEmptyAreaKey)) {
            ignoreEmptyArea = (bool)bson[LockMediumData.ignoreEmptyAreaKey];
        }
        if (bson.ContainsKey(LockMediumData.lockMapPointsKey)) {
            lockMapPoints = BasicTypes.Vector2i.ListFromBSON(bson[LockMediumData.lockMapPointsKey]);
        }
        if (bson.ContainsKey(LockMediumData.creationTimeKey)) {
            creationTime = (System.DateTime)bson[LockMediumData.creationTimeKey];
        }
        if (bson.ContainsKey(LockMediumData.lastActivatedTimeKey)) {
            lastActivatedTime = (System.DateTime)bson[LockMediumData.lastActivatedTimeKey];
        }
    }
    public override bool DoesValidate(Kernys.Bson.BSONObject bson) {
        if (!ValidateKeys(bson)) return false;
        return true;
    }
    private bool ValidateKeys(Kernys.Bson.BSONObject bson) {
        // Every one of the eight field keys is required. A single missing key fails validation,
        // even though SetViaBSON would still load that document with defaults.
        if (!bson.ContainsKey(LockMediumData.playerWhoOwnsLockIdKey) ||
            !bson.ContainsKey(LockMediumData.playerWhoOwnsLockNameKey) ||
            !bson.ContainsKey(LockMediumData.playersWhoHaveAccessToLockKey) ||
            !bson.ContainsKey(LockMediumData.isOpenKey) ||
            !bson.ContainsKey(LockMediumData.ignoreEmptyAreaKey) ||
            !bson.ContainsKey(LockMediumData.lockMapPointsKey) ||
            !bson.ContainsKey(LockMediumData.creationTimeKey) ||
            !bson.ContainsKey(LockMediumData.lastActivatedTimeKey))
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
    public void SetIgnoreEmptyArea(bool newIgnoreEmptyArea) {
        ignoreEmptyArea = newIgnoreEmptyArea;
    }
    public bool GetIgnoreEmptyArea() {
        return ignoreEmptyArea;
    }
    /// <summary>
    /// The given list is stored by reference, so later changes the caller makes to it are saved by
    /// the next GetAsBSON.
    /// </summary>
    public void SetLockMapPoints(List<BasicTypes.Vector2i> newLockMapPoints) {
        lockMapPoints = newLockMapPoints;
    }
    public List<BasicTypes.Vector2i> GetLockMapPoints() {
        return lockMapPoints;
    }
    /// <summary>
    /// The stored list is cleared rather than replaced, so any list passed to SetLockMapPoints or
    /// returned by GetLockMapPoints is emptied as well.
    /// </summary>
    public void ReleaseLockMapPoints() {
        lockMapPoints.Clear();
    }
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
        // Nothing is added once the list reaches ConfigData.playersWhoHaveAccessToLockMaxAmount
        // entries. Duplicates are not checked, so a repeated string uses another slot.
        if (playersWhoHaveAccessToLock.Count < ConfigData.playersWhoHaveAccessToLockMaxAmount)
            playersWhoHaveAccessToLock.Add(playerId);
    }
    public void RemovePlayerFromPlayersWhoHaveAccessToLock(string playerId) {
        // Removes only the first entry exactly equal to the given string, and nothing if there is
        // no match.
        playersWhoHaveAccessToLock.Remove(playerId);
    }
    public bool DoesPlayerHaveAccessToLock(string playerId) {
        if (playerWhoOwnsLockId.Equals(playerId))
            return true;
        // The null test covers a null list set through SetPlayersWhoHaveAccessToLock. Only the
        // owner check above can grant access then.
        if (playersWhoHaveAccessToLock != null && playersWhoHaveAccessToLock.Count > 0) {
            for (int i = 0; i < playersWhoHaveAccessToLock.Count; i++) {
                // Only the id that PlayerIdNameHelper extracts from each entry has to equal
                // playerId, not the whole entry string.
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
