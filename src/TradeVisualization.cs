/*
 * Shows a trade between two players as item icons that float from each player toward the other
 * along a curved path and start an end animation on arrival. ActivateTradeVisualization resolves
 * both player objects, sets up one wrapper per traded item and hides the unused ones, then marks
 * the component active. Update drives each wrapper through fade-in, a random start delay and a
 * homing move until it is close to its target. The whole object deactivates once no wrapper is
 * active or either player object is gone. Wrapper state lives in struct arrays, so helpers take
 * elements by ref to write it back.
 */
using System;

using UnityEngine;

public class TradeVisualization : MonoBehaviour {
	
	private GameObject myGameObject;
	/// <summary>
	/// Guards MyStart, because ActivateTradeVisualization can run before Start and both call it.
	/// </summary>
	private bool isStarted=false;
	
	/// <summary>
	/// Scales the sorting order shift (10 * myIndex) so several instances draw at different depths.
	/// </summary>
	public int myIndex=0;
	private bool isActive=false;
	
	public GameObject[] player1Wrapper1GameObjects; // use in editor
	public GameObject[] player2Wrapper1GameObjects; // use in editor
	public TradeVisualizationEndAnimator[] player1TradeVisualizationEndAnimator; // use in editor
	public TradeVisualizationEndAnimator[] player2TradeVisualizationEndAnimator; // use in editor
	
	/// <summary>
	/// Base local position of the block sprite; the centering in SetSprite adds 0.01 units per
	/// pixel to it.
	/// </summary>
	private Vector3 blockSpriteOffset=new Vector3(-0.16f,-0.16f,0f);
	private Vector3 wrapperStartOffsetFromPlayer = new Vector3(0f,0.4f,0f);
	private Vector3 wrapperEndOffsetFromPlayer = new Vector3(0f,0.1f,0f);
	private Vector3 wrapperOffsetFromOffset = new Vector3(0.05f,0.05f,0f);
	
	
	// work variables
	private TradeVisualizationWrapper[] player1Wrappers;
	private TradeVisualizationWrapper[] player2Wrappers;
	private GameObject player1GameObject;
	private GameObject player2GameObject;
	private Vector3 distanceHelper;
	private float startPointRandomX = 0.02f;
	private float startPointRandomY = 0.02f;
	/// <summary>
	/// tweenSpeed is a distance moved per frame, starting at 0.02 and growing by 0.1 per second up
	/// to 0.1.
	/// </summary>
	private float tweenStartSpeed = 0.02f;
	private float tweenEndSpeed=0.1f;
	private float tweenSpeedChange=0.1f;
	/// <summary>
	/// A squared distance of 0.02 means the wrapper stops within about 0.14 units of its target.
	/// </summary>
	private float deactivateWrapperWhenSqrMagnitudeIs = 0.02f;
	private float minDelayToStart = 0.25f;
	private float maxDelayToStart = 0.5f;
	/// <summary>
	/// At 50 per second the fade-in finishes in about 0.02 s.
	/// </summary>
	private float fadeInSpeed = 50f;
	private Color tempColor;
	/// <summary>
	/// curveLerp grows by 2 per second, so the curve target reaches the player's position after
	/// about 0.5 s.
	/// </summary>
	private float curveLerpFactor=2;
	
	private float curveMiddlePointNormal=0.5f;
	private float curveDistanceFactorNormal=0.5f;
	
	/// <summary>
	/// Used when the players are within 0.3 units: the control point lies 1.5 times past the target
	/// with a smaller side offset, so the icon overshoots and swings back.
	/// </summary>
	private float curveMiddlePointNear=1.5f;
	private float curveDistanceFactorNear=0.15f;
	
	/// <summary>
	/// Recomputed on every Update; any still-active wrapper clears it.
	/// </summary>
	private bool shouldDeactivate;
	
	private void Start() {
		if(!isStarted) {
			MyStart();
		}
	}
	
