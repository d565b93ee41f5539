/*
 * Handles one player's side of world interaction: dropping and trashing inventory items, applying
 * clothing hot spots, testing whether the player's collider overlaps a map tile, recording UI
 * button presses, reacting to trigger contacts with instakill blocks and collectables, setting
 * render sorting orders, animating pupils and eyelids, and per-tile checks for portals,
 * checkpoints, water splashes and doors. Most methods read or write shared fields (myPlayerData,
 * myTransform, the current and last map-point and block-type fields), so the tile-check methods
 * rely on those current-position fields already holding this frame's values. In single player
 * (isNetworkClientDisabled) inventory changes are applied locally; otherwise a message is sent and
 * the local change is left out.
 */
using UnityEngine;
using System;
using System.Linq;
using BasicTypes;

public partial class Player : MonoBehaviour {
	/// <summary>
	/// Returns the player's count after the drop, or the unchanged count when amount is zero or
	/// negative or more than the player holds. Example: holding 5, dropping 3 returns 2; dropping 6
	/// returns 5 and drops nothing.
	/// </summary>
	public int DropItems (PlayerData.InventoryKey inventoryKey, short amount) {
		int myQuantity = myPlayerData.GetCount (inventoryKey);
		int myNewQuantity = myQuantity;
		if (myQuantity >= amount && amount > 0) {
			// Only single player removes the items from the local inventory here; with networking
			// the returned value is still count minus amount, though the local data is not changed
			// by this method.
			if (ControllerHelper.worldController.isNetworkClientDisabled) {
				myPlayerData.RemoveItemsFromInventory (inventoryKey, amount);
			}
			// The drop request goes out in both modes, at the tile next to the player in the look
			// direction (argument 0).
			ControllerHelper.worldController.DropStuffFromInventory (GetNextPlayerPositionBasedOnLookDirection (0), inventoryKey, amount);
			myNewQuantity = myQuantity - amount;
		}
		return myNewQuantity;
	}

	/// <summary>
	/// Same quantity rules and return value as DropItems, but the items are destroyed by a trash
	/// message instead of placed in the world.
	/// </summary>
	public int TrashItems (PlayerData.InventoryKey inventoryKey, short amount) {
		int myQuantity = myPlayerData.GetCount (inventoryKey);
		int myNewQuantity = myQuantity;
		if (myQuantity >= amount && amount > 0) {
			if (ControllerHelper.worldController.isNetworkClientDisabled) {
				myPlayerData.RemoveItemsFromInventory (inventoryKey, amount);
			}
			// Sent in every mode, including single player, whenever the amount check passes.
			OutgoingMessages.SendTrashItemMessage (inventoryKey, amount);
			myNewQuantity = myQuantity - amount;
		}
		return myNewQuantity;
	}

	/// <summary>
	/// Order matters: defaults are laid down first, so any slot that SetAnimationHotSpots skips
	/// shows the gender default rather than a leftover item.
	/// </summary>
	private void NewPlayerDataReceived () {
		ResetPlayerClothesToDefault ();
		SetAnimationHotSpots ();
	}

	public void ResetPlayerClothesToDefault () {
		if (myPlayerData != null) {
			// Each index of hotSpotsBlockTypes is cast to AnimationHotSpots, so the array is
			// expected to follow the enum's order; nothing happens when myPlayerData is null.
			for (int i = 0; i < myPlayerData.hotSpotsBlockTypes.Length; i++) {
				SetAnimationHotSpot ((AnimationHotSpots)i, PlayerData.GetAnimationHotSpotDefaultBlockType ((AnimationHotSpots)i, myPlayerData.gender));
			}
		}
	}

	/// <summary>
	/// Applies the stored hot-spot block types to the animation, slot by slot. shouldSetHotSpot is
	/// assigned anew in every branch of each pass, so no slot's decision carries over to the next.
	/// </summary>
	public void SetAnimationHotSpots () {
		if (myPlayerData != null) {
			bool shouldSetHotSpot = false;
			for (int i = 0; i < myPlayerData.hotSpotsBlockTypes.Length; i++) {
				if (!ControllerHelper.networkClient.isActiveAndEnabled) {
					// This happens only in single player mode
					shouldSetHotSpot = true;
				} else if (isLocalPlayer) {
					// For the local networked player, slots that need a check are applied only if
					// the inventory holds more than zero of that block type, keyed with the item
					// type ConfigData gives for it; a skipped slot keeps whatever
					// ResetPlayerClothesToDefault set.
					if (PlayerData.ShouldCheckIfInventoryContainsItemForHotSpot ((AnimationHotSpots)i)) {
						if (myPlayerData.GetCount (new PlayerData.InventoryKey (myPlayerData.hotSpotsBlockTypes [i], ConfigData.GetBlockTypeInventoryItemType (myPlayerData.hotSpotsBlockTypes [i]))) > 0) {
							shouldSetHotSpot = true;
						} else {
							shouldSetHotSpot = false;
						}
					} else {
						shouldSetHotSpot = true;
					}
				} else {
					shouldSetHotSpot = true; // Don't check if remote player has the clothes
				}
				if (shouldSetHotSpot) {
					SetAnimationHotSpot ((AnimationHotSpots)i, myPlayerData.hotSpotsBlockTypes [i]);
				}
			}
		}
	}

