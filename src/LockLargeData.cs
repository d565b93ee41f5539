/*
 * Holds the saved state of a LockLarge block: owner id and name, an access list, an open flag, an
 * ignoreEmptyArea flag, a list of map points, and creation and last-activation times. GetAsBSON
 * writes the base data and the eight fields, turning the points into BSON through
 * Vector2i.ListToBSON. SetViaBSON reads back only the keys present, using Vector2i.ListFromBSON
 * for the points. DoesValidate needs all eight keys. The owner always has access, and other
 * players need an access entry whose extracted id matches.
 */
using System.Collections.Generic;

public class LockLargeData : WorldItemBase, ILockSmall {
    /// <summary>
    /// Each key string both writes and reads its field, so renaming one changes the stored format
    /// and stops earlier documents from loading that field.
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
    /// Grid points stored with the lock. They start empty and are emptied in place by
    /// ReleaseLockMapPoints.
    /// </summary>
    public List<BasicTypes.Vector2i> lockMapPoints = new List<BasicTypes.Vector2i>();

    private static readonly string creationTimeKey = "creationTime";
    /// <summary>
    /// Both times start at DateTime.MinValue and keep it until set or loaded from a document that
    /// has the key.
    /// </summary>
    public System.DateTime creationTime = System.DateTime.MinValue;

    private static readonly string lastActivatedTimeKey = "lastActivatedTime";
    public System.DateTime lastActivatedTime = System.DateTime.MinValue;


    public LockLargeData() : base(0, World.BlockType.LockLarge) {
    }
    public LockLargeData(int itemId) : base(itemId, World.BlockType.LockLarge) {
    }
    public override Kernys.Bson.BSONObject GetAsBSON() {
        Kernys.Bson.BSONObject bsonObj = new Kernys.Bson.BSONObject();
        WriteBaseDataToBSON(bsonObj, (this.GetType()).Name);
        bsonObj[LockLargeData.playerWhoOwnsLockIdKey] = playerWhoOwnsLockId;
        bsonObj[LockLargeData.playerWhoOwnsLockNameKey] = playerWhoOwnsLockName;
        bsonObj[LockLargeData.playersWhoHaveAccessToLockKey] = playersWhoHaveAccessToLock;
        bsonObj[LockLargeData.isOpenKey] = isOpen;
        bsonObj[LockLargeData.ignoreEmptyAreaKey] = ignoreEmptyArea;
        // The points go through Vector2i.ListToBSON, unlike the access list, which is assigned as
        // it is. SetViaBSON uses the matching ListFromBSON to read them back.
        bsonObj[LockLargeData.lockMapPointsKey] = BasicTypes.Vector2i.ListToBSON(lockMapPoints);
        bsonObj[LockLargeData.creationTimeKey] = creationTime;
        bsonObj[LockLargeData.lastActivatedTimeKey] = lastActivatedTime;
        return bsonObj;
    }
    public override void SetViaBSON(Kernys.Bson.BSONObject bson) {
        // A field changes only when its key is present. A missing key keeps the current value, so
        // a new instance keeps an empty owner, empty lists, closed, and ignoreEmptyArea false.
        ReadBaseDataFromBSON(bson);
        if (bson.ContainsKey(LockLargeData.playerWhoOwnsLockIdKey))
            playerWhoOwnsLockId = (string)bson[LockLargeData.playerWhoOwnsLockIdKey];
        if (bson.ContainsKey(LockLargeData.playerWhoOwnsLockNameKey)) {
            playerWhoOwnsLockName = (string)bson[LockLargeData.playerWhoOwnsLockNameKey];
        }
        if (bson.ContainsKey(LockLargeData.playersWhoHaveAccessToLockKey)) {
            playersWhoHaveAccessToLock = (List<string>)bson[LockLargeData.playersWhoHaveAccessToLockKey];
        }
        if (bson.ContainsKey(LockLargeData.isOpenKey)) {
            isOpen = (bool)bson[LockLargeData.isOpenKey];
        }
        if (bson.ContainsKey(LockLargeData.ignoreEmptyAreaKey)) {
            ignoreEmptyArea = (bool)bson[LockLargeData.ignoreEmptyAreaKey];
        }
        if (bson.ContainsKey(LockLargeData.lockMapPointsKey)) {
            lockMapPoints = BasicTypes.Vector2i.ListFromBSON(bson[LockLargeData.lockMapPointsKey]);
        }
        if (bson.ContainsKey(LockLargeData.creationTimeKey)) {
            creationTime = (System.DateTime)bson[LockLargeData.creationTimeKey];
        }
        if (bson.ContainsKey(LockLargeData.lastActivatedTimeKey)) {
            lastActivatedTime = (System.DateTime)bson[LockLargeData.lastActivatedTimeKey];
        }
    }
    public override bool DoesValidate(Kernys.Bson.BSONObject bson) {
        if (!ValidateKeys(bson)) return false;
        return true;
    }
    private bool ValidateKeys(Kernys.Bson.BSONObject bson) {
        // All eight field keys must exist. One missing key fails validation, although SetViaBSON
        // would load such a document with defaults.
        if (!bson.ContainsKey(LockLargeData.playerWhoOwnsLockIdKey) ||
            !bson.ContainsKey(LockLargeData.playerWhoOwnsLockNameKey) ||
            !bson.ContainsKey(LockLargeData.playersWhoHaveAccessToLockKey) ||
            !bson.ContainsKey(LockLargeData.isOpenKey) ||
            !bson.ContainsKey(LockLargeData.ignoreEmptyAreaKey) ||
            !bson.ContainsKey(LockLargeData.lockMapPointsKey) ||
            !bson.ContainsKey(LockLargeData.creationTimeKey) ||
            !bson.ContainsKey(LockLargeData.lastActivatedTimeKey))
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
    /// The animation flag is set to the opposite of the open state, so SetIsOpen(false) gives
    /// isAnimationOn true.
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
    /// Keeps the caller's list by reference, so later changes to that list show up here and in the
    /// next GetAsBSON.
    /// </summary>
    public void SetLockMapPoints(List<BasicTypes.Vector2i> newLockMapPoints) {
        lockMapPoints = newLockMapPoints;
    }
    public List<BasicTypes.Vector2i> GetLockMapPoints() {
        return lockMapPoints;
    }
    /// <summary>
    /// Clears the stored list in place rather than replacing it, so any list passed to
    /// SetLockMapPoints or returned by GetLockMapPoints is emptied too.
    /// </summary>
    public void ReleaseLockMapPoints() {
        lockMapPoints.Clear();
    }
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
        // Skipped without notice once the list holds
        // ConfigData.playersWhoHaveAccessToLockMaxAmount entries. No duplicate check is made, so
        // the same string added twice takes two slots.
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
        // The null test covers a null list set through SetPlayersWhoHaveAccessToLock. In that case
        // only the owner check above can grant access.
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
