/*
 * Builds and updates the per-cell sprite objects for the block layer and the block background
 * layer of the grid map, along with their shadows, animation components and the camera background.
 * Parallel 2D arrays indexed [x, y] hold each cell's GameObject, Transform and SpriteRenderer.
 * Each instantiate step destroys the old object at that cell before refilling the arrays. The
 * public ChangeBlock and ChangeBlockBackground either apply a change at once or hand it to a
 * coroutine that waits, applies it and plays a creation sound. Placing or removing a block also
 * rewrites the sprite of the cell directly below (y - 1).
 */
using UnityEngine;
using System.Collections;

public partial class WorldController : MonoBehaviour
{
	/// <summary>
	/// Applies one sorting layer, chosen by block type, and four shadow sprites with their offsets
	/// to the center, right, bottom and corner shadow renderers. Any renderer passed as null is
	/// skipped, so a caller may update only some of the four pieces. The offsets depend on type,
	/// direction and useAnotherSprite, so a turned or alternate block moves its shadow pieces as
	/// well.
	/// </summary>
	private void SetShadowHelper(
		World.BlockType blockType,
		BlockDirection blockDirection,
		bool useAnotherSprite,
		SpriteRenderer shadowCenterRenderer,
		SpriteRenderer shadowRightRenderer,
		SpriteRenderer shadowBottomRenderer,
		SpriteRenderer shadowCornerRenderer,
		Sprite shadowCenterSprite,
		Sprite shadowRightSprite,
		Sprite shadowBottomSprite,
		Sprite shadowCornerSprite)
	{
		string sortingLayerName = ConfigData.GetBlockShadowSortingLayerName (blockType);

		if (shadowCenterRenderer != null) {
			shadowCenterRenderer.sortingLayerName = sortingLayerName;
			shadowCenterRenderer.sprite = shadowCenterSprite;
			shadowCenterRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockShadowCenterOffset (blockType, blockDirection, useAnotherSprite, 0);
		}

		if (shadowRightRenderer != null) {
			shadowRightRenderer.sortingLayerName = sortingLayerName;
			shadowRightRenderer.sprite = shadowRightSprite;
			shadowRightRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockShadowRightOffset (blockType, blockDirection, useAnotherSprite, 0);
		}

		if (shadowBottomRenderer != null) {
			shadowBottomRenderer.sortingLayerName = sortingLayerName;
			shadowBottomRenderer.sprite = shadowBottomSprite;
			shadowBottomRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockShadowBottomOffset (blockType, blockDirection, useAnotherSprite, 0);
		}

		if (shadowCornerRenderer != null) {
			shadowCornerRenderer.sortingLayerName = sortingLayerName;
			shadowCornerRenderer.sprite = shadowCornerSprite;
			shadowCornerRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockShadowCornerOffset (blockType, blockDirection, useAnotherSprite, 0);
		}
	}

	private void SetBackground(World.LayerBackgroundType backgroundType)
	{
		// The camera colour changes on every call, while the background object is activated only
		// when ConfigData.useBackground is on. With backgrounds off, the colour alone reflects the
		// type.
		ControllerHelper.backgroundController.ChangeCameraColor (backgroundType);

		if (ConfigData.useBackground) {
			ControllerHelper.backgroundController.ActivateBackground (backgroundType);
		}
	}
	
	/// <summary>
	/// For None no object is created, but the shadow check below still runs, so clearing a cell
	/// also refreshes its shadows.
	/// </summary>
	private void SetBlockBackground(World.BlockType blockType, int x, int y)
	{
		if (blockType != World.BlockType.None) {
			InstantiateBlockBackgroundSprite (blockType, x, y);

			blockBackgroundSpriteTransforms[x, y].gameObject.SetActive(true);

			// The alternative sprite is used only when the world asks for it and storage has one
			// for this type. Otherwise the regular sprite with BlockDirection.None is used, so a
			// type without an alternative still gets a sprite. Background cells pass no animation,
			// item data or shadow renderers, hence the nulls.
			if (world.ShouldBLockBackgroundUseAlternativeSprite (x, y) && ControllerHelper.genericStorage.GetBlockAlternativeSprite (blockType) != null) {
				SetSpriteHelper (
					new BasicTypes.Vector2i (x, y),
					blockBackgroundSpriteRenderers [x, y],
					blockType,
					null,
					null,
					null,
					true,
					ControllerHelper.genericStorage.GetBlockAlternativeSprite (blockType),
					null,
					null,
					null,
					null,
					null,
					null,
					null,
					null);
			} else {
				SetSpriteHelper (
					new BasicTypes.Vector2i (x, y),
					blockBackgroundSpriteRenderers [x, y],
					blockType,
					null,
					null,
					null,
					false,
					ControllerHelper.genericStorage.GetBlockSprite (blockType, BlockDirection.None),
					null,
					null,
					null,
					null,
					null,
					null,
					null,
					null);
			}
		} else {
		}

		if (ConfigData.useShadows) {
			CheckShadowsWithBackground (x, y);
		}
	}