	/// <summary>
	/// Adds half the collider height to the transform position, so the transform is treated as
	/// sitting at the bottom of the collider. The shared tempPlayerPosition field is reused, but
	/// the Vector3 returned is a value copy.
	/// </summary>
	public Vector3 GetPlayerCenterPoint () {
		tempPlayerPosition = myTransform.position;
		tempPlayerPosition.y += playerBoxColliderSize.y * Statics.halfVal;
		return tempPlayerPosition;
	}

	/// <summary>
	/// Both map-point methods read the same x and y of the transform and differ only in which
	/// PositionConversions routine turns them into a tile.
	/// </summary>
	public BasicTypes.Vector2i GetPlayerMapPoint () {
		Vector3 myPosition = myTransform.position;
		return PositionConversions.ConvertPlayersWorldPointToMapPoint (myPosition.x, myPosition.y);
	}

	public BasicTypes.Vector2i GetPlayerMapPointForServer () {
		Vector3 myPosition = myTransform.position;
		return PositionConversions.ConvertPlayersWorldPointToMapPointFromFeet (myPosition.x, myPosition.y);
	}

	/// <summary>
	/// A block may go on a tile unless it has a collider that is not one-way and the player
	/// overlaps that tile; blocks with no collider, or a one-way one, always return true.
	/// </summary>
	public bool IfPlayerIsInMapPointCanBlockBeThere (BasicTypes.Vector2i mapPoint, World.BlockType blockType) {
		bool returnValue = true;
		if (ConfigData.DoesBlockHaveCollider (blockType)) {
			if (!ConfigData.IsBlockColliderOneWay (blockType)) {
				returnValue = !IsPlayerInMapPoint (mapPoint);
			}
		}
		return returnValue;
	}

	/// <summary>
	/// Tests up to four points of the collider against the tile, stopping at the first match:
	/// bottom-right, bottom-left, then right and left at half the collider height. Example: a
	/// collider 0.8 wide puts the x points 0.4 either side of the transform. The 0.00001 lift keeps
	/// a player standing exactly on a tile edge in the tile above that edge. The helper fields are
	/// shared, so the method is not reentrant.
	/// </summary>
	public bool IsPlayerInMapPoint (BasicTypes.Vector2i mapPoint) {
		bool returnValue;
		isPlayerInMapPointVector3Helper = myTransform.position;
		currentPlayerPosition.x = isPlayerInMapPointVector3Helper.x + playerBoxColliderSize.x * Statics.halfVal;
		currentPlayerPosition.y = isPlayerInMapPointVector3Helper.y + 0.00001f;
		playerEdgeMapPointHelper = ControllerHelper.worldController.ConvertWorldPointToMapPoint (currentPlayerPosition);
		if (playerEdgeMapPointHelper.x == mapPoint.x && playerEdgeMapPointHelper.y == mapPoint.y) {
			returnValue = true;
		} else {
			currentPlayerPosition.x = isPlayerInMapPointVector3Helper.x - playerBoxColliderSize.x * Statics.halfVal;
			currentPlayerPosition.y = isPlayerInMapPointVector3Helper.y + 0.00001f;
			playerEdgeMapPointHelper = ControllerHelper.worldController.ConvertWorldPointToMapPoint (currentPlayerPosition);
			if (playerEdgeMapPointHelper.x == mapPoint.x && playerEdgeMapPointHelper.y == mapPoint.y) {
				returnValue = true;
			} else {
				currentPlayerPosition.x = isPlayerInMapPointVector3Helper.x + playerBoxColliderSize.x * Statics.halfVal;
				currentPlayerPosition.y = isPlayerInMapPointVector3Helper.y + playerBoxColliderSize.y * Statics.halfVal + 0.00001f;
				playerEdgeMapPointHelper = ControllerHelper.worldController.ConvertWorldPointToMapPoint (currentPlayerPosition);
				if (playerEdgeMapPointHelper.x == mapPoint.x && playerEdgeMapPointHelper.y == mapPoint.y) {
					returnValue = true;
				} else {
					currentPlayerPosition.x = isPlayerInMapPointVector3Helper.x - playerBoxColliderSize.x * Statics.halfVal;
					currentPlayerPosition.y = isPlayerInMapPointVector3Helper.y + playerBoxColliderSize.y * Statics.halfVal + 0.00001f;
					playerEdgeMapPointHelper = ControllerHelper.worldController.ConvertWorldPointToMapPoint (currentPlayerPosition);
					if (playerEdgeMapPointHelper.x == mapPoint.x && playerEdgeMapPointHelper.y == mapPoint.y) {
						returnValue = true;
					} else {
						returnValue = false;
					}
				}
			}
		}
		return returnValue;
	}

