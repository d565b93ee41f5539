/*
 * Draws grids of per-cell highlight objects centred on the player's map cell, showing where the
 * selected tool or block can be used. Init builds four parallel grids (front, back, wrench, UI
 * buttons) under child layers of a tagged scene object. Update then rebuilds only the grid for the
 * current tool whenever the tool, block type or player cell changes, or an update is forced. After
 * SetPlayerInitMapPoint, redrawing waits until the player leaves that cell or a cooldown runs out.
 * The owning layer follows the player, and the wrench grid's alpha pulses every frame while it is
 * shown.
 */
using UnityEngine;

public class FreeSpaceController : MonoBehaviour
{
	/// <summary>
	/// Cooldown lengths in seconds, counted the same way as the cooldown passed to
	/// SetPlayerInitMapPoint, which Update compares against accumulated Time.deltaTime.
	/// </summary>
	public static readonly float cooldownToStopIsPlayerMovedOutFromInitMapPointCheckNormal = 2f;
	public static readonly float cooldownToStopIsPlayerMovedOutFromInitMapPointCheckShort = 0.5f;

	/// <summary>
	/// Update does nothing but reset its per-frame state until Init has built the grids and set
	/// this.
	/// </summary>
	bool isInited = false;

	/// <summary>
	/// Cells scanned on each side of the player; every grid is (range * 2 + 1) cells square.
	/// </summary>
	int range;

	public GameObject freeSpaceFrontPrefab;
	public GameObject freeSpaceBackPrefab;
	public GameObject wrenchPrefab;
	public GameObject uiButtonsPrefab;

	public GameObject signBubblePrefab;

	public GameObject speechBubblePrefab;
	public TextBubbleUpdater textBubbleUpdater;

	GameObject freeSpaceLayer;
	GameObject freeSpaceLayerFront;
	GameObject freeSpaceLayerBack;
	GameObject wrenchLayer;
	public GameObject uiButtonsLayer;

	/// <summary>
	/// Each grid is indexed [x offset, y offset] from the bottom-left scanned cell, so [range,
	/// range] is the player's own cell.
	/// </summary>
	GameObject[,] freeSpaceFrontGameObjects;
	GameObject[,] freeSpaceBackGameObjects;
	GameObject[,] wrenchGameObjects;
	public GameObject[,] uiButtonsGameObjects;

	/// <summary>
	/// Cached per wrench cell so the sorting layer and pulse colour can change without repeated
	/// lookups; index matches wrenchGameObjects.
	/// </summary>
	SpriteRenderer[,] wrenchSpriteRenderers;
	SpriteRenderer[,] wrenchBorderSpriteRenderers;

	/// <summary>
	/// Compared at the end of each Update so a change of player cell triggers a redraw on the next
	/// frame.
	/// </summary>
	BasicTypes.Vector2i currentPlayerMapPoint = new BasicTypes.Vector2i(0, 0);
	BasicTypes.Vector2i lastPlayerMapPoint = new BasicTypes.Vector2i(0, 0);

	BasicTypes.Vector2i currentFreeSpaceMapPoint = new BasicTypes.Vector2i(0, 0);

	/// <summary>
	/// Holds the coordinates of the cell being tested so the world queries that take a map point
	/// can be called inside the scan loops.
	/// </summary>
	BasicTypes.Vector2i tempFreeSpaceMapPoint = new BasicTypes.Vector2i(0, 0);

	/// <summary>
	/// Grid indices that advance alongside the mapPointX and mapPointY loops and reset at the start
	/// of each scan.
	/// </summary>
	int tempFreeSpaceXCounter;
	int tempFreeSpaceYCounter;

	int xAmount;
	int yAmount;

	/// <summary>
	/// Previous values, kept so that switching tool or block type triggers a redraw even if the
	/// player has not moved.
	/// </summary>
	WorldController.SelectedTool currentlySelectedTool;
	WorldController.SelectedTool lastSelectedTool;

	World.BlockType currentlySelectedBlockType;
	World.BlockType lastSelectedBlockType;

	/// <summary>
	/// Mirror the active state of each layer so Update toggles a layer only when it must.
	/// </summary>
	bool isFrontVisible = false;
	bool isBackVisible = false;
	bool isWrenchVisible = false;
	bool isUIButtonsVisible = false;
	bool isFreeSpaceVisible = false;

	/// <summary>
	/// Makes the next Update redraw even when nothing changed; it is set by ForceUpdate and when
	/// the init-point cooldown expires, and cleared at the end of Update.
	/// </summary>
	bool forceUpdate = false;

