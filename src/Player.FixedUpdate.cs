/*
 * Runs the player's per-physics-step logic. Every player first refreshes the blocks around it,
 * checks water splashes and, when it has player data, doors; remote players then only apply hits
 * and stop, while the local player, once in a room, goes on to portals, checkpoints and block
 * physics. The block types below, above, beside and at the player feed ConfigData lookups for
 * damping, jump heights, gravity, run speed, fall limits and hazard bounces. Input flags and last
 * step's velocity then set horizontal speed, jumps, rocket fuel, wind and fall limits, and the
 * result goes to playerCharacterController2D.move. The controller's velocity is kept for the next
 * step, and the one-frame button flags are cleared last.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class Player : MonoBehaviour {
	//Sets the current player block for below, above, right, left and his feet (only if the player is not swimming)
	//Also saves the player's block position.
	//Sets the player's current chunk. The current chunk is the one his feet block position is.
	void FixedUpdate () {
		// Must run first: every block type and map point read later in this step (below, above,
		// left, right, at the player and the water type) comes from these positions.
		SetCurrentPlayerPositions();
		CheckWaterSplash();
		
		if (myPlayerData != null) {
			CheckDoors(myPlayerData);	
		}
		
		// Remote players stop here after applying hits, so none of the physics, input or
		// button-flag clearing below runs for them.
		if (!isLocalPlayer) { //my local player does this at movement method
			TakeHitHelper();
			return;
		}
		
		// Leaving early here also skips the button-flag clearing at the end, so Down/Up flags stay
		// set until a step runs while in a room.
		if (ControllerHelper.networkClient.playerConnectionStatus != PlayerConnectionStatus.InRoom) { //player is out of room
			return;
		}
		
		CheckShouldResetIsStunned();
		
		CheckBlockInteractionLocalPlayer();
		if (!isDead) {
			CheckPortals();	
		}
		CheckMapPointChange();
		CheckCheckPoints();
		
		TakeHitHelper();
		
		
		// Ground damping depends on the block under the feet. It is used later as the lerp factor
		// toward the target run speed while grounded.
		groundDamping = ConfigData.GetBlockGroundDamping(currentPlayerPositionBelowBlockType);
		if (playerCharacterController2D.isGrounded) {
			//Here we effect the player by jumping over another block type
			if ((ConfigData.IsBlockSpring(currentPlayerPositionBelowBlockType) && lastFrameVelocityY >= ConfigData.velocityYWhenActivatingSpring) ||
				(ConfigData.IsBlockElastic(currentPlayerPositionBelowBlockType) && lastFrameVelocityY >= ConfigData.velocityYWhenActivatingSpring)) {
				// A spring or elastic block reached with lastFrameVelocityY at or above the
				// activation threshold does not bounce. The jump height then comes from the block
				// at the player's own position, not from the spring below.
				jumpNormalHeight = ConfigData.GetBlockJumpHeight(currentPlayerPositionBlockType, false);
			} else if (ConfigData.IsBlockHot(currentPlayerPositionBelowBlockType) && ShouldBelowBlockDoHot() == false) {
				// A hot block that ShouldBelowBlockDoHot says is not active behaves like soil for
				// jump height.
				jumpNormalHeight = ConfigData.GetBlockJumpHeight(World.BlockType.SoilBlock, false);
			} else {
				jumpNormalHeight = ConfigData.GetBlockJumpHeight(currentPlayerPositionBelowBlockType, false);
			}
		} else { //in air
			// In the air there is no block below to stand on, so the block the player occupies
			// decides the jump height.
			jumpNormalHeight = ConfigData.GetBlockJumpHeight(currentPlayerPositionBlockType, false);
		}
		jumpMinHeight = ConfigData.GetPlayerJumpMinHeight(currentPlayerPositionBelowBlockType, jumpMode);
		
		
		// Swimming depends only on the water type at the player's position. When swimming, gravity
		// and run speed come from that water type; otherwise gravity comes from the occupied block
		// and run speed from the block below.
		isSwimming = ConfigData.IsBlockSwimming(currentPlayerPositionBlockWaterType);
		if (isSwimming) {
			gravity = ConfigData.GetBlockGravity(currentPlayerPositionBlockWaterType);
			runSpeed = ConfigData.GetBlockRunSpeed(currentPlayerPositionBlockWaterType);
			
			if (isDead == false) {
				// With no forced head animation and no override allowed, the talking hold-breath
				// face is used, and its cooldown counter is kept so an ongoing talk is not cut
				// short. Otherwise the plain hold-breath face is set, unless a talk animation is
				// being forced.
				if (headForceKeepOnTime == 0 && playerHeadAnimator.CanOverrideAnimation() == false) {
					if (playerHeadAnimator.GetCurrentAnimation() != AnimationNames.FaceHoldBreathTalk) {
						SetFacialExpression(AnimationNames.FaceHoldBreathTalk, playerHeadAnimator.GetKeepThisAnimationOnCooldownCounter());
					}
				} else {
					if (!(headForceKeepOnTime > 0) || ConfigData.IsAnimationTalkAnimation(headAnimation) == false) {
						SetFacialExpression(AnimationNames.FaceHoldBreath, 0);
					}
				}
			}
			
			// Underwater the player is drawn on the BlockShadow sorting layer. The branch below
			// restores the Player layer when leaving water, unless the occupied block asks for the
			// swimming layer.
			if (currentPlayerSortingLayerType != BlockSortingLayerType.BlockShadow) {
				SetPlayerSortingOrderName(BlockSortingLayerType.BlockShadow);
			}
			wasPlayerSwimmingLastFrame = true;
		} else {
			gravity = ConfigData.GetBlockGravity(currentPlayerPositionBlockType);
			runSpeed = ConfigData.GetBlockRunSpeed(currentPlayerPositionBelowBlockType);
			
			if (ConfigData.ShouldPlayerBeSameSortingLayerThanSwimming(currentPlayerPositionBlockType)) {
				//sorting layer effect
				if (currentPlayerSortingLayerType != BlockSortingLayerType.BlockShadow) {
					SetPlayerSortingOrderName(BlockSortingLayerType.BlockShadow);
				}
			} else {
				//sorting layer effect
				if (currentPlayerSortingLayerType == BlockSortingLayerType.BlockShadow && currentPlayerSortingLayerType != BlockSortingLayerType.Player) {
					SetPlayerSortingOrderName(BlockSortingLayerType.Player);
				}
			}
			// wasPlayerSwimmingLastFrame makes the face reset run only on the first dry step after
			// swimming. It restores the default idle face, using the talking variant when the head
			// animator cannot be overridden.
			if (wasPlayerSwimmingLastFrame) {
				if (headForceKeepOnTime != 0 || playerHeadAnimator.CanOverrideAnimation()) {
					SetFacialExpression(ConfigData.GetAnimationDefaultFacialExpression(AnimationNames.Idle, ConfigData.GetFaceAnimation(myPlayerData.defaultFaceAnimationIndex), -1), 0);
				} else {
					SetFacialExpression(ConfigData.GetFacialExpressionTalkAnimation(ConfigData.GetAnimationDefaultFacialExpression(AnimationNames.Idle, ConfigData.GetFaceAnimation(myPlayerData.defaultFaceAnimationIndex), -1)), playerHeadAnimator.GetKeepThisAnimationOnCooldownCounter());
				}
				wasPlayerSwimmingLastFrame = false;
			}
		}
		if (isDead == false) {
			// Set by any hot-block contact below. It is resolved once after all contact checks, so
			// hitFromBlockBlockType holds the last hot block found in this step.
			bool shouldKillPlayer = false;
			
			//grounded
			if (playerCharacterController2D.isGrounded) {
				// Landing clears vertical speed, the double-jump state, the stun-until-grounded
				// flag and any pending sphere bounce, so each of these lasts at most until the
				// next ground contact.
				velocity.y = 0;
				isDoubleJumpFirstJumpDone = false;
				isStunnedBeforeGrounded = false;
				
				bounceSphereFromBlock = false;
				bounceSphereNormalizedDirectionX = 0;
				bounceSphereNormalizedDirectionY = 0;
				
				// In continuous jumping mode every grounded step re-arms the jump at full height,
				// so holding jump keeps the player bouncing.
				if (jumpMode == PlayerJumpMode.ContinuousJumping) {
					isJumpLanding = true;
					jumpCounter = 0;
					jumpHeight = jumpNormalHeight;
				} else if (jumpButtonDown || (ConfigData.IsBlockSpring(currentPlayerPositionBelowBlockType) && lastFrameVelocityY < ConfigData.velocityYWhenActivatingSpring) || ConfigData.IsBlockTrampolin(currentPlayerPositionBelowBlockType) || (ConfigData.IsBlockHot(currentPlayerPositionBelowBlockType) && ShouldBelowBlockDoHot()) || ConfigData.IsBlockPinball(currentPlayerPositionBelowBlockType) || (ConfigData.IsBlockElastic(currentPlayerPositionBelowBlockType) && lastFrameVelocityY < ConfigData.velocityYWhenActivatingSpring)) {
					isJumpLanding = true;
					jumpCounter = 0;
					// Rocket mode starts from rocketStartKick only on a plain press. Any launching
					// block falls through to the normal jump height instead.
					if (jumpMode == PlayerJumpMode.Rocket && ConfigData.IsBlockSpring(currentPlayerPositionBelowBlockType) == false && ConfigData.IsBlockTrampolin(currentPlayerPositionBelowBlockType) == false && (ConfigData.IsBlockHot(currentPlayerPositionBelowBlockType) == false || ShouldBelowBlockDoHot() == false) && ConfigData.IsBlockPinball(currentPlayerPositionBelowBlockType) == false && ConfigData.IsBlockElastic(currentPlayerPositionBelowBlockType) == false) {
						//first bounce
						jumpHeight = rocketStartKick;
						rocketHeightIncreaseSpeed = 0;
					} else {
						if (ConfigData.IsBlockSpring(currentPlayerPositionBelowBlockType)) {
							if (currentPlayerPositionBelowBlockType == World.BlockType.Mushroom) {
								// Stepping on a mushroom spring plays its sprite animation locally
								// and sends the updated world item, so other clients see the same
								// animation.
								ControllerHelper.worldController.ActivateSpriteAnimation(currentPlayerBelowMapPoint);
								//20181030 - warning upgrade - seting walk on mushroom with jump - it should update just the animation and damage flag
								OutgoingMessages.SendWorldItemUpdateMessage(currentPlayerBelowMapPoint, ControllerHelper.worldController.world.worldItemsData[currentPlayerBelowMapPoint.x][currentPlayerBelowMapPoint.y], ConfigData.GetToolUsableForBlock(ControllerHelper.worldController.world.worldItemsData[currentPlayerBelowMapPoint.x][currentPlayerBelowMapPoint.y].blockType));
							}
							// Spring landings defer their sound. It is played later, as
							// PlayerBounceWithJump if jump is held or PlayerBounce if it is not,
							// and the flag is cleared when played.
							shouldPlayBounceAudio = true;
						} else if (!ConfigData.IsBlockElastic(currentPlayerPositionBelowBlockType)) {
							// Other launches, except elastic, send jump audio message 20 with the
							// below block type that has a collider and also play the jump sound
							// locally.
							OutgoingMessages.SendPlayPlayerAudioMessage(20, (int)GetBelowBlockTypeWithCollider());
							ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PlayerJump, ConfigData.GetBlockMaterialClass(GetBelowBlockTypeWithCollider()));
						}
						if (playerDust != null && playerDust.CanActivate()) {
							playerDust.Activate(playerDust.transform.parent.position);
						}
						jumpHeight = jumpNormalHeight;
					}
				} else {
					isJumpLanding = false;
				}
				
				// Only one below-contact effect applies per step: hot, then pinball, then elastic.
				// For a hot block the bounce direction follows the sign of velocity.x, or
				// lastNormalizedHorizontalSpeed when stopped; for example velocity.x = -3 gives
				// -1.
				if (ConfigData.IsBlockHot(currentPlayerPositionBelowBlockType) && ShouldBelowBlockDoHot()) {
					shouldKillPlayer = true;
					hitFromBlockBlockType = currentPlayerPositionBelowBlockType;
					if (velocity.x == 0) {
						ActivateForcedDirectionBounce(currentPlayerPositionBelowBlockType, lastNormalizedHorizontalSpeed, 1, 1);
					} else {
						ActivateForcedDirectionBounce(currentPlayerPositionBelowBlockType, velocity.x > 0 ? 1 : -1, 1, 1);
					}
				} else if (ConfigData.IsBlockPinball(currentPlayerPositionBelowBlockType)) {
					ActivatePinballTypeBounce(currentPlayerPositionBelowBlockType, currentPlayerBelowMapPoint, 1);
					ActivateBounceAudio(currentPlayerPositionBelowBlockType);
				} else if (ConfigData.IsBlockElastic(currentPlayerPositionBelowBlockType)) {
					ActivateElasticTypeBounce(currentPlayerPositionBelowBlockType, currentPlayerBelowMapPoint, Direction.Down, 1);
					ActivateBounceAudio(currentPlayerPositionBelowBlockType);
				}
				
				// While grounded, a wall contact on the right pushes the player left (-1) and one
				// on the left pushes right (1). Vertical direction is 0 here and
				// bounceHorizontalFactorWhenGrounded scales the push.
				if (playerCharacterController2D.isRighted) {
					if (ConfigData.IsBlockHot(currentPlayerPositionRightBlockType)) {
						shouldKillPlayer = true;
						hitFromBlockBlockType = currentPlayerPositionRightBlockType;
						ActivateForcedDirectionBounce(currentPlayerPositionRightBlockType, -1, 0, bounceHorizontalFactorWhenGrounded);
					} else if (ConfigData.IsBlockPinball(currentPlayerPositionRightBlockType)) {
						ActivateForcedDirectionBounce(currentPlayerPositionRightBlockType, -1, 0, bounceHorizontalFactorWhenGrounded);
						ActivateBounceAudio(currentPlayerPositionRightBlockType);
					} else if (ConfigData.IsBlockElastic(currentPlayerPositionRightBlockType)) {
						ActivateForcedDirectionBounce(currentPlayerPositionRightBlockType, -1, 0, bounceHorizontalFactorWhenGrounded);
						ActivateBounceAudio(currentPlayerPositionRightBlockType);
					}
				} else if (playerCharacterController2D.isLefted) {
					if (ConfigData.IsBlockHot(currentPlayerPositionLeftBlockType)) {
						shouldKillPlayer = true;
						hitFromBlockBlockType = currentPlayerPositionLeftBlockType;
						ActivateForcedDirectionBounce(currentPlayerPositionLeftBlockType, 1, 0, bounceHorizontalFactorWhenGrounded);
					} else if (ConfigData.IsBlockPinball(currentPlayerPositionLeftBlockType)) {
						ActivateForcedDirectionBounce(currentPlayerPositionLeftBlockType, 1, 0, bounceHorizontalFactorWhenGrounded);
						ActivateBounceAudio(currentPlayerPositionLeftBlockType);
					} else if (ConfigData.IsBlockElastic(currentPlayerPositionLeftBlockType)) {
						ActivateForcedDirectionBounce(currentPlayerPositionLeftBlockType, 1, 0, bounceHorizontalFactorWhenGrounded);
						ActivateBounceAudio(currentPlayerPositionLeftBlockType);
					}
				}
			} else if (playerCharacterController2D.isHeaded) {
				//grounded up
				if (ConfigData.IsBlockHot(currentPlayerPositionAboveBlockType)) {
					shouldKillPlayer = true;
					hitFromBlockBlockType = currentPlayerPositionAboveBlockType;
					ActivateForcedDirectionBounce(currentPlayerPositionAboveBlockType, wrapperDirectionScale.localScale.x > 0 ? 1 : -1, -1, bounceVerticalFactorWhenHeaded);
				} else if (ConfigData.IsBlockPinball(currentPlayerPositionAboveBlockType)) {
					ActivatePinballTypeBounce(currentPlayerPositionAboveBlockType, currentPlayerAboveMapPoint, bounceVerticalFactorWhenHeaded);
					ActivateBounceAudio(currentPlayerPositionAboveBlockType);
				} else if (ConfigData.IsBlockElastic(currentPlayerPositionAboveBlockType)) {
					ActivateElasticTypeBounce(currentPlayerPositionAboveBlockType, currentPlayerAboveMapPoint, Direction.Up, bounceVerticalFactorWhenHeaded);
					ActivateBounceAudio(currentPlayerPositionAboveBlockType);
				}
			} else if (playerCharacterController2D.isRighted) {
				//grounded right
				if (ConfigData.IsBlockHot(currentPlayerPositionRightBlockType)) {
					//right
					shouldKillPlayer = true;
					hitFromBlockBlockType = currentPlayerPositionRightBlockType;
					ActivateForcedDirectionBounce(currentPlayerPositionRightBlockType, -1, velocity.y >= 0 ? 1 : -1, 1);
				} else if (ConfigData.IsBlockPinball(currentPlayerPositionRightBlockType)) {
					ActivatePinballTypeBounce(currentPlayerPositionRightBlockType, currentPlayerRightMapPoint, 1);
					ActivateBounceAudio(currentPlayerPositionRightBlockType);
				} else if (ConfigData.IsBlockElastic(currentPlayerPositionRightBlockType)) {
					//right
					ActivateElasticTypeBounce(currentPlayerPositionRightBlockType, currentPlayerRightMapPoint, Direction.Right, 1);
					ActivateBounceAudio(currentPlayerPositionRightBlockType);
				}
			} else if (playerCharacterController2D.isLefted) {
				//grounded left
				if (ConfigData.IsBlockHot(currentPlayerPositionLeftBlockType)) {
					shouldKillPlayer = true;
					hitFromBlockBlockType = currentPlayerPositionLeftBlockType;
					ActivateForcedDirectionBounce(currentPlayerPositionLeftBlockType, 1, velocity.y >= 0 ? 1 : -1, 1);
				} else if (ConfigData.IsBlockPinball(currentPlayerPositionLeftBlockType)) {
					ActivatePinballTypeBounce(currentPlayerPositionLeftBlockType, currentPlayerLeftMapPoint, 1);
					ActivateBounceAudio(currentPlayerPositionLeftBlockType);
				} else if (ConfigData.IsBlockElastic(currentPlayerPositionLeftBlockType)) {
					//left
					ActivateElasticTypeBounce(currentPlayerPositionLeftBlockType, currentPlayerLeftMapPoint, Direction.Left, 1);
					ActivateBounceAudio(currentPlayerPositionLeftBlockType);
				}
			}
			
			//Kills the player below the hot block
			if (shouldKillPlayer) {
				// If HitPlayer returns false, the player is stunned until grounded, the stun reset
				// counter restarts and the stunned animation plays. If it returns true and the
				// network client component is not active, KillPlayer runs here directly.
				if (HitPlayer(hitFromBlockBlockType) == false) {
					isStunnedBeforeGrounded = true;
					resetStunnedFixedUpdateCounter = 0;
					//forced animation - square
					DoTakeHitStunnedAnimation(hitFromBlockBlockType);
				} else if (ControllerHelper.networkClient.isActiveAndEnabled == false) {//single player
					KillPlayer(hitFromBlockBlockType);
				}
			}
			
			//trapped
			if (ConfigData.GetBlockEffectSpriteAnimationType(currentPlayerPositionBelowBlockType) == SpriteAnimation.SpriteAnimationType.Trap
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerBelowMapPoint) != null
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerBelowMapPoint).blockDirection == BlockDirection.Up
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerBelowMapPoint).isAnimationOn
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerBelowMapPoint).doDamageNow) {
					// Each trap check needs the trap to face the player: the block below must
					// point Up, the right one Left, the left one Right and the one above Down. Its
					// animation must be on and doDamageNow set.
					HitPlayer(currentPlayerPositionBelowBlockType);
			}
			//trapped
			if (ConfigData.GetBlockEffectSpriteAnimationType(currentPlayerPositionRightBlockType) == SpriteAnimation.SpriteAnimationType.Trap
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerRightMapPoint) != null
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerRightMapPoint).blockDirection == BlockDirection.Left
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerRightMapPoint).isAnimationOn
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerRightMapPoint).doDamageNow) {
					HitPlayer(currentPlayerPositionRightBlockType);
			}
			//trapped
			if (ConfigData.GetBlockEffectSpriteAnimationType(currentPlayerPositionLeftBlockType) == SpriteAnimation.SpriteAnimationType.Trap
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerLeftMapPoint) != null
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerLeftMapPoint).blockDirection == BlockDirection.Right
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerLeftMapPoint).isAnimationOn
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerLeftMapPoint).doDamageNow) {
					HitPlayer(currentPlayerPositionLeftBlockType);
			}
			//trapped
			if (ConfigData.GetBlockEffectSpriteAnimationType(currentPlayerPositionAboveBlockType) == SpriteAnimation.SpriteAnimationType.Trap
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerAboveMapPoint) != null
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerAboveMapPoint).blockDirection == BlockDirection.Down
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerAboveMapPoint).isAnimationOn
					&& ControllerHelper.worldController.world.GetWorldItemData(currentPlayerAboveMapPoint).doDamageNow) {
					HitPlayer(currentPlayerPositionAboveBlockType);
			}
		}
		
		
		//move
		if (rightButton) {
			//dead player can not do anything, including walk anymore
			if (isDead) {
				normalizedHorizontalSpeed = 0;
			} else {
				// Stunned players get no horizontal input. If they are grounded they are set to
				// idle, with pupils centred, until the stun clears.
				if (isStunnedBeforeGrounded == false) {
					// While a hit is pushing the player, direction input is ignored entirely and
					// normalizedHorizontalSpeed keeps its previous value.
					if (didTakeVelocityChangeFromHit == false) {
						lastPlayerDirection = Direction.Right;
						normalizedHorizontalSpeed = 1;
						// The last non-zero direction is kept, so hot-block bounces can use it
						// when velocity.x is 0.
						lastNormalizedHorizontalSpeed = normalizedHorizontalSpeed;
						FlipToRight();
						//needs to set run animation only if the player is on ground.
						if (playerCharacterController2D.isGrounded && useButton == false) {
							PlayMainAnimation(AnimationNames.Move);
							SetPupilsDirection(Direction.Right);
						}
					}
				} else {
					normalizedHorizontalSpeed = 0;
					if (playerCharacterController2D.isGrounded) {
						StartBlockInteractionCheck();
						PlayMainAnimation(AnimationNames.Idle);
						SetPupilsDirection(Direction.Center);
					}
				}
			}
		} else if (leftButton) {
			//dead player can not do anything, including walk anymore
			if (isDead) {
				normalizedHorizontalSpeed = 0;
			} else {
				if (isStunnedBeforeGrounded == false) {
					if (didTakeVelocityChangeFromHit == false) {
						lastPlayerDirection = Direction.Left;
						normalizedHorizontalSpeed = -1;
						lastNormalizedHorizontalSpeed = normalizedHorizontalSpeed;
						FlipToLeft();
						//needs to set animation only if the player is on ground.
						if (playerCharacterController2D.isGrounded && useButton == false) {
							PlayMainAnimation(AnimationNames.Move);
							SetPupilsDirection(Direction.Right);
						}
					}
				} else {
					normalizedHorizontalSpeed = 0;
					if (playerCharacterController2D.isGrounded) {
						StartBlockInteractionCheck();
						PlayMainAnimation(AnimationNames.Idle);
						SetPupilsDirection(Direction.Center);
					}
				}
			}
		} else {
			// With no direction held the target speed is 0. The idle pupil reset is skipped while
			// the top arm is playing Hit or Shoot.
			normalizedHorizontalSpeed = 0;
			//needs to set animation only if the player is on ground.
			if (isDead == false && playerCharacterController2D.isGrounded) {
				StartBlockInteractionCheck();
				PlayMainAnimation(AnimationNames.Idle);
				
				//workaround
				if (playerTopArmAnimator.GetCurrentAnimation() != AnimationNames.Hit && playerTopArmAnimator.GetCurrentAnimation() != AnimationNames.Shoot) {
					SetPupilsDirection(Direction.Center);
				}
			}
		}
		
		if (isSwimming) {
			// With water above too, jumpHeight is reset to the water's jump height every step. At
			// the surface only jumpMinHeight is changed, to the value for BlockType.None with the
			// flag set to true.
			if (ConfigData.IsBlockSwimming(currentPlayerPositionAboveBlockWaterType)) {
				jumpHeight = ConfigData.GetBlockJumpHeight(currentPlayerPositionBlockWaterType, false);
			} else {
				jumpMinHeight = ConfigData.GetBlockJumpHeight(World.BlockType.None, true);
			}
			
			// Swim audio is kept silent when audio is muted or the water type is QuickSand, and it
			// is stopped as soon as the player leaves water.
			if (ControllerHelper.audioManager.IsMuteActive() || currentPlayerPositionBlockWaterType == World.BlockType.QuickSand) {
				if (swimAudioSource.isPlaying) { //sound is on the public list of sounds, it will be played and stopped automatically
					swimAudioSource.Stop();
				}
			} else {
				if (swimAudioSource.isPlaying == false) { //sound is on the public list of sounds, it will be played and stopped automatically
					swimAudioSource.Play();
				}
			}
		} else if (swimAudioSource.isPlaying == true) { //sound is on the public list of sounds, it will be played and stopped automatically
			swimAudioSource.Stop();
		}
		
		
		//jump
		//Jump on double mode - first jump - in air - do not add double jump to the counter
		if (isDead == false) {
			// Because && binds tighter than ||, the trampoline, spring and elastic auto-launch
			// clauses apply in every jump mode, including Double. A plain press in the other modes
			// needs isJumpLanding and ground contact. In Double mode it needs ground with
			// jumpCounter 0, a second press in the air with jumpCounter 1, or a first press in the
			// air after walking off a ledge.
			if (isStunnedBeforeGrounded == false && ( //if stunned, can not make pre jumps
				//spring or trampolin should not be here
				(jumpMode == PlayerJumpMode.Double && ((playerCharacterController2D.isGrounded && jumpCounter == 0 && jumpButtonDown)
					|| (playerCharacterController2D.isGrounded == false && isDoubleJumpFirstJumpDone == true && jumpCounter == 1 && jumpButtonDown)
					|| (playerCharacterController2D.isGrounded == false && isDoubleJumpFirstJumpDone == false && jumpButtonDown))) ||
					
				(jumpMode != PlayerJumpMode.Double && isJumpLanding && playerCharacterController2D.isGrounded && jumpButtonDown ||
					(ConfigData.IsBlockTrampolin(currentPlayerPositionBelowBlockType) && playerCharacterController2D.isGrounded) ||
					(ConfigData.IsBlockSpring(currentPlayerPositionBelowBlockType) && lastFrameVelocityY < ConfigData.velocityYWhenActivatingSpring && playerCharacterController2D.isGrounded) ||
					(ConfigData.IsBlockElastic(currentPlayerPositionBelowBlockType) && lastFrameVelocityY < ConfigData.velocityYWhenActivatingSpring && playerCharacterController2D.isGrounded)
				)
			)) {
				if (jumpMode == PlayerJumpMode.Double) {
					//Jump mode double - in double mode, the player can do a second non-functional jump in the air already, to get the effective one work only when the player is still falling. fixes issue with setting velocity too high.
					if (playerCharacterController2D.isGrounded == false && isDoubleJumpFirstJumpDone == false && jumpButtonDown) {
						jumpCounter = 1;
						isDoubleJumpFirstJumpDone = true;
					}
					
					// Normal double jump trace: a grounded press takes jumpCounter from 0 to 1 and
					// marks the first jump done. An air press takes it from 1 to 2 with 0.675 of
					// the height; for example a height of 2 becomes 1.35.
					jumpCounter++;
					if (jumpCounter == 1) {
						isDoubleJumpFirstJumpDone = true;
					}
					jumpHeight = jumpNormalHeight * (playerCharacterController2D.isGrounded ? 1 : 0.675f);
				}
				// This is the launch speed that reaches jumpHeight under gravity, which is
				// negative here. For example, jumpHeight 2 and gravity -25 give sqrt(2*2*25) = 10.
				velocity.y = Mathf.Sqrt(2f * jumpHeight * -gravity);
				
				if (isSwimming == false) {
					PlayMainAnimation(AnimationNames.Jump);
					SetPupilsDirection(Direction.Up);
				}
				isJumpLanding = false;
			} else if (jumpButton && isStunnedBeforeGrounded == false && bounceSphereFromBlock == false) {
				if (jumpMode == PlayerJumpMode.Rocket) {
					if (rocketFuel > 0) {
						// In FixedUpdate, Time.deltaTime returns the fixed step, so fuel drains by
						// one second per second of holding. The climb rate grows linearly up to
						// jumpHeightReductionSpeed for Rocket mode, and jumpHeight grows with its
						// square, so thrust builds up over time.
						rocketFuel -= Time.deltaTime;
						
						rocketHeightIncreaseSpeed += Time.deltaTime * rocketHeightIncreaseSpeedFactor;
						if (rocketHeightIncreaseSpeed > jumpHeightReductionSpeed[((int) jumpMode)]) {
							rocketHeightIncreaseSpeed = jumpHeightReductionSpeed[((int) jumpMode)];
						}
						jumpHeight += Time.deltaTime * rocketHeightReductionSpeedFactor * rocketHeightIncreaseSpeed * rocketHeightIncreaseSpeed;
						velocity.y = Mathf.Sqrt(2f * jumpHeight * -gravity);
					}
				} else {
					if (shouldPlayBounceAudio) {
						shouldPlayBounceAudio = false;
						OutgoingMessages.SendPlayPlayerAudioMessage(19, (int)currentPlayerPositionBelowBlockType);
						ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PlayerBounceWithJump, currentPlayerPositionBelowBlockType);
					}
					
					//jump
					jumpHeight -= Time.deltaTime * jumpHeightReductionSpeed[((int) jumpMode)];
					if (jumpHeight < jumpMinHeight) {
						jumpHeight = jumpMinHeight;
					}
					
					if (playerCharacterController2D.isHeaded) {
						cooldownCounterToForceQuitJumpWhenHeaded -= Time.deltaTime;
						if (cooldownCounterToForceQuitJumpWhenHeaded <= 0) {
							jumpHeight = 0;
						}
					}
					
					if (jumpHeight > 0) {
						velocity.y = Mathf.Sqrt(2f * jumpHeight * -gravity);
					}
				}
			} else if (jumpButtonUp || jumpButton == false) {
				//jump
				if (shouldPlayBounceAudio) {
					shouldPlayBounceAudio = false;
					OutgoingMessages.SendPlayPlayerAudioMessage(18, (int)currentPlayerPositionBelowBlockType);
					ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PlayerBounce, currentPlayerPositionBelowBlockType);
				}
				
				// Releasing jump cancels any sustained climb and re-arms the ceiling cooldown. In
				// rocket mode it also refills fuel at rocketFuelRegenerationSpeed, capped at
				// fullRocketFuel.
				jumpHeight = 0;
				cooldownCounterToForceQuitJumpWhenHeaded = cooldownToForceQuitJumpWhenHeaded;
				if (jumpMode == PlayerJumpMode.Rocket) {
					rocketHeightIncreaseSpeed = 0;
					rocketFuel += Time.deltaTime * rocketFuelRegenerationSpeed;
					if (rocketFuel > fullRocketFuel) {
						rocketFuel = fullRocketFuel;
					}
				}
			}
		}
		
		
		if (isSwimming && velocity.y > ConfigData.swimmingFailSafeMaxYVelocity) { //fail safe
			velocity.y = ConfigData.swimmingFailSafeMaxYVelocity;
		}
		// A pending sphere bounce is applied once as an impulse of
		// sqrt(2*bounceSphereForce*-gravity) along the stored normalized direction. jumpHeight is
		// cleared so the held-jump logic does not override it.
		if (bounceSphereFromBlock && isBounceSphereFromBlockDone == false) {
			bounceSphereFromBlock = false;
			isBounceSphereFromBlockDone = true;
			
			velocity.x = Mathf.Sqrt(2f * bounceSphereForce * -gravity) * bounceSphereNormalizedDirectionX;
			velocity.y = Mathf.Sqrt(2f * bounceSphereForce * -gravity) * bounceSphereNormalizedDirectionY;
			
			jumpHeight = 0;
		}
		
		//wind
		windXDirection = ControllerHelper.worldController.GetWindXForce(myTransform.position, playerCharacterController2D.isGrounded);
		windYDirection = 0;
		velocity.x += windXDirection;
		velocity.y += windYDirection;

		if (windXDirection != 0 || windYDirection != 0) {
			// Wind pulls the player out of sitting, bathing, sleeping and invisible poses by
			// switching to the move animation.
			if (GetCurrentAnimation() == AnimationNames.Invisible || GetCurrentAnimation() == AnimationNames.SitInBath || GetCurrentAnimation() == AnimationNames.SleepInBed || GetCurrentAnimation() == AnimationNames.Sit) {
				PlayMainAnimation(AnimationNames.Move);
			}
		}

		//move
		float smoothedMovementFactor = playerCharacterController2D.isGrounded ? groundDamping : inAirDamping;
		// Horizontal speed eases toward its target, faster on ground. For example, from 0 toward 8
		// with damping 20 and a 0.02 step, t = 0.4 gives 3.2.
		velocity.x = Mathf.Lerp(velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor);
		// The hit push grows every step until it reaches velocityChangeFromHitMax, then ends.
		// While it runs, velocity.x is clamped to plus or minus runSpeed.
		if (didTakeVelocityChangeFromHit) {
			if (velocityChangeFromHit >= velocityChangeFromHitMax) {
				didTakeVelocityChangeFromHit = false;
			} else {
				velocityChangeFromHit += Time.deltaTime * ConfigData.playerHitOtherPlayerVelocityChangeSpeed;
				velocity.x += velocityChangeFromHit * (velocityChangeFromHitDirection == Player.Direction.Right ? 1 : -1);
			}
			if (velocity.x > 0 && velocity.x > runSpeed) {
				velocity.x = runSpeed;
			} else if (velocity.x < 0 && velocity.x < -runSpeed) {
				velocity.x = -runSpeed;
			}
		}
		//20190129 - start - fixed bug: player falling in dead blocks. helps also players stopping in a odd decimal.
		//the bug: when entering a chunk, the world datastructure p02 is an empty shell only. player needs to detect if it can move or not, but now, he thinks he is colliding with another block (the shine in empty blocks). collision isn't related to world datastructure I believe, it works directly with the block texture itself. although some codes know about this empty space, they will not activate the collider because the animation id is negative. gravity still works, but, to the player I think it is calculate in a diferent way. player stopped because of values like 0.00056 > 0.02 in x position. so next frame, he changed it by setting directly 0
		if (velocity.x > -0.02f && velocity.x < 0.02f) {
			// Speeds between -0.02 and 0.02, for example 0.015, are snapped to 0, so the player
			// does not keep drifting by tiny fractions.
			velocity.x = 0;
		}
		//20190129 - end
		
		if (jumpMode == PlayerJumpMode.Parachute && (jumpButtonDown || jumpButton)) {
			if (isSwimming) {
				maxFallVelocity = ConfigData.GetPlayerMaxFallVelocity(currentPlayerPositionBlockWaterType, jumpMode);
				airResistance = ConfigData.GetBlockAirReisistance(currentPlayerPositionBlockWaterType);
				
				if (jumpButton && isStunnedBeforeGrounded == false) {
					PlayMainAnimation(AnimationNames.Swim);
				}
			} else {
				maxFallVelocity = ConfigData.GetPlayerMaxFallVelocity(currentPlayerPositionBlockType, jumpMode);
				airResistance = ConfigData.GetBlockAirReisistance(currentPlayerPositionBlockType);
			}
			
			if (ConfigData.useCollectableAnimation && jumpMode == PlayerJumpMode.Parachute && capeFrostParticleSystem != null) {
				if (velocity.y < 0) {
					if (capeFrostParticleSystem.isPlaying == false) {
						capeFrostParticleSystem.Play();
						if (capeFrostDustParticleSystem != null) {
							capeFrostDustParticleSystem.Play();
						}
					}
				} else {
					if (capeFrostParticleSystem.isPlaying == true) {
						capeFrostParticleSystem.Stop();
						if (capeFrostDustParticleSystem != null) {
							capeFrostDustParticleSystem.Stop();
						}
					}
				}
			}
		} else {
			if (isSwimming) {
				maxFallVelocity = ConfigData.GetBlockMaxFallVelocity(currentPlayerPositionBlockWaterType);
				airResistance = ConfigData.GetBlockAirReisistance(currentPlayerPositionBlockWaterType);
				
				if (jumpButton && isStunnedBeforeGrounded == false) {
					PlayMainAnimation(AnimationNames.Swim);
				}
			} else {
				maxFallVelocity = ConfigData.GetBlockMaxFallVelocity(currentPlayerPositionBlockType);
				airResistance = ConfigData.GetBlockAirReisistance(currentPlayerPositionBlockType);
			}
			
			// Outside the parachute case any cape frost particles still playing are stopped.
			if (ConfigData.useCollectableAnimation && capeFrostParticleSystem != null && capeFrostParticleSystem.isPlaying) {
				capeFrostParticleSystem.Stop();
				if (capeFrostDustParticleSystem != null) {
					capeFrostDustParticleSystem.Stop();
				}
			}
		}
		
		// Below the fall limit, air resistance pushes velocity.y back up, never past the limit. At
		// or above it, gravity applies. For example, with a limit of -10, -12 and resistance 30
		// over a 0.02 step gives -11.4. An exact match gets neither.
		if (velocity.y != maxFallVelocity) {
			if (velocity.y < maxFallVelocity) {
				velocity.y += airResistance * Time.deltaTime;
				if (velocity.y > maxFallVelocity) {
					velocity.y = maxFallVelocity;
				}
			} else {
				velocity.y += gravity * Time.deltaTime;
			}
		}
		
		
		
		//falling animation
		if (playerCharacterController2D.isGrounded == false && velocity.y < 0.1f /* warning upgrade - added 0.1 because the fail safe when colliding with dead blocks - when at a corner, the y velocity shakes between 0.2 ~ 0.3 ~ 1.0 value and almost stops moving over the x axis (it seems the block is extremely big like 100 x 100 tiles) */) {
			if (isSwimming) {
				//swim
				if (jumpButton == false) {
					PlayMainAnimation(AnimationNames.Fall);
					SetPupilsDirection(Direction.Down);
				}
			} else {
				//fall
				if (isFirstStartFallDone) {
					PlayMainAnimation(AnimationNames.StartFall);
					SetPupilsDirection(Direction.Down);
				}
				isFirstStartFallDone = true;
			}
		}
		
		deltaMovement = velocity * Time.deltaTime;
		playerCharacterController2D.move(deltaMovement);
		// The velocity is taken back from the controller after collisions, so blocked motion is
		// not carried into the next step. lastFrameVelocityY then drives next step's spring and
		// elastic threshold tests.
		velocity = playerCharacterController2D.velocity;
		lastFrameVelocityY = velocity.y;
		
		//Resetting button events
		leftButtonDown = false;
		// One-frame edge flags and the hot block type are cleared only here, after every check in
		// this step has read them.
		leftButtonUp = false;
		rightButtonDown = false;
		rightButtonUp = false;
		jumpButtonDown = false;
		jumpButtonUp = false;
		useButtonDown = false;
		useButtonUp = false;
		hitFromBlockBlockType = World.BlockType.None;
	}
}
