/*
 * The world lock's saved state: owner id and name, the players given access, the open flag (open
 * lets everyone build), whether punching other players is allowed, the battle flag, and its
 * creation and last activation times. Shaped like its sibling LockWorldDarkData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Kernys.Bson;



public class LockWorldData : WorldItemBase, ILockWorld
{
    //Vars
    #region VARS

    //bson keys
    static readonly string playerWhoOwnsLockIdKey = "playerWhoOwnsLockId";
    static readonly string playerWhoOwnsLockNameKey = "playerWhoOwnsLockName";
    static readonly string playersWhoHaveAccessToLockKey = "playersWhoHaveAccessToLock";
    static readonly string isOpenKey = "isOpen";
    static readonly string punchingAllowedKey = "punchingAllowed";
    static readonly string creationTimeKey = "creationTime";
    static readonly string lastActivatedTimeKey = "lastActivatedTime";
    static readonly string isBattleOnKey = "isBattleOn";

    //vars
    public bool isOpen = false; //example for a world that has an open/close state
    public bool isBattleOn = false;
    public string playerWhoOwnsLockId = string.Empty; //e.g. init with the player id of the data creator
    public string playerWhoOwnsLockName = string.Empty; //e.g. init with the player name of the data creator
    public List<string> playersWhoHaveAccessToLock = new List<string>(); //e.g. can contain a list of players that can use the lock
    public bool punchingAllowed = true; //can be set so the lock holder can decide if he wants punching to be allowed or not
    public DateTime creationTime = DateTime.MinValue; //set the time the world get created
    public DateTime lastActivatedTime = DateTime.MinValue; //set the time the world is get changed

    #endregion //VARS


    //Network methods
    #region NETWORK

    //constructor required for the WorldDataDictionary
    public LockWorldData() : base(0, World.BlockType.LockWorld) { }

    //constructor required for the WorldItemFactory
    public LockWorldData(int itemId) : base(itemId, World.BlockType.LockWorld) { }

    //methods for network, saving and loading
    public override BSONObject GetAsBSON()
    {
        BSONObject myData = new BSONObject();

        WriteBaseDataToBSON(myData, this.GetType().Name);

        //custom data for save and load
        myData[playerWhoOwnsLockIdKey] = playerWhoOwnsLockId;
        myData[playerWhoOwnsLockNameKey] = playerWhoOwnsLockName;
        myData[playersWhoHaveAccessToLockKey] = playersWhoHaveAccessToLock;
        myData[isOpenKey] = isOpen;
        myData[punchingAllowedKey] = punchingAllowed;
        myData[creationTimeKey] = creationTime;
        myData[lastActivatedTimeKey] = lastActivatedTime;
        myData[isBattleOnKey] = isBattleOn;

        return myData;
    }

    public override void SetViaBSON(BSONObject bson)
    {
        ReadBaseDataFromBSON(bson);

        //custom data for save and load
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

    //validates a BSON from the server to be no manipulated with "cheating" values
    public override bool DoesValidate(BSONObject bson)
    {
        if (!ValidateKeys(bson))
        {
            return false;
        }

        return true;
    }

    //used internal for validation above
    bool ValidateKeys(BSONObject bson)
    {
        return bson.ContainsKey(playerWhoOwnsLockIdKey) &&
               bson.ContainsKey(playerWhoOwnsLockNameKey) &&
               bson.ContainsKey(playersWhoHaveAccessToLockKey) &&
               bson.ContainsKey(isOpenKey) &&
               bson.ContainsKey(punchingAllowedKey) &&
               bson.ContainsKey(creationTimeKey) &&
               bson.ContainsKey(lastActivatedTimeKey) &&
               bson.ContainsKey(isBattleOnKey);
    }

    #endregion //NETWORK


    //Methods
    #region METHODS

    public void SetPlayerWhoOwnsLockId(string newPlayerId)
    {
        this.playerWhoOwnsLockId = newPlayerId;
    }

    public string GetPlayerWhoOwnsLockId()
    {
        return this.playerWhoOwnsLockId;
    }

    public void SetPlayerWhoOwnsLockName(string newPlayerName)
    {
        this.playerWhoOwnsLockName = newPlayerName;
    }

    public string GetPlayerWhoOwnsLockName()
    {
        return this.playerWhoOwnsLockName;
    }

    public void SetIsOpen(bool newIsOpen)
    {
        this.isOpen = newIsOpen;
        isAnimationOn = !isOpen;
    }

    public bool GetIsOpen()
    {
        return this.isOpen;
    }

    public void SetIsPunchingAllowed(bool newPunchingAllowed)
    {
        this.punchingAllowed = newPunchingAllowed;
    }

    public bool GetIsPunchingAllowed()
    {
        return this.punchingAllowed;
    }

    public void SetPlayersWhoHaveAccessToLock(List<string> newPlayersWhoHaveAccessToLock)
    {
        this.playersWhoHaveAccessToLock = newPlayersWhoHaveAccessToLock;
    }

    public List<string> GetPlayersWhoHaveAccessToLock()
    {
        return this.playersWhoHaveAccessToLock;
    }

    public void AddPlayerToPlayersWhoHaveAccessToLock(string playerId)
    {
        if (this.playersWhoHaveAccessToLock.Count < ConfigData.playersWhoHaveAccessToLockMaxAmount)
        {
            this.playersWhoHaveAccessToLock.Add(playerId);
        }
    }

    public void RemovePlayerFromPlayersWhoHaveAccessToLock(string playerId)
    {
        this.playersWhoHaveAccessToLock.Remove(playerId);
    }

    public bool DoesPlayerHaveAccessToLock(string playerId)
    {
        if (this.playerWhoOwnsLockId.Equals(playerId))
            return true;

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
        this.creationTime = time;
    }

    public DateTime GetCreationTime()
    {
        return this.creationTime;
    }

    public void SetLastActivatedTime(DateTime time)
    {
        this.lastActivatedTime = time;
    }

    public DateTime GetLastActivatedTime()
    {
        return this.lastActivatedTime;
    }

    public void SetIsBattleOn(bool newIsBattleOn)
    {
        this.isBattleOn = newIsBattleOn;
    }

    public bool GetIsBattleOn()
    {
        return this.isBattleOn;
    }

    public World.BlockType GetBlockType()
    {
        return blockType;
    }

    #endregion //METHODS
}