	private void MyStart() {
		myGameObject=gameObject;
		
		player1Wrappers = new TradeVisualizationWrapper[player1Wrapper1GameObjects.Length];
		FillWrapperData(player1Wrapper1GameObjects, player1Wrappers, player1TradeVisualizationEndAnimator);
		player2Wrappers = new TradeVisualizationWrapper[player2Wrapper1GameObjects.Length];
		FillWrapperData(player2Wrapper1GameObjects, player2Wrappers, player2TradeVisualizationEndAnimator);
		
		isStarted=true;
	}
		
	private void Update() {
		if(isActive) {
			// Unity's null check also catches destroyed player objects, ending the visualization.
			if(player1GameObject==null || player2GameObject==null) {
				isActive=false;
				myGameObject.SetActive(false);
				return;
			}
			
			shouldDeactivate=true;
			
			for(int i=0;i<player1Wrappers.Length;i++) {
				UpdateHelper(ref player1Wrappers[i]);
				if(player1Wrappers[i].isActive) {
					shouldDeactivate=false; // do Not deactivate when at least one wrapper is active
				}
			}
			for(int i=0;i<player2Wrappers.Length;i++) {
				UpdateHelper(ref player2Wrappers[i]);
				if(player2Wrappers[i].isActive) {
					shouldDeactivate=false; // do Not deactivate when at least one wrapper is active
				}
			}
			
			if(shouldDeactivate) {
				isActive=false;
				myGameObject.SetActive(false);
			}
		}
	}
	
	private void UpdateHelper(ref TradeVisualizationWrapper wrapperData) {
		// Wrappers hidden by DeactivateWrapper also have isActive false from Reset, so both checks
		// skip them.
		if(wrapperData.wrapperGameObject.activeSelf && wrapperData.isActive) {
			
			// fade in
			if(wrapperData.fadeInLerp<1f) {
				tempColor = wrapperData.seedSpriteRenderer.color;
				tempColor.a = Mathf.Lerp(0f, 1f, wrapperData.fadeInLerp);
				wrapperData.seedSpriteRenderer.color  = tempColor;
				
				tempColor = wrapperData.blockSpriteRenderer.color;
				tempColor.a = Mathf.Lerp(0f, 1f, wrapperData.fadeInLerp);
				wrapperData.blockSpriteRenderer.color  = tempColor;
				
				wrapperData.fadeInLerp+=Time.deltaTime*fadeInSpeed;
				// Once fadeInLerp passes 1 this block no longer runs, so alpha is written here
				// again and Mathf.Lerp clamps it to exactly 1.
				if(wrapperData.fadeInLerp>=1f) {
					tempColor = wrapperData.seedSpriteRenderer.color;
					tempColor.a = Mathf.Lerp(0f, 1f, wrapperData.fadeInLerp);
					wrapperData.seedSpriteRenderer.color  = tempColor;
					
					tempColor = wrapperData.blockSpriteRenderer.color;
					tempColor.a = Mathf.Lerp(0f, 1f, wrapperData.fadeInLerp);
					wrapperData.blockSpriteRenderer.color  = tempColor;
				}
			}
			
			if(wrapperData.delayTimeCounter < wrapperData.delayToStart) {
				wrapperData.delayTimeCounter+=Time.deltaTime;
			} else {
				// The direction is taken toward targetPosition plus the end offset; targetPosition
				// starts at the curve control point and is pulled toward the target player's
				// current position, so the path bends first and then homes onto a moving player.
				distanceHelper = wrapperData.targetPosition+wrapperEndOffsetFromPlayer - wrapperData.wrapperTransform.position;
				// The step length is tweenSpeed per frame, not scaled by deltaTime.
				wrapperData.wrapperTransform.Translate(distanceHelper.normalized * wrapperData.tweenSpeed);
				wrapperData.targetPosition = Vector3.Lerp(wrapperData.targetPosition,wrapperData.targetPlayerTransform.position,wrapperData.curveLerp);
				wrapperData.curveLerp+=Time.deltaTime*curveLerpFactor;
				// distanceHelper was measured before the move, so this checks the distance from
				// the previous position.
				if(distanceHelper.sqrMagnitude <= deactivateWrapperWhenSqrMagnitudeIs) {
					wrapperData.isActive=false;
					wrapperData.wrapperGameObject.SetActive(false);
					wrapperData.tradeVisualizationEndAnimator.StartAnimation(wrapperData.wrapperTransform.position);
				}
				wrapperData.tweenSpeed += Time.deltaTime*tweenSpeedChange;
				if(wrapperData.tweenSpeed>tweenEndSpeed) {
					wrapperData.tweenSpeed=tweenEndSpeed;
				}
			}
		}
	}
	
