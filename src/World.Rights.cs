/*
 * Locks and rights. A world lock (ILockWorld) covers the whole world; small locks (ILockSmall)
 * cover the map points in their lock map points list, and inside that area they rule instead of
 * the world lock. Who may change a map point: an admin always; where a lock rules, its owner, the
 * players it gives access to, and everyone while it is open; where no lock rules, everyone. A lock
 * block itself is changed only by its owner. World items are changed (wrench) by the players with
 * access to the lock that rules their map point; a locked portal is used only by them.
 */
using System;
using System.Collections.Generic;
using BasicTypes;

public partial class World
{
    /// <summary>
    /// A lock not activated for this long decays: anyone may break it.
    /// </summary>
    public static readonly int lockDecayTimeInDays = 30;

    private ILockWorld lockWorldHelper;
    private List<Vector2i> lockSmallPositions = new List<Vector2i>();

    #region lock helpers

    /// <summary>
    /// Finds the world's world lock again (after loading or after a lock is set or broken).
    /// </summary>
    public void SetLockWorldHelper()
    {
        lockWorldHelper = null;
        for (int x = 0; x < worldSizeX; x++)
        {
            for (int y = 0; y < worldSizeY; y++)
            {
                if (worldItemsData[x][y] is ILockWorld)
                {
                    lockWorldHelper = (ILockWorld)worldItemsData[x][y];
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Finds the world's small locks again (after loading or after a lock is set or broken).
    /// </summary>
    public void SetLockSmallHelper()
    {
        lockSmallPositions = new List<Vector2i>();
        for (int x = 0; x < worldSizeX; x++)
        {
            for (int y = 0; y < worldSizeY; y++)
            {
                if (worldItemsData[x][y] is ILockSmall)
                {
                    lockSmallPositions.Add(new Vector2i(x, y));
                }
            }
        }
    }

    /// <summary>
    /// The world lock, or null when the world has none.
    /// </summary>
    public ILockWorld GetLockWorldHelper()
    {
        return lockWorldHelper;
    }

    public bool DoesWorldHaveSmallLocks()
    {
        return lockSmallPositions.Count > 0;
    }

    /// <summary>
    /// The small lock whose area holds the map point, or null.
    /// </summary>
    public ILockSmall GetLockSmallOfMapPoint(Vector2i mapPoint)
    {
        for (int i = 0; i < lockSmallPositions.Count; i++)
        {
            ILockSmall lockSmall = GetWorldItemData(lockSmallPositions[i]) as ILockSmall;
            if (lockSmall == null)
            {
                continue;
            }
            if (lockSmallPositions[i] == mapPoint)
            {
                return lockSmall;
            }
            List<Vector2i> lockMapPoints = lockSmall.GetLockMapPoints();
            if (lockMapPoints != null && lockMapPoints.Contains(mapPoint))
            {
                return lockSmall;
            }
        }
        return null;
    }

    private static bool IsLockType(BlockType blockType)
    {
        return blockType >= BlockType.PowerLockBlock && blockType <= BlockType.AdvancedLockBlock;
    }

    private static string GetLockOwnerId(WorldItemBase lockItem)
    {
        if (lockItem is ILockWorld)
        {
            return ((ILockWorld)lockItem).GetPlayerWhoOwnsLockId();
        }
        if (lockItem is ILockSmall)
        {
            return ((ILockSmall)lockItem).GetPlayerWhoOwnsLockId();
        }
        return string.Empty;
    }

    /// <summary>
    /// How many map points a small lock of this type claims.
    /// </summary>
    public static int GetLockSmallAreaSize(BlockType lockType)
    {
        switch (lockType)
        {
            case BlockType.LockSmall:
                return 10;
            case BlockType.LockMedium:
                return 24;
            case BlockType.LockLarge:
            case BlockType.LockBattle:
                return 48;
            default:
                return 1;
        }
    }

    /// <summary>
    /// The area a small lock at lockMapPoint claims: its own point and then the nearest free map
    /// points around it, spreading through neighbours, until the lock type's size is reached. Map
    /// points of other small locks' areas are not taken; with ignoreEmptyArea, empty points (no
    /// block, background or water) are not taken either and the spread does not pass them.
    /// </summary>
    public List<Vector2i> GetNewLockMapPoints(BlockType lockType, Vector2i lockMapPoint, bool ignoreEmptyArea)
    {
        List<Vector2i> lockMapPoints = new List<Vector2i>();
        int maxCount = GetLockSmallAreaSize(lockType);
        HashSet<Vector2i> visited = new HashSet<Vector2i>();
        Queue<Vector2i> queue = new Queue<Vector2i>();
        queue.Enqueue(lockMapPoint);
        visited.Add(lockMapPoint);

        while (queue.Count > 0 && lockMapPoints.Count < maxCount)
        {
            Vector2i mapPoint = queue.Dequeue();
            lockMapPoints.Add(mapPoint);

            Vector2i[] neighbours = {
                new Vector2i(mapPoint.x, mapPoint.y + 1), new Vector2i(mapPoint.x + 1, mapPoint.y),
                new Vector2i(mapPoint.x, mapPoint.y - 1), new Vector2i(mapPoint.x - 1, mapPoint.y)
            };
            for (int i = 0; i < neighbours.Length; i++)
            {
                Vector2i neighbour = neighbours[i];
                if (visited.Contains(neighbour) || !IsMapPointInWorld(neighbour))
                {
                    continue;
                }
                visited.Add(neighbour);
                ILockSmall otherLock = GetLockSmallOfMapPoint(neighbour);
                if (otherLock != null && otherLock != GetWorldItemData(lockMapPoint))
                {
                    continue;
                }
                if (ignoreEmptyArea && GetBlockType(neighbour) == BlockType.None
                    && GetBlockBackgroundType(neighbour) == BlockType.None && GetBlockWaterType(neighbour) == BlockType.None)
                {
                    continue;
                }
                queue.Enqueue(neighbour);
            }
        }
        return lockMapPoints;
    }

    /// <summary>
    /// A lock decays when its owner has not activated it for lockDecayTimeInDays; then a player
    /// other than the owner breaks it by hitting it.
    /// </summary>
    public bool IsLockDecayedWhenPlayerHitsIt(WorldItemBase lockItem, string playerId)
    {
        DateTime lastActivatedTime;
        if (lockItem is ILockWorld)
        {
            lastActivatedTime = ((ILockWorld)lockItem).GetLastActivatedTime();
        }
        else if (lockItem is ILockSmall)
        {
            lastActivatedTime = ((ILockSmall)lockItem).GetLastActivatedTime();
        }
        else
        {
            return false;
        }

        if (GetLockOwnerId(lockItem) == playerId || lastActivatedTime == DateTime.MinValue)
        {
            return false;
        }
        return JalvovikTime.Get() - lastActivatedTime > TimeSpan.FromDays(lockDecayTimeInDays);
    }

    /// <summary>
    /// Whether the battle is on where the map point is: the battle flag of the small lock that
    /// rules it, else of the world lock.
    /// </summary>
    public bool IsBattleOn(Vector2i mapPoint)
    {
        ILockSmall lockSmall = GetLockSmallOfMapPoint(mapPoint);
        if (lockSmall != null)
        {
            return lockSmall is LockBattleData && ((LockBattleData)lockSmall).GetIsBattleOn();
        }
        if (lockWorldHelper is LockWorldBattleData)
        {
            return ((LockWorldBattleData)lockWorldHelper).GetIsBattleOn();
        }
        if (lockWorldHelper is LockWorldDarkData)
        {
            return ((LockWorldDarkData)lockWorldHelper).GetIsBattleOn();
        }
        if (lockWorldHelper is LockWorldData)
        {
            return ((LockWorldData)lockWorldHelper).GetIsBattleOn();
        }
        return false;
    }

    #endregion

    #region rights

    /// <summary>
    /// Whether the player may set, change or break what is at the map point (on the main layer
    /// when isBlockLayer). blockType names the block to be set there, or None.
    /// </summary>
    public bool DoesPlayerHaveRightToModifyMapPoint(Vector2i mapPoint, string playerId, bool isBlockLayer, BlockType blockType, PlayerData playerData)
    {
        if (!IsMapPointInWorld(mapPoint))
        {
            return false;
        }
        if (playerData != null && playerData.IsPlayerCurrentlyAdmin())
        {
            return true;
        }

        if (isBlockLayer && IsLockType(GetBlockType(mapPoint)))
        {
            return GetLockOwnerId(GetWorldItemData(mapPoint)) == playerId;
        }

        // A second world lock cannot be set, and no lock goes into an area that is not the player's.
        if (blockType != BlockType.None && IsLockType(blockType) && lockWorldHelper != null
            && ConfigData.IsBlockLockWorld(blockType))
        {
            return false;
        }

        ILockSmall lockSmall = GetLockSmallOfMapPoint(mapPoint);
        if (lockSmall != null)
        {
            return (lockSmall.GetIsOpen() && !IsLockType(blockType)) || lockSmall.DoesPlayerHaveAccessToLock(playerId);
        }
        if (lockWorldHelper != null)
        {
            return (lockWorldHelper.GetIsOpen() && !IsLockType(blockType)) || lockWorldHelper.DoesPlayerHaveAccessToLock(playerId);
        }
        return true;
    }

    /// <summary>
    /// Whether the player may change the settings of the world item at the map point: an admin,
    /// or one with access to the lock that rules it; a lock itself only its owner; anyone where no
    /// lock rules.
    /// </summary>
    public bool DoesPlayerHaveRightToModifyItemData(Vector2i mapPoint, PlayerData playerData)
    {
        if (playerData == null || !IsMapPointInWorld(mapPoint))
        {
            return false;
        }
        if (playerData.IsPlayerCurrentlyAdmin())
        {
            return true;
        }

        string playerId = playerData.playerId;
        WorldItemBase item = GetWorldItemData(mapPoint);
        if (item is ILockWorld || item is ILockSmall)
        {
            return GetLockOwnerId(item) == playerId;
        }

        ILockSmall lockSmall = GetLockSmallOfMapPoint(mapPoint);
        if (lockSmall != null)
        {
            return lockSmall.DoesPlayerHaveAccessToLock(playerId);
        }
        if (lockWorldHelper != null)
        {
            return lockWorldHelper.DoesPlayerHaveAccessToLock(playerId);
        }
        return true;
    }

    /// <summary>
    /// The name of the owner of the lock that rules the map point, or empty.
    /// </summary>
    public string GetOwnerOfTheMapPoint(Vector2i mapPoint)
    {
        ILockSmall lockSmall = GetLockSmallOfMapPoint(mapPoint);
        if (lockSmall != null)
        {
            return lockSmall.GetPlayerWhoOwnsLockName();
        }
        if (lockWorldHelper != null)
        {
            return lockWorldHelper.GetPlayerWhoOwnsLockName();
        }
        return string.Empty;
    }

    /// <summary>
    /// A player cannot put a solid block into the empty map point he stands in.
    /// </summary>
    public bool CanPlayerSetBlockByPlayerPointAndTargetPoint(Vector2i playerMapPoint, Vector2i targetMapPoint, BlockType blockType, PlayerData playerData)
    {
        if (playerMapPoint == targetMapPoint && GetBlockType(targetMapPoint) == BlockType.None
            && blockType != BlockType.None && ConfigData.DoesBlockHaveCollider(blockType))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The world's sky can be changed by anyone in a world without a world lock, else by the
    /// players with access to it.
    /// </summary>
    public bool CanPlayerChangeBackgroundLockCheck(string playerId)
    {
        return lockWorldHelper == null || lockWorldHelper.DoesPlayerHaveAccessToLock(playerId);
    }

    /// <summary>
    /// A locked portal is used only by the players who may change it.
    /// </summary>
    public bool DoesPlayerHaveRightToGoPortal(PlayerData playerData, Vector2i mapPoint)
    {
        IPortal portal = GetWorldItemData(mapPoint) as IPortal;
        if (portal == null || !portal.GetIsLocked())
        {
            return true;
        }
        return DoesPlayerHaveRightToModifyItemData(mapPoint, playerData);
    }

    /// <summary>
    /// Whether the player may come out of the portal at the map point (entering the world by its
    /// entry point).
    /// </summary>
    public bool CheckCanPlayerUsePortal(PlayerData playerData, Vector2i mapPoint)
    {
        return IsMapPointInWorld(mapPoint) && DoesPlayerHaveRightToGoPortal(playerData, mapPoint);
    }

    /// <summary>
    /// A portal leading into this world must name an entry point that a portal here has (or none).
    /// </summary>
    public bool ValidatePortalEntry(Vector2i mapPoint)
    {
        IPortal portal = GetWorldItemData(mapPoint) as IPortal;
        if (portal == null)
        {
            return false;
        }
        string targetWorld = portal.GetTargetWorldID();
        bool isThisWorld = targetWorld == string.Empty || targetWorld.ToUpper() == worldName.ToUpper();
        if (isThisWorld && portal.GetTargetEntryPointID() != string.Empty)
        {
            return GetPortalByEntryPointID(portal.GetTargetEntryPointID()) != null;
        }
        return true;
    }

    /// <summary>
    /// The portal whose own entry point id is this one, or null.
    /// </summary>
    public WorldItemBase GetPortalByEntryPointID(string entryPointID)
    {
        if (string.IsNullOrEmpty(entryPointID))
        {
            return null;
        }
        for (int x = 0; x < worldSizeX; x++)
        {
            for (int y = 0; y < worldSizeY; y++)
            {
                IPortal portal = worldItemsData[x][y] as IPortal;
                if (portal != null && portal.GetEntryPointID() == entryPointID)
                {
                    return worldItemsData[x][y];
                }
            }
        }
        return null;
    }

    #endregion
}
