/*
 * Keeps the per-cell rendering objects of the world grid in step with the world data. It resizes
 * the two-dimensional component arrays to the world's dimensions while keeping overlapping cells,
 * picks the music track and switches music-player block animations to match, and configures a
 * cell's sprite or quad renderer, its animations and its shadows. SetSpriteHelper and
 * SetQuadHelper set sorting and material first, then hand the shadow renderers and sprites to a
 * SetShadowHelper overload when ConfigData.useShadows is on. The per-cell
 * SetShadowHelper(Vector2i) calls InstantiateShadows first to create or remove the four shadow
 * children, and only then styles the renderers that still exist. All of these share the world
 * object and arrays indexed [x, y], which must be at least world.worldSizeX by world.worldSizeY.
 */
using UnityEngine;
using UnityEngine.UI;
using BasicTypes;

public partial class WorldController : MonoBehaviour
{
	#region Methods

	#region Array modification methods
	/// <summary>
	/// Resizes the array in place to world.worldSizeX by world.worldSizeY while keeping the
	/// rectangle both sizes share. Example: going from 10x8 to 12x6 keeps x 0..9 and y 0..5, drops
	/// the cells with y 6 and 7, and leaves the new columns 10 and 11 null.
	/// </summary>
	private void ModifyGameObjectArrayLength(ref GameObject[,] array)
	{
		// When both dimensions already match, nothing is copied and the caller keeps the same
		// array instance.
		if (array.GetLength(0) != world.worldSizeX || array.GetLength(1) != world.worldSizeY) 
		{
			var tmp = new GameObject[array.GetLength(0), array.GetLength(1)];
			for (int x=0; x<array.GetLength(0); x++)
			{
				for (int y=0; y<array.GetLength(1); y++)
				{
					tmp[x,y]=array[x,y];
				}
			}
			
			// The parameter is by ref, so this assignment replaces the caller's field with the
			// new, empty array.
			array = new GameObject[world.worldSizeX, world.worldSizeY];
			
			// Mathf.Min limits both loops to the overlap, so shrinking never reads or writes past
			// either array's bounds.
			for (int x=0; x<Mathf.Min(tmp.GetLength(0), array.GetLength(0)); x++)
			{
				for (int y=0; y<Mathf.Min(tmp.GetLength(1), array.GetLength(1)); y++)
				{
					array[x,y]=tmp[x,y];
				}
			}
		}
	}
	/// <summary>
	/// Does the same overlap-preserving resize for Transform arrays; cells outside the old bounds
	/// start null.
	/// </summary>
	private void ModifyTransformArrayLength(ref Transform[,] array)
	{
		if (array.GetLength(0) != world.worldSizeX || array.GetLength(1) != world.worldSizeY) 
		{
			var tmp = new Transform[array.GetLength(0), array.GetLength(1)];
			for (int x=0; x<array.GetLength(0); x++)
			{
				for (int y=0; y<array.GetLength(1); y++)
				{
					tmp[x,y]=array[x,y];
				}
			}
			
			array = new Transform[world.worldSizeX, world.worldSizeY];
			
			for (int x=0; x<Mathf.Min(tmp.GetLength(0), array.GetLength(0)); x++)
			{
				for (int y=0; y<Mathf.Min(tmp.GetLength(1), array.GetLength(1)); y++)
				{
					array[x,y]=tmp[x,y];
				}
			}
		}
	}
	/// <summary>
	/// Does the same overlap-preserving resize for SpriteRenderer arrays.
	/// </summary>
	private void ModifySpriteRendererArrayLength(ref SpriteRenderer[,] array)
	{
		if (array.GetLength(0) != world.worldSizeX || array.GetLength(1) != world.worldSizeY) 
		{
			var tmp = new SpriteRenderer[array.GetLength(0), array.GetLength(1)];
			for (int x=0; x<array.GetLength(0); x++)
			{
				for (int y=0; y<array.GetLength(1); y++)
				{
					tmp[x,y]=array[x,y];
				}
			}
			
			array = new SpriteRenderer[world.worldSizeX, world.worldSizeY];
			
			for (int x=0; x<Mathf.Min(tmp.GetLength(0), array.GetLength(0)); x++)
			{
				for (int y=0; y<Mathf.Min(tmp.GetLength(1), array.GetLength(1)); y++)
				{
					array[x,y]=tmp[x,y];
				}
			}
		}
	}
	/// <summary>
	/// Does the same overlap-preserving resize for SpriteAnimation arrays.
	/// </summary>
	private void ModifySpriteAnimationArrayLength(ref SpriteAnimation[,] array)
	{
		if (array.GetLength(0) != world.worldSizeX || array.GetLength(1) != world.worldSizeY) 
		{
			var tmp = new SpriteAnimation[array.GetLength(0), array.GetLength(1)];
			for (int x=0; x<array.GetLength(0); x++)
			{
				for (int y=0; y<array.GetLength(1); y++)
				{
					tmp[x,y]=array[x,y];
				}
			}
			
			array = new SpriteAnimation[world.worldSizeX, world.worldSizeY];
			
			for (int x=0; x<Mathf.Min(tmp.GetLength(0), array.GetLength(0)); x++)
			{
				for (int y=0; y<Mathf.Min(tmp.GetLength(1), array.GetLength(1)); y++)
				{
					array[x,y]=tmp[x,y];
				}
			}
		}
	}
	/// <summary>
	/// Does the same overlap-preserving resize for AnimalAnimation arrays.
	/// </summary>
	private void ModifyAnimalAnimationArrayLength(ref AnimalAnimation[,] array)
	{
		if (array.GetLength(0) != world.worldSizeX || array.GetLength(1) != world.worldSizeY) 
		{
			var tmp = new AnimalAnimation[array.GetLength(0), array.GetLength(1)];
			for (int x=0; x<array.GetLength(0); x++)
			{
				for (int y=0; y<array.GetLength(1); y++)
				{
					tmp[x,y]=array[x,y];
				}
			}
			
			array = new AnimalAnimation[world.worldSizeX, world.worldSizeY];
			
			for (int x=0; x<Mathf.Min(tmp.GetLength(0), array.GetLength(0)); x++)
			{
				for (int y=0; y<Mathf.Min(tmp.GetLength(1), array.GetLength(1)); y++)
				{
					array[x,y]=tmp[x,y];
				}
			}
		}
	}
	/// <summary>
	/// Does the same overlap-preserving resize for SetSortingOrder arrays.
	/// </summary>
	private void ModifySetSortingOrderArrayLength(ref SetSortingOrder[,] array)
	{
		if (array.GetLength(0) != world.worldSizeX || array.GetLength(1) != world.worldSizeY) 
		{
			var tmp = new SetSortingOrder[array.GetLength(0), array.GetLength(1)];
			for (int x=0; x<array.GetLength(0); x++)
			{
				for (int y=0; y<array.GetLength(1); y++)
				{
					tmp[x,y]=array[x,y];
				}
			}
			
			array = new SetSortingOrder[world.worldSizeX, world.worldSizeY];
			
			for (int x=0; x<Mathf.Min(tmp.GetLength(0), array.GetLength(0)); x++)
			{
				for (int y=0; y<Mathf.Min(tmp.GetLength(1), array.GetLength(1)); y++)
				{
					array[x,y]=tmp[x,y];
				}
			}
		}
	}
	/// <summary>
	/// Does the same overlap-preserving resize for int arrays, so cells added by growing start at 0
	/// instead of null.
	/// </summary>
	private void ModifyIntArrayLength(ref int[,] array)
	{
		if (array.GetLength(0) != world.worldSizeX || array.GetLength(1) != world.worldSizeY) 
		{
			var tmp = new int[array.GetLength(0), array.GetLength(1)];
			for (int x=0; x<array.GetLength(0); x++)
			{
				for (int y=0; y<array.GetLength(1); y++)
				{
					tmp[x,y]=array[x,y];
				}
			}
			
			// After this point the old contents exist only in tmp, which is why the copy above is
			// made before reallocating.
			array = new int[world.worldSizeX, world.worldSizeY];

			for (int x=0; x<Mathf.Min(tmp.GetLength(0), array.GetLength(0)); x++)
			{
				for (int y=0; y<Mathf.Min(tmp.GetLength(1), array.GetLength(1)); y++)
				{
					array[x,y]=tmp[x,y];
				}
			}
		}
	}
	#endregion
	
