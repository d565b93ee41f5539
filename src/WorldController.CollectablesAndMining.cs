/*
 * Spawns and removes the pickup items lying in the world, and routes local and remote hitting and
 * placing of tiles on the water, main and background layers. DoCollectableBlock picks a prefab and
 * sorting layer for each kind of item and takes sort orders from per-tile counter arrays.
 * DecreaseCollectableOrderInLayer lowers those counters again when RemoveCollectable takes an item
 * out of currentCollectables. Local Mine...WithTool and Set...WithTool methods check that the tile
 * is in the world and within reach, act locally and send a network message; the matching Remote...
 * methods apply changes from others without the range checks. Hits on all three layers meet in
 * DoGenericBlockHit, which receives layer-specific delegates, while placements mark the tile as
 * waiting, or apply at once when the network client is disabled.
 */
using UnityEngine;
using static PlayerData;
using System;
using UnityEngine.SceneManagement;

public partial class WorldController : MonoBehaviour
{
    /********************* Collectables ***************************/

    public void DoCollectableBlock(CollectableData collectableData)
    {
        // Builds the scene object for one collectable and registers it in currentCollectables. A
        // negative id means no collectable: nothing is spawned and no counter or list entry
        // changes.
        if (collectableData.id < 0) {
            return;
        }


        // Tile coordinates become world units, with both axes multiplied by tileSizeX; a
        // collectable at (3, 5) with a tile size of 0.5 lands at (1.5, 2.5, 0).
        Vector3 blockPosition = new Vector3(collectableData.posX * ConfigData.tileSizeX, collectableData.posY * ConfigData.tileSizeX, 0);

        // Gems take priority over the seed check, so an item flagged isGem gets the gem prefab
        // whatever its inventoryItemType. Anything that is neither gem nor seed uses the block
        // prefab.
        GameObject newCollectableObject = null;
        if (collectableData.isGem) {
            newCollectableObject = collectableGemPrefab;
        } else if (collectableData.inventoryItemType == PlayerData.InventoryItemType.Seed)
        {
            newCollectableObject = collectableSeedPrefab;

        } else
        {
            newCollectableObject = collectableBlockPrefab;
        }

        // The prefab's own rotation is kept; only the position comes from the data.
        GameObject instantiatedObject = Instantiate(newCollectableObject, blockPosition, newCollectableObject.transform.rotation);

        // Set collectable to be child of specific "magnetic" wrapper object
        // This ensures proper collectable depth in scene index-wise.
        int rnd = 0;
        // Random.Range with ints excludes the upper bound, so rnd is 0 to 9. The wrapper index is
        // (blockType + rnd) modulo the wrapper count; block type value 7, rnd 5 and 4 wrappers
        // give 12 % 4 = 0. Items of the same type can therefore land in different wrappers.
        rnd = UnityEngine.Random.Range(0, 10);
        instantiatedObject.transform.SetParent(collectableLayerWrappers[(((int)collectableData.blockType)+ rnd) % collectableLayerWrappers.Length]);
        // GetComponentInChildren searches the root and its children. The instantiated root, not
        // this component's object, is what RemoveCollectable later destroys.
        Collectable newCollectable = instantiatedObject.GetComponentInChildren<Collectable>();
        // Every order counter below is indexed by this tile, computed from the instantiated
        // position. All collectables lying on one tile therefore share that tile's counters.
        BasicTypes.Vector2i coordinatesInt = ConvertWorldPointToMapPoint(instantiatedObject.transform.position);

        if (collectableData.isGem)
        {
            // Gems use the gem sprite and take a single sort order slot from their own per-tile
            // counter. The next gem dropped on the same tile gets the next value and draws above
            // it.
            newCollectable.spriteRenderer.sprite = ControllerHelper.genericStorage.GetGemSprite(collectableData.gemType);
            newCollectable.spriteRenderer.sortingLayerName = BlockSortingLayerType.CollectableGems.ToString();
            newCollectable.spriteRenderer.sortingOrder = collectableGemsOrderInLayer[coordinatesInt.x, coordinatesInt.y];
            collectableGemsOrderInLayer[coordinatesInt.x, coordinatesInt.y]++;
            // Gems apply the full sprite UI offset, whereas the other non-seed items below apply
            // half of it.
            Vector3 localUIOffset = Functions.CountSpriteUIOffset(newCollectable.spriteRenderer.sprite);
            newCollectable.spriteRenderer.transform.localPosition = localUIOffset;

        } else 
        if (collectableData.inventoryItemType != PlayerData.InventoryItemType.Seed)
        {
            // For ordinary items and clothes, the sprite is the UI sprite for the block type
            // paired with its configured inventory item type. The item type stored in
            // collectableData is not used here.
            newCollectable.spriteRenderer.sprite = ControllerHelper.genericStorage.GetSpriteForUI(new InventoryKey(collectableData.blockType, ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType)), BlockDirection.None);

            // Sorting layer choice: wearables and weapons always go to CollectableClothes, whether
            // or not the sprite has alpha. Other items go to CollectableWithAlpha or Collectable
            // depending on the alpha flag.
            if (ConfigData.GetSpriteContainsAlpha(collectableData.blockType))
            {
                // Clothes
                if (ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.WearableItem || ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.Weapon)
                {
                    newCollectable.spriteRenderer.sortingLayerName = BlockSortingLayerType.CollectableClothes.ToString();
                }
                else {
                    newCollectable.spriteRenderer.sortingLayerName = BlockSortingLayerType.CollectableWithAlpha.ToString();
                }
            }
            else {
                // New clothes
                if (ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.WearableItem || ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.Weapon)
                {
                    newCollectable.spriteRenderer.sortingLayerName = BlockSortingLayerType.CollectableClothes.ToString();
                }
                else {
                    newCollectable.spriteRenderer.sortingLayerName = BlockSortingLayerType.Collectable.ToString();
                }
            }


            // The counter follows the same priority as the layer choice above, so an item takes
            // its order from the counter of the layer it is drawn in. Each such item uses two
            // consecutive values, one for its sprite and one for its stack number, so the number
            // draws directly above its own sprite. A counter at 4 gives the sprite 4 and the
            // number 5, and leaves 6 for the next item.
            if (ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.WearableItem || ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.Weapon)
            {
                // Clothes
                newCollectable.spriteRenderer.sortingOrder = collectableClothesOrderInLayer[coordinatesInt.x, coordinatesInt.y];
                collectableClothesOrderInLayer[coordinatesInt.x, coordinatesInt.y]++;
                newCollectable.stackNumberSpriteRenderer.sortingOrder = collectableClothesOrderInLayer[coordinatesInt.x, coordinatesInt.y];
                collectableClothesOrderInLayer[coordinatesInt.x, coordinatesInt.y]++;


            }
            else if (ConfigData.GetSpriteContainsAlpha(collectableData.blockType)) 
            {
                newCollectable.spriteRenderer.sortingOrder = collectableWithAlphaOrderInLayer[coordinatesInt.x, coordinatesInt.y];
                collectableWithAlphaOrderInLayer[coordinatesInt.x, coordinatesInt.y]++;
                newCollectable.stackNumberSpriteRenderer.sortingOrder = collectableWithAlphaOrderInLayer[coordinatesInt.x, coordinatesInt.y];
                collectableWithAlphaOrderInLayer[coordinatesInt.x, coordinatesInt.y]++;

            } else {

                newCollectable.spriteRenderer.sortingOrder = collectableOrderInLayer[coordinatesInt.x, coordinatesInt.y];
                collectableOrderInLayer[coordinatesInt.x, coordinatesInt.y]++;

                newCollectable.stackNumberSpriteRenderer.sortingOrder = collectableOrderInLayer[coordinatesInt.x, coordinatesInt.y];
                collectableOrderInLayer[coordinatesInt.x, coordinatesInt.y]++;


            }




            // The stack number sprite is assigned for any amount, but it is shown only when more
            // than one unit lies in the pile. At an amount of 1 or less it is hidden.
            newCollectable.stackNumberSpriteRenderer.sprite = ControllerHelper.genericStorage.GetStackNumberSprite(collectableData.amount);

            if (collectableData.amount > 1)
            {
                newCollectable.stackNumberSpriteRenderer.gameObject.SetActive(true);
                // The number's sorting layer mirrors the layer chosen for the item sprite, so the
                // two consecutive order values keep the number on top. It is set by layer ID here,
                // whereas the sprite's layer was set by name.
                if (ConfigData.GetSpriteContainsAlpha(collectableData.blockType))
                {
                    // Clothes

                    if (ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.WearableItem || ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.Weapon)
                    {
                        newCollectable.stackNumberSpriteRenderer.sortingLayerID = SortingLayer.NameToID(BlockSortingLayerType.CollectableClothes.ToString());
                    }
                    else {
                        newCollectable.stackNumberSpriteRenderer.sortingLayerID = SortingLayer.NameToID(BlockSortingLayerType.CollectableWithAlpha.ToString());
                    }
                }
                else {
                    if (ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.WearableItem || ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.Weapon)
                    {
                        newCollectable.stackNumberSpriteRenderer.sortingLayerID = SortingLayer.NameToID(BlockSortingLayerType.CollectableClothes.ToString());
                    }
                    else {
                        newCollectable.stackNumberSpriteRenderer.sortingLayerID = SortingLayer.NameToID(BlockSortingLayerType.Collectable.ToString());
                    }
                }
            }
            else
            {
                newCollectable.stackNumberSpriteRenderer.gameObject.SetActive(false);
            }

            // These items use half the UI offset on x and y, so an offset of (0.4, 0.2) becomes
            // (0.2, 0.1); z is left as computed.
            Vector3 localUIOffset = Functions.CountSpriteUIOffset(newCollectable.spriteRenderer.sprite);
            localUIOffset.x = localUIOffset.x / 2;
            localUIOffset.y = localUIOffset.y / 2;
            newCollectable.spriteRenderer.transform.localPosition = localUIOffset;
        }
        else
        {
            // Seeds use the seed sprite returned for the block type, tinted by the HSL values
            // configured for it. h, s and l start at zero and are filled by reference.
            newCollectable.spriteRenderer.sprite = ControllerHelper.genericStorage.GetSeedSprite(collectableData.blockType);
            int h = 0, s = 0, l = 0;
            ConfigData.GetSeedHSLViaRef(collectableData.blockType, ref h, ref s, ref l);
            newCollectable.spriteRenderer.color = Functions.HSLToColor(h, s, l);

            newCollectable.spriteRenderer.sortingLayerName = BlockSortingLayerType.CollectableSeeds.ToString();
            // Seeds take two consecutive slots from their own counter, like other non-gem items.
            // Their number, when shown, uses the CollectableSeeds layer as well.
            newCollectable.spriteRenderer.sortingOrder = collectableSeedsOrderInLayer[coordinatesInt.x, coordinatesInt.y];
            collectableSeedsOrderInLayer[coordinatesInt.x, coordinatesInt.y]++;

            newCollectable.stackNumberSpriteRenderer.sortingOrder = collectableSeedsOrderInLayer[coordinatesInt.x, coordinatesInt.y];
            collectableSeedsOrderInLayer[coordinatesInt.x, coordinatesInt.y]++;


            newCollectable.stackNumberSpriteRenderer.sprite = ControllerHelper.genericStorage.GetStackNumberSprite(collectableData.amount);

            if (collectableData.amount > 1)
            {
                newCollectable.stackNumberSpriteRenderer.gameObject.SetActive(true);
                newCollectable.stackNumberSpriteRenderer.sortingLayerID = SortingLayer.NameToID(BlockSortingLayerType.CollectableSeeds.ToString());
            }
            else
            {
                newCollectable.stackNumberSpriteRenderer.gameObject.SetActive(false);
            }

        }





