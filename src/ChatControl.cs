/*
 * Drives the chat drawer of the HUD: a main drawer holding the message log, plus an input field
 * and an expressions menu that slide out beneath it. It is paired with the inventory drawer. Setup
 * links the two, and position checks, drags and button presses push or hide the inventory drawer
 * so the two keep a gap, while an open trade overlay reserves room for both. The chat drawer's
 * lowest edge sets the fade of the inventory and action buttons and the camera's vertical offset.
 * Its position is saved to PlayerPrefs and restored only once the tutorial is completed.
 */
using static BaseMenuUI;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChatControl : UIDrawer {
	public ExpressionsUI expressionUI;
	
	private Image expressionsButton;
	private Image inputfieldButton;

	/// <summary>
	/// The two slide-out elements. GetMenuPositionOffsets sums the heights of whichever are
	/// visible, and that sum is subtracted from drawer positions to get the drawer's lowest edge.
	/// </summary>
	private UIDrawerLayoutElement<Vector3> inputField;
	private UIDrawerLayoutElement<Vector3> expressionMenu;

	/// <summary>
	/// Captured when MoveByFullScreen hides the menus, so the same menus are reopened when it shows
	/// them again.
	/// </summary>
	private bool savedInputFieldVisiblity;
	private bool savedExpressionMenuVisiblity;

	/// <summary>
	/// Copied from BaseMenuUI.globalScaleFactor in Setup, and used to turn local heights into
	/// screen pixels in the comparisons below.
	/// </summary>
	public static float chatScale { get; private set; }

	public bool isFading { get; private set; }

	private bool actionButtonsShown;

	private InventoryControl inventoryRef;

	/// <summary>
	/// Drawer position from before KeyboardOpened raised it, or null when no raise was needed.
	/// KeyboardClosed only tweens back when this has a value.
	/// </summary>
	private Vector2? savedChatDrawerKeyboardPosition;
	#region Setup
	/// <summary>
	/// The expressions mask is looked up under the input field's element, so inputField must be
	/// built before expressionMenu. Both elements start hidden. When either finishes tweening, both
	/// drawers recheck their positions.
	/// </summary>
	protected override void FindComponents() {
		drawerParent = new ChatDrawerMainElement(GetComponent<RectTransform>(), CheckElementPositions, ZestKitExtensions.ZKlocalPositionTo, Vector2.down, this);
		drawerParent.SetObjectsToToggle(drawerParent.GetBaseElement().transform.parent, "ChatBackgroundContainerX");
		
		inputField = new ChatDrawerMenuElement(FindComponent<RectTransform>(drawerParent.GetBaseElement(), "InputAnimationMask/TalkBGX"), ZestKitExtensions.ZKlocalPositionTo, Vector2.down, FindComponent<RectMask2D>(drawerParent.GetBaseElement(), "InputAnimationMask"));
		expressionMenu = new ChatDrawerMenuElement(expressionUI.GetComponent<RectTransform>(), ZestKitExtensions.ZKlocalPositionTo, Vector2.down, FindComponent<RectMask2D>(inputField.GetBaseElement(), "ExpressionsAnimationMask"));
		
		inputField.SetObjectsToToggle("ChannelButton", "ChatInputField");
		inputField.SetOwnComponentsToToggle(typeof(Image));
		inputField.Hide(true);

		expressionMenu.SetObjectsToToggle("ScrollView");
		expressionMenu.SetOwnComponentsToToggle(typeof(Image));
		expressionMenu.Hide(true);
		
		inputField.SetOnTweenCompleteCallback(CheckElementPositionsForBothDrawers);
		expressionMenu.SetOnTweenCompleteCallback(CheckElementPositionsForBothDrawers);
		
		expressionsButton = FindComponent<Image>(parentUi.transform, "-- Right Buttons --/ExpressionsButtonX");
		inputfieldButton = FindComponent<Image>(parentUi.transform, "-- Right Buttons --/ChatButtonX");
	}
	/// <summary>
	/// The draw button is parented under the expressions menu element.
	/// </summary>
	protected override Transform ProvideDrawButtonParent() {
		return expressionMenu.GetBaseElement().transform;
	}
	
	public override void SetupMenu() {
		base.SetupMenu();
	}

	/// <summary>
	/// Sizes every part to 75% of the screen width in scaled units. For example, a 1920 px screen
	/// at scale 2 gives 1920 / 2 * 0.75 = 720. The drawer and background container start at half
	/// the screen height. The hidden state is recorded after positioning, and LinkToInventory must
	/// run before AlignDrawButtonToInventory because the alignment needs inventoryRef.
	/// </summary>
	protected override void Setup() {
		chatScale = BaseMenuUI.globalScaleFactor;
		enlargedDrawButtonSize = new Vector2(1.75f, 1.1f);
		isFading = false;
		
		float width = UIDrawer.screenWidth / BaseMenuUI.globalScaleFactor * 0.75f;
		
		RectTransform rectTransform = drawerParent.GetBaseElement();
		rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, (UIDrawer.screenHeight / 2) / BaseMenuUI.globalScaleFactor, rectTransform.localPosition.z);
    
		int slotSizeInPixels = BaseMenuUI.GetSizeOfSlotInPixels((int)UIDrawer.screenWidth, (int)UIDrawer.screenHeight);
		GameObject itemSlotPrefab = ControllerHelper.rootUI.GetItemSlotPrefab(slotSizeInPixels);
		// The expressions row height follows the item slot prefab's button scale, so the menu
		// matches inventory slot sizes.
		float expressionButtonHeight = itemSlotPrefab.transform.FindChild("Button").localScale.y * ExpressionsUI.expressionsButtonHeight;

		RectTransform talkBG = FindComponent<RectTransform>(rectTransform, "InputAnimationMask/TalkBGX");
		talkBG.sizeDelta = new Vector2(width, talkBG.sizeDelta.y);

		RectTransform expressionMenuRectTransform = expressionMenu.GetBaseElement();
		expressionMenuRectTransform.sizeDelta = new Vector2(width, expressionButtonHeight * 1.36f / chatScale);

		RectTransform inputFieldMask = FindComponent<RectTransform>(rectTransform, "InputAnimationMask");
		// The outer mask must hold the talk background, the expressions menu and the draw button,
		// otherwise sliding content would be clipped.
		inputFieldMask.sizeDelta = new Vector2(width, talkBG.sizeDelta.y + expressionMenu.GetHeight() + drawButton.GetHeight());

		RectTransform expressionMask = FindComponent<RectTransform>(rectTransform, "InputAnimationMask/TalkBGX/ExpressionsAnimationMask");
		expressionMask.sizeDelta = new Vector2(width, expressionMenuRectTransform.sizeDelta.y + drawButton.GetHeight());
		
		RectTransform inputField = FindComponent<RectTransform>(talkBG, "ChatInputField");
		// The channel button's width is padded by 35%, and the input field takes the rest of the
		// row.
		float channelButtonWidth = GetWidthInPixels(FindComponent<RectTransform>(talkBG, "ChannelButton")) * 1.35f;
		inputField.sizeDelta = new Vector2(width - channelButtonWidth, inputField.sizeDelta.y);

		RectTransform placeHolderText = FindComponent<RectTransform>(inputField, "Placeholder");
		// The placeholder is 98% of the field width and is shifted left by half of the remaining
		// 2%. With a width of 720 and a padded channel button of 100, the field is 620, the
		// placeholder 607.6, and the shift 6.2.
		float tinyBit = ((width - channelButtonWidth) - (width - channelButtonWidth) * 0.98f) / 2;
		placeHolderText.sizeDelta = new Vector2((width - channelButtonWidth) * 0.98f, inputField.sizeDelta.y);
		placeHolderText.localPosition -= new Vector3(tinyBit, 0);

		RectTransform inputFieldText = FindComponent<RectTransform>(placeHolderText, "Text");
		inputFieldText.sizeDelta = placeHolderText.sizeDelta;

		RectTransform expressionScrollView = FindComponent<RectTransform>(expressionMenuRectTransform, "ScrollView");
		// The scroll view is scaled down by chatScale, so its width is divided by its new scale to
		// still fill the row, minus a 14-unit scaled margin. Its content is reset to unit scale.
		expressionScrollView.localScale /= chatScale;
		expressionScrollView.sizeDelta = new Vector2((width - 14 / BaseMenuUI.globalScaleFactor) / expressionScrollView.localScale.x, expressionScrollView.sizeDelta.y);

		RectTransform viewport = FindComponent<RectTransform>(expressionScrollView, "Viewport");
		viewport.sizeDelta = expressionScrollView.sizeDelta;

		RectTransform expressionScrollContent = FindComponent<RectTransform>(viewport, "ScrollContent");
		expressionScrollContent.localScale = Vector2.one;
		
		rectTransform = FindComponent<RectTransform>((UIDrawer.parentUi).transform, "-- Chat Drawer --/ChatBackgroundContainerX");
		rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, (UIDrawer.screenHeight / 2) / BaseMenuUI.globalScaleFactor, rectTransform.localPosition.z);

		RectTransform chatBackgroundRectTransform = FindComponent<RectTransform>(rectTransform, "ChatBGX");
		chatBackgroundRectTransform.sizeDelta = new Vector2(width, chatBackgroundRectTransform.sizeDelta.y);
		
		RectTransform chatContent = FindComponent<RectTransform>(chatBackgroundRectTransform, "ViewportX/ContentX");
		chatContent.sizeDelta = new Vector2(width * 0.8f, chatContent.sizeDelta.y);

		drawerParent.SetHiddenStateToCurrent();
		
		LinkToInventory();
		
		AlignDrawButtonToInventory();
	}

	/// <summary>
	/// Links only the first time an inventory control is found. Later calls do nothing.
	/// </summary>
	public void LinkToInventory() {
		InventoryControl inventoryControl = parentUi.GetInventoryControl();
		if(inventoryControl != null && inventoryRef == null) {
			inventoryRef = inventoryControl;
			inventoryControl.LinkToChat();
		}
	}
	
	/// <summary>
	/// Moves the draw button to the inventory draw button's x, keeping its own y and z, so the two
	/// buttons line up vertically.
	/// </summary>
	public void AlignDrawButtonToInventory() {
		if(inventoryRef != null && drawButton != null && inventoryRef.GetDrawButton() != null) {
			drawButton.GetBaseElement().position = new Vector3(inventoryRef.GetDrawButton().GetPos().x, drawButton.GetPos().y, drawButton.GetPos().z);
		}
	}
	
	/// <summary>
	/// Free is the current height, and Hidden sits one draw-button height above it. Quick is
	/// lowered by half of both menu heights. FadePoint is one draw-button height above the bottom
	/// of the screen. ZeroFadeLevel is the action button's top edge in local units, and
	/// ActionButtons shares that height.
	/// </summary>
	protected override void SetVisibilityStates() {
		float xValue = GetComponent<RectTransform>().localPosition.x;
		drawerStateLocalPos[(int)UIDrawerVisibilityState.Free] = new Vector3(xValue, drawerParent.GetLocalPos().y, 0);
		drawerStateLocalPos[(int)UIDrawerVisibilityState.Hidden] = drawerStateLocalPos[(int)UIDrawerVisibilityState.Free] + new Vector3(0, drawButton.GetHeight(), 0);
		drawerStateLocalPos[(int)UIDrawerVisibilityState.Quick] = new Vector3(xValue, drawerParent.GetLocalPos().y - (inputField.GetHeight() + expressionMenu.GetHeight()) / 2, 0);
		
		RectTransform actionButtonRT = parentUi.GetActionButtonTransform();
		drawerStateLocalPos[(int)UIDrawerVisibilityState.FadePoint] = new Vector3(xValue, -(UIDrawer.screenHeight / 2) / BaseMenuUI.globalScaleFactor + drawButton.GetHeight(), 0);
		drawerStateLocalPos[(int)UIDrawerVisibilityState.ZeroFadeLevel] = new Vector3(xValue, ((-UIDrawer.screenHeight / 2 + actionButtonRT.position.y) / BaseMenuUI.globalScaleFactor) + (BaseMenuUI.GetHeightInPixels(actionButtonRT) / 2), 0);
		drawerStateLocalPos[(int)UIDrawerVisibilityState.ActionButtons] = drawerStateLocalPos[(int)UIDrawerVisibilityState.ZeroFadeLevel];
	}
	#endregion

	/// <summary>
	/// Runs after either menu tween ends, so the inventory drawer also reacts to the new menu
	/// heights.
	/// </summary>
	private void CheckElementPositionsForBothDrawers() {
		CheckElementPositions();
		inventoryRef.CheckElementPositions();
	}

	/// <summary>
	/// Skipped while hidden by UI or while storage is open. When idle, it pushes the inventory down
	/// if a menu is open, and closes any menu whose top would pass the screen top. It hides the
	/// drawer when its text area is shorter than half a draw button, snaps to FadePoint as
	/// FullScreen when the lowest edge falls below ZeroFadeLevel, and otherwise drops FullScreen
	/// back to Free. Fades, the arrow and the camera offset are refreshed afterwards.
	/// </summary>
	public override void CheckElementPositions() {
		if(drawerHiddenByUI || inventoryRef.IsStorageOpen()) {
			return;
		}
		
		if(!isDragging && inputField != null && expressionMenu != null && drawerParent != null && !drawerParent.IsTweening()) {
			if(inputField.IsVisible() || expressionMenu.IsVisible()) {
				UpdateDrawerGap(true);
			}
			
			if(inputField.IsVisible()) {
				// For example, y 1000 plus height 60 at scale 2 gives 1120, which exceeds a 1080
				// screen, so the field closes. The drawer hides too unless the inventory is full
				// screen.
				if(Mathf.Floor(inputField.GetPos().y) + Mathf.Floor(inputField.GetHeight() * chatScale) > UIDrawer.screenHeight) {
					inputField.ToggleVisibility(true);
					inputfieldButton.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
					FindGameObject(inputfieldButton.rectTransform, "Icon").SetActive(true);
					if(inventoryRef.GetVisibilityState() != UIDrawerVisibilityState.FullScreen) {
						drawerParent.Hide(false);
						drawerVisibilityState = UIDrawerVisibilityState.Hidden;
					}
				}
			}
			
			if(expressionMenu.IsVisible()) {
				if(Mathf.Floor(expressionMenu.GetPos().y) + Mathf.Floor(expressionMenu.GetHeight() * chatScale) > UIDrawer.screenHeight) {
					expressionMenu.ToggleVisibility(true);
					expressionsButton.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
					FindGameObject(expressionsButton.rectTransform, "Icon").SetActive(true);
					if(inventoryRef.GetVisibilityState() != UIDrawerVisibilityState.FullScreen) {
						drawerParent.Hide(false);
						drawerVisibilityState = UIDrawerVisibilityState.Hidden;
					}
					// Returning here skips the hide, fade, arrow and camera steps for this pass.
					return;
				}
			}

			if(((ChatDrawerMainElement)drawerParent).GetTextContainerSize() < drawButton.GetHeight() / 2 * chatScale && drawerVisibilityState != UIDrawerVisibilityState.Hidden) {
				if(inventoryRef.GetVisibilityState() != UIDrawerVisibilityState.FullScreen && !((ChatDrawerMainElement)drawerParent).GetTextContainer().IsTweening()) {
					drawerParent.Hide(false);
					drawerVisibilityState = UIDrawerVisibilityState.Hidden;
				}
			} else if((drawerParent.GetLocalPos().y - GetMenuPositionOffsets()) < drawerStateLocalPos[(int)UIDrawerVisibilityState.ZeroFadeLevel].y) {
				float chatDrawerLocalPosY = Mathf.Round(drawerParent.GetLocalPos().y - GetMenuPositionOffsets());
				if(inputField.GetTweenState() != MenuTweenState.Tweening && expressionMenu.GetTweenState() != MenuTweenState.Tweening) {
					// Prevents restarting the tween when the drawer is already FullScreen and
					// already sits at FadePoint.
					if(drawerVisibilityState != UIDrawerVisibilityState.FullScreen || chatDrawerLocalPosY != Mathf.Round(drawerStateLocalPos[(int)UIDrawerVisibilityState.FadePoint].y)) {
						drawerParent.TweenTo(drawerStateLocalPos[(int)UIDrawerVisibilityState.FadePoint] + new Vector3(0, GetMenuPositionOffsets(), 0), true);
						drawerVisibilityState = UIDrawerVisibilityState.FullScreen;
						inventoryRef.FullHide();
					}
				}
			} else if(drawerVisibilityState == UIDrawerVisibilityState.FullScreen) {
				drawerVisibilityState = UIDrawerVisibilityState.Free;
			}
		}
		if(drawerVisibilityState != UIDrawerVisibilityState.FullScreen && inventoryRef.GetVisibilityState() == UIDrawerVisibilityState.Hidden) {
			inventoryRef.HideWithAnimationIfVisible();
		}

		SetButtonArrow(drawerVisibilityState == UIDrawerVisibilityState.FullScreen);

		DoTweenBasedOnInventoryDrawerPos();
		ControllerHelper.jalvovikCamera.SetCameraOffsetY(GetDrawerYLerpValue(), 2.3f, -2.3f);

		// Relies on the enum order: only states declared after Free resize the text container.
		if(drawerVisibilityState > UIDrawerVisibilityState.Free) {
			((ChatDrawerMainElement)drawerParent).ResizeTextContainerWindow();
		}
	}

	/// <summary>
	/// Besides the base hide, closes any open menu and restores its HUD button's plain sprite and
	/// icon.
	/// </summary>
	public override void FullHide() {
		base.FullHide();

		if(expressionMenu.IsVisible()) {
			expressionMenu.Hide(false);
			expressionsButton.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
			FindGameObject(expressionsButton.rectTransform, "Icon").SetActive(true);
		}
		
		if(inputField.IsVisible()) {
			inputField.Hide(false);
			inputfieldButton.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
			FindGameObject(inputfieldButton.rectTransform, "Icon").SetActive(true);
		}
	}

	#region PositionState
	/// <summary>
	/// While hidden by UI the drawer is not at its real place, so the saved local position is
	/// stored instead. The value is truncated to an int.
	/// </summary>
	public void SavePosition() {
		if(drawerHiddenByUI) {
			ConfigData.chatDrawerPosition = (int)drawerStateSavedLocalPos.y;
		} else {
			ConfigData.chatDrawerPosition = (int)drawerParent.GetLocalPos().y;
		}
		PlayerPrefs.SetInt(ConfigData.chatPosSettingSaveKey, ConfigData.chatDrawerPosition);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Acts only after the tutorial is completed. A stored -1, a value above Free, or a value equal
	/// to Free hides the drawer. A value below ActionButtons is raised to Quick. Anything else
	/// tweens to the stored height.
	/// </summary>
	public void MoveToSavedPosition() {
		if(StaticPlayer.playerData.tutorialState == PlayerData.TutorialState.TutorialCompleted) {
			if(ConfigData.chatDrawerPosition == -1 || ConfigData.chatDrawerPosition > drawerStateLocalPos[(int)UIDrawerVisibilityState.Free].y) {
				// hide it, we are pretty high up
				HideWithAnimationIfVisible(true);
			} else {
				if(ConfigData.chatDrawerPosition < drawerStateLocalPos[(int)UIDrawerVisibilityState.Free].y && !Mathf.Approximately(ConfigData.chatDrawerPosition, drawerStateLocalPos[(int)UIDrawerVisibilityState.Free].y)) {
					drawerVisibilityState = UIDrawerVisibilityState.Free;
					if(ConfigData.chatDrawerPosition < drawerStateLocalPos[(int)UIDrawerVisibilityState.ActionButtons].y) {
						drawerVisibilityState = UIDrawerVisibilityState.Quick;
						ConfigData.chatDrawerPosition = (int)drawerStateLocalPos[(int)UIDrawerVisibilityState.Quick].y;
					}
				} else {
					HideWithAnimationIfVisible(true);
					return;
				}
				float xValue = GetComponent<RectTransform>().localPosition.x;

				SetButtonArrow();
				drawerParent.TweenTo(new Vector3(xValue, ConfigData.chatDrawerPosition, 0), false, true);
			}
		}
	}
	#endregion

	/// <summary>
	/// If the drawer sits below the input field's height, it is raised to that height and its old
	/// position is remembered.
	/// </summary>
	internal void KeyboardOpened() {
		float heightOfMenu = inputField.GetHeight();
		if(drawerParent.GetLocalPos().y < heightOfMenu) {
			savedChatDrawerKeyboardPosition = drawerParent.GetLocalPos();
			drawerParent.TweenTo(new Vector3(drawerParent.GetLocalPos().x, heightOfMenu), false, false);
		} else {
			savedChatDrawerKeyboardPosition = null;
		}
	}

	/// <summary>
	/// Enter also closes the input field. The tween back is skipped when no ZestKit instance
	/// exists.
	/// </summary>
	internal void KeyboardClosed(bool enterPressed) {
		if(enterPressed) {
			inputField.Hide(false);
			inputfieldButton.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
			FindGameObject(inputfieldButton.rectTransform, "Icon").SetActive(true);
		}
		
		if(ZestKit.instance != null) {
			if(savedChatDrawerKeyboardPosition.HasValue) {
				drawerParent.TweenTo(savedChatDrawerKeyboardPosition.Value, false, false);
				savedChatDrawerKeyboardPosition = null;
			}
		}
	}
	
	#region Visibility
	/// <summary>
	/// Hiding remembers which menus were open, unless the drawer is hidden by UI. Showing reopens
	/// those menus with their active sprites. The base move runs in between, and fades are
	/// reapplied after showing.
	/// </summary>
	public override void MoveByFullScreen(bool show) {
		if(show) {
			if(savedInputFieldVisiblity) {
				inputField.Show();
				inputfieldButton.sprite = ControllerHelper.uiSpriteStorage.chatSmallHudButton;
				FindGameObject(inputfieldButton.rectTransform, "Icon").SetActive(false);
			}
			
			if(savedExpressionMenuVisiblity) {
				expressionMenu.Show();
				expressionsButton.sprite = ControllerHelper.uiSpriteStorage.expressionsSmallHudButton;
				FindGameObject(expressionsButton.rectTransform, "Icon").SetActive(false);
			}
		} else if(!drawerHiddenByUI) {
			savedInputFieldVisiblity = inputField.IsVisible();
			savedExpressionMenuVisiblity = expressionMenu.IsVisible();
			inputField.Hide(false);
			inputfieldButton.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
			FindGameObject(inputfieldButton.rectTransform, "Icon").SetActive(true);
			expressionMenu.Hide(false);
			expressionsButton.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
			FindGameObject(expressionsButton.rectTransform, "Icon").SetActive(true);
		}

		base.MoveByFullScreen(show);

		if(show) {
			DoTweenBasedOnInventoryDrawerPos();
		}
	}
	
	/// <summary>
	/// Unless the inventory is hidden, this keeps its top below the chat's lowest edge minus
	/// drawerGap, both scaled. It does so only when no trade overlay is open, or when the inventory
	/// is above its state-2 position. For example, chat at 800, menus 100, gap 20, scale 1 caps the
	/// inventory at 680 and sets it Free. The camera offset is always updated.
	/// </summary>
	private void UpdateDrawerGap(bool movingDown = true) {
		if(inventoryRef.GetVisibilityState() != UIDrawerVisibilityState.Hidden) {
			float gapMultiplier = GetMenuPositionOffsets() * chatScale;
			if(!inventoryRef.IsTradeOverlayOpen() || !(inventoryRef.GetDrawerParent().GetLocalPos().y <= inventoryRef.GetUIDrawerStateLocalPosition(2).y)) {
				if(movingDown) {
					if(inventoryRef.GetDrawerParent().GetPos().y > (drawerParent.GetPos().y - gapMultiplier) - drawerGap * chatScale) {
						inventoryRef.GetDrawerParent().GetBaseElement().position = new Vector3(inventoryRef.GetDrawerParent().GetPos().x, (drawerParent.GetPos().y - gapMultiplier) - drawerGap * chatScale);
						inventoryRef.SetDrawerVisibilityState(UIDrawerVisibilityState.Free);
						inventoryRef.DoTweenBasedOnInventoryDrawerPos();
					}
				}
				allowGapUpdate = true;
			} else {
				allowGapUpdate = false;
			}
		}
		ControllerHelper.jalvovikCamera.SetCameraOffsetY(GetDrawerYLerpValue(), 2.3f, -2.3f);
		if(inventoryRef != null) {
			inventoryRef.UpdateCameraOffsetAfterZoom();
		}
	}

	private bool allowGapUpdate = true;
	public void AllowGapUpdate() {
		allowGapUpdate = true;
	}
	public bool IsGapUpdateAllowed() {
		return allowGapUpdate;
	}

	/// <summary>
	/// Returns 0 when both menus are closed.
	/// </summary>
	public float GetMenuPositionOffsets() {
		float offset = 0;
		if(expressionMenu.IsVisible()) {
			offset += expressionMenu.GetHeight();
		}
		if(inputField.IsVisible()) {
			offset += inputField.GetHeight();
		}
		return offset;
	}

	/// <summary>
	/// Does nothing when already Hidden. Otherwise it hides the drawer and both menus and resets
	/// both HUD buttons.
	/// </summary>
	public override void HideWithAnimationIfVisible(bool instant = false) {
		if(drawerVisibilityState != UIDrawerVisibilityState.Hidden) {
			drawerParent.Hide(false);
			inputField.Hide(false);
			inputfieldButton.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
			FindGameObject(inputfieldButton.rectTransform, "Icon").SetActive(true);
			expressionMenu.Hide(false);
			expressionsButton.sprite = ControllerHelper.uiSpriteStorage.smallHudButton;
			FindGameObject(expressionsButton.rectTransform, "Icon").SetActive(true);
			drawerVisibilityState = UIDrawerVisibilityState.Hidden;
		}
	}
	#endregion

	#region Button pressing
	/// <summary>
	/// With a trade overlay open, an inventory at or above its state-4 position is tweened back
	/// there and marked FadePoint.
	/// </summary>
	public override void DrawerButtonClicked() {
		base.DrawerButtonClicked();
		if (!ShouldWeHandleButtonPress()) {
			return;
		}
		if(inventoryRef.IsTradeOverlayOpen()) {
			int currentPos = Mathf.RoundToInt(inventoryRef.GetDrawerParent().GetLocalPos().y);
			if(currentPos >= Mathf.RoundToInt(inventoryRef.GetUIDrawerStateLocalPosition(4).y)) {
				inventoryRef.GetDrawerParent().TweenTo(inventoryRef.GetUIDrawerStateLocalPosition(4), true); // tween inv back down
				inventoryRef.SetDrawerVisibilityState(UIDrawerVisibilityState.FadePoint);
			}
		}
	}
	
	/// <summary>
	/// When presses are not being handled, returns the current visibility unchanged. Otherwise it
	/// toggles the field, makes room for trade, and focuses the text field once it is open.
	/// </summary>
	public bool OnChatInputFieldButtonClicked(ChatUI chatUI) {
		if(!parentUi.GetShouldWeHandleButtonPress()) {
			return inputField.IsVisible();
		}
		bool inputFieldVisible = inputField.ToggleVisibility();
		MakeRoomForTradeOnElementOpen(inputField);
		if(inputFieldVisible) {
			chatUI.TextFieldClicked();
		}
		return inputFieldVisible;
	}

	public bool OnExpressionsMenuButtonClicked() {
		if(!parentUi.GetShouldWeHandleButtonPress()) {
			return expressionMenu.IsVisible();
		}
		bool expressionMenuVisible = expressionMenu.ToggleVisibility();
		MakeRoomForTradeOnElementOpen(expressionMenu);
		return expressionMenuVisible;
	}
	
	/// <summary>
	/// The minimum chat height during trade is the inventory's state-2 depth plus two draw buttons
	/// plus both drawers' open menus, scaled. For example, 300 + 100 + 60 + 40 = 500 at scale 1.
	/// </summary>
	private void MakeRoomForTradeOnElementOpen(UIDrawerLayoutElement<Vector3> elementToToggle) {
		if(inventoryRef.IsTradeOverlayOpen() && elementToToggle.IsVisible()) {
			float heightOfMenu = (-inventoryRef.GetUIDrawerStateLocalPosition(2).y + drawButton.GetHeight() * 2 + GetMenuPositionOffsets() + inventoryRef.GetMenuPositionOffsets()) * chatScale;
			if(drawerParent.GetPos().y < heightOfMenu) {
				((ChatDrawerMainElement)drawerParent).Move(new Vector3(drawerParent.GetPos().x, heightOfMenu, 0));
			}
		}
	}
	#endregion
	
	#region Drag
	/// <summary>
	/// The target y is the pointer height minus the grab offset. During trade, the floor matches
	/// MakeRoomForTradeOnElementOpen, and reaching it sends the inventory to Quick and stops gap
	/// updates. Otherwise the floor is the draw button plus the open menus.
	/// </summary>
	public void OnChatDrag(BaseEventData eventData) {
		PointerEventData pointer = eventData as PointerEventData;
		Vector3 newVector = new Vector3(drawerParent.GetPos().x, pointer.position.y - dragStartYPos);
		bool movingDown = newVector.y < drawerParent.GetPos().y;
		allowGapUpdate = true;
		if(inventoryRef.IsTradeOverlayOpen()) {
			float heightOfMenu = (-inventoryRef.GetUIDrawerStateLocalPosition(2).y + drawButton.GetHeight() * 2 + GetMenuPositionOffsets() + inventoryRef.GetMenuPositionOffsets()) * chatScale;
			if(newVector.y < heightOfMenu) {
				allowGapUpdate = false;
				newVector.y = heightOfMenu;
				inventoryRef.GetDrawerParent().TweenTo(inventoryRef.GetUIDrawerStateLocalPosition(2), false, true); // tween inv down
				inventoryRef.SetDrawerVisibilityState(UIDrawerVisibilityState.Quick);
			}
		} else if(newVector.y < (drawButton.GetHeight() + GetMenuPositionOffsets()) * chatScale) {
			newVector.y = (GetMenuPositionOffsets() + drawButton.GetHeight()) * chatScale;
		}
		((ChatDrawerMainElement)drawerParent).Move(newVector);
		DoTweenBasedOnInventoryDrawerPos();
		UpdateDrawerGap(movingDown);
	}

	/// <summary>
	/// The inventory drawer rechecks its position after every chat drag ends.
	/// </summary>
	public override void OnDrawerEndDrag(BaseEventData eventData) {
		base.OnDrawerEndDrag(eventData);
		inventoryRef.CheckElementPositions();
	}
	#endregion

	#region HUD interaction
	/// <summary>
	/// Uses the drawer's lowest edge. Below ActionButtons, the action buttons fade out and
	/// fadeAmount runs linearly from 0 at ZeroFadeLevel to 1 at FadePoint. With -400 and -500, an
	/// edge at -450 gives 0.5. While the inventory is fading, the alpha is left to it.
	/// </summary>
	public void DoTweenBasedOnInventoryDrawerPos() {
		float fadeAmount = 0;
		if((drawerParent.GetLocalPos().y - GetMenuPositionOffsets()) < drawerStateLocalPos[(int)UIDrawerVisibilityState.ActionButtons].y) {
			FadeOrShowActionButtons(false);
			fadeAmount = ((drawerParent.GetLocalPos().y - GetMenuPositionOffsets()) - drawerStateLocalPos[(int)UIDrawerVisibilityState.ZeroFadeLevel].y) / (drawerStateLocalPos[(int)UIDrawerVisibilityState.FadePoint].y - drawerStateLocalPos[(int)UIDrawerVisibilityState.ZeroFadeLevel].y);
		} else if((drawerParent.GetLocalPos().y - GetMenuPositionOffsets()) <= drawerStateLocalPos[(int)UIDrawerVisibilityState.FadePoint].y) {
			fadeAmount = 1;
		} else {
			FadeOrShowActionButtons(true);
		}

		if(!inventoryRef.isFading) {
			isFading = fadeAmount > 0;
			parentUi.SetFullInventoryAlpha(fadeAmount);
		}
	}

	/// <summary>
	/// Starts a tween only when the requested state changes, not on every call.
	/// </summary>
	private void FadeOrShowActionButtons(bool show) {
		if(actionButtonsShown != show) {
			actionButtonsShown = show;
			parentUi.SetFadeLevelForActionButtonsTween(show ? 1 : 0, show);
		}
	}
	
	/// <summary>
	/// The inventory height is clamped between its state-2 and state-5 positions and shifted by
	/// this drawer's state-1 to state-2 span. The chat's lowest edge is clamped and shifted the
	/// other way. Their sum is normalized by lerpMaxVal, and the result feeds the camera offset
	/// between 2.3 and -2.3.
	/// </summary>
	protected override float GetDrawerYLerpValue() {
		float invPos = inventoryRef.GetDrawerParent().GetLocalPos().y;
		invPos = Mathf.Max(invPos, inventoryRef.GetUIDrawerStateLocalPosition(2).y);
		invPos += Mathf.Abs(GetUIDrawerStateLocalPosition(1).y) - Mathf.Abs(GetUIDrawerStateLocalPosition(2).y);
		invPos =  Mathf.Min(invPos, inventoryRef.GetUIDrawerStateLocalPosition(5).y);

		float drawerPos = drawerParent.GetLocalPos().y - GetMenuPositionOffsets();
		drawerPos = Mathf.Min(drawerPos, GetUIDrawerStateLocalPosition(2).y);
		drawerPos -= Mathf.Abs(inventoryRef.GetUIDrawerStateLocalPosition(1).y) - Mathf.Abs(inventoryRef.GetUIDrawerStateLocalPosition(2).y);
		drawerPos = Mathf.Max(drawerPos, GetUIDrawerStateLocalPosition(5).y);

		float lerpMaxVal = Mathf.Abs(inventoryRef.GetUIDrawerStateLocalPosition(2).y) + GetUIDrawerStateLocalPosition(2).y;
		return (drawerPos + invPos + lerpMaxVal) / 2 / lerpMaxVal;
	}
	#endregion
}
