/*
 * Holds the state of a platinum lock block: owner id and name, the access list, whether it is
 * open, whether punching is allowed, its creation and last-activation times, and a battle flag.
 * GetAsBSON writes eight keys after the base data. SetViaBSON restores any that are present and
 * keeps current values for the rest, and DoesValidate requires all eight.
 * DoesPlayerHaveAccessToLock grants access to the owner first, then to access-list entries matched
 * by their id part. Lists pass between caller and lock by reference and are never copied.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;
using static World;

public class LockPlatinumData : WorldItemBase, ILockWorld
{
    private static readonly string playerWhoOwnsLockIdKey = "playerWhoOwnsLockId";
    private static readonly string playerWhoOwnsLockNameKey = "playerWhoOwnsLockName";
    private static readonly string playersWhoHaveAccessToLockKey = "playersWhoHaveAccessToLock";
    private static readonly string isOpenKey = "isOpen";
    private static readonly string punchingAllowedKey = "punchingAllowed";
    private static readonly string creationTimeKey = "creationTime";
    private static readonly string lastActivatedTimeKey = "lastActivatedTime";
    private static readonly string isBattleOnKey = "isBattleOn";

    public string playerWhoOwnsLockId = String.Empty;
    public string playerWhoOwnsLockName = String.Empty;
    public List<string> playersWhoHaveAccessToLock = new List<string>();
    public bool isOpen = false;
    /// <summary>
    /// Defaults to true, so a document without this key loads with punching allowed, even though
    /// DoesValidate would reject that document.
    /// </summary>
    public bool punchingAllowed = true;
    public DateTime creationTime = DateTime.MinValue;
    public DateTime lastActivatedTime = DateTime.MinValue;
    public bool isBattleOn = false;

    public LockPlatinumData() : base(0, World.BlockType.LockPlatinum) { }

    public LockPlatinumData(int itemId) : base(itemId, World.BlockType.LockPlatinum) { }

    public override BSONObject GetAsBSON()
    {
        BSONObject bsonObject = new BSONObject();
        WriteBaseDataToBSON(bsonObject, GetType().Name);
        bsonObject[playerWhoOwnsLockIdKey] = playerWhoOwnsLockId;
        bsonObject[playerWhoOwnsLockNameKey] = playerWhoOwnsLockName;
        // The access list goes into the document as the List object itself and is read back with a
        // List<string> cast.
        bsonObject[playersWhoHaveAccessToLockKey] = playersWhoHaveAccessToLock;
        bsonObject[isOpenKey] = isOpen;
        bsonObject[punchingAllowedKey] = punchingAllowed;
        bsonObject[creationTimeKey] = creationTime;
        bsonObject[lastActivatedTimeKey] = lastActivatedTime;
        bsonObject[isBattleOnKey] = isBattleOn;

        return bsonObject;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);
        if (bson.ContainsKey(playerWhoOwnsLockIdKey))
        {
            playerWhoOwnsLockId = (string)bson[playerWhoOwnsLockIdKey];
        }
        if (bson.ContainsKey(playerWhoOwnsLockNameKey))
        {
            playerWhoOwnsLockName = (string)bson[playerWhoOwnsLockNameKey];
        }
        if (bson.ContainsKey(playersWhoHaveAccessToLockKey))
        {
            playersWhoHaveAccessToLock = (List<string>)bson[playersWhoHaveAccessToLockKey];
        }
        if (bson.ContainsKey(isOpenKey))
        {
            isOpen = (bool)bson[isOpenKey];
        }
        if (bson.ContainsKey(punchingAllowedKey))
        {
            punchingAllowed = (bool)bson[punchingAllowedKey];
        }
        if (bson.ContainsKey(creationTimeKey))
        {
            creationTime = (DateTime)bson[creationTimeKey];
        }
        if (bson.ContainsKey(lastActivatedTimeKey))
        {
            lastActivatedTime = (DateTime)bson[lastActivatedTimeKey];
        }
        if (bson.ContainsKey(isBattleOnKey))
        {
            isBattleOn = (bool)bson[isBattleOnKey];
        }
    }

    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson)) return false;
        return true;
    }

    /// <summary>
    /// Presence checks only; value types and base-class keys are not examined.
    /// </summary>
    private bool ValidateKeys(BSONObject bson)
    {
        if (!bson.ContainsKey(playerWhoOwnsLockIdKey)) return false;
        if (!bson.ContainsKey(playerWhoOwnsLockNameKey)) return false;
        if (!bson.ContainsKey(playersWhoHaveAccessToLockKey)) return false;
        if (!bson.ContainsKey(isOpenKey)) return false;
        if (!bson.ContainsKey(punchingAllowedKey)) return false;
        if (!bson.ContainsKey(creationTimeKey)) return false;
        if (!bson.ContainsKey(lastActivatedTimeKey)) return false;
        if (!bson.ContainsKey(isBattleOnKey)) return false;
        return true;
    }

    public void SetPlayerWhoOwnsLockId(string newPlayerId)
    {
        playerWhoOwnsLockId = newPlayerId;
    }

    public string GetPlayerWhoOwnsLockId()
    {
        return playerWhoOwnsLockId;
    }

    public void SetPlayerWhoOwnsLockName(string newPlayerName)
    {
        playerWhoOwnsLockName = newPlayerName;
    }

    public string GetPlayerWhoOwnsLockName()
    {
        return playerWhoOwnsLockName;
    }

    public void SetIsOpen(bool newIsOpen)
    {
        isOpen = newIsOpen;
        // The animation runs exactly when the lock is closed: opening sets isAnimationOn false,
        // and closing sets it true.
        isAnimationOn = !isOpen;
    }

    public bool GetIsOpen()
    {
        return isOpen;
    }

    public void SetIsPunchingAllowed(bool newPunchingAllowed)
    {
        punchingAllowed = newPunchingAllowed;
    }

    public bool GetIsPunchingAllowed()
    {
        return punchingAllowed;
    }

    /// <summary>
    /// Stores the caller's list reference, so the list can exceed the size cap that
    /// AddPlayerToPlayersWhoHaveAccessToLock enforces.
    /// </summary>
    public void SetPlayersWhoHaveAccessToLock(List<string> newPlayersWhoHaveAccessToLock)
    {
        playersWhoHaveAccessToLock = newPlayersWhoHaveAccessToLock;
    }

    public List<string> GetPlayersWhoHaveAccessToLock()
    {
        return playersWhoHaveAccessToLock;
    }

    /// <summary>
    /// Ignores the add once the list holds ConfigData.playersWhoHaveAccessToLockMaxAmount entries,
    /// and does not check for duplicates; with a cap of 5 and 5 entries, a sixth id is dropped.
    /// </summary>
    public void AddPlayerToPlayersWhoHaveAccessToLock(string playerId)
    {
        if (playersWhoHaveAccessToLock.Count < ConfigData.playersWhoHaveAccessToLockMaxAmount)
        {
            playersWhoHaveAccessToLock.Add(playerId);
        }
    }

    /// <summary>
    /// Removes only the first entry equal to the whole string passed in; an entry whose id part
    /// matches but whose full text differs stays.
    /// </summary>
    public void RemovePlayerFromPlayersWhoHaveAccessToLock(string playerId)
    {
        playersWhoHaveAccessToLock.Remove(playerId);
    }

    /// <summary>
    /// The owner match uses exact string equality, while list entries are reduced with
    /// PlayerIdNameHelper.GetPlayerIdFromCombined first. A null or empty list leaves only the owner
    /// with access.
    /// </summary>
    public bool DoesPlayerHaveAccessToLock(string playerId)
    {
        // check for locker
        if (playerWhoOwnsLockId.Equals(playerId)) return true;

        // check for player in list
        if (playersWhoHaveAccessToLock != null && playersWhoHaveAccessToLock.Count > 0)
        {
            for (int i = 0; i < playersWhoHaveAccessToLock.Count; i++)
            {
                if (PlayerIdNameHelper.GetPlayerIdFromCombined(playersWhoHaveAccessToLock[i]).Equals(playerId))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The times change only through these setters or SetViaBSON; DateTime.MinValue remains until
    /// one of them runs.
    /// </summary>
    public void SetCreationTime(DateTime time)
    {
        creationTime = time;
    }

    public DateTime GetCreationTime()
    {
        return creationTime;
    }

    public void SetLastActivatedTime(DateTime time)
    {
        lastActivatedTime = time;
    }

    public DateTime GetLastActivatedTime()
    {
        return lastActivatedTime;
    }

    /// <summary>
    /// isBattleOn is independent of isOpen and is not touched by SetIsOpen.
    /// </summary>
    public void SetIsBattleOn(bool newIsBattleOn)
    {
        isBattleOn = newIsBattleOn;
    }

    public bool GetIsBattleOn()
    {
        return isBattleOn;
    }

    public BlockType GetBlockType()
    {
        return blockType;
    }
}
