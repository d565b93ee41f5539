/*
 * Keeps the player's server sync, death and hit coloring, block bounces and neighbour-block
 * sampling. While in a room, each call of SendMovementOrPingToServerIfNeeded sends exactly one
 * message: a movement packet when something changed, otherwise a ping. The last-sent animation,
 * direction and position are kept for the next comparison. DeathHelper and TakeHitHelper recolor
 * the sprite parts from the torso animator's current animation and frame, and the Activate*Bounce
 * methods fill one shared set of bounce fields (flag, done flag, direction, force).
 * SetCurrentPlayerPositions samples block and water types around the player, using
 * currentPlayerPosition and tempCurrentPlayerMapPoint as scratch that its edge helpers shift in
 * place.
 */
using UnityEngine;
using BasicTypes;

public partial class Player : MonoBehaviour {

	/// <summary>
	/// Queues a map point only when GetPlayerMapPointForServer returns something different from the
	/// last queued value, so repeated calls on the same tile send nothing. It reads
	/// worldController.player, not necessarily this instance.
	/// </summary>
	public void CheckMapPointChange() {
		currentServerPlayerMapPoint = ControllerHelper.worldController.player.GetPlayerMapPointForServer();
		if (previousPlayerMapPoint != currentServerPlayerMapPoint) {
			OutgoingMessages.AddMapPoint(currentServerPlayerMapPoint);
			previousPlayerMapPoint = currentServerPlayerMapPoint;
		}
	}

	public void SendMovementOrPingToServerIfNeeded() {
		// Outside a room nothing is sent, not even a ping.
		if (ControllerHelper.networkClient.playerConnectionStatus != PlayerConnectionStatus.InRoom) {
			return;
		}

		bool shouldSendMovement = false;
		bool hasWarped = false;

		// The checks form an ordered chain and only the first true one matters. The warp flag is
		// consumed here, so one warp forces exactly one movement packet marked as a warp.
		if (justWarped) { 
			justWarped = false; 
			shouldSendMovement = true;
			hasWarped = true;
		} else if (rightButton || leftButton || jumpButton || useButton) {
			shouldSendMovement = true;
		} else if ((int)(GetCurrentAnimation()) != lastAnimation) {
			shouldSendMovement = true;
		} else if ((int)(lastPlayerDirection) != lastDirection) {
			shouldSendMovement = true;
		} else if (Mathf.Abs(velocity.x) > 0.00005f || Mathf.Abs(velocity.y) > 0.00005f) {
			shouldSendMovement = true;
		}

		if (shouldSendMovement) {
			// These fields change only when a packet goes out, so the next call compares against
			// what the server last received.
			lastPositionSendToServer = myTransform.position;
			lastAnimation = (int)(GetCurrentAnimation());
			lastDirection = (int)(lastPlayerDirection);
			OutgoingMessages.SendPlayerPosition(GetMovementAsBSON(hasWarped));
		} else {
			OutgoingMessages.SendPing();
		}
	}

