/// <summary>
/// Runs the friends tab of the player lists popup and keeps the friend list in static state, so
/// server replies and notification calls still work when no tab instance exists. RequestFriendList
/// registers RefreshFriendData as the network callback and asks the server for the list. Each reply
/// turns requests and friends into sorted entries, writes them into reused slots and appends new
/// ones, then lets the live instance rebuild the UI. RefreshFriendListUI creates slot elements only
/// for entries it shows, counts hidden offline friends and alternates the slot backgrounds. Init
/// must run before any instance method, and ClearValues resets the shared lists, the cached icon,
/// the instance and the callback.
/// </summary>
public class FriendsUI : PlayerListsUI.PlayerListsTab
{
	/// <summary>
	/// Number of confirmed friends in the last reply, with pending requests left out; AddFriend
	/// checks it against ConfigData.maxFriends before sending a request.
	/// </summary>
	public static int visibleFriends = 0;

	private PlayerListsUI parentUI;

	/// <summary>
	/// The maximum is fixed into the string when the object is built, and only {0} is filled later,
	/// so 12 friends with a maximum of 50 shows "(12/50)".
	/// </summary>
	private readonly string friendsAmountDefaultText = "({0}/" + ConfigData.maxFriends + ")";

	private readonly string offlineFriendsDefaultText = "Show Offline Friends\n<size=30>({0} Offline)";

	private UnityEngine.GameObject friendSlotPrefab;

	/// <summary>
	/// Static and looked up again when null, because ShowNotificationIcon can be called before Init
	/// or after ClearValues has reset it.
	/// </summary>
	private static UnityEngine.UI.Image gameplayUInotificationIcon;

	/// <summary>
	/// Set by Init and cleared by ClearValues; the static methods skip their tab UI work while it
	/// is null.
	/// </summary>
	private static FriendsUI friendsUIInstance = null;

	private TMPro.TextMeshProUGUI friendsAmountText;

	private UnityEngine.RectTransform thisTab;

	private UnityEngine.RectTransform playersTab;

	private UnityEngine.UI.Image tabNotificationIcon;

	private UnityEngine.UI.Image tabButton;

	/// <summary>
	/// One-shot flag: RefreshFriendData drops exactly one reply and then clears it.
	/// </summary>
	private static bool ignoreNextRefresh = false;

	/// <summary>
	/// Slots are reused from one refresh to the next, and surplus slots are cleared instead of
	/// removed, so Count can be larger than the number of valid entries.
	/// </summary>
	private static System.Collections.Generic.List<FriendSlot> friendList = new System.Collections.Generic.List<FriendSlot>();

	/// <summary>
	/// Saved icon state, so Init can restore it with SetNotificationIconBasedOnSavedState.
	/// </summary>
	private static bool showNotificationIcon = false;

	// The online friends of the last friend list, whom private messages can go to
	private static System.Collections.Generic.List<FriendSlot.FriendData> friendsForPrivateMessages = new System.Collections.Generic.List<FriendSlot.FriendData>();

	private UnityEngine.RectTransform friendsContainer;

	private TMPro.TextMeshProUGUI noFriendsText;

	private UnityEngine.UI.Image ownStatusToggleImage;

	private UnityEngine.UI.Image ownLocationToggleImage;

	private TMPro.TextMeshProUGUI ownStatusText;

	private TMPro.TextMeshProUGUI ownLocationText;

	private UnityEngine.UI.Button offlineFriendsButton;

	private TMPro.TextMeshProUGUI friendsText;

	private TMPro.TextMeshProUGUI offlineFriendsText;

	private bool ownStatus = true;

	private bool ownLocation = true;

	/// <summary>
	/// Init sets this to false; it becomes true from the show-offline button or when the list has
	/// no valid entries, and only Init resets it.
	/// </summary>
	private bool showOfflineFriends;

