/*
 * Contract for a lock over a whole world. It tracks the owner's ID and name, an open flag, whether
 * punching is allowed, the player IDs granted access, and creation and last-activation times. It
 * mirrors the small lock, but has no map points or empty-area flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public interface ILockWorld
{
    void SetPlayerWhoOwnsLockId(string    newPlayerId);
    string GetPlayerWhoOwnsLockId();

    void SetPlayerWhoOwnsLockName(string newPlayerName);
    string GetPlayerWhoOwnsLockName();
    void SetIsOpen( bool    newIsOpen );
    bool GetIsOpen();

    /// <summary>
    /// Punching permission exists only on this world-level contract.
    /// </summary>
    void SetIsPunchingAllowed( bool newPunchingAllowed );
    bool GetIsPunchingAllowed();
    void SetPlayersWhoHaveAccessToLock( List<string>    newPlayersWhoHaveAccessToLock);
    List<string>    GetPlayersWhoHaveAccessToLock();
    void AddPlayerToPlayersWhoHaveAccessToLock(string    playerId);
    void RemovePlayerFromPlayersWhoHaveAccessToLock(string    playerId);
    bool DoesPlayerHaveAccessToLock(string    playerId);
    void SetCreationTime( DateTime    time);
    DateTime GetCreationTime();
    void SetLastActivatedTime( DateTime    time);
    DateTime GetLastActivatedTime();
}
