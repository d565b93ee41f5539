/*
 * Runs the player's timed interactions with the block they stand on, respawn and resurrection,
 * damage from blocks and AI enemies, warps and portal travel, and the speech, trade and name-label
 * displays. Local changes are usually paired with an OutgoingMessages call so the server sees the
 * same state. ResetFunctionalityLocal and ResetValuesAfterWarp share one reset sequence: the
 * camera, the free-space start point, animations, velocities and every input flag. Portal travel
 * branches by target: inside the current world it hands a target map point to the teleport effect.
 * Across worlds it asks SceneLoader and falls back to GoFromPortalAnotherWorldFailed if the join
 * is refused.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;
using Kernys.Bson;

public partial class Player : MonoBehaviour {

    /// <summary>
    /// Adds frame time only while the torso is Idle and the cooldown has not been reached, so any
    /// other torso animation pauses the count. The branches below run on the one frame the counter
    /// crosses the threshold. Nothing here resets it, so the outer condition stays false after that
    /// frame.
    /// </summary>
    private void CheckBlockInteractionLocalPlayer() {
        if (this.cooldownCounterToActivateBlockInteraction < this.cooldownTimeToActivateBlockInteraction && this.playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Idle) {
            this.cooldownCounterToActivateBlockInteraction += Time.deltaTime;
            if (this.cooldownCounterToActivateBlockInteraction >= this.cooldownTimeToActivateBlockInteraction) {
                // Sit-down blocks take priority over hide blocks. Either kind that needs a
                // reservation claims the tile only if IsReservedBlockFree allows it, so a tile
                // already held by someone is left alone.
                if (ConfigData.CanSitDownToBlock(this.currentPlayerPositionBlockType)) {
                    if (ControllerHelper.worldController.world.IsReservedBlockFree(this.currentPlayerMapPoint)) {
                        // The tile is remembered so later input can find it. It is marked occupied
                        // by this player's id through IReservedPosition, and the changed world
                        // item is broadcast together with the tool usable for that block type.
                        this.reservedMapPointWhenBlocksNeedInput = this.currentPlayerMapPoint;
                        ((IReservedPosition)ControllerHelper.worldController.world.worldItemsData[this.reservedMapPointWhenBlocksNeedInput.x][this.reservedMapPointWhenBlocksNeedInput.y]).SetIsPlayerIn(true);
                        ((IReservedPosition)ControllerHelper.worldController.world.worldItemsData[this.reservedMapPointWhenBlocksNeedInput.x][this.reservedMapPointWhenBlocksNeedInput.y]).SetPlayerId(StaticPlayer.playerData.playerId);
                        this.DoSitAnimation();
                        this.doBlocksNeedInputAfterReserved = true;
                        // The third argument is a distance from the local player, and it is 0 when
                        // this player is local.
                        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GoInTo, this.currentPlayerPositionBlockType, this.isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(this.myTransform));
                        OutgoingMessages.SendWorldItemUpdateMessage(this.reservedMapPointWhenBlocksNeedInput, ControllerHelper.worldController.world.worldItemsData[this.reservedMapPointWhenBlocksNeedInput.x][this.reservedMapPointWhenBlocksNeedInput.y], ConfigData.GetToolUsableForBlock(ControllerHelper.worldController.world.worldItemsData[this.reservedMapPointWhenBlocksNeedInput.x][this.reservedMapPointWhenBlocksNeedInput.y].blockType));
                    }
                } else if (ConfigData.GetHidePlayerBlock(this.currentPlayerPositionBlockType)) {
                    // Only Coffin and Sargophagus reserve the tile and stop its sprite animation.
                    // Any other hide block just makes the player invisible, with no reservation,
                    // sound or message.
                    if (this.currentPlayerPositionBlockType == World.BlockType.Coffin || this.currentPlayerPositionBlockType == World.BlockType.Sargophagus) {
                        if (ControllerHelper.worldController.world.IsReservedBlockFree(this.currentPlayerMapPoint)) {
                            this.reservedMapPointWhenBlocksNeedInput = this.currentPlayerMapPoint;
                            ((IReservedPosition)ControllerHelper.worldController.world.worldItemsData[this.reservedMapPointWhenBlocksNeedInput.x][this.reservedMapPointWhenBlocksNeedInput.y]).SetIsPlayerIn(true);
                            ((IReservedPosition)ControllerHelper.worldController.world.worldItemsData[this.reservedMapPointWhenBlocksNeedInput.x][this.reservedMapPointWhenBlocksNeedInput.y]).SetPlayerId(StaticPlayer.playerData.playerId);
                            this.DoInvisibleAnimation(true);
                            this.doBlocksNeedInputAfterReserved = true;
                            ControllerHelper.worldController.DeactivateSpriteAnimation(this.reservedMapPointWhenBlocksNeedInput);
                            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GoInTo, this.currentPlayerPositionBlockType, this.isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(this.myTransform));
                            OutgoingMessages.SendWorldItemUpdateMessage(this.reservedMapPointWhenBlocksNeedInput, ControllerHelper.worldController.world.worldItemsData[this.reservedMapPointWhenBlocksNeedInput.x][this.reservedMapPointWhenBlocksNeedInput.y], ConfigData.GetToolUsableForBlock(ControllerHelper.worldController.world.worldItemsData[this.reservedMapPointWhenBlocksNeedInput.x][this.reservedMapPointWhenBlocksNeedInput.y].blockType));
                        }
                    } else {
                        this.DoInvisibleAnimation(true);
                    }
                }
            }
        }
    }


    /// <summary>
    /// With the network client disabled, the reset happens at once at the world's spawn position.
    /// Otherwise the reset waits in a coroutine until resurrection is allowed.
    /// </summary>
    public void ResetPlayer() {
        if (ControllerHelper.worldController.isNetworkClientDisabled) {
            this.ResetFunctionalityLocal(ControllerHelper.worldController.world.GetPlayerSpawnPosition());
        } else {
            StartCoroutine(this.ResurrectIfAllowed());
        }
    }


    /// <summary>
    /// Polls every 0.1 s until allowedToResurrect is true. It then clears the flag so the next
    /// death waits again, resets at respawnMapPoint and tells the server with the current time.
    /// </summary>
    private IEnumerator ResurrectIfAllowed() {
        while (!this.allowedToResurrect) {
            yield return new WaitForSeconds(0.1f);
        }
        this.allowedToResurrect = false;
        this.ResetFunctionalityLocal(this.respawnMapPoint);
        OutgoingMessages.SendResurrect(JalvovikTime.Get(), this.respawnMapPoint);
    }


    /// <summary>
    /// Restores the alive state at a map point: appearance, position, health, animation, physics
    /// and input. It also sets justWarped.
    /// </summary>
    public void ResetFunctionalityLocal(BasicTypes.Vector2i respawnPoint) {
        this.SetPlayerAlpha(ConfigData.playerNormalAlpha);
        this.SetPlayerSkinHueSatBright(ConfigData.GetSkinColor(this.myPlayerData.skinColorIndex));
        this.SetPlayerEyebrowsHueSatBright(ConfigData.GetEyebrowsColor(this.myPlayerData.skinColorIndex));
        this.SetPlayerEyeballsHueSatBright(ConfigData.playerNormalEyeballsHueSatBright);
        // The camera and FreeSpaceController are updated after the move because both read the new
        // position. The free-space start point is the transform position converted back to a map
        // point.
        this.myTransform.position = ControllerHelper.worldController.ConvertPlayerMapPointToWorldPoint(respawnPoint);
        ControllerHelper.jalvovikCamera.ForceUpdatePosition();
        ControllerHelper.freeSpaceController.SetPlayerInitMapPoint(ControllerHelper.worldController.ConvertWorldPointToMapPoint(this.myTransform.position), FreeSpaceController.cooldownToStopIsPlayerMovedOutFromInitMapPointCheckShort);
        this.myPlayerData.ResetHealth();
        this.isDead = false;
        this.ResetAnimationsToIdle();
        this.deltaMovement = Vector3.zero;
        this.velocity = Vector3.zero;
        this.playerCharacterController2D.velocity = this.velocity;
        this.lastFrameVelocityY = 0f;
        // Every button state, including the Down/Up edges, is cleared so a press held at death or
        // warp does not carry into the new spawn.
        this.leftButton = false;
        this.leftButtonDown = false;
        this.leftButtonUp = false;
        this.rightButton = false;
        this.rightButtonDown = false;
        this.rightButtonUp = false;
        this.jumpButton = false;
        this.jumpButtonDown = false;
        this.jumpButtonUp = false;
        this.useButton = false;
        this.useButtonDown = false;
        this.useButtonUp = false;
        this.isJumpLanding = false;
        this.isDoubleJumpFirstJumpDone = false;
        this.isSwimming = false;
        this.justWarped = true;
        this.deathByColliderInColliderTimeCounter = 0f;
        if (this.playerDust != null) {
            this.playerDust.Deactivate();
        }
        if (ControllerHelper.worldController.selectedTool == WorldController.SelectedTool.ToolWrench) {
            ControllerHelper.playerNamesManager.ShowAllWrenches();
        }
        // Arriving on a portal plays the teleport-in effect plus the entrance portal animation. A
        // checkpoint plays only the teleport-in effect, and any other block plays neither.
        if (ConfigData.IsBlockPortal(ControllerHelper.worldController.world.GetBlockType(respawnPoint))) {
            ControllerHelper.teleportController.ActivateIn(this.myGameObject, ControllerHelper.worldController.world.GetBlockType(respawnPoint));
            ControllerHelper.worldController.ActivateEntrancePortalAnimation(respawnPoint);
        } else if (ConfigData.IsBlockCheckPoint(ControllerHelper.worldController.world.GetBlockType(respawnPoint))) {
            ControllerHelper.teleportController.ActivateIn(this.myGameObject, ControllerHelper.worldController.world.GetBlockType(respawnPoint));
        }
    }


    /// <summary>
    /// Flips the player toward the touched point and, if the mask allows face changes, shows the
    /// "too far" expression. Unlike ChangeFaceToHitPointIsTooFar, it also locks that expression on
    /// the head animator for the configured time and sets the not-near-enough flag. The pupils are
    /// aimed at the point even when the expression is already showing.
    /// </summary>
    private void ChangeFaceToHitPointIsTooFarWithTimeToKeepOn(BasicTypes.Vector2i touchMapPoint) {
        this.CheckIfShouldFlipPlayer(touchMapPoint);
        if (ConfigData.ShouldChangeHeadAnimationByMask(this.GetMaskBlockType())) {
            if (this.playerHeadAnimator.GetCurrentAnimation() != ConfigData.GetAnimationDefaultFacialExpression(ConfigData.forceKeepHeadAnimationWhenPlayerHitPointIsTooFar, ConfigData.GetFaceAnimation(this.myPlayerData.defaultFaceAnimationIndex))) {
                this.playerHeadAnimator.Play(ConfigData.GetAnimationDefaultFacialExpression(ConfigData.forceKeepHeadAnimationWhenPlayerHitPointIsTooFar, ConfigData.GetFaceAnimation(this.myPlayerData.defaultFaceAnimationIndex)));
                this.playerHeadAnimator.SetKeepThisAnimationOnCooldownCounter(ConfigData.forceKeepHeadTimeWhenPlayerHitPointIsTooFar);
                this.playerHeadAnimator.SetNotNearEnoughFaceAnimationIsOn(true);
            }
            this.SetPupilsDirection(this.CountPupilsDirection(touchMapPoint));
        }
    }


    /// <summary>
    /// Same flip, expression and pupil aim as ChangeFaceToHitPointIsTooFarWithTimeToKeepOn, but
    /// with no keep-on time and no flag, so the head animator may replace the face at once.
    /// </summary>
    private void ChangeFaceToHitPointIsTooFar(BasicTypes.Vector2i touchMapPoint) {
        this.CheckIfShouldFlipPlayer(touchMapPoint);
        if (ConfigData.ShouldChangeHeadAnimationByMask(this.GetMaskBlockType())) {
            if (this.playerHeadAnimator.GetCurrentAnimation() != ConfigData.GetAnimationDefaultFacialExpression(ConfigData.forceKeepHeadAnimationWhenPlayerHitPointIsTooFar, ConfigData.GetFaceAnimation(this.myPlayerData.defaultFaceAnimationIndex))) {
                this.playerHeadAnimator.Play(ConfigData.GetAnimationDefaultFacialExpression(ConfigData.forceKeepHeadAnimationWhenPlayerHitPointIsTooFar, ConfigData.GetFaceAnimation(this.myPlayerData.defaultFaceAnimationIndex)));
            }
            this.SetPupilsDirection(this.CountPupilsDirection(touchMapPoint));
        }
    }


    /// <summary>
    /// Has an empty body, so calling it has no effect.
    /// </summary>
    private void ChangeFaceToHitPointIsTooFarWhenTryingToSetBlock(BasicTypes.Vector2i touchMapPoint) {
    }


    public void PlayPlayerHitAudio() {
        // A held gun plays PlayerShoot and anything else plays PlayerHit. Both are keyed by the
        // top-arm block type.
        if (ConfigData.GetBlockHandItemType(this.GetTopArmBlockType()) == PlayerData.HandItemType.Gun) {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PlayerShoot, this.GetTopArmBlockType(), this.isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(this.myTransform));
        } else {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PlayerHit, this.GetTopArmBlockType(), this.isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(this.myTransform));
        }
    }


    /// <summary>
    /// Reports the block damage to the server first, then applies the configured hit force for that
    /// block locally. Returns true when the hit killed the player.
    /// </summary>
    public bool HitPlayer(World.BlockType blocktype) {
        OutgoingMessages.HitDamageBlock(blocktype, JalvovikTime.Get());
        return this.HitPlayer(ConfigData.GetHitForce(blocktype), blocktype);
    }


    public bool HitPlayer(int hitForce, World.BlockType hitFromBlockBlockType) {
        // A true result from PlayerData.HitPlayer is treated as death: the player is killed
        // locally and a forced kill by this block type is sent.
        if (this.myPlayerData.HitPlayer(hitForce)) {
            this.KillPlayer(hitFromBlockBlockType);
            OutgoingMessages.ForceKillPlayerByBlockHit(hitFromBlockBlockType, JalvovikTime.Get());
            return true;
        }
        return false;
    }


    /// <summary>
    /// Depends only on isDead; no time counter is checked.
    /// </summary>
    public bool CanGiveAIEnemyDamageByTimeCounter() {
        return !isDead;
    }

    /// The enemy's damage model gives the damage against what the player wears.
    public void HitPlayerFromAIEnemy(AIBase aiBase, AIDamageModelType damageType) {
        bool wasCritical;
        // Damage comes from the AI's current damage model, compared against the block types in the
        // player's hot spots.
        int damage = aiBase.GetCurrentAIDamageModel().DamagePlayerBasedOnArmor(myPlayerData.hotSpotsBlockTypes, out wasCritical);
        // Block type None marks the hit as not coming from a block. The stagger animation and
        // knockback run only when the player survives. The knockback source is the AI's tile
        // position times the tile size, for example tile (3, 2) with 0.32-unit tiles gives (0.96,
        // 0.64).
        if (!HitPlayer(damage, World.BlockType.None)) {
            DoTakeHitNotStunnedAnimation(true);
            AIEnemyTouchKnockbackHelper(new Vector3(aiBase.GetX() * ConfigData.tileSizeX, aiBase.GetY() * ConfigData.tileSizeY), damageType);
        }
    }

    /// Takes off what the player wears or holds of an item that leaves the inventory.
    public void StripItemOnInventoryRemove(PlayerData.InventoryKey ik) {
        // Items the player is not wearing need no change.
        if (!myPlayerData.DoPlayerWearWearable(ik.blockType)) {
            return;
        }
        // Wearables go back to the default for that slot and weapons are cleared to None. Other
        // item types are left as they are.
        if (ik.itemType == PlayerData.InventoryItemType.WearableItem) {
            ChangeWearableToDefault(ik.blockType, true);
        } else if (ik.itemType == PlayerData.InventoryItemType.Weapon) {
            ChangeWeapon(World.BlockType.None);
        }
    }

    public void DoLevelUpEffects(int newLevel) {
        // Only the local player hears the level-up sound, but the star effect appears over every
        // player.
        if (this.isLocalPlayer) {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.LevelUpPlayer);
        }
        // The effect starts 0.16 units above the player and is parented to them so it follows
        // their movement. Its label joins the translated prefix with the level, so level 5 reads
        // "LEVEL UP: 5" in English.
        GameObject levelUpEffect = Instantiate(ControllerHelper.particleManager.levelUpStarsPrefab, this.myTransform.position + new Vector3(0f, 0.16f, 0f), ControllerHelper.particleManager.levelUpStarsPrefab.transform.rotation);
        levelUpEffect.transform.parent = this.myTransform;
        levelUpEffect.GetComponentInChildren<DestroyTextAnimation>().SetText(TextManager.GetText("LEVEL UP: ") + newLevel);
    }


    /// <summary>
    /// Covers the same physics, input and animation reset as ResetFunctionalityLocal. It leaves
    /// health, colours and justWarped untouched, so a warp does not heal or restyle the player.
    /// </summary>
    private void ResetValuesAfterWarp() {
        ControllerHelper.jalvovikCamera.ForceUpdatePosition();
        ControllerHelper.freeSpaceController.SetPlayerInitMapPoint(ControllerHelper.worldController.ConvertWorldPointToMapPoint(this.myTransform.position), FreeSpaceController.cooldownToStopIsPlayerMovedOutFromInitMapPointCheckShort);
        this.PlayMainAnimation(AnimationNames.Move);
        this.ResetAnimationsToIdle();
        this.deltaMovement = Vector3.zero;
        this.velocity = Vector3.zero;
        this.playerCharacterController2D.velocity = this.velocity;
        this.lastFrameVelocityY = 0f;
        this.leftButton = false;
        this.leftButtonDown = false;
        this.leftButtonUp = false;
        this.rightButton = false;
        this.rightButtonDown = false;
        this.rightButtonUp = false;
        this.jumpButton = false;
        this.jumpButtonDown = false;
        this.jumpButtonUp = false;
        this.useButton = false;
        this.useButtonDown = false;
        this.useButtonUp = false;
        this.isJumpLanding = false;
        this.isDoubleJumpFirstJumpDone = false;
        this.isSwimming = false;
        this.deathByColliderInColliderTimeCounter = 0f;
        if (this.playerDust != null) {
            this.playerDust.Deactivate();
        }
    }


    /// <summary>
    /// The position is set before the reset because the camera and free-space steps read the
    /// transform.
    /// </summary>
    public void WarpPlayer(Vector3 newPos) {
        this.myTransform.position = newPos;
        this.justWarped = true;
        this.ResetValuesAfterWarp();
    }


    /// <summary>
    /// Only Portal and VortexPortal blocks that have item data lead anywhere; every other case
    /// returns with no effect.
    /// </summary>
    public void GoFromPortal(BasicTypes.Vector2i mapPoint) {
        if (ControllerHelper.worldController.world.GetBlockType(mapPoint) == World.BlockType.Portal || ControllerHelper.worldController.world.GetBlockType(mapPoint) == World.BlockType.VortexPortal) {
            WorldItemBase portalData = ControllerHelper.worldController.world.GetWorldItemData(mapPoint);
            if (portalData != null) {
                // An empty target world or one equal to the current world name ignoring case, such
                // as "alpha" against "ALPHA", counts as this world. Then the destination is the
                // portal whose entry id matches the target. It falls back to the world start
                // position when the id is empty or no such portal exists.
                if (((IPortal)portalData).GetTargetWorldID() == string.Empty || ((IPortal)portalData).GetTargetWorldID().ToUpper().Equals(ControllerHelper.worldController.world.worldName.ToUpper())) {
                    if (((IPortal)portalData).GetTargetEntryPointID() == string.Empty) {
                        this.GoFromPortalThisWorldHelper(mapPoint, ControllerHelper.worldController.world.GetPlayerStartPosition());
                    } else {
                        WorldItemBase targetPortalItemBase = ControllerHelper.worldController.world.GetPortalByEntryPointID(((IPortal)portalData).GetTargetEntryPointID());
                        if (targetPortalItemBase != null) {
                            this.GoFromPortalThisWorldHelper(mapPoint, ControllerHelper.worldController.world.GetWorldItemDataMapPoint(targetPortalItemBase.itemId));
                        } else {
                            this.GoFromPortalThisWorldHelper(mapPoint, ControllerHelper.worldController.world.GetPlayerStartPosition());
                        }
                    }
                } else {
                    if (((IPortal)portalData).GetTargetEntryPointID() == string.Empty) {
                        this.GoFromPortalAnotherWorldHelper(mapPoint, ((IPortal)portalData).GetTargetWorldID(), string.Empty);
                    } else {
                        this.GoFromPortalAnotherWorldHelper(mapPoint, ((IPortal)portalData).GetTargetWorldID(), ((IPortal)portalData).GetTargetEntryPointID());
                    }
                }
            }
        }
    }


    /// <summary>
    /// Records the target as the last vortex map point and places the world controller's player
    /// half a tile below the centre of the portal tile. It then starts the teleport-out effect in
    /// same-world mode and gives the target point to the returned teleport, if there is one. The
    /// server is told the portal was used.
    /// </summary>
    private void GoFromPortalThisWorldHelper(BasicTypes.Vector2i currentMapPoint, BasicTypes.Vector2i targetMapPoint) {
        this.lastMapPointInVortexPortal = targetMapPoint;
        ControllerHelper.worldController.player.transform.position = ControllerHelper.worldController.ConvertMapPointToWorldPoint(currentMapPoint) - new Vector3(0f, ConfigData.tileSizeY * 0.5f, 0f);
        Teleport targetTeleport = ControllerHelper.teleportController.ActivateOut(ControllerHelper.worldController.player.gameObject, ControllerHelper.worldController.world.GetBlockType(currentMapPoint), true);
        if (targetTeleport != null) {
            targetTeleport.SetTargetMapPointScaleOutInToCurrentWorld(targetMapPoint);
        }
        OutgoingMessages.SendPlayerActivateOutPortal(currentMapPoint);
    }


    private void GoFromPortalAnotherWorldHelper(BasicTypes.Vector2i currentMapPoint, string targetWorldID, string targetEntryPointID) {
        ControllerHelper.worldController.player.transform.position = ControllerHelper.worldController.ConvertMapPointToWorldPoint(currentMapPoint) - new Vector3(0f, ConfigData.tileSizeY * 0.5f, 0f);
        // The cross-world teleport-out passes false and ignores its return value, since the
        // destination is handled by the scene loader.
        ControllerHelper.teleportController.ActivateOut(ControllerHelper.worldController.player.gameObject, ControllerHelper.worldController.world.GetBlockType(currentMapPoint), false);
        if (ControllerHelper.audioManager != null) {
            ControllerHelper.audioManager.FadeOutMusic();
        }
        // A player who has not finished the tutorial is marked complete, the completion is
        // recorded, and they are sent to the main menu instead of the target world. SceneLoader
        // only runs for players who have finished it.
        if (StaticPlayer.playerData.GetTutorialState() != PlayerData.TutorialState.TutorialCompleted) {
            DeltaDNAHelper.Instance.RecordTutorialComplete();
            StaticPlayer.playerData.ChangeTutorialState(PlayerData.TutorialState.TutorialCompleted);
            ControllerHelper.worldButtonsUI.GoToMainMenu(0.2f);
        } else {
            // GoFromPortalAnotherWorldFailed is the callback used when the join is refused.
            SceneLoader.CheckIfWeCanGoFromWorldToWorld(targetWorldID, targetEntryPointID, GoFromPortalAnotherWorldFailed);
        }
    }


    /// <summary>
    /// If the player still stands on a portal block, they are revived there, the portal is marked
    /// as the last vortex point and the entry and an exact position are sent. Otherwise ResetPlayer
    /// runs, which may wait for resurrection permission when online. Either way the loading screen
    /// is hidden and the join result is shown as a notification.
    /// </summary>
    private void GoFromPortalAnotherWorldFailed(WorldJoinResult worldJoinResult) {
        if (ConfigData.IsBlockPortal(ControllerHelper.worldController.world.GetBlockType(this.currentPlayerMapPoint))) {
            this.ResetFunctionalityLocal(this.currentPlayerMapPoint);
            this.lastMapPointInVortexPortal = this.currentPlayerMapPoint;
            OutgoingMessages.SendPlayerActivateInPortal(this.currentPlayerMapPoint);
            OutgoingMessages.SendPlayerPosition(this.GetMovementAsBSON(false));
        } else {
            this.ResetPlayer();
        }
        LoadingScreenController.HideLoading();
        ControllerHelper.notificationController.MakeNotification(worldJoinResult, this.currentPlayerMapPoint);
    }


    /// <summary>
    /// Returns this player's render texture slot to the shared PlayerRendering, if it still exists.
    /// A speech bubble is hidden here only for remote players.
    /// </summary>
    private void OnDestroy() {
        if (ControllerHelper.playerRendering != null) {
            ControllerHelper.playerRendering.SetTexturePointIndexFree(this.playerRendererHelperTexturePointIndex);
        }
        if (this.activeSpeechBubble != null && !this.isLocalPlayer) {
            this.activeSpeechBubble.Hide(true);
        }
    }


    /// <summary>
    /// Hides any bubble whenever the player is disabled, local or not.
    /// </summary>
    void OnDisable() {
        if (this.activeSpeechBubble != null) {
            this.activeSpeechBubble.Hide(true);
        }
    }


    /// <summary>
    /// Builds TextMeshPro rich text with the country flag sprite, the name, the clan in a fixed
    /// colour, and a trailing wrench sprite. For example, country 1, name N and clan C give
    /// &lt;sprite="FlagAtlas"name="1"&gt;N &lt;#FF00CE&gt;C&lt;sprite="FlagAtlas"name="wrench"&gt;.
    /// </summary>
    public void SetPlayerNameLabelInfo(string name, string clan, Int16 countryCode) {
        string clanColor = "#FF00CE";
        StringBuilder text = new StringBuilder("<sprite=\"FlagAtlas\"name=");
        text.Append("\"" + countryCode + "\">" + name + " <" + clanColor + ">" + clan + "<sprite=\"FlagAtlas\"name=\"wrench\">");
        this.playerNameTextMeshPro.SetText(text.ToString());
    }


    public void SetThrowBlockTargetPosition(Vector3 newPosition) {
        this.throwBlockTargetPosition = newPosition;
    }


    public void SetThrowBlockBlockType(World.BlockType blockType) {
        this.throwBlockBlockType = blockType;
    }


    public void SetThrowBlockSelectedTool(WorldController.SelectedTool selectedTool) {
        this.throwBlockSelectedTool = selectedTool;
    }


    public void ShowWrench() {
        // Only remote players' wrench icons are toggled, and only if one is assigned.
        if (!this.isLocalPlayer && this.wrenchGameObject != null) {
            this.wrenchGameObject.SetActive(true);
        }
    }


    public void HideWrench() {
        if (!this.isLocalPlayer && this.wrenchGameObject != null) {
            this.wrenchGameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Drops the reference without hiding it, so the next ShowSpeechBubble fetches a fresh bubble
    /// from SpeechBubbleManager.
    /// </summary>
    public void ClearSpeechBubble() {
        this.activeSpeechBubble = null;
    }


    /// <summary>
    /// Does nothing while the player object is inactive. An existing bubble is reused for the new
    /// text.
    /// </summary>
    public void ShowSpeechBubble(string bubbleText) {
        if (this.myGameObject.activeSelf) {
            if (this.activeSpeechBubble == null) {
                this.activeSpeechBubble = SpeechBubbleManager.GetAvailableSpeechBubble();
            }
            this.activeSpeechBubble.Show(this, bubbleText);
            // Display time grows sub-linearly with text length as length^0.45. For example, 20
            // characters gives about 3.85, 100 gives about 7.94, and an empty string gives 0.
            float timerValue = (float)System.Math.Pow(bubbleText.Length, 0.45f);
            StartCoroutine(this.activeSpeechBubble.WaitForBubbleTimer(timerValue));
            // The talking expression lasts as long as the bubble and is skipped when the mask
            // blocks face changes or the player is Invisible.
            if (ConfigData.ShouldChangeHeadAnimationByMask(this.GetMaskBlockType()) && this.GetCurrentAnimation() != AnimationNames.Invisible) {
                this.SetFacialExpression(ConfigData.GetFacialExpressionTalkAnimation(this.playerHeadAnimator.GetCurrentAnimation()), timerValue);
            }
        }
    }


    /// <summary>
    /// Unlike ClearSpeechBubble, this hides the trade bubble before dropping it.
    /// </summary>
    public void ClearTradeBubble() {
        this.HideTradeBubble();
        this.activeTradeBubble = null;
    }


    /// <summary>
    /// Works like ShowSpeechBubble but with no text. The bubble's timer coroutine is started
    /// without a duration.
    /// </summary>
    public void ShowTradeBubble() {
        if (this.myGameObject.activeSelf) {
            if (this.activeTradeBubble == null) {
                this.activeTradeBubble = SpeechBubbleManager.GetAvailableTradeBubble();
            }
            this.activeTradeBubble.Show(this);
            StartCoroutine(this.activeTradeBubble.WaitForBubbleTimer());
        }
    }


    public void HideTradeBubble() {
        if (this.activeTradeBubble != null) {
            this.activeTradeBubble.Hide(false);
        }
    }


    /// <summary>
    /// Packs the position, current time, animation and last direction as ints, plus whether this is
    /// a teleport, into the BSON message used for position updates.
    /// </summary>
    public BSONObject GetMovementAsBSON(bool teleport) {
        return PlayerBsonHelper.GetMovementAndTimestampAsBSON(this.myTransform.position, JalvovikTime.Get(), (int)this.GetCurrentAnimation(), (int)this.lastPlayerDirection, teleport);
    }


    public AnimatorJalvovik GetTorsoAnimator() {
        return this.playerTorsoAnimator;
    }


    public float GetHeadForceKeepOnTime() {
        return this.headForceKeepOnTime;
    }


    public AnimatorJalvovik GetHeadAnimator() {
        return this.playerHeadAnimator;
    }


    public AnimationNames GetHeadAnimation() {
        return this.headAnimation;
    }
}