	/// <summary>
	/// Only sends the request; the UI changes later, when the reply reaches RefreshFriendData.
	/// </summary>
	public override void Refresh()
	{
		RequestFriendList();
	}

	/// <summary>
	/// The instance is stored before the icon state is restored, so the tab icon and the amount
	/// text update as well. Both own settings are applied with localOnly true, which sets the
	/// toggles from saved player data without sending anything to the server.
	/// </summary>
	public void Init(PlayerListsUI parentUI)
	{
		this.parentUI = parentUI;
		gameplayUInotificationIcon = BaseMenuUI.FindComponent<UnityEngine.UI.Image>(ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().transform, "-- Left Buttons --/PlayerListsButtonX/Notification");
		UnityEngine.Transform root = parentUI.transform;
		thisTab = BaseMenuUI.FindComponent<UnityEngine.RectTransform>(root, "PopupBG/FriendsTab");
		playersTab = BaseMenuUI.FindComponent<UnityEngine.RectTransform>(root, "PopupBG/PlayersTab");
		friendsContainer = BaseMenuUI.FindComponent<UnityEngine.RectTransform>(root, "PopupBG/FriendsTab/Viewport/Content");
		noFriendsText = BaseMenuUI.FindComponent<TMPro.TextMeshProUGUI>(root, "PopupBG/FriendsTab/NoFriendsText");
		friendsAmountText = BaseMenuUI.FindComponent<TMPro.TextMeshProUGUI>(root, "PopupBG/FriendsTabHeaderBG/FriendsAmount");
		friendsText = BaseMenuUI.FindComponent<TMPro.TextMeshProUGUI>(root, "PopupBG/FriendsTabHeaderBG/FriendsTitle");
		tabNotificationIcon = BaseMenuUI.FindComponent<UnityEngine.UI.Image>(root, "PopupBG/FriendsTabHeaderBG/NotificationIcon");
		tabButton = BaseMenuUI.FindComponent<UnityEngine.UI.Image>(root, "PopupBG/FriendsTabHeaderBG");
		ownStatusToggleImage = BaseMenuUI.FindComponent<UnityEngine.UI.Image>(root, "PopupBG/FriendsTab/CheckBoxShowOnline");
		ownLocationToggleImage = BaseMenuUI.FindComponent<UnityEngine.UI.Image>(root, "PopupBG/FriendsTab/CheckBoxShowLocation");
		ownStatusText = BaseMenuUI.FindComponent<TMPro.TextMeshProUGUI>(root, "PopupBG/FriendsTab/TextShowOnline");
		ownLocationText = BaseMenuUI.FindComponent<TMPro.TextMeshProUGUI>(root, "PopupBG/FriendsTab/TextShowLocation");
		offlineFriendsButton = BaseMenuUI.FindComponent<UnityEngine.UI.Button>(root, "PopupBG/FriendsTab/Viewport/Content/ShowOfflineFriendsSlot");
		offlineFriendsText = BaseMenuUI.FindComponent<TMPro.TextMeshProUGUI>(root, "PopupBG/FriendsTab/Viewport/Content/ShowOfflineFriendsSlot/OfflineFriendsText");
		friendSlotPrefab = parentUI.friendSlotPrefab;
		friendsUIInstance = this;
		SetNotificationIconBasedOnSavedState();
		active = false;
		showOfflineFriends = false;
		SetOwnOnlineStatus(StaticPlayer.playerData.showOnlineStatus, true);
		SetOwnLocation(StaticPlayer.playerData.showLocation, true);
	}

	public static FriendsUI GetInstance()
	{
		return friendsUIInstance;
	}

