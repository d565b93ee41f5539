/*
 * Contract for a small lock that claims an area of map points. It holds the owner's ID and name,
 * an open flag, an ignore-empty-area flag, the list of players granted access, and creation and
 * last-activation times. Unlike the world lock it covers explicit map points and has no punching
 * setting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public interface ILockSmall
{
    void SetPlayerWhoOwnsLockId(string    newPlayerId);
    string GetPlayerWhoOwnsLockId();

    void SetPlayerWhoOwnsLockName(string newPlayerName);
    string GetPlayerWhoOwnsLockName();
    void SetIsOpen( bool    newIsOpen );
    bool GetIsOpen();
    void SetIgnoreEmptyArea(bool newIgnoreEmptyArea);
    bool GetIgnoreEmptyArea();
    /// <summary>
    /// The map point list is given whole and returned whole; ReleaseLockMapPoints is a separate
    /// call on that same list.
    /// </summary>
    void SetLockMapPoints( List<BasicTypes.Vector2i> newLockMapPoints);
    List<BasicTypes.Vector2i> GetLockMapPoints();
    void ReleaseLockMapPoints();
    void SetPlayersWhoHaveAccessToLock( List<string>    newPlayersWhoHaveAccessToLock);
    List<string>    GetPlayersWhoHaveAccessToLock();
    /// <summary>
    /// Access can be granted or revoked one player ID at a time, as well as by replacing the whole
    /// list.
    /// </summary>
    void AddPlayerToPlayersWhoHaveAccessToLock(string    playerId);
    void RemovePlayerFromPlayersWhoHaveAccessToLock(string    playerId);
    bool DoesPlayerHaveAccessToLock(string    playerId);
    void SetCreationTime( DateTime    time);
    DateTime GetCreationTime();
    void SetLastActivatedTime( DateTime    time);
    DateTime GetLastActivatedTime();
}
