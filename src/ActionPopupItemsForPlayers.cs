/*
 * Builds the button labels and callbacks for player popups and shows them in a popup menu of up to
 * eight buttons. Callers set the static player fields, fetch a matching text array and action
 * array from ActionPopupItemsForPlayers, and pass both to ActionPopupUI.SetActionPopupUI. When the
 * menu is shown, DoVisualRefresh reads those statics to label, enable and place the buttons, the
 * background and the pointer peak. A click runs the action at the same index, then the optional
 * close callback, then toggles the menu off and clears the stored texts and actions. A left click
 * outside the active background closes the popup the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Prime31.ZestKit;


public static class ActionPopupItemsForPlayers
{
	/// <summary>
	/// Target player of the popup. The lambdas below read this and the other static fields when
	/// they run, not when the arrays are built, so the fields must be set before any action runs.
	/// </summary>
	public static string playerID = string.Empty;
	public static string playerName = string.Empty;
	public static string playerOwnId = string.Empty;
	/// <summary>
	/// Position sent with the summon request by the world-owner actions.
	/// </summary>
	public static float playersPosX = 0;
	public static float playersPosY = 0;


	// -- -- -- -- -- -- -- -- -- -- -- -- VALUES FOR POPUP TYPES -- -- -- -- -- -- -- -- -- -- -- -- //

	private static string[] normalPlayersWithAddFriendTexts = { TextManager.GetText("Player Info"), TextManager.GetText("Add Friend"), TextManager.GetText("Trade") };
	/// <summary>
	/// Parallel to normalPlayersWithAddFriendTexts: entry i runs when the button labelled with text
	/// i is clicked, so both arrays must keep the same length and order. The labels above are
	/// fetched through TextManager once, when the class is first initialized.
	/// </summary>
	private static Action[] normalPlayersWithAddFriendActions = {
		() => { PlayerInfoLiteUI.SetPlayerInfoLiteUIValues(playerName, playerID, (int)PlayerAuthorityLevel.Normal); ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerInfoLiteUI)); },
		() => { FriendsUI.AddFriend(playerID); },
		() => { TradeUIUtility.RequestTrade(playerID); } };


	/// <summary>
	/// Variant for a target who is already a friend: the Add Friend entry is left out of both this
	/// array and its action twin.
	/// </summary>
	private static string[] normalPlayersWithRemoveFriendTexts = { TextManager.GetText("Player Info"), TextManager.GetText("Trade") };
	private static Action[] normalPlayersWithRemoveFriendActions = {
		() => { PlayerInfoLiteUI.SetPlayerInfoLiteUIValues(playerName, playerID, (int)PlayerAuthorityLevel.Normal); ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerInfoLiteUI)); },
		() => { TradeUIUtility.RequestTrade(playerID); }
	};


	/// <summary>
	/// World-owner variants add Kick, Ban and Summon after the normal entries. Summon sends
	/// playersPosX and playersPosY as they are at click time.
	/// </summary>
	private static string[] worldOwnersWithAddFriendTexts = { TextManager.GetText("Player Info"), TextManager.GetText("Add Friend"), TextManager.GetText("Trade"), TextManager.GetText("Kick"), TextManager.GetText("Ban"), TextManager.GetText("Summon") };
	private static Action[] worldOwnersWithAddFriendActions = {
		() => { PlayerInfoLiteUI.SetPlayerInfoLiteUIValues(playerName, playerID, (int)PlayerAuthorityLevel.Normal); ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerInfoLiteUI)); },
		() => { FriendsUI.AddFriend(playerID); },
		() => { TradeUIUtility.RequestTrade(playerID); },
		() => { OutgoingMessages.KickPlayer(playerID); },
		() => { OutgoingMessages.BanAndKickPlayer(playerID); },
		() => { OutgoingMessages.SummonPlayerToLocation(playerID, playersPosX, playersPosY); } };


	private static string[] worldOwnersWithRemoveFriendTexts = { TextManager.GetText("Player Info"), TextManager.GetText("Trade"), TextManager.GetText("Kick"), TextManager.GetText("Ban"), TextManager.GetText("Summon") };
	private static Action[] worldOwnersWithRemoveFriendActions = {
		() => { PlayerInfoLiteUI.SetPlayerInfoLiteUIValues(playerName, playerID, (int)PlayerAuthorityLevel.Normal); ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerInfoLiteUI)); },
		() => { TradeUIUtility.RequestTrade(playerID); },
		() => { OutgoingMessages.KickPlayer(playerID); },
		() => { OutgoingMessages.BanAndKickPlayer(playerID); },
		() => { OutgoingMessages.SummonPlayerToLocation(playerID, playersPosX, playersPosY); } };


	// -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- //


	public static string[] GetStringsForWrenchActionPopup(PlayerAuthorityLevel clientsAuthorityLevel, bool isFriend)
	{
		string[] stringsForAction = null;

		// Picks one of the four shared static arrays. GetActionsForWrenchActionPopup branches the
		// same way, so the two results line up index by index. The static array itself is
		// returned, not a copy.
		if (clientsAuthorityLevel == PlayerAuthorityLevel.Normal)
		{
			if (isFriend == false)
			{
				stringsForAction = normalPlayersWithAddFriendTexts;
			}
			else
			{
				stringsForAction = normalPlayersWithRemoveFriendTexts;
			}
		}
		else if (clientsAuthorityLevel == PlayerAuthorityLevel.WorldOwner) 
		{
			if (isFriend == false)
			{
				stringsForAction = worldOwnersWithAddFriendTexts;
			}
			else
			{
				stringsForAction = worldOwnersWithRemoveFriendTexts;
			}
		}
		else
		{
            // Any other authority level gets placeholder labels.
            stringsForAction = new string[] { " error", " error", "error" };
		}

		return stringsForAction;
	}


	public static Action[] GetActionsForWrenchActionPopup(PlayerAuthorityLevel clientsAuthorityLevel, bool isFriend)
	{
		Action[] actionsForAction = null;

		if (clientsAuthorityLevel == PlayerAuthorityLevel.Normal)
		{
			if (isFriend == false)
			{
				actionsForAction = normalPlayersWithAddFriendActions;
			}
			else
			{
				actionsForAction = normalPlayersWithRemoveFriendActions;
			}
		}
		else if (clientsAuthorityLevel == PlayerAuthorityLevel.WorldOwner)
		{
			if (isFriend == false)
			{
				actionsForAction = worldOwnersWithAddFriendActions;
			}
			else
			{
				actionsForAction = worldOwnersWithRemoveFriendActions;
			}
		}
		else
		{
			// Any other authority level gets a single action that does nothing.
			actionsForAction = new Action[] { () => { } };
		}

		return actionsForAction;
	}


	public static string[] GetStringsForPlayerListActionPopup(PlayerAuthorityLevel clientsAuthorityLevel, bool isFriend)
	{
		string[] stringsForAction = null;


		// Friend state is looked up for the current playerID here, so playerID must be set first.
		// GetActionsForPlayerListActionPopup does the same lookup, and both must run with the same
		// playerID for each label and its action to agree.
		string addOrRemoveFriendText = FriendsUI.IsFriend(playerID) ? TextManager.GetText("Remove Friend") : TextManager.GetText("Add Friend");
		// The mute label comes from ChatUI's current mute state for this player. The matching
		// callback is fetched in GetActionsForPlayerListActionPopup.
		string muteOrUnmuteText = ChatUI.GetMuteTextBasedOnState(playerID);
		
        if (clientsAuthorityLevel == PlayerAuthorityLevel.Normal)
		{
            // This order sets the button order: Player Info, friend toggle, Trade, mute, Report.
            // The world-owner list inserts Kick, Ban and Summon after Trade.
            stringsForAction = new string[] {TextManager.GetText("Player Info"), addOrRemoveFriendText, TextManager.GetText("Trade"), muteOrUnmuteText, TextManager.GetText("Report")};
        }
		else if (clientsAuthorityLevel == PlayerAuthorityLevel.WorldOwner)
		{
            stringsForAction = new string[] {TextManager.GetText("Player Info"), addOrRemoveFriendText, TextManager.GetText("Trade"), TextManager.GetText("Kick"), TextManager.GetText("Ban"), TextManager.GetText("Summon"), muteOrUnmuteText, TextManager.GetText("Report")};
        }
		else
		{
			stringsForAction = new string[] { " error", " error", "error" };
		}

		return stringsForAction;
	}

	public static Action[] GetActionsForPlayerListActionPopup(PlayerAuthorityLevel clientsAuthorityLevel, bool isFriend)
	{
		Action[] actionsForAction = null;
		
        Action addOrRemoveFriendAction = null;
		// The friend action is chosen once, when the array is built, so it reflects friend state
		// at that moment and not at click time.
		if (FriendsUI.IsFriend(playerID))
		{
			addOrRemoveFriendAction = () => { FriendsUI.RemoveFriend(playerID); }; 
		}
		else
		{
			addOrRemoveFriendAction = () => { FriendsUI.AddFriend(playerID); };
		}

		Action muteOrUnmuteAction = ChatUI.GetMuteActionBasedOnState(playerID);


		if (clientsAuthorityLevel == PlayerAuthorityLevel.Normal)
		{
			// Trade first calls OnOrOffMenu for PlayerListsUI and then sends the request. The
			// wrench variant makes no menu call.
			actionsForAction = new Action[] {
				() => { PlayerInfoLiteUI.SetPlayerInfoLiteUIValues(playerName, playerID, 1); ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerInfoLiteUI)); },
				addOrRemoveFriendAction,
				() => { ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerListsUI)); TradeUIUtility.RequestTrade(playerID); },
				muteOrUnmuteAction,
				() => { ChatUI.Report(playerID, playerName); } };
		}
		else if (clientsAuthorityLevel == PlayerAuthorityLevel.WorldOwner)
		{
			// Same layout as the normal list, with Kick, Ban and Summon at indices 3 to 5 to match
			// the labels built for world owners.
			actionsForAction = new Action[] {
				() => { PlayerInfoLiteUI.SetPlayerInfoLiteUIValues(playerName, playerID, 1); ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerInfoLiteUI)); },
				addOrRemoveFriendAction,
				() => { ControllerHelper.rootUI.OnOrOffMenu(typeof(PlayerListsUI)); TradeUIUtility.RequestTrade(playerID); },
				() => { OutgoingMessages.KickPlayer(playerID); },
				() => { OutgoingMessages.BanAndKickPlayer(playerID); },
				() => { OutgoingMessages.SummonPlayerToLocation(playerID, playersPosX, playersPosY); },
				muteOrUnmuteAction,
				() => { ChatUI.Report(playerID, playerName); } };
		}
		else
		{
			actionsForAction = new Action[] { () => { } };
		}


		return actionsForAction;
	}
}


public partial class ActionPopupUI : BaseMenuUI
{
	public enum ButtonType
	{
		Positive,
		Negative
	}

	public Sprite normalTypeSprite;
	public Sprite negativeTypeSprite;
	public Material defaultTextMaterial;
	public Material inactiveTextMaterial;


	private TMPro.TextMeshProUGUI topicText;
	private RectTransform window;
	/// <summary>
	/// Button1 to Button8 are held at indices 0 to 7. Index i pairs with buttonTexts[i],
	/// actionTexts[i] and actionsForButtons[i].
	/// </summary>
	private Button[] buttons;
	private TMPro.TextMeshProUGUI[] buttonTexts;
	/// <summary>
	/// Pointer arrows at indices 0 to 3 for Left, Top, Right and Bottom, as SelectRightPeak maps
	/// them.
	/// </summary>
	private GameObject[] peaks;
	/// <summary>
	/// bgs[k] is the background sized for k+2 buttons.
	/// </summary>
	private GameObject[] bgs;


	private Prime31.ZestKit.ITween<Vector3> actionPopupUITween;
	/// <summary>
	/// Popup content handed over by SetActionPopupUI before the menu is shown. actionTexts and
	/// actionsForButtons are parallel, and both are nulled after each button press or misclick.
	/// </summary>
	private static string topic = string.Empty;
	private static string[] actionTexts = null;
	private static Action[] actionsForButtons = null;
	private static Action actionOnClose = null;

	private static int screenWidth = 0;
	private static int screenHeight = 0;

	private static PeakPosition currentPeakPosition = PeakPosition.Left;
	/// <summary>
	/// Screen point the peak tip should touch. MovePopupToStartFromPeak overwrites it with the
	/// local position it computes.
	/// </summary>
	private static Vector2 wantedScreenPos = Vector2.zero;


	/// <summary>
	/// Optional sprite kind for each button. Buttons past the end of this array, or all buttons
	/// when it is null, fall back to the orange sprite.
	/// </summary>
	private static UISpriteStorage.ButtonSprites[] actionType = null;
	private const int minButtonCount = 3;


	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	/// <summary>
	/// Vertical step the bottom peak moves for each button beyond three. It is computed in
	/// FindOwnComponents.
	/// </summary>
	private static float bgYOffset;
	private static float defaultBottomPeakY;
	private static float scaleFactor = 1f;
	private static bool isHidden = true;


	protected override void FindOwnComponents()
	{
		topicText = FindComponent<TMPro.TextMeshProUGUI>("Topic");
		buttons = new Button[8];
		buttonTexts = new TMPro.TextMeshProUGUI[8];

		for (int i = 1; i < 9; i++)
		{
			buttons[i - 1] = FindComponent<Button>("Button" + i);
			buttonTexts[i - 1] = FindComponent<TMPro.TextMeshProUGUI>("Text" + i);
		}


		// One slot fewer than PeakPosition has names. SelectRightPeak treats None as having no
		// peak object.
		peaks = new GameObject[Enum.GetNames(typeof(PeakPosition)).Length - 1];
		for (int i = 1; i < peaks.Length + 1; i++)
		{
			peaks[i-1] = FindGameObject("Peak" + i);
		}


		bgs = new GameObject[7];
		bgs[0] = FindGameObject("BGfor2");
		bgs[1] = FindGameObject("BGfor3");
		bgs[2] = FindGameObject("BGfor4");
		bgs[3] = FindGameObject("BGfor5");
		bgs[4] = FindGameObject("BGfor6");
		bgs[5] = FindGameObject("BGfor7");
		bgs[6] = FindGameObject("BGfor8");


		// Captured once, so ShowAndHideNeededBG offsets from the prefab's bottom-peak height and
		// not from the position it last moved the peak to.
		defaultBottomPeakY = peaks[3].transform.localPosition.y;
		// Distance between the 3-button and 2-button backgrounds, minus three quarters of the
		// bottom peak's height. Example: BGfor2 at y 0, BGfor3 at y -40 and a 20-high peak give
		// -40 - 0 - 15 = -55 per extra button.
		bgYOffset = bgs[1].transform.localPosition.y - bgs[0].transform.localPosition.y - peaks[3].GetComponent<RectTransform>().rect.height * 0.75f;
	}

	protected override void SetupMenu(int width, int height)
	{
		screenWidth = width;
		screenHeight = height;
		// Visible scale follows the global factor. MovePopupToStartFromPeak scales peak offsets by
		// the same value so the peak tip stays on target.
		scaleFactor = BaseMenuUI.globalScaleFactor;
		visibleScale = new Vector3(scaleFactor, scaleFactor, 1);
		isHidden = true;
	}


	public override void DoVisualRefresh()
	{
		isHidden = false;
		// Starts from the hidden scale so DoShowAnimation can tween it up. actionTexts must have
		// been set through SetActionPopupUI and hold at most eight entries, one per button.
		transform.localScale = hiddenScale;
		topicText.text = topic;
		ShowAndHideNeededButtons(actionTexts.Length);

		// Add texts. Change sprites and materials depending on if actions are not null
		for (int i = 0; i < actionTexts.Length; i++)
		{
			buttonTexts[i].text = actionTexts[i];
		}

		// The background goes first because it sets window and moves the bottom peak, and
		// MovePopupToStartFromPeak reads that peak's position in the Bottom case.
		ShowAndHideNeededBG(actionTexts.Length);
        SelectRightPeak(currentPeakPosition);
        MovePopupToStartFromPeak(currentPeakPosition, wantedScreenPos);


		for (int i = 0; i < actionTexts.Length; i++)
		{
			// actionsForButtons needs at least as many entries as actionTexts. A null entry shows
			// a disabled button with the inactive sprite and text material, so a label can appear
			// without an action.
			if (actionsForButtons[i] != null)
			{
				buttons[i].interactable = true;
				buttonTexts[i].fontMaterial = defaultTextMaterial;
				if (actionType != null && i < actionType.Length)
				{
					buttons[i].GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(actionType[i]);
				}
				else
				{
					buttons[i].GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.OrangeButtonFloat);
				}
			}
			else
			{
				buttons[i].interactable = false;
				buttons[i].GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButtonFloat);
				buttonTexts[i].fontMaterial = inactiveTextMaterial;
			}
		}
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		// Waits one frame before scaling down. The completion handler reaches this menu through
		// the tween context set in ActionPopupUIAnimation.
		yield return null;

		Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween = (tween) =>
		{
			ActionPopupUI thisMenu = (ActionPopupUI)tween.context;
			thisMenu.HideCompleted();
		};

		ActionPopupUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);

	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;

		Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween = (tween) =>
		{
			ActionPopupUI thisMenu = (ActionPopupUI)tween.context;
			thisMenu.ShowCompleted();
		};

		ActionPopupUIAnimation(visibleScale, MenuTweenState.Visible, false, doAfterTween);
	}


	public override bool DoesMenuNeedBlackVeil()
	{
		return false;
	}

	public override void SetPlayerMenuStatusIcon(bool iconOn)
	{

	}


	/// <summary>
	/// When forced, the scale and newState are set at once and doAfterTween is never called.
	/// Otherwise the state stays Tweening until the handler sets the final state after
	/// tweenTimeForElements.
	/// </summary>
	private void ActionPopupUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (actionPopupUITween != null)
			{
				actionPopupUITween.stop(true);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;

			actionPopupUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
				.setContext(this)
				.setCompletionHandler(doAfterTween);
			actionPopupUITween.start();
		}
	}

	private void HideCompleted()
	{
		isHidden = true;
		tweenState = MenuTweenState.Hidden;
		// Deactivating the object also stops Update, so outside clicks are ignored until the menu
		// is shown again.
		gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}


	private void Update()
	{
		// On a left-button press: window stays null until the first ShowAndHideNeededBG assigns a
		// background.
		if (Input.GetMouseButtonDown(0) && window != null)
		{
			PointerEventData pointerData = new PointerEventData(EventSystem.current);
			pointerData.position = Input.mousePosition;
			List<RaycastResult> objects = new List<RaycastResult>();
			// Collects every UI hit under the pointer. A hit on the active background counts as
			// inside; anything else closes the popup as a misclick.
			EventSystem.current.RaycastAll(pointerData, objects);

			for (int i = 0; i < objects.Count; i++)
			{
				if (objects[i].gameObject == window.gameObject)
				{
					return;
				}
			}
			ActionPopupMisclick();
		}
	}



	public static void SetActionPopupUI(Vector2 wantedScreenStartPosition, PeakPosition peakPos, string newTopic, string[] textsForButtons, Action[] actions, UISpriteStorage.ButtonSprites[] buttonTypes = null, Action onClose = null)
	{
		// Stores everything DoVisualRefresh needs, so call it before showing the menu.
		// textsForButtons and actions are parallel, and buttonTypes may be shorter or null.
		// onClose runs on every close until a later call replaces it, with null when the argument
		// is left out.
		wantedScreenPos = wantedScreenStartPosition;
		currentPeakPosition = peakPos;
		topic = newTopic;
		actionTexts = textsForButtons;
		actionsForButtons = actions;
		actionOnClose = onClose;
		actionType = buttonTypes;
	}


	private void ClosePopup()
	{
		if (actionOnClose != null)
		{
			actionOnClose();
		}
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ActionPopupUI));
	}


	private void SelectRightPeak(PeakPosition peakPos)
	{
		GameObject correctPeakGameObj = null;
		GameObject incorrect1 = null;
		GameObject incorrect2 = null;
		GameObject incorrect3 = null;

		if (peakPos == PeakPosition.Left)
		{
			// Left, Top, Right and Bottom map to peaks 0 to 3. The chosen peak is shown and the
			// other three are hidden.
			correctPeakGameObj = peaks[0];
			incorrect1 = peaks[1];
			incorrect2 = peaks[2];
			incorrect3 = peaks[3];
		}
		else if (peakPos == PeakPosition.Top)
		{
			correctPeakGameObj = peaks[1];
			incorrect1 = peaks[0];
			incorrect2 = peaks[2];
			incorrect3 = peaks[3];
		}
		else if (peakPos == PeakPosition.Right)
		{
			correctPeakGameObj = peaks[2];
			incorrect1 = peaks[0];
			incorrect2 = peaks[1];
			incorrect3 = peaks[3];
		}
		else if (peakPos == PeakPosition.Bottom)
		{
			correctPeakGameObj = peaks[3];
			incorrect1 = peaks[0];
			incorrect2 = peaks[1];
			incorrect3 = peaks[2];
		}
		else if (peakPos == PeakPosition.None)
		{
			// None hides every peak and returns early, because no peak object is chosen.
			for (int i = 0; i < peaks.Length; i++)
			{
				peaks[i].SetActive(false);
			}
			return;
		}

		correctPeakGameObj.SetActive(true);
		incorrect1.SetActive(false);
		incorrect2.SetActive(false);
		incorrect3.SetActive(false);
	}


	private void MovePopupToStartFromPeak(PeakPosition peakPos, Vector2 screenPosWanted)
	{
		Vector2 posOffset = Vector2.zero;

		PeakPosition startPeakPos = peakPos;
		// CorrectPositionIfNeeded can rewrite peakPos and screenPosWanted through ref, and it
		// returns a peak. If that peak differs from the requested one, the visible peak is
		// reselected below. The offset is taken from the possibly rewritten peakPos.
		PeakPosition correctPositionForce = CorrectPositionIfNeeded(ref peakPos, ref screenPosWanted);

		// The offset is the negated local position of the peak, so the peak tip lands on the
		// wanted point instead of the popup's origin. With None the offset stays zero.
		if (peakPos == PeakPosition.Left)
		{
			posOffset = posOffset - new Vector2(peaks[0].transform.localPosition.x, peaks[0].transform.localPosition.y);
		}
		else if (peakPos == PeakPosition.Top)
		{
			posOffset = posOffset - new Vector2(peaks[1].transform.localPosition.x, peaks[1].transform.localPosition.y);
		}
		else if (peakPos == PeakPosition.Right)
		{
			posOffset = posOffset - new Vector2(peaks[2].transform.localPosition.x, peaks[2].transform.localPosition.y);
		}
		else if (peakPos == PeakPosition.Bottom)
		{
			posOffset = posOffset - new Vector2(peaks[3].transform.localPosition.x, peaks[3].transform.localPosition.y);
		}


		if (correctPositionForce != startPeakPos)
		{
			SelectRightPeak(correctPositionForce);
		}


		posOffset = posOffset * scaleFactor;

		// Converts the screen point to coordinates relative to the screen centre, using integer
		// halves. Example: on a 1920x1080 screen, wanted point (1000, 600), Left peak at (-200, 0)
		// and scaleFactor 1 give (40, 60) + (200, 0) = (240, 60).
		transform.localPosition = wantedScreenPos = screenPosWanted - new Vector2((screenWidth / 2), (screenHeight / 2)) + posOffset;
	}


	private void ShowAndHideNeededButtons(int howManyButtonsToShow)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if (i < howManyButtonsToShow)
			{
				buttons[i].gameObject.SetActive(true);
				buttonTexts[i].gameObject.SetActive(true);
			}
			else
			{
				buttons[i].gameObject.SetActive(false);
				buttonTexts[i].gameObject.SetActive(false);
			}
		}
	}

	private void ShowAndHideNeededBG(int howManyButtonsToShow)
	{
		// Move the bottom peak based on how many buttons we have. -3 is so we start factoring from 3 - the smallest amount of buttons possible 

		peaks[3].transform.localPosition = new Vector2(peaks[3].transform.localPosition.x, defaultBottomPeakY + (bgYOffset * (howManyButtonsToShow - 3)));


		// With the step from FindOwnComponents, 5 buttons move the bottom peak down two steps and
		// 2 buttons move it minus one step. The background whose name ends in the count is enabled
		// and becomes window. A count outside 2 to 8 enables none and leaves window unchanged.
		for (int i = 0; i < bgs.Length; i++)
		{
			if (bgs[i].name.EndsWith(howManyButtonsToShow.ToString()))
			{
				bgs[i].SetActive(true);
				window = bgs[i].GetComponent<RectTransform>();
			}
			else
			{
				bgs[i].SetActive(false);
			}
		}
	}


	public void ActionPopupButtonClicked(int buttonNumber)
	{
		if (ShouldWeHandleButtonPress() == false)
		{
			return;
		}


		ControllerHelper.audioManager.PlayButtonClick();


		// buttonNumber is 1-based, matching the Button1 to Button8 names. Once
		// ClearStaticDataAfterButtonPress has run, a click goes straight to closing.
		if (actionsForButtons != null)
		{
			actionsForButtons[buttonNumber - 1]();
		}

		// The action runs before the close callback and the menu toggle. The stored arrays are
		// cleared last.
		ClosePopup();
		ClearStaticDataAfterButtonPress();
	}

	public void ActionPopupMisclick()
	{
		if (ShouldWeHandleButtonPress() == false)
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		ClosePopup();
		ClearStaticDataAfterButtonPress();
	}

	public override void HardwareBackButtonPressed()
	{
		ActionPopupMisclick();
	}

	/// <summary>
	/// topic, actionType and actionOnClose are kept. Only the two arrays are cleared, so the next
	/// show needs a fresh SetActionPopupUI call.
	/// </summary>
	private void ClearStaticDataAfterButtonPress()
	{
		actionTexts = null;
		actionsForButtons = null;
	}
}
