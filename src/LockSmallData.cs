/*
 * Holds the saved state of a small lock item: the owner's id and name, a capped list of other
 * players allowed to use it, an open flag, the map points it claims, and two timestamps. GetAsBSON
 * writes the base item data and then every field under fixed keys. SetViaBSON reads them back in
 * the same shape, so the key strings are the stored format. DoesValidate demands all eight keys,
 * while SetViaBSON loads whichever keys are present and keeps the current values for the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernys.Bson;
using BasicTypes;
using UnityEngine;

public class LockSmallData : WorldItemBase, ILockSmall
{
    /// <summary>
    /// These strings are the stored field names; renaming one makes documents saved earlier load
    /// without that field.
    /// </summary>
    private static readonly string playerWhoOwnsLockIdKey = "playerWhoOwnsLockId";
    private static readonly string playerWhoOwnsLockNameKey = "playerWhoOwnsLockName";
    private static readonly string playersWhoHaveAccessToLockKey = "playersWhoHaveAccessToLock";
    private static readonly string isOpenKey = "isOpen";
    private static readonly string ignoreEmptyAreaKey = "ignoreEmptyArea";
    private static readonly string lockMapPointsKey = "lockMapPoints";
    private static readonly string creationTimeKey = "creationTime";
    private static readonly string lastActivatedTimeKey = "lastActivatedTime";
    
    public string playerWhoOwnsLockId = String.Empty;
    public string playerWhoOwnsLockName = String.Empty;
    /// <summary>
    /// DoesPlayerHaveAccessToLock passes each entry through
    /// PlayerIdNameHelper.GetPlayerIdFromCombined before comparing, so entries are kept in that
    /// helper's combined form rather than as bare ids.
    /// </summary>
    public List<string> playersWhoHaveAccessToLock = new List<string>();
    public bool isOpen = false;
    public bool ignoreEmptyArea = false;
    public List<Vector2i> lockMapPoints = new List<Vector2i>();
    /// <summary>
    /// DateTime.MinValue stands for a time not yet set or loaded.
    /// </summary>
    public DateTime creationTime = DateTime.MinValue;
    public DateTime lastActivatedTime = DateTime.MinValue;
    
    public LockSmallData() : base(0, World.BlockType.LockSmall)
    {

    }

    public LockSmallData(int itemId) : base(itemId, World.BlockType.LockSmall)
    {

    }

    #region Interfaces implementations

    public override BSONObject GetAsBSON()
    {
        BSONObject tBSONObject = new BSONObject();

        // Base item data is written first, tagged with the runtime type name from GetType().
        WriteBaseDataToBSON(tBSONObject, GetType().Name);

        tBSONObject[playerWhoOwnsLockIdKey] = playerWhoOwnsLockId;
        tBSONObject[playerWhoOwnsLockNameKey] = playerWhoOwnsLockName;
        tBSONObject[playersWhoHaveAccessToLockKey] = playersWhoHaveAccessToLock;
        tBSONObject[isOpenKey] = isOpen;
        tBSONObject[ignoreEmptyAreaKey] = ignoreEmptyArea;
        tBSONObject[lockMapPointsKey] = Vector2i.ListToBSON(lockMapPoints);
        tBSONObject[creationTimeKey] = creationTime;
        tBSONObject[lastActivatedTimeKey] = lastActivatedTime;

        return tBSONObject;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        // Base fields are restored before this type's keys. Each key below is optional: a missing
        // one leaves its field unchanged, which is the declared default for a new instance.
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
        if (bson.ContainsKey(ignoreEmptyAreaKey))
        {
            ignoreEmptyArea = (bool)bson[ignoreEmptyAreaKey];
        }
        if (bson.ContainsKey(lockMapPointsKey))
        {
            lockMapPoints = Vector2i.ListFromBSON(bson[lockMapPointsKey]);
        }
        if (bson.ContainsKey(creationTimeKey))
        {
            creationTime = (System.DateTime)bson[creationTimeKey];
        }
        if (bson.ContainsKey(lastActivatedTimeKey))
        {
            lastActivatedTime = (System.DateTime)bson[lastActivatedTimeKey];
        }
    }

    /// <summary>
    /// Checks only that all eight keys exist, not their types or values; a document missing any one
    /// fails here even though SetViaBSON could still load it.
    /// </summary>
    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
        {
            return false;
        }
            
        return true;
    }

    private bool ValidateKeys(BSONObject bson)
    {
        return bson.ContainsKey(playerWhoOwnsLockIdKey)
               && bson.ContainsKey(playerWhoOwnsLockNameKey)
               && bson.ContainsKey(playersWhoHaveAccessToLockKey)
               && bson.ContainsKey(isOpenKey)
               && bson.ContainsKey(ignoreEmptyAreaKey)
               && bson.ContainsKey(lockMapPointsKey)
               && bson.ContainsKey(creationTimeKey)
               && bson.ContainsKey(lastActivatedTimeKey);
    }

    #endregion
    
    #region ILockSmall implementation
    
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
        // The inherited animation flag is the inverse of the open state: opening the lock turns
        // isAnimationOn off, and closing it turns it on.
        isAnimationOn = !isOpen;
    }

    public bool GetIsOpen()
    {
        return isOpen;
    }

    public void SetIgnoreEmptyArea(bool newIgnoreEmptyArea)
    {
        ignoreEmptyArea = newIgnoreEmptyArea;
    }

    public bool GetIgnoreEmptyArea()
    {
        return ignoreEmptyArea;
    }

    /// <summary>
    /// Keeps the caller's list object itself, so later changes made through either reference are
    /// shared, including ReleaseLockMapPoints clearing it.
    /// </summary>
    public void SetLockMapPoints(List<Vector2i> newLockMapPoints)
    {
        lockMapPoints = newLockMapPoints;
    }

    public List<Vector2i> GetLockMapPoints()
    {
        return lockMapPoints;
    }
    
    /// <summary>
    /// Empties the existing list in place rather than replacing it, so a reference obtained from
    /// GetLockMapPoints also becomes empty.
    /// </summary>
    public void ReleaseLockMapPoints()
    {
        lockMapPoints.Clear();
    }

    public void SetPlayersWhoHaveAccessToLock(List<string> newPlayersWhoHaveAccessToLock)
    {
        playersWhoHaveAccessToLock = newPlayersWhoHaveAccessToLock;
    }

    public List<string> GetPlayersWhoHaveAccessToLock()
    {
        return playersWhoHaveAccessToLock;
    }
    
    public void AddPlayerToPlayersWhoHaveAccessToLock(string playerId)
    {
        // When the list already holds ConfigData.playersWhoHaveAccessToLockMaxAmount entries, the
        // add is dropped without notice. No duplicate check is made, so the same entry added twice
        // takes two slots.
        if (playersWhoHaveAccessToLock.Count < ConfigData.playersWhoHaveAccessToLockMaxAmount)
        {
            playersWhoHaveAccessToLock.Add(playerId);
        }
    }
    
    public void RemovePlayerFromPlayersWhoHaveAccessToLock(string playerId)
    {
        // List.Remove deletes only the first entry equal to the given string and does nothing if
        // none matches.
        playersWhoHaveAccessToLock.Remove(playerId);
    }
    
    /// <summary>
    /// The owner passes on an exact id match; otherwise each access entry is decoded to an id and
    /// compared. Example: with owner "A" and one entry for "B", asking for "B" fails the owner
    /// test, decodes the entry to "B" and returns true, while asking for "C" returns false. A null
    /// or empty list ends in false.
    /// </summary>
    public bool DoesPlayerHaveAccessToLock(string playerId)
    {
        if (playerWhoOwnsLockId.Equals(playerId))
        {
            return true;
        }
        
        if (playersWhoHaveAccessToLock != null && playersWhoHaveAccessToLock.Count > 0)
        {
            for (int i = 0; i < playersWhoHaveAccessToLock.Count; i++)
            {
                if (PlayerIdNameHelper.GetPlayerIdFromCombined(playersWhoHaveAccessToLock[i]).Equals(playerId))
                {
                    return true;
                }
            }
        }

        return false;
    }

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
    
    #endregion
}
