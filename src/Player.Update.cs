/*
 * Runs the local player's per-frame logic. It first sends movement or a ping. Then, while the
 * player is alive and no trade is open, it turns the use button or pointer input into at most one
 * action. While dead, it plays out the death sequence until the player is reset. The use button
 * walks cells outward in the look direction and strikes the first player, AI enemy, water, block
 * or background it finds. A tap or two-finger hold resolves a map point that the selected tool
 * (fist, three block layers, seed or wrench) acts on. Cooldowns are kept on myPlayerData as the
 * next allowed time and compared with JalvovikTime.Get(). Gating flags and the multitouch timer
 * carry state across frames and are reset at the end of the method when pointers lift, so the
 * order of those closing steps matters.
 */
using UnityEngine;
using System;
using BasicTypes;

public partial class Player : MonoBehaviour {

	/// <summary>
	/// Unity calls this once per frame. Remote copies of players return at once, and so does the
	/// local player while not connected or not in a room, so none of the input, death or pupil
	/// handling below runs for them.
	/// </summary>
	private void Update () {

		// Only local player can send updates of player position and speed.
		if (!isLocalPlayer || ControllerHelper.networkClient == null || ControllerHelper.networkClient.playerConnectionStatus != PlayerConnectionStatus.InRoom) {
			return;
		}

        SendMovementOrPingToServerIfNeeded(); // send if changes happened or server might disconnect client.

        // Either axis faster than 0.00005 counts as movement. A velocity of (0.00003, 0) does not
        // trigger the free-space update, while (0, -0.0001) does.
        if (Mathf.Abs(velocity.x) > 0.00005f || Mathf.Abs(velocity.y) > 0.00005f) {
            ControllerHelper.freeSpaceController.ForceUpdate(); // player movement detected
        }

        // A dead player takes no input; the else branch near the end drives the death sequence
        // instead.
        if (!isDead) {

            // All hit, place and wrench input is ignored while a trade window is open.
            if (!InventoryControl.IsTradeOpen()) {

                // The use button takes priority over pointer input. When it is pressed and the
                // gameplay screen is the top menu, the pointer branch below is not reached this
                // frame.
                if (useButton && ControllerHelper.rootUI.GetTopMostMenuItem() == typeof (GameplayUI)) { // use button

                    // The next allowed hit time is pushed forward before striking, so holding the
                    // button repeats hits only once per cooldown. For example, with a 0.5 s fist
                    // cooldown, a hit at t=10.0 blocks further hits until t=10.5.
                    if (myPlayerData.timeWhenPlayerCanDoNextHit <= JalvovikTime.Get()) {
                        myPlayerData.timeWhenPlayerCanDoNextHit = JalvovikTime.Get().AddSeconds(ConfigData.GetCooldownToUseFist());

                        // Use button hitting (for shooting from the clouds).
                        int hitRange = ConfigData.GetBlockRange(GetTopArmBlockType());
                        Vector2i hitPoint = new Vector2i(0, 0);
                        // Despite its name, this flag stays true only while nothing has been
                        // struck. Every successful target sets it to false, and a true value at
                        // the end means the swing hit thin air.
                        bool isHitSuccessful = true;
                        float hitDelay = ConfigData.timeToWaitHitEffectForBlocks; // if total TopArm then hit can take too long -> delay action response

                        hitPoint = currentPlayerMapPoint; // first hit -> player position
                        // A gun replaces the fixed delay with the bullet's travel time to the
                        // target, so the effect waits for the bullet to arrive.
                        if (ConfigData.GetBlockHandItemType(GetTopArmBlockType()) == PlayerData.HandItemType.Gun) {
                            hitDelay = playerTopArmAnimator.effectAnimator.bullets.GetBulletLifeTime(ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint));
                        }
                        // A player on the player's own cell is checked first. If one is struck,
                        // the outward search is skipped entirely and the else branch marks the
                        // swing as having hit something.
                        if (!ControllerHelper.worldController.MineOtherPlayerWithToolByButton(hitDelay, false, lastPlayerDirection, GetPlayerCenterPoint(), ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint), currentPlayerMapPoint, hitPoint, GetTopArmBlockType(), false)) {

                        // Walks cells outward in the look direction, index 0 to hitRange - 1, and
                        // stops at the first target. Each cell is tried as other player, AI enemy,
                        // water, block, then background, so a player in a cell is struck instead
                        // of the block behind it. For example, with range 3, an empty cell 0 and a
                        // block at cell 1 end the search at 1 and cell 2 is never tried. A range
                        // of 0 or less tries no cell.
                        for (int i = 0; i < hitRange; i++) {
                            hitPoint = GetNextPlayerPositionBasedOnLookDirection(i); // getHitNumberMapPoint
                            // The delay is recomputed for each cell because the bullet lifetime
                            // depends on the distance to that cell.
                            if (ConfigData.GetBlockHandItemType(GetTopArmBlockType()) == PlayerData.HandItemType.Gun) {
                                hitDelay = playerTopArmAnimator.effectAnimator.bullets.GetBulletLifeTime(ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint));
                            }
                            if (ControllerHelper.worldController.MineOtherPlayerWithToolByButton(hitDelay, false, lastPlayerDirection, GetPlayerCenterPoint(), ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint), currentPlayerMapPoint, hitPoint, GetTopArmBlockType(), false)) {
                                isHitSuccessful = false;
                                break; // successful shoot (hit player)
                            }
                            else if (AIEnemies.HitAIEnemyByButton(hitDelay, lastPlayerDirection, GetPlayerCenterPoint(), ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint), currentPlayerMapPoint, hitPoint, GetTopArmBlockType())) {
                                isHitSuccessful = false;
                                break; // successful shoot (hit AI enemy)
                            }
                            else if (ControllerHelper.worldController.MineBlockWaterWithTool(hitDelay, false, hitPoint, GetTopArmBlockType(), false)) {
                                isHitSuccessful = false;
                                break; // successful shoot
                            }
                            else if (ControllerHelper.worldController.MineBlockWithTool(hitDelay, false, hitPoint, GetTopArmBlockType(), false)) {
                                isHitSuccessful = false;
                                break; // successful shoot
                            }
                            else if (ControllerHelper.worldController.MineBlockBackgroundWithTool(hitDelay, false, hitPoint, GetTopArmBlockType(), false)) {
                                isHitSuccessful = false;
                                break; // successful shoot
                            }
                        }
                        // Nothing was hit along the line, so the player's own cell is tried last,
                        // but only for water, block and background. Players and AI enemies there
                        // are not checked again.
                        if (isHitSuccessful) {
                            hitPoint = currentPlayerMapPoint; // last hit -> player position
                            if (ConfigData.GetBlockHandItemType(GetTopArmBlockType()) == PlayerData.HandItemType.Gun) {
                                hitDelay = playerTopArmAnimator.effectAnimator.bullets.GetBulletLifeTime(ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint));
                            }
                            if (ControllerHelper.worldController.MineBlockWaterWithTool(hitDelay, false, hitPoint, GetTopArmBlockType(), false)) {
                                isHitSuccessful = false;
                            }
                            else if (ControllerHelper.worldController.MineBlockWithTool(hitDelay, false, hitPoint, GetTopArmBlockType(), false)) {
                                isHitSuccessful = false;
                            }
                            else if (ControllerHelper.worldController.MineBlockBackgroundWithTool(hitDelay, false, hitPoint, GetTopArmBlockType(), false)) {
                                isHitSuccessful = false;
                            }
                        }
                        }
                        else {
                            isHitSuccessful = false;
                        }

                        // Still nothing struck, so the target becomes the farthest cell in reach
                        // and the server is told of an air hit. The same point also aims the hit
                        // animation below. For example, with range 3 the target is index 2.
                        if (isHitSuccessful) {
                            hitPoint = GetNextPlayerPositionBasedOnLookDirection(hitRange - 1); // Set target to the maximum position to hit in thin air.
                            OutgoingMessages.SendHitAirMessage(hitPoint, GetTopArmBlockType());
                        }
                        // Plays whether or not something was hit, aimed at the final hitPoint with
                        // a zero arm angle. That point is the struck cell, the player's own cell,
                        // or the farthest cell in reach.
                        PlayMainAnimation(AnimationNames.Hit, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).x, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).y, 0);
                        PlayPlayerHitAudio();
                        SetPupilsDirection(Direction.Right);
                    }
                    // cooldown for action
                    else if (ConfigData.ShouldChangeHeadAnimationByMask(GetMaskBlockType())) { // change face to hit face if even hitPoint is too far away
                        // During the cooldown only the face changes; no hit, animation or message
                        // is sent.
                        playerHeadAnimator.Play(ConfigData.GetAnimationDefaultFacialExpression(AnimationNames.Hit, ConfigData.GetFaceAnimation(myPlayerData.defaultFaceAnimationIndex)), 0, 0, 0);
                        SetPupilsDirection(Direction.Right);
                    }
                }
                // left, right mouse buttons & or touch
                else if (Pointer.Count() > 0) { // also counts clicks
                    Vector3 hitPosition = Vector3.zero;
                    Vector2i hitPoint = new Vector2i(0,0);
                    // Stays false unless a branch below resolves a pointer to a world and map
                    // point. A pointer that resolves no point triggers no tool action.
                    bool isHitPointValid = false;

                    // check if EVERY TOUCH HAS EVENTS FOR multiple touch action
                    // if yes and they behave normally to one touch.
                    if (shouldCheckDoAction && !shouldCheckDoActionMultipleTouchesFlag) {
                        for (int i = 0; i < Input.touches.Length; i++) {
                            // This is set when the pointer count dropped from several to one. The
                            // remaining finger then disables actions if it rests on UI, whatever
                            // its phase.
                            if (shouldCheckDoActionMultiple) {
                                if (ControllerHelper.eventSystem.IsPointerOverGameObject(Input.touches[i].fingerId)) {
                                    shouldCheckDoAction = false;
                                    shouldCheckDoActionMultiple = false;
                                    break;
                                }
                            }
                            else {
                                // A touch that starts on UI, or while a UI element holds
                                // selection, belongs to the UI and must not also hit the world.
                                if (Input.touches[i].phase == TouchPhase.Began) {
                                    if (ControllerHelper.eventSystem.IsPointerOverGameObject(Input.touches[i].fingerId) || ControllerHelper.eventSystem.currentSelectedGameObject) {
                                        shouldCheckDoAction = false;
                                        break;
                                    }
                                }

                                // Releasing a touch while a UI element is selected also cancels,
                                // so lifting a finger off a popup does not act on the world behind
                                // it.
                                if (Input.touches[i].phase == TouchPhase.Ended && ControllerHelper.eventSystem.currentSelectedGameObject != null) {
                                    shouldCheckDoAction = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (shouldCheckDoAction) {
                        if (ControllerHelper.eventSystem.currentSelectedGameObject != null) { // UI has a focus
                            if (Pointer.Count() == 1) { // single touch

                                // With UI focused, a single pointer acts only if all of these
                                // hold: the camera is not zooming, the mouse is held rather than
                                // just released, and neither pointer id 0 nor id 1 is over a UI
                                // object.
                                if (!ControllerHelper.jalvovikCamera.isZooming &&
                                    !Input.GetMouseButtonUp(0) && Input.GetMouseButton(0) && // dont activate another action if release mouse on popup ui (besides android needs Input.GetMouseButtonUp for Jump)
                                    !ControllerHelper.eventSystem.IsPointerOverGameObject(0) &&  // finger click
                                    !ControllerHelper.eventSystem.IsPointerOverGameObject(1)) {  // mouse click
    
                                    hitPosition = ControllerHelper.mainCamera.ScreenToWorldPoint(Pointer.AvgPosition());
                                    hitPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(hitPosition);
                                    isHitPointValid = true;
                                }
                            }
                            else if (Pointer.Count() == 2) { // multitap
                                // Two pointers must stay down for doMultitouchActionTime before
                                // acting. The counter goes back to zero at the end of the method
                                // whenever fewer than two pointers remain. For example, with a 0.3
                                // s threshold at 60 fps, about 18 frames of holding pass first.
                                doMultitouchActionTimeCounter += Time.deltaTime;
                                if (doMultitouchActionTimeCounter >= doMultitouchActionTime &&
                                    !ControllerHelper.jalvovikCamera.isZooming) {

                                    if (!leftButtonUp && !rightButtonUp && !jumpButtonUp) { // dont activate another action if release mouse on popup ui (besides android needs Input.GetMouseButtonUp for Jump)
                                        // Marks an ongoing two-finger action; it is cleared at the
                                        // end of the method once fewer than two pointers remain.
                                        isDoingMultitouchAction = true;

                                        // The first of the two pointers that is not over UI
                                        // supplies the target. If both are over UI, no point is
                                        // resolved.
                                        if (!ControllerHelper.eventSystem.IsPointerOverGameObject(0)) {
                                            hitPosition = ControllerHelper.mainCamera.ScreenToWorldPoint(Pointer.Position(0));
                                            hitPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(hitPosition);
                                            isHitPointValid = true;
                                        }
                                        else if (!ControllerHelper.eventSystem.IsPointerOverGameObject(1)) {
                                            hitPosition = ControllerHelper.mainCamera.ScreenToWorldPoint(Pointer.Position(1));
                                            hitPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(hitPosition);
                                            isHitPointValid = true;
                                        }
                                    }

                                }
                            }
                        }
                        else {
                            // With no UI element focused, a single pointer acts whenever the
                            // camera is not zooming, with no mouse-button or over-UI checks.
                            if (Pointer.Count() == 1) { // single touch

                                if (!ControllerHelper.jalvovikCamera.isZooming) {
                                    hitPosition = ControllerHelper.mainCamera.ScreenToWorldPoint(Pointer.AvgPosition());
                                    hitPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(hitPosition);
                                    isHitPointValid = true;
                                }
                            }
                            else if (Pointer.Count() == 2) { // multitap
                                doMultitouchActionTimeCounter += Time.deltaTime;
                                // Here, releasing the right mouse button triggers the action at
                                // once, without waiting for the hold time.
                                if (doMultitouchActionTimeCounter >= doMultitouchActionTime ||
                                    Input.GetMouseButtonUp(1)) {

                                    if (!ControllerHelper.jalvovikCamera.isZooming) {

                                        isDoingMultitouchAction = true;

                                        if (!ControllerHelper.eventSystem.IsPointerOverGameObject(0)) {
                                            hitPosition = ControllerHelper.mainCamera.ScreenToWorldPoint(Pointer.Position(0));
                                            hitPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(hitPosition);
                                            isHitPointValid = true;
                                        }
                                        else if (!ControllerHelper.eventSystem.IsPointerOverGameObject(1)) {
                                            hitPosition = ControllerHelper.mainCamera.ScreenToWorldPoint(Pointer.Position(1));
                                            hitPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(hitPosition);
                                            isHitPointValid = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Pointer actions, like the use button, apply only while the gameplay screen
                    // is the top menu.
                    if (isHitPointValid && ControllerHelper.rootUI.GetTopMostMenuItem() == typeof (GameplayUI)) {
                        switch (ControllerHelper.worldController.selectedTool) {

                        case WorldController.SelectedTool.Fist:

                            // Uses the same cooldown field as the use button, so mixing button
                            // presses and taps cannot exceed one hit per cooldown.
                            if (myPlayerData.timeWhenPlayerCanDoNextHit <= JalvovikTime.Get()) {
                                isClickToUseFist = false;
                                myPlayerData.timeWhenPlayerCanDoNextHit = JalvovikTime.Get().AddSeconds(ConfigData.GetCooldownToUseFist());

                                float hitDelay = ConfigData.timeToWaitHitEffectForBlocks; // if total TopArm then hit can take too long -> delay action response
                                if (ConfigData.GetBlockHandItemType(GetTopArmBlockType()) == PlayerData.HandItemType.Gun) {
                                    hitDelay = playerTopArmAnimator.effectAnimator.bullets.GetBulletLifeTime(ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint));
                                }

                                // True again means nothing was struck. Only the tapped cell is
                                // tried, in the order player, AI enemy, water, block, background.
                                bool isHitSuccessful = true;
                                if (ControllerHelper.worldController.MineOtherPlayerWithTool(hitDelay, true, hitPosition, hitPoint, GetTopArmBlockType(), true)) {
                                    isHitSuccessful = false;
                                }
                                else if (AIEnemies.HitAIEnemy(hitDelay, hitPosition, hitPoint, GetTopArmBlockType())) {
                                    isHitSuccessful = false;
                                }
                                else if (ControllerHelper.worldController.MineBlockWaterWithTool(hitDelay, true, hitPoint, GetTopArmBlockType(), true)) {
                                    isHitSuccessful = false;
                                }
                                else if (ControllerHelper.worldController.MineBlockWithTool(hitDelay, true, hitPoint, GetTopArmBlockType(), true)) {
                                    isHitSuccessful = false;
                                }
                                else if (ControllerHelper.worldController.MineBlockBackgroundWithTool(hitDelay, true, hitPoint, GetTopArmBlockType(), true)) {
                                    isHitSuccessful = false;
                                }

                                // The mining calls above run before this distance check; the check
                                // only chooses the feedback. Within range, the player turns,
                                // swings toward the point with a computed arm angle, and reports
                                // an air hit if nothing was struck. Beyond range, only a too-far
                                // face is shown.
                                if (ControllerHelper.worldController.world.IsMapPointNearEnough(hitPoint, GetPlayerMapPoint(), ConfigData.GetBlockRange(GetTopArmBlockType()))) {
                                    CheckIfShouldFlipPlayer(hitPoint);
                                    PlayMainAnimation(AnimationNames.Hit, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).x, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).y, CountRotatingTopArmAngle(hitPoint));
                                    if (isHitSuccessful) {
                                        OutgoingMessages.SendHitAirMessage(hitPoint, GetTopArmBlockType());
                                    }
                                    PlayPlayerHitAudio();
                                    SetPupilsDirection(CountPupilsDirection(hitPoint));
                                }
                                else { // hit point is too far
                                    ChangeFaceToHitPointIsTooFarWithTimeToKeepOn(hitPoint);
                                }
                                // Marked for this touch; it is cleared only when every pointer is
                                // released.
                                touchIndicatorDone = true;
                            }
                            else if (ControllerHelper.worldController.world.IsMapPointNearEnough(hitPoint, GetPlayerMapPoint(), ConfigData.GetBlockRange(GetTopArmBlockType()))) {
                                CheckIfShouldFlipPlayer(hitPoint);
                                if (ConfigData.GetBlockHandItemType(GetTopArmBlockType()) == PlayerData.HandItemType.Gun) {
                                    RotateTopArm(CountRotatingTopArmAngle(hitPoint));
                                    // This holds for the current frame only; the flag is cleared
                                    // near the end of every Update.
                                    isForceTopArmRotateDone = true;
                                }
                                if (ConfigData.ShouldChangeHeadAnimationByMask(GetMaskBlockType())) {
                                    // The hit face is played only when it is not already showing,
                                    // so holding during the cooldown does not restart it every
                                    // frame.
                                    if (playerHeadAnimator.GetCurrentAnimation() != ConfigData.GetAnimationDefaultFacialExpression(AnimationNames.Hit, ConfigData.GetFaceAnimation(myPlayerData.defaultFaceAnimationIndex)))
                                    {
                                        playerHeadAnimator.Play(ConfigData.GetAnimationDefaultFacialExpression(AnimationNames.Hit, ConfigData.GetFaceAnimation(myPlayerData.defaultFaceAnimationIndex)), 0, 0, 0);
                                    }
                                    SetPupilsDirection(CountPupilsDirection(hitPoint));
                                }
                            }
                            else { // hit point is too far, stop any actions
                                ChangeFaceToHitPointIsTooFar(hitPoint);
                            }                           
                            break;

                        // The three block-layer cases share one pattern built on
                        // timeWhenPlayerCanDoNextPlaceBlock. The cooldown is spent before the
                        // inventory check, so a tap with no item, or a failed placement, still
                        // waits out the cooldown. An item is removed from inventory only when the
                        // world call reports success.
                        case WorldController.SelectedTool.SetBlockBackgroundLayer:
                            if (myPlayerData.timeWhenPlayerCanDoNextPlaceBlock <= JalvovikTime.Get()) {
                                myPlayerData.timeWhenPlayerCanDoNextPlaceBlock = JalvovikTime.Get().AddSeconds(ConfigData.GetCooldownToPlaceBlock());

                                // Background blocks are looked up under the BlockBackground
                                // inventory type; the next two cases use Elements and
                                // FluidElements.
                                bool hasItem = myPlayerData.IsItemAvailable(ControllerHelper.worldController.currentSelectedBlockType, PlayerData.InventoryItemType.BlockBackground);
                                if (hasItem) {
                                    // The wait passed in is the throw time from the arm item to
                                    // the target, so the world change lines up with the thrown
                                    // block's arrival.
                                    if (ControllerHelper.worldController.SetBlockBackgroundWithTool(ControllerHelper.worldController.currentSelectedBlockType, hitPoint, ThrowBlock.GetTimeToWait(topArmItem.transform.position, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint)))) {

                                        myPlayerData.RemoveItemFromInventory(ControllerHelper.worldController.currentSelectedBlockType, PlayerData.InventoryItemType.BlockBackground);
                                        CheckIfShouldFlipPlayer(hitPoint);
                                        // The target, block type and tool of this throw are kept
                                        // in fields so they outlive this frame. They are set
                                        // before the ThrowBlock animation starts.
                                        throwBlockTargetPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint);
                                        throwBlockBlockType = ControllerHelper.worldController.currentSelectedBlockType;
                                        throwBlockSelectedTool = ControllerHelper.worldController.selectedTool;
                                        PlayMainAnimation(AnimationNames.ThrowBlock, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).x, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).y, CountRotatingTopArmAngle(hitPoint));
                                        SetPupilsDirection(CountPupilsDirection(hitPoint));
                                        // Placing a block changes the surrounding space, so the
                                        // free-space update runs now instead of waiting for
                                        // movement.
                                        ControllerHelper.freeSpaceController.ForceUpdate();

                                    }
                                    else {
                                        // When the world call returns false, the item is kept and
                                        // the too-far face is shown instead.
                                        ChangeFaceToHitPointIsTooFarWhenTryingToSetBlock(hitPoint);
                                    }
                                }

                            }
                            break;

                        case WorldController.SelectedTool.SetBlockLayer:
                            if (myPlayerData.timeWhenPlayerCanDoNextPlaceBlock <= JalvovikTime.Get()) {
                                myPlayerData.timeWhenPlayerCanDoNextPlaceBlock = JalvovikTime.Get().AddSeconds(ConfigData.GetCooldownToPlaceBlock());

                                // Foreground blocks are taken from the Elements inventory type.
                                bool hasItem = myPlayerData.IsItemAvailable(ControllerHelper.worldController.currentSelectedBlockType, PlayerData.InventoryItemType.Elements);
                                if (hasItem) {
                                    if (ControllerHelper.worldController.SetBlockWithTool(ControllerHelper.worldController.currentSelectedBlockType, hitPoint, ThrowBlock.GetTimeToWait(topArmItem.transform.position, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint)))) { // Throw block
                                        myPlayerData.RemoveItemFromInventory(ControllerHelper.worldController.currentSelectedBlockType, PlayerData.InventoryItemType.Elements);

                                        CheckIfShouldFlipPlayer(hitPoint);
                                        throwBlockTargetPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint);
                                        throwBlockBlockType = ControllerHelper.worldController.currentSelectedBlockType;
                                        throwBlockSelectedTool = ControllerHelper.worldController.selectedTool;
                                        PlayMainAnimation(AnimationNames.ThrowBlock, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).x, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).y, CountRotatingTopArmAngle(hitPoint));
                                        SetPupilsDirection(CountPupilsDirection(hitPoint));
                                        ControllerHelper.freeSpaceController.ForceUpdate();
                                    }
                                    else {
                                        ChangeFaceToHitPointIsTooFarWhenTryingToSetBlock(hitPoint);
                                    }
                                }

                            } 
                            break;

                        case WorldController.SelectedTool.SetBlockWaterLayer:
                            if (myPlayerData.timeWhenPlayerCanDoNextPlaceBlock <= JalvovikTime.Get()) {
                                myPlayerData.timeWhenPlayerCanDoNextPlaceBlock = JalvovikTime.Get().AddSeconds(ConfigData.GetCooldownToPlaceBlock());

                                // Fluids are taken from the FluidElements inventory type.
                                bool hasItem = myPlayerData.IsItemAvailable(ControllerHelper.worldController.currentSelectedBlockType, PlayerData.InventoryItemType.FluidElements);
                                if (hasItem) {
                                    if (ControllerHelper.worldController.SetBlockWaterWithTool(ControllerHelper.worldController.currentSelectedBlockType, hitPoint, ThrowBlock.GetTimeToWait(topArmItem.transform.position, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint)))) { // Throw block
                                        myPlayerData.RemoveItemFromInventory(ControllerHelper.worldController.currentSelectedBlockType, PlayerData.InventoryItemType.FluidElements);

                                        CheckIfShouldFlipPlayer(hitPoint);
                                        throwBlockTargetPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint);
                                        throwBlockBlockType = ControllerHelper.worldController.currentSelectedBlockType;
                                        throwBlockSelectedTool = ControllerHelper.worldController.selectedTool;
                                        PlayMainAnimation(AnimationNames.ThrowBlock, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).x, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint).y, CountRotatingTopArmAngle(hitPoint));
                                        SetPupilsDirection(CountPupilsDirection(hitPoint));
                                        ControllerHelper.freeSpaceController.ForceUpdate();
                                    }
                                    else {
                                        ChangeFaceToHitPointIsTooFarWhenTryingToSetBlock(hitPoint);
                                    }
                                }

                            }
                            break;

                        case WorldController.SelectedTool.SetSeed:
                            if (myPlayerData.timeWhenPlayerCanDoNextPlaceBlock <= JalvovikTime.Get()) {
                                myPlayerData.timeWhenPlayerCanDoNextPlaceBlock = JalvovikTime.Get().AddSeconds(ConfigData.GetCooldownToPlaceBlock());

                                PlayerData.InventoryItemType itemType = PlayerData.InventoryItemType.Seed;
                                bool hasItem = myPlayerData.IsItemAvailable(ControllerHelper.worldController.currentSelectedBlockType, itemType);
                                if (hasItem) {
                                    // A false result from SetSeedWithTool shows the too-far face.
                                    if (!ControllerHelper.worldController.SetSeedWithTool(ControllerHelper.worldController.currentSelectedBlockType, hitPoint, ThrowBlock.GetTimeToWait(topArmItem.transform.position, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitPoint)))) {
                                        ChangeFaceToHitPointIsTooFarWhenTryingToSetBlock(hitPoint);
                                    }
                                }
                            }   
                            break;

                        case WorldController.SelectedTool.ToolWrench:
                            // Acts once per touch. The flag is cleared only when all pointers are
                            // lifted, so holding a finger down does not repeat the wrench every
                            // frame.
                            if (!wrenchTouchIsDone) {
                                wrenchTouchIsDone = true;

                                string hitPlayerId = string.Empty;
                                // An empty string means no other player is near enough to the
                                // touch; the else branch then tries the wrench on the block at the
                                // point.
                                hitPlayerId = NetworkPlayers.GetNearEnoughPlayerIdFromTouchPosition(hitPosition, hitPoint);
                                if (hitPlayerId != string.Empty) {
                                    ControllerHelper.audioManager.PlaySelectionClick();

                                    // These static fields are filled before the popup is built,
                                    // and the popup's title comes from playerName.
                                    ActionPopupItemsForPlayers.playerID = hitPlayerId;
                                    ActionPopupItemsForPlayers.playerName = NetworkPlayers.GetNameWithId(hitPlayerId);
                                    ActionPopupItemsForPlayers.playerOwnId = myPlayerData.playerId;
                                    ActionPopupItemsForPlayers.playersPosX = transform.position.x;
                                    ActionPopupItemsForPlayers.playersPosY = transform.position.y;

                                    // The local player's authority in this world, together with
                                    // whether the target is a friend, selects which wrench options
                                    // and actions the popup lists.
                                    PlayerAuthorityLevel playerAuthorityLevel = PlayerAuthorityLevelHelper.GetAuthorityLevelForNormalPlayer(StaticPlayer.playerData.playerId, ControllerHelper.worldController.world.GetLockWorldHelper());

                                    ActionPopupUI.SetActionPopupUI(Pointer.AvgPosition(), PeakPosition.Top, ActionPopupItemsForPlayers.playerName,
                                                                    ActionPopupItemsForPlayers.GetStringsForWrenchActionPopup(playerAuthorityLevel, FriendsUI.IsFriend(hitPlayerId)),
                                                                    ActionPopupItemsForPlayers.GetActionsForWrenchActionPopup(playerAuthorityLevel, FriendsUI.IsFriend(hitPlayerId)),
                                                                    null, null);
                                    Type visibleMenuItem = typeof(ActionPopupUI);
                                    ControllerHelper.rootUI.OnOrOffMenu(visibleMenuItem);
                                }
                                else {
                                    // Try to wrench something
                                    ControllerHelper.worldController.TryToToolWrenchBlock(hitPoint);
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }
        else if (!isResetDoneAfterDyingAnimation) {

            // Runs every frame of the death sequence until the reset below has happened.
            DeathHelper();

            // The reset happens when the Dying animation reaches its last frame, or otherwise once
            // isDeadTimeCounter passes the backup limit. The counter grows after this check. For
            // example, with a 3 s limit the reset comes on the first frame after the counter
            // exceeds 3.
            if ((playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Dying && playerTorsoAnimator.IsInLastFrame()) /*anim failsafe*/ || isDeadTimeCounter > ConfigData.playerIsDeadBackupTimerCheck) {
                isDeadTimeCounter = 0;
                ResetPlayer();
                // Keeps this branch, and DeathHelper, from running on later frames.
                isResetDoneAfterDyingAnimation = true;
            }

            isDeadTimeCounter += Time.deltaTime;
        }

        if (Pointer.Count() < 2) { // EVERY POINTER events outside.
            isDoingMultitouchAction = false;
            // Resetting when fewer than two pointers remain means every two-finger hold times from
            // zero. A lone finger left after a two-finger hold does not keep the action running.
            doMultitouchActionTimeCounter = 0f;
        }

        SetPupils();
        UpdateEyeLids();

        // With nothing touching or clicking, every on-screen button flag is dropped, so a button
        // whose release was missed does not stay pressed.
        if (Pointer.Count() == 0) {
            leftButton = false;
            rightButton = false;
            jumpButton = false;
            useButton = false;
        }

        // Cleared every frame after the input handling, so a forced arm rotation lasts only the
        // frame it was set in.
        isForceTopArmRotateDone = false;

        // Prepares the gating flags for the next frame's check at the top of the pointer branch.
        // With no pointers, everything resets for a fresh touch. With several pointers, the check
        // is suspended. Going back to one pointer after several makes the remaining finger be
        // checked once against the UI.
        if (Pointer.Count() == 0) {
            shouldCheckDoAction = true;
            shouldCheckDoActionMultiple = false;
            shouldCheckDoActionMultipleTouchesFlag = false;
            touchIndicatorDone = false;
            wrenchTouchIsDone = false;
        }
        else if (Pointer.Count() > 1) {
            shouldCheckDoAction = true;
            shouldCheckDoActionMultipleTouchesFlag = true;
        }
        else if (Pointer.Count() == 1 && shouldCheckDoActionMultipleTouchesFlag) {
            shouldCheckDoAction = true;
            shouldCheckDoActionMultiple = true;
            shouldCheckDoActionMultipleTouchesFlag = false;
        }

        // A one-frame flag, cleared at the end of every Update.
        skipFirstFallPlayerDust = false;

        if (!isDead) {
            // Runs only while alive, after all of this frame's actions.
            CheckDeathByCollider(); // last
        }
    }

}