	private void InstantiateBlockBackgroundSprite(World.BlockType blockType, int x, int y)
	{
		// The old object is destroyed first so the cell never holds two objects; the arrays are
		// then pointed at the new one.
		DestroyBlockBackgroundSpriteOrQuad (x, y);

		GameObject newBlockBackgroundGameObject = (GameObject)Instantiate(spritePrefab, Vector3.zero, spritePrefab.transform.rotation);
		newBlockBackgroundGameObject.name = ConfigData.blockChildSpriteName;
		newBlockBackgroundGameObject.transform.SetParent(blockBackgroundLayer.transform);

		blockBackgroundGameObjects[x, y] = newBlockBackgroundGameObject;
		blockBackgroundSpriteTransforms[x, y] = newBlockBackgroundGameObject.transform;
		blockBackgroundSpriteRenderers[x, y] = blockBackgroundSpriteTransforms[x, y].GetComponent<SpriteRenderer>();
	}

	private void DestroyBlockBackgroundSpriteOrQuad(int x, int y)
	{
		// DestroyImmediate removes the object within this frame, so the instantiate that follows
		// sees it gone. The array slot keeps the reference, but Unity's overloaded equality
		// reports a destroyed object as null, which later null checks rely on.
		if (blockBackgroundSpriteTransforms[x, y] != null) {
			DestroyImmediate (blockBackgroundSpriteTransforms [x, y].gameObject);
		}
	}

	/// <summary>
	/// Removal (None) is applied immediately. A placement goes through the waiting coroutine, with
	/// sound and the shake flag, when useNormalChange is true, and otherwise happens at once
	/// without sound.
	/// </summary>
	public void ChangeBlockBackground(World.BlockType blockType, BasicTypes.Vector2i mapPoint, bool useNormalChange, bool isLocalPlayer, float timeToWait = 0)
	{
		if (blockType == World.BlockType.None) {
			// The slot is not cleared after destroying; later == null checks treat it as empty
			// through Unity's equality.
			if (blockBackgroundGameObjects [mapPoint.x, mapPoint.y] != null) {
				DestroyImmediate (blockBackgroundGameObjects [mapPoint.x, mapPoint.y]);
			}

			if (ConfigData.useShadows) {
				CheckShadowsWithBackground (mapPoint.x, mapPoint.y);
			}

			// On removal, the cell below switches to its alternative sprite if it has an active
			// background object and its type has an alternative. The y > 0 guard keeps y - 1 in
			// range: removing at (4, 0) skips this, while removing at (4, 3) checks (4, 2).
			if (mapPoint.y > 0 &&
				blockBackgroundGameObjects [mapPoint.x, mapPoint.y - 1] != null && blockBackgroundGameObjects [mapPoint.x, mapPoint.y - 1].activeSelf &&
				ControllerHelper.genericStorage.GetBlockAlternativeSprite (world.GetBlockBackgroundType (mapPoint.x, mapPoint.y - 1)) != null) {
				blockBackgroundSpriteRenderers [mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockAlternativeSprite (world.GetBlockBackgroundType (mapPoint.x, mapPoint.y - 1));
			}
		} else {
			if (useNormalChange) {
				StartCoroutine(WaitToChangeBlockBackground(timeToWait, blockType, mapPoint, isLocalPlayer));
			} else {
				ChangeBlockBackgroundHelper (blockType, mapPoint, false);
			}
		}
	}

	private IEnumerator WaitToChangeBlockBackground(float timetToWait, World.BlockType blockType, BasicTypes.Vector2i mapPoint, bool isLocalPlayer)
	{
		// When timetToWait is zero or less there is no yield before the change. StartCoroutine
		// then runs the change and the sound during the call itself.
		if (timetToWait > 0) {
			yield return new WaitForSeconds(timetToWait);
		}
			
		ChangeBlockBackgroundHelper (blockType, mapPoint, true);
		// The local player's own placement passes distance 0. Anyone else's passes the distance
		// from the local player to the cell's world point.
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.CreateBlock, blockType, isLocalPlayer ? 0 : Functions.GetDistanceFromLocalPlayer(ConvertMapPointToWorldPoint(mapPoint)));		
	}