        // Setup runs after all renderers are configured. The new item is then appended at index
        // Count - 1, which the zoom helper uses to scale only this item's stack number.
        newCollectable.SetupCollectable(collectableData);
        currentCollectables.Add(newCollectable);

        SetCollectableStackNumberSpriteZoomScaleHelper(currentCollectables.Count - 1);


        // The collider is moved under collectableLayer, apart from the wrapper the visual was
        // parented to above, so it no longer follows that wrapper's hierarchy.
        newCollectable.colliderTransform.SetParent(collectableLayer.transform);
    }

    /// <summary>
    /// Reapplies the zoom-dependent stack number scale to every tracked collectable. Otherwise an
    /// item's number is scaled only once, when the item is spawned.
    /// </summary>
    public void SetCollectableStackNumberSpriteZoomScale() {
      
        for (int i = 0; i < currentCollectables.Count; i++)
        {
            SetCollectableStackNumberSpriteZoomScaleHelper(i);
        }
    }

    /// <summary>
    /// Scales one collectable's stack number to match the current camera zoom. Destroyed entries,
    /// which Unity's overloaded null comparison reports as null, are skipped.
    /// </summary>
    private void SetCollectableStackNumberSpriteZoomScaleHelper(int index) {
        // Change collectable stack number size
        if (currentCollectables[index] != null && currentCollectables[index].stackNumberSpriteRenderer != null)
        {
            // The three nearest zoom levels share 0.25, Far uses 0.3 and ExtraFar 0.35, so the
            // number grows as the camera pulls back. An unlisted level leaves the shared field at
            // whatever value the previous call stored.
            switch (ControllerHelper.jalvovikCamera.GetZoomLevel())
            {
                case CameraZoomLevel.ExtraNear:
                    tempLocalScaleHelperForCollectableZoomHelper = 0.25f;
                    break;
                case CameraZoomLevel.Near:
                    tempLocalScaleHelperForCollectableZoomHelper = 0.25f;
                    break;
                case CameraZoomLevel.Normal:
                    tempLocalScaleHelperForCollectableZoomHelper = 0.25f;
                    break;
                case CameraZoomLevel.Far:
                    tempLocalScaleHelperForCollectableZoomHelper = 0.3f;
                    break;
                case CameraZoomLevel.ExtraFar:
                    tempLocalScaleHelperForCollectableZoomHelper = 0.35f;
                    break;
                default:
                    break;
            }
            // The scale vector is a reused field rather than a new Vector3, and the scale is
            // uniform on all three axes.
            this.newLocalScaleForCollectableZoomHelper.x = tempLocalScaleHelperForCollectableZoomHelper;
            this.newLocalScaleForCollectableZoomHelper.y = tempLocalScaleHelperForCollectableZoomHelper;
            this.newLocalScaleForCollectableZoomHelper.z = tempLocalScaleHelperForCollectableZoomHelper;

            currentCollectables[index].stackNumberSpriteRenderer.transform.localScale = this.newLocalScaleForCollectableZoomHelper;
        }
    }



    /// <summary>
    /// Removes the collectable whose data carries the given id. The scan runs over the whole list
    /// without stopping, so if several entries share an id only the last one is removed. An unknown
    /// id changes nothing.
    /// </summary>
    public void RemoveCollectable(int id, bool isCalledByLocalPlayer = true) {
        GameObject destroyObject = null;
        CollectableData tempData = null;
        int counter = -1;
        for (int i = 0; i < currentCollectables.Count; i++)
        {
            if (currentCollectables[i] != null && currentCollectables[i].GetCollectableData().id == id)
            {
                destroyObject = currentCollectables[i].gameObject;
                tempData = currentCollectables[i].GetCollectableData();
                counter = i;
            }
        }

        // The order counters of the item's tile are lowered before the entry leaves the list,
        // using the stored posX and posY.
        if (destroyObject != null)
        {
            // Remember to decrease count in layers
            DecreaseCollectableOrderInLayer(tempData, currentCollectables[counter].GetCollectableData().posX, currentCollectables[counter].GetCollectableData().posY);

            // When another player picked the item up, this side plays the gem or item sound
            // itself, attenuated by distance from the local player, and destroys
            // collectableGameObject directly.
            if (!isCalledByLocalPlayer) {
                if (tempData.isGem)
                {
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.CollectGem, Functions.GetDistanceFromLocalPlayer(destroyObject.transform.position), -1);
                }
                else {
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.CollectItem, Functions.GetDistanceFromLocalPlayer(destroyObject.transform.position), -1);
                }
                Destroy(currentCollectables[counter].collectableGameObject);
            } else {
                // Let collectable make sound clip. 
                currentCollectables[counter].DestroyCollectable();
            }


           
            // After either path, the instantiated root and the list entry are removed. counter
            // still points at the right entry because the list has not changed since the scan.
            Destroy(destroyObject);
            currentCollectables.RemoveAt(counter);
        }
    }

    /// <summary>
    /// Subtracts a per-category sprite count from the tile counter that DoCollectableBlock advanced
    /// for this kind of item, using the same gem, seed, clothes, alpha and plain priority. The tile
    /// comes from ConvertCollectablePosToMapPoint on the given position. Null data is ignored.
    /// </summary>
    public void DecreaseCollectableOrderInLayer(CollectableData collectableData, float posX, float posY)
    {
        if (collectableData != null)
        {
            BasicTypes.Vector2i point = PositionConversions.ConvertCollectablePosToMapPoint(posX, posY);

            if (collectableData.isGem)
            {
                collectableGemsOrderInLayer[point.x, point.y] -= spritesCountInCollectableGems;
            }
            else if (collectableData.inventoryItemType != PlayerData.InventoryItemType.Seed)
            {
                if (ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.WearableItem || ConfigData.GetBlockTypeInventoryItemType(collectableData.blockType) == PlayerData.InventoryItemType.Weapon)
                {
                    // Clothes
                    collectableClothesOrderInLayer[point.x, point.y] -= spritesCountInCollectableClothes;
                }
                else if (ConfigData.GetSpriteContainsAlpha(collectableData.blockType))
                {
                    collectableWithAlphaOrderInLayer[point.x, point.y] -= spritesCountInCollectablesWithAlpha;
                }
                else {

                    collectableOrderInLayer[point.x, point.y] -= spritesCountInCollectables;
                }
            }
            else
            {

                collectableSeedsOrderInLayer[point.x, point.y] -= spritesCountInCollectableSeeds;
            }
        }



    }

    /*  ----------------------------- HIT LOGIC ------------------------------ */

    /* BlockWater */

    private bool ShouldMineOtherPlayerWithTool(BasicTypes.Vector2i mapPoint, World.BlockType toolBlockType)
    {
        // Players can be hit only when the world has no lock helper or its helper allows punching.
        // The target tile must also be inside the world and within the tool's range of the
        // player's tile.
        if ((world.GetLockWorldHelper() == null) || ((world.GetLockWorldHelper() != null) && world.GetLockWorldHelper().GetIsPunchingAllowed()))
        {
            if (world.IsMapPointInWorld(mapPoint) && world.IsMapPointNearEnough(mapPoint, player.GetPlayerMapPoint(), ConfigData.GetBlockRange(toolBlockType)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The tool type only sets the reach; the hit sent to NetworkPlayers carries the player's
    /// top-arm block type and local player id. Returns false when the checks fail, otherwise
    /// whatever HitOtherPlayer reports.
    /// </summary>
    public bool MineOtherPlayerWithTool(float timeToWait, bool doTouchBlockIndicatorEffect, Vector3 touchPoint, BasicTypes.Vector2i mapPoint, World.BlockType toolBlockType, bool isTouchingBlock)
    {
        if (ShouldMineOtherPlayerWithTool(mapPoint, toolBlockType))
        {
            return NetworkPlayers.HitOtherPlayer(timeToWait, doTouchBlockIndicatorEffect, touchPoint, mapPoint, player.GetTopArmBlockType(), StaticPlayer.playerData.playerId, isTouchingBlock);

        }

        return false;
    }


    /// <summary>
    /// Applies the same checks as MineOtherPlayerWithTool, but hits through HitOtherPlayerByButton,
    /// adding the facing direction and the hitter's world and map positions.
    /// </summary>
    public bool MineOtherPlayerWithToolByButton(float timeToWait, bool doTouchBlockIndicatorEffect, Player.Direction direction, Vector3 hitterPoint, Vector3 touchPoint, BasicTypes.Vector2i hitterMapPoint, BasicTypes.Vector2i mapPoint, World.BlockType toolBlockType, bool isTouchingBlock)
    {
        

        if (ShouldMineOtherPlayerWithTool(mapPoint, toolBlockType))
        {
           

            return NetworkPlayers.HitOtherPlayerByButton(timeToWait, doTouchBlockIndicatorEffect,direction, hitterPoint, touchPoint, hitterMapPoint, mapPoint, player.GetTopArmBlockType(), StaticPlayer.playerData.playerId, isTouchingBlock);

        }

        return false;
    }


    /// <summary>
    /// Local hit on the water layer. The tile must be in the world, within the tool's reach and
    /// hold water, and its water type must not be one that hits pass through. The hit runs locally
    /// first with isLocalPlayer true and is then announced with the current time and top-arm type;
    /// true means a hit was made.
    /// </summary>
    public bool MineBlockWaterWithTool(float timeToWait, bool doTouchBlockIndicatorEffect, BasicTypes.Vector2i mapPoint, World.BlockType toolBlockType, bool isTouchingBlock)
    {
        if (world.IsMapPointInWorld(mapPoint) && world.IsMapPointNearEnough(mapPoint, player.GetPlayerMapPoint(), ConfigData.GetBlockRange(toolBlockType)) && (world.GetBlockWaterType(mapPoint.x, mapPoint.y) != World.BlockType.None))
        {
            if (!ShouldHitThrough(world.GetBlockWaterType(mapPoint.x, mapPoint.y)))
            {
                DoBlockWaterHitAction(timeToWait, doTouchBlockIndicatorEffect, mapPoint, player.GetTopArmBlockType(), StaticPlayer.playerData.playerId, isTouchingBlock, true);

                OutgoingMessages.SendHitBlockWaterMessage(mapPoint, JalvovikTime.Get(), player.GetTopArmBlockType());

                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// Applies another player's water hit received from the network. Only the presence of water is
    /// checked. The server wait time is used, with no shake and no touch flag.
    /// </summary>
    public void RemoteMineBlockWater(BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType, string playerId, DateTime hitTime)
    {
        if (world.GetBlockWaterType(mapPoint.x, mapPoint.y) != World.BlockType.None)
        {
            DoBlockWaterHitAction(ConfigData.timeToWaitHitEffectForBlocksServer, false, mapPoint, topArmBlockType, playerId, false, false);
        }
    }

    /// <summary>
    /// Reads the current water type and gives DoGenericBlockHit the water layer's world hitter and
    /// setter plus this controller's water change and shake methods. This is what makes the shared
    /// hit logic act on the water layer.
    /// </summary>
    private void DoBlockWaterHitAction(float timeToWait, bool doTouchBlockIndicatorEffect, BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType, string playerId, bool isTouchingBlock, bool isLocalPlayer)
    {
        World.BlockType blockType = world.GetBlockWaterType(mapPoint);

        DoGenericBlockHit(timeToWait, doTouchBlockIndicatorEffect, mapPoint, blockType, topArmBlockType, PlayerData.InventoryItemType.BlockWater,
            new BlockHitter(world.HitBlockWater), new BlockSetter(world.SetBlockWater), new BlockChanger(ChangeBlockWater), new BlockShaker(ShakeBlockWater), playerId, isTouchingBlock, isLocalPlayer);


    }

    /* Blocks on the main layer */

    public bool MineBlockWithTool(float timeToWait, bool doTouchBlockIndicatorEffect, BasicTypes.Vector2i mapPoint, World.BlockType toolBlockType, bool isTouchingBlock)
    {

        // A main-layer hit needs a tile in the world, within reach and not empty.
        if (world.IsMapPointInWorld(mapPoint) && world.IsMapPointNearEnough(mapPoint, player.GetPlayerMapPoint(), ConfigData.GetBlockRange(toolBlockType)) && (world.GetBlockType(mapPoint.x, mapPoint.y) != World.BlockType.None))
        {
            // An entrance portal can be hit only when the background behind it is empty; a portal
            // in front of a background tile is ignored until that background is mined away. Any
            // other block passes this check.
            if ((world.GetBlockType(mapPoint.x, mapPoint.y) != World.BlockType.EntrancePortal) || ((world.GetBlockType(mapPoint.x, mapPoint.y) == World.BlockType.EntrancePortal) && (world.GetBlockBackgroundType(mapPoint.x, mapPoint.y) == World.BlockType.None)))
            {
                if (!ShouldHitThrough(world.GetBlockType(mapPoint.x, mapPoint.y)))
                {
                    DoBlockHitAction(timeToWait, doTouchBlockIndicatorEffect, mapPoint, player.GetTopArmBlockType(), StaticPlayer.playerData.playerId, isTouchingBlock, true);


                    // The message is sent only after the local hit has started, the same as on the
                    // water and background paths.
                    OutgoingMessages.SendHitBlockMessage(mapPoint, JalvovikTime.Get(), player.GetTopArmBlockType());

                    return true;
                }

            }

        }

        return false;

    }

    /// <summary>
    /// Starts a coroutine that shows the sign message at mapPoint for messageLifeInSeconds.
    /// </summary>
    public void ShowRemoteTimedSignMessage(BasicTypes.Vector2i mapPoint, float messageLifeInSeconds)
    {
        StartCoroutine(SignWorldMessages.ShowMessageForFixedTime(mapPoint, messageLifeInSeconds));
    }


    /// <summary>
    /// Remote counterpart of MineBlockWithTool. It only checks that the tile is not empty; the
    /// portal, range and hit-through rules are not checked again here.
    /// </summary>
    public void RemoteMineBlock(BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType, string playerId, DateTime hitTime)
    {
        if (world.GetBlockType(mapPoint.x, mapPoint.y) != World.BlockType.None)
        {

            
            DoBlockHitAction(ConfigData.timeToWaitHitEffectForBlocksServer, false, mapPoint, topArmBlockType, playerId, false, false);
        }
    }

    private void DoBlockHitAction(float timeToWait, bool doTouchBlockIndicatorEffect, BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType, string playerId, bool isTouchingBlock, bool isLocalPlayer)
    {

        // Main-layer delegates: world.HitBlock and world.SetBlock for the data, ChangeBlock and
        // ShakeBlock for the visuals, with Block as the inventory item type.
        World.BlockType blockType = world.GetBlockType(mapPoint);
        DoGenericBlockHit(timeToWait, doTouchBlockIndicatorEffect, mapPoint, blockType, topArmBlockType, PlayerData.InventoryItemType.Block,
            new BlockHitter(world.HitBlock), new BlockSetter(world.SetBlock), new BlockChanger(ChangeBlock), new BlockShaker(ShakeBlock), playerId, isTouchingBlock, isLocalPlayer);



    }

    /* BlockBackground */


    public bool MineBlockBackgroundWithTool(float timeToWait, bool doTouchBlockIndicatorEffect, BasicTypes.Vector2i mapPoint, World.BlockType toolBlockType, bool isTouchingBlock)
    {
        // The background hit follows the main-layer path without the portal rule. The background
        // must be present and not of a hit-through type.
        if (world.IsMapPointInWorld(mapPoint) && world.IsMapPointNearEnough(mapPoint, player.GetPlayerMapPoint(), ConfigData.GetBlockRange(toolBlockType)) && (world.GetBlockBackgroundType(mapPoint.x, mapPoint.y) != World.BlockType.None))
        {
            if (!ShouldHitThrough(world.GetBlockBackgroundType(mapPoint.x, mapPoint.y)))
            {

                DoBlockBackgroundHitAction(timeToWait, doTouchBlockIndicatorEffect, mapPoint, player.GetTopArmBlockType(), StaticPlayer.playerData.playerId, isTouchingBlock, true);
                OutgoingMessages.SendHitBlockBackgroundMessage(mapPoint, JalvovikTime.Get(), player.GetTopArmBlockType());

                return true;
            }

        }

        return false;
    }


    public void RemoteMineBlockBackground(BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType, string playerId, DateTime hitTime)
    {
        if (world.GetBlockBackgroundType(mapPoint.x, mapPoint.y) != World.BlockType.None)
        {
            DoBlockBackgroundHitAction(ConfigData.timeToWaitHitEffectForBlocksServer, false, mapPoint, topArmBlockType, playerId, false, false);
        }
    }

    private void DoBlockBackgroundHitAction(float timeToWait, bool doTouchBlockIndicatorEffect, BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType, string playerId, bool isTouchingBlock, bool isLocalPlayer)
    {
        World.BlockType blockType = world.GetBlockBackgroundType(mapPoint);

        DoGenericBlockHit(timeToWait, doTouchBlockIndicatorEffect, mapPoint, blockType,
            topArmBlockType, PlayerData.InventoryItemType.BlockBackground, new BlockHitter(world.HitBlockBackground), new BlockSetter(world.SetBlockBackground),
            new BlockChanger(ChangeBlockBackground), new BlockShaker(ShakeBlockBackground), playerId, isTouchingBlock, isLocalPlayer);


    }

    /*   -------------------------------  SET LOGIC ---------------------------- */

  

    public bool SetBlockBackgroundWithTool(World.BlockType blockBackgroundType, BasicTypes.Vector2i mapPoint, float timeToWait)
    {
        // A background can be placed over a different background, because only an identical type
        // is refused; the main and water layers need an empty slot. Reach uses the placed block's
        // range, locks must allow the placement, and no background placement may already be
        // pending on this tile.
        if (world.IsMapPointInWorld(mapPoint) && world.IsMapPointNearEnough(mapPoint, player.GetPlayerMapPoint(), ConfigData.GetBlockRange(blockBackgroundType)) && CanSetCheckByLocks(mapPoint, blockBackgroundType) && (world.GetBlockBackgroundType(mapPoint.x, mapPoint.y) != blockBackgroundType) && !world.IsWaitingForBackground(mapPoint))
        {

            // The placeholder's key is stored with the pending flag so the pending state stays
            // tied to that placeholder; the message then asks the server to place the background.
            int key = ControllerHelper.waitingBLockController.ShowWaitingBlock(blockBackgroundType, mapPoint, timeToWait);
            world.SetIsWaitingForBackground(true, mapPoint, key);
            OutgoingMessages.SendSetBlockBackgroundMessage(mapPoint, blockBackgroundType);
            // With the network client disabled, the pending flag is cleared with key -1 and the
            // change is applied at once through the remote path. True is returned once the request
            // is made, not when the block is set.
            if (isNetworkClientDisabled)
            {
                world.SetIsWaitingForBackground(false, mapPoint, -1);
                RemoteSetBlockBackground(blockBackgroundType, mapPoint);
            }
            return true;
        }

        return false;
    }


    /// <summary>
    /// Writes the background into world data with empty string arguments and false, then refreshes
    /// the visuals with ChangeBlockBackground. No range or lock check happens here.
    /// </summary>
    public void RemoteSetBlockBackground(World.BlockType blockBackgroundType, BasicTypes.Vector2i mapPoint)
    {
        world.SetBlockBackground(blockBackgroundType, mapPoint, String.Empty, String.Empty, false);
        ChangeBlockBackground(blockBackgroundType, mapPoint, true, false, 0.0f);
        
    }

    public bool SetBlockWithTool(World.BlockType blockType, BasicTypes.Vector2i mapPoint, float timeToWait)
    {
        // A main-layer placement needs an empty tile within reach, no pending placement there, and
        // lock permission.
        if (world.IsMapPointInWorld(mapPoint) && world.IsMapPointNearEnough(mapPoint, player.GetPlayerMapPoint(), ConfigData.GetBlockRange(blockType)) && (world.GetBlockType(mapPoint.x, mapPoint.y) == World.BlockType.None) && !world.IsWaitingForBlock(mapPoint) && CanSetCheckByLocks(mapPoint, blockType))
        {
            // Water on the tile blocks the placement unless this block type is allowed behind
            // water.
            if ((world.GetBlockWaterType(mapPoint.x, mapPoint.y) == World.BlockType.None) || (ConfigData.CanBlockBeBehindWater(blockType) && (world.GetBlockWaterType(mapPoint.x, mapPoint.y) != World.BlockType.None)))
            {


                // This is for trees. Builder cannot be in near tiles. 
                if (NetworkPlayers.IfAnyPlayerIsInMapPointCanBlockBeThere(mapPoint, blockType) && world.CanPlayerSetBlockByPlayerPointAndTargetPoint(player.GetPlayerMapPoint(), mapPoint, blockType, StaticPlayer.playerData))
                {
                    int key = ControllerHelper.waitingBLockController.ShowWaitingBlock(blockType, mapPoint, timeToWait);
                    // The last argument marks a tree placement in the pending state.
                    world.SetIsWaitingForBlock(true, mapPoint, key, blockType == World.BlockType.Tree);
                    OutgoingMessages.SendSetBlockMessage(mapPoint, blockType);
                    // Same offline shortcut as for backgrounds: clear the pending state and apply
                    // through RemoteSetBlock.
                    if (isNetworkClientDisabled)
                    {
                        world.SetIsWaitingForBlock(false, mapPoint, -1, false);
                        RemoteSetBlock(blockType, mapPoint);
                    }
                    return true;
                }

            }

        }

        return false;
    }


    /// <summary>
    /// Applies a main-layer placement, whether it comes from the network or from the offline
    /// shortcut.
    /// </summary>
    public void RemoteSetBlock(World.BlockType blockType, BasicTypes.Vector2i mapPoint)
    {
        world.SetBlock(blockType, mapPoint, String.Empty, String.Empty, false);

        // Placing a lock block triggers CheckDoorsByLock for that tile.
        if (ConfigData.IsBlockLock(blockType))
        {
            CheckDoorsByLock(mapPoint);
        }

        // A dark world lock placed makes the world dark, as entering a dark world does (ReInitWorld).
        if (blockType == World.BlockType.LockWorldDark)
        {
            ControllerHelper.darkController.Init();
        }


        // The visuals are refreshed last, after the world data and any lock or darkness side
        // effects.
        ChangeBlock(blockType, mapPoint, true, false, 0.0f);


    }


    public bool SetBlockWaterWithTool(World.BlockType blockType, BasicTypes.Vector2i mapPoint, float timeToWait)
    {

        // Water needs an empty water slot, reach, lock permission, a main block that can be behind
        // water, and no pending water placement. The behind-water check tests the block already on
        // the tile, whereas SetBlockWithTool tests the block being placed.
        if (world.IsMapPointInWorld(mapPoint) && world.IsMapPointNearEnough(mapPoint, player.GetPlayerMapPoint(), ConfigData.GetBlockRange(blockType)) && (world.GetBlockWaterType(mapPoint.x, mapPoint.y) == World.BlockType.None) && CanSetCheckByLocks(mapPoint, blockType) && ConfigData.CanBlockBeBehindWater(world.GetBlockType(mapPoint.x, mapPoint.y)) && !world.IsWaitingForWater(mapPoint))
        {
            // Same waiting-key and offline pattern as the other layers.
            int key = ControllerHelper.waitingBLockController.ShowWaitingBlock(blockType, mapPoint, timeToWait);

            world.SetIsWaitingWater(true, mapPoint, key);


            OutgoingMessages.SendSetBlockWaterMessage(mapPoint, blockType);
            if (isNetworkClientDisabled)
            {
                world.SetIsWaitingWater(false, mapPoint, -1);
                RemoteSetBlockWater(blockType, mapPoint);
            }
            return true;
        }

        return false;
    }



    /// <summary>
    /// Writes the water into world data, then refreshes the water visuals.
    /// </summary>
    public void RemoteSetBlockWater(World.BlockType blockType, BasicTypes.Vector2i mapPoint)
    {
        world.SetBlockWater(blockType, mapPoint, String.Empty, String.Empty, false);

        ChangeBlockWater(blockType, mapPoint, true, false, 0.0f);


    }




    /* ---------------- Helper methods -------------------------------- */


    private bool DoGenericBlockHit(float timeToWait, bool doTouchBlockIndicatorEffect, BasicTypes.Vector2i mapPoint, World.BlockType blockType, World.BlockType topArmBlockType, PlayerData.InventoryItemType inventoryItemType, BlockHitter hitter, BlockSetter setter, BlockChanger changer, BlockShaker shaker, string playerId, bool isTouchingBlock, bool isLocalPlayer)
    {
        // Shared hit routine for all three layers; the layer is set only by the delegates and
        // inventoryItemType passed in.
        bool didTheBlockBreak = false;
        if (doTouchBlockIndicatorEffect)
        {
            // The touch indicator shake runs at once, before any waiting.
            shaker(mapPoint, ConfigData.touchBlockShakeTime);
        }

        // The hit work goes to the WaitToDoGenericBlockHit coroutine, together with timeToWait and
        // the hitter, setter and changer delegates. The shaker is not passed on.
        StartCoroutine(WaitToDoGenericBlockHit(timeToWait, mapPoint, blockType, topArmBlockType, inventoryItemType, hitter, setter, changer, playerId, isTouchingBlock, isLocalPlayer));



        return didTheBlockBreak;

    }



}