	//wrench graphics only
	float wrenchTweenSpeed = 0.8f;
	/// <summary>
	/// Alpha bounds for the wrench pulse; the sine wave swings between 0.45 and 1.
	/// </summary>
	float wrenchAlphaMax = 1f;
	float wrenchAlphaMin = 0.45f;
	public Color wrenchColor = Color.white;
	/// <summary>
	/// Phase of the pulse in [0, 1), advanced by wrenchTweenSpeed per second and wrapped.
	/// </summary>
	float sinLerpValue = 0f;

	BasicTypes.Vector2i playerInitMapPoint = BasicTypes.Vector2i.GetZero();
	/// <summary>
	/// Seconds to wait before redrawing if the player stays on playerInitMapPoint;
	/// SetPlayerInitMapPoint replaces the default of 3.
	/// </summary>
	float cooldownToStopIsPlayerMovedOutFromInitMapPointCheck = 3f;
	bool isPlayerMovedOutFromInitMapPoint = false;
	/// <summary>
	/// Accumulated seconds since SetPlayerInitMapPoint, paused while a loading screen is up.
	/// </summary>
	float cooldownToStopIsPlayerMovedOutFromInitMapPointCheckCounter = 0f;

	/// <summary>
	/// Last bottom-left corner the layer was moved to, so UpdateFreeSpacePosition moves the
	/// transform only when the corner changes.
	/// </summary>
	BasicTypes.Vector2i lastUpdateFreeSpacePositionMapPoint = new BasicTypes.Vector2i(0, 0);

	public FreeSpaceController ()
	{
	
	}

	public void Init ()
	{
		// Grid size is fixed from the configured default range at Init; calling Init again after
		// changing the range would allocate and instantiate a fresh set of grids.
		this.range = ConfigData.defaultRange;

		// For example, a range of 3 gives 7 cells per side, so 49 objects per grid and 196
		// instantiated in total across the four grids.
		this.xAmount = (this.range * 2) + 1;
		this.yAmount = (this.range * 2) + 1;

		// The layer objects come from a tagged object and its children Front, Back, Wrench and
		// UIButtons; if any is missing, Find returns null and reading .gameObject throws.
		freeSpaceLayer = GameObject.FindGameObjectWithTag ("FreeSpaceLayer");

		freeSpaceLayerFront = freeSpaceLayer.transform.Find ("Front").gameObject;
		freeSpaceLayerBack = freeSpaceLayer.transform.Find ("Back").gameObject;
		wrenchLayer = freeSpaceLayer.transform.Find ("Wrench").gameObject;
		uiButtonsLayer = freeSpaceLayer.transform.Find ("UIButtons").gameObject;

		freeSpaceFrontGameObjects = new GameObject[this.xAmount, this.yAmount];
		freeSpaceBackGameObjects = new GameObject[this.xAmount, this.yAmount];
		wrenchGameObjects = new GameObject[this.xAmount, this.yAmount];
		uiButtonsGameObjects = new GameObject[this.xAmount, this.yAmount];

		wrenchSpriteRenderers = new SpriteRenderer[this.xAmount, this.yAmount];
		wrenchBorderSpriteRenderers = new SpriteRenderer[this.xAmount, this.yAmount];

		// Each cell gets one object per grid, placed at map point (i, j); moving freeSpaceLayer
		// later carries them all along with it.
		for (int i = 0; i < this.xAmount; i++) {
			for (int j = 0; j < this.yAmount; j++) {
				this.SetFreeSpace (i, j);
			}
		}

		// All layers start hidden; Update activates only the one that matches the selected tool.
		freeSpaceLayerFront.SetActive (false);
		freeSpaceLayerBack.SetActive (false);
		wrenchLayer.SetActive (false);
		uiButtonsLayer.SetActive (false);

		this.isInited = true;
	}