	private void FillWrapperData(GameObject[] wrapperArray, TradeVisualizationWrapper[] wrapperData, TradeVisualizationEndAnimator[] tradeVisualizationEndAnimators) {
		// Block order drops by 10*myIndex and seed order goes another 10*myIndex below it: with
		// myIndex 2 and a block order of 5, block becomes -15 and seed -35.
		int sortingOrderNumber = 10*myIndex;
		for(int i=0;i<wrapperArray.Length;i++) {
			wrapperData[i] = new TradeVisualizationWrapper();
			wrapperData[i].wrapperGameObject = wrapperArray[i];
			wrapperData[i].wrapperTransform = wrapperData[i].wrapperGameObject.transform;
			// Each wrapper needs children named BlockSprite and SeedSprite, and the animator array
			// must be at least as long as wrapperArray.
			wrapperData[i].blockGameObject = wrapperData[i].wrapperGameObject.transform.Find("BlockSprite").gameObject;
			wrapperData[i].seedGameObject = wrapperData[i].wrapperGameObject.transform.Find("SeedSprite").gameObject;
			wrapperData[i].blockSpriteRenderer = wrapperData[i].blockGameObject.GetComponent<SpriteRenderer>();
			wrapperData[i].seedSpriteRenderer = wrapperData[i].seedGameObject.GetComponent<SpriteRenderer>();
			wrapperData[i].blockSpriteRenderer.sortingOrder-=sortingOrderNumber;
			wrapperData[i].seedSpriteRenderer.sortingOrder = wrapperData[i].blockSpriteRenderer.sortingOrder-sortingOrderNumber;
			wrapperData[i].tradeVisualizationEndAnimator = tradeVisualizationEndAnimators[i];
		}
		// Detaches the effects child to the scene root so it is not hidden or moved with this
		// object; on the second call Find returns null because it is already detached.
		if(myGameObject.transform.Find("TradeVisualizationEffects")!=null) {
			myGameObject.transform.Find("TradeVisualizationEffects").transform.SetParent(null);
		}
	}
	
	public void ActivateTradeVisualization(string player1ID, string player2ID, PlayerData.InventoryKey[] player1Items, PlayerData.InventoryKey[] player2Items) {
		if(!isStarted) {
			MyStart();
		}
		// Clears the previous run, including the end animators, before new wrappers are set up.
		Reset();
		if(!myGameObject.activeSelf) {
			myGameObject.SetActive(true);
		}
		
		// The local player's object comes from the world controller and others from
		// NetworkPlayers; a missing one makes SetSprite hide everything.
		if(StaticPlayer.playerData.playerId.Equals(player1ID)) {
			player1GameObject=ControllerHelper.worldController.player.gameObject;
		} else {
			player1GameObject=NetworkPlayers.GetOtherPlayerGameObject(player1ID);
		}
		
		if(StaticPlayer.playerData.playerId.Equals(player2ID)) {
			player2GameObject=ControllerHelper.worldController.player.gameObject;
		} else {
			player2GameObject=NetworkPlayers.GetOtherPlayerGameObject(player2ID);
		}
		
		// Item i uses wrapper i; items beyond the wrapper count are not shown, and with 4 wrappers
		// and 2 items, wrappers 2 and 3 are hidden.
		for(int i=0;i<player1Wrappers.Length;i++) {
			if(player1Items.Length>i) {
				SetPlayer1Sprite(i, player1Items[i]);
			} else {
				DeactivateWrapper(player1Wrappers[i]);
			}
		}
		
		for(int i=0;i<player2Wrappers.Length;i++) {
			if(player2Items.Length>i) {
				SetPlayer2Sprite(i, player2Items[i]);
			} else {
				DeactivateWrapper(player2Wrappers[i]);
			}
		}
		
		isActive=true;
	}
	