	/// <summary>
	/// Returns false only for an EntrancePortal at the player's own sampled tile. That value comes
	/// from SetCurrentPlayerPositions and is as fresh as its last run.
	/// </summary>
	private bool ShouldBelowBlockDoHot() {
		if (currentPlayerPositionBlockType == World.BlockType.EntrancePortal) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Acts only during the Dying animation and picks an effect from the current frame; branches
	/// are tested in order. For 10 frames: frames 0-2 get tint 1, 3-6 get tint 2, and 7, 8 and 9
	/// get alpha 1, 2 and 3. With 5 frames, frame 2 stays in the first branch, so alpha 1 is never
	/// set.
	/// </summary>
	public void DeathHelper() {
		if (playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Dying) {
			// The base is re-read from the skin color on every call, so each offset below is added
			// once to a fresh value instead of piling up across frames.
			deathHelperHueSaturationBrightnessTint = ConfigData.GetSkinColor(myPlayerData.skinColorIndex);
			if (playerTorsoAnimator.GetCurrentFrameNumber() >= 0 && playerTorsoAnimator.GetCurrentFrameNumber() < 3) {
				deathHelperHueSaturationBrightnessTint.hue += ConfigData.playerDyingHueSatBright1.hue;
				deathHelperHueSaturationBrightnessTint.saturation += ConfigData.playerDyingHueSatBright1.saturation;
				deathHelperHueSaturationBrightnessTint.brightness += ConfigData.playerDyingHueSatBright1.brightness;
				SetPlayerSkinHueSatBright(deathHelperHueSaturationBrightnessTint);
				SetPlayerEyebrowsHueSatBright(deathHelperHueSaturationBrightnessTint);
				// The eyeballs get a fixed value, not an offset from a base color.
				SetPlayerEyeballsHueSatBright(ConfigData.playerDyingEyeballsHueSatBright);
			} else if (playerTorsoAnimator.GetCurrentFrameNumber() >= 3
					   && playerTorsoAnimator.GetCurrentFrameNumber() < playerTorsoAnimator.GetCurrentAnimationFrameCount() - 3) {
				deathHelperHueSaturationBrightnessTint.hue += ConfigData.playerDyingHueSatBright2.hue;
				deathHelperHueSaturationBrightnessTint.saturation += ConfigData.playerDyingHueSatBright2.saturation;
				deathHelperHueSaturationBrightnessTint.brightness += ConfigData.playerDyingHueSatBright2.brightness;
				SetPlayerSkinHueSatBright(deathHelperHueSaturationBrightnessTint);
				SetPlayerEyebrowsHueSatBright(deathHelperHueSaturationBrightnessTint);
			} else if (playerTorsoAnimator.GetCurrentFrameNumber() == playerTorsoAnimator.GetCurrentAnimationFrameCount() - 3) {
				SetPlayerAlpha(ConfigData.playerDying1Alpha);
			} else if (playerTorsoAnimator.GetCurrentFrameNumber() == playerTorsoAnimator.GetCurrentAnimationFrameCount() - 2) {
				SetPlayerAlpha(ConfigData.playerDying2Alpha);
			} else if (playerTorsoAnimator.GetCurrentFrameNumber() == playerTorsoAnimator.GetCurrentAnimationFrameCount() - 1) {
				SetPlayerAlpha(ConfigData.playerDying3Alpha);
			}
		}
	}

	/// <summary>
	/// Hit blinking has three states, checked in order: a short non-stun blink, the TakeHit
	/// animation, and isStunnedBeforeGrounded. All three share one timer and one counter. Each time
	/// the timer reaches cooldownTimeToChangeColorTakeHitNotStunned it is set to 0, which drops any
	/// excess time. The counter then steps, and even counts show the take-hit tint.
	/// </summary>
	private void TakeHitHelper() {
		if (isTakeHitNotStunned) {
			cooldownCounterToChangeColorTakeHitNotStunned += Time.deltaTime;
			if (cooldownCounterToChangeColorTakeHitNotStunned >= cooldownTimeToChangeColorTakeHitNotStunned) {
				cooldownCounterToChangeColorTakeHitNotStunned = 0.0f;
				takeHitNotStunnedChangeColorCounter++;
				if (takeHitNotStunnedChangeColorCounter % 2 == 0) {
					SetPlayerAllHueSatBright(ConfigData.playerTakeHitHueSatBright);
				} else {
					SetPlayerAllHueSatBrightToNormal();
				}
				// If the counter starts at 0, the ticks give 1 normal, 2 tint, then 3 normal, and
				// the blink ends. The counter is not reset here, so a later blink continues from
				// the stored count.
				if (takeHitNotStunnedChangeColorCounter > 2) {
					isTakeHitNotStunned = false;
				}
			}
		} else if (playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.TakeHit) {
			// A dead player in TakeHit gets no color change from this method.
			if (isDead) {
			} else if (playerTorsoAnimator.GetCurrentFrameNumber() >= 0) {
				cooldownCounterToChangeColorTakeHitNotStunned += Time.deltaTime;
				if (cooldownCounterToChangeColorTakeHitNotStunned >= cooldownTimeToChangeColorTakeHitNotStunned) {
					cooldownCounterToChangeColorTakeHitNotStunned = 0.0f;
					takeHitNotStunnedChangeColorCounter++;
					if (takeHitNotStunnedChangeColorCounter % 2 == 0) {
						SetPlayerAllHueSatBright(ConfigData.playerTakeHitHueSatBright);
					} else {
						// Odd counts here use takeHitHueSaturationBrightnessLowValue instead of
						// normal colors. This blink has no count limit and lasts while the
						// animation stays TakeHit.
						SetPlayerAllHueSatBright(takeHitHueSaturationBrightnessLowValue);
					}
				}
			}
		} else {
			// When neither blink applies, normal colors are set on every call, which also undoes
			// any leftover tint. While isStunnedBeforeGrounded is true and the player is alive,
			// the TakeHit-style blink continues.
			if (isDead || isStunnedBeforeGrounded == false) {
				SetPlayerAllHueSatBrightToNormal();
			} else {
				cooldownCounterToChangeColorTakeHitNotStunned += Time.deltaTime;
				if (cooldownCounterToChangeColorTakeHitNotStunned >= cooldownTimeToChangeColorTakeHitNotStunned) {
					cooldownCounterToChangeColorTakeHitNotStunned = 0.0f;
					takeHitNotStunnedChangeColorCounter++;
					if (takeHitNotStunnedChangeColorCounter % 2 == 0) {
						SetPlayerAllHueSatBright(ConfigData.playerTakeHitHueSatBright);
					} else {
						SetPlayerAllHueSatBright(takeHitHueSaturationBrightnessLowValue);
					}
				}
			}
		}
	}

	/// <summary>
	/// QuickSand has its own splash and every other block type uses the water splash. A missing
	/// splash object is skipped without error.
	/// </summary>
	private void PlaySplashEffect(World.BlockType blockType, UnityEngine.Vector3 splashPosition) {
		if (blockType == World.BlockType.QuickSand) {
			if (playerQuickSandSplash != null) {
				playerQuickSandSplash.Activate(splashPosition);
			}
		} else {
			if (playerWaterSplash != null) {
				playerWaterSplash.Activate(splashPosition);
			}
		}
	}

	/// <summary>
	/// Stores the caller's direction exactly as given, without normalizing it. Force is the block
	/// type's configured bounce force times forceFactor; for example, 10 with a factor of 0.5 gives
	/// 5.
	/// </summary>
	private void ActivateForcedDirectionBounce(World.BlockType blockType, float normalizedDirectionX, float normalizedDirectionY, float forceFactor = 1.0f) {
		bounceSphereFromBlock = true;
		isBounceSphereFromBlockDone = false;
		
		bounceSphereNormalizedDirectionX = normalizedDirectionX;
		bounceSphereNormalizedDirectionY = normalizedDirectionY;
		bounceSphereForce = ConfigData.GetBlockBounceForce(blockType) * forceFactor;
	}
	
	/// <summary>
	/// Pushes the player straight away from the block. The direction runs from the block's world
	/// point to the player's midpoint (position raised by half the collider height) and is
	/// normalized. For example, a midpoint of (2, 3) and a block at (2, 2) give (0, 1). If the two
	/// points coincide, Unity's normalized gives a zero vector.
	/// </summary>
	private void ActivatePinballTypeBounce(World.BlockType blockType, BasicTypes.Vector2i mapPoint, float forceFactor = 1.0f) {
		bounceSphereFromBlock = true;
		isBounceSphereFromBlockDone = false;
		
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.y += playerBoxColliderSize.y * 0.5f;
		bounceSphereDirectionHelper = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint);
		bounceSphereDirectionHelper = (currentPlayerPosition - bounceSphereDirectionHelper).normalized;
		// currentPlayerPosition is shared scratch, so it is restored to the raw transform position
		// for later readers.
		currentPlayerPosition = myTransform.position;
		bounceSphereNormalizedDirectionX = bounceSphereDirectionHelper.x;
		bounceSphereNormalizedDirectionY = bounceSphereDirectionHelper.y;
		bounceSphereForce = ConfigData.GetBlockBounceForce(blockType) * forceFactor;
	}
	