	#region Music methods
	/// <summary>
	/// Stores the requested index in world.musicIndex, then chooses one of three branches that
	/// decide whether to call the audio manager and whether music-player blocks animate. In every
	/// branch the grid is scanned, so the cost grows with worldSizeX times worldSizeY.
	/// </summary>
	public void PlayMusic(int musicIndex)
	{
		// This is true only when the requested index differs from the stored one, and it is used
		// only by the last branch.
		bool shouldRestartMusic=false;

		if (world.musicIndex != musicIndex) 
		{
			shouldRestartMusic=true;
			world.musicIndex=musicIndex;
		}
		// For index 0, or an index that ConfigData maps to real index 0, the audio manager is
		// still called, but music-player blocks are animated only while this branch is not taken:
		// each one whose animation is on is deactivated.
		if (musicIndex == 0 || ConfigData.GetMusicRealIndex(musicIndex) == 0) 
		{	
			ControllerHelper.audioManager.PlayMusic(world.musicIndex);
			for (int x=0; x<world.worldSizeX; x++)
			{
				for (int y=0; y<world.worldSizeY; y++)
				{
					// Empty cells have null item data and are skipped before blockType is read.
					if (world.worldItemsData[x][y] != null && ConfigData.IsBlockMusicPlayer(world.worldItemsData[x][y].blockType) && world.worldItemsData[x][y].isAnimationOn)
					{
						DeactivateSpriteAnimation(new Vector2i(x, y));
					}
				}
			}	
		}
		else if (!ControllerHelper.audioManager.IsMusicPlaying() || (ControllerHelper.audioManager.IsMusicPlaying() && !ControllerHelper.audioManager.IsPlayingMusicSameAsWanted(musicIndex)))
		{
			// Reached when nothing is playing, or when the track playing is not the one wanted.
			// The track is started and each music-player block whose animation is off is
			// activated.
			ControllerHelper.audioManager.PlayMusic(world.musicIndex);
			for (int x=0; x<world.worldSizeX; x++)
			{
				for (int y=0; y<world.worldSizeY; y++)
				{
					if (world.worldItemsData[x][y] != null && ConfigData.IsBlockMusicPlayer(world.worldItemsData[x][y].blockType) && !world.worldItemsData[x][y].isAnimationOn)
					{
						ActivateSpriteAnimation(new Vector2i(x, y));
					}
				}
			}	
		}
		else 
		{
			// This branch runs only when the wanted track is already playing. The audio manager is
			// called again only in the two cases below; otherwise the running track is left alone.
			if (!shouldRestartMusic && ControllerHelper.audioManager.IsMusicPlaying() && ControllerHelper.audioManager.GetNormalMusicVolume() < -70f ) // it is playing but with volume 0 - because can not unload unused asset bundles
			{
				ControllerHelper.audioManager.PlayMusic(world.musicIndex);
			}
			else if (shouldRestartMusic)// do not start playing again when volume 0, because wanted to stop music at all - change level and play new music
			{
				ControllerHelper.audioManager.PlayMusic(world.musicIndex);
			}
			// Whether or not the track was restarted, the animations of music-player blocks are
			// switched on here, because music is playing.
			for (int x=0; x<world.worldSizeX; x++)
			{
				for (int y=0; y<world.worldSizeY; y++)
				{
					if (world.worldItemsData[x][y] != null && ConfigData.IsBlockMusicPlayer(world.worldItemsData[x][y].blockType) && !world.worldItemsData[x][y].isAnimationOn)
					{
						ActivateSpriteAnimation(new Vector2i(x, y));
					}
				}
			}	
		}
	}
	#endregion
	
