/*
 * Keeps two fixed rings of twenty prebuilt objects, one for blocks and one for trees, that stand
 * in at a map point after a delay. Start must run before any Show call, because it builds both
 * arrays. Each Show call takes the next slot in turn, sets it up for the block type and starts a
 * coroutine that reveals it after timeToWait, but only if the slot's shouldActivate flag is still
 * set. The matching Hide call clears that flag and deactivates the slot after a zero-second wait,
 * using the slot index that Show returned as the handle.
 */
using UnityEngine;
using System.Collections;

public class WaitingBlockController : MonoBehaviour 
{
	public GameObject blockPrefab;
	private WaitingBlock[] waitingBlocks;
	/// <summary>
	/// Starts at -1 so that the pre-increment in the first ShowWaitingBlock call lands on slot 0.
	/// </summary>
	private int blockIndex = -1;
	private const int maxBlockGameObjectAmount = 20;

	public GameObject treePrefab;
	private WaitingTree[] waitingTrees;
	private int treeIndex = -1;
	private const int maxTreeGameObjectAmount = 20;

	/// <summary>
	/// The top buffer is shared by all one-way blocks and is rewritten on each show before it is
	/// assigned to a collider.
	/// </summary>
	private Vector2[] edgeColliderVerticiesTop, edgeColliderVerticiesBottom;
	/// <summary>
	/// Starts as half a tile and one full tile. The offset is recomputed for every solid block,
	/// while the size stays one tile.
	/// </summary>
	private Vector2 boxColliderOffset = new Vector3(ConfigData.tileSizeX * 0.5f, ConfigData.tileSizeY * 0.5f), boxColliderSize = new Vector3(ConfigData.tileSizeX, ConfigData.tileSizeY);

	/// <summary>
	/// These are structs, so the code changes fields through waitingBlocks[i] directly. Changing a
	/// local copy would leave the pooled entry unchanged.
	/// </summary>
	struct WaitingBlock
	{
		public bool shouldActivate;
		public GameObject myGameObject;
		public GameObject wrapperGameObject;
		public SpriteRenderer spriteSpriteRenderer;
		public SpriteRenderer effectSpriteRenderer;
		public BoxCollider2D boxCollider2D;
		public EdgeCollider2D edgeCollider2D;
		public BasicTypes.Vector2i mapPoint;
	}

	struct WaitingTree
	{
		public bool shouldActivate;
		public GameObject myGameObject;
		public SpriteRenderer topSpriteSpriteRenderer;
		public SpriteRenderer bottomSpriteSpriteRenderer;
		public BasicTypes.Vector2i mapPoint;
	}

