/*
 * Rebuilds the visuals and physics of one map cell when its block changes, and keeps door
 * colliders matched to whether the local player may pass. ChangeBlockHelper either builds a new
 * block through SetBlock or reuses the cell's GameObject: it strips leftover effect, light and
 * portal children, picks the main and shadow sprites, refreshes the block below, and hands off to
 * BlockColliderAndLayerHelper for layer and collider type. Door passability comes from
 * DoesPlayerHaveRightToGoDoorForCollider and is applied by CheckDoorCollider, which the lock, VIP
 * and whole-world scans call for each door cell. VIP doors are re-checked by a one-second
 * coroutine tracked in pendingVIPDoorChecks. Water blocks get either a scrolling quad or a plain
 * sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class WorldController : MonoBehaviour
{
	/// <summary>
	/// Applies a new block type to one cell. The shadow, world-item-data and shake steps at the end
	/// run on both paths, whether the cell's GameObject had to be created or was reused.
	/// </summary>
	private void ChangeBlockHelper(World.BlockType blockType, BasicTypes.Vector2i mapPoint, bool shakeBlock)
	{
		// No GameObject yet, so SetBlock builds the block from scratch and the reuse steps below
		// are skipped.
		if (blockGameObjects[mapPoint.x, mapPoint.y] == null)
		{
			SetBlock(blockType, mapPoint.x, mapPoint.y);
			
			// The block below goes back to its default frame-0 sprite with its own direction only
			// if it exists, is active, has a renderer and is not sprite-animated, and only if the
			// new block type does not ask for the below sprite to use its alternative.
			if (mapPoint.y > 0 && blockGameObjects[mapPoint.x, mapPoint.y - 1] != null && blockGameObjects[mapPoint.x, mapPoint.y - 1].activeSelf && !ConfigData.ShouldBelowSpriteUseAlternativeSprite(blockType) && blockSpriteRenderers[mapPoint.x, mapPoint.y - 1] != null && !ConfigData.ShouldBlockUseSpriteAnimation(world.GetBlockType(mapPoint.x, mapPoint.y - 1)))
			{
				blockSpriteRenderers[mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockSprite(world.GetBlockType(mapPoint.x, mapPoint.y - 1), world.worldItemsData[mapPoint.x][mapPoint.y - 1] != null ? world.worldItemsData[mapPoint.x][mapPoint.y - 1].blockDirection : BlockDirection.None, 0);
			}
		}
		else
		{
			// Reuse path: animation components for the new type are added before the sprite is
			// set, because SetSpriteHelper is handed the animation arrays for this cell.
			AddSpriteAnimationComponentToBlock(blockType, mapPoint.x, mapPoint.y);
			AddAnimalAnimationComponentToBlock(blockType, mapPoint.x, mapPoint.y);

			// Children left by the previous block type are removed. DestroyImmediate takes them
			// out at once, so later Find calls in this same method no longer see them, which the
			// deferred Destroy would not do.
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildEffectName) != null)
			{
				Object.DestroyImmediate(blockSpriteTransforms[mapPoint.x, mapPoint.y].FindChild(ConfigData.blockChildEffectName).gameObject);
			}
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildLightName) != null)
			{
				Object.DestroyImmediate(blockSpriteTransforms[mapPoint.x, mapPoint.y].FindChild(ConfigData.blockChildLightName).gameObject);
			}
			if (blockGameObjects[mapPoint.x, mapPoint.y].transform.Find(ConfigData.blockEntrancePortalBackgroundSpriteName) != null)
			{
				Object.DestroyImmediate(blockGameObjects[mapPoint.x, mapPoint.y].transform.Find(ConfigData.blockEntrancePortalBackgroundSpriteName).gameObject);
			}
			// The portal background is added again only for EntrancePortal, after any old one was
			// removed, so the cell holds at most one.
			if (blockType == World.BlockType.EntrancePortal)
			{
				DoEntrancePortalBackgroundToBlock(blockGameObjects[mapPoint.x, mapPoint.y]);
			}
			
			// A reused object may have been hidden or scaled before, so it is switched on and
			// brought back to unit scale.
			blockGameObjects[mapPoint.x, mapPoint.y].SetActive(true);
			blockGameObjects[mapPoint.x, mapPoint.y].transform.localScale = Vector3.one;

			// The sprite child can be missing even when the block GameObject exists, so it is
			// created before the next line switches it on.
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y] == null)
			{
				InstantiateBlockSprite(blockType, mapPoint.x, mapPoint.y);
			}

			blockSpriteTransforms[mapPoint.x, mapPoint.y].gameObject.SetActive(true);

			if (ConfigData.useShadows)
			{
				InstantiateShadows(mapPoint);
			}

			// The alternative sprite is used only when the world asks for it and storage actually
			// has a frame-0 alternative. Otherwise the default sprite for the block's direction is
			// used. The four shadow sprites are the same in both calls; only the flag and the main
			// sprite differ.
			if (world.ShouldBLockUseAlternativeSprite(mapPoint.x, mapPoint.y) && ControllerHelper.genericStorage.GetBlockAlternativeSprite(blockType, 0) != null)
			{
				SetSpriteHelper(
					mapPoint, 
					blockSpriteRenderers[mapPoint.x, mapPoint.y], 
					blockType, 
					blockSpriteAnimations[mapPoint.x, mapPoint.y], 
					blockAnimalAnimations[mapPoint.x, mapPoint.y], 
					world.worldItemsData[mapPoint.x][mapPoint.y], 
					true, 
					ControllerHelper.genericStorage.GetBlockAlternativeSprite(blockType, 0), 
					blockShadowCenterRenderers[mapPoint.x, mapPoint.y], 
					blockShadowRightRenderers[mapPoint.x, mapPoint.y], 
					blockShadowBottomRenderers[mapPoint.x, mapPoint.y], 
					blockShadowCornerRenderers[mapPoint.x, mapPoint.y], 
					ControllerHelper.genericStorage.GetBlockShadowCenterSprite(blockType, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0), 
					ControllerHelper.genericStorage.GetBlockShadowRightSprite(blockType, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0), 
					ControllerHelper.genericStorage.GetBlockShadowBottomSprite(blockType, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0), 
					ControllerHelper.genericStorage.GetBlockShadowCornerSprite(blockType, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0)
					);
			}
			else
			{
				SetSpriteHelper(
					mapPoint, 
					blockSpriteRenderers[mapPoint.x, mapPoint.y], 
					blockType, 
					blockSpriteAnimations[mapPoint.x, mapPoint.y], 
					blockAnimalAnimations[mapPoint.x, mapPoint.y], 
					world.worldItemsData[mapPoint.x][mapPoint.y], 
					false, 
					ControllerHelper.genericStorage.GetBlockSprite(blockType, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, 0), 
					blockShadowCenterRenderers[mapPoint.x, mapPoint.y], 
					blockShadowRightRenderers[mapPoint.x, mapPoint.y], 
					blockShadowBottomRenderers[mapPoint.x, mapPoint.y], 
					blockShadowCornerRenderers[mapPoint.x, mapPoint.y], 
					ControllerHelper.genericStorage.GetBlockShadowCenterSprite(blockType, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0), 
					ControllerHelper.genericStorage.GetBlockShadowRightSprite(blockType, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0), 
					ControllerHelper.genericStorage.GetBlockShadowBottomSprite(blockType, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0), 
					ControllerHelper.genericStorage.GetBlockShadowCornerSprite(blockType, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0)
					);
			}

			// Same below-block refresh as on the creation path, run after this cell's sprite is
			// set.
			if (mapPoint.y > 0 && blockGameObjects[mapPoint.x, mapPoint.y - 1] != null && blockGameObjects[mapPoint.x, mapPoint.y - 1].activeSelf && !ConfigData.ShouldBelowSpriteUseAlternativeSprite(blockType) && blockSpriteRenderers[mapPoint.x, mapPoint.y - 1] != null && !ConfigData.ShouldBlockUseSpriteAnimation(world.GetBlockType(mapPoint.x, mapPoint.y - 1)))
			{
				blockSpriteRenderers[mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockSprite(world.GetBlockType(mapPoint.x, mapPoint.y - 1), world.worldItemsData[mapPoint.x][mapPoint.y - 1] != null ? world.worldItemsData[mapPoint.x][mapPoint.y - 1].blockDirection : BlockDirection.None, 0);
			}

			// Layer and collider are set last, after the sprite, because the one-way edge height
			// is read from the SpriteRenderer's current sprite.
			BlockColliderAndLayerHelper(blockType, blockGameObjects[mapPoint.x, mapPoint.y], mapPoint);
		}

		if (ConfigData.useShadows)
		{
			CheckShadowsWithBlock(blockType, mapPoint.x, mapPoint.y);
			CheckShadowsWhenBlockChange(mapPoint.x, mapPoint.y);
		}

		// Runs for both paths, so sprite choices driven by world item data win over the defaults
		// set above.
		CheckIfBlockSpriteByWorldItemsData(mapPoint.x, mapPoint.y);

		if (shakeBlock)
		{
			ShakeBlock(mapPoint, ConfigData.throwBlockShakeTime);
		}
	}

	/// <summary>
	/// Picks layer and collider in four cases, checked in order: no collider, one-way edge, Buzzsaw
	/// trigger circle, and a solid or trigger box for everything else. In each case it removes the
	/// other collider kinds this case lists.
	/// </summary>
	private void BlockColliderAndLayerHelper(World.BlockType blockType, GameObject blockGameObject, BasicTypes.Vector2i mapPoint)
	{
		// Blocks without a collider stay on the Block layer, but their box and edge colliders are
		// removed.
		if (!ConfigData.DoesBlockHaveCollider(blockType))
		{
			blockGameObject.layer = LayerMask.NameToLayer("Block");
			if (blockGameObject.GetComponent<BoxCollider2D>() != null)
			{
				Destroy(blockGameObject.GetComponent<BoxCollider2D>());
			}
			if (blockGameObject.GetComponent<EdgeCollider2D>() != null)
			{
				Destroy(blockGameObject.GetComponent<EdgeCollider2D>());
			}
		}
		else if (ConfigData.IsBlockColliderOneWay(blockType))
		{
			// One-way blocks use a two-point EdgeCollider2D on BlockOneWay, so box and circle
			// colliders are removed first.
			blockGameObject.layer = LayerMask.NameToLayer("BlockOneWay");
			if (blockGameObject.GetComponent<BoxCollider2D>() != null)
			{
				Destroy(blockGameObject.GetComponent<BoxCollider2D>());
			}
			if (blockGameObject.GetComponent<CircleCollider2D>() != null)
			{
				Destroy(blockGameObject.GetComponent<CircleCollider2D>());
			}
			if (blockGameObject.GetComponent<EdgeCollider2D>() == null)
			{
				blockGameObject.AddComponent<EdgeCollider2D>();
			}

			// The edge is 0.32 wide and centred on the cell's horizontal offset. If the object
			// sits exactly at its map point, x runs from -0.16 to 0.16. Mathf.Abs means only the
			// size of the offset counts, not its side.
			if (blockGameObject.GetComponent<SpriteRenderer>() != null)
			{
				Vector3 origPosition = ConvertMapPointToWorldPoint(mapPoint);

				if (blockType == World.BlockType.EntrancePortal)
				{
					// EntrancePortal gets its edge at the bottom, at local y 0.
					edgeColliderVerticiesBottom[0].x = Mathf.Abs(origPosition.x - blockGameObject.transform.position.x) - 0.16f;
					edgeColliderVerticiesBottom[0].y = 0;
					edgeColliderVerticiesBottom[1].x = edgeColliderVerticiesBottom[0].x + 0.32f;
					edgeColliderVerticiesBottom[1].y = edgeColliderVerticiesBottom[0].y;
					blockGameObject.GetComponent<EdgeCollider2D>().points = edgeColliderVerticiesBottom;
				}
				else
				{
					edgeColliderVerticiesTop[0].x = Mathf.Abs(origPosition.x - blockGameObject.transform.position.x) - 0.16f;
					// Other one-way blocks put the edge at the sprite's top, with rect.yMax scaled
					// by 0.01. For example, a yMax of 32 gives an edge at y 0.32.
					edgeColliderVerticiesTop[0].y = blockGameObject.GetComponent<SpriteRenderer>().sprite.rect.yMax * 0.01f;
					edgeColliderVerticiesTop[1].x = edgeColliderVerticiesTop[0].x + 0.32f;
					edgeColliderVerticiesTop[1].y = edgeColliderVerticiesTop[0].y;
					blockGameObject.GetComponent<EdgeCollider2D>().points = edgeColliderVerticiesTop;
				}
				
			}
		}
		else if (blockType == World.BlockType.Buzzsaw)
		{
			// Buzzsaw becomes a trigger circle on the Collectables layer, so contact is detected
			// but does not block movement. The boxColliderOffset field is reused here as scratch
			// for the circle offset.
			blockGameObject.layer = LayerMask.NameToLayer("Collectables");
			if (blockGameObject.GetComponent<CircleCollider2D>() == null)
			{
				blockGameObject.AddComponent<CircleCollider2D>();
			}
			if (blockGameObject.GetComponent<BoxCollider2D>() != null)
			{
				Destroy(blockGameObject.GetComponent<BoxCollider2D>());
			}
			if (blockGameObject.GetComponent<EdgeCollider2D>() != null)
			{
				Destroy(blockGameObject.GetComponent<EdgeCollider2D>());
			}
			blockGameObject.GetComponent<CircleCollider2D>().isTrigger = true;

			Vector3 origPosition = ConvertMapPointToWorldPoint(mapPoint);
			
			boxColliderOffset.x = Mathf.Abs(origPosition.x - blockGameObject.transform.position.x);
			boxColliderOffset.y = Mathf.Abs(origPosition.y - blockGameObject.transform.position.y);	
			blockGameObject.GetComponent<CircleCollider2D>().offset = boxColliderOffset;
			blockGameObject.GetComponent<CircleCollider2D>().radius = circleColliderSize;
		}

		else
		{
			// Default case: doors go on the Doors layer, other blocks on Block, and both use a
			// BoxCollider2D.
			if (ConfigData.IsAnyDoor(blockType))
			{
				blockGameObject.layer = LayerMask.NameToLayer("Doors");
			}
			else
			{
				blockGameObject.layer = LayerMask.NameToLayer("Block");
			}
			if (blockGameObject.GetComponent<BoxCollider2D>() == null)
			{
				blockGameObject.AddComponent<BoxCollider2D>();
			}
			if (blockGameObject.GetComponent<CircleCollider2D>() != null)
			{
				Destroy(blockGameObject.GetComponent<CircleCollider2D>());
			}
			if (blockGameObject.GetComponent<EdgeCollider2D>() != null)
			{
				Destroy(blockGameObject.GetComponent<EdgeCollider2D>());
			}

			// Instakill blocks override the layer just set, moving to Collectables, and their box
			// becomes a trigger.
			if (ConfigData.IsBlockInstakill(blockType))
			{
				blockGameObject.layer = LayerMask.NameToLayer("Collectables");
				blockGameObject.GetComponent<BoxCollider2D>().isTrigger = true;
			}
			else
			{
				blockGameObject.GetComponent<BoxCollider2D>().isTrigger = false;
			}

			Vector3 origPosition = ConvertMapPointToWorldPoint(mapPoint);

			// Hatches use a fixed offset and size. Other blocks centre a boxColliderSize box on
			// the gap between the map point and the object's position.
			if (ConfigData.IsBlockHatch(blockType))
			{
				blockGameObject.GetComponent<BoxCollider2D>().offset = hatchBoxColliderOffset;
				blockGameObject.GetComponent<BoxCollider2D>().size = hatchBoxColliderSize;
			}
			else
			{
				boxColliderOffset.x = Mathf.Abs(origPosition.x - blockGameObject.transform.position.x);
				boxColliderOffset.y = Mathf.Abs(origPosition.y - blockGameObject.transform.position.y);	
				blockGameObject.GetComponent<BoxCollider2D>().offset = boxColliderOffset;
				blockGameObject.GetComponent<BoxCollider2D>().size = boxColliderSize;
			}

			// The door check reads the block type from the world rather than the parameter. It may
			// then switch the new box collider off if the local player is allowed through.
			if (ConfigData.IsAnyDoor(world.GetBlockType(mapPoint)))
			{
				CheckDoorCollider(mapPoint);
			}
		}
	}

	/// <summary>
	/// Runs when a player triggers a door. Sci-fi doors work in reverse: activating turns their
	/// animation off, while other doors start theirs. The sound plays only if the animation state
	/// actually changed, at distance 0 for the local player, otherwise at the cell's distance from
	/// the local player.
	/// </summary>
	public void CheckDoorAnimationActivate(BasicTypes.Vector2i mapPoint, bool isLocalPlayer, PlayerData playerData)
	{
		if (ControllerHelper.worldController.DoesPlayerHaveRightToGoDoor(mapPoint, playerData))
		{
			bool playAnimationSound = false;
			if (ConfigData.IsScifiDoor(world.GetBlockType(mapPoint)))
			{
				if (world.worldItemsData[mapPoint.x][mapPoint.y] != null && world.worldItemsData[mapPoint.x][mapPoint.y].isAnimationOn)
				{
					DeactivateSpriteAnimation(mapPoint);
					playAnimationSound = true;
				}
			}
			else
			{
				if (world.worldItemsData[mapPoint.x][mapPoint.y] != null && !world.worldItemsData[mapPoint.x][mapPoint.y].isAnimationOn)
				{
					ActivateSpriteAnimation(mapPoint);
					playAnimationSound = true;
				}
			}

			if (playAnimationSound)
			{
				ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ActivateBlock, world.GetBlockType(mapPoint), isLocalPlayer ? 0 : Functions.GetDistanceFromLocalPlayer(ConvertMapPointToWorldPoint(mapPoint)));
			}
		}
	}

	/// <summary>
	/// Mirror of CheckDoorAnimationActivate: sci-fi doors turn their animation back on, and other
	/// doors with a running animation are closed through CloseDoor.
	/// </summary>
	public void CheckDoorAnimationDeactivate(BasicTypes.Vector2i mapPoint, bool isLocalPlayer, PlayerData playerData)
	{
		if (ControllerHelper.worldController.DoesPlayerHaveRightToGoDoor(mapPoint, playerData))
		{
			bool playAnimationSound = false;
			if (ConfigData.IsScifiDoor(world.GetBlockType(mapPoint)))
			{
				if (world.worldItemsData[mapPoint.x][mapPoint.y] != null && !world.worldItemsData[mapPoint.x][mapPoint.y].isAnimationOn)
				{
					ActivateSpriteAnimation(mapPoint);
					playAnimationSound = true;
				}
			}
			else
			{
				if (world.worldItemsData[mapPoint.x][mapPoint.y] != null && world.worldItemsData[mapPoint.x][mapPoint.y].isAnimationOn)
				{
					CloseDoor(mapPoint);
					playAnimationSound = true;
				}
			}

			if (playAnimationSound)
			{
				ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.DeactivateBlock, world.GetBlockType(mapPoint), isLocalPlayer ? 0 : Functions.GetDistanceFromLocalPlayer(ConvertMapPointToWorldPoint(mapPoint)));
			}
		}
	}

	/// <summary>
	/// Returns false for non-door cells and for cells with no GameObject or no BoxCollider2D, so a
	/// missing door reads as not blocking.
	/// </summary>
	public bool IsDoorColliderOn(BasicTypes.Vector2i mapPoint)
	{
		if (ConfigData.IsAnyDoor(world.GetBlockType(mapPoint)) && blockGameObjects[mapPoint.x, mapPoint.y] != null && blockGameObjects[mapPoint.x, mapPoint.y].GetComponent<BoxCollider2D>() != null)
		{
			return blockGameObjects[mapPoint.x, mapPoint.y].GetComponent<BoxCollider2D>().enabled;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// A small lock re-checks only the door cells it lists. A world lock re-checks every door in
	/// the world. A cell with no item data does nothing.
	/// </summary>
	public void CheckDoorsByLock(BasicTypes.Vector2i mapPoint)
	{
		if (world.worldItemsData[mapPoint.x][mapPoint.y] != null)
		{
			if (ConfigData.IsBlockLockSmall(world.worldItemsData[mapPoint.x][mapPoint.y].blockType))
			{
				List<BasicTypes.Vector2i> doorMapPoints = ((ILockSmall)world.worldItemsData[mapPoint.x][mapPoint.y]).GetLockMapPoints();

				for (int i = 0; i < doorMapPoints.Count; i++)
				{
					if (ConfigData.IsAnyDoor(world.GetBlockType(doorMapPoints[i])))
					{
						CheckDoorCollider(doorMapPoints[i]);
					}
				}
			}
			else if (ConfigData.IsBlockLockWorld(world.worldItemsData[mapPoint.x][mapPoint.y].blockType))
			{
				for (int x = 0; x < world.worldSizeX; x++)
				{
					for (int y = 0; y < world.worldSizeY; y++)
					{
						if (world.worldItemsData[x][y] != null && ConfigData.IsAnyDoor(world.worldItemsData[x][y].blockType))
						{
							// One shared field is filled in for each cell and passed on, rather
							// than creating a new point per door.
							checkDoorCollidersVector2iHelper.x = x;
							checkDoorCollidersVector2iHelper.y = y;
							CheckDoorCollider(checkDoorCollidersVector2iHelper);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Full scan of the map: every cell holding door item data has its collider re-evaluated. It
	/// costs worldSizeX × worldSizeY checks.
	/// </summary>
	public void CheckDoorsWhenSomethingIsChanged()
	{
		for (int x = 0; x < world.worldSizeX; x++)
		{
			for (int y = 0; y < world.worldSizeY; y++)
			{
				if (world.worldItemsData[x][y] != null && ConfigData.IsAnyDoor(world.worldItemsData[x][y].blockType))
				{
					checkDoorCollidersVector2iHelper.x = x;
					checkDoorCollidersVector2iHelper.y = y;
					CheckDoorCollider(checkDoorCollidersVector2iHelper);
				}
			}
		}
	}

	/// <summary>
	/// Takes the points of a destroyed small lock. Cells that still hold a door are re-evaluated,
	/// and any others are skipped.
	/// </summary>
	public void CheckDoorsByLockSmallDestroy(List<BasicTypes.Vector2i> mapPoints)
	{
		for (int i = 0; i < mapPoints.Count; i++)
		{
			if (ConfigData.IsAnyDoor(world.GetBlockType(mapPoints[i])))
			{
				CheckDoorCollider(mapPoints[i]);
			}
		}
	}

	/// <summary>
	/// Re-evaluates only VIP door cells, for example after the local player's VIP status changes.
	/// </summary>
	public void CheckVIPDoorColliders()
	{
		for (int x = 0; x < world.worldSizeX; x++)
		{
			for (int y = 0; y < world.worldSizeY; y++)
			{
				if (world.worldItemsData[x][y] != null && ConfigData.IsVIPDoor(world.worldItemsData[x][y].blockType))
				{
					checkDoorCollidersVector2iHelper.x = x;
					checkDoorCollidersVector2iHelper.y = y;
					CheckDoorCollider(checkDoorCollidersVector2iHelper);
				}
			}
		}
	}

	/// <summary>
	/// Decides collider state from the local player's view, StaticPlayer. An admin who wants
	/// passthrough, or anyone with modify rights on the cell, may pass. A VIP door needs current
	/// VIP status. Any other door needs to be unlocked. A non-door cell returns false.
	/// </summary>
	public bool DoesPlayerHaveRightToGoDoorForCollider(BasicTypes.Vector2i mapPoint)
	{
		bool retVal = false;

		if (StaticPlayer.playerData != null && StaticPlayer.playerData.IsPlayerCurrentlyAdmin() && StaticPlayer.playerData.DoesAdminWantToGoThroughDoors())
		{
			return true;
		}
		if (StaticPlayer.playerData != null && ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(mapPoint, StaticPlayer.playerData))
		{
			retVal = true;
		}
		else if (world.worldItemsData[mapPoint.x][mapPoint.y] != null && ConfigData.IsAnyDoor(world.worldItemsData[mapPoint.x][mapPoint.y].blockType))
		{
			if (ConfigData.IsVIPDoor(world.worldItemsData[mapPoint.x][mapPoint.y].blockType))
			{
				if (StaticPlayer.playerData != null && StaticPlayer.playerData.IsPlayerCurrentlyVIP())
				{
					retVal = true;
				}
				else
				{
					retVal = false;
				}
				// A unique key per cell, provided y < worldSizeY. For example, with worldSizeY 60,
				// cell (2,5) gives 2·60+5 = 125.
				int vipDoorKey = mapPoint.x * world.worldSizeY + mapPoint.y;
				float vipDoorDue;
				// A new one-second re-check is started only if none is pending or the pending
				// one's due time has passed. This stops repeated calls from stacking coroutines on
				// the same door.
				if (!pendingVIPDoorChecks.TryGetValue(vipDoorKey, out vipDoorDue) || Time.time > vipDoorDue)
				{
					pendingVIPDoorChecks[vipDoorKey] = Time.time + 1f;
					StartCoroutine(WaitToCheckVIPDoor(mapPoint));
				}
			}
			else if (!((IDoor)world.worldItemsData[mapPoint.x][mapPoint.y]).GetIsLocked())
			{
				retVal = true;
			}
		}

		return retVal;
	}

	/// <summary>
	/// Rights for any player, used for door animation rather than the collider. The admin test
	/// reads the local data when the ids match, otherwise the network copy. A local admin who does
	/// not want passthrough falls through to the normal checks.
	/// </summary>
	public bool DoesPlayerHaveRightToGoDoor(BasicTypes.Vector2i mapPoint, PlayerData playerData)
	{
		bool retVal = false;

		if (StaticPlayer.playerData.playerId.Equals(playerData.playerId) && StaticPlayer.playerData.IsPlayerCurrentlyAdmin())
		{
			if (StaticPlayer.playerData.DoesAdminWantToGoThroughDoors())
			{
				return true;
			}
		}
		else
		{
			if (NetworkPlayers.GetNetworkPlayerData(playerData.playerId) != null && NetworkPlayers.GetNetworkPlayerData(playerData.playerId).IsPlayerCurrentlyAdmin() && NetworkPlayers.GetNetworkPlayerData(playerData.playerId).DoesAdminWantToGoThroughDoors())
			{
				return true;
			}
		}

		if (ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(mapPoint, playerData))
		{
			retVal = true;
		}
		else if (world.worldItemsData[mapPoint.x][mapPoint.y] != null && ConfigData.IsAnyDoor(world.worldItemsData[mapPoint.x][mapPoint.y].blockType))
		{
			// Here a VIP door counts as passable for every player, whatever their VIP status. Only
			// the collider version above checks VIP.
			if (ConfigData.IsVIPDoor(world.worldItemsData[mapPoint.x][mapPoint.y].blockType))
			{
				retVal = true;
			}
			else if (!((IDoor)world.worldItemsData[mapPoint.x][mapPoint.y]).GetIsLocked())
			{
				retVal = true;
			}
		}

		return retVal;
	}

	/// <summary>
	/// Maps each cell key to the Time.time at which its pending VIP re-check is due. Entries are
	/// added when a re-check is scheduled and removed when it runs.
	/// </summary>
	private Dictionary<int, float> pendingVIPDoorChecks = new Dictionary<int, float>();

	/// <summary>
	/// Waits one second, clears the pending entry, then re-evaluates the door's collider so that
	/// changes in VIP status are picked up.
	/// </summary>
	private IEnumerator WaitToCheckVIPDoor(BasicTypes.Vector2i mapPoint)
	{
		// The key is worked out before the wait, from the mapPoint this coroutine was started
		// with.
		int vipDoorKey = mapPoint.x * world.worldSizeY + mapPoint.y;
		yield return new WaitForSeconds(1f);

		pendingVIPDoorChecks.Remove(vipDoorKey);

		CheckDoorCollider(mapPoint);
	}

	/// <summary>
	/// A passable door has its BoxCollider2D switched off so the player walks through. A blocked
	/// door has it switched on. A cell with no GameObject is left as it is.
	/// </summary>
	public void CheckDoorCollider(BasicTypes.Vector2i mapPoint)
	{
		bool onOrOff = false;
		onOrOff = DoesPlayerHaveRightToGoDoorForCollider(mapPoint);

		if (blockGameObjects[mapPoint.x, mapPoint.y] != null)
		{
			if (onOrOff)
			{
				blockGameObjects[mapPoint.x, mapPoint.y].GetComponent<BoxCollider2D>().enabled = false;
			}
			else
			{
				blockGameObjects[mapPoint.x, mapPoint.y].GetComponent<BoxCollider2D>().enabled = true;
			}
		}
	}

	/// <summary>
	/// Only trees are shaken. The trees lookup gives an index into treeSpriteRenderers, where entry
	/// 0 is used as leaves and entry 1 as trunk. Both sorting orders are first reset to the block's
	/// base order, so raises from earlier shakes do not pile up.
	/// </summary>
	private void ShakeBlock(BasicTypes.Vector2i mapPoint, float shakeTime)
	{
		if (world.GetBlockType(mapPoint) == World.BlockType.Tree)
		{
			SpriteRenderer treeSpriteLeaves = treeSpriteRenderers[trees[mapPoint]][0];
			SpriteRenderer treeSpriteTrunk = treeSpriteRenderers[trees[mapPoint]][1];

			treeSpriteLeaves.sortingOrder = ConfigData.GetBlockSortingOrderInLayer(world.GetBlockType(mapPoint));
			treeSpriteTrunk.sortingOrder = ConfigData.GetBlockSortingOrderInLayer(world.GetBlockType(mapPoint));


			// Scale is reset before the punch tween starts, so the ping-pong swings around unit
			// scale.
			treeSpriteLeaves.transform.parent.localScale = Vector3.one;
			if (Prime31.ZestKit.ZestKit.enableBabysitter)
			{
				treeSpriteLeaves.transform.parent.ZKlocalScaleTo(Vector3.one * ConfigData.blockShakeFactor, shakeTime).setEaseType(Prime31.ZestKit.EaseType.PunchIn).setLoops(Prime31.ZestKit.LoopType.PingPong).start();
				// While the tween runs, both sprites are raised 10 sorting steps so the tree draws
				// above blocks at the base order. This only happens when ZestKit.enableBabysitter
				// is true.
				treeSpriteLeaves.sortingOrder = treeSpriteLeaves.sortingOrder + 10;
				treeSpriteTrunk.sortingOrder = treeSpriteTrunk.sortingOrder + 10;
			}
		}
	}

	/// <summary>
	/// BlockType.None leaves the water layer untouched. A nonzero offset speed on either axis
	/// selects a scrolling quad with a shared material. Otherwise a static sprite is used. Both
	/// paths use the alternative variant only when the world asks for it and a frame-0 alternative
	/// sprite exists.
	/// </summary>
	private void SetBlockWater(World.BlockType blockType, int x, int y)
	{
		if (blockType != World.BlockType.None)
		{
			if (ConfigData.GetOffsetAnimationSpeedX(blockType) != 0f || ConfigData.GetOffsetAnimationSpeedY(blockType) != 0f)
			{
				if (world.ShouldBLockWaterUseAlternativeSprite(x, y) && ControllerHelper.genericStorage.GetBlockAlternativeSprite(blockType, 0) != null)
				{
					InstantiateBlockWaterQuadAlternative(x, y);
					blockWaterQuadAlternativeTransforms[x, y].gameObject.SetActive(true);
					SetQuadHelper(blockWaterQuadAlternativeTransforms[x, y], blockType, ControllerHelper.genericStorage.GetAlternativeSharedMaterial(blockType), ConfigData.GetOffsetAnimationSpeedX(blockType), ConfigData.GetOffsetAnimationSpeedY(blockType), null, true, null, null, null, null, null, null, null, null);
				}
				else
				{
					InstantiateBlockWaterQuad(x, y);
					blockWaterQuadTransforms[x, y].gameObject.SetActive(true);
					SetQuadHelper(blockWaterQuadTransforms[x, y], blockType, ControllerHelper.genericStorage.GetSharedMaterial(blockType), ConfigData.GetOffsetAnimationSpeedX(blockType), ConfigData.GetOffsetAnimationSpeedY(blockType), null, false, null, null, null, null, null, null, null, null);
				}
			}
			else
			{
				InstantiateBlockWaterSprite(blockType, x, y);
				blockWaterSpriteTransforms[x, y].gameObject.SetActive(true);

				if (world.ShouldBLockWaterUseAlternativeSprite(x, y) && ControllerHelper.genericStorage.GetBlockAlternativeSprite(blockType, 0) != null)
				{
					SetSpriteHelper(new BasicTypes.Vector2i(x,y), blockWaterSpriteRenderers[x, y], blockType, null, null, null, true, ControllerHelper.genericStorage.GetBlockAlternativeSprite(blockType, 0), null, null, null, null, null, null, null, null);
				}
				else
				{
					SetSpriteHelper(new BasicTypes.Vector2i(x,y), blockWaterSpriteRenderers[x, y], blockType, null, null, null, false, ControllerHelper.genericStorage.GetBlockSprite(blockType, BlockDirection.None, 0), null, null, null, null, null, null, null, null);
				}
			}
		}
	}

	/// <summary>
	/// Any existing water sprite or quad in the cell is destroyed first, so each cell holds one
	/// water visual. The new object is parented to blockWaterLayer, and its GameObject, Transform
	/// and SpriteRenderer are cached in the per-cell arrays that SetBlockWater reads next.
	/// </summary>
	private void InstantiateBlockWaterSprite(World.BlockType blockType, int x, int y)
	{
		DestroyBlockWaterSpriteOrQuad(x, y);

		GameObject newblockWaterGameObjects = Object.Instantiate(spritePrefab, Vector3.zero, spritePrefab.transform.rotation) as GameObject;
		newblockWaterGameObjects.transform.name = ConfigData.blockChildSpriteName;
		newblockWaterGameObjects.transform.SetParent(blockWaterLayer.transform);
		blockWaterGameObjects[x, y] = newblockWaterGameObjects;
		blockWaterSpriteTransforms[x, y] = newblockWaterGameObjects.transform;
		blockWaterSpriteRenderers[x, y] = blockWaterSpriteTransforms[x, y].GetComponent<SpriteRenderer>();
	}
}