	/// <summary>
	/// Creates the background object if the cell has none, re-enables it, resets its scale to one
	/// and then assigns its sprite.
	/// </summary>
	private void ChangeBlockBackgroundHelper(World.BlockType blockType, BasicTypes.Vector2i mapPoint, bool shakeBlock)
	{
		if (blockBackgroundGameObjects [mapPoint.x, mapPoint.y] == null) {
			SetBlockBackground (blockType, mapPoint.x, mapPoint.y);
		}

		if (blockBackgroundGameObjects [mapPoint.x, mapPoint.y] != null) {
			blockBackgroundGameObjects [mapPoint.x, mapPoint.y].SetActive (true);
			blockBackgroundGameObjects [mapPoint.x, mapPoint.y].transform.localScale = Vector3.one;

			// Covers a game object that survived while its transform slot was emptied, so the
			// SetActive below has a transform to use.
			if (blockBackgroundSpriteTransforms [mapPoint.x, mapPoint.y] == null) {
				InstantiateBlockBackgroundSprite (blockType, mapPoint.x, mapPoint.y);
			}
			blockBackgroundSpriteTransforms[mapPoint.x, mapPoint.y].gameObject.SetActive(true);

			if (world.ShouldBLockBackgroundUseAlternativeSprite (mapPoint.x, mapPoint.y)  && ControllerHelper.genericStorage.GetBlockAlternativeSprite (blockType) != null) {
				SetSpriteHelper (
					mapPoint,
					blockBackgroundSpriteRenderers [mapPoint.x, mapPoint.y],
					blockType,
					null,
					null,
					null,
					true,
					ControllerHelper.genericStorage.GetBlockAlternativeSprite (blockType),
					null,
					null,
					null,
					null,
					null,
					null,
					null,
					null);
			} else {
				SetSpriteHelper (
					mapPoint,
					blockBackgroundSpriteRenderers [mapPoint.x, mapPoint.y],
					blockType,
					null,
					null,
					null,
					false,
					ControllerHelper.genericStorage.GetBlockSprite (blockType, BlockDirection.None),
					null,
					null,
					null,
					null,
					null,
					null,
					null,
					null);
			}

			// This mirrors removal: a placement puts the active cell below back on its regular
			// sprite, unless config says the sprite below keeps its alternative for this type.
			if (mapPoint.y > 0 &&
				blockBackgroundGameObjects [mapPoint.x, mapPoint.y - 1] != null && blockBackgroundGameObjects [mapPoint.x, mapPoint.y - 1].activeSelf &&
				!ConfigData.ShouldBelowSpriteUseAlternativeSprite(blockType)) {
				blockBackgroundSpriteRenderers [mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockSprite (world.GetBlockBackgroundType (mapPoint.x, mapPoint.y - 1), BlockDirection.None);
			}
		}

		if (ConfigData.useShadows) {
			CheckShadowsWithBackground (mapPoint.x, mapPoint.y);
		}

		// Only the coroutine path passes true here; immediate changes never shake.
		if (shakeBlock) {
			ShakeBlockBackground (mapPoint, ConfigData.throwBlockShakeTime);
		}
	}

	private void ShakeBlockBackground(BasicTypes.Vector2i mapPoint, float shakeTime)
	{
	}

	private void SetBlock(World.BlockType blockType, int x, int y)
	{
		// Tree matches none of the branches, so nothing is built for it here. TutorialBot and
		// BonusGrandPrize go to their own instantiation. None skips creation but still runs the
		// shadow and world-items checks further down.
		if (blockType != World.BlockType.Tree && blockType != World.BlockType.TutorialBot && blockType != World.BlockType.BonusGrandPrize) {
			if (blockType != World.BlockType.None) {
				InstantiateBlockSprite (blockType, x, y);

				blockSpriteTransforms[x, y].gameObject.SetActive(true);

				if (ConfigData.useShadows) {
					// Shadows are instantiated before SetSpriteHelper, so the shadow renderer
					// arrays read in the call below hold this cell's current renderers.
					InstantiateShadows (new BasicTypes.Vector2i (x, y));
				}

				// Whenever the cell's item data is null, each shadow lookup falls back to
				// BlockDirection.None with useAnotherSprite false.
				if (world.ShouldBLockUseAlternativeSprite (x, y) && ControllerHelper.genericStorage.GetBlockAlternativeSprite (blockType) != null) {
					SetSpriteHelper (
						new BasicTypes.Vector2i (x, y),
						blockSpriteRenderers [x, y],
						blockType,
						blockSpriteAnimations [x, y],
						blockAnimalAnimations [x, y],
						world.worldItemsData [x] [y],
						true,
						ControllerHelper.genericStorage.GetBlockAlternativeSprite (blockType),
						blockShadowCenterRenderers [x, y],
						blockShadowRightRenderers [x, y],
						blockShadowBottomRenderers [x, y],
						blockShadowCornerRenderers [x, y],
						ControllerHelper.genericStorage.GetBlockShadowCenterSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].useAnotherSprite : false),
						ControllerHelper.genericStorage.GetBlockShadowRightSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].useAnotherSprite : false),
						ControllerHelper.genericStorage.GetBlockShadowBottomSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].useAnotherSprite : false),
						ControllerHelper.genericStorage.GetBlockShadowCornerSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].useAnotherSprite : false)
					);
				} else {
					// For lock types the sprite follows the item data. With data present and
					// useAnotherSprite false, the regular sprite for its direction is used.
					// Otherwise, including null data, GetBlockAnotherStateSprite is used, with
					// direction None when data is null. Non-lock types always take the regular
					// sprite.
					SetSpriteHelper (
						new BasicTypes.Vector2i(x, y),
						blockSpriteRenderers [x, y],
						blockType,
						blockSpriteAnimations [x, y],
						blockAnimalAnimations [x, y],
						world.worldItemsData [x] [y],
						false,
						ConfigData.IsBlockLock(blockType) ? (world.worldItemsData [x] [y] != null && !world.worldItemsData [x] [y].useAnotherSprite ? ControllerHelper.genericStorage.GetBlockSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None) : ControllerHelper.genericStorage.GetBlockAnotherStateSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None)) : ControllerHelper.genericStorage.GetBlockSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None),
						blockShadowCenterRenderers [x, y],
						blockShadowRightRenderers [x, y],
						blockShadowBottomRenderers [x, y],
						blockShadowCornerRenderers [x, y],
						ControllerHelper.genericStorage.GetBlockShadowCenterSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].useAnotherSprite : false),
						ControllerHelper.genericStorage.GetBlockShadowRightSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].useAnotherSprite : false),
						ControllerHelper.genericStorage.GetBlockShadowBottomSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].useAnotherSprite : false),
						ControllerHelper.genericStorage.GetBlockShadowCornerSprite (blockType, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].blockDirection : BlockDirection.None, world.worldItemsData [x] [y] != null ? world.worldItemsData [x] [y].useAnotherSprite : false)
					);
				}

				// Collider and layer setup runs on the freshly created object after its sprite is
				// set.
				BlockColliderAndLayerHelper (blockType, blockGameObjects [x, y], new BasicTypes.Vector2i (x, y));
			} else {
			}

			CheckShadowsWithBlock (blockType, x, y);

			CheckIfBlockSpriteByWorldItemsData (x, y);
		} else if (blockType == World.BlockType.TutorialBot) {
			InstantiateTutorialBot(x,y);
		} else if (blockType == World.BlockType.BonusGrandPrize) {
			InstantiateBonusGrandPrize (x,
				y);
		}
	}

	private void AddSpriteAnimationComponentToBlock(World.BlockType blockType, int x, int y)
	{
		// A disabled Basic SpriteAnimation is added when the type needs sprite animation, effect
		// animation or light; any other type loses any SpriteAnimation it carries. A reference
		// left from a destroyed object reads as null, so a new object gets a fresh component.
		if (ConfigData.ShouldBlockUseSpriteAnimation (blockType) || ConfigData.ShouldBlockUseEffectSpriteAnimation (blockType) || ConfigData.ShouldBlockUseLight (blockType)) {
			if (blockSpriteAnimations [x, y] == null) {
				blockSpriteTransforms [x, y].gameObject.AddComponent<SpriteAnimation> ();
				blockSpriteAnimations [x, y] = blockSpriteTransforms [x, y].GetComponent<SpriteAnimation> ();
				if (blockSpriteAnimations [x, y] != null) {
					blockSpriteAnimations [x, y].spriteAnimationType =  SpriteAnimation.SpriteAnimationType.Basic;
					blockSpriteAnimations [x, y].enabled = false;
				}
			}
		} else {
			Destroy (blockSpriteTransforms [x, y].GetComponent<SpriteAnimation> ());
		}
	}

	private void AddAnimalAnimationComponentToBlock(World.BlockType blockType, int x, int y)
	{
		// Uses the same pattern for AnimalAnimation: it is added disabled when the type needs it
		// and is only added if none is tracked for the cell.
		if (ConfigData.GetShouldBlockUseAnimalAnimation (blockType)) {
			if (blockAnimalAnimations [x, y] == null) {				
				blockSpriteTransforms [x, y].gameObject.AddComponent<AnimalAnimation> ();
				blockAnimalAnimations [x, y] = blockSpriteTransforms [x, y].GetComponent<AnimalAnimation> ();
				if (blockAnimalAnimations [x, y] != null) {
					blockAnimalAnimations [x, y].enabled = false;
				}
			}
		} else {
			Destroy (blockSpriteTransforms [x, y].GetComponent<AnimalAnimation> ());
		}
	}

	private void InstantiateBlockSprite(World.BlockType blockType, int x, int y)
	{
		// The old block object is destroyed before its replacement is built, so the block layer
		// keeps one object per cell.
		DestroyBlockSpriteOrQuad(x, y);

		GameObject newBlockGameObject = (GameObject) Instantiate(spritePrefab, Vector3.zero, spritePrefab.transform.rotation);
		newBlockGameObject.name = ConfigData.blockChildSpriteName;
		newBlockGameObject.transform.SetParent(blockLayer.transform);

		// The portal background is parented under the block object, so destroying the block also
		// removes it.
		if (blockType == World.BlockType.EntrancePortal) {
			DoEntrancePortalBackgroundToBlock (newBlockGameObject);
		}

		blockGameObjects[x, y] = newBlockGameObject;
		blockSpriteTransforms[x, y] = newBlockGameObject.transform;
		blockSpriteRenderers[x, y] = blockSpriteTransforms[x, y].GetComponent<SpriteRenderer>();

		// The arrays are filled before these calls because both read blockSpriteTransforms[x, y].
		AddSpriteAnimationComponentToBlock (blockType, x, y);
		AddAnimalAnimationComponentToBlock (blockType, x, y);
	}

	private void DestroyBlockSpriteOrQuad(int x, int y)
	{
		if (blockSpriteTransforms[x, y] != null) {
			DestroyImmediate (blockSpriteTransforms [x, y].gameObject);
		}
	}

	private void DoEntrancePortalBackgroundToBlock(GameObject newBlockGameObject)
	{
		GameObject blockEntrancePortalBackgroundPrefab = (GameObject)Instantiate (entrancePortalBackgroundPrefab, Vector3.zero, entrancePortalBackgroundPrefab.transform.rotation);
		blockEntrancePortalBackgroundPrefab.name = ConfigData.blockEntrancePortalBackgroundSpriteName;
		blockEntrancePortalBackgroundPrefab.transform.SetParent (newBlockGameObject.transform);
		blockEntrancePortalBackgroundPrefab.transform.localPosition = ConfigData.entrancePortalBackgroundLocalPosition;
	}

	/// <summary>
	/// None removes the block immediately and updates the cell below. Tree goes to the tree path,
	/// which hides the object rather than rebuilding it. Other types are placed either through the
	/// waiting coroutine or at once, as with backgrounds.
	/// </summary>
	public void ChangeBlock(World.BlockType blockType, BasicTypes.Vector2i mapPoint, bool useNormalChange, bool isLocalPlayer, float timeToWait = 0)
	{
		if (blockType == World.BlockType.None) {
			if (blockGameObjects [mapPoint.x, mapPoint.y] != null) {
				DestroyImmediate (blockGameObjects [mapPoint.x, mapPoint.y]);
			}

			if (mapPoint.y > 0) {
				// The cell below is updated only when this cell has no water object or an inactive
				// one. Active water here leaves the sprite below unchanged.
				if (blockWaterGameObjects [mapPoint.x, mapPoint.y] == null || (blockWaterGameObjects [mapPoint.x, mapPoint.y] != null && !blockWaterGameObjects [mapPoint.x, mapPoint.y].activeSelf)) {
					if (blockGameObjects [mapPoint.x, mapPoint.y - 1] != null && blockGameObjects [mapPoint.x, mapPoint.y - 1].activeSelf && ControllerHelper.genericStorage.GetBlockAlternativeSprite (world.GetBlockType (mapPoint.x, mapPoint.y - 1)) != null) {
						blockSpriteRenderers [mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockAlternativeSprite (world.GetBlockType (mapPoint.x, mapPoint.y - 1));
					}
				}
			}

			// Shadows are rechecked for the emptied cell only when shadows are enabled.
			if (ConfigData.useShadows) {
				CheckShadowsWhenBlockChange (mapPoint.x, mapPoint.y);
			}
		} else if (blockType == World.BlockType.Tree) {
			if (useNormalChange) {
				StartCoroutine(WaitToChangeTree(timeToWait, blockType, mapPoint));
			} else {
				ChangeTreeHelper (blockType, mapPoint);
			}
		} else {
			if (useNormalChange) {
				StartCoroutine(WaitToChangeBlock(timeToWait, blockType, mapPoint, isLocalPlayer));
			} else {				
				ChangeBlockHelper (blockType, mapPoint, false);
			}
		}
	}

	/// <summary>
	/// Waits for timeToWait when it is positive and then applies the tree change, without any sound
	/// or shake.
	/// </summary>
	private IEnumerator WaitToChangeTree(float timeToWait, World.BlockType blockType, BasicTypes.Vector2i mapPoint)
	{
		if (timeToWait > 0) {
			yield return new WaitForSeconds(timeToWait);
		}

		ChangeTreeHelper (blockType, mapPoint);
	}

	private void ChangeTreeHelper(World.BlockType blockType, BasicTypes.Vector2i mapPoint)
	{
		// A tree cell's block object is deactivated rather than destroyed, so it can be
		// reactivated later. The cell below then gets the same alternative-sprite update as a
		// removal.
		if (blockGameObjects[mapPoint.x, mapPoint.y] != null) {
			blockGameObjects[mapPoint.x, mapPoint.y].SetActive(false);
		}

		if (mapPoint.y > 0) {
			if (blockWaterGameObjects [mapPoint.x, mapPoint.y] == null || (blockWaterGameObjects [mapPoint.x, mapPoint.y] != null && !blockWaterGameObjects [mapPoint.x, mapPoint.y].activeSelf)) {
				if (blockGameObjects [mapPoint.x, mapPoint.y - 1] != null && blockGameObjects [mapPoint.x, mapPoint.y - 1].activeSelf && ControllerHelper.genericStorage.GetBlockAlternativeSprite (world.GetBlockType (mapPoint.x, mapPoint.y - 1)) != null) {
					blockSpriteRenderers [mapPoint.x, mapPoint.y - 1].sprite = ControllerHelper.genericStorage.GetBlockAlternativeSprite (world.GetBlockType (mapPoint.x, mapPoint.y - 1));
				}
			}
		}
	}

	/// <summary>
	/// Mirrors the background coroutine: with no positive wait the block is placed synchronously
	/// inside StartCoroutine. Placement passes shakeBlock true, then plays the creation sound
	/// scaled by distance.
	/// </summary>
	private IEnumerator WaitToChangeBlock(float timeToWait, World.BlockType blockType, BasicTypes.Vector2i mapPoint, bool isLocalPlayer)
	{
		if (timeToWait > 0) {
			yield return new WaitForSeconds(timeToWait);
		}
			
		ChangeBlockHelper (blockType, mapPoint, true);
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.CreateBlock, blockType, isLocalPlayer ? 0 : Functions.GetDistanceFromLocalPlayer(ConvertMapPointToWorldPoint(mapPoint)));		
	}
}
