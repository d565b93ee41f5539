/*
 * Shows a scrolling list of friends to pick a private-message recipient, one row per friend with
 * name, location and a rendered head image. A caller sets the header and a selection callback with
 * SetPrivateMessageFriendListUIValues. Pressing a row stores the friend's id and passes the name
 * to that callback. SendCurrentPrivateMessage later sends the typed message to the stored id and
 * closes the list. While visible, Update rebuilds the rows every listUpdateInterval seconds from
 * FriendsUI, reusing row objects and cloning a hidden template as needed. A throttled coroutine
 * then paints the head images.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PrivateMessageFriendListUI : BaseMenuUI
{
	/// <summary>
	/// One row's data: the id, the display name and the location text already chosen for display.
	/// </summary>
	private class PlayerIdNameWorld
	{
		public string playerId;

		public string playerName;

		public string playerWorld;

		public PlayerIdNameWorld(string id, string name, string world)
		{
			playerId = id;
			playerName = name;
			playerWorld = world;
		}
	}

	private Button closeButton;

	private RectTransform popupBG;

	private Transform headerBG;

	private RectTransform scrollView;

	private TextMeshProUGUI topicText;

	private GameObject cloneableScrollElement;

	/// <summary>
	/// Static header text, set by SetPrivateMessageFriendListUIValues and restored by
	/// PopulateScrollList after the empty-list message.
	/// </summary>
	private static string topic = string.Empty;

	/// <summary>
	/// Captured once, from the base class's hidden scale, when the class initializes.
	/// </summary>
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

	private static Vector3 visibleScale = Vector3.one;

	private UISpriteStorage uiSpriteStorage;

	private ITween<Vector3> selectPlayerFromWorldUITween;

	private float basicScaleFactor;

	/// <summary>
	/// A static countdown shared across instances; it only runs while no face update is in
	/// progress.
	/// </summary>
	private static float updateTimer = 0f;

	/// <summary>
	/// Receives the chosen friend's name; ClearStaticDataAfterButtonPress clears it.
	/// </summary>
	private static System.Action<string> positiveAction = null;

	/// <summary>
	/// ClosePopup reads this to put the black veil back behind that menu, then clears it.
	/// </summary>
	private static BaseMenuUI callerMenu;

	private readonly static string elementName = "Element";

	private System.Action showCompletedCoroutineAction;

	private bool updatingFaces;

	private Coroutine updateFacesCoroutine;

	/// <summary>
	/// Set when a row is clicked and consumed by SendCurrentPrivateMessage.
	/// </summary>
	private static string selectedFriendId;

	/// <summary>
	/// Maps user id to player data and is filled by PopulateScrollList. Entries are overwritten by
	/// id, not removed, and they feed both the location text and the head images.
	/// </summary>
	private Dictionary<string, PlayerData> playerDatas;

	private void Update()
	{
		if (!updatingFaces)
		{
			updateTimer -= Time.deltaTime;
		}
		// Once the countdown passes zero, it restarts at listUpdateInterval and rebuilds the list,
		// but only while the menu is fully visible, not while it is tweening or hidden.
		if (updateTimer < 0f)
		{
			updateTimer = listUpdateInterval;
			if (tweenState == MenuTweenState.Visible)
			{
				PopulateScrollList();
			}
		}
	}

	/// <summary>
	/// Walks the children of the template's parent and renders a head image for each row whose name
	/// parses to a known player id. Rows are recognized by the name that UpdateScrollElementData
	/// gives them.
	/// </summary>
	private IEnumerator UpdateFaces()
	{
		if (updatingFaces)
		{
			yield break;
		}
		updatingFaces = true;
		Transform scrollElementsParent = cloneableScrollElement.transform.parent;
		int totalFaces = scrollElementsParent.childCount;
		for (int i = 0; i < totalFaces; i++)
		{
			Transform tempChild = scrollElementsParent.GetChild(i);
			if (tempChild.name.StartsWith(elementName))
			{
				string[] stripElementNameSplitted = tempChild.name.Split(' ');
				// The name is split on the space between the prefix and the combined id and name.
				// A row whose name yields any other count is skipped, and so is its frame wait.
				if (stripElementNameSplitted.Length != 2)
				{
					continue;
				}
				string[] currentUserIdAndName = PlayerIdNameHelper.SplitCombined(stripElementNameSplitted[1]);
				if (currentUserIdAndName.Length != 2)
				{
					continue;
				}
				if (playerDatas != null && playerDatas.ContainsKey(currentUserIdAndName[0]))
				{
					PlayerData temp = playerDatas[currentUserIdAndName[0]];
					if (temp != null)
					{
						Image playerFace = tempChild.Find("PlayerFace").GetComponent<Image>();
						playerFace.enabled = true;
						ControllerHelper.playerRenderingForHeadImage.Activate(temp, playerFace);
					}
				}
			}
			// Throttle: below one face per frame, it waits 1/x frames after each child, so 0.25
			// gives 4 frames. Otherwise it yields one frame whenever the index divides evenly by
			// the rate, so a rate of 3 yields at 0, 3 and 6. Non-row children count toward this
			// too.
			if (ConfigData.playerListFacesUpdatedPerFrame < 1f)
			{
				int framesToWait = (int)(1f / ConfigData.playerListFacesUpdatedPerFrame);
				for (int j = 0; j < framesToWait; j++)
				{
					yield return null;
				}
			}
			else if ((float)i % ConfigData.playerListFacesUpdatedPerFrame == 0f)
			{
				yield return null;
			}
		}
		updatingFaces = false;
	}

	/// <summary>
	/// Unity can't start a coroutine on an inactive object, so while the menu is inactive the start
	/// is deferred to ShowCompleted. Only the first deferred request is kept.
	/// </summary>
	public void StartFaceUpdate()
	{
		if (base.gameObject.activeSelf)
		{
			if (!updatingFaces)
			{
				updateFacesCoroutine = StartCoroutine(UpdateFaces());
			}
		}
		else if (showCompletedCoroutineAction == null)
		{
			showCompletedCoroutineAction = delegate
			{
				if (!updatingFaces)
				{
					updateFacesCoroutine = StartCoroutine(UpdateFaces());
				}
			};
		}
	}

	protected override void FindOwnComponents()
	{
		closeButton = FindComponent<Button>("CloseButton");
		topicText = FindComponent<TextMeshProUGUI>("HeaderText");
		cloneableScrollElement = FindGameObject("BodyBG/Viewport/Content/CloneableElement");
		popupBG = FindComponent<RectTransform>("PopupBG");
		headerBG = FindComponent<Transform>("HeaderBG");
		scrollView = FindComponent<RectTransform>("BodyBG");
		uiSpriteStorage = ControllerHelper.uiSpriteStorage;
	}

	protected override void SetupMenu(int width, int height)
	{
		basicScaleFactor = globalScaleFactor;
		visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);
		// With a global scale of 0.8, heights stretch by 0.9, while 0.3 is clamped up to 0.6 and
		// 1.5 down to 1. AdjustHeight multiplies the current sizes, so each call compounds.
		AdjustHeight(Mathf.Clamp(basicScaleFactor + 0.1f, 0.6f, 1f));
		// A coroutine stopped by deactivation never reaches the line that clears updatingFaces, so
		// the flag and the deferred start are reset here.
		updatingFaces = false;
		showCompletedCoroutineAction = null;
	}

	/// <summary>
	/// Stops any face update left from an earlier list and starts at hidden scale for the show
	/// tween. It restarts the countdown so Update doesn't rebuild again right after this rebuild.
	/// </summary>
	public override void DoVisualRefresh()
	{
		if (updatingFaces)
		{
			if (updateFacesCoroutine != null)
			{
				StopCoroutine(updateFacesCoroutine);
			}
			updatingFaces = false;
		}
		base.transform.localScale = hiddenScale;
		topicText.text = topic;
		updateTimer = listUpdateInterval;
		PopulateScrollList();
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	public override int GetBlackVeilLayer()
	{
		return 1;
	}

	public override void SetPlayerMenuStatusIcon(bool iconOn)
	{
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		// Hide always tweens, even when doInstant is set.
		Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween)
		{
			PrivateMessageFriendListUI thisMenu = (PrivateMessageFriendListUI)tween.context;
			thisMenu.HideCompleted();
		};
		PrivateMessageFriendListUIAnimation(hiddenScale, MenuTweenState.Hidden, forced: false, doAfterTween);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween)
		{
			PrivateMessageFriendListUI thisMenu = (PrivateMessageFriendListUI)tween.context;
			thisMenu.ShowCompleted();
		};
		// doInstant is passed as forced, which jumps straight to the visible scale and state; in
		// that case the completion handler is not attached to any tween.
		PrivateMessageFriendListUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, doAfterTween);
	}

	private void PrivateMessageFriendListUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (selectPlayerFromWorldUITween != null)
			{
				selectPlayerFromWorldUITween.stop(bringToCompletion: true);
			}
			base.transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			selectPlayerFromWorldUITween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			selectPlayerFromWorldUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		base.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Runs the face update deferred by StartFaceUpdate, now that the object is active, and clears
	/// it so it runs once.
	/// </summary>
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
		if (showCompletedCoroutineAction != null)
		{
			showCompletedCoroutineAction();
			showCompletedCoroutineAction = null;
		}
	}

	/// <summary>
	/// Also requests the friend list, which PopulateScrollList reads back through FriendsUI.
	/// </summary>
	public static void SetPrivateMessageFriendListUIValues(System.Action<string> positiveAfterSelectionAction)
	{
		topic = TextManager.GetText("Send Private Message");
		positiveAction = positiveAfterSelectionAction;
		FriendsUI.RequestFriendList();
	}

	private void ClosePopup()
	{
		if (updatingFaces)
		{
			if (updateFacesCoroutine != null)
			{
				StopCoroutine(updateFacesCoroutine);
			}
			updatingFaces = false;
		}
		ControllerHelper.rootUI.OnOrOffMenu(typeof(PrivateMessageFriendListUI));
		ClearScrollList();
		// Re-shows the veil at the caller's sibling index unless the veil on this menu's layer is
		// already showing.
		if (callerMenu != null && ControllerHelper.rootUI.blackVeilTweenStates[GetBlackVeilLayer()] != RootUI.BlackVeilTweenState.Showing)
		{
			ControllerHelper.rootUI.ShowBlackVeil(true, callerMenu.transform.GetSiblingIndex());
		}
		callerMenu = null;
	}

	/// <summary>
	/// playerIdAndName is the combined string from PlayerIdNameHelper; index 0 of the split is the
	/// id and index 1 is the name.
	/// </summary>
	private void UpdateScrollElementData(Transform elementParent, string playerIdAndName, int childIndex, string world)
	{
		string[] playerIdAndNameSplitted = PlayerIdNameHelper.SplitCombined(playerIdAndName);
		elementParent.Find("Name").GetComponent<TextMeshProUGUI>().text = playerIdAndNameSplitted[1];
		if (playerDatas != null && playerDatas.ContainsKey(playerIdAndNameSplitted[0]))
		{
			PlayerData temp = playerDatas[playerIdAndNameSplitted[0]];
			if (temp != null)
			{
				// Location text is written only when player data for the id exists and is
				// non-null.
				elementParent.Find("Location").GetComponent<TextMeshProUGUI>().text = world;
			}
		}
		Button button = elementParent.Find("Button").GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(delegate
		{
			PlayerSelectedClicked(playerIdAndNameSplitted[1], playerIdAndNameSplitted[0]);
		});
		if (uiSpriteStorage != null)
		{
			// Backgrounds alternate: childIndex is the row's position plus one, so the first row
			// gets true and the second gets false.
			elementParent.Find("Button").GetComponent<Image>().sprite = uiSpriteStorage.GetScrollElementsBG(childIndex % 2 != 0);
		}
		// The name encodes the id and the name, so UpdateFaces can find the player and
		// ClearScrollList can recognize clones; the template keeps its own name.
		elementParent.name = elementName + " " + playerIdAndNameSplitted[0] + ";" + playerIdAndNameSplitted[1];
	}

	/// <summary>
	/// Child 0 of the content is treated as the template, and row n uses child n+1.
	/// </summary>
	private void PopulateScrollList()
	{
		// Without the template, only the face update runs.
		if (!(cloneableScrollElement != null))
		{
			StartFaceUpdate();
			return;
		}
		FriendsUI.RequestFriendList();
		cloneableScrollElement.SetActive(value: true);
		Transform parent = cloneableScrollElement.transform.parent;
		List<FriendSlot.FriendData> activeFriendDatas = FriendsUI.GetCurrentListForPrivateMessages();
		List<PlayerIdNameWorld> listOfPlayerIdsAndNames = null;
		if (activeFriendDatas != null && activeFriendDatas.Count > 0)
		{
			listOfPlayerIdsAndNames = new List<PlayerIdNameWorld>();
			for (int friendIndex = 0; friendIndex < activeFriendDatas.Count; friendIndex++)
			{
				string worldName = activeFriendDatas[friendIndex].worldName;
				// Location shows as (Unknown) in two cases: the friend hides it and the viewer is
				// neither admin nor mod, or the friend is nowhere or in the main menu. Shop and
				// ad-watching show as (In Menus); for example, a mod sees a hidden-location friend
				// in the shop as (In Menus).
				if ((!activeFriendDatas[friendIndex].playerData.showLocation && !StaticPlayer.playerData.IsPlayerCurrentlyAdmin() && !StaticPlayer.playerData.IsPlayerCurrentlyMod()) || worldName.Equals(NetStrings.LocationNone) || worldName.Equals(NetStrings.LocationMenu))
				{
					worldName = TextManager.GetText("(Unknown)");
				}
				else if (worldName.Equals(NetStrings.LocationShop) || worldName.Equals(NetStrings.LocationWatchAd))
				{
					worldName = TextManager.GetText("(In Menus)");
				}
				listOfPlayerIdsAndNames.Add(new PlayerIdNameWorld(activeFriendDatas[friendIndex].userID, activeFriendDatas[friendIndex].name, worldName));
				if (playerDatas == null)
				{
					playerDatas = new Dictionary<string, PlayerData>();
				}
				playerDatas[activeFriendDatas[friendIndex].userID] = activeFriendDatas[friendIndex].playerData;
			}
		}
		// An empty or missing friend list hides every child, the template included, and puts the
		// no-friends message in the header.
		if (activeFriendDatas == null || listOfPlayerIdsAndNames == null)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				parent.GetChild(i).gameObject.SetActive(value: false);
			}
			cloneableScrollElement.SetActive(value: false);
			topicText.text = TextManager.GetText("No Friends in Worlds");
			return;
		}
		topicText.text = topic;
		// With 5 children (the template plus 4 rows) and 2 friends, children 3 and 4 are hidden,
		// and rows 1 and 2 are reused below.
		if (parent.childCount - 1 > listOfPlayerIdsAndNames.Count)
		{
			for (int j = listOfPlayerIdsAndNames.Count; j < parent.childCount - 1; j++)
			{
				parent.GetChild(j + 1).gameObject.SetActive(value: false);
			}
		}
		for (int playerIndex = 0; playerIndex < listOfPlayerIdsAndNames.Count; playerIndex++)
		{
			string idAndName = string.Empty;
			string playerId = listOfPlayerIdsAndNames[playerIndex].playerId;
			string playerName = listOfPlayerIdsAndNames[playerIndex].playerName;
			idAndName = PlayerIdNameHelper.CombineIdAndName(playerId, playerName);
			GameObject scrollElement = null;
			// With 3 children and 4 friends, indexes 2 and 3 clone the template, and each clone is
			// appended to the end of the content.
			if (parent.childCount - 1 < playerIndex + 1)
			{
				scrollElement = UnityEngine.Object.Instantiate(cloneableScrollElement);
				scrollElement.transform.SetParent(parent);
				// SetParent keeps the world transform by default, so the template's local scale is
				// copied back afterwards.
				scrollElement.transform.localScale = cloneableScrollElement.transform.localScale;
			}
			else
			{
				scrollElement = parent.GetChild(playerIndex + 1).gameObject;
			}
			UpdateScrollElementData(scrollElement.transform, idAndName, playerIndex + 1, listOfPlayerIdsAndNames[playerIndex].playerWorld);
			scrollElement.gameObject.SetActive(value: true);
		}
		// The template was activated so clones copy an active state; it is hidden again once all
		// rows exist.
		cloneableScrollElement.SetActive(value: false);
		StartFaceUpdate();
	}

	/// <summary>
	/// Destroys only the clones whose name starts with the element prefix. Unity defers Destroy to
	/// the end of the frame, so the child count read first stays valid through the loop.
	/// </summary>
	private void ClearScrollList()
	{
		Transform parent = cloneableScrollElement.transform.parent;
		int childCount = parent.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name.StartsWith(elementName))
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Scales the popup, body and header heights, and the header and close button y positions, all
	/// by the same factor.
	/// </summary>
	private void AdjustHeight(float scaleMultiplier)
	{
		popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, popupBG.sizeDelta.y * scaleMultiplier);
		headerBG.localPosition = new Vector3(headerBG.localPosition.x, headerBG.localPosition.y * scaleMultiplier, headerBG.localPosition.z);
		scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, scrollView.sizeDelta.y * scaleMultiplier);
		closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, closeButton.transform.localPosition.y * scaleMultiplier, closeButton.transform.localPosition.z);
		topicText.transform.localPosition = new Vector3(topicText.transform.localPosition.x, topicText.transform.localPosition.y * scaleMultiplier, topicText.transform.localPosition.z);
	}

	/// <summary>
	/// Returns true only when a friend is selected and the message was submitted: it sends to that
	/// id, clears the selection, toggles this menu off and drops the callback. Otherwise it returns
	/// false and changes nothing.
	/// </summary>
	public static bool SendCurrentPrivateMessage(string msg, bool wasSubmit)
	{
		if (selectedFriendId != null && !selectedFriendId.Equals(string.Empty) && wasSubmit)
		{
			ChatUI.SendPrivateMessage(selectedFriendId, msg);
			selectedFriendId = null;
			ControllerHelper.rootUI.OnOrOffMenu(typeof(PrivateMessageFriendListUI));
			ClearStaticDataAfterButtonPress();
			return true;
		}
		return false;
	}

	public override void HardwareBackButtonPressed()
	{
		CloseByNegative();
	}

	/// <summary>
	/// Only records the selection and reports the name; SendCurrentPrivateMessage sends the message
	/// later.
	/// </summary>
	public void PlayerSelectedClicked(string playerName, string playerId)
	{
		if (ShouldWeHandleButtonPress())
		{
			ControllerHelper.audioManager.PlayButtonClick();
			selectedFriendId = playerId;
			if (positiveAction != null)
			{
				positiveAction(playerName);
			}
		}
	}

	public void CloseButtonClicked()
	{
		if (ShouldWeHandleButtonPress())
		{
			ControllerHelper.audioManager.PlayButtonClick();
			CloseByNegative();
		}
	}

	private void CloseByNegative()
	{
		ClosePopup();
		ClearStaticDataAfterButtonPress();
	}

	/// <summary>
	/// Clears only the callback; SendCurrentPrivateMessage clears selectedFriendId.
	/// </summary>
	public static void ClearStaticDataAfterButtonPress()
	{
		positiveAction = null;
	}
}