	/// <summary>
	/// Sets both the one-shot Down flag and the held flag; buttons not listed are ignored. The Down
	/// flags are only ever set true in this file, never cleared.
	/// </summary>
	public void OnButtonDown (UIActionButtonName button) {
		switch (button) {
		case UIActionButtonName.MoveRightButton:
			rightButtonDown = true;
			rightButton = true;
			break;
		case UIActionButtonName.MoveLeftButton:
			leftButtonDown = true;
			leftButton = true;
			break;
		case UIActionButtonName.JumpButton:
			jumpButtonDown = true;
			jumpButton = true;
			break;
		case UIActionButtonName.UseButton:
			useButtonDown = true;
			useButton = true;
			break;
		}
	}

	/// <summary>
	/// Clears the held flag and raises the one-shot Up flag for the released button.
	/// </summary>
	public void OnButtonUp (UIActionButtonName button) {
		switch (button) {
		case UIActionButtonName.MoveRightButton:
			rightButton = false;
			rightButtonUp = true;
			break;
		case UIActionButtonName.MoveLeftButton:
			leftButton = false;
			leftButtonUp = true;
			break;
		case UIActionButtonName.JumpButton:
			jumpButton = false;
			jumpButtonUp = true;
			break;
		case UIActionButtonName.UseButton:
			useButton = false;
			useButtonUp = true;
			break;
		}
	}