	#region Set sprite methods
	/// <summary>
	/// Applies one block type's configuration to a cell's sprite renderer in this order: sorting
	/// layer and order, position, sprite, then exactly one of the two animation paths, and finally
	/// shadows. worldItemBase may be null, and in that case BlockDirection.None and
	/// useAnotherSprite false are used wherever item data would be read.
	/// </summary>
	private void SetSpriteHelper(Vector2i mapPoint, SpriteRenderer spriteRenderer, World.BlockType blockType, SpriteAnimation spriteAnimation, AnimalAnimation animalAnimation, WorldItemBase worldItemBase, bool useAlternativeSprite, Sprite sprite,
	                             SpriteRenderer shadowCenterRenderer, SpriteRenderer shadowRightRenderer, SpriteRenderer shadowBottomRenderer, SpriteRenderer shadowCornerRenderer, Sprite shadowCenterSprite, Sprite shadowRightSprite, Sprite shadowBottomSprite, Sprite shadowCornerSprite)
	{
		spriteRenderer.sortingLayerName=ConfigData.GetBlockSortingLayerName(blockType);
		// Sprites that contain alpha move from Front, Block or Props to the matching WithAlpha
		// layer. For example, Block becomes BlockWithAlpha. Any other layer name is kept as it is.
		if (ConfigData.GetSpriteContainsAlpha(blockType)) 
		{
			if (spriteRenderer.sortingLayerName == BlockSortingLayerType.Front.ToString())
			{
				spriteRenderer.sortingLayerName = BlockSortingLayerType.FrontWithAlpha.ToString();
			}
			else if (spriteRenderer.sortingLayerName == BlockSortingLayerType.Block.ToString())
			{
				spriteRenderer.sortingLayerName = BlockSortingLayerType.BlockWithAlpha.ToString();
			}
			else if (spriteRenderer.sortingLayerName == BlockSortingLayerType.Props.ToString())
			{
				spriteRenderer.sortingLayerName = BlockSortingLayerType.PropsWithAlpha.ToString();
			}
		}
		spriteRenderer.sortingOrder=ConfigData.GetBlockSortingOrderInLayer(blockType);
		
		// The local position is the map point converted to world space plus a per-type sprite
		// offset, and that offset depends on the block's direction.
		spriteRenderer.transform.localPosition=ConvertMapPointToWorldPoint(mapPoint)+(Vector3)ControllerHelper.genericStorage.GetBlockSpriteOffset(blockType, worldItemBase != null ? worldItemBase.blockDirection : BlockDirection.None);
		
		spriteRenderer.sprite = sprite;
		
		// Animal blocks take this path, so their sprite animation is stopped and the animal
		// animation follows the item's flag.
		if (ConfigData.GetShouldBlockUseAnimalAnimation(blockType))
		{
			if (worldItemBase != null)
			{
				// The flag is saved and restored around the deactivate call, so isAnimationOn
				// afterwards is what it was before, whatever the call did to it. The check below
				// relies on that value.
				var tmp = worldItemBase.isAnimationOn;
				DeactivateSpriteAnimation(spriteAnimation, blockType, useAlternativeSprite, worldItemBase != null ? worldItemBase.blockDirection : BlockDirection.None, mapPoint);
				worldItemBase.isAnimationOn = tmp;
			}

			if (worldItemBase != null && worldItemBase.isAnimationOn) 
			{
				// Only Chicken, Cow and Sheep can report a collectable state; any other animal
				// type stays false. Each cast assumes the item data's class matches blockType.
				var isCollectableStateOn=false;
				
				switch (blockType)
				{
				case World.BlockType.Chicken:
					if (((ChickenData)worldItemBase).isCollectableStateOn) 
					{
						isCollectableStateOn=true;
					}
					break;
				case World.BlockType.Cow:
					if (((CowData)worldItemBase).isCollectableStateOn) 
					{
						isCollectableStateOn=true;
					}
					break;
				case World.BlockType.Sheep:
					if (((SheepData)worldItemBase).isCollectableStateOn) 
					{
						isCollectableStateOn=true;
					}
					break;
				}

				// Both branches start the animal animation; a collectable animal is also jumped
				// straight to its full state.
				if (isCollectableStateOn)
				{
					ActivateAnimalAnimation(animalAnimation, blockType, mapPoint);
					animalAnimation.ActivateToFullState();
				}
				else
				{
					ActivateAnimalAnimation(animalAnimation, blockType, mapPoint);
				}
			}
			else 
			{
				// When there is no item data or its animation is off, the animal animation is
				// stopped.
				DeactivateAnimalAnimation(animalAnimation);
			}
		}
		else
		{
			// Blocks that are not animals never keep an animal animation.
			DeactivateAnimalAnimation(animalAnimation);
			var isSpriteAnimationActivated = false;
			if (ConfigData.ShouldBlockUseSpriteAnimation(blockType) || ConfigData.ShouldBlockUseEffectSpriteAnimation(blockType) || ConfigData.ShouldBlockUseLight(blockType))
			{
				// A cell with no item data uses the type's default from IsNewBlockAnimationOn,
				// while an existing item uses its own isAnimationOn flag.
				if (((worldItemBase == null && ConfigData.IsNewBlockAnimationOn(blockType)) || (worldItemBase != null && worldItemBase.isAnimationOn)))
				{
					ActivateSpriteAnimation(spriteAnimation, blockType, useAlternativeSprite, mapPoint);
					isSpriteAnimationActivated = true;
				}
			}
			// Every case not activated above is deactivated, including block types that use no
			// sprite, effect or light animation.
			if (!isSpriteAnimationActivated)
			{
				DeactivateSpriteAnimation(spriteAnimation, blockType, useAlternativeSprite, worldItemBase != null ? worldItemBase.blockDirection : BlockDirection.None, mapPoint);
			}
		}
		
		// Shadows are set here only for block types whose inventory item type is Block;
		// SetQuadHelper does not make this check.
		if (ConfigData.useShadows && ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.Block)
		{
			SetShadowHelper(blockType, worldItemBase != null ? worldItemBase.blockDirection : BlockDirection.None, worldItemBase != null ? worldItemBase.useAnotherSprite : false, 
			                shadowCenterRenderer, shadowRightRenderer, shadowBottomRenderer, shadowCornerRenderer, shadowCenterSprite, shadowRightSprite, shadowBottomSprite, shadowCornerSprite);
		}
	}
	
