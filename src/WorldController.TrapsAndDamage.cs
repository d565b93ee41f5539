/*
 * Handles block selection, hit and break effects, item drops, trap timing and blocking checks,
 * block damage and shake visuals, sorting resets and UI preview creation for the world controller.
 * Hit and break effects reuse fixed pools of particle systems in turn, with an index per pool that
 * wraps around. ShakeWithoutDamage and WaitToScaleBlock must be read together: the first hides a
 * block's renderer and any visible children, noting each in a bool array, and the second puts back
 * the scale and re-enables them after ConfigData.throwBlockShakeTime. Both methods use the
 * class-level fields named ...ShakeWithoutDamage as working storage rather than locals.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BasicTypes;

public partial class WorldController : MonoBehaviour 
{
    public void SelectActiveBlock(World.BlockType blockType, PlayerData.InventoryItemType inventoryItemType)
    {
        // The block and item types are stored first, so later selection logic works from this pair
        // even when no UI selector or count text is present.
        currentSelectedBlockType = blockType;
        currentInventoryItemType = inventoryItemType;


        // The item type decides the tool, with one exception. When the item maps to
        // ToolSelectBlock, a current tool of ToolSelectBlock or ToolWrench is kept. Any other
        // mapped tool always replaces the current one. Example: with the wrench held, picking a
        // plain block leaves the wrench selected, while picking an item that maps to another tool
        // switches to it.
        SelectedTool selectedToolFromInventoryItemType = ConfigData.GetSelectedToolByInventoryItemType(inventoryItemType);
        if (selectedToolFromInventoryItemType == SelectedTool.ToolSelectBlock)
        {
            // Only a tool other than select-block or wrench is replaced here; the wrench is not
            // swapped for select-block.
            if (selectedTool != SelectedTool.ToolSelectBlock
                && selectedTool != SelectedTool.ToolWrench)
            {
                selectedTool = selectedToolFromInventoryItemType;
            }
        }
        else
        {
            selectedTool = selectedToolFromInventoryItemType;
        }



        if (activeUIBlockSelector != null)
        {
            // The selector's ActionBlockData gets the resolved selectedTool, not the raw mapping,
            // so it matches whatever the code above kept.
            activeUIBlockSelector.GetComponent<ActionBlockData>().blockType = blockType;
            activeUIBlockSelector.GetComponent<ActionBlockData>().inventoryItemType = inventoryItemType;
            activeUIBlockSelector.GetComponent<ActionBlockData>().tool = selectedTool;


            // The selector icon is looked up by the same inventory key with BlockDirection.None,
            // so it does not depend on any placed direction.
            activeUIBlockSelector.GetComponent<UnityEngine.UI.Image>().sprite = ControllerHelper.genericStorage.
                GetSpriteForUI(new PlayerData.InventoryKey(blockType, inventoryItemType), BlockDirection.None);

        }

        if (currentBlockCountText != null)
        {
            // The count shown comes from the local player's inventory under the (blockType,
            // inventoryItemType) key, so it reflects how many of the newly selected item the
            // player holds.
            currentBlockCountText.text = StaticPlayer.playerData.GetCount(new PlayerData.InventoryKey(blockType, inventoryItemType)).ToString();
        }
    }



    /// <summary>
    /// Plays the feedback for one hit on a block: debris particles, then the hit sound.
    /// dontDoHitEffectForReal only suppresses the particles; the sound still plays. The sound is
    /// skipped when the hitting player's block hotspot item is a gun, and that player is looked up
    /// by playerId. For the local player the distance passed to PlaySFX is 0; otherwise it is the
    /// distance from the local player to the block's world position.
    /// </summary>
    public void HitBlockEffect(Vector2i mapPoint, GameObject ignoreCollisionGameObject, Color color, World.BlockType blockType, bool forceIndestructibleAudio, bool dontDoHitEffectForReal, bool isLocalPlayer, string playerId)
    {
        if (ConfigData.useDebrisParticles
        && !dontDoHitEffectForReal)
        {
            // Particle systems are taken from a pool in turn rather than created per hit. The
            // array must hold at least ConfigData.hitParticlesCount entries.
            hitJalvovikParticleSystem2D[hitParticleIndex].transform.position = ConvertMapPointToWorldPoint(mapPoint);
            hitJalvovikParticleSystem2D[hitParticleIndex].Emit(false);
            // Only hit debris ignores collisions with the given object, such as the one doing the
            // hitting; the destroy pool below does not do this.
            hitJalvovikParticleSystem2D[hitParticleIndex].IgnoreCollision(ignoreCollisionGameObject);
            hitJalvovikParticleSystem2D[hitParticleIndex].SetColor(color);
            // The index wraps at hitParticlesCount. Example: with a count of 4 the systems are
            // used as 0, 1, 2, 3, 0, 1 and so on, so a fifth rapid hit reuses the first system.
            hitParticleIndex++;

            if (hitParticleIndex >= ConfigData.hitParticlesCount)
                hitParticleIndex = 0;
        }


        if (ConfigData.GetBlockHandItemType(NetworkPlayers.GetMyOrOtherPlayerHotSpot(playerId,
            (int)PlayerData.HotSpotItemType.Block)) != PlayerData.HandItemType.Gun)
        {

            // forceIndestructibleAudio plays the Indestructible material sound no matter what
            // blockType is, for hits that must sound like they had no effect.
            if (forceIndestructibleAudio)
            {
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.BlockTakeHit,
                    World.BlockMaterialClass.Indestructible, isLocalPlayer ? 0 :
                    Functions.GetDistanceFromLocalPlayer(ConvertMapPointToWorldPoint(mapPoint)));
            }
            else
            {
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.BlockTakeHit,
                    ConfigData.GetBlockMaterialClass(blockType), isLocalPlayer ? 0 :
                    Functions.GetDistanceFromLocalPlayer(ConvertMapPointToWorldPoint(mapPoint)));
            }
        }
    }

    /// <summary>
    /// Plays the feedback for a block breaking: debris from the destroy pool, an optional hit sound
    /// and then the break sound. The gun check here reads the local player's hotspot from
    /// StaticPlayer, not a player chosen by id.
    /// </summary>
    public void DestroyBlockEffect(Vector2i mapPoint, Color color, World.BlockType blockType, bool isLocalPlayer)
    {
        if (ConfigData.useDebrisParticles)
        {
            destroyJalvovikParticleSystem2D[destroyParticleIndex].transform.position = ConvertMapPointToWorldPoint(mapPoint);
            destroyJalvovikParticleSystem2D[destroyParticleIndex].Emit(false);
            destroyJalvovikParticleSystem2D[destroyParticleIndex].SetColor(color);
            // Same wraparound as the hit pool, with its own index and
            // ConfigData.destroyParticlesCount as the limit.
            destroyParticleIndex++;

            if (destroyParticleIndex >= ConfigData.destroyParticlesCount)
                destroyParticleIndex = 0;
        }


        if (ConfigData.GetBlockHandItemType(StaticPlayer.playerData.GetPlayerHotSpot(
            (int)PlayerData.HotSpotItemType.Block)) != PlayerData.HandItemType.Gun)
        {
            // Unless the gun check above applies, the break plays the hit sound first, followed by
            // the break sound below.
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.BlockTakeHit,
                ConfigData.GetBlockMaterialClass(blockType), isLocalPlayer ? 0 :
                Functions.GetDistanceFromLocalPlayer(ConvertMapPointToWorldPoint(mapPoint)));
        }

        // The break sound plays in all cases, whatever the hand item type is.
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.BreakBlock,
            ConfigData.GetBlockMaterialClass(blockType), isLocalPlayer ? 0 :
            Functions.GetDistanceFromLocalPlayer(ConvertMapPointToWorldPoint(mapPoint)));
    }

    /// <summary>
    /// Drops items at mapPoint in one of two ways. With the network client disabled, the
    /// collectable is added to the world data at once and its scene object is made through
    /// DoCollectableBlock. Otherwise no local state changes here; only a drop message is sent with
    /// the same point, key and amount.
    /// </summary>
    public void DropStuffFromInventory(Vector2i mapPoint, PlayerData.InventoryKey inventoryKey, short amount)
    {
        if (isNetworkClientDisabled)
        {
            // AddCollectable builds the world record from the key's block and item types.
            // DoCollectableBlock then needs the returned CollectableData to make its visual.
            CollectableData collectableData = world.AddCollectable(inventoryKey.blockType, amount, inventoryKey.itemType, mapPoint);
            DoCollectableBlock(collectableData);
        }
        else
        {
            OutgoingMessages.SendDropItemMessage(mapPoint, inventoryKey, amount);
        }
    }


    //  Various block traps need different Fixed Update counts
    //  to be computed on the client. The following returns what
    //  that Fixed Update count should be based on trap type.
    public int GetTrapFrequencyFixedUpdateCount(Vector2i mapPoint)
    {
        // An empty cell or a non-trap block falls back to the Medium frequency count, so callers
        // always get a usable tick count.
        if (world.worldItemsData[mapPoint.x][mapPoint.y] != null
        && ConfigData.IsBlockTrap(world.worldItemsData[mapPoint.x][mapPoint.y].blockType))
        {
            ITrap trap = world.worldItemsData[mapPoint.x][mapPoint.y] as ITrap;
            return ConfigData.GetTrapFrequenceTypeFixedUpdateCount(trap.GetTrapFrequencyType());
        }

        return ConfigData.GetTrapFrequenceTypeFixedUpdateCount(TrapFrequencyType.Medium);
    }
    /// <summary>
    /// Returns the fixed-update offset of this trap within its cycle. It takes the trap's frequency
    /// count and its sync index, and ConfigData turns the pair into a tick count from zero. Empty
    /// or non-trap cells return 0. The frequency count is still computed for them but not used.
    /// </summary>
    public int GetTrapSyncFixedUpdateCountFromZeroToThis(Vector2i mapPoint)
    {
        int trapFrequencyFixedUpdateCount = GetTrapFrequencyFixedUpdateCount(mapPoint);
        int trapSyncFixedUpdateCountFromZeroToThis = 0;
        if (world.worldItemsData[mapPoint.x][mapPoint.y] != null
        && ConfigData.IsBlockTrap(world.worldItemsData[mapPoint.x][mapPoint.y].blockType))
        {
            ITrap trap = world.worldItemsData[mapPoint.x][mapPoint.y] as ITrap;
            trapSyncFixedUpdateCountFromZeroToThis = ConfigData.GetTrapSyncFixedUpdateCountFromZeroToIndex(trapFrequencyFixedUpdateCount,
                trap.GetTrapSyncIndex());
        }

        return trapSyncFixedUpdateCountFromZeroToThis;
    }
    /// <summary>
    /// Decides whether a directional trap may fire by testing the one cell it faces. Example: a
    /// trap at (5,3) facing Up tests (5,4), and one facing Left tests (4,3). Any other direction
    /// leaves the test point at mapPoint itself. An empty item cell returns false and sends
    /// nothing.
    /// </summary>
    public bool CheckShouldTrapBeOn(Vector2i mapPoint)
    {
        if (world.worldItemsData[mapPoint.x][mapPoint.y] != null)
        {
            BlockDirection getRayDirection = world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection;

            Vector2i getRayStart = mapPoint;
            switch (getRayDirection)
            {
                case BlockDirection.Up:
                {
                    getRayStart.y++;
                    break;
                }
                case BlockDirection.Right:
                {
                    getRayStart.x++;
                    break;
                }
                case BlockDirection.Down:
                {
                    getRayStart.y--;
                    break;
                }
                case BlockDirection.Left:
                {
                    getRayStart.x--;
                    break;
                }
            }

            // A facing cell outside the world turns the trap off. The animation is stopped locally
            // and a world item update is sent with the tool usable for that block type, so the off
            // state is shared with others.
            if (getRayStart.x < 0 || getRayStart.x >= world.worldSizeX
            || getRayStart.y < 0 || getRayStart.y >= world.worldSizeY)
            {
                DeactivateSpriteAnimation(mapPoint);
                OutgoingMessages.SendWorldItemUpdateMessage(mapPoint, ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y],
                    ConfigData.GetToolUsableForBlock(ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y].blockType));

                return false;
            }
            else if (world.GetBlockType(getRayStart) != World.BlockType.AIR
            && ConfigData.DoesBlockHaveCollider(world.GetBlockType(getRayStart)))
            {
                // A facing cell holding a non-air block with a collider also turns the trap off. A
                // non-air block without a collider counts as open and lets the trap stay on.
                DeactivateSpriteAnimation(mapPoint);
                OutgoingMessages.SendWorldItemUpdateMessage(mapPoint, ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y],
                    ConfigData.GetToolUsableForBlock(ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y].blockType));

                return false;
            }
            else
                return true;
        }

        return false;
    }
    


    /// <summary>
    /// Shows damage on one layer of a cell in proportion to the hits already taken. damageBlockType
    /// starts as END_OF_THE_ENUM, so a layer outside the three cases passes the AIR check. Its
    /// damageTarget stays null, so nothing is shown.
    /// </summary>
    public void MakeDamage(Vector2i mapPoint, ReviveData.LayerType type, bool isTouchingBlock)
    {
        GameObject damageTarget = null;
        float damageRatio = 0.0f;
        World.BlockType damageBlockType = World.BlockType.END_OF_THE_ENUM;
        bool damageAnimationSpriteOrMesh = true;
        Transform damageTargetTransform = null;

        switch (type)
        {
            case ReviveData.LayerType.Block:
                damageTarget = blockGameObjects[mapPoint.x, mapPoint.y];
                // damageRatio = 1 - remaining hits / hits required for the type. Example: with 4
                // hits required and 1 remaining, the ratio is 1 - 1/4 = 0.75. With none remaining
                // it reaches 1.0.
                damageRatio = 1.0f - (float)world.worldBlockLayer[mapPoint.x][mapPoint.y].hitsRequired / (float)ConfigData.GetHitsRequired(world.worldBlockLayer[mapPoint.x][mapPoint.y].blockType);
                damageBlockType = world.GetBlockType(mapPoint);
                break;
            case ReviveData.LayerType.BackgroundBlock:
                damageTarget = blockBackgroundGameObjects[mapPoint.x, mapPoint.y];
                damageRatio = 1.0f - (float)world.worldBlockBackgroundLayer[mapPoint.x][mapPoint.y].hitsRequired / (float)ConfigData.GetHitsRequired(world.worldBlockBackgroundLayer[mapPoint.x][mapPoint.y].blockType);
                damageBlockType = world.GetBlockBackgroundType(mapPoint);
                break;
            case ReviveData.LayerType.BlockWater:
                damageTarget = blockWaterGameObjects[mapPoint.x, mapPoint.y];
                damageRatio = 1.0f - (float)world.worldBlockWaterLayer[mapPoint.x][mapPoint.y].hitsRequired / (float)ConfigData.GetHitsRequired(world.worldBlockWaterLayer[mapPoint.x][mapPoint.y].blockType);
                damageBlockType = world.GetBlockWaterType(mapPoint);
                break;
        }

        if (damageBlockType != World.BlockType.AIR)
        {
            // Block types with a nonzero X or Y offset animation speed pass false for the
            // sprite-or-mesh flag to ShowDamage.
            if (ConfigData.GetOffsetAnimationSpeedX(damageBlockType) != 0 || ConfigData.GetOffsetAnimationSpeedY(damageBlockType) != 0)
            {
                damageAnimationSpriteOrMesh = false;
            }

            if (damageTarget != null)
            {
                damageTargetTransform = damageTarget.transform;

                // Only the foreground Block layer passes the four shadow renderers of its cell
                // (center, right, bottom, corner). Background and water damage pass null for all
                // four.
                if (type == ReviveData.LayerType.Block)
                {
                    ControllerHelper.damageController.ShowDamage(damageTargetTransform, damageRatio, damageBlockType, mapPoint,
                        damageAnimationSpriteOrMesh, (damageTargetTransform != null ? damageTargetTransform.gameObject : null),
                        blockShadowCenterRenderers[mapPoint.x, mapPoint.y],
                        blockShadowRightRenderers[mapPoint.x, mapPoint.y], blockShadowBottomRenderers[mapPoint.x, mapPoint.y], blockShadowCornerRenderers[mapPoint.x, mapPoint.y],
                        isTouchingBlock);
                }
                else
                {
                    ControllerHelper.damageController.ShowDamage(damageTargetTransform, damageRatio, damageBlockType, mapPoint,
                        damageAnimationSpriteOrMesh, (damageTargetTransform != null ? damageTargetTransform.gameObject : null),
                        null, null, null, null,
                        isTouchingBlock);
                }
            }
        }
    }


    

    public void ShakeWithoutDamage(Vector2i mapPoint, ReviveData.LayerType type, bool isTouchingBlock)
    {
        isTouchingBlock = true;

        // The target object and block type are stored in class fields, not locals. The same fields
        // are read again further down this method.
        switch (type)
        {
            case ReviveData.LayerType.Block:
                goShakeWithoutDamage = blockGameObjects[mapPoint.x, mapPoint.y];
                blockTypeShakeWithoutDamage = world.GetBlockType(mapPoint);
                break;
            case ReviveData.LayerType.BackgroundBlock:
                goShakeWithoutDamage = blockBackgroundGameObjects[mapPoint.x, mapPoint.y];
                blockTypeShakeWithoutDamage = world.GetBlockBackgroundType(mapPoint);
                break;
            case ReviveData.LayerType.BlockWater:
                goShakeWithoutDamage = blockWaterGameObjects[mapPoint.x, mapPoint.y];
                blockTypeShakeWithoutDamage = world.GetBlockWaterType(mapPoint);
                break;
        }

        // Air, TutorialBot and BonusGrandPrize cells are never shaken.
        if (blockTypeShakeWithoutDamage != World.BlockType.AIR
        && blockTypeShakeWithoutDamage != World.BlockType.TutorialBot
        && blockTypeShakeWithoutDamage != World.BlockType.BonusGrandPrize)
        {
            // Offset-animated types are flagged as not sprite. This later chooses the copy's base
            // scale and is passed to ShowCopyOfForShakeWithoutDamage.
            if (ConfigData.GetOffsetAnimationSpeedX(blockTypeShakeWithoutDamage) != 0 || ConfigData.GetOffsetAnimationSpeedY(blockTypeShakeWithoutDamage) != 0)
            {
                isSpriteShakeWithoutDamage = false;
            }
            else
            {
                isSpriteShakeWithoutDamage = true;
            }

            // Two paths follow. If the block already has an active child named blockDamageName
            // with a BlockDamage component, that child is scaled and later put back to its wanted
            // scale, and it stays visible. Otherwise a shake copy is made and the block's own
            // visuals are hidden until WaitToScaleBlock restores them.
            if (goShakeWithoutDamage != null)
            {
                tempDamageTransformInShakeWithoutDamage = goShakeWithoutDamage.transform.Find(ConfigData.blockDamageName);
                if (tempDamageTransformInShakeWithoutDamage != null
                && tempDamageTransformInShakeWithoutDamage.gameObject.activeSelf)
                {
                    tempBlockDamageInShakeWithoutDamage = tempDamageTransformInShakeWithoutDamage.GetComponent<BlockDamage>();
                    if (tempBlockDamageInShakeWithoutDamage != null)
                    {
                        shakeTransformShakeWithoutDamage = tempDamageTransformInShakeWithoutDamage;

                        if (shakeTransformShakeWithoutDamage != null)
                        {
                            if (isTouchingBlock)
                            {
                                // The damage child is scaled by blockShakeFactor times its wanted
                                // scale. The coroutine below returns it to exactly
                                // GetWantedScale().
                                shakeTransformShakeWithoutDamage.localScale = tempBlockDamageInShakeWithoutDamage.GetWantedScale() * ConfigData.blockShakeFactor;
                            }

                            StartCoroutine(WaitToScaleBlockWithDamageTransform(ConfigData.throwBlockShakeTime,
                                shakeTransformShakeWithoutDamage, tempBlockDamageInShakeWithoutDamage.GetWantedScale()));
                        }
                    }
                }
                else
                {
                    // In this path the block's transform is passed to the damage controller, which
                    // returns the transform of the copy to shake. A null return means nothing is
                    // hidden and no coroutine is started.
                    renderingTransformShakeWithoutDamage = goShakeWithoutDamage.transform;

                    shakeTransformShakeWithoutDamage = ControllerHelper.damageController.ShowCopyOfForShakeWithoutDamage(renderingTransformShakeWithoutDamage,
                        blockTypeShakeWithoutDamage, mapPoint,
                        isSpriteShakeWithoutDamage, (renderingTransformShakeWithoutDamage != null ? renderingTransformShakeWithoutDamage.gameObject : null));

                    if (shakeTransformShakeWithoutDamage != null)
                    {
                        // Each slot records a part that was visible and is being hidden here. Slot
                        // 0 is the light renderer and slot 1 the effect renderer. Slots 2 to 5 are
                        // the center, right, bottom and corner shadow objects. Slot 6 is the
                        // entrance portal background renderer. Only flagged parts are turned back
                        // on later, so parts that were already off stay off.
                        bool[] activateArray = new bool[7];

                        // The block's main renderer is turned off with no flag, because
                        // WaitToScaleBlock always re-enables it on its restore path.
                        goShakeWithoutDamage.transform.GetComponent<Renderer>().enabled = false;

                        tempTransformShakeWithoutDamage = goShakeWithoutDamage.transform.Find(ConfigData.blockChildLightName);
                        if (tempTransformShakeWithoutDamage != null
                        && tempTransformShakeWithoutDamage.GetComponent<Renderer>().enabled)
                        {
                            activateArray[0] = true;
                            tempTransformShakeWithoutDamage.GetComponent<Renderer>().enabled = false;
                        }

                        tempTransformShakeWithoutDamage = goShakeWithoutDamage.transform.Find(ConfigData.blockChildEffectName);
                        if (tempTransformShakeWithoutDamage != null
                        && tempTransformShakeWithoutDamage.GetComponent<Renderer>().enabled)
                        {
                            activateArray[1] = true;
                            tempTransformShakeWithoutDamage.GetComponent<Renderer>().enabled = false;
                        }

                        // Shadows are hidden by deactivating their GameObjects, while light,
                        // effect and portal children only have their Renderer disabled. The
                        // restore code must undo each part the same way.
                        tempTransformShakeWithoutDamage = goShakeWithoutDamage.transform.Find(ConfigData.blockChildShadowCenterName);
                        if (tempTransformShakeWithoutDamage != null
                        && tempTransformShakeWithoutDamage.gameObject.activeSelf)
                        {
                            activateArray[2] = true;
                            tempTransformShakeWithoutDamage.gameObject.SetActive(false);
                        }

                        tempTransformShakeWithoutDamage = goShakeWithoutDamage.transform.Find(ConfigData.blockChildShadowRightName);
                        if (tempTransformShakeWithoutDamage != null
                        && tempTransformShakeWithoutDamage.gameObject.activeSelf)
                        {
                            activateArray[3] = true;
                            tempTransformShakeWithoutDamage.gameObject.SetActive(false);
                        }

                        tempTransformShakeWithoutDamage = goShakeWithoutDamage.transform.Find(ConfigData.blockChildShadowBottomName);
                        if (tempTransformShakeWithoutDamage != null
                        && tempTransformShakeWithoutDamage.gameObject.activeSelf)
                        {
                            activateArray[4] = true;
                            tempTransformShakeWithoutDamage.gameObject.SetActive(false);
                        }

                        tempTransformShakeWithoutDamage = goShakeWithoutDamage.transform.Find(ConfigData.blockChildShadowCornerName);
                        if (tempTransformShakeWithoutDamage != null
                        && tempTransformShakeWithoutDamage.gameObject.activeSelf)
                        {
                            activateArray[5] = true;
                            tempTransformShakeWithoutDamage.gameObject.SetActive(false);
                        }

                        tempTransformShakeWithoutDamage = goShakeWithoutDamage.transform.Find(ConfigData.blockEntrancePortalBackgroundSpriteName);
                        if (tempTransformShakeWithoutDamage != null
                        && tempTransformShakeWithoutDamage.GetComponent<Renderer>().enabled)
                        {
                            activateArray[6] = true;
                            tempTransformShakeWithoutDamage.GetComponent<Renderer>().enabled = false;
                        }



                        // The base scale is one for sprite copies and three for others, and this
                        // is the scale the copy returns to. Example: with blockShakeFactor 1.2, a
                        // sprite copy goes to 1.2 and back to 1; a non-sprite copy goes to 3.6 and
                        // back to 3.
                        tempScaleShakeWithoutDamage = Vector3.one;
                        if (!isSpriteShakeWithoutDamage)
                        {
                            tempScaleShakeWithoutDamage *= 3.0f;
                        }

                        if (isTouchingBlock)
                        {
                            shakeTransformShakeWithoutDamage.localScale = tempScaleShakeWithoutDamage * ConfigData.blockShakeFactor;
                        }

                        // deactivateAfterScale is true, so the copy is turned off once its scale
                        // is reset. The block and activateArray are passed along so the hidden
                        // parts can be restored.
                        StartCoroutine(WaitToScaleBlock(ConfigData.throwBlockShakeTime,
                            shakeTransformShakeWithoutDamage, tempScaleShakeWithoutDamage, true,
                            goShakeWithoutDamage, mapPoint, activateArray));
                    }
                }
            }
        }
    }

    /// <summary>
    /// After the delay it resets the copy's scale and optionally deactivates it. It then re-enables
    /// the block's renderer and each child flagged in activateArray. Restoring stops early if the
    /// copy or block has been destroyed, since Unity's null check is used. It also stops if the
    /// block has gained an active damage child in the meantime; in that case the main renderer and
    /// the flagged children are left disabled.
    /// </summary>
    private IEnumerator WaitToScaleBlock(float seconds, Transform damageTransform, Vector3 defaultLocalScale, bool deactivateAfterScale, GameObject activateGameObject, Vector2i mapPoint, bool[] activateArray)
    {
        yield return new WaitForSeconds(seconds);

        if (damageTransform != null)
        {
            damageTransform.localScale = defaultLocalScale;

            if (deactivateAfterScale)
            {
                damageTransform.gameObject.SetActive(false);
            }

            if (activateGameObject == null)
            {
                yield break;
            }

            // The shared field tempDamageTransformInShakeWithoutDamage is overwritten here, so its
            // value from ShakeWithoutDamage is not kept across the wait.
            tempDamageTransformInShakeWithoutDamage = activateGameObject.transform.Find(ConfigData.blockDamageName);

            if (tempDamageTransformInShakeWithoutDamage != null
            && tempDamageTransformInShakeWithoutDamage.gameObject.activeSelf)
            {
                yield break;
            }


            if (activateGameObject != null)
            {
                // The main renderer is re-enabled without any flag, to match the unconditional
                // disable in ShakeWithoutDamage.
                activateGameObject.transform.GetComponent<Renderer>().enabled = true;

                if (activateArray[0])
                {
                    tempTransformShakeWithoutDamage = activateGameObject.transform.Find(ConfigData.blockChildLightName);
                    if (tempTransformShakeWithoutDamage != null)
                    {
                        tempTransformShakeWithoutDamage.GetComponent<Renderer>().enabled = true;
                    }
                }

                if (activateArray[1])
                {
                    tempTransformShakeWithoutDamage = activateGameObject.transform.Find(ConfigData.blockChildEffectName);
                    if (tempTransformShakeWithoutDamage != null)
                    {
                        tempTransformShakeWithoutDamage.GetComponent<Renderer>().enabled = true;
                    }
                }

                // Shadow children are re-activated with SetActive(true), the reverse of how they
                // were hidden. Children that can no longer be found are skipped.
                if (activateArray[2])
                {
                    tempTransformShakeWithoutDamage = activateGameObject.transform.Find(ConfigData.blockChildShadowCenterName);
                    if (tempTransformShakeWithoutDamage != null)
                    {
                        tempTransformShakeWithoutDamage.gameObject.SetActive(true);
                    }
                }

                if (activateArray[3])
                {
                    tempTransformShakeWithoutDamage = activateGameObject.transform.Find(ConfigData.blockChildShadowRightName);
                    if (tempTransformShakeWithoutDamage != null)
                    {
                        tempTransformShakeWithoutDamage.gameObject.SetActive(true);
                    }
                }

                if (activateArray[4])
                {
                    tempTransformShakeWithoutDamage = activateGameObject.transform.Find(ConfigData.blockChildShadowBottomName);
                    if (tempTransformShakeWithoutDamage != null)
                    {
                        tempTransformShakeWithoutDamage.gameObject.SetActive(true);
                    }
                }

                if (activateArray[5])
                {
                    tempTransformShakeWithoutDamage = activateGameObject.transform.Find(ConfigData.blockChildShadowCornerName);
                    if (tempTransformShakeWithoutDamage != null)
                    {
                        tempTransformShakeWithoutDamage.gameObject.SetActive(true);
                    }
                }

                if (activateArray[6])
                {
                    tempTransformShakeWithoutDamage = activateGameObject.transform.Find(ConfigData.blockEntrancePortalBackgroundSpriteName);
                    if (tempTransformShakeWithoutDamage != null)
                    {
                        tempTransformShakeWithoutDamage.GetComponent<Renderer>().enabled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only resets the damage child's scale after the delay. Unlike WaitToScaleBlock, it hides
    /// nothing and restores nothing, because the damage child stayed visible the whole time.
    /// </summary>
    private IEnumerator WaitToScaleBlockWithDamageTransform(float seconds, Transform damageTransform, Vector3 defaultLocalScale)
    {
        yield return new WaitForSeconds(seconds);

        if (damageTransform != null)
        {
            damageTransform.localScale = defaultLocalScale;
        }
    }



    /// <summary>
    /// Clears shown damage on one layer of a cell. If the cell's world item still has its animation
    /// on, its effect and light children are then activated. A layer outside the three cases leaves
    /// damageTarget null, so nothing happens.
    /// </summary>
    public void MakeReviveDamage(Vector2i mapPoint, ReviveData.LayerType type)
    {
        GameObject damageTarget = null;

        switch (type)
        {
            case ReviveData.LayerType.Block:
                damageTarget = blockGameObjects[mapPoint.x, mapPoint.y];
                break;
            case ReviveData.LayerType.BackgroundBlock:
                damageTarget = blockBackgroundGameObjects[mapPoint.x, mapPoint.y];
                break;
            case ReviveData.LayerType.BlockWater:
                damageTarget = blockWaterGameObjects[mapPoint.x, mapPoint.y];
                break;
        }

        Transform damageTargetTransform = null;
        if (damageTarget != null)
        {
            damageTargetTransform = damageTarget.transform;

            ControllerHelper.damageController.HideDamage(damageTargetTransform);

            // worldItemsData itself is checked for null before indexing, so this can run before
            // item data exists.
            if (world.worldItemsData != null
            && world.worldItemsData[mapPoint.x][mapPoint.y] != null
            && world.worldItemsData[mapPoint.x][mapPoint.y].isAnimationOn)
            {
                if (damageTargetTransform.Find(ConfigData.blockChildEffectName) != null)
                {
                    // These children are turned on with SetActive, while ShakeWithoutDamage turns
                    // them off by disabling their Renderer. The two states are separate.
                    damageTargetTransform.Find(ConfigData.blockChildEffectName).gameObject.SetActive(true);
                }

                if (damageTargetTransform.Find(ConfigData.blockChildLightName) != null)
                {
                    damageTargetTransform.Find(ConfigData.blockChildLightName).gameObject.SetActive(true);
                }
            }
        }
    }

    public void ResetBlockBackgroundSpritesSorting(Vector2i mapPoint)
    {
        if (blockBackgroundSpriteRenderers[mapPoint.x, mapPoint.y] != null)
        {
            // The sorting order is set again from the block type now in the background layer, so
            // it follows any change of type at the cell.
            blockBackgroundSpriteRenderers[mapPoint.x, mapPoint.y].sortingOrder = ConfigData.GetBlockSortingOrderInLayer(world.GetBlockBackgroundType(mapPoint));
        }
    }

    public void ResetBlockSpritesSorting(Vector2i mapPoint)
    {
        if (blockSpriteRenderers[mapPoint.x, mapPoint.y] != null)
        {
            blockSpriteRenderers[mapPoint.x, mapPoint.y].sortingOrder = ConfigData.GetBlockSortingOrderInLayer(world.GetBlockType(mapPoint));
        }
    }

    public void ResetBlockWaterSpritesSorting(Vector2i mapPoint)
    {
        if (blockWaterSpriteRenderers[mapPoint.x, mapPoint.y] != null)
        {
            // The water layer keeps its order in up to three places: the sprite renderer and two
            // quad sorting components. Each one present gets the same order from the current water
            // block type.
            blockWaterSpriteRenderers[mapPoint.x, mapPoint.y].sortingOrder = ConfigData.GetBlockSortingOrderInLayer(world.GetBlockWaterType(mapPoint));
        }

        if (blockWaterQuadSetSortingOrder[mapPoint.x, mapPoint.y] != null)
        {
            blockWaterQuadSetSortingOrder[mapPoint.x, mapPoint.y].SetOrderInLayer(ConfigData.GetBlockSortingOrderInLayer(world.GetBlockWaterType(mapPoint)));
        }

        if (blockWaterQuadAlternativeSetSortingOrder[mapPoint.x, mapPoint.y] != null)
        {
            blockWaterQuadAlternativeSetSortingOrder[mapPoint.x, mapPoint.y].SetOrderInLayer(ConfigData.GetBlockSortingOrderInLayer(world.GetBlockWaterType(mapPoint)));
        }
    }

    /// <summary>
    /// Instantiates the player UI wrapper at the given position, or at the wrapper's own position
    /// when none is given, with no rotation. It then runs MyStart on the first PlayerRenderingForUI
    /// found in the copy. It returns null when the wrapper is unset or the component is missing; in
    /// the second case the instantiated object remains in the scene. The caller owns the returned
    /// instance.
    /// </summary>
    public PlayerRenderingForUI CreatePlayerRenderingForUI(Vector3 ? position = null)
    {
        PlayerRenderingForUI playerRenderingForUI = null;

        if (characterUIWrapper != null)
        {
            GameObject instantiatedGameObject = GameObject.Instantiate(characterUIWrapper, position ?? characterUIWrapper.transform.position, Quaternion.identity) as GameObject;

            if (instantiatedGameObject != null)
            {
                playerRenderingForUI = instantiatedGameObject.GetComponentInChildren<PlayerRenderingForUI>();
                if (playerRenderingForUI != null)
                {
                    playerRenderingForUI.MyStart();
                }
            }
        }

        return playerRenderingForUI;
    }

    /// <summary>
    /// Works like CreatePlayerRenderingForUI, but uses the familiar wrapper and passes familiarType
    /// to MyStart so the preview starts as that familiar.
    /// </summary>
    public FamiliarRenderingForUI CreateFamiliarRenderingForUI(FamiliarType familiarType, Vector3 ? position = null)
    {
        FamiliarRenderingForUI familiarRenderingForUI = null;

        if (familiarUIWrapper != null)
        {
            GameObject instantiatedGameObject = GameObject.Instantiate(familiarUIWrapper, position ?? familiarUIWrapper.transform.position, Quaternion.identity) as GameObject;

            if (instantiatedGameObject != null)
            {
                familiarRenderingForUI = instantiatedGameObject.GetComponentInChildren<FamiliarRenderingForUI>();
                if (familiarRenderingForUI != null)
                {
                    familiarRenderingForUI.MyStart(familiarType);
                }
            }
        }

        return familiarRenderingForUI;
    }

    /// <summary>
    /// Works like the other UI factories, but uses the quest NPC wrapper and starts the preview
    /// with the given visual type. It returns null when the wrapper or component is missing.
    /// </summary>
    public QuestNPCRenderingForUI CreateQuestNPCRenderingForUI(QuestNPCVisualType questNPCVisualType, Vector3 ? position = null)
    {
        QuestNPCRenderingForUI questNPCRenderingForUI = null;

        if (questNPCUIWrapper != null)
        {
            GameObject instantiatedGameObject = GameObject.Instantiate(questNPCUIWrapper, position ?? questNPCUIWrapper.transform.position, Quaternion.identity) as GameObject;

            if (instantiatedGameObject != null)
            {
                questNPCRenderingForUI = instantiatedGameObject.GetComponentInChildren<QuestNPCRenderingForUI>();
                if (questNPCRenderingForUI != null)
                {
                    questNPCRenderingForUI.MyStart(questNPCVisualType);
                }
            }
        }

        return questNPCRenderingForUI;
    }
}
