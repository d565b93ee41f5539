/*
 * Builds and updates the scene objects for the water layer of each map cell, the tree visuals, and
 * the local player. Each water cell shows one of three visuals (a sprite, a plain quad, or an
 * alternative quad), tracked per cell in parallel arrays. A nonzero X or Y offset animation speed
 * for the block type selects a quad; otherwise a sprite is used. Changing a cell also refreshes
 * the water and the solid block in the cell below (y - 1), so those two cells must be kept in
 * step. Trees live in the trees dictionary, keyed by map point, and their renderers in
 * treeSpriteRenderers, keyed by the tree object; both dictionaries are updated together. SetPlayer
 * must run before SetPlayerPosition, because only SetPlayer creates the player object.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using BasicTypes;

public partial class WorldController : MonoBehaviour
{
#region Water

    /// <summary>
    /// Creates a plain water quad at cell (x, y) after clearing whatever visual the cell held. It
    /// records the quad in blockWaterGameObjects, blockWaterQuadTransforms and
    /// blockWaterQuadSetSortingOrder, so later code finds it by cell index.
    /// </summary>
    private void InstantiateBlockWaterQuad(int x, int y)
    {
        // Clearing first leaves the cell with one visual. Without this step, an old sprite or quad
        // would stay under blockWaterLayer with no array slot pointing at it.
        DestroyBlockWaterSpriteOrQuad(x, y);

        GameObject newQuad = Instantiate(quadPrefab, ConvertMapPointToWorldPoint(x, y), quadPrefab.transform.rotation);
        newQuad.transform.name = ConfigData.blockQuadName;
        newQuad.transform.SetParent(blockWaterLayer.transform);
        blockWaterGameObjects[x, y] = newQuad;

        blockWaterQuadTransforms[x, y] = newQuad.transform;
        blockWaterQuadSetSortingOrder[x, y] = blockWaterQuadTransforms[x, y].GetComponent<SetSortingOrder>();
    }

    /// <summary>
    /// Mirrors InstantiateBlockWaterQuad, but uses the alternative prefab and the alternative
    /// transform and sorting-order arrays. The plain quad and sprite slots for the cell are left
    /// holding destroyed objects, which Unity's overloaded equality then reports as null.
    /// </summary>
    private void InstantiateBlockWaterQuadAlternative(int x, int y)
    {
        DestroyBlockWaterSpriteOrQuad(x, y);

        GameObject newQuadAlternative = Instantiate(quadAlternativePrefab, ConvertMapPointToWorldPoint(x, y), quadAlternativePrefab.transform.rotation);
        newQuadAlternative.transform.name = ConfigData.blockQuadAlternativeName;
        newQuadAlternative.transform.SetParent(blockWaterLayer.transform);
        blockWaterGameObjects[x, y] = newQuadAlternative;

        blockWaterQuadAlternativeTransforms[x, y] = newQuadAlternative.transform;
        blockWaterQuadAlternativeSetSortingOrder[x, y] = blockWaterQuadAlternativeTransforms[x, y].GetComponent<SetSortingOrder>();
    }

    /// <summary>
    /// Destroys every visual the cell may hold without clearing the array slots. DestroyImmediate
    /// acts at once, so a new object created later in the same call never sits beside the old one,
    /// and later "== null" checks on these slots already pass.
    /// </summary>
    private void DestroyBlockWaterSpriteOrQuad(int x, int y)
    {
        if (blockWaterSpriteTransforms[x, y] != null)
        {
            DestroyImmediate(blockWaterSpriteTransforms[x, y].gameObject);
        }

        if (blockWaterQuadTransforms[x, y] != null)
        {
            DestroyImmediate(blockWaterQuadTransforms[x, y].gameObject);
        }

        if (blockWaterQuadAlternativeTransforms[x, y] != null)
        {
            DestroyImmediate(blockWaterQuadAlternativeTransforms[x, y].gameObject);
        }
    }

    /// <summary>
    /// Public entry point for water changes. BlockType.None removes the cell's water object and
    /// gives the cell below its alternative look. Any other type is applied either through a
    /// coroutine (useNormalChange true) or at once (false). Only the coroutine path waits
    /// timeToWait, plays a sound and shakes the block. isLocalPlayer only affects the sound
    /// distance.
    /// </summary>
    public void ChangeBlockWater(World.BlockType blockType, Vector2i mapPoint, bool useNormalChange, bool isLocalPlayer, float timeToWait = 0f)
    {
        if (blockType == World.BlockType.None)
        {
            // Only a cell that still has an object gets the solid-block refresh below. The
            // water-below refresh at the next "mapPoint.y > 0" runs either way.
            if (blockWaterGameObjects[mapPoint.x, mapPoint.y] != null)
            {
                DestroyImmediate(blockWaterGameObjects[mapPoint.x, mapPoint.y]);

                // Row 0 has no cell below it, so this guard keeps the y - 1 index in range.
                if (mapPoint.y > 0)
                {
                    if (blockWaterGameObjects[mapPoint.x, mapPoint.y] == null || (blockWaterGameObjects[mapPoint.x, mapPoint.y] != null && blockWaterGameObjects[mapPoint.x, mapPoint.y].activeSelf == false))
                    {
                        // The solid block below switches to alternative sprite 0 of its type only
                        // if it is shown and such a sprite exists. Otherwise it keeps its current
                        // sprite.
                        if (blockGameObjects[mapPoint.x, mapPoint.y - 1] != null && blockGameObjects[mapPoint.x, mapPoint.y - 1].activeSelf && ControllerHelper.genericStorage.GetBlockAlternativeSprite(world.GetBlockType(mapPoint.x, mapPoint.y - 1), 0) != null)
                        {
                            blockSpriteRenderers[mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockAlternativeSprite(world.GetBlockType(mapPoint.x, mapPoint.y - 1), 0);
                        }
                    }
                }
            }

            // The water below takes its alternative look. An animating type (either offset speed
            // nonzero) gets an alternative quad with the alternative shared material; any other
            // type gets alternative sprite 0. Both branches require the water object below to be
            // active and an alternative sprite to exist for its type.
            if (mapPoint.y > 0)
            {
                if (ConfigData.GetOffsetAnimationSpeedX(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)) != 0f || ConfigData.GetOffsetAnimationSpeedY(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)) != 0f)
                {
                    if (blockWaterGameObjects[mapPoint.x, mapPoint.y - 1].activeSelf && ControllerHelper.genericStorage.GetBlockAlternativeSprite(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1), 0) != null)
                    {
                        if (blockWaterQuadAlternativeTransforms[mapPoint.x, mapPoint.y - 1] == null)
                        {
                            // Creating the alternative quad also destroys the plain quad and
                            // sprite of the cell below, so that cell switches visual kind.
                            InstantiateBlockWaterQuadAlternative(mapPoint.x, mapPoint.y - 1);
                        }

                        blockWaterQuadAlternativeTransforms[mapPoint.x, mapPoint.y - 1].gameObject.SetActive(true);
                        // The bool argument after the null is true on every alternative-quad call
                        // in this file and false on every plain-quad call. Keep that pairing when
                        // adding calls.
                        SetQuadHelper(blockWaterQuadAlternativeTransforms[mapPoint.x, mapPoint.y - 1], world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1), ControllerHelper.genericStorage.GetAlternativeSharedMaterial(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)), ConfigData.GetOffsetAnimationSpeedX(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)), ConfigData.GetOffsetAnimationSpeedY(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)), null, true, null, null, null, null, null, null, null, null);
                    }
                }
                else
                {
                    if (blockWaterGameObjects[mapPoint.x, mapPoint.y - 1] != null && blockWaterGameObjects[mapPoint.x, mapPoint.y - 1].activeSelf && ControllerHelper.genericStorage.GetBlockAlternativeSprite(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1), 0) != null)
                    {
                        blockWaterSpriteRenderers[mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockAlternativeSprite(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1), 0);
                    }
                }
            }
        }
        else
        {
            if (useNormalChange)
            {
                // Deferred path. The coroutine applies the change with a shake and plays the
                // create sound. A StartCoroutine call with no yield reached still runs to
                // completion inside this call.
                StartCoroutine(WaitToChangeBlockWater(timeToWait, blockType, mapPoint, isLocalPlayer));
            }
            else
            {
                ChangeBlockWaterHelper(blockType, mapPoint, false);
            }
        }
    }

    /// <summary>
    /// Waits only for a positive timeToWait; zero or less applies the change in the same frame. The
    /// sound distance is 0 for the local player; for anyone else it is the distance from the local
    /// player to the cell's world point.
    /// </summary>
    private IEnumerator WaitToChangeBlockWater(float timeToWait, World.BlockType blockType, Vector2i mapPoint, bool isLocalPlayer)
    {
        if (timeToWait > 0f)
        {
            yield return new WaitForSeconds(timeToWait);
        }

        ChangeBlockWaterHelper(blockType, mapPoint, true);
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.CreateBlock, blockType, isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer(ConvertMapPointToWorldPoint(mapPoint)), -1);
    }

    /// <summary>
    /// Core water update. It makes sure the cell has an active water object, then chooses a quad or
    /// a sprite by the type's animation speeds, and alternative or normal by
    /// ShouldBLockWaterUseAlternativeSprite plus an existing alternative sprite. It then restores
    /// the normal look of the water and the solid block below. Finally it shakes the block when
    /// asked.
    /// </summary>
    private void ChangeBlockWaterHelper(World.BlockType blockType, Vector2i mapPoint, bool shakeBlock)
    {
        if (blockWaterGameObjects[mapPoint.x, mapPoint.y] == null)
        {
            SetBlockWater(blockType, mapPoint.x, mapPoint.y);
        }

        blockWaterGameObjects[mapPoint.x, mapPoint.y].SetActive(true);

        // Example: a type whose X speed is 0.5 and Y speed is 0 takes this quad branch. Both
        // speeds at 0 take the sprite branch further down.
        if (ConfigData.GetOffsetAnimationSpeedX(blockType) != 0f || ConfigData.GetOffsetAnimationSpeedY(blockType) != 0f)
        {
            // Quads use quadDefaultLocalScale while sprites reset to Vector3.one, because one cell
            // can move between the two kinds as its type changes.
            blockWaterGameObjects[mapPoint.x, mapPoint.y].transform.localScale = quadDefaultLocalScale;

            // The alternative look needs both the world's per-cell decision and an alternative
            // sprite for the type. If either is missing, the plain quad is used.
            if (world.ShouldBLockWaterUseAlternativeSprite(mapPoint.x, mapPoint.y) && ControllerHelper.genericStorage.GetBlockAlternativeSprite(blockType, 0) != null)
            {
                if (blockWaterQuadAlternativeTransforms[mapPoint.x, mapPoint.y] == null)
                {
                    InstantiateBlockWaterQuadAlternative(mapPoint.x, mapPoint.y);
                }

                blockWaterQuadAlternativeTransforms[mapPoint.x, mapPoint.y].gameObject.SetActive(true);
                SetQuadHelper(blockWaterQuadAlternativeTransforms[mapPoint.x, mapPoint.y], blockType, ControllerHelper.genericStorage.GetAlternativeSharedMaterial(blockType), ConfigData.GetOffsetAnimationSpeedX(blockType), ConfigData.GetOffsetAnimationSpeedY(blockType), null, true, null, null, null, null, null, null, null, null);
            }
            else
            {
                if (blockWaterQuadTransforms[mapPoint.x, mapPoint.y] == null)
                {
                    InstantiateBlockWaterQuad(mapPoint.x, mapPoint.y);
                }

                blockWaterQuadTransforms[mapPoint.x, mapPoint.y].gameObject.SetActive(true);
                SetQuadHelper(blockWaterQuadTransforms[mapPoint.x, mapPoint.y], blockType, ControllerHelper.genericStorage.GetSharedMaterial(blockType), ConfigData.GetOffsetAnimationSpeedX(blockType), ConfigData.GetOffsetAnimationSpeedY(blockType), null, false, null, null, null, null, null, null, null, null);
            }

            // This is the inverse of the None branch in ChangeBlockWater. Adding water above
            // restores the normal quad or sprite of the water below, unless the new type says the
            // cell below should keep its alternative sprite.
            if (mapPoint.y > 0)
            {
                if (blockWaterGameObjects[mapPoint.x, mapPoint.y - 1] != null && blockWaterGameObjects[mapPoint.x, mapPoint.y - 1].activeSelf && !ConfigData.ShouldBelowSpriteUseAlternativeSprite(blockType))
                {
                    if (ConfigData.GetOffsetAnimationSpeedX(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)) != 0f || ConfigData.GetOffsetAnimationSpeedY(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)) != 0f)
                    {
                        if (blockWaterQuadTransforms[mapPoint.x, mapPoint.y - 1] == null)
                        {
                            InstantiateBlockWaterQuad(mapPoint.x, mapPoint.y - 1);
                        }

                        blockWaterQuadTransforms[mapPoint.x, mapPoint.y - 1].gameObject.SetActive(true);
                        SetQuadHelper(blockWaterQuadTransforms[mapPoint.x, mapPoint.y - 1], world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1), ControllerHelper.genericStorage.GetSharedMaterial(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)), ConfigData.GetOffsetAnimationSpeedX(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)), ConfigData.GetOffsetAnimationSpeedY(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)), null, false, null, null, null, null, null, null, null, null);
                    }
                    else
                    {
                        if (blockWaterSpriteTransforms[mapPoint.x, mapPoint.y - 1] == null)
                        {
                            // The sprite object is created with the new block type, but the next
                            // line sets its sprite from the type actually stored for the cell
                            // below.
                            InstantiateBlockWaterSprite(blockType, mapPoint.x, mapPoint.y - 1);
                        }

                        blockWaterSpriteRenderers[mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockSprite(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1), BlockDirection.None, 0);
                    }
                }
            }

            // The solid block below returns to its normal sprite, using the direction stored in
            // worldItemsData or BlockDirection.None when the cell has no item data. Block types
            // with sprite animation are left untouched. Note that worldItemsData is indexed
            // [x][y], while the object arrays use [x, y].
            if (mapPoint.y > 0)
            {
                if (blockGameObjects[mapPoint.x, mapPoint.y - 1] != null && blockGameObjects[mapPoint.x, mapPoint.y - 1].activeSelf && blockSpriteRenderers[mapPoint.x, mapPoint.y - 1] != null)
                {
                    if (!ConfigData.ShouldBlockUseSpriteAnimation(world.GetBlockType(mapPoint.x, mapPoint.y - 1)))
                    {
                        blockSpriteRenderers[mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockSprite(world.GetBlockType(mapPoint.x, mapPoint.y - 1), world.worldItemsData[mapPoint.x][mapPoint.y - 1] != null ? world.worldItemsData[mapPoint.x][mapPoint.y - 1].blockDirection : BlockDirection.None, 0);
                    }
                }
            }
        }
        else
        {
            // Sprite branch. Scale resets to one in case this object was last sized as a quad.
            blockWaterGameObjects[mapPoint.x, mapPoint.y].transform.localScale = Vector3.one;

            if (blockWaterSpriteTransforms[mapPoint.x, mapPoint.y] == null)
            {
                InstantiateBlockWaterSprite(blockType, mapPoint.x, mapPoint.y);
            }

            blockWaterSpriteTransforms[mapPoint.x, mapPoint.y].gameObject.SetActive(true);

            // Same alternative rule as the quad branch. The chosen sprite, alternative or normal
            // sprite 0, is passed to SetSpriteHelper directly.
            if (world.ShouldBLockWaterUseAlternativeSprite(mapPoint.x, mapPoint.y) && ControllerHelper.genericStorage.GetBlockAlternativeSprite(blockType, 0) != null)
            {
                SetSpriteHelper(mapPoint, blockWaterSpriteRenderers[mapPoint.x, mapPoint.y], blockType, null, null, null, true, ControllerHelper.genericStorage.GetBlockAlternativeSprite(blockType, 0), null, null, null, null, null, null, null, null);
            }
            else
            {
                SetSpriteHelper(mapPoint, blockWaterSpriteRenderers[mapPoint.x, mapPoint.y], blockType, null, null, null, false, ControllerHelper.genericStorage.GetBlockSprite(blockType, BlockDirection.None, 0), null, null, null, null, null, null, null, null);
            }

            // Same water-below restore as in the quad branch. Changes to one copy should be made
            // to both.
            if (mapPoint.y > 0)
            {
                if (blockWaterGameObjects[mapPoint.x, mapPoint.y - 1] != null && blockWaterGameObjects[mapPoint.x, mapPoint.y - 1].activeSelf && !ConfigData.ShouldBelowSpriteUseAlternativeSprite(blockType))
                {
                    if (ConfigData.GetOffsetAnimationSpeedX(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)) != 0f || ConfigData.GetOffsetAnimationSpeedY(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)) != 0f)
                    {
                        if (blockWaterQuadTransforms[mapPoint.x, mapPoint.y - 1] == null)
                        {
                            InstantiateBlockWaterQuad(mapPoint.x, mapPoint.y - 1);
                        }

                        blockWaterQuadTransforms[mapPoint.x, mapPoint.y - 1].gameObject.SetActive(true);
                        SetQuadHelper(blockWaterQuadTransforms[mapPoint.x, mapPoint.y - 1], world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1), ControllerHelper.genericStorage.GetSharedMaterial(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)), ConfigData.GetOffsetAnimationSpeedX(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)), ConfigData.GetOffsetAnimationSpeedY(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1)), null, false, null, null, null, null, null, null, null, null);
                    }
                    else
                    {
                        if (blockWaterSpriteTransforms[mapPoint.x, mapPoint.y - 1] == null)
                        {
                            InstantiateBlockWaterSprite(blockType, mapPoint.x, mapPoint.y - 1);
                        }

                        blockWaterSpriteRenderers[mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockSprite(world.GetBlockWaterType(mapPoint.x, mapPoint.y - 1), BlockDirection.None, 0);
                    }
                }
            }

            // Same solid-block-below restore as in the quad branch. Keep both copies matching.
            if (mapPoint.y > 0)
            {
                if (blockGameObjects[mapPoint.x, mapPoint.y - 1] != null && blockGameObjects[mapPoint.x, mapPoint.y - 1].activeSelf && blockSpriteRenderers[mapPoint.x, mapPoint.y - 1] != null)
                {
                    if (!ConfigData.ShouldBlockUseSpriteAnimation(world.GetBlockType(mapPoint.x, mapPoint.y - 1)))
                    {
                        blockSpriteRenderers[mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockSprite(world.GetBlockType(mapPoint.x, mapPoint.y - 1), world.worldItemsData[mapPoint.x][mapPoint.y - 1] != null ? world.worldItemsData[mapPoint.x][mapPoint.y - 1].blockDirection : BlockDirection.None, 0);
                    }
                }
            }
        }

        // Only the deferred path passes true, so immediate changes never shake.
        if (shakeBlock)
        {
            ShakeBlockWater(mapPoint, ConfigData.throwBlockShakeTime);
        }
    }

    private void ShakeBlockWater(Vector2i mapPoint, float shakeTime)
    {
    }
#endregion

#region Tree Visualization
    /// <summary>
    /// Sets up the tree after a delay. If the tree at mapPoint was removed during the wait,
    /// SetupOrResetupVisualTree creates a fresh one from the captured seed.
    /// </summary>
    private IEnumerator WaitToSetupOrResetupVisualTree(float seconds, Vector2i mapPoint, World.BlockType treeBlockType, SeedData currentSeed, bool showTreeLeafsAnimation)
    {
        yield return new WaitForSeconds(seconds);

        SetupOrResetupVisualTree(mapPoint, treeBlockType, currentSeed, showTreeLeafsAnimation);
    }

    /// <summary>
    /// For an existing tree, it compares the tree's current seed block type with treeBlockType (not
    /// with currentSeed.blockType). If they match, only the seed data is replaced. If they differ,
    /// growth restarts with the new seed and a CrossBreed notification names currentSeed's block
    /// type. With no tree at the point, the prefab is instantiated and registered in both
    /// dictionaries.
    /// </summary>
    public void SetupOrResetupVisualTree(Vector2i mapPoint, World.BlockType treeBlockType, SeedData currentSeed, bool showTreeLeafsAnimation)
    {
        if (trees.ContainsKey(mapPoint))
        {
            GameObject currentTree = trees[mapPoint];
            SeededTreeMono seededTreeMono = currentTree.GetComponent<SeededTreeMono>();

            if (seededTreeMono.GetSeedData().blockType == treeBlockType)
            {
                seededTreeMono.SetSeedData(currentSeed);
            }
            else
            {
                seededTreeMono.StartOrContinueGrowth(currentSeed, showTreeLeafsAnimation);
                ControllerHelper.notificationController.SetParametersAndMakeNotification(NotificationController.NotificationType.CrossBreed, mapPoint, new string[] { TextManager.GetBlockTypeName(currentSeed.blockType) });
            }
        }
        else
        {
            GameObject newTree = Instantiate(treePrefab, ConvertMapPointToWorldPoint(mapPoint), treePrefab.transform.rotation);
            newTree.transform.SetParent(treeLayer.transform);
            trees[mapPoint] = newTree;
            SpriteRenderer[] spriteRenderers = new SpriteRenderer[2];
            // The tree prefab must have a first child with at least two children carrying
            // SpriteRenderers. GetChild fails on a missing index.
            spriteRenderers[0] = newTree.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
            spriteRenderers[1] = newTree.transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>();
            treeSpriteRenderers[newTree] = spriteRenderers;
            newTree.GetComponent<SeededTreeMono>().StartOrContinueGrowth(currentSeed, showTreeLeafsAnimation);
        }
    }

    /// <summary>
    /// Removes both dictionary entries before Destroy. Destroy is deferred to the end of the frame,
    /// so the object may still render this frame but can no longer be found through trees.
    /// </summary>
    private void RemoveTreeVisualization(Vector2i mapPoint)
    {
        if (trees.ContainsKey(mapPoint))
        {
            GameObject gameObjectToRemove = trees[mapPoint];
            trees.Remove(mapPoint);

            if(treeSpriteRenderers.ContainsKey(gameObjectToRemove))
            {
                treeSpriteRenderers.Remove(gameObjectToRemove);
            }

            Destroy(gameObjectToRemove);
        }
    }

    /// <summary>
    /// Returns null both when no entry exists and when the stored object has been destroyed, which
    /// Unity's equality reports as null.
    /// </summary>
    public SeededTreeMono GetTreeVisualization(Vector2i mapPoint)
    {
        if (trees.ContainsKey(mapPoint))
        {
            if (trees[mapPoint] != null)
            {
                return trees[mapPoint].GetComponent<SeededTreeMono>();
            }
        }

        return null;
    }
#endregion
    
    /// <summary>
    /// Spawns the local player. The start position is used unless an entry point ID is set, its
    /// portal exists and CheckCanPlayerUsePortal allows it; then the portal's cell is used instead.
    /// Entering by a VortexPortal records that cell on the player. The player's name entry is
    /// registered now, or later once player data arrives. Finally the camera target is set.
    /// </summary>
    private void SetPlayer()
    {
        Vector2i worldPoint = world.GetPlayerStartPosition();
        bool enteredThroughVortexPortal = false;

        if (NetworkClient.currentWorldEntryPointID != string.Empty)
        {
            WorldItemBase worldItemBase = ControllerHelper.worldController.world.GetPortalByEntryPointID(NetworkClient.currentWorldEntryPointID);
            if (worldItemBase != null)
            {
                // When the portal check fails, worldPoint keeps the world start position.
                if (!ControllerHelper.worldController.world.CheckCanPlayerUsePortal(StaticPlayer.playerData, ControllerHelper.worldController.world.GetWorldItemDataMapPoint(worldItemBase.itemId)))
                {

                }
                else
                {
                    worldPoint = ControllerHelper.worldController.world.GetWorldItemDataMapPoint(worldItemBase.itemId);

                    if (worldItemBase.blockType == World.BlockType.VortexPortal)
                    {
                        enteredThroughVortexPortal = true;
                    }
                }
            }
        }

        // Placement here uses ConvertMapPointToWorldPoint, while SetPlayerPosition uses
        // ConvertPlayerMapPointToWorldPoint.
        GameObject tempPlayerGameObject = Instantiate(playerPrefab, ConvertMapPointToWorldPoint(worldPoint), playerPrefab.transform.rotation);
        player = tempPlayerGameObject.GetComponent<Player>();
        player.SetIsLocalPlayer(true);

        if (enteredThroughVortexPortal)
        {
            player.lastMapPointInVortexPortal = worldPoint;
        }

        // If player data has not loaded yet, registration is deferred to a listener. The lambda
        // captures tempPlayerGameObject so the entry attaches to this player object.
        if (StaticPlayer.playerData != null)
        {
            ControllerHelper.playerNamesManager.AddNewPlayerNameEntry(StaticPlayer.playerData.playerId, tempPlayerGameObject, StaticPlayer.playerData.IsPlayerCurrentlyVIP());
            ControllerHelper.playerNamesManager.UpdatePlayerEntryValues(StaticPlayer.playerData.playerId,
                                                                         StaticPlayer.theRealPlayername,
                                                                         "ZZZ",
                                                                         "FF00FF",
                                                                         StaticPlayer.playerData.countryCode,
                                                                         StaticPlayer.playerData.IsPlayerCurrentlyVIP(),
                                                                         StaticPlayer.playerData.IsPlayerCurrentlyAdmin(),
                                                                         StaticPlayer.playerData.IsPlayerCurrentlyMod(),
                                                                         StaticPlayer.playerData.IsPlayerCurrentlyInfluencer());
        }
        else
        {
            StaticPlayer.AddListernerForPlayerDataChanged(() =>
            {
                ControllerHelper.playerNamesManager.AddNewPlayerNameEntry(StaticPlayer.playerData.playerId, tempPlayerGameObject, StaticPlayer.playerData.IsPlayerCurrentlyVIP());
                ControllerHelper.playerNamesManager.UpdatePlayerEntryValues(StaticPlayer.playerData.playerId,
                                                                             StaticPlayer.theRealPlayername,
                                                                             "ZZZ",
                                                                             "FF00FF",
                                                                             StaticPlayer.playerData.countryCode,
                                                                             StaticPlayer.playerData.IsPlayerCurrentlyVIP(),
                                                                             StaticPlayer.playerData.IsPlayerCurrentlyAdmin(),
                                                                             StaticPlayer.playerData.IsPlayerCurrentlyMod(),
                                                                             StaticPlayer.playerData.IsPlayerCurrentlyInfluencer());
            });
        }

        // In the level editor, the camera follows a new empty object placed at the player's start,
        // not the player's transform, so moving the player does not move that target.
        if (LevelEditor.useLevelEditor)
        {
            GameObject levelEditorCameraTarget = new GameObject("LevelEditorCameraTarget");
            levelEditorCameraTarget.transform.position = player.transform.position;
            ControllerHelper.jalvovikCamera.targetTransform = levelEditorCameraTarget.transform;
        }
        else
        {
            ControllerHelper.jalvovikCamera.targetTransform = player.transform;
        }
    }

    /// <summary>
    /// Moves the existing player using the same spawn rule as SetPlayer, and writes
    /// lastMapPointInVortexPortal directly because the player already exists. ForceUpdatePosition
    /// then moves the camera to the new position at once.
    /// </summary>
    private void SetPlayerPosition()
    {
        Vector2i worldPoint = world.GetPlayerStartPosition();

        if (NetworkClient.currentWorldEntryPointID != string.Empty)
        {
            WorldItemBase worldItemBase = ControllerHelper.worldController.world.GetPortalByEntryPointID(NetworkClient.currentWorldEntryPointID);
            if (worldItemBase != null)
            {
                if (!ControllerHelper.worldController.world.CheckCanPlayerUsePortal(StaticPlayer.playerData, ControllerHelper.worldController.world.GetWorldItemDataMapPoint(worldItemBase.itemId)))
                {

                }
                else
                {
                    worldPoint = ControllerHelper.worldController.world.GetWorldItemDataMapPoint(worldItemBase.itemId);

                    if (worldItemBase.blockType == World.BlockType.VortexPortal)
                    {
                        player.lastMapPointInVortexPortal = worldPoint;
                    }
                }
            }
        }

        player.transform.position = ConvertPlayerMapPointToWorldPoint(worldPoint);
        ControllerHelper.jalvovikCamera.ForceUpdatePosition();
    }

    /// <summary>
    /// Returns the world's rights check for this player and cell. It tells the check whether the
    /// block type's inventory item type is Block. StaticPlayer.playerData must be non-null here
    /// because playerId is read from it.
    /// </summary>
    private bool CanSetCheckByLocks(Vector2i mapPoint, World.BlockType blockType)
    {
        if (world.DoesPlayerHaveRightToModifyMapPoint(mapPoint, StaticPlayer.playerData.playerId, ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.Block, blockType, StaticPlayer.playerData))
        {
            return true;
        }
        else
        {
            // No rights to change block
            return false;
        }
    }

    /// <summary>
    /// Does nothing when ConfigData.useShadows is off. It reads the block type from the world, so
    /// the world must already hold the new block for the shadows to match.
    /// </summary>
    public void CheckShadowsWhenChangingBlock(Vector2i mapPoint)
    {
        if (ConfigData.useShadows)
        {
            SetShadowHelper(mapPoint);
            CheckShadowsWithBlock(world.GetBlockType(mapPoint), mapPoint.x, mapPoint.y);
        }
    }

    /// <summary>
    /// Takes a Transform and enables or disables the SpriteRenderer on it. A null Transform is
    /// ignored.
    /// </summary>
    private void DamageShadowActivateHelper(Transform spriteRenderer, bool flag)
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.GetComponent<SpriteRenderer>().enabled = flag;
        }
    }
}