	/// <summary>
	/// Only the local player, while in a room, reacts to trigger contacts here; remote players'
	/// contacts do nothing.
	/// </summary>
	void OnTriggerEnter2D (Collider2D other) {
		if (isLocalPlayer == true) {
			if (ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom) {
				if (other.gameObject.layer == instakillLayerInt) {
					// The tile is found from the other collider's position plus a ConfigData
					// offset, and only blocks marked instakill hit the player. isLocalPlayer is
					// true in this branch, so the sound's distance argument is 0.
					World.BlockType blockType = ControllerHelper.worldController.world.GetBlockType (ControllerHelper.worldController.ConvertWorldPointToMapPoint (other.transform.position + ConfigData.convertWorldPointToMapPointColliderPositionHelper));
					if (ConfigData.IsBlockInstakill (blockType)) {
						HitPlayer (blockType);
						OutgoingMessages.SendPlayPlayerAudioMessage ((short)AudioManager.SoundType.GotHitFromBlock, (int)blockType);
						ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.GotHitFromBlock, blockType, isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer (myTransform));
					}
				}
				// Pick-up only runs when no trade is open and the gameplay UI is the top-most
				// menu, so touching a collectable behind a menu does nothing.
				if (!InventoryControl.IsTradeOpen ()) {
					if (ControllerHelper.rootUI.GetTopMostMenuItem () == typeof(GameplayUI)) {
						Collectable collectable = other.GetComponentInChildren<Collectable> ();
						if (collectable != null) {
							CollectableData collectableData = collectable.GetCollectableData ();
							if (collectableData != null) {
								// NoSpace and StackFull raise a notification at the collectable's
								// tile, NotAllowed does nothing, and any other result counts as a
								// pick-up. The inventory itself is not changed here;
								// ActualCollectedItem does that.
								PickUpResult pickUpResult = myPlayerData.CanPlayerPick (collectableData);
								if (pickUpResult == PickUpResult.NoSpace) {
									ControllerHelper.notificationController.MakeNotification (NotificationController.NotificationType.InventoryFull, ControllerHelper.worldController.ConvertWorldPointToMapPoint (other.transform.position));
								} else if (pickUpResult != PickUpResult.NotAllowed) {
									if (pickUpResult == PickUpResult.StackFull) {
										ControllerHelper.notificationController.MakeNotification (NotificationController.NotificationType.StackFull, ControllerHelper.worldController.ConvertWorldPointToMapPoint (other.transform.position));
									} else {
										// Only networked games send the collect message; the
										// effect and the sound play in both modes.
										if (ControllerHelper.worldController.isNetworkClientDisabled == false) {
											OutgoingMessages.SendCollectCollectableMessage (collectableData.id);
										}
										Instantiate (ControllerHelper.particleManager.collectItemEffectPrefab, collectable.collectableGameObject.transform.position, ControllerHelper.particleManager.collectItemEffectPrefab.transform.rotation);
										if (collectableData.isGem) {
											ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.CollectGem, 0f);
										} else {
											ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.CollectItem, 0f);
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes the collectable from the world data and from the scene before re-checking what fits,
	/// so a full inventory still consumes it here. All adds the whole collectable and Partial adds
	/// what fits.
	/// </summary>
	public void ActualCollectedItem (CollectableData collectableData) {
		ControllerHelper.worldController.world.RemoveCollectableIfPossible (collectableData.id);
		ControllerHelper.worldController.RemoveCollectable (collectableData.id, true);
		PickUpResult pickUpResult = myPlayerData.CanPlayerPick (collectableData);
		if (pickUpResult == PickUpResult.All) {
			myPlayerData.AddFromCollectable (collectableData);
		} else if (pickUpResult == PickUpResult.Partial) {
			short canAmountBePicked = myPlayerData.HowMuchCanPlayerPick (collectableData.GetInventoryKey ());
			myPlayerData.AddItemToInventory (collectableData.blockType, collectableData.inventoryItemType, canAmountBePicked);
			// Example: a collectable of 10 where 4 fit adds 4 and, in single player, places a new
			// collectable of 6 at the same tile.
			if (ControllerHelper.worldController.isNetworkClientDisabled) {
				// Only in single player mode, because multi player is handled by server!
				short leftAmount = (short)(collectableData.amount - canAmountBePicked);
				CollectableData addCollectableData = ControllerHelper.worldController.world.AddCollectable (collectableData.blockType, leftAmount, collectableData.inventoryItemType, collectableData.posX, collectableData.posY);
				ControllerHelper.worldController.DoCollectableBlock (addCollectableData);
			}
		}
		// Quest tracking is updated whatever the pick-up result, including when nothing fitted.
		myPlayerData.UpdateQuestTracking (DailyQuest.ExtraArgsType.Collect, collectableData);
	}

	/// <summary>
	/// MyStart runs first when needed because the original sorting orders used below are read from
	/// fields it sets.
	/// </summary>
	public void SetPlayerRenderOrder (int level) {
		if (isStartDone == false) {
			MyStart ();
		}
		playerRenderOrderLevel = level;
		if (pupilLeftSpriteRenderer != null) {
			// Each renderer gets its own base order plus level times playerSortingOrderLevelAdd.
			// Example: with base 5, level 2 and an add of 100 the order is 205. Null parts are
			// skipped; the animators below receive the level itself and are not null-checked.
			pupilLeftSpriteRenderer.sortingOrder = pupilsOriginalOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd;
		}
		if (pupilRightSpriteRenderer != null) {
			pupilRightSpriteRenderer.sortingOrder = pupilsOriginalOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd;
		}
		if (eyeLidsSpriteRendererMale != null) {
			eyeLidsSpriteRendererMale.sortingOrder = eyeLidsOriginalOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd;
		}
		if (eyeLidsSpriteRendererFemale != null) {
			eyeLidsSpriteRendererFemale.sortingOrder = eyeLidsOriginalOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd;
		}
		if (playerNameTextMeshPro != null) {
			playerNameTextMeshPro.sortingOrder = nameOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd;
		}
		if (playerNameSubMesh != null) {
			playerNameSubMesh.renderer.sortingOrder = nameOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd;
		}
		if (capeFrostParticleSystem != null) {
			capeFrostParticleSystem.GetComponent<Renderer> ().sortingOrder = jumpModeParticleOriginalOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd;
		}
		if (capeFrostDustParticleSystem != null) {
			capeFrostDustParticleSystem.GetComponent<Renderer> ().sortingOrder = jumpModeParticleOriginalOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd;
		}
		if (wrenchSpriteRenderer != null) {
			wrenchSpriteRenderer.sortingOrder = wrenchOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd;
		}
		if (playerDust != null) {
			playerDust.SetSortingOrder (dustAndSplashOriginalOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd);
		}
		if (playerWaterSplash != null) {
			playerWaterSplash.SetSortingOrder (dustAndSplashOriginalOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd);
		}
		if (playerQuickSandSplash != null) {
			playerQuickSandSplash.SetSortingOrder (dustAndSplashOriginalOrderInLayer + playerRenderOrderLevel * ConfigData.playerSortingOrderLevelAdd);
		}
		playerTorsoAnimator.SetSortingLayerOrder (playerRenderOrderLevel);
		playerBackAnimator.SetSortingLayerOrder (playerRenderOrderLevel);
		playerBottomArmAnimator.SetSortingLayerOrder (playerRenderOrderLevel);
		playerHeadAnimator.SetSortingLayerOrder (playerRenderOrderLevel);
		playerLegsAnimator.SetSortingLayerOrder (playerRenderOrderLevel);
		playerTopArmAnimator.SetSortingLayerOrder (playerRenderOrderLevel);
		playerTopArmAnimator.SetEffectSortingLayerOrder (playerRenderOrderLevel);
		setPlayerRenderOrderFlag = true;
	}

	/// <summary>
	/// Only stores directions; SetPupils turns them into offsets and positions.
	/// </summary>
	public void SetPupilsDirection (Direction directionLeft, Direction directionRight) {
		pupilLeftDirection = directionLeft;
		pupilRightDirection = directionRight;
	}

	public void SetPupilsDirection (Direction direction) {
		pupilLeftDirection = direction;
		pupilRightDirection = direction;
	}

	/// <summary>
	/// A dead player's pupil directions are overwritten with left eye Right and right eye Left, and
	/// they stay that way until set again.
	/// </summary>
	public void SetPupils () {
		if (isDead == true) {
			SetPupilsDirection (Direction.Right, Direction.Left);
		}
		// While the head animator reports its not-near-enough face animation, pupils keep their
		// last positions. The contact-lens hot spot, or None without player data, is passed on for
		// the offset limits.
		if (!playerHeadAnimator.GetNotNearEnoughFaceAnimationIsOn ()) {
			SetPupilOffset (playerHeadAnimator.GetCurrentAnimation (), myPlayerData != null ? myPlayerData.GetPlayerHotSpot ((int)AnimationHotSpots.ContactLenses) : World.BlockType.None, pupilLeftDirection, pupilRightDirection, ref pupilLeftOffset, ref pupilRightOffset);
			if (pupilLeft != null && pupilRight != null) {
				pupilLeft.localPosition = pupilLeftOriginalPosition + pupilLeftOffset;
				pupilRight.localPosition = pupilRightOriginalPosition + pupilRightOffset;
			}
		}
	}

	/// <summary>
	/// Drives blinking from one countdown. When it drops below zero and a blink is showing, the
	/// lids hide, female lashes show again, and a random cooldown between the ConfigData minimum
	/// and maximum starts.
	/// </summary>
	public void UpdateEyeLids () {
		doEyeLidsBlinkCooldownCounter -= Time.deltaTime;
		if (doEyeLidsBlinkCooldownCounter < 0) {
			if (isBlinking) {
				if (eyeLids != null) {
					eyeLids.SetActive (false);
					if (eyeLashes != null && myPlayerData != null) {
						if (myPlayerData.gender == PlayerData.Gender.Female) {
							eyeLashes.SetActive (true);
						}
					}
				}
				doEyeLidsBlinkCooldownCounter = UnityEngine.Random.Range (ConfigData.doEyeLidsBlinkMinCooldown, ConfigData.doEyeLidsBlinkMaxCooldown);
				isBlinking = false;
			} else {
				// If the mask disallows blinking, the counter stays below zero and this check runs
				// again on every call.
				if (ConfigData.ShouldUseEyeLidsBlinkingByMask (GetMaskBlockType ())) {
					switch (playerHeadAnimator.GetCurrentAnimation ()) {
					case AnimationNames.FaceContent:
					case AnimationNames.FaceHappy:
					case AnimationNames.FaceSurprised:
					case AnimationNames.FaceDevastated:
					case AnimationNames.FaceTired:
					case AnimationNames.FaceHoldBreath:
					case AnimationNames.FaceFurious:
					case AnimationNames.FaceAngry:
					case AnimationNames.FaceAngryMutru:
					case AnimationNames.FaceSad:
					case AnimationNames.FaceLaugh:
					case AnimationNames.FaceSuspicious:
					case AnimationNames.FaceGoofySmile:
					case AnimationNames.FaceJoyfull:
					case AnimationNames.FaceSerious:
					case AnimationNames.FaceVicious:
					case AnimationNames.FaceContentTalk:
					case AnimationNames.FaceHappyTalk:
					case AnimationNames.FaceSurprisedTalk:
					case AnimationNames.FaceTiredTalk:
					case AnimationNames.FaceHoldBreathTalk:
					case AnimationNames.FaceAngryTalk:
					case AnimationNames.FaceAngryMutruTalk:
					case AnimationNames.FaceSadTalk:
					case AnimationNames.FaceSuspiciousTalk:
					case AnimationNames.FaceSeriousTalk:
					case AnimationNames.FaceViciousTalk:
						// Lids only show for the face animations listed; for any other animation
						// the blink state and timer still start, with nothing shown.
						if (eyeLids != null) {
							eyeLids.SetActive (true);
							if (eyeLashes != null && myPlayerData != null) {
								if (myPlayerData.gender == PlayerData.Gender.Female) {
									eyeLashes.SetActive (false);
								}
							}
						}
						break;
					}
					doEyeLidsBlinkCooldownCounter = ConfigData.eyeLidsBlinkTime;
					isBlinking = true;
				}
			}
		}
	}

	/// <summary>
	/// Static so other code can compute offsets without a Player. The left eye moves 0.02 leftwards
	/// but the right eye 0.01; both move 0.01 in other directions. A direction not listed leaves
	/// that offset as it was passed in.
	/// </summary>
	public static void SetPupilOffset (AnimationNames animationName, World.BlockType contactLensesBlockType, Direction directionLeft, Direction directionRight, ref Vector2 pupilOffsetLeft, ref Vector2 pupilOffsetRight) {
		switch (directionLeft) {
		case Direction.Center:
			pupilOffsetLeft.x = 0;
			pupilOffsetLeft.y = 0;
			break;
		case Direction.Up:
			pupilOffsetLeft.x = 0;
			pupilOffsetLeft.y = 0.01f;
			break;
		case Direction.UpRight:
			pupilOffsetLeft.x = 0.01f;
			pupilOffsetLeft.y = 0.01f;
			break;
		case Direction.Right:
			pupilOffsetLeft.x = 0.01f;
			pupilOffsetLeft.y = 0;
			break;
		case Direction.DownRight:
			pupilOffsetLeft.x = 0.01f;
			pupilOffsetLeft.y = -0.01f;
			break;
		case Direction.Down:
			pupilOffsetLeft.x = 0;
			pupilOffsetLeft.y = -0.01f;
			break;
		case Direction.DownLeft:
			pupilOffsetLeft.x = -0.02f;
			pupilOffsetLeft.y = -0.01f;
			break;
		case Direction.Left:
			pupilOffsetLeft.x = -0.02f;
			pupilOffsetLeft.y = 0;
			break;
		case Direction.UpLeft:
			pupilOffsetLeft.x = -0.02f;
			pupilOffsetLeft.y = 0.01f;
			break;
		}
		switch (directionRight) {
		case Direction.Center:
			pupilOffsetRight.x = 0;
			pupilOffsetRight.y = 0;
			break;
		case Direction.Up:
			pupilOffsetRight.x = 0;
			pupilOffsetRight.y = 0.01f;
			break;
		case Direction.UpRight:
			pupilOffsetRight.x = 0.01f;
			pupilOffsetRight.y = 0.01f;
			break;
		case Direction.Right:
			pupilOffsetRight.x = 0.01f;
			pupilOffsetRight.y = 0;
			break;
		case Direction.DownRight:
			pupilOffsetRight.x = 0.01f;
			pupilOffsetRight.y = -0.01f;
			break;
		case Direction.Down:
			pupilOffsetRight.x = 0;
			pupilOffsetRight.y = -0.01f;
			break;
		case Direction.DownLeft:
			pupilOffsetRight.x = -0.01f;
			pupilOffsetRight.y = -0.01f;
			break;
		case Direction.Left:
			pupilOffsetRight.x = -0.01f;
			pupilOffsetRight.y = 0;
			break;
		case Direction.UpLeft:
			pupilOffsetRight.x = -0.01f;
			pupilOffsetRight.y = 0.01f;
			break;
		}
		// The limits only zero the forbidden sign. Example: UpRight gives (0.01, 0.01); if upward
		// movement is prevented it becomes (0.01, 0).
		if (ConfigData.PreventPupilsToGoRight (animationName, contactLensesBlockType)) {
			if (pupilOffsetLeft.x > 0) {
				pupilOffsetLeft.x = 0;
			}
			if (pupilOffsetRight.x > 0) {
				pupilOffsetRight.x = 0;
			}
		}
		if (ConfigData.PreventPupilsToGoUp (animationName)) {
			if (pupilOffsetLeft.y > 0) {
				pupilOffsetLeft.y = 0;
			}
			if (pupilOffsetRight.y > 0) {
				pupilOffsetRight.y = 0;
			}
		}
		if (ConfigData.PreventPupilsToGoDown (animationName)) {
			if (pupilOffsetLeft.y < 0) {
				pupilOffsetLeft.y = 0;
			}
			if (pupilOffsetRight.y < 0) {
				pupilOffsetRight.y = 0;
			}
		}
	}

	/// <summary>
	/// Returns the cached value without a fresh world lookup; it is only as current as the last
	/// update of that field.
	/// </summary>
	public World.BlockType GetBelowBlockType () {
		return currentPlayerPositionBelowBlockType;
	}

	/// <summary>
	/// When the tile below has no collider, looks one tile sideways toward the side of the tile
	/// centre the player stands on: left when the player's x is less than the tile's world x,
	/// otherwise right. The x is clamped to 0 through worldSizeX minus 1, and that tile's type is
	/// returned even if it also has no collider.
	/// </summary>
	public World.BlockType GetBelowBlockTypeWithCollider () {
		if (ConfigData.DoesBlockHaveCollider (ControllerHelper.worldController.world.GetBlockType (currentPlayerBelowMapPoint))) {
			return currentPlayerPositionBelowBlockType;
		}
		tempCurrentPlayerBelowMapPointForWithCollider = currentPlayerBelowMapPoint;
		if (myTransform.position.x < ControllerHelper.worldController.ConvertMapPointToWorldPoint (currentPlayerBelowMapPoint).x) {
			tempCurrentPlayerBelowMapPointForWithCollider.x--;
			if (tempCurrentPlayerBelowMapPointForWithCollider.x < 0) {
				tempCurrentPlayerBelowMapPointForWithCollider.x = 0;
			}
		} else {
			tempCurrentPlayerBelowMapPointForWithCollider.x++;
			if (tempCurrentPlayerBelowMapPointForWithCollider.x >= ControllerHelper.worldController.world.worldSizeX) {
				tempCurrentPlayerBelowMapPointForWithCollider.x = ControllerHelper.worldController.world.worldSizeX - 1;
			}
		}
		return ControllerHelper.worldController.world.GetBlockType (tempCurrentPlayerBelowMapPointForWithCollider);
	}

	// The item in the hand (a weapon or tool), as PlayerForUI reads it: its hot spot is TopArmItem.
	public World.BlockType GetTopArmBlockType () {
		if (myPlayerData != null) {
			return myPlayerData.GetPlayerHotSpot ((int)AnimationHotSpots.TopArmItem);
		} else {
			return World.BlockType.None;
		}
	}

	/// <summary>
	/// Returns the Mask hot spot, or None when no player data is set.
	/// </summary>
	public World.BlockType GetMaskBlockType () {
		if (myPlayerData != null) {
			return myPlayerData.GetPlayerHotSpot ((int)AnimationHotSpots.Mask);
		} else {
			return World.BlockType.None;
		}
	}

	/// <summary>
	/// lastMapPointInVortexPortal holds a portal tile where entry was refused, so the rights or
	/// validation notification fires once per visit instead of every call. StaticPlayer.playerData,
	/// not myPlayerData, is used for the rights check.
	/// </summary>
	private void CheckPortals () {
		if (lastMapPointInVortexPortal != currentPlayerMapPoint) {
			if (currentPlayerPositionBlockType == World.BlockType.VortexPortal) {
				if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToGoPortal (StaticPlayer.playerData, currentPlayerMapPoint)) {
					// If player has no rights to visit the portal.
					lastMapPointInVortexPortal = currentPlayerMapPoint;
					ControllerHelper.notificationController.MakeNotification (NotificationController.NotificationType.NoRights, currentPlayerMapPoint);
				} else if (!ControllerHelper.worldController.world.ValidatePortalEntry (currentPlayerMapPoint)) {
					lastMapPointInVortexPortal = currentPlayerMapPoint;
					ControllerHelper.notificationController.MakeNotification (NotificationController.NotificationType.ValidateError, currentPlayerMapPoint);
				} else if (Vector3.Distance (myTransform.position + new Vector3 (0f, ConfigData.tileSizeY * Statics.halfVal, 0f), ControllerHelper.worldController.ConvertMapPointToWorldPoint (currentPlayerMapPoint)) <= ConfigData.vortexPortalActivateDistance) {
					GoFromPortal (currentPlayerMapPoint);
				}
			} else {
				// Stepping onto any non-portal tile clears the stored point, so a refused portal
				// is checked again on the next visit.
				lastMapPointInVortexPortal.x = -666;
				lastMapPointInVortexPortal.y = -666;
			}
		}
	}

	/// <summary>
	/// Acts only when standing on a checkpoint that is not already the spawn. The old spawn's
	/// animation is switched off only if it is still a checkpoint, then the spawn moves, the server
	/// is told, and the new tile animates if it has item data.
	/// </summary>
	private void CheckCheckPoints () {
		if (ConfigData.IsBlockCheckPoint (currentPlayerPositionBlockType)) {
			if (ControllerHelper.worldController.world.GetPlayerSpawnPosition () != currentPlayerMapPoint) {
				if (ConfigData.IsBlockCheckPoint (ControllerHelper.worldController.world.GetBlockType (ControllerHelper.worldController.world.GetPlayerSpawnPosition ()))) {
					ControllerHelper.worldController.world.GetWorldItemData (ControllerHelper.worldController.world.GetPlayerSpawnPosition ()).isAnimationOn = false;
					ControllerHelper.worldController.DeactivateSpriteAnimation (ControllerHelper.worldController.world.GetPlayerSpawnPosition ());
				}
				ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.ActivateBlock, currentPlayerPositionBlockType, 0f);
				ControllerHelper.worldController.world.SetPlayerSpawnPosition (currentPlayerMapPoint);
				OutgoingMessages.SendCheckpoint (currentPlayerMapPoint);
				if (ControllerHelper.worldController.world.GetWorldItemData (currentPlayerMapPoint) != null) {
					ControllerHelper.worldController.world.GetWorldItemData (currentPlayerMapPoint).isAnimationOn = true;
					ControllerHelper.worldController.ActivateSpriteAnimation (currentPlayerMapPoint);
				}
			}
		}
	}

	/// <summary>
	/// Splashes only when the water type under the player changes. Entering water or quicksand from
	/// a higher row number splashes at the tile's upper left edge using the new type; leaving to a
	/// higher row number splashes at the lower edge using the old type. The last type updates only
	/// on change, the last point on every call.
	/// </summary>
	private void CheckWaterSplash () {
		if (lastPlayerPositionBlockWaterType != currentPlayerPositionBlockWaterType) {
			Vector3 splashWorldPoint = ControllerHelper.worldController.ConvertMapPointToWorldPoint (currentPlayerMapPoint);
			if ((currentPlayerPositionBlockWaterType == World.BlockType.Water || currentPlayerPositionBlockWaterType == World.BlockType.QuickSand)) {
				if (lastPlayerWaterMapPoint.y > currentPlayerMapPoint.y) {
					splashWorldPoint.x -= ConfigData.tileSizeX * Statics.halfVal;
					splashWorldPoint.y += ConfigData.tileSizeY * Statics.halfVal - 0.01f;
					PlaySplashEffect (currentPlayerPositionBlockWaterType, splashWorldPoint);
					ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.EnterWater, currentPlayerPositionBlockWaterType, isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer (myTransform));
				}
			} else if (currentPlayerPositionBlockWaterType != World.BlockType.Water && currentPlayerPositionBlockWaterType != World.BlockType.QuickSand) {
				if ((lastPlayerWaterMapPoint.y < currentPlayerMapPoint.y)) {
					splashWorldPoint.x -= ConfigData.tileSizeX * Statics.halfVal;
					splashWorldPoint.y -= ConfigData.tileSizeY * Statics.halfVal + 0.01f;
					PlaySplashEffect (lastPlayerPositionBlockWaterType, splashWorldPoint);
					ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.ExitWater, lastPlayerPositionBlockWaterType, isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer (myTransform));
				}
			}
			lastPlayerPositionBlockWaterType = currentPlayerPositionBlockWaterType;
		}
		lastPlayerWaterMapPoint = currentPlayerMapPoint;
	}

	/// <summary>
	/// Runs when the tile or block type changes. Leaving a door tile stops its animation and
	/// entering one starts it, each skipped while another player stands on that door tile. The last
	/// door point updates every call.
	/// </summary>
	private void CheckDoors (PlayerData playerData) {
		if ((lastPlayerPositionDoorBlockType != currentPlayerPositionBlockType) || (lastPlayerDoorMapPoint.x != currentPlayerMapPoint.x) || (lastPlayerDoorMapPoint.y != currentPlayerMapPoint.y)) {
			if (ConfigData.IsAnyDoor (currentPlayerPositionBlockType)) {
				if (ConfigData.IsAnyDoor (lastPlayerPositionDoorBlockType)) {
					if (NetworkPlayers.IsAnyOtherPlayerInDoorPoint (lastPlayerDoorMapPoint, playerData) == false) {
						ControllerHelper.worldController.CheckDoorAnimationDeactivate (lastPlayerDoorMapPoint, isLocalPlayer, myPlayerData);
					}
				}
				if (NetworkPlayers.IsAnyOtherPlayerInDoorPoint (currentPlayerMapPoint, playerData) == false) {
					ControllerHelper.worldController.CheckDoorAnimationActivate (currentPlayerMapPoint, isLocalPlayer, myPlayerData);
				}
			} else {
				if (ConfigData.IsAnyDoor (lastPlayerPositionDoorBlockType)) {
					if (NetworkPlayers.IsAnyOtherPlayerInDoorPoint (lastPlayerDoorMapPoint, playerData) == false) {
						ControllerHelper.worldController.CheckDoorAnimationDeactivate (lastPlayerDoorMapPoint, isLocalPlayer, myPlayerData);
					}
				}
			}
			lastPlayerPositionDoorBlockType = currentPlayerPositionBlockType;
		}
		lastPlayerDoorMapPoint = currentPlayerMapPoint;
	}

	/// <summary>
	/// Zeroes the interaction cooldown whenever the torso is in any animation other than Idle.
	/// </summary>
	public void StartBlockInteractionCheck () {
		if (playerTorsoAnimator.GetCurrentAnimation () != AnimationNames.Idle) {
			cooldownCounterToActivateBlockInteraction = 0;
		}
	}

	/// <summary>
	/// Each call while stunned before landing adds one; once the count reaches
	/// resetStunnedFixedUpdateCount the flag clears.
	/// </summary>
	private void CheckShouldResetIsStunned () {
		if (isStunnedBeforeGrounded) {
			resetStunnedFixedUpdateCounter++;
			if (resetStunnedFixedUpdateCounter >= resetStunnedFixedUpdateCount) {
				isStunnedBeforeGrounded = false;
			}
		}
	}
}