	private void Reset() {
		for(int i=0;i<player1Wrappers.Length;i++) {
			player1Wrappers[i].wrapperGameObject.SetActive(false);
			player1Wrappers[i].isActive=false;
			player1Wrappers[i].tradeVisualizationEndAnimator.Reset();
		}
		
		for(int i=0;i<player2Wrappers.Length;i++) {
			player2Wrappers[i].wrapperGameObject.SetActive(false);
			player2Wrappers[i].isActive=false;
			player2Wrappers[i].tradeVisualizationEndAnimator.Reset();
		}
	}
	
	private void SetPlayer1Sprite(int index, PlayerData.InventoryKey inventoryKey) {
		if(index>=0 && player1Wrappers.Length>index) {
			// Player 1's items fly from player 1 to player 2; SetPlayer2Sprite swaps the pair.
			SetSprite(ref player1Wrappers[index], inventoryKey, player1GameObject, player2GameObject, index);
		}
	}
	
	private void SetPlayer2Sprite(int index, PlayerData.InventoryKey inventoryKey) {
		if(index>=0 && player2Wrappers.Length>index) {
			SetSprite(ref player2Wrappers[index], inventoryKey, player2GameObject, player1GameObject, index);
		}
	}
	
	/// <summary>
	/// The struct is passed by value, which works only because the GameObject inside is a
	/// reference.
	/// </summary>
	private void DeactivateWrapper(TradeVisualizationWrapper wrapperData) {
		wrapperData.wrapperGameObject.SetActive(false);
	}
	