	/// <summary>
	/// Takes the component along the struck face from the player's current velocity and the other
	/// component from the away-from-block direction. The Direction value decides which axis is
	/// which.
	/// </summary>
	private void ActivateElasticTypeBounce(World.BlockType blockType, BasicTypes.Vector2i mapPoint, Direction direction, float forceFactor = 1.0f) {
		// Hitting from above while jump is held skips the bounce completely, before any flag is
		// set.
		if (direction == Direction.Down && jumpButton) {
			return;
		}
		
		bounceSphereFromBlock = true;
		isBounceSphereFromBlockDone = false;
		
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.y += playerBoxColliderSize.y * 0.5f;
		bounceSphereDirectionHelper = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint);
		bounceSphereDirectionHelper = (currentPlayerPosition - bounceSphereDirectionHelper).normalized;
		currentPlayerPosition = myTransform.position;
		if (direction == Direction.Up || direction == Direction.Down) {
			// For Up or Down, X is velocity.x clamped to plus or minus elasticBounceMaxX; for
			// example, 7 with a max of 4 gives 4. The pair is not normalized again after clamping.
			bounceSphereNormalizedDirectionX = velocity.x;
			if (bounceSphereNormalizedDirectionX < -ConfigData.elasticBounceMaxX) {
				bounceSphereNormalizedDirectionX = -ConfigData.elasticBounceMaxX;
			} else if (bounceSphereNormalizedDirectionX > ConfigData.elasticBounceMaxX) {
				bounceSphereNormalizedDirectionX = ConfigData.elasticBounceMaxX;
			}
		} else {
			bounceSphereNormalizedDirectionX = bounceSphereDirectionHelper.x;
		}
		if (direction == Direction.Right || direction == Direction.Left) {
			// For Right or Left, Y is velocity.y clamped the same way with elasticBounceMaxY.
			bounceSphereNormalizedDirectionY = velocity.y;
			if (bounceSphereNormalizedDirectionY < -ConfigData.elasticBounceMaxY) {
				bounceSphereNormalizedDirectionY = -ConfigData.elasticBounceMaxY;
			} else if (bounceSphereNormalizedDirectionY > ConfigData.elasticBounceMaxY) {
				bounceSphereNormalizedDirectionY = ConfigData.elasticBounceMaxY;
			}
		} else {
			bounceSphereNormalizedDirectionY = bounceSphereDirectionHelper.y;
		}
		bounceSphereForce = ConfigData.GetBlockBounceForce(blockType) * forceFactor;
	}
	
	/// <summary>
	/// Reports the bounce sound to the server and also plays it locally, both keyed by block type.
	/// </summary>
	private void ActivateBounceAudio(World.BlockType blockType) {
		OutgoingMessages.SendPlayPlayerAudioMessage(18, (int)blockType);
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PlayerBounce, blockType);
	}

	/// <summary>
	/// Steps one tile plus moreDistance in the facing direction; any direction other than Right
	/// counts as left. X is clamped to 0..worldSizeX-1 and Y is unchanged. For example, x 5 facing
	/// right with moreDistance 2 gives 8, which becomes 7 in an 8-wide world.
	/// </summary>
	public Vector2i GetNextPlayerPositionBasedOnLookDirection(int moreDistance = 0) {
		Vector2i playerMapPoint = GetPlayerMapPoint();
		if (lastPlayerDirection == Direction.Right) {
			playerMapPoint.x++;
			playerMapPoint.x += moreDistance;
			if (playerMapPoint.x >= ControllerHelper.worldController.world.worldSizeX) {
				playerMapPoint.x = ControllerHelper.worldController.world.worldSizeX - 1;
			}
		} else {
			playerMapPoint.x--;
			playerMapPoint.x -= moreDistance;
			if (playerMapPoint.x < 0) {
				playerMapPoint.x = 0;
			}
		}
		return playerMapPoint;
	}
	
	/// <summary>
	/// Same step without clamping, so the result can be negative or at least worldSizeX.
	/// Range-check it before indexing the world.
	/// </summary>
	public Vector2i GetNextUNSAFEPlayerPositionBasedOnLookDirection(int moreDistance = 0) {
		Vector2i playerMapPoint = GetPlayerMapPoint();
		if (lastPlayerDirection == Direction.Right) {
			playerMapPoint.x++;
			playerMapPoint.x += moreDistance;
		} else {
			playerMapPoint.x--;
			playerMapPoint.x -= moreDistance;
		}
		return playerMapPoint;
	}

	/// <summary>
	/// Kills the player once a death-causing block stays at the right or left probe long enough.
	/// The right probe takes priority: the left one is checked only when the right block type
	/// cannot cause death at all. So a right-side door whose collider is off skips the left check
	/// for that frame.
	/// </summary>
	private void CheckDeathByCollider() {
		rightDeathByColliderMapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(rightDeathByColliderPointTransform.position);
		if (ConfigData.DoesBlockCauseDeathByCollider(ControllerHelper.worldController.world.GetBlockType(rightDeathByColliderMapPoint))) {
			if (CheckDeathByColliderHelper(rightDeathByColliderMapPoint)) {
				DeathByColliderInCollider(rightDeathByColliderMapPoint);
				return;
			}
		} else {
			leftDeathByColliderMapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(leftDeathByColliderPointTransform.position);
			if (ConfigData.DoesBlockCauseDeathByCollider(ControllerHelper.worldController.world.GetBlockType(leftDeathByColliderMapPoint))) {
				if (CheckDeathByColliderHelper(leftDeathByColliderMapPoint)) {
					DeathByColliderInCollider(leftDeathByColliderMapPoint);
					return;
				}
			}
		}
		// Any frame without a confirmed hit resets the timer, so the time inside must be
		// continuous.
		deathByColliderInColliderTimeCounter = 0.0f;
	}

	/// <summary>
	/// Doors other than hatches count only while their collider is on; any other block, hatches
	/// included, counts at once. The caller is expected to have already filtered with
	/// DoesBlockCauseDeathByCollider.
	/// </summary>
	public bool CheckDeathByColliderHelper(BasicTypes.Vector2i mapPoint) {
		if (ConfigData.IsAnyDoor(ControllerHelper.worldController.world.GetBlockType(mapPoint)) && 
			!ConfigData.IsBlockHatch(ControllerHelper.worldController.world.GetBlockType(mapPoint))) {
			if (ControllerHelper.worldController.IsDoorColliderOn(mapPoint)) {
				return true;
			}
		} else {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Adds frame time and, on reaching deathByColliderInColliderTimeWhenDeathHappens, resets the
	/// timer and kills worldController.player with the block type found there.
	/// </summary>
	private void DeathByColliderInCollider(BasicTypes.Vector2i mapPoint) {
		deathByColliderInColliderTimeCounter += Time.deltaTime;
		if (deathByColliderInColliderTimeCounter >= deathByColliderInColliderTimeWhenDeathHappens) {
			deathByColliderInColliderTimeCounter = 0.0f;
			// Both branches kill locally; only with the network client enabled is the death also
			// sent, with JalvovikTime.Get() and the map point.
			if (ControllerHelper.worldController.isNetworkClientDisabled) {
				ControllerHelper.worldController.player.KillPlayer(ControllerHelper.worldController.world.GetBlockType(mapPoint));
			} else {
				ControllerHelper.worldController.player.KillPlayer(ControllerHelper.worldController.world.GetBlockType(mapPoint));
				OutgoingMessages.SendDeathByColliderMessage(JalvovikTime.Get(), mapPoint);
			}
		}
	}

	/// <summary>
	/// Samples five points offset from the transform position: own tile at half a tile up, above at
	/// 1.5 up, right and left at one tile across and half up, below at half down. tileSizeX also
	/// sets the vertical offsets. Each neighbour is sampled twice, once for block type and once for
	/// water type, each from a freshly reset point.
	/// </summary>
	private void SetCurrentPlayerPositions() {
		// Without a world controller, the previous samples stay unchanged.
		if (ControllerHelper.worldController == null) {
			return;
		}
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.y += ConfigData.tileSizeX * 0.5f;
		// The player's own tile is never edge-shifted.
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref currentPlayerMapPoint);
		currentPlayerPositionBlockType = ControllerHelper.worldController.world.GetBlockType(currentPlayerMapPoint);
		currentPlayerPositionBlockWaterType = ControllerHelper.worldController.world.GetBlockWaterType(currentPlayerMapPoint);

		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.y += ConfigData.tileSizeX * 1.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		// When the tile above is treated like an empty block, the probe slides to a collider edge
		// to look for a real block. Negative or zero velocity.x uses the right helper, and
		// positive uses the left helper.
		if (ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
			if (velocity.x < 0.0f) {
				SetCurrentPlayerPositionsBlockRightHelper();
			} else if (velocity.x > 0.0f) {
				SetCurrentPlayerPositionsBlockLeftHelper();
			} else {
				SetCurrentPlayerPositionsBlockRightHelper();
			}
		}

		// Reads the possibly shifted probe, so the "above" tile can be a diagonal neighbour under
		// an edge.
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref currentPlayerAboveMapPoint);
		currentPlayerPositionAboveBlockType = ControllerHelper.worldController.world.GetBlockType(currentPlayerAboveMapPoint);
		
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.y += ConfigData.tileSizeX * 1.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		// Water probes shift by the same pattern, but only when the tile has no water.
		if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) == World.BlockWaterType.None) {
			if (velocity.x < 0.0f) {
				SetCurrentPlayerPositionsBlockWaterRightHelper();
			} else if (velocity.x > 0.0f) {
				SetCurrentPlayerPositionsBlockWaterLeftHelper();
			} else {
				SetCurrentPlayerPositionsBlockWaterRightHelper();
			}
		}
		
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref currentPlayerAboveWaterMapPoint);
		currentPlayerPositionAboveBlockWaterType = ControllerHelper.worldController.world.GetBlockWaterType(currentPlayerAboveWaterMapPoint);
		
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.x += ConfigData.tileSizeX * 1.0f;
		currentPlayerPosition.y += ConfigData.tileSizeX * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		// Side probes slide vertically instead, chosen by velocity.y: negative or zero uses the
		// top helper, positive uses the bottom helper.
		if (ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
			if (velocity.y < 0.0f) {
				SetCurrentPlayerPositionsBlockTopHelper();
			} else if (velocity.y > 0.0f) {
				SetCurrentPlayerPositionsBlockBottomHelper();
			} else {
				SetCurrentPlayerPositionsBlockTopHelper();
			}
		}
		
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref currentPlayerRightMapPoint);
		currentPlayerPositionRightBlockType = ControllerHelper.worldController.world.GetBlockType(currentPlayerRightMapPoint);
		
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.x += ConfigData.tileSizeX * 1.0f;
		currentPlayerPosition.y += ConfigData.tileSizeX * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) == World.BlockWaterType.None) {
			if (velocity.y < 0.0f) {
				SetCurrentPlayerPositionsBlockWaterTopHelper();
			} else if (velocity.y > 0.0f) {
				SetCurrentPlayerPositionsBlockWaterBottomHelper();
			} else {
				SetCurrentPlayerPositionsBlockWaterTopHelper();
			}
		}
		
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref currentPlayerRightWaterMapPoint);
		currentPlayerPositionRightBlockWaterType = ControllerHelper.worldController.world.GetBlockWaterType(currentPlayerRightWaterMapPoint);
		
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.y -= ConfigData.tileSizeX * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		if (ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
			if (velocity.x < 0.0f) {
				SetCurrentPlayerPositionsBlockRightHelper();
			} else if (velocity.x > 0.0f) {
				SetCurrentPlayerPositionsBlockLeftHelper();
			} else {
				SetCurrentPlayerPositionsBlockRightHelper();
			}
		}
		
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref currentPlayerBelowMapPoint);
		currentPlayerPositionBelowBlockType = ControllerHelper.worldController.world.GetBlockType(currentPlayerBelowMapPoint);
		
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.y -= ConfigData.tileSizeX * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) == World.BlockWaterType.None) {
			if (velocity.x < 0.0f) {
				SetCurrentPlayerPositionsBlockWaterRightHelper();
			} else if (velocity.x > 0.0f) {
				SetCurrentPlayerPositionsBlockWaterLeftHelper();
			} else {
				SetCurrentPlayerPositionsBlockWaterRightHelper();
			}
		}
		
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref currentPlayerBelowWaterMapPoint);
		currentPlayerPositionBelowBlockWaterType = ControllerHelper.worldController.world.GetBlockWaterType(currentPlayerBelowWaterMapPoint);
		
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.x -= ConfigData.tileSizeX * 1.0f;
		currentPlayerPosition.y += ConfigData.tileSizeX * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		if (ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
			if (velocity.y < 0.0f) {
				SetCurrentPlayerPositionsBlockTopHelper();
			} else if (velocity.y > 0.0f) {
				SetCurrentPlayerPositionsBlockBottomHelper();
			} else {
				SetCurrentPlayerPositionsBlockTopHelper();
			}
		}
		
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref currentPlayerLeftMapPoint);
		currentPlayerPositionLeftBlockType = ControllerHelper.worldController.world.GetBlockType(currentPlayerLeftMapPoint);
		
		currentPlayerPosition = myTransform.position;
		currentPlayerPosition.x -= ConfigData.tileSizeX * 1.0f;
		currentPlayerPosition.y += ConfigData.tileSizeX * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) == World.BlockWaterType.None) {
			if (velocity.y < 0.0f) {
				SetCurrentPlayerPositionsBlockWaterTopHelper();
			} else if (velocity.y > 0.0f) {
				SetCurrentPlayerPositionsBlockWaterBottomHelper();
			} else {
				SetCurrentPlayerPositionsBlockWaterTopHelper();
			}
		}
		
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref currentPlayerLeftWaterMapPoint);
		currentPlayerPositionLeftBlockWaterType = ControllerHelper.worldController.world.GetBlockWaterType(currentPlayerLeftWaterMapPoint);
		
		// Restores the scratch position so other methods reading currentPlayerPosition get the raw
		// transform position.
		currentPlayerPosition = myTransform.position;
	}

	/// <summary>
	/// Tries the right edge (half the width minus currentPlayerPositionXCorrection), then the left
	/// edge, and keeps the first one whose block is not treated as empty. If both are empty-like,
	/// the probe returns to its start. For example, with width 1, correction 0.1 and start x 3.0,
	/// it tries 3.4, then 2.6, else returns to 3.0.
	/// </summary>
	private void SetCurrentPlayerPositionsBlockRightHelper() {
		currentPlayerPosition.x += playerBoxColliderSize.x * 0.5f;
		currentPlayerPosition.x -= currentPlayerPositionXCorrection;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		if (!ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
			
		} else {
			currentPlayerPosition.x -= playerBoxColliderSize.x;
			currentPlayerPosition.x += currentPlayerPositionXCorrection * 2.0f;
			ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
			if (!ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
				
			} else {
				currentPlayerPosition.x += playerBoxColliderSize.x * 0.5f;
				currentPlayerPosition.x -= currentPlayerPositionXCorrection;
			}
		}
	}
	
	/// <summary>
	/// Mirror of the right helper, starting with the left edge. With the same numbers it tries 2.6,
	/// then 3.4, else returns to 3.0.
	/// </summary>
	private void SetCurrentPlayerPositionsBlockLeftHelper() {
		currentPlayerPosition.x -= playerBoxColliderSize.x * 0.5f;
		currentPlayerPosition.x += currentPlayerPositionXCorrection;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		if (!ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
			
		} else {
			currentPlayerPosition.x += playerBoxColliderSize.x;
			currentPlayerPosition.x -= currentPlayerPositionXCorrection * 2.0f;
			ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
			if (!ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
				
			} else {
				currentPlayerPosition.x -= playerBoxColliderSize.x * 0.5f;
				currentPlayerPosition.x += currentPlayerPositionXCorrection;
			}
		}
	}

	/// <summary>
	/// Vertical version with no correction: tries half the collider height down, then half up, else
	/// returns to the start. For example, height 2 from y 5 tries 4, then 6, then returns to 5.
	/// </summary>
	private void SetCurrentPlayerPositionsBlockBottomHelper() {
		currentPlayerPosition.y -= playerBoxColliderSize.y * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		if (!ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
			
		} else {
			currentPlayerPosition.y += playerBoxColliderSize.y;
			ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
			if (!ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
				
			} else {
				currentPlayerPosition.y -= playerBoxColliderSize.y * 0.5f;
			}
		}
	}

	/// <summary>
	/// Top edge first: height 2 from y 5 tries 6, then 4, then returns to 5.
	/// </summary>
	private void SetCurrentPlayerPositionsBlockTopHelper() {
		currentPlayerPosition.y += playerBoxColliderSize.y * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		if (!ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
			
		} else {
			currentPlayerPosition.y -= playerBoxColliderSize.y;
			ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
			if (!ConfigData.ShouldHandleLikeNoneBlockInPlayerPositionChecks(ControllerHelper.worldController.world.GetBlockType(tempCurrentPlayerMapPoint))) {
				
			} else {
				currentPlayerPosition.y += playerBoxColliderSize.y * 0.5f;
			}
		}
	}
	
	
	/// <summary>
	/// Same walk as the block right helper, but an edge is kept when its tile has any water type
	/// other than None.
	/// </summary>
	private void SetCurrentPlayerPositionsBlockWaterRightHelper() {
		currentPlayerPosition.x += playerBoxColliderSize.x * 0.5f;
		currentPlayerPosition.x -= currentPlayerPositionXCorrection;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		
		if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) ==
			World.BlockWaterType.None) {
			currentPlayerPosition.x -= playerBoxColliderSize.x;
			currentPlayerPosition.x += currentPlayerPositionXCorrection * 2.0f;
			ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
			if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) ==
				World.BlockWaterType.None) {
				currentPlayerPosition.x += playerBoxColliderSize.x * 0.5f;
				currentPlayerPosition.x -= currentPlayerPositionXCorrection;
			}
		}
	}
	
	/// <summary>
	/// Water version of the left helper: left edge, then right, else back to start.
	/// </summary>
	private void SetCurrentPlayerPositionsBlockWaterLeftHelper() {
		currentPlayerPosition.x -= playerBoxColliderSize.x * 0.5f;
		currentPlayerPosition.x += currentPlayerPositionXCorrection;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		
		if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) ==
			World.BlockWaterType.None) {
			currentPlayerPosition.x += playerBoxColliderSize.x;
			currentPlayerPosition.x -= currentPlayerPositionXCorrection * 2.0f;
			ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
			if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) ==
				World.BlockWaterType.None) {
				currentPlayerPosition.x -= playerBoxColliderSize.x * 0.5f;
				currentPlayerPosition.x += currentPlayerPositionXCorrection;
			}
		}
	}
	
	/// <summary>
	/// Water version of the bottom helper.
	/// </summary>
	private void SetCurrentPlayerPositionsBlockWaterBottomHelper() {
		currentPlayerPosition.y -= playerBoxColliderSize.y * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		
		if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) ==
			World.BlockWaterType.None) {
			currentPlayerPosition.y += playerBoxColliderSize.y;
			ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
			if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) ==
				World.BlockWaterType.None) {
				currentPlayerPosition.y -= playerBoxColliderSize.y * 0.5f;
			}
		}
	}
	
	/// <summary>
	/// Water version of the top helper.
	/// </summary>
	private void SetCurrentPlayerPositionsBlockWaterTopHelper() {
		currentPlayerPosition.y += playerBoxColliderSize.y * 0.5f;
		ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
		
		if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) ==
			World.BlockWaterType.None) {
			currentPlayerPosition.y -= playerBoxColliderSize.y;
			ControllerHelper.worldController.ConvertWorldPointToMapPoint(currentPlayerPosition, ref tempCurrentPlayerMapPoint);
			if (ControllerHelper.worldController.world.GetBlockWaterType(tempCurrentPlayerMapPoint) ==
				World.BlockWaterType.None) {
				currentPlayerPosition.y += playerBoxColliderSize.y * 0.5f;
			}
		}
	}

}
