/*
 * Why a player is picked from the world: lock trade, clan or friend.
 */
using UnityEngine;

public enum SelectPlayerFromWorldType
{
    SelectForLockTrade,
    SelectForClan,
    SelectForFriend
}