	/// <summary>
	/// Sets up a cell drawn as a quad. The sorting layer and order go through its SetSortingOrder
	/// component, the shared material is assigned, and the material is registered with the offset
	/// animator at the given speeds. Shadows follow when they are enabled.
	/// </summary>
	private void SetQuadHelper(Transform quadTransform, World.BlockType blockType, Material sharedMaterial, float animationSpeedX, float animationSpeedY, WorldItemBase worldItemBase, bool isAlternative,
	                           SpriteRenderer shadowCenterRenderer, SpriteRenderer shadowRightRenderer, SpriteRenderer shadowBottomRenderer, SpriteRenderer shadowCornerRenderer, Sprite shadowCenterSprite, Sprite shadowRightSprite, Sprite shadowBottomSprite, Sprite shadowCornerSprite)
	{
		// GetComponent is not null-checked, so the quad must carry both SetSortingOrder and a
		// Renderer.
		quadTransform.GetComponent<SetSortingOrder>().Set(ConfigData.GetBlockSortingLayerName(blockType), ConfigData.GetBlockSortingOrderInLayer(blockType));
		quadTransform.GetComponent<Renderer>().material = sharedMaterial;
		// Registration is keyed on the material together with isAlternative, so later calls with
		// the same pair pass no new speeds; a null material is never registered.
		if (sharedMaterial != null && !ControllerHelper.offsetAnimator.IsShareMaterialInList(sharedMaterial, isAlternative))
		{
			ControllerHelper.offsetAnimator.AddSharedMaterial(sharedMaterial, animationSpeedX, animationSpeedY, blockType, isAlternative);
		}	
		
		if (ConfigData.useShadows)
		{
			SetShadowHelper(blockType, worldItemBase != null ? worldItemBase.blockDirection : BlockDirection.None, worldItemBase != null ? worldItemBase.useAnotherSprite : false, 
			                shadowCenterRenderer, shadowRightRenderer, shadowBottomRenderer, shadowCornerRenderer, shadowCenterSprite, shadowRightSprite, shadowBottomSprite, shadowCornerSprite);
		}
	}
	#endregion

