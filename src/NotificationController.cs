/*
 * Shows short text notifications, either at a map point in the world or under the root UI, and
 * holds back a repeat of the same notification for half a second. Each request first checks a
 * cooldown list, then builds its text from the notification type, optionally using parameters that
 * SetParametersAndMakeNotification stages in a shared list and clears afterwards. World
 * notifications reuse a ring of ten pooled objects that are created on first use, while UI
 * notifications are instantiated fresh every time. Start must run before any world notification,
 * because it allocates the pool arrays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

public class NotificationController : MonoBehaviour
{
	/// <summary>
	/// Every member has an explicit integer value, so the numbers stay the same if members are
	/// reordered. GetNotificationText maps each type to its text, and a type it does not list falls
	/// through to the default placeholder string.
	/// </summary>
	public enum NotificationType {
		InventoryFull = 0,
		InventoryFullWhenTakingLockWorldKey = 1,
		InvalidDropPosition = 2,
		BackgroundChangeFailedNoRights = 3,
		NoRights = 4,
		StackFull = 5,
		CrossBreed = 6,
		LockWorldPlayerGotRights = 7,
		LockWorldPlayerLoseRights = 8,
		LockSmallPlayerGotRights = 9,
		LockSmallPlayerLoseRights = 10,
		ValidateError = 11,
		MaintenanceStarting = 12,
		NotValidWorldName = 13,
		TooManyPlayersInServer = 14,
		TooManyPlayersInWorld = 15,
		UserIsBanned = 16,
		Owner = 17,
		WearablesOnly = 18,
		ItemInUse = 19,
		MustBeEmpty = 20,
		ItemLimitReached = 21,
		TryingToMessWithAnAdmin = 22,
		AdminLockedWorld = 23,
		LockRightsAmountLimitReached = 24,
		FriendsAlready = 25,
		FriendAlreadyRequested = 26,
		FriendRequestsFullOtherPlayer = 27,
		FriendListFull = 28,
		FriendListFullOtherPlayer = 29,
		FriendCounterRequest = 30,
		FriendRequestMissing = 31,
		WorldLockTradeYourExperienceLevelTooLow = 32,
		WorldLockTradePlayerExperienceLevelTooLow = 33,
		ItemLimitReachedInMapPoint = 34,
		END_OF_ENUM = 35,
		CanNotAccessNow = 36,
		Error = 37,
		InvalidName = 38,
		ReportLocationIsInSameWorld = 39,
		ReportedPlayerIsInMenus = 40,
		ReportedPlayerIsInSameWorld = 41,
		ReportedPlayerIsOffline = 42
	}

	/// <summary>
	/// Holds the parameters that SetParametersAndMakeNotification stages for GetNotificationText.
	/// It is null until the first staged call. Owner checks for null or empty, but CrossBreed reads
	/// element 0 directly, so it expects a parameter to be present.
	/// </summary>
	private List<string> notificationParameters;

    /// <summary>
    /// A cooldown record: the notification type, the earliest time the same notification may appear
    /// again, and the map point for world notifications.
    /// </summary>
    public struct DoNotInstantiate
    {
        public NotificationType notificationType;
        public DateTime doNotInstantiateBeforeThisTime;
        public BasicTypes.Vector2i mapPoint;

        public DoNotInstantiate(NotificationType notificationType, DateTime doNotInstantiateBeforeThisTime, BasicTypes.Vector2i mapPoint)
        {
            this.notificationType = notificationType;
            this.doNotInstantiateBeforeThisTime = doNotInstantiateBeforeThisTime;
            this.mapPoint = mapPoint;
        }

        /// <summary>
        /// Used for UI notifications, whose check ignores the map point, so the point is just set
        /// to zero.
        /// </summary>
        public DoNotInstantiate(NotificationType notificationType, DateTime doNotInstantiateBeforeThisTime)
        {
            this.notificationType = notificationType;
            this.doNotInstantiateBeforeThisTime = doNotInstantiateBeforeThisTime;
            mapPoint = BasicTypes.Vector2i.GetZero();
        }
    }

	public GameObject notificationPrefab;
	public GameObject notificationUIPrefab;

	/// <summary>
	/// These three arrays run in parallel and are indexed by notificationsIndex. The cached
	/// components spare a GetComponent call each time a slot is reused.
	/// </summary>
	private GameObject[] notifications;
	private TextMeshPro[] notificationTextMeshPros;
	private DestroyTextAnimation[] notificationDestroyTextAnimation;
    private int notificationsIndex = 0;

    /// <summary>
    /// Separate cooldown lists for world and UI notifications. An entry is removed only when a
    /// later check for the same notification finds it expired.
    /// </summary>
    private List<DoNotInstantiate> doNotInstantiate = new List<DoNotInstantiate>();
    private List<DoNotInstantiate> doNotInstantiateUI = new List<DoNotInstantiate>();
    private float doNotInstantiateDelay = 0.5f;
    /// <summary>
    /// When false, both checks let every request through.
    /// </summary>
    private bool useDoNotInstantiate = true;

	/// <summary>
	/// Size of the world notification pool. It is read only in Start, so changing it later has no
	/// effect.
	/// </summary>
	private int notificationsAmount = 10;

	// Use this for initialization
	void Start ()
	{
		notifications = new GameObject[notificationsAmount];
		notificationTextMeshPros = new TextMeshPro[notificationsAmount];
		notificationDestroyTextAnimation = new DestroyTextAnimation[notificationsAmount];
	}

	public void MakeNotification(NotificationType notificationType, BasicTypes.Vector2i mapPoint) {
		if (!CheckShouldDoNotification(notificationType, mapPoint)) {
			return;
		}
			
		DoNotification(notificationType, mapPoint);
	}

	/// <summary>
	/// Turns a WorldJoinResult into the notification of the same name. Any result not listed here
	/// shows nothing.
	/// </summary>
	public void MakeNotification(WorldJoinResult worldJoinResult, BasicTypes.Vector2i mapPoint) {
		switch (worldJoinResult) {
			case WorldJoinResult.MaintenanceStarting:
				MakeNotification (NotificationType.MaintenanceStarting, mapPoint);
				break;
			case WorldJoinResult.NotValidWorldName:
				MakeNotification (NotificationType.NotValidWorldName, mapPoint);
				break;
			case WorldJoinResult.TooManyPlayersInServer:
				MakeNotification (NotificationType.TooManyPlayersInServer, mapPoint);
				break;
			case WorldJoinResult.TooManyPlayersInWorld:
				MakeNotification (NotificationType.TooManyPlayersInWorld, mapPoint);
				break;
			case WorldJoinResult.UserIsBanned:
				MakeNotification (NotificationType.UserIsBanned, mapPoint);
				break;
			case WorldJoinResult.AdminLockedWorld:
				MakeNotification (NotificationType.AdminLockedWorld, mapPoint);
				break;
		}
	}

	/*
	 * Use if there is only UI container above Rect Transform.
	 */
	public void MakeUINotification(NotificationType notificationType, Transform parentTransform) {
		// Only the type is checked, so a recent UI notification of this type blocks it wherever
		// the new one would appear. The instance is placed at the parent's world position.
		if (!CheckShouldDoNotificationUI(notificationType)) {
			return;
		}
			
		DoNotificationUI(notificationType, parentTransform, parentTransform.position);
	}

	/// <summary>
	/// The cooldown check comes first, so a suppressed request never stages its parameters. For
	/// example, CrossBreed with {"Rose"} shows "Crossbred into Rose" after TextManager.GetText.
	/// </summary>
	public void SetParametersAndMakeNotification(NotificationType notificationType, BasicTypes.Vector2i mapPoint, string[] parameters) {
		if (!CheckShouldDoNotification(notificationType, mapPoint)) {
			return;
		}

		if (notificationParameters == null) {
			notificationParameters = new List<string>();
		}

		// Added to the shared list, which GetNotificationText reads during DoNotification. The
		// Clear afterwards keeps the next call from seeing stale values.
		notificationParameters.AddRange(parameters);

		DoNotification(notificationType, mapPoint);

		notificationParameters.Clear();
	}

	/// <summary>
	/// Most texts are literal keys passed through TextManager.GetText. CrossBreed and the level
	/// messages build the string before translating it, while Owner translates only the "Owner: "
	/// prefix and appends the raw name.
	/// </summary>
	private string GetNotificationText(NotificationType notificationType) {
		switch(notificationType) {
			case NotificationType.InventoryFull:
				return TextManager.GetText("Inventory Full!");
			case NotificationType.InventoryFullWhenTakingLockWorldKey:
				return TextManager.GetText("Inventory Full!");
			case NotificationType.InvalidDropPosition:
				return TextManager.GetText("Can't drop here!");
			case NotificationType.BackgroundChangeFailedNoRights:
				return TextManager.GetText("No rights to do that!");
			case NotificationType.NoRights:
				return TextManager.GetText("No rights to do that!");
			case NotificationType.StackFull:
				return TextManager.GetText("Stack Full!");
			case NotificationType.CrossBreed:
				return TextManager.GetText("Crossbred into " + notificationParameters[0]);
			case NotificationType.LockWorldPlayerGotRights:
				return TextManager.GetText("You now have rights to this world.");
			case NotificationType.LockWorldPlayerLoseRights:
				return TextManager.GetText("You no longer have rights to this world.");
			case NotificationType.LockSmallPlayerGotRights:
				return TextManager.GetText("You now have rights to a lock in this world.");
			case NotificationType.LockSmallPlayerLoseRights:
				return TextManager.GetText("Your rights to a lock was removed.");
			case NotificationType.ValidateError:
				return TextManager.GetText("There's something wrong with this portal!");
			case NotificationType.MaintenanceStarting:
				return TextManager.GetText("Servers are going down for maintenance break.");
			case NotificationType.NotValidWorldName:
				return TextManager.GetText("The world name you entered is not valid.");
			case NotificationType.TooManyPlayersInServer:
				return TextManager.GetText("There are too many players in the server.");
			case NotificationType.TooManyPlayersInWorld:
				return TextManager.GetText("There are too many players in the target world.");
			case NotificationType.UserIsBanned:
				return TextManager.GetText("You are banned.");
			case NotificationType.Owner:
				string ownerString = string.Empty;

				if (notificationParameters != null && notificationParameters.Count > 0) {
					ownerString = TextManager.GetText("Owner: ") + notificationParameters[0];
				}

				// Returns an empty string when no owner name was staged, which blanks the
				// notification text.
				return ownerString;
			case NotificationType.WearablesOnly:
				return TextManager.GetText("Wearables only.");
			case NotificationType.ItemInUse:
				return TextManager.GetText("Item already in use.");
			case NotificationType.MustBeEmpty:
				return TextManager.GetText("Must be empty!");
			case NotificationType.ItemLimitReached:
				return TextManager.GetText("World item limit reached!");
			case NotificationType.ItemLimitReachedInMapPoint:
				return TextManager.GetText("Location item limit reached!");
			case NotificationType.TryingToMessWithAnAdmin:
				return TextManager.GetText("No rights to do that!");
			case NotificationType.AdminLockedWorld:
				return TextManager.GetText("The world is currently locked.");
			case NotificationType.LockRightsAmountLimitReached:
				return TextManager.GetText("Limit reached!");
			case NotificationType.FriendsAlready:
				return TextManager.GetText("Already friends!");
			case NotificationType.FriendAlreadyRequested:
				return TextManager.GetText("Friend request already sent.");
			case NotificationType.FriendListFull:
				return TextManager.GetText("Friend list full!");
			case NotificationType.FriendListFullOtherPlayer:
				return TextManager.GetText("Player has too many friends!");
			case NotificationType.FriendCounterRequest:
				return TextManager.GetText("Matching request: Friend added!");
			case NotificationType.FriendRequestMissing:
				return TextManager.GetText("Friend request cancelled.");
			case NotificationType.FriendRequestsFullOtherPlayer:
				return TextManager.GetText("Player has too many friend requests!");
			// The default section sits above the last two cases, but C# matches cases regardless
			// of order, so the level-limit messages are still reached.
			default:
				return "Set text to this Notification";
			case NotificationType.WorldLockTradeYourExperienceLevelTooLow:
				// The required level comes from ConfigData at the time of the call and is embedded
				// before translation.
				return TextManager.GetText("You need to be at level " + ConfigData.worldLockTradeExperienceLevelLimit + ".");
			case NotificationType.WorldLockTradePlayerExperienceLevelTooLow:
				return TextManager.GetText("Player need to be at level " + ConfigData.worldLockTradeExperienceLevelLimit + ".");
		}
	}

	/// <summary>
	/// Shows a world notification in the pool slot at notificationsIndex, then moves the index on
	/// as a ring. With ten slots, the eleventh call reuses slot 0, which moves that object and
	/// restarts its animation even if it is still visible.
	/// </summary>
	private void DoNotification(NotificationType notificationType, BasicTypes.Vector2i mapPoint) {
		// A slot is created only the first time it is used, and its components are cached. Later
		// uses only reposition and reconfigure it.
		if (notifications [notificationsIndex] == null) {
			notifications [notificationsIndex] = Instantiate (notificationPrefab, ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint), notificationPrefab.transform.rotation);
			notificationTextMeshPros [notificationsIndex] = notifications [notificationsIndex].GetComponent<TextMeshPro> ();
			notificationDestroyTextAnimation [notificationsIndex] = notifications [notificationsIndex].GetComponent<DestroyTextAnimation> ();
		}

		notifications [notificationsIndex].transform.position = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint);
		notificationTextMeshPros [notificationsIndex].text = GetNotificationText (notificationType);
		// The animation is restarted before the object is activated, so a reused object replays
		// from the beginning.
		notificationDestroyTextAnimation [notificationsIndex].StartAnimation ();
		notifications [notificationsIndex].SetActive (true);

		notificationsIndex++;

		if (notificationsIndex >= notifications.Length) {
			notificationsIndex = 0;
		}

		// Records the cooldown for this exact type and map point, half a second from now.
		doNotInstantiate.Add (new DoNotInstantiate(notificationType, DateTime.Now.AddSeconds(doNotInstantiateDelay), mapPoint));
	}

	/// <summary>
	/// Each call instantiates a new object, so the pool and the world cooldown list play no part
	/// here.
	/// </summary>
	private void DoNotificationUI(NotificationType notificationType, Transform parentTransform, Vector3 position) {
		GameObject notification = Instantiate(notificationUIPrefab, position, notificationUIPrefab.transform.rotation);
		TextMeshProUGUI textMeshPro = notification.GetComponent<TextMeshProUGUI>();
		notification.transform.position = position;
		textMeshPro.text = GetNotificationText (notificationType);
		// The object is reparented to the shared root UI, not to the caller's transform.
		// SetAsLastSibling draws it above its current siblings.
		notification.transform.SetParent(ControllerHelper.rootUI.transform);
		notification.transform.SetAsLastSibling();

		doNotInstantiateUI.Add (new DoNotInstantiate(notificationType, DateTime.Now.AddSeconds(doNotInstantiateDelay)));
	}

	/// <summary>
	/// Looks only at the first entry with the same type and map point. If that entry's time is
	/// still in the future, the request is refused. Otherwise that one entry is removed and the
	/// request goes ahead. For example, a notification shown at time t is blocked at t+0.3s, and at
	/// t+0.6s the expired entry is removed, the notification is shown, and a new entry is added.
	/// </summary>
	private bool CheckShouldDoNotification(NotificationType notificationType, BasicTypes.Vector2i mapPoint) {
		if (useDoNotInstantiate) {
			for (int i = 0; i < doNotInstantiate.Count; i++) {
				if (notificationType == doNotInstantiate [i].notificationType) {
					if (mapPoint == doNotInstantiate [i].mapPoint) {
						if (doNotInstantiate [i].doNotInstantiateBeforeThisTime > DateTime.Now) {
							return false;
						} else {
							doNotInstantiate.RemoveAt (i);

							return true;
						}
					}
				}
			}

			// No matching entry means the notification has not been shown recently.
			return true;
		}

		return true;
	}

	/// <summary>
	/// Works the same way as CheckShouldDoNotification but matches on type alone, because UI
	/// cooldown records carry no meaningful map point.
	/// </summary>
	private bool CheckShouldDoNotificationUI(NotificationType notificationType) {
		if (useDoNotInstantiate) {
			for (int i = 0; i < doNotInstantiateUI.Count; i++) {
				if (notificationType == doNotInstantiateUI [i].notificationType) {
					if (doNotInstantiateUI [i].doNotInstantiateBeforeThisTime > DateTime.Now) {
						return false;
					} else {
						doNotInstantiateUI.RemoveAt (i);

						return true;
					}
				}
			}

			return true;
		}

		return true;
	}
}
