/*
 * Keeps the grid's shadow renderers, block sprite animations and animal animations in step with
 * block, background and worldItemsData state. Shadow updates run in two directions.
 * CheckShadowsWithBlock updates the right, bottom and corner shadows that a block at (x, y) casts
 * onto (x+1, y), (x, y-1) and (x+1, y-1). CheckShadowsWithBackground updates the shadows landing
 * on (x, y) from (x-1, y), (x, y+1) and (x-1, y+1), and CheckShadowsWhenBlockChange reruns the
 * caster side for those three neighbours. A shadow is shown only where its receiving cell has an
 * active background object. The animation methods start or stop a block's SpriteAnimation, create
 * its effect and light children on first use, and keep isAnimationOn and the per-type state flags
 * in worldItemsData matching what is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BasicTypes;

public partial class WorldController : MonoBehaviour {
	
	/// <summary>
	/// Receiver side: the background at (x, y) decides whether its own center shadow and the
	/// shadows cast onto it by the left, upper and upper-left casters are visible.
	/// </summary>
	private void CheckShadowsWithBackground(int x, int y) {
		if (x >= 0 && x < world.worldSizeX && y >= 0 && y < world.worldSizeY) {
			
			// The center shadow belongs to the cell itself, so it is judged against that cell's
			// own background.
			if (blockShadowCenterRenderers[x, y] != null) {
				if (blockBackgroundGameObjects[x, y] != null && blockBackgroundGameObjects[x, y].activeSelf) {
					// Enabling needs a sprite but disabling does not, so a renderer without a
					// sprite can be switched off here but never on.
					if (blockShadowCenterRenderers[x, y].sprite != null) {
						blockShadowCenterRenderers[x, y].enabled = true;
						// The damage overlay has a matching shadow child, found by the path
						// blockDamageName/blockChildShadowCenterName under the block's parent, and
						// it follows the same on/off state.
						DamageShadowActivateHelper(blockShadowCenterRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowCenterName), true);
					}
				} else {
					blockShadowCenterRenderers[x, y].enabled = false;
					DamageShadowActivateHelper(blockShadowCenterRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowCenterName), false);
				}
			}
			
			int changingX = 0;
			int changingY = 0;
			
			// The right shadow of the left neighbour falls on this cell. Only x-1 needs a bounds
			// check here; for x = 0, changingX is -1 and the step is skipped.
			changingX = x - 1;
			changingY = y;
			if (changingX >= 0 && changingX < world.worldSizeX && blockShadowRightRenderers[changingX, changingY] != null) {
				if (blockBackgroundGameObjects[x, y] != null && blockBackgroundGameObjects[x, y].activeSelf) {
					if (blockShadowRightRenderers[changingX, changingY].sprite != null) {
						blockShadowRightRenderers[changingX, changingY].enabled = true;
						DamageShadowActivateHelper(blockShadowRightRenderers[changingX, changingY].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowRightName), true);
					}
				} else {
					blockShadowRightRenderers[changingX, changingY].enabled = false;
					DamageShadowActivateHelper(blockShadowRightRenderers[changingX, changingY].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowRightName), false);
				}
			}
			
			// The bottom shadow of (x, y+1) falls on this cell. On the last row, changingY equals
			// worldSizeY and the step is skipped.
			changingX = x;
			changingY = y + 1;
			if (changingY >= 0 && changingY < world.worldSizeY && blockShadowBottomRenderers[changingX, changingY] != null) {
				if (blockBackgroundGameObjects[x, y] != null && blockBackgroundGameObjects[x, y].activeSelf) {
					if (blockShadowBottomRenderers[changingX, changingY].sprite != null) {
						blockShadowBottomRenderers[changingX, changingY].enabled = true;
						DamageShadowActivateHelper(blockShadowBottomRenderers[changingX, changingY].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowBottomName), true);
					}
				} else {
					blockShadowBottomRenderers[changingX, changingY].enabled = false;
					DamageShadowActivateHelper(blockShadowBottomRenderers[changingX, changingY].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowBottomName), false);
				}
			}
			
			// The corner shadow of (x-1, y+1) lands diagonally on this cell, so both offsets are
			// bounds-checked.
			changingX = x - 1;
			changingY = y + 1;
			if (changingX >= 0 && changingX < world.worldSizeX && changingY >= 0 && changingY < world.worldSizeY && blockShadowCornerRenderers[changingX, changingY] != null) {
				if (blockBackgroundGameObjects[x, y] != null && blockBackgroundGameObjects[x, y].activeSelf) {
					if (blockShadowCornerRenderers[changingX, changingY].sprite != null) {
						blockShadowCornerRenderers[changingX, changingY].enabled = true;
						DamageShadowActivateHelper(blockShadowCornerRenderers[changingX, changingY].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowCornerName), true);
					}
				} else {
					blockShadowCornerRenderers[changingX, changingY].enabled = false;
					DamageShadowActivateHelper(blockShadowCornerRenderers[changingX, changingY].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowCornerName), false);
				}
			}
			
			// EnableShadows is called on any tree at this cell or at the three casting positions,
			// whether or not the background was found active. The shared helper field is
			// overwritten for each lookup and holds (x-1, y+1) after the call.
			checkShadowsWithBackgroundTreePositionHelper.x = x;
			checkShadowsWithBackgroundTreePositionHelper.y = y;
			if (trees.ContainsKey(checkShadowsWithBackgroundTreePositionHelper)) {
				trees[checkShadowsWithBackgroundTreePositionHelper].GetComponent<SeededTreeMono>().EnableShadows();
			}
			checkShadowsWithBackgroundTreePositionHelper.x = x - 1;
			checkShadowsWithBackgroundTreePositionHelper.y = y;
			if (trees.ContainsKey(checkShadowsWithBackgroundTreePositionHelper)) {
				trees[checkShadowsWithBackgroundTreePositionHelper].GetComponent<SeededTreeMono>().EnableShadows();
			}
			checkShadowsWithBackgroundTreePositionHelper.x = x;
			checkShadowsWithBackgroundTreePositionHelper.y = y + 1;
			if (trees.ContainsKey(checkShadowsWithBackgroundTreePositionHelper)) {
				trees[checkShadowsWithBackgroundTreePositionHelper].GetComponent<SeededTreeMono>().EnableShadows();
			}
			checkShadowsWithBackgroundTreePositionHelper.x = x - 1;
			checkShadowsWithBackgroundTreePositionHelper.y = y + 1;
			if (trees.ContainsKey(checkShadowsWithBackgroundTreePositionHelper)) {
				trees[checkShadowsWithBackgroundTreePositionHelper].GetComponent<SeededTreeMono>().EnableShadows();
			}
		}
	}
	
	/// <summary>
	/// Caster side: for the block at (x, y), each shadow is shown or hidden by the background of
	/// the cell it lands on, and its sorting layer is chosen from the caster's and the receiver's
	/// block types.
	/// </summary>
	private void CheckShadowsWithBlock(World.BlockType blockType, int x, int y) {
		// if block is on a position, so there is shadows
		if (x >= 0 && x < world.worldSizeX && y >= 0 && y < world.worldSizeY) {
			
			// enable or disable center shadow
			if (blockShadowCenterRenderers[x, y] != null) {
				// This uses the same test as in CheckShadowsWithBackground, so both update paths
				// agree on the center shadow.
				if (blockBackgroundGameObjects[x, y] != null && blockBackgroundGameObjects[x, y].activeSelf) {
					if (blockShadowCenterRenderers[x, y].sprite != null) {
						blockShadowCenterRenderers[x, y].enabled = true;
						DamageShadowActivateHelper(blockShadowCenterRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowCenterName), true);
					}	
				} else {
					blockShadowCenterRenderers[x, y].enabled = false;
					DamageShadowActivateHelper(blockShadowCenterRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowCenterName), false);
				}
			}
			
			int changingX = 0;
			int changingY = 0;
			
			// enable or disable right shadow
			if (blockShadowRightRenderers[x, y] != null) {
				// The right shadow lands on (x+1, y), so the receiver's background and block
				// decide its state.
				changingX = x + 1;
				changingY = y;
				// In the last column, changingX equals worldSizeX. The short-circuit then fails
				// and the else branch hides the right shadow.
				if (changingX >= 0 && changingX < world.worldSizeX && blockBackgroundGameObjects[changingX, changingY] != null && blockBackgroundGameObjects[changingX, changingY].activeSelf) {
					if (blockShadowRightRenderers[x, y].sprite != null) {
						blockShadowRightRenderers[x, y].enabled = true;
						DamageShadowActivateHelper(blockShadowRightRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowRightName), true);
						// set front sorting layer for shadows if there is block near
						if (ConfigData.GetBlockSortingLayerType(blockType) == BlockSortingLayerType.Front && blockGameObjects[changingX, changingY] != null && blockGameObjects[changingX, changingY].activeSelf && ConfigData.GetBlockSortingLayerType(world.GetBlockType(changingX, changingY)) == BlockSortingLayerType.Block) {
							blockShadowRightRenderers[x, y].sortingLayerName = ConfigData.blockShadowSortingLayerName;
						} else {
							// Example: a Front caster next to an active block whose sorting type
							// is Block gets the shared blockShadowSortingLayerName. A caster that
							// is not Front, or a neighbour that is empty, inactive or Front, gets
							// the caster's own shadow layer. A disabled shadow keeps whatever
							// layer it had.
							blockShadowRightRenderers[x, y].sortingLayerName = ConfigData.GetBlockShadowSortingLayerName(blockType);
						}
					}
				} else {
					blockShadowRightRenderers[x, y].enabled = false;
					DamageShadowActivateHelper(blockShadowRightRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowRightName), false);
				}
			}

			// enable or disable bottom shadow
			if (blockShadowBottomRenderers[x, y] != null) {
				changingX = x;
				changingY = y - 1;
				// The bottom shadow lands on (x, y-1). In row 0, changingY is -1, so the shadow is
				// hidden.
				if (changingY >= 0 && changingY < world.worldSizeY && blockBackgroundGameObjects[changingX, changingY] != null && blockBackgroundGameObjects[changingX, changingY].activeSelf) {
					if (blockShadowBottomRenderers[x, y].sprite != null) {
						blockShadowBottomRenderers[x, y].enabled = true;
						DamageShadowActivateHelper(blockShadowBottomRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowBottomName), true);
						// set front sorting layer for shadows if there is block near
						if (ConfigData.GetBlockSortingLayerType(blockType) == BlockSortingLayerType.Front && blockGameObjects[changingX, changingY] != null && blockGameObjects[changingX, changingY].activeSelf && ConfigData.GetBlockSortingLayerType(world.GetBlockType(changingX, changingY)) == BlockSortingLayerType.Block) {
							blockShadowBottomRenderers[x, y].sortingLayerName = ConfigData.blockShadowSortingLayerName;
						} else {
							blockShadowBottomRenderers[x, y].sortingLayerName = ConfigData.GetBlockShadowSortingLayerName(blockType);
						}
					}
				} else {
					blockShadowBottomRenderers[x, y].enabled = false;
					DamageShadowActivateHelper(blockShadowBottomRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowBottomName), false);
				}
			}
			
			// enable or disable corner shadow
			if (blockShadowCornerRenderers[x, y] != null) {
				changingX = x + 1;
				changingY = y - 1;
				// The corner shadow lands on (x+1, y-1) and needs both coordinates in range;
				// otherwise it is hidden.
				if (changingX >= 0 && changingX < world.worldSizeX && changingY >= 0 && changingY < world.worldSizeY && blockBackgroundGameObjects[changingX, changingY] != null && blockBackgroundGameObjects[changingX, changingY].activeSelf) {
					if (blockShadowCornerRenderers[x, y].sprite != null) {
						blockShadowCornerRenderers[x, y].enabled = true;
						DamageShadowActivateHelper(blockShadowCornerRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowCornerName), true);
						// set front sorting layer for shadows if there is block near
						if (ConfigData.GetBlockSortingLayerType(blockType) == BlockSortingLayerType.Front && blockGameObjects[changingX, changingY] != null && blockGameObjects[changingX, changingY].activeSelf && ConfigData.GetBlockSortingLayerType(world.GetBlockType(changingX, changingY)) == BlockSortingLayerType.Block) {
							blockShadowCornerRenderers[x, y].sortingLayerName = ConfigData.blockShadowSortingLayerName;
						} else {
							blockShadowCornerRenderers[x, y].sortingLayerName = ConfigData.GetBlockShadowSortingLayerName(blockType);
						}
					}
				} else {
					blockShadowCornerRenderers[x, y].enabled = false;
					DamageShadowActivateHelper(blockShadowCornerRenderers[x, y].transform.parent.Find(ConfigData.blockDamageName + "/" + ConfigData.blockChildShadowCornerName), false);
				}
			}
			
		}
	}
	
	/// <summary>
	/// Recomputes only the three casters whose shadows can land on (x, y), because their visibility
	/// and sorting layer depend on this cell. The cell's own shadows are not rechecked here.
	/// </summary>
	private void CheckShadowsWhenBlockChange(int x, int y) {
		if (x >= 0 && x < world.worldSizeX && y >= 0 && y < world.worldSizeY) {
			// Only (x, y) is bounds-checked here; neighbours outside the grid are filtered inside
			// CheckShadowsWithBlock.
			CheckShadowsWithBlock(world.GetBlockType(x - 1, y), x - 1, y);
			CheckShadowsWithBlock(world.GetBlockType(x, y + 1), x, y + 1);
			CheckShadowsWithBlock(world.GetBlockType(x - 1, y + 1), x - 1, y + 1);
		}
	}
	
	/// <summary>
	/// Only Dice blocks are affected. The face sprite comes from the stored randomDiceNumber with
	/// no direction, and the cell's item data is expected to be a DiceData.
	/// </summary>
	private void CheckIfBlockSpriteByWorldItemsData(int x, int y) {
		if (world.GetBlockType(x, y) == World.BlockType.Dice) {
			blockSpriteRenderers[x, y].sprite = ControllerHelper.genericStorage.GetBlockSprite(world.GetBlockType(x, y), BlockDirection.None, ((DiceData)(world.worldItemsData[x][y])).randomDiceNumber);
		}
	}
	
	/// <summary>
	/// Forwards to the effect child's SpriteAnimation, which exists only after the private
	/// ActivateSpriteAnimation has created it for this block.
	/// </summary>
	public void SyncTrap(Vector2i mapPoint) {
		if (blockSpriteAnimations[mapPoint.x, mapPoint.y] != null) {
			blockSpriteAnimations[mapPoint.x, mapPoint.y].transform.Find(ConfigData.blockChildEffectName).GetComponent<SpriteAnimation>().SyncTrap(false);
		}
	}
	
	public void ActivateSpriteAnimationWithUserInput(Vector2i mapPoint) {
		if (blockSpriteAnimations[mapPoint.x, mapPoint.y] != null) {
			if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null) {
				switch (world.GetBlockType(mapPoint)) {
					case World.BlockType.GummyBearGreen:
					case World.BlockType.GummyBearOrange:
					case World.BlockType.GummyBearRed:
						// The direction is written before activation because
						// ActivateSpriteAnimation reads blockDirection from the item data during
						// Init. Any player direction other than Right maps to Left.
						if (ControllerHelper.worldController.player.GetLastPlayerDirection() == Player.Direction.Right) {
							world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection = BlockDirection.Right;
						} else {
							world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection = BlockDirection.Left;
						}
						break;
				}
			}
			ActivateSpriteAnimation(blockSpriteAnimations[mapPoint.x, mapPoint.y], world.GetBlockType(mapPoint), false, mapPoint);
			if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null) {
				switch (world.GetBlockType(mapPoint)) {
					// These state changes run after the animation starts; the shadows are then
					// rechecked because the block now uses its other sprite.
					case World.BlockType.Coffin:
					case World.BlockType.Sargophagus:
						((IReservedPosition)(world.worldItemsData[mapPoint.x][mapPoint.y])).SetIsClosed(false);
						((IReservedPosition)(world.worldItemsData[mapPoint.x][mapPoint.y])).SetUseAnotherSprite(true);
						CheckShadowsWhenChangingBlock(mapPoint);
						break;
					case World.BlockType.Dice:
						((DiceData)(world.worldItemsData[mapPoint.x][mapPoint.y])).randomDiceNumber = UnityEngine.Random.Range(0, 6);
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// Public entry without the per-type state changes of the user-input variant; it never uses the
	/// alternative sprite.
	/// </summary>
	public void ActivateSpriteAnimation(Vector2i mapPoint) {
		if (blockSpriteAnimations[mapPoint.x, mapPoint.y] != null) {
			ActivateSpriteAnimation(blockSpriteAnimations[mapPoint.x, mapPoint.y], world.GetBlockType(mapPoint), false, mapPoint);
		}
	}
	
	/// <summary>
	/// Starts the main animation, then the optional effect and light children, and finally records
	/// isAnimationOn. Each step is gated by a ConfigData query for the block type.
	/// </summary>
	private void ActivateSpriteAnimation(SpriteAnimation spriteAnimation, World.BlockType blockType, bool useAlternativeSprite, Vector2i mapPoint) {
		if (spriteAnimation != null) {
			if (ConfigData.ShouldBlockUseSpriteAnimation(blockType)) {
				spriteAnimation.enabled = true;
				// The stored direction is used only when the item data's blockType matches the
				// requested type, so data from another block type is ignored and None is used
				// instead.
				if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null && world.worldItemsData[mapPoint.x][mapPoint.y].blockType == blockType) {
					spriteAnimation.Init(blockType, mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection, useAlternativeSprite);
				} else {
					spriteAnimation.Init(blockType, mapPoint, BlockDirection.None, useAlternativeSprite);
				}
				spriteAnimation.StartAnimation();
			}
			if (ConfigData.ShouldBlockUseEffectSpriteAnimation(blockType)) {
				// The child is instantiated once and found again by name on later calls. Its name
				// must therefore stay equal to blockChildEffectName.
				if (spriteAnimation.transform.Find(ConfigData.blockChildEffectName) == null) {
					GameObject effectGameObject = (GameObject) Instantiate(effectPrefab, Vector3.zero, effectPrefab.transform.rotation);
					effectGameObject.name = ConfigData.blockChildEffectName;
					effectGameObject.transform.SetParent(spriteAnimation.transform);
					// SetParent keeps the world position by default, so the local position is
					// reset afterwards to centre the child on the block.
					effectGameObject.transform.localPosition = Vector3.zero;
				}
				spriteAnimation.transform.Find(ConfigData.blockChildEffectName).gameObject.SetActive(true);
				if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null && world.worldItemsData[mapPoint.x][mapPoint.y].blockType == blockType) {
					spriteAnimation.transform.Find(ConfigData.blockChildEffectName).GetComponent<SpriteAnimation>().Init(blockType, mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection, false);
				} else {
					spriteAnimation.transform.Find(ConfigData.blockChildEffectName).GetComponent<SpriteAnimation>().Init(blockType, mapPoint, BlockDirection.None, false);
				}
				spriteAnimation.transform.Find(ConfigData.blockChildEffectName).GetComponent<SpriteAnimation>().StartAnimation();
			}
			// The light child is created and initialised like the effect child, but StartAnimation
			// is not called on it here.
			if (ConfigData.ShouldBlockUseLight(blockType)) {
				if (spriteAnimation.transform.Find(ConfigData.blockChildLightName) == null) {
					GameObject lightGameObject = (GameObject) Instantiate(lightPrefab, Vector3.zero, lightPrefab.transform.rotation);
					lightGameObject.name = ConfigData.blockChildLightName;
					lightGameObject.transform.SetParent(spriteAnimation.transform);
					lightGameObject.transform.localPosition = Vector3.zero;
					
				}
				spriteAnimation.transform.Find(ConfigData.blockChildLightName).gameObject.SetActive(true);
				// The FireTrap's effect animation receives references to the light object and its
				// renderer. This relies on the effect child created in the branch above.
				if (blockType == World.BlockType.FireTrap) {
					spriteAnimation.transform.Find(ConfigData.blockChildEffectName).GetComponent<SpriteAnimation>().lightGameObject = spriteAnimation.transform.Find(ConfigData.blockChildLightName).gameObject;
					spriteAnimation.transform.Find(ConfigData.blockChildEffectName).GetComponent<SpriteAnimation>().lightSpriteRenderer = spriteAnimation.transform.Find(ConfigData.blockChildLightName).gameObject.GetComponent<SpriteRenderer>();
				}
				if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null && world.worldItemsData[mapPoint.x][mapPoint.y].blockType == blockType) {
					spriteAnimation.transform.Find(ConfigData.blockChildLightName).GetComponent<SpriteAnimation>().Init(blockType, mapPoint, world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection, false);
				} else {
					spriteAnimation.transform.Find(ConfigData.blockChildLightName).GetComponent<SpriteAnimation>().Init(blockType, mapPoint, BlockDirection.None, false);
				}
			}
			// The flag is set only when the item data matches the block type, mirroring the
			// direction check above.
			if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null && world.worldItemsData[mapPoint.x][mapPoint.y].blockType == blockType) {
				world.worldItemsData[mapPoint.x][mapPoint.y].isAnimationOn = true;
			}
		}
	}
	
	/// <summary>
	/// Only the light child's animation is told to activate, and only when the cell's data is an
	/// EntrancePortal. The light child comes from ActivateSpriteAnimation.
	/// </summary>
	public void ActivateEntrancePortalAnimation(Vector2i mapPoint) {
		if (blockSpriteAnimations[mapPoint.x, mapPoint.y] != null) {
			if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null && world.worldItemsData[mapPoint.x][mapPoint.y].blockType == World.BlockType.EntrancePortal) {
				blockSpriteAnimations[mapPoint.x, mapPoint.y].transform.Find(ConfigData.blockChildLightName).GetComponent<SpriteAnimation>().ActivateEntrancePortal();
			}
		}
	}
	
	public void DeactivateSpriteAnimationWithUserInput(Vector2i mapPoint) {
		if (blockSpriteAnimations[mapPoint.x, mapPoint.y] != null) {
			// The stored direction, or None when there is no item data, is passed so StopAnimation
			// gets the block's orientation.
			DeactivateSpriteAnimation(blockSpriteAnimations[mapPoint.x, mapPoint.y], world.GetBlockType(mapPoint), false, (world.worldItemsData[mapPoint.x][mapPoint.y] != null) ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, mapPoint);
			if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null) {
				switch (world.GetBlockType(mapPoint)) {
					// After stopping, an ATM leaves its collectable state.
					case World.BlockType.ATM:
						((ATMData)(world.worldItemsData[mapPoint.x][mapPoint.y])).isCollectableStateOn = false;
						break;
					// This reverses the activation: the block is marked closed, returns to its
					// normal sprite, and its shadows are rechecked.
					case World.BlockType.Coffin:
					case World.BlockType.Sargophagus:
						((IReservedPosition)(world.worldItemsData[mapPoint.x][mapPoint.y])).SetIsClosed(true);
						((IReservedPosition)(world.worldItemsData[mapPoint.x][mapPoint.y])).SetUseAnotherSprite(false);
						CheckShadowsWhenChangingBlock(mapPoint);
						break;
				}
			}
		}
	}
	
	public void DeactivateSpriteAnimation(Vector2i mapPoint) {
		if (blockSpriteAnimations[mapPoint.x, mapPoint.y] != null) {
			DeactivateSpriteAnimation(blockSpriteAnimations[mapPoint.x, mapPoint.y], world.GetBlockType(mapPoint), false, (world.worldItemsData[mapPoint.x][mapPoint.y] != null) ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, mapPoint);
		}
	}
	
	/// <summary>
	/// Effect and light children are hidden, not destroyed, so a later activation finds and reuses
	/// them by name.
	/// </summary>
	private void DeactivateSpriteAnimation(SpriteAnimation spriteAnimation, World.BlockType blockType, bool useAlternativeSprite, BlockDirection blockDirection, Vector2i mapPoint) {
		// check for null for blocks like water and stuff
		if (spriteAnimation != null) {
			// Stops the animation with the given type and direction, then disables the component
			// so it no longer updates.
			spriteAnimation.StopAnimation(useAlternativeSprite, blockType, blockDirection);
			spriteAnimation.enabled = false;
			Transform transform = spriteAnimation.transform.Find(ConfigData.blockChildEffectName);
			if (transform != null) {
				transform.gameObject.SetActive(false);
			}
			transform = spriteAnimation.transform.Find(ConfigData.blockChildLightName);
			if (transform != null) {
				transform.gameObject.SetActive(false);
			}
			if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null && world.worldItemsData[mapPoint.x][mapPoint.y].blockType == blockType) {
				world.worldItemsData[mapPoint.x][mapPoint.y].isAnimationOn = false;
			}
		}
	}
	
	public void CloseDoor(Vector2i mapPoint) {
		if (blockSpriteAnimations[mapPoint.x, mapPoint.y] != null && blockSpriteAnimations[mapPoint.x, mapPoint.y] != null) {
			// Passes the block type and stored direction (or None) to the animation's own
			// CloseDoor.
			blockSpriteAnimations[mapPoint.x, mapPoint.y].CloseDoor(world.GetBlockType(mapPoint), (world.worldItemsData[mapPoint.x][mapPoint.y] != null) ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None);
		}
	}
	
	public void ActivateAnimalAnimationFullState(Vector2i mapPoint) {
		if (blockAnimalAnimations[mapPoint.x, mapPoint.y] != null) {
			// Delegates to the cell's AnimalAnimation; cells without one are ignored.
			blockAnimalAnimations[mapPoint.x, mapPoint.y].ActivateToFullState();
		}
	}
	
	/// <summary>
	/// The order enable, Init, StartAnimation matters: the animation is set up for this block type
	/// and position before it starts.
	/// </summary>
	private void ActivateAnimalAnimation(AnimalAnimation animalAnimation, World.BlockType blockType, Vector2i mapPoint) {
		if (animalAnimation != null) {
			animalAnimation.enabled = true;
			animalAnimation.Init(blockType, mapPoint);
			animalAnimation.StartAnimation();
		}
	}
	
	public void DeactivateAnimalAnimationFullState(Vector2i mapPoint) {
		if (blockAnimalAnimations[mapPoint.x, mapPoint.y] != null) {
			// After returning the animation, the collectable flag is cleared for Chicken, Cow and
			// Sheep, whose data is expected to be the matching data class. Other types only get
			// the animation call.
			blockAnimalAnimations[mapPoint.x, mapPoint.y].DeactivateToFullState();
			if (world.worldItemsData != null && world.worldItemsData[mapPoint.x][mapPoint.y] != null) {
				switch (world.GetBlockType(mapPoint)) {
					case World.BlockType.Chicken:
						((ChickenData)(world.worldItemsData[mapPoint.x][mapPoint.y])).isCollectableStateOn = false;
						break;
					case World.BlockType.Cow:
						((CowData)(world.worldItemsData[mapPoint.x][mapPoint.y])).isCollectableStateOn = false;
						break;
					case World.BlockType.Sheep:
						((SheepData)(world.worldItemsData[mapPoint.x][mapPoint.y])).isCollectableStateOn = false;
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// Only disables the component; no item-data flags are changed here.
	/// </summary>
	private void DeactivateAnimalAnimation(AnimalAnimation animalAnimation) {
		if (animalAnimation != null) {
			animalAnimation.enabled = false;
		}
	}
	
	public void DoCollectableBlocks(List<CollectableData> collectableDatas) {
		// A null list is treated as nothing to do.
		if (collectableDatas == null) {
			return;
		}
		// At most maxCollectableInstantiateAmount entries are handled, in list order. With 12
		// entries and a limit of 10, indices 0 to 9 run and the last two are dropped.
		for (int i = 0 ; (i < collectableDatas.Count && i < ConfigData.maxCollectableInstantiateAmount) ; i++) {
			DoCollectableBlock(collectableDatas[i]);
		}
	}
	
	public void DoCollectableBlockForPerformanceTest(CollectableData collectableData) {
		// Runs through a coroutine so the collectable is processed after a delay rather than
		// within this call.
		StartCoroutine(WaitToDoCollectableForPerformanceTest(collectableData));
	}
	
	System.Collections.IEnumerator WaitToDoCollectableForPerformanceTest(CollectableData collectableData) {
		// Waits until the next fixed update before handling the single collectable.
		yield return new WaitForFixedUpdate();
		DoCollectableBlock(collectableData);
    }
	
}