	void Update ()
	{
		if (this.isInited) {

			// Gate after SetPlayerInitMapPoint: nothing is redrawn until the player leaves the
			// init cell or the cooldown passes.
			if (!this.isPlayerMovedOutFromInitMapPoint) {
				// The cooldown does not advance during loading, so loading time does not use it
				// up; with no loading screen controller this check is skipped.
				if (LoadingScreenController.GetInstance () != null && LoadingScreenController.GetInstance ().IsLoading ()) {
					return;
				}
				cooldownToStopIsPlayerMovedOutFromInitMapPointCheckCounter += Time.deltaTime;
				if (cooldownToStopIsPlayerMovedOutFromInitMapPointCheckCounter >= cooldownToStopIsPlayerMovedOutFromInitMapPointCheck) {
					// When the cooldown expires the gate opens and the redraw is forced in this
					// same frame, even if nothing else changed.
					ForcePlayerIsMovedOutFromInitMapPoint ();
					forceUpdate = true;
				}
				if (!isPlayerMovedOutFromInitMapPoint) {
					// Leaving the init cell opens the gate but this frame still returns; the
					// redraw happens next frame because lastPlayerMapPoint was not updated during
					// the gated frames.
					if (ControllerHelper.worldController.player.GetPlayerMapPoint () != playerInitMapPoint) {
						ForcePlayerIsMovedOutFromInitMapPoint ();
					}
					return;
				}
			}
			
			currentPlayerMapPoint = ControllerHelper.worldController.player.GetPlayerMapPoint ();

			currentlySelectedTool = ControllerHelper.worldController.selectedTool;
			currentlySelectedBlockType = ControllerHelper.worldController.currentSelectedBlockType;

			// Redraw only on a forced update or a change of tool, block type or player cell;
			// otherwise only the message positions and the wrench pulse below are updated.
			if ((forceUpdate) || (lastSelectedTool != currentlySelectedTool) || (currentlySelectedBlockType != lastSelectedBlockType) || (lastPlayerMapPoint != currentPlayerMapPoint)) {

				lastSelectedTool = currentlySelectedTool;
				lastSelectedBlockType = currentlySelectedBlockType;

				// Sign and tree text queries are refreshed only when the highlight is redrawn, not
				// every frame.
				SignWorldMessages.QueryForSignsAtPlayerMapPoint (currentPlayerMapPoint);
				ControllerHelper.showWorldItemTextUI.QueryForTreesAtPlayerMapPoint (currentPlayerMapPoint);
				TutorialBotSignWorldMessages.QueryForSignsAtPlayerMapPoint (currentPlayerMapPoint);

				// Every case follows the same pattern: move the layer to the player, hide every
				// layer if the player is dead, otherwise show only this tool's layer and test
				// every cell of its grid.
				switch (currentlySelectedTool) {
				case WorldController.SelectedTool.SetBlockBackgroundLayer:
					if ((currentPlayerMapPoint.x != currentFreeSpaceMapPoint.x) || (currentPlayerMapPoint.y != currentFreeSpaceMapPoint.y)) {
						// UpdateFreeSpacePosition skips the transform write when the corner is
						// unchanged, so calling it here is cheap.
						UpdateFreeSpacePosition (currentPlayerMapPoint);
					}
					// While dead, every layer is hidden and the cells keep their last state until
					// the next redraw after respawn.
					if (ControllerHelper.worldController.player.IsPlayerDead ()) {
						if (isBackVisible) {
							SetActiveBack (false);
						}
						if (isFrontVisible) {
							SetActiveFront (false);
						}
						if (isWrenchVisible) {
							SetActiveWrench (false);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						}
					} else {
						if (!isBackVisible) {
							SetActiveBack (true);
						}
						if (isFrontVisible) {
							SetActiveFront (false);
						}
						if (isWrenchVisible) {
							SetActiveWrench (false);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						}

						tempFreeSpaceXCounter = 0;
						tempFreeSpaceYCounter = 0;
						// Scans every cell within range of the player; for example, a player at
						// (10, 5) with range 3 scans x 7..13 and y 2..8, and map point (7, 2)
						// lands in cell [0, 0].
						for (int mapPointX = currentPlayerMapPoint.x - this.range; mapPointX <= currentPlayerMapPoint.x + this.range; mapPointX++) {
							for (int mapPointY = currentPlayerMapPoint.y - this.range; mapPointY <= currentPlayerMapPoint.y + this.range; mapPointY++) {
								tempFreeSpaceMapPoint.x = mapPointX;
								tempFreeSpaceMapPoint.y = mapPointY;
								if (ControllerHelper.worldController.world.IsMapPointInWorld (tempFreeSpaceMapPoint)) {
									// A cell must lie in the world and within the selected block's
									// configured reach before any placement rule is checked.
									if (ControllerHelper.worldController.world.IsMapPointNearEnough (tempFreeSpaceMapPoint, currentPlayerMapPoint, ConfigData.GetBlockRange (currentlySelectedBlockType))) {
										// A background cell is marked only when no background
										// change is pending there, its background differs from the
										// selected block, and the player has rights to the cell.
										if ((!ControllerHelper.worldController.world.IsWaitingForBackground (tempFreeSpaceMapPoint)) && (ControllerHelper.worldController.world.GetBlockBackgroundType (mapPointX, mapPointY) != currentlySelectedBlockType) && (ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyMapPoint (tempFreeSpaceMapPoint, StaticPlayer.playerData.playerId, false, currentlySelectedBlockType, StaticPlayer.playerData))) {
											SetActiveFreeSpace (freeSpaceBackGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], true);
										} else {
											SetActiveFreeSpace (freeSpaceBackGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
										}
									} else {
										SetActiveFreeSpace (freeSpaceBackGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
									}
								} else {
									SetActiveFreeSpace (freeSpaceBackGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
								}
								tempFreeSpaceYCounter++;
							}
							// The X index advances once per column while the Y index resets,
							// keeping the indices equal to the offsets from the bottom-left
							// corner.
							tempFreeSpaceXCounter++;
							tempFreeSpaceYCounter = 0;
						}

						isFreeSpaceVisible = true;
					}
					break;
				case WorldController.SelectedTool.SetBlockLayer:
					if ((currentPlayerMapPoint.x != currentFreeSpaceMapPoint.x) || (currentPlayerMapPoint.y != currentFreeSpaceMapPoint.y)) {
						UpdateFreeSpacePosition (currentPlayerMapPoint);
					}
					if (ControllerHelper.worldController.player.IsPlayerDead ()) {
						if (isBackVisible) {
							SetActiveBack (false);
						}
						if (isFrontVisible) {
							SetActiveFront (false);
						}
						if (isWrenchVisible) {
							SetActiveWrench (false);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						}
					} else {
						if (isBackVisible) {
							SetActiveBack (false);
						}
						if (!isFrontVisible) {
							SetActiveFront (true);
						}
						if (isWrenchVisible) {
							SetActiveWrench (false);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						} 
						tempFreeSpaceXCounter = 0;
						tempFreeSpaceYCounter = 0;
						for (int mapPointX = currentPlayerMapPoint.x - this.range; mapPointX <= currentPlayerMapPoint.x + this.range; mapPointX++) {
							for (int mapPointY = currentPlayerMapPoint.y - this.range; mapPointY <= currentPlayerMapPoint.y + this.range; mapPointY++) {
								tempFreeSpaceMapPoint.x = mapPointX;
								tempFreeSpaceMapPoint.y = mapPointY;
								if (ControllerHelper.worldController.world.IsMapPointInWorld (tempFreeSpaceMapPoint)) {
									if (ControllerHelper.worldController.world.IsMapPointNearEnough (tempFreeSpaceMapPoint, currentPlayerMapPoint, ConfigData.GetBlockRange (currentlySelectedBlockType))) {
										// A block cell is marked only when no block change is
										// pending there, the cell is empty, water is absent or the
										// block may sit behind water, no other player stands in
										// the way, and both rights checks pass.
										if ((!ControllerHelper.worldController.world.IsWaitingForBlock (tempFreeSpaceMapPoint)) && (ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY) == World.BlockType.None) && ((ControllerHelper.worldController.world.GetBlockWaterType (mapPointX, mapPointY) == World.BlockWaterType.None) || (ConfigData.CanBlockBeBehindWater (currentlySelectedBlockType) && (ControllerHelper.worldController.world.GetBlockWaterType (mapPointX, mapPointY) != World.BlockWaterType.None))) && (NetworkPlayers.IfAnyPlayerIsInMapPointCanBlockBeThere (tempFreeSpaceMapPoint, currentlySelectedBlockType)) && (ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyMapPoint (tempFreeSpaceMapPoint, StaticPlayer.playerData.playerId, true, currentlySelectedBlockType, StaticPlayer.playerData)) && (ControllerHelper.worldController.world.CanPlayerSetBlockByPlayerPointAndTargetPoint (currentPlayerMapPoint, tempFreeSpaceMapPoint, currentlySelectedBlockType, StaticPlayer.playerData))) {
											SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], true);
										} else {
											SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
										}
									} else {
										SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
									}
								} else {
									SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
								}
								tempFreeSpaceYCounter++;
							}
							tempFreeSpaceXCounter++;
							tempFreeSpaceYCounter = 0;
						}
						isFreeSpaceVisible = true;
					}
					break;
				case WorldController.SelectedTool.SetBlockWaterLayer:
					if ((currentPlayerMapPoint.x != currentFreeSpaceMapPoint.x) || (currentPlayerMapPoint.y != currentFreeSpaceMapPoint.y)) {
						UpdateFreeSpacePosition (currentPlayerMapPoint);
					}
					if (ControllerHelper.worldController.player.IsPlayerDead ()) {
						if (isBackVisible) {
							SetActiveBack (false);
						}
						if (isFrontVisible) {
							SetActiveFront (false);
						}
						if (isWrenchVisible) {
							SetActiveWrench (false);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						}
					} else {
						if (isBackVisible) {
							SetActiveBack (false);
						}
						if (!isFrontVisible) {
							SetActiveFront (true);
						}
						if (isWrenchVisible) {
							SetActiveWrench (false);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						} 
						tempFreeSpaceXCounter = 0;
						tempFreeSpaceYCounter = 0;
						for (int mapPointX = currentPlayerMapPoint.x - this.range; mapPointX <= currentPlayerMapPoint.x + this.range; mapPointX++) {
							for (int mapPointY = currentPlayerMapPoint.y - this.range; mapPointY <= currentPlayerMapPoint.y + this.range; mapPointY++) {
								tempFreeSpaceMapPoint.x = mapPointX;
								tempFreeSpaceMapPoint.y = mapPointY;
								if (ControllerHelper.worldController.world.IsMapPointInWorld (tempFreeSpaceMapPoint)) {
									if (ControllerHelper.worldController.world.IsMapPointNearEnough (tempFreeSpaceMapPoint, currentPlayerMapPoint, ConfigData.GetBlockRange (currentlySelectedBlockType))) {
										// A water cell is marked only when no water change is
										// pending there, the cell has no water, its current block
										// allows water behind it, and the player has rights to the
										// cell.
										if ((!ControllerHelper.worldController.world.IsWaitingForWater (tempFreeSpaceMapPoint)) && (ControllerHelper.worldController.world.GetBlockWaterType (mapPointX, mapPointY) == World.BlockWaterType.None) && (ConfigData.CanBlockBeBehindWater (ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY))) && (ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyMapPoint (tempFreeSpaceMapPoint, StaticPlayer.playerData.playerId, false, currentlySelectedBlockType, StaticPlayer.playerData))) {
											SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], true);
										} else {
											SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
										}
									} else {
										SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
									}
								} else {
									SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
								}
								tempFreeSpaceYCounter++;
							}
							tempFreeSpaceXCounter++;
							tempFreeSpaceYCounter = 0;
						}
						isFreeSpaceVisible = true;
					}
					break;
				case WorldController.SelectedTool.SetSeed:
					if ((currentPlayerMapPoint.x != currentFreeSpaceMapPoint.x) || (currentPlayerMapPoint.y != currentFreeSpaceMapPoint.y)) {
						UpdateFreeSpacePosition (currentPlayerMapPoint);
					}
					if (ControllerHelper.worldController.player.IsPlayerDead ()) {
						if (isBackVisible) {
							SetActiveBack (false);
						}
						if (isFrontVisible) {
							SetActiveFront (false);
						}
						if (isWrenchVisible) {
							SetActiveWrench (false);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						}
					} else {
						if (isBackVisible) {
							SetActiveBack (false);
						}
						if (!isFrontVisible) {
							SetActiveFront (true);
						}
						if (isWrenchVisible) {
							SetActiveWrench (false);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						} 
						tempFreeSpaceXCounter = 0;
						tempFreeSpaceYCounter = 0;
						for (int mapPointX = currentPlayerMapPoint.x - this.range; mapPointX <= currentPlayerMapPoint.x + this.range; mapPointX++) {
							for (int mapPointY = currentPlayerMapPoint.y - this.range; mapPointY <= currentPlayerMapPoint.y + this.range; mapPointY++) {
								tempFreeSpaceMapPoint.x = mapPointX;
								tempFreeSpaceMapPoint.y = mapPointY;
								if (ControllerHelper.worldController.world.IsMapPointInWorld (tempFreeSpaceMapPoint)) {
									if (ControllerHelper.worldController.world.IsMapPointNearEnough (tempFreeSpaceMapPoint, currentPlayerMapPoint, ConfigData.GetBlockRange (currentlySelectedBlockType))) {
										// A seed fits an empty cell, or a tree whose seed can
										// crossbreed with the selected seed, has not been
										// crossbred yet, and is still before its last crossbreed
										// time.
										if ((ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY) == World.BlockType.None) || ((ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY) == World.BlockType.Tree) && (Seeds.GetCrossBreedingResult (new BlockTuple (ControllerHelper.worldController.world.GetSeedDataAt (tempFreeSpaceMapPoint).blockType, currentlySelectedBlockType)) != World.BlockType.None) && (!ControllerHelper.worldController.world.GetSeedDataAt (tempFreeSpaceMapPoint).isAlreadyCrossBred) && (ControllerHelper.worldController.world.GetSeedDataAt (tempFreeSpaceMapPoint).GetLastPossibleCrossbreedTime () > JalvovikTime.Get ()))) {
											// Row 0 needs no support; any other row needs a block
											// below that can carry a seed, and the row 0 test
											// short-circuits so row -1 is never read.
											if ((mapPointY == 0) || ((mapPointY > 0) && ConfigData.CanPlaceSeedTopOf (ControllerHelper.worldController.world.GetBlockType(mapPointX, mapPointY - 1)))) {
												// Rights are checked with BlockType.None instead of
												// the selected seed type.
												if (ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyMapPoint (tempFreeSpaceMapPoint, StaticPlayer.playerData.playerId, false, World.BlockType.None, StaticPlayer.playerData)) {
													if ((ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY) == World.BlockType.Tree)) {
														// A tree target stays marked only while it is still
														// growing; a fully grown tree is not marked.
														if (ControllerHelper.worldController.world.GetSeedDataAt (mapPointX, mapPointY).growthEndTime > JalvovikTime.Get ()) {
															SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], true);
														} else {
															SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
														}
													} else {
														SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], true);
													}
												} else {
													SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
												}
											} else {
												SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
											}
										} else {
											SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
										}
									} else {
										SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
									}
								} else {
									SetActiveFreeSpace (freeSpaceFrontGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
								}
								tempFreeSpaceYCounter++;
							}
							tempFreeSpaceXCounter++;
							tempFreeSpaceYCounter = 0;
						}
						isFreeSpaceVisible = true;
					}
					break;
				case WorldController.SelectedTool.ToolWrench:
					if ((currentPlayerMapPoint.x != currentFreeSpaceMapPoint.x) || (currentPlayerMapPoint.y != currentFreeSpaceMapPoint.y)) {
						UpdateFreeSpacePosition (currentPlayerMapPoint);
					}
					if (ControllerHelper.worldController.player.IsPlayerDead ()) {
						if (isBackVisible) {
							SetActiveBack (false);
						}
						if (isFrontVisible) {
							SetActiveFront (false);
						}
						if (isWrenchVisible) {
							SetActiveWrench (false);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						}
					} else {
						if (isBackVisible) {
							SetActiveBack (false);
						}
						if (isFrontVisible) {
							SetActiveFront (false);
						}
						if (!isWrenchVisible) {
							SetActiveWrench (true);
						}
						if (isUIButtonsVisible) {
							SetActiveUIButtons (false);
						} 

						tempFreeSpaceXCounter = 0;
						tempFreeSpaceYCounter = 0;
						for (int mapPointX = currentPlayerMapPoint.x - this.range; mapPointX <= currentPlayerMapPoint.x + this.range; mapPointX++) {
							for (int mapPointY = currentPlayerMapPoint.y - this.range; mapPointY <= currentPlayerMapPoint.y + this.range; mapPointY++) {
								tempFreeSpaceMapPoint.x = mapPointX;
								tempFreeSpaceMapPoint.y = mapPointY;
								if (ControllerHelper.worldController.world.IsMapPointInWorld (tempFreeSpaceMapPoint)) {
									if (ControllerHelper.worldController.world.IsMapPointNearEnough (tempFreeSpaceMapPoint, currentPlayerMapPoint, ConfigData.GetBlockRange (currentlySelectedBlockType))) {
										// Only occupied cells whose block is used with the wrench
										// are marked.
										if (ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY) != World.BlockType.None && ConfigData.GetToolUsableForBlock (ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY)) == PlayerTool.WrenchTool) {

											// The highlight is drawn on the block's own sorting
											// layer; on Front it takes 32767, the top of Unity's
											// sorting order range, so it draws above the block.
											if (ConfigData.GetBlockSortingLayerName (ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY)) == "Front") {
												// Only the wrench sprite's layer is checked, and the
												// border is always changed with it, so the two
												// renderers stay on the same layer.
												if (wrenchSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingLayerName != "Front") {
													wrenchSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingLayerName = "Front";
													wrenchSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingOrder = 32767;
													wrenchBorderSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingLayerName = "Front";
													wrenchBorderSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingOrder = 32767;
												}
											} else if (wrenchSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingLayerName != "FreeSpace") {
												wrenchSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingLayerName = "FreeSpace";
												wrenchSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingOrder = 0;
												wrenchBorderSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingLayerName = "FreeSpace";
												wrenchBorderSpriteRenderers [tempFreeSpaceXCounter, tempFreeSpaceYCounter].sortingOrder = 0;
											}

											SetActiveFreeSpace (wrenchGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], true);
										} else {
											SetActiveFreeSpace (wrenchGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
										}
									} else {
										SetActiveFreeSpace (wrenchGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
									}
								} else {
									SetActiveFreeSpace (wrenchGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
								}
								tempFreeSpaceYCounter++;
							}
							tempFreeSpaceXCounter++;
							tempFreeSpaceYCounter = 0;
						}
						isFreeSpaceVisible = true;
					}
					break;
				// Any other tool shows the UI button grid; unlike the other cases, this layer
				// stays active when the player is dead, and each cell is hidden individually
				// instead.
				default:
					if ((currentPlayerMapPoint.x != currentFreeSpaceMapPoint.x) || (currentPlayerMapPoint.y != currentFreeSpaceMapPoint.y)) {
						UpdateFreeSpacePosition (currentPlayerMapPoint);
					}
					if (isBackVisible) {
						SetActiveBack (false);
					}
					if (isFrontVisible) {
						SetActiveFront (false);
					}
					if (isWrenchVisible) {
						SetActiveWrench (false);
					}
					if (!isUIButtonsVisible) {
						SetActiveUIButtons (true);
					}

					tempFreeSpaceXCounter = 0;
					tempFreeSpaceYCounter = 0;
					for (int mapPointX = currentPlayerMapPoint.x - this.range; mapPointX <= currentPlayerMapPoint.x + this.range; mapPointX++) {
						for (int mapPointY = currentPlayerMapPoint.y - this.range; mapPointY <= currentPlayerMapPoint.y + this.range; mapPointY++) {
							tempFreeSpaceMapPoint.x = mapPointX;
							tempFreeSpaceMapPoint.y = mapPointY;
							if (ControllerHelper.worldController.player.IsPlayerDead () == false && ControllerHelper.worldController.world.IsMapPointInWorld (tempFreeSpaceMapPoint)) {
								// A cell must first be within range + 1, then within the distance
								// configured for its own block type, and that block type must be
								// set to show a button.
								if (ControllerHelper.worldController.world.IsMapPointNearEnough (tempFreeSpaceMapPoint, currentPlayerMapPoint, this.range + 1)) {
									if (ConfigData.GetShowButtonWhenPlayerIsNearEnough (ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY)) && ControllerHelper.worldController.world.IsMapPointNearEnough (tempFreeSpaceMapPoint, currentPlayerMapPoint, ConfigData.GetShowButtonWhenPlayerIsNearEnoughDistance (ControllerHelper.worldController.world.GetBlockType (mapPointX, mapPointY)))) {
										SetActiveFreeSpace (uiButtonsGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], true);
									} else {
										SetActiveFreeSpace (uiButtonsGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
									}
								} else {
									SetActiveFreeSpace (uiButtonsGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
								}
							} else {
								SetActiveFreeSpace (uiButtonsGameObjects [tempFreeSpaceXCounter, tempFreeSpaceYCounter], false);
							}
							tempFreeSpaceYCounter++;
						}
						tempFreeSpaceXCounter++;
						tempFreeSpaceYCounter = 0;
					}
					isFreeSpaceVisible = true;
					// After the button cells change, the world buttons UI is refreshed when it
					// exists.
					if (ControllerHelper.worldButtonsUI != null) {
						ControllerHelper.worldButtonsUI.ForceUpdate ();
					}
					break;
				}
			}
			// Message positions update every frame, even when no redraw took place.
			SignWorldMessages.UpdateMessagePositions ();
			TutorialBotSignWorldMessages.UpdateMessagePositions ();
				
			//wrench graphics only
			if (currentlySelectedTool == WorldController.SelectedTool.ToolWrench && isWrenchVisible) {
				sinLerpValue += Time.deltaTime * wrenchTweenSpeed;
				sinLerpValue %= 1f;
				// At 0.8 per second one pulse lasts 1.25 s; phase 0 gives sin 0 and alpha 0.725,
				// phase 0.25 gives alpha 1, and phase 0.75 gives alpha 0.45.
				wrenchColor.a = Mathf.Lerp (wrenchAlphaMin, wrenchAlphaMax, (Mathf.Sin (Mathf.Lerp (0f, Mathf.PI * 2f, sinLerpValue)) + 1f) * 0.5f);
				for (int a = 0; a < xAmount; a++) {
					for (int b = 0; b < yAmount; b++) {
						// Every cell gets the same colour, hidden cells included; the border
						// renderers are not tinted.
						wrenchSpriteRenderers [a, b].color = wrenchColor;
					}
				}
			}
		}
		// Runs even before Init, but not on the frames that return early above, so a forced update
		// requested during the gate waits until the gate opens.
		forceUpdate = false;
		lastPlayerMapPoint = currentPlayerMapPoint;
	}

	/// <summary>
	/// Creates the four objects for grid cell (x, y) at map point (x, y) and parents each to its
	/// layer; Init must have allocated the arrays and found the layers first.
	/// </summary>
	void SetFreeSpace (int x, int y)
	{
		GameObject freeSpaceFrontGameObject = GameObject.Instantiate (freeSpaceFrontPrefab, ControllerHelper.worldController.ConvertMapPointToWorldPoint (x, y), freeSpaceFrontPrefab.transform.rotation);
		GameObject freeSpaceBackGameObject = GameObject.Instantiate (freeSpaceBackPrefab, ControllerHelper.worldController.ConvertMapPointToWorldPoint (x, y), freeSpaceBackPrefab.transform.rotation);
		GameObject wrenchLayerGameObject = GameObject.Instantiate (wrenchPrefab, ControllerHelper.worldController.ConvertMapPointToWorldPoint (x, y), wrenchPrefab.transform.rotation);
		GameObject uiButtonsGameObject = GameObject.Instantiate (uiButtonsPrefab, ControllerHelper.worldController.ConvertMapPointToWorldPoint (x, y), uiButtonsPrefab.transform.rotation);

		freeSpaceFrontGameObject.transform.SetParent (freeSpaceLayerFront.transform);
		freeSpaceBackGameObject.transform.SetParent (freeSpaceLayerBack.transform);
		wrenchLayerGameObject.transform.SetParent (wrenchLayer.transform);
		uiButtonsGameObject.transform.SetParent (uiButtonsLayer.transform);

		this.freeSpaceFrontGameObjects [x, y] = freeSpaceFrontGameObject;
		this.freeSpaceBackGameObjects [x, y] = freeSpaceBackGameObject;
		wrenchGameObjects [x, y] = wrenchLayerGameObject;
		uiButtonsGameObjects [x, y] = uiButtonsGameObject;

		// The wrench prefab must have a child named Sprite_Wrench with a SpriteRenderer for the
		// pulse, and a SpriteRenderer on its root used as the border.
		wrenchSpriteRenderers [x, y] = wrenchLayerGameObject.transform.Find ("Sprite_Wrench").GetComponent<SpriteRenderer> ();
		wrenchBorderSpriteRenderers [x, y] = wrenchLayerGameObject.transform.GetComponent<SpriteRenderer> ();
	}

	/// <summary>
	/// Moves the whole grid so that cell [0, 0] sits at the player's map point minus range on each
	/// axis; for example, player (10, 5) with range 3 puts the corner at (7, 2).
	/// </summary>
	void UpdateFreeSpacePosition (BasicTypes.Vector2i mapPoint)
	{
		mapPoint.x -= this.range;
		mapPoint.y -= this.range;

		if (lastUpdateFreeSpacePositionMapPoint != mapPoint) {
			freeSpaceLayer.transform.position = ControllerHelper.worldController.ConvertMapPointToWorldPoint (mapPoint);
		}

		// The components are copied into the stored corner field rather than replacing it.
		lastUpdateFreeSpacePositionMapPoint.x = mapPoint.x;
		lastUpdateFreeSpacePositionMapPoint.y = mapPoint.y;
	}

	/// <summary>
	/// Calls SetActive only on a real change and always records the flag; the same pattern is used
	/// for the back and wrench layers.
	/// </summary>
	void SetActiveFront (bool flag)
	{
		if (freeSpaceLayerFront.activeSelf != flag) {
			freeSpaceLayerFront.SetActive (flag);
		}
		isFrontVisible = flag;
	}

	void SetActiveBack (bool flag)
	{
		if (freeSpaceLayerBack.activeSelf != flag) {
			freeSpaceLayerBack.SetActive (flag);
		}
		isBackVisible = flag;
	}

	void SetActiveWrench (bool flag)
	{
		if (wrenchLayer.activeSelf != flag) {
			wrenchLayer.SetActive (flag);
		}
		isWrenchVisible = flag;
	}

	/// <summary>
	/// Hiding buttons that were visible refreshes the world buttons UI afterwards, so it runs
	/// against the layer's new, inactive state.
	/// </summary>
	void SetActiveUIButtons (bool flag)
	{
		bool updateWorldButtons = false;
		if ((isUIButtonsVisible) && (!flag)) {
			updateWorldButtons = true;
		}
		if (uiButtonsLayer.activeSelf != flag) {
			uiButtonsLayer.SetActive (flag);
		}
		isUIButtonsVisible = flag;
		if (updateWorldButtons) {
			ControllerHelper.worldButtonsUI.ForceUpdate ();
		}
	}

	/// <summary>
	/// Toggles a single cell's object, skipping SetActive when it already matches.
	/// </summary>
	void SetActiveFreeSpace (GameObject freeSpaceGameObject, bool flag)
	{
		if (freeSpaceGameObject.activeSelf != flag) {
			freeSpaceGameObject.SetActive (flag);
		}
	}

	/// <summary>
	/// Only sets the flag; the redraw happens on the next Update, once the init-point gate is open.
	/// </summary>
	public void ForceUpdate ()
	{
		this.forceUpdate = true;
	}

	/// <summary>
	/// Restarts the gate: Update stops redrawing until the player leaves mapPoint or cooldown
	/// seconds of non-loading time pass.
	/// </summary>
	public void SetPlayerInitMapPoint (BasicTypes.Vector2i mapPoint, float cooldown)
	{
		this.playerInitMapPoint = mapPoint;
		this.isPlayerMovedOutFromInitMapPoint = false;
		this.cooldownToStopIsPlayerMovedOutFromInitMapPointCheck = cooldown;
		this.cooldownToStopIsPlayerMovedOutFromInitMapPointCheckCounter = 0f;
	}

	/// <summary>
	/// Opens the gate at once; on its own it does not force a redraw.
	/// </summary>
	public void ForcePlayerIsMovedOutFromInitMapPoint ()
	{
		this.isPlayerMovedOutFromInitMapPoint = true;
	}
}