	#region Shadows methods
	/// <summary>
	/// Destroys the GameObjects of all four shadow renderers in every cell. The array entries are
	/// not cleared, but Destroy takes effect at the end of the frame, and after that a destroyed
	/// Unity object compares equal to null, so later null checks skip them. The arrays must span
	/// the whole world size, or indexing throws.
	/// </summary>
	public void DestroyShadows()
	{
		for (int x=0; x<world.worldSizeX; x++)
		{
			for (int y=0; y<world.worldSizeY; y++)
			{
				if (blockShadowCenterRenderers[x, y] != null)
				{
					Destroy(blockShadowCenterRenderers[x, y].gameObject);
				}
				if (blockShadowRightRenderers[x, y] != null)
				{
					Destroy(blockShadowRightRenderers[x, y].gameObject);
				}
				if (blockShadowCornerRenderers[x, y] != null)
				{
					Destroy(blockShadowCornerRenderers[x, y].gameObject);
				}
				if (blockShadowBottomRenderers[x, y] != null)
				{
					Destroy(blockShadowBottomRenderers[x, y].gameObject);
				}
			}
		}
	}
	/// <summary>
	/// For each of the centre, right, bottom and corner shadows, this asks genericStorage for the
	/// sprites matching the cell's block type, direction and alternative flag. If any sprite
	/// exists, it makes sure a child with the configured name exists under the cell's block
	/// transform; otherwise it removes that child. The children are looked up by name, so the four
	/// names must be distinct.
	/// </summary>
	private void InstantiateShadows(Vector2i mapPoint)
	{
		var tmpSprites = new Sprite[0];
		var tmpBool = false;

		// The cell's transform must exist, which SetShadowHelper checks before calling this
		// method. A null array or one whose entries are all null means no centre shadow; for
		// example, {null, sprite} counts as having one.
		tmpSprites = ControllerHelper.genericStorage.GetBlockShadowCenterSprites(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false);
		tmpBool = false;
		if (tmpSprites != null) 
		{
			for (int i=0; i<tmpSprites.Length; i++)
			{
				if (tmpSprites[i] != null) 
				{
					tmpBool=true;
					break;
				}
			}
		}
		if (tmpBool) 
		{
			// Find prevents a second child being created when the shadow already exists.
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowCenterName) == null) 
			{
				InstantiateCenterShadow(mapPoint);
			}
		} 
		else
		{
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowCenterName) != null) 
			{
				// DestroyImmediate removes the child at once, so the renderer null checks in
				// SetShadowHelper, which run right after this method in the same call, already see
				// it gone.
				DestroyImmediate(blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowCenterName).gameObject);
			}
		}

		// Same test for the right shadow, using its own sprite list and child name.
		tmpSprites = ControllerHelper.genericStorage.GetBlockShadowRightSprites(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false);
		tmpBool = false;
		if (tmpSprites != null) 
		{
			for (int i=0; i<tmpSprites.Length; i++)
			{
				if (tmpSprites[i] != null) 
				{
					tmpBool=true;
					break;
				}
			}
		}
		if (tmpBool) 
		{
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowRightName) == null) 
			{
				InstantiateRightShadow(mapPoint);
			}
		} else
		{
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowRightName) != null) 
			{
				DestroyImmediate(blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowRightName).gameObject);
			}
		}

		// Same test for the bottom shadow.
		tmpSprites = ControllerHelper.genericStorage.GetBlockShadowBottomSprites(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false);
		tmpBool = false;
		if (tmpSprites != null) 
		{
			for (int i=0; i<tmpSprites.Length; i++)
			{
				if (tmpSprites[i] != null) 
				{
					tmpBool=true;
					break;
				}
			}
		}
		if (tmpBool) 
		{
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowBottomName) == null) 
			{
				InstantiateBottomShadow(mapPoint);
			}
		} else
		{
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowBottomName) != null) 
			{
				DestroyImmediate(blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowBottomName).gameObject);
			}
		}

		// Same test for the corner shadow.
		tmpSprites = ControllerHelper.genericStorage.GetBlockShadowCornerSprites(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false);
		tmpBool = false;
		if (tmpSprites != null) 
		{
			for (int i=0; i<tmpSprites.Length; i++)
			{
				if (tmpSprites[i] != null) 
				{
					tmpBool=true;
					break;
				}
			}
		}
		if (tmpBool) 
		{
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowCornerName) == null) 
			{
				InstantiateCornerShadow(mapPoint);
			}
		} else
		{
			if (blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowCornerName) != null) 
			{
				DestroyImmediate(blockSpriteTransforms[mapPoint.x, mapPoint.y].Find(ConfigData.blockChildShadowCornerName).gameObject);
			}
		}
	}
	
	/// <summary>
	/// Clones shadowPrefab with the prefab's rotation, names it with the centre child name, parents
	/// it under the cell's block transform, and stores its SpriteRenderer in the array, replacing
	/// any earlier entry for that cell.
	/// </summary>
	private void InstantiateCenterShadow(Vector2i mapPoint)
	{
		var go = Instantiate(shadowPrefab, Vector3.zero, shadowPrefab.transform.rotation) as GameObject;
		go.transform.name = ConfigData.blockChildShadowCenterName;
		go.transform.SetParent(blockSpriteTransforms[mapPoint.x, mapPoint.y]);
		// SetParent keeps the world position by default, so the local position is reset afterwards
		// to sit on the block; SetShadowHelper applies the real offset later.
		go.transform.localPosition=Vector3.zero;
		
		blockShadowCenterRenderers[mapPoint.x, mapPoint.y] = go.GetComponent<SpriteRenderer>();
	}
	/// <summary>
	/// Creates and registers the right shadow child in the same way as the centre one.
	/// </summary>
	private void InstantiateRightShadow(Vector2i mapPoint)
	{
		var go = Instantiate(shadowPrefab, Vector3.zero, shadowPrefab.transform.rotation) as GameObject;
		go.transform.name = ConfigData.blockChildShadowRightName;
		go.transform.SetParent(blockSpriteTransforms[mapPoint.x, mapPoint.y]);
		go.transform.localPosition=Vector3.zero;
		
		blockShadowRightRenderers[mapPoint.x, mapPoint.y] = go.GetComponent<SpriteRenderer>();
	}
	/// <summary>
	/// Creates and registers the bottom shadow child in the same way as the centre one.
	/// </summary>
	private void InstantiateBottomShadow(Vector2i mapPoint)
	{
		var go = Instantiate(shadowPrefab, Vector3.zero, shadowPrefab.transform.rotation) as GameObject;
		go.transform.name = ConfigData.blockChildShadowBottomName;
		go.transform.SetParent(blockSpriteTransforms[mapPoint.x, mapPoint.y]);
		go.transform.localPosition=Vector3.zero;
		
		blockShadowBottomRenderers[mapPoint.x, mapPoint.y] = go.GetComponent<SpriteRenderer>();
	}
	/// <summary>
	/// Creates and registers the corner shadow child in the same way as the centre one.
	/// </summary>
	private void InstantiateCornerShadow(Vector2i mapPoint)
	{
		var go = Instantiate(shadowPrefab, Vector3.zero, shadowPrefab.transform.rotation) as GameObject;
		go.transform.name = ConfigData.blockChildShadowCornerName;
		go.transform.SetParent(blockSpriteTransforms[mapPoint.x, mapPoint.y]);
		go.transform.localPosition=Vector3.zero;
		
		blockShadowCornerRenderers[mapPoint.x, mapPoint.y] = go.GetComponent<SpriteRenderer>();
	}
	
	/// <summary>
	/// Does nothing for a cell without a block transform. Otherwise it first syncs which shadow
	/// children exist, then gives each existing shadow renderer the block type's shadow sorting
	/// layer and the sprite and local offset from genericStorage, both looked up with a final
	/// argument of 0.
	/// </summary>
	private void SetShadowHelper(Vector2i mapPoint)
	{
		if (blockSpriteTransforms[mapPoint.x, mapPoint.y] != null) 
		{
			InstantiateShadows(mapPoint);

			// One layer name is read per call and shared by all four shadow renderers.
			var sortingLayerName = ConfigData.GetBlockShadowSortingLayerName(world.GetBlockType(mapPoint));
			// This check also skips renderers whose objects InstantiateShadows has just destroyed,
			// because destroyed Unity objects compare equal to null.
			if (blockShadowCenterRenderers[mapPoint.x, mapPoint.y] != null)
			{
				blockShadowCenterRenderers[mapPoint.x, mapPoint.y].sortingLayerName = sortingLayerName;
				blockShadowCenterRenderers[mapPoint.x, mapPoint.y].sprite = ControllerHelper.genericStorage.GetBlockShadowCenterSprite(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0);
				blockShadowCenterRenderers[mapPoint.x, mapPoint.y].transform.localPosition = (Vector3)ControllerHelper.genericStorage.GetBlockShadowCenterOffset(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0);
			}
			if (blockShadowRightRenderers[mapPoint.x, mapPoint.y] != null)
			{
				blockShadowRightRenderers[mapPoint.x, mapPoint.y].sortingLayerName = sortingLayerName;
				blockShadowRightRenderers[mapPoint.x, mapPoint.y].sprite = ControllerHelper.genericStorage.GetBlockShadowRightSprite(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0);
				blockShadowRightRenderers[mapPoint.x, mapPoint.y].transform.localPosition = (Vector3)ControllerHelper.genericStorage.GetBlockShadowRightOffset(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0);
			}
			if (blockShadowBottomRenderers[mapPoint.x, mapPoint.y] != null)
			{
				blockShadowBottomRenderers[mapPoint.x, mapPoint.y].sortingLayerName = sortingLayerName;
				blockShadowBottomRenderers[mapPoint.x, mapPoint.y].sprite = ControllerHelper.genericStorage.GetBlockShadowBottomSprite(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0);
				blockShadowBottomRenderers[mapPoint.x, mapPoint.y].transform.localPosition = (Vector3)ControllerHelper.genericStorage.GetBlockShadowBottomOffset(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0);
			}
			if (blockShadowCornerRenderers[mapPoint.x, mapPoint.y] != null)
			{
				blockShadowCornerRenderers[mapPoint.x, mapPoint.y].sortingLayerName = sortingLayerName;
				blockShadowCornerRenderers[mapPoint.x, mapPoint.y].sprite = ControllerHelper.genericStorage.GetBlockShadowCornerSprite(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0);
				blockShadowCornerRenderers[mapPoint.x, mapPoint.y].transform.localPosition = (Vector3)ControllerHelper.genericStorage.GetBlockShadowCornerOffset(world.GetBlockType(mapPoint), world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None, world.worldItemsData[mapPoint.x][mapPoint.y] != null ? world.worldItemsData[mapPoint.x][mapPoint.y].useAnotherSprite : false, 0);
			}
		}
	}
	#endregion
	#endregion
}