	private void SetSprite(ref TradeVisualizationWrapper wrapperData, PlayerData.InventoryKey inventoryKey, GameObject myPlayerGameObject, GameObject targetPlayerGameObject, int index) {
		// If either player object is missing, the whole visualization is turned off.
		if(myPlayerGameObject!=null && targetPlayerGameObject!=null) {
			wrapperData.wrapperGameObject.SetActive(true);
			if(inventoryKey.itemType == PlayerData.InventoryItemType.Seed) {
				wrapperData.blockGameObject.SetActive(false);
				wrapperData.seedGameObject.SetActive(true);
				wrapperData.seedSpriteRenderer.sprite = ControllerHelper.genericStorage.GetSeedSprite(inventoryKey.blockType);
				// set seed hsl
				int hue=0, saturation=0, lightness=0;
				ConfigData.GetSeedHSLViaRef(inventoryKey.blockType, ref hue, ref saturation, ref lightness);
				wrapperData.seedSpriteRenderer.color=Functions.HSLToColor(hue, saturation, lightness);
				tempColor = wrapperData.seedSpriteRenderer.color;
				// Alpha starts at 0 so the fade-in in UpdateHelper begins invisible.
				tempColor.a = 0f;
				wrapperData.seedSpriteRenderer.color = tempColor;
			} else {
				wrapperData.blockGameObject.SetActive(true);
				wrapperData.seedGameObject.SetActive(false);
				wrapperData.blockSpriteRenderer.sprite = ControllerHelper.genericStorage.GetSpriteForUI(new PlayerData.InventoryKey(inventoryKey.blockType, inventoryKey.itemType), BlockDirection.None);
				tempColor = wrapperData.blockSpriteRenderer.color;
				tempColor.a = 0f;
				wrapperData.blockSpriteRenderer.color = tempColor;
				
				// try to center as much as posible
				int xOffset=0;
				int yOffset=0;
				if(wrapperData.blockSpriteRenderer.sprite!=null) {
					// Centers the sprite in a 32-pixel cell: a 20x24 sprite gives offsets 6 and 4,
					// so the local position is (-0.10, -0.12); integer division rounds odd sizes
					// down.
					xOffset = 16-((int)(wrapperData.blockSpriteRenderer.sprite.rect.width)/2);
					yOffset = 16-((int)(wrapperData.blockSpriteRenderer.sprite.rect.height)/2);
				}
				wrapperData.blockSpriteRenderer.transform.localPosition = blockSpriteOffset+new Vector3(xOffset*0.01f,yOffset*0.01f,0f);
			}
			
			wrapperData.myPlayerTransform = myPlayerGameObject.transform;
			wrapperData.targetPlayerTransform = targetPlayerGameObject.transform;
			
			Vector3 offsetHelper = wrapperOffsetFromOffset;
			// Indexes 0 to 3 pick a quadrant around the start point: 0 upper-left, 1 upper-right,
			// 2 lower-left, 3 lower-right; other indexes use upper-right.
			switch(index) {
			case 0:
				offsetHelper.x = -offsetHelper.x;
				break;
			case 1:
				break;
			case 2:
				offsetHelper.x = -offsetHelper.x;
				offsetHelper.y = -offsetHelper.y;
				break;
			case 3:
				offsetHelper.y = -offsetHelper.y;
				break;
			}
			
			
			
			// Starts 0.4 above the player, shifted 0.05 into the quadrant and jittered by up to
			// 0.02 on each axis.
			wrapperData.wrapperTransform.position = wrapperData.myPlayerTransform.position
			                                        +wrapperStartOffsetFromPlayer + offsetHelper
					+new Vector3(UnityEngine.Random.Range(-startPointRandomX,startPointRandomX),UnityEngine.Random.Range(-startPointRandomY,startPointRandomY),0f);
			
			if(Vector3.Distance(wrapperData.myPlayerTransform.position, wrapperData.targetPlayerTransform.position) > 0.3f) {
				// The control point sits halfway along the line to the target, plus 0.5 units to a
				// random side of it: from (0,0) to (2,0) it is (1,0.5) or (1,-0.5).
				wrapperData.targetPosition = wrapperData.wrapperTransform.position+(wrapperData.targetPlayerTransform.position+wrapperEndOffsetFromPlayer-wrapperData.wrapperTransform.position)*curveMiddlePointNormal+(Quaternion.Euler(0f,0f,UnityEngine.Random.value>0.5f?90:-90)*(wrapperData.targetPlayerTransform.position+wrapperEndOffsetFromPlayer-wrapperData.wrapperTransform.position)).normalized*curveDistanceFactorNormal;
			} else {
				wrapperData.targetPosition = wrapperData.wrapperTransform.position+(wrapperData.targetPlayerTransform.position+wrapperEndOffsetFromPlayer-wrapperData.wrapperTransform.position)*curveMiddlePointNear+(Quaternion.Euler(0f,0f,UnityEngine.Random.value>0.5f?90:-90)*(wrapperData.targetPlayerTransform.position+wrapperEndOffsetFromPlayer-wrapperData.wrapperTransform.position)).normalized*curveDistanceFactorNear;
			}
			
			wrapperData.tweenSpeed = tweenStartSpeed;
			// A random delay between 0.25 and 0.5 s staggers the items so they do not move in
			// step.
			wrapperData.delayToStart=UnityEngine.Random.Range(minDelayToStart,maxDelayToStart);
			wrapperData.delayTimeCounter=0f;
			wrapperData.fadeInLerp=0f;
			wrapperData.curveLerp=0f;
			wrapperData.isActive=true;
		} else {
			isActive=false;
			myGameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Being a struct, a copy does not change the array element, so updates must go through ref or
	/// direct indexing.
	/// </summary>
	public struct TradeVisualizationWrapper {
		public bool isActive;
		public GameObject wrapperGameObject;
		public Transform wrapperTransform;
		public GameObject blockGameObject;
		public GameObject seedGameObject;
		public SpriteRenderer blockSpriteRenderer;
		public SpriteRenderer seedSpriteRenderer;
		public Transform myPlayerTransform;
		public Transform targetPlayerTransform;
		public Vector3 targetPosition;
		public float tweenSpeed;
		public float delayToStart;
		public float delayTimeCounter;
		public float fadeInLerp;
		public float curveLerp;
		public TradeVisualizationEndAnimator tradeVisualizationEndAnimator;
	}
}