	/// <summary>
	/// Creates every pooled object once, hidden, so that Show calls only reconfigure existing
	/// objects and never instantiate new ones.
	/// </summary>
	private void Start()
	{
		edgeColliderVerticiesTop = new Vector2[2];
		// These are placeholder vertices that ShowWaitingBlock overwrites for each one-way block.
		edgeColliderVerticiesTop[0] = new Vector2(-0.16f, 0.32f);
		edgeColliderVerticiesTop[1] = new Vector2(0.16f, 0.32f);

		waitingBlocks = new WaitingBlock[maxBlockGameObjectAmount];
		for (int i = 0;i < waitingBlocks.Length;i++) 
		{
			GameObject _newBlockGameObject = Instantiate(blockPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			_newBlockGameObject.transform.SetParent(ControllerHelper.waitingBLockController.transform);

			WaitingBlock _waitingBlock = new WaitingBlock();
			_waitingBlock.shouldActivate = false;
			_waitingBlock.myGameObject = _newBlockGameObject;
			Transform _wrapper = _newBlockGameObject.transform.Find(ConfigData.playerWrapper);
			_waitingBlock.wrapperGameObject = _wrapper.gameObject;
			_waitingBlock.spriteSpriteRenderer = _wrapper.Find(ConfigData.blockChildSpriteName).GetComponent<SpriteRenderer>();
			_waitingBlock.effectSpriteRenderer = _wrapper.Find(ConfigData.blockChildEffectName).GetComponent<SpriteRenderer>();
			_waitingBlock.boxCollider2D = _newBlockGameObject.GetComponent<BoxCollider2D>();
			_waitingBlock.edgeCollider2D = _newBlockGameObject.GetComponent<EdgeCollider2D>();
			// (-1, -1) marks a slot that has not yet been placed on the map.
			_waitingBlock.mapPoint = new BasicTypes.Vector2i(-1, -1);

			waitingBlocks[i] = _waitingBlock;
			waitingBlocks[i].myGameObject.SetActive(false);
			waitingBlocks[i].wrapperGameObject.SetActive(false);
		}

		waitingTrees = new WaitingTree[maxTreeGameObjectAmount];
		for (int i = 0;i < waitingTrees.Length;i++) 
		{
			GameObject _newTreeGameObject = Instantiate(treePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			_newTreeGameObject.transform.SetParent(ControllerHelper.waitingBLockController.transform);

			WaitingTree _rubblesContainer = new WaitingTree();
			_rubblesContainer.shouldActivate = false;
			_rubblesContainer.myGameObject = _newTreeGameObject;
			Transform _myTransform = _newTreeGameObject.transform;
			_rubblesContainer.topSpriteSpriteRenderer = _myTransform.Find(ConfigData.treeChildSpriteTopName).GetComponent<SpriteRenderer>();
			_rubblesContainer.bottomSpriteSpriteRenderer = _myTransform.Find(ConfigData.treeChildSpriteBotName).GetComponent<SpriteRenderer>();
			_rubblesContainer.mapPoint = new BasicTypes.Vector2i(-1, -1);

			waitingTrees[i] = _rubblesContainer;
			waitingTrees[i].myGameObject.SetActive(false);
		}
	}
	
	public int ShowWaitingBlock(World.BlockType blockType, BasicTypes.Vector2i mapPoint, float timeToWait)
	{
		// Wraps round-robin: after slot 19 the next call reuses slot 0, even if that slot is still
		// shown, so a handle from 20 calls earlier now refers to the newer block.
		blockIndex++;
		if (blockIndex >= maxBlockGameObjectAmount)
		{
			blockIndex = 0;
		}

		// The delayed reveal coroutine checks this flag, and a Hide call before the delay ends
		// clears it.
		waitingBlocks[blockIndex].shouldActivate = true;

		//	SortingLayer
		waitingBlocks[blockIndex].spriteSpriteRenderer.sortingLayerName = ConfigData.GetBlockSortingLayerName(blockType);
		// Alpha sprites move from Front, Block or Props to the matching WithAlpha layer, compared
		// by enum name. Any other layer is left unchanged.
		if (ConfigData.GetSpriteContainsAlpha(blockType))
		{
			if (waitingBlocks[blockIndex].spriteSpriteRenderer.sortingLayerName == BlockSortingLayerType.Front.ToString())
			{
				waitingBlocks[blockIndex].spriteSpriteRenderer.sortingLayerName = BlockSortingLayerType.FrontWithAlpha.ToString();
			}
			else if (waitingBlocks[blockIndex].spriteSpriteRenderer.sortingLayerName == BlockSortingLayerType.Block.ToString())
			{
				waitingBlocks[blockIndex].spriteSpriteRenderer.sortingLayerName = BlockSortingLayerType.BlockWithAlpha.ToString();
			}
			else if (waitingBlocks[blockIndex].spriteSpriteRenderer.sortingLayerName == BlockSortingLayerType.Props.ToString())
			{
				waitingBlocks[blockIndex].spriteSpriteRenderer.sortingLayerName = BlockSortingLayerType.PropsWithAlpha.ToString();
			}
		}

		//	SortingOrder 
		if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.BlockBackground)
		{
			waitingBlocks[blockIndex].spriteSpriteRenderer.sortingOrder = ConfigData.GetBlockSortingOrderInLayer(blockType) + 10;
		}
		else
		{
			waitingBlocks[blockIndex].spriteSpriteRenderer.sortingOrder = ConfigData.GetBlockSortingOrderInLayer(blockType);
		}

		//	position
		waitingBlocks[blockIndex].spriteSpriteRenderer.transform.localPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint) + (Vector3)ControllerHelper.genericStorage.GetBlockSpriteOffset(blockType, ConfigData.GetBlockDirection(blockType));

		//	sprite
		if (blockType == World.BlockType.Dice)
		{
			waitingBlocks[blockIndex].spriteSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockSprite(blockType, ConfigData.GetBlockDirection(blockType), 2);
		}
		else if (ConfigData.IsBlockLock(blockType))
		{
			waitingBlocks[blockIndex].spriteSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockAnotherStateSprite(blockType, ConfigData.GetBlockDirection(blockType), 0);
		}
		else
		{
			waitingBlocks[blockIndex].spriteSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockSprite(blockType, ConfigData.GetBlockDirection(blockType), 0);
		}

		//	IsNewBlock
		if (ConfigData.IsNewBlockAnimationOn(blockType))
		{
			// The effect child follows the sprite's position and sorting layer, which were set
			// above, so this block must come after them.
			waitingBlocks[blockIndex].effectSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockEffectSprite(blockType, 0);
			waitingBlocks[blockIndex].effectSpriteRenderer.transform.localPosition = waitingBlocks[blockIndex].spriteSpriteRenderer.transform.localPosition + (Vector3)ControllerHelper.genericStorage.GetBlockEffectOffset(blockType, ConfigData.GetBlockDirection(blockType));
			waitingBlocks[blockIndex].effectSpriteRenderer.sortingLayerName = waitingBlocks[blockIndex].spriteSpriteRenderer.sortingLayerName;
			waitingBlocks[blockIndex].effectSpriteRenderer.gameObject.SetActive(true);
		}
		else
		{
			waitingBlocks[blockIndex].effectSpriteRenderer.sprite = null;
			waitingBlocks[blockIndex].effectSpriteRenderer.gameObject.SetActive(false);
		}

		// Background, water, collider-less and door blocks get no collision: both colliders are
		// disabled and the layer is not touched.
		if (ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.BlockBackground || ConfigData.GetBlockTypeInventoryItemType(blockType) == PlayerData.InventoryItemType.BlockWater || !ConfigData.DoesBlockHaveCollider(blockType) || ConfigData.IsAnyDoor(blockType))
		{
			if (waitingBlocks[blockIndex].boxCollider2D != null)
			{
				waitingBlocks[blockIndex].boxCollider2D.enabled = false;
			}
			if (waitingBlocks[blockIndex].edgeCollider2D != null)
			{
				waitingBlocks[blockIndex].edgeCollider2D.enabled = false;
			}
		}
		else
		{
			if (ConfigData.IsBlockColliderOneWay(blockType))
			{
				waitingBlocks[blockIndex].myGameObject.layer = LayerMask.NameToLayer("BlockOneWay");

				if (waitingBlocks[blockIndex].boxCollider2D != null)
				{
					waitingBlocks[blockIndex].boxCollider2D.enabled = false;
				}
				if (waitingBlocks[blockIndex].edgeCollider2D != null)
				{
					waitingBlocks[blockIndex].edgeCollider2D.enabled = true;
				}
				Vector3 _mapPointPoint = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint);
				// The edge spans 0.32 centred on the tile. For example, with the map point at
				// world x 3.2 and the object at x 0, the x range runs from 3.04 to 3.36.
				edgeColliderVerticiesTop[0].x = Mathf.Abs(_mapPointPoint.x - waitingBlocks[blockIndex].myGameObject.transform.position.x) - 0.16f;
				// The map y terms cancel, leaving the sprite's world y plus its rect top scaled by
				// 0.01. For example, a yMax of 32 lifts the edge by 0.32.
				edgeColliderVerticiesTop[0].y = _mapPointPoint.y + (waitingBlocks[blockIndex].spriteSpriteRenderer.transform.position.y - _mapPointPoint.y) + waitingBlocks[blockIndex].spriteSpriteRenderer.sprite.rect.yMax * 0.01f;
				edgeColliderVerticiesTop[1].x = edgeColliderVerticiesTop[0].x + 0.32f;
				edgeColliderVerticiesTop[1].y = edgeColliderVerticiesTop[0].y;
				waitingBlocks[blockIndex].edgeCollider2D.points = edgeColliderVerticiesTop;
			}
			else
			{
				waitingBlocks[blockIndex].myGameObject.layer = LayerMask.NameToLayer("Block");

				if (waitingBlocks[blockIndex].boxCollider2D != null)
				{
					waitingBlocks[blockIndex].boxCollider2D.enabled = true;
				}
				if (waitingBlocks[blockIndex].edgeCollider2D != null)
				{
					waitingBlocks[blockIndex].edgeCollider2D.enabled = false;
				}
				Vector3 _mapPointPoint = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint);
				// The collider is offset by the object's distance to the map point, so it covers
				// the tile while the object itself stays put.
				boxColliderOffset.x = Mathf.Abs(_mapPointPoint.x - waitingBlocks[blockIndex].myGameObject.transform.position.x);
				boxColliderOffset.y = Mathf.Abs(_mapPointPoint.y - waitingBlocks[blockIndex].myGameObject.transform.position.y);
				waitingBlocks[blockIndex].boxCollider2D.offset = boxColliderOffset;
				waitingBlocks[blockIndex].boxCollider2D.size = boxColliderSize;
			}
		}

		waitingBlocks[blockIndex].mapPoint = mapPoint;
		// The root becomes active now, so the colliders act at once. The wrapper holding the
		// visuals stays hidden until the delay ends.
		waitingBlocks[blockIndex].myGameObject.SetActive(true);
		waitingBlocks[blockIndex].wrapperGameObject.SetActive(false);
		StartCoroutine(WaitToShowWaitingBlock(blockIndex, timeToWait));
		return blockIndex;
	}
	
	/// <summary>
	/// If the slot was hidden, or reused and hidden, before timeToWait ends, the flag is false and
	/// nothing appears.
	/// </summary>
	private IEnumerator WaitToShowWaitingBlock(int myBlockIndex, float timeToWait)
	{
		yield return new WaitForSeconds(timeToWait);
		if (waitingBlocks[myBlockIndex].shouldActivate)
		{
			waitingBlocks[myBlockIndex].wrapperGameObject.SetActive(true);
		}
	}
	
	public void HideWaitingBlock(int index)
	{
		StartCoroutine(WaitToHideWaitingBlock(index));
	}
	
	/// <summary>
	/// The index is range-checked, so -1 or any value of 20 and above is ignored.
	/// </summary>
	private IEnumerator WaitToHideWaitingBlock(int index)
	{
		yield return new WaitForSeconds(0);
		if (waitingBlocks != null)
		{
			if (index >= 0 && index < waitingBlocks.Length && waitingBlocks != null)
			{
				waitingBlocks[index].shouldActivate = false;
				waitingBlocks[index].myGameObject.SetActive(false);
				waitingBlocks[index].wrapperGameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Uses the same round-robin slot scheme as the block pool, with its own counter.
	/// </summary>
	public int ShowWaitingTree(World.BlockType blockType, BasicTypes.Vector2i mapPoint, float timeToWait)
	{
		treeIndex++;
		if (treeIndex >= maxTreeGameObjectAmount)
		{
			treeIndex = 0;
		}
		
		waitingTrees[treeIndex].shouldActivate = true;
		waitingTrees[treeIndex].topSpriteSpriteRenderer.sprite = ControllerHelper.genericStorage.GetTreeTop(blockType, 0);
		waitingTrees[treeIndex].topSpriteSpriteRenderer.transform.localPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint) + (Vector3)ControllerHelper.genericStorage.GetTreeTopOffset(blockType, 0);
		var _treeColoring = waitingTrees[treeIndex].myGameObject.GetComponent<TreeColoring>();
		// Fills the tree's TreeColoring hue, saturation and lightness by reference, then ChangeHSL
		// applies them.
		ConfigData.GetTreeHSLViaRef(blockType, ref _treeColoring.hue, ref _treeColoring.saturation, ref _treeColoring.lightness);
		_treeColoring.ChangeHSL();

		// When a tree type has no bottom sprite, its renderer is disabled so that a sprite left
		// from the slot's previous use is not drawn.
		if (ControllerHelper.genericStorage.GetTreeBot(blockType, 0) != null)
		{
			waitingTrees[treeIndex].bottomSpriteSpriteRenderer.enabled = true;
			waitingTrees[treeIndex].bottomSpriteSpriteRenderer.sprite = ControllerHelper.genericStorage.GetTreeBot(blockType, 0);
			waitingTrees[treeIndex].bottomSpriteSpriteRenderer.transform.localPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint) + (Vector3)ControllerHelper.genericStorage.GetTreeBotOffset(blockType, 0);
		}
		else
		{
			waitingTrees[treeIndex].bottomSpriteSpriteRenderer.enabled = false;
		}

		waitingTrees[treeIndex].mapPoint = mapPoint;
		// Unlike blocks, the whole tree stays inactive until the delay ends, and trees have no
		// collider setup.
		waitingTrees[treeIndex].myGameObject.SetActive(false);
		StartCoroutine(WaitToShowWaitingTree(treeIndex, timeToWait));
		return treeIndex;
	}
	
	private IEnumerator WaitToShowWaitingTree(int myTreeIndex, float timeToWait)
	{
		yield return new WaitForSeconds(timeToWait);
		if (waitingTrees[myTreeIndex].shouldActivate)
		{
			waitingTrees[myTreeIndex].myGameObject.SetActive(true);
		}
	}
	
	public void HideWaitingTree(int index)
	{
		StartCoroutine(WaitToHideWaitingTree(index));
	}
	
	/// <summary>
	/// After a zero-second wait it clears the flag and deactivates the tree. Out-of-range indices
	/// are ignored.
	/// </summary>
	private IEnumerator WaitToHideWaitingTree(int index)
	{
		yield return new WaitForSeconds(0);
		if (waitingTrees != null)
		{
			if (index >= 0 && index < waitingTrees.Length && waitingTrees != null)
			{
				waitingTrees[index].shouldActivate = false;
				waitingTrees[index].myGameObject.SetActive(false);
			}
		}
	}
}