	/// <summary>
	/// Shows or hides the badge on the gameplay button and on the tab header, and does the opposite
	/// to the amount text in that header. The sound plays whenever show is true, including when
	/// Init restores a saved true state.
	/// </summary>
	public static void ShowNotificationIcon(bool show = true)
	{
		showNotificationIcon = show;
		if (gameplayUInotificationIcon == null)
		{
			gameplayUInotificationIcon = BaseMenuUI.FindComponent<UnityEngine.UI.Image>(ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().transform, "-- Left Buttons --/PlayerListsButtonX/Notification");
		}
		gameplayUInotificationIcon.gameObject.SetActive(show);
		if (friendsUIInstance != null)
		{
			if (friendsUIInstance.tabNotificationIcon != null)
			{
				friendsUIInstance.tabNotificationIcon.gameObject.SetActive(show);
			}
			if (friendsUIInstance.friendsAmountText != null)
			{
				friendsUIInstance.friendsAmountText.gameObject.SetActive(!show);
			}
		}
		if (show)
		{
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.FriendRequestSent, 0f, -1);
		}
	}

	public static void SetNotificationIconBasedOnSavedState()
	{
		ShowNotificationIcon(showNotificationIcon);
	}

	internal static void IgnoreNextRefresh()
	{
		ignoreNextRefresh = true;
	}

	public static string GetCurrentWorldName()
	{
		return ControllerHelper.worldController.world.worldName;
	}

	/// <summary>
	/// The limit check uses visibleFriends from the last reply only, so it can be stale until the
	/// next refresh.
	/// </summary>
	internal static void AddFriend(string playerID)
	{
		if (visibleFriends < ConfigData.maxFriends)
		{
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.FriendRequestSent, 0f, -1);
			OutgoingMessages.AddFriend(playerID);
		}
		else
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.FriendListFull, ControllerHelper.gameplayUI.transform);
		}
	}

	/// <summary>
	/// Acts on the first slot whose id matches, and that slot may be a pending request because
	/// IsRequest is not checked; with no match nothing happens.
	/// </summary>
	internal static void RemoveFriend(string playerID)
	{
		for (int i = 0; i < friendList.Count; i++)
		{
			if (friendList[i].GetPlayerID().Equals(playerID))
			{
				friendList[i].RemoveFriend();
				return;
			}
		}
	}

	/// <summary>
	/// Results not listed here, such as plain success, produce no notification; a counter request
	/// also raises the badge.
	/// </summary>
	internal static void FriendRequestHandled(FriendRequestResult res)
	{
		switch (res)
		{
			case FriendRequestResult.AlreadyFriends:
				ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.FriendsAlready, ControllerHelper.gameplayUI.transform);
				break;
			case FriendRequestResult.AlreadyRequested:
				ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.FriendAlreadyRequested, ControllerHelper.gameplayUI.transform);
				break;
			case FriendRequestResult.RequestsFullOther:
				ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.FriendRequestsFullOtherPlayer, ControllerHelper.gameplayUI.transform);
				break;
			case FriendRequestResult.FriendsFullOther:
				ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.FriendListFullOtherPlayer, ControllerHelper.gameplayUI.transform);
				break;
			case FriendRequestResult.CounterRequest:
				ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.FriendCounterRequest, ControllerHelper.gameplayUI.transform);
				ShowNotificationIcon(true);
				break;
		}
	}

	internal static void FriendConfirmHandled(FriendConfirmResult res)
	{
		switch (res)
		{
			case FriendConfirmResult.RequestNotFound:
				ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.FriendRequestMissing, ControllerHelper.gameplayUI.transform);
				break;
			case FriendConfirmResult.FriendsFullSelf:
				ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.FriendListFull, ControllerHelper.gameplayUI.transform);
				break;
			case FriendConfirmResult.FriendsFullOther:
				ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.FriendListFullOtherPlayer, ControllerHelper.gameplayUI.transform);
				break;
			case FriendConfirmResult.ConfirmSuccess:
				UnityEngine.Debug.Log("Friend confirm success.");
				break;
		}
	}

	/// <summary>
	/// Refreshes the list and raises the badge; the other player's id is not used.
	/// </summary>
	internal static void FriendConfirmationReceived(string otherPlayerID)
	{
		RequestFriendList();
		ShowNotificationIcon(true);
	}

	internal static void FriendRequestReceived(string otherPlayerID)
	{
		RequestFriendList();
		ShowNotificationIcon(true);
	}

	/// <summary>
	/// Pending requests with a matching id do not count.
	/// </summary>
	public static bool IsFriend(string otherPlayerID)
	{
		for (int i = 0; i < friendList.Count; i++)
		{
			if (friendList[i].GetPlayerID().Equals(otherPlayerID) && !friendList[i].IsRequest())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The arrays are parallel: requestNames, requests and requestPlayerDatas share indexes, and so
	/// do friendNames, friendIDs, worlds and playerDatas. For example, with 2 requests, 3 friends
	/// and 7 existing slots, count is 5, slots 5 and 6 are cleared, and the 5 sorted entries go
	/// into slots 0 to 4. With only 3 existing slots, slots 0 to 2 are reused and 2 new slots with
	/// no UI element are appended.
	/// </summary>
	public static void RefreshFriendData(string[] requestNames, string[] requests, string[] friendNames, string[] friendIDs, string[] worlds, PlayerData[] requestPlayerDatas, PlayerData[] playerDatas)
	{
		if (ignoreNextRefresh)
		{
			ignoreNextRefresh = false;
			return;
		}
		// Rebuilt from scratch on every reply, so it holds the online friends of the latest reply
		// only.
		friendsForPrivateMessages.Clear();
		if (requests.Length + friendNames.Length > 0)
		{
			System.Collections.Generic.List<FriendSlot.FriendData> entries = new System.Collections.Generic.List<FriendSlot.FriendData>();
			int count = 0;
			for (int i = 0; i < requests.Length; i++)
			{
				FriendSlot.FriendData request = new FriendSlot.FriendData();
				request.name = requestNames[i];
				request.userID = requests[i];
				request.worldName = string.Empty;
				request.isRequest = true;
				if (requestPlayerDatas != null)
				{
					// When player data is supplied, it is stamped with the id from the matching
					// requests entry.
					request.playerData = requestPlayerDatas[i];
					request.playerData.playerId = request.userID;
				}
				entries.Add(request);
				count++;
			}
			for (int i = 0; i < friendNames.Length; i++)
			{
				FriendSlot.FriendData friend = new FriendSlot.FriendData();
				friend.name = friendNames[i];
				friend.userID = friendIDs[i];
				friend.worldName = worlds[i];
				friend.isRequest = false;
				if (playerDatas != null)
				{
					friend.playerData = playerDatas[i];
					friend.playerData.playerId = friend.userID;
				}
				entries.Add(friend);
				if (friend.IsOnline())
				{
					friendsForPrivateMessages.Add(friend);
				}
				count++;
			}
			// Surplus slots are cleared before the entries are written, so stale entries from a
			// longer earlier list do not stay valid.
			for (int i = count; i < friendList.Count; i++)
			{
				friendList[i].ClearData();
			}
			// The comparer's order decides which slot index each entry gets, and that index is
			// later used for display and for face updates.
			entries.Sort(FriendSlot.FriendData.CompareRequestOrOnline);
			for (int i = 0; i < entries.Count; i++)
			{
				if (i < friendList.Count)
				{
					friendList[i].SetData(entries[i]);
				}
				else
				{
					friendList.Add(new FriendSlot(null, entries[i]));
				}
			}
		}
		else
		{
			for (int i = 0; i < friendList.Count; i++)
			{
				friendList[i].ClearData();
			}
		}
		// Only friends count toward the amount, so a change in the number of requests alone leaves
		// the text unchanged.
		if (friendNames.Length != visibleFriends)
		{
			visibleFriends = friendNames.Length;
			UpdateFriendAmountText();
		}
		// A reply that arrives with no live instance still updates the static data, but no UI is
		// built.
		FriendsUI instance = GetInstance();
		if (instance != null)
		{
			instance.RefreshFriendListUI();
		}
	}

	/// <summary>
	/// Slot elements are created the first time an entry is shown; online entries always show, and
	/// offline entries show only once showOfflineFriends is set, otherwise they are counted for the
	/// button.
	/// </summary>
	public void RefreshFriendListUI()
	{
		if (friendList.Exists(f => f.DataIsValid()))
		{
			noFriendsText.gameObject.SetActive(false);
			int offlineCount = 0;
			for (int i = 0; i < friendList.Count; i++)
			{
				if (!friendList[i].DataIsValid())
				{
					continue;
				}
				if (friendList[i].IsOnline() || showOfflineFriends)
				{
					if (!friendList[i].HasUIElement())
					{
						UnityEngine.RectTransform slot = UnityEngine.Object.Instantiate(friendSlotPrefab).GetComponent<UnityEngine.RectTransform>();
						slot.SetParent(friendsContainer);
						slot.localScale = UnityEngine.Vector3.one;
						friendList[i].SetUIElement(slot);
					}
					friendList[i].RefreshUI(i, active);
				}
				else
				{
					offlineCount++;
				}
			}
			FormatOfflineFriendsButton(offlineCount);
		}
		else
		{
			// With no valid entries, offline display is turned on and the button is hidden, and
			// both stay that way for later refreshes until Init runs again.
			showOfflineFriends = true;
			offlineFriendsButton.gameObject.SetActive(false);
			noFriendsText.gameObject.SetActive(true);
			for (int i = 0; i < friendList.Count; i++)
			{
				friendList[i].ClearData();
			}
		}
		UpdateFriendAmountText();
		FixSlotBackgroundColors();
		parentUI.StartFaceUpdate(this);
	}

	/// <summary>
	/// Does nothing before Init, or after ClearValues has reset the instance.
	/// </summary>
	public static void UpdateFriendAmountText()
	{
		if (friendsUIInstance != null)
		{
			friendsUIInstance.friendsAmountText.text = string.Format(friendsUIInstance.friendsAmountDefaultText, visibleFriends);
		}
	}

	/// <summary>
	/// Only slots that have an element move the light/dark alternation forward, so valid slots with
	/// elements at indexes 0, 2 and 3 get light, dark and light. A valid slot without an element is
	/// passed to its own RefreshUI instead.
	/// </summary>
	private void FixSlotBackgroundColors()
	{
		bool dark = false;
		for (int i = 0; i < friendList.Count; i++)
		{
			if (!friendList[i].DataIsValid())
			{
				continue;
			}
			if (friendList[i].HasUIElement())
			{
				UnityEngine.UI.Image background = friendList[i].GetUIElement().GetComponent<UnityEngine.UI.Image>();
				background.sprite = dark ? parentUI.slotBgDark : parentUI.slotBgLight;
				dark = !dark;
			}
			else
			{
				friendList[i].RefreshUI(i, active);
			}
		}
	}

	/// <summary>
	/// Replaces any earlier callback each time, so the latest reply always goes to
	/// RefreshFriendData.
	/// </summary>
	public static void RequestFriendList()
	{
		ControllerHelper.networkClient.actionGetFriendList = RefreshFriendData;
		OutgoingMessages.GetFriendsList();
	}

	/// <summary>
	/// Returns the shared list itself, which the next reply clears and refills in place.
	/// </summary>
	public static System.Collections.Generic.List<FriendSlot.FriendData> GetCurrentListForPrivateMessages()
	{
		return friendsForPrivateMessages;
	}

	/// <summary>
	/// visibleFriends, showNotificationIcon and ignoreNextRefresh keep their values.
	/// </summary>
	public static void ClearValues()
	{
		friendList.Clear();
		friendsForPrivateMessages.Clear();
		gameplayUInotificationIcon = null;
		friendsUIInstance = null;
		ControllerHelper.networkClient.actionGetFriendList = null;
	}

	public void ToggleOwnLocation()
	{
		SetOwnLocation(!ownLocation, false);
	}

	public void ToggleOwnOnlineStatus()
	{
		SetOwnOnlineStatus(!ownStatus, false);
	}

	/// <summary>
	/// localOnly true skips the server message; Init uses it to apply stored values.
	/// </summary>
	private void SetOwnLocation(bool show, bool localOnly = false)
	{
		ownLocation = show;
		ownLocationText.text = ownLocation ? TextManager.GetText("Own location: Visible") : TextManager.GetText("Own location: Hidden");
		ownLocationToggleImage.sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(ownLocation);
		StaticPlayer.playerData.showLocation = show;
		if (!localOnly)
		{
			OutgoingMessages.SetShowLocation(StaticPlayer.playerData.showLocation);
		}
	}

	private void SetOwnOnlineStatus(bool show, bool localOnly = false)
	{
		ownStatus = show;
		ownStatusText.text = ownStatus ? TextManager.GetText("Own status: Online") : TextManager.GetText("Own status: Offline");
		ownStatusToggleImage.sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(ownStatus);
		StaticPlayer.playerData.showOnlineStatus = show;
		if (!localOnly)
		{
			OutgoingMessages.SetShowOnlineStatus(StaticPlayer.playerData.showOnlineStatus);
		}
	}

	public void ShowOfflineFriends()
	{
		showOfflineFriends = true;
		offlineFriendsButton.gameObject.SetActive(false);
		RefreshFriendListUI();
	}

	/// <summary>
	/// Updates only while offline friends are hidden and the button is active. A count of 0
	/// disables the button and greys the text; a count of 3 shows "(3 Offline)".
	/// </summary>
	private void FormatOfflineFriendsButton(int offlineFriendsCount)
	{
		if (!showOfflineFriends && offlineFriendsButton.gameObject.activeSelf)
		{
			if (offlineFriendsCount == 0)
			{
				offlineFriendsButton.enabled = false;
				offlineFriendsText.color = textDisabledColor;
			}
			else
			{
				offlineFriendsButton.enabled = true;
				offlineFriendsText.color = textEnabledColor;
			}
			offlineFriendsText.text = string.Format(offlineFriendsDefaultText, offlineFriendsCount);
		}
	}

	/// <summary>
	/// In Unity UI, later siblings draw on top. If the header sits before the tab content, for
	/// example header at 2 and tab at 4, it moves to index 4 so it draws above the content.
	/// Activating also hides the badge and brings the amount text back.
	/// </summary>
	public override void Activate()
	{
		if (thisTab.GetSiblingIndex() > tabButton.transform.GetSiblingIndex())
		{
			tabButton.transform.SetSiblingIndex(thisTab.GetSiblingIndex());
		}
		active = true;
		tabButton.sprite = parentUI.tabBgLight;
		friendsText.color = textEnabledColor;
		friendsAmountText.color = textEnabledColor;
		ShowNotificationIcon(false);
	}

	/// <summary>
	/// Moves the header to one index below the players tab, clamped to 0, and greys its text.
	/// </summary>
	public override void Deactivate()
	{
		int index = playersTab.GetSiblingIndex() - 1;
		tabButton.transform.SetSiblingIndex(index < 0 ? 0 : index);
		active = false;
		friendsText.color = textDisabledColor;
		friendsAmountText.color = textDisabledColor;
		tabButton.sprite = parentUI.tabBgDark;
	}

	/// <summary>
	/// Only slots currently on display can update; out-of-range indexes and hidden offline slots
	/// return false.
	/// </summary>
	public override bool UpdateFaceAtIndex(int index)
	{
		if (friendList != null && index >= 0 && index < friendList.Count)
		{
			if (friendList[index].IsOnline() || showOfflineFriends)
			{
				return friendList[index].UpdateFaceSprite();
			}
		}
		return false;
	}

	/// <summary>
	/// The count includes cleared slots.
	/// </summary>
	public override int GetNumberOfSlots()
	{
		return friendList.Count;
	}
}
