/*
 * Builds a grid of facial expression buttons inside a scroll view on the first enable, sizing the
 * cells from the item slot prefab for the current screen. Each button is locked when the player's
 * experience level is below the level the expression needs; admins get every button unlocked.
 * Later enables and experience level changes refresh the lock state of the existing buttons.
 * Clicking a locked button shows a notice that fades out over three seconds, and scrolling hides
 * it early.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class ExpressionsUI: MonoBehaviour
{
	public static readonly float expressionsButtonHeight = 192;

	public GameObject buttonPrefab;
	public GameObject selectionRectangle;
	public Transform viewPort;
	public AnimationConfig[] supportedAnimations;
	public GameObject lockedNotification;

	private GameObject selectedExpression;
	private readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private RectTransform bg;
	private ScrollRect expressionsScroll;
	private GridLayoutGroup expressionsGridLayoutGroup;

	private AnimationNames currentAnimation;
	private bool isInitialized;

	private ITween<Vector3> expressionsTween;
	private ITween<float> notificationTween;
	private System.Collections.Generic.Dictionary<AnimationNames, FacialExpressionButton> buttons = new System.Collections.Generic.Dictionary<AnimationNames, FacialExpressionButton>();

	#region Control

	void Start()
	{
		StaticPlayer.playerData.OnExperienceLevelChange += HandleLockStatusUpdate;
	}

	void OnDestroy()
	{
		StaticPlayer.playerData.OnExperienceLevelChange -= HandleLockStatusUpdate;

		foreach(var pair in buttons)
		{
			pair.Value.facialButtonClicked -= HandleNotificationShow;
		}

		expressionsScroll.onValueChanged.RemoveAllListeners();
	}

	private void HandleLockStatusUpdate(int xp)
	{
		var faciallist = ConfigData.GetFacialExpressionList();
		foreach (var item in faciallist)
		{
			// Recomputes each lock from the stored experience level alone, not from the passed
			// value; the dictionary already holds every key because the first OnEnable added one
			// button per entry.
			buttons[item.Key].SetFacialExpression(item.Key, StaticPlayer.playerData.experienceLevel < item.Value.experienceNeeded);
		}
	}

	void OnEnable()
	{
		// Buttons are created only once, since a repeated buttons.Add with the same key would
		// throw, so later enables just refresh the locks.
		if(isInitialized)
		{
			HandleLockStatusUpdate(0);
			return;
		}
		
		int sizeOfSlot = BaseMenuUI.GetSizeOfSlotInPixels(Screen.width, Screen.height); 
		GameObject itemSlotPrefab = ControllerHelper.rootUI.GetItemSlotPrefab(sizeOfSlot);
		Vector2 buttonSize = itemSlotPrefab.transform.FindChild("Button").GetComponent<RectTransform> ().sizeDelta;
		float buttonScale = itemSlotPrefab.transform.FindChild ("Button").transform.localScale.x;
		expressionsScroll = viewPort.parent.GetComponent<ScrollRect> ();
		expressionsGridLayoutGroup = viewPort.GetComponentInChildren<GridLayoutGroup> ();
		// A 100x100 slot button at scale 1.5 gives 150x150 cells.
		expressionsGridLayoutGroup.cellSize = buttonSize * buttonScale;
		RectOffset padding = expressionsGridLayoutGroup.padding;
		// Horizontal padding is four spacings times the global factor, so a spacing of 10 with a
		// factor of 0.5 gives 20 pixels on each side.
		int newPadding = ( int ) ( expressionsGridLayoutGroup.spacing.x * 4 * BaseMenuUI.globalScaleFactor );
		expressionsGridLayoutGroup.padding.right = newPadding;
		padding.left = newPadding;


		// The scroll keeps its width, and its height fits one row of cells plus 5% slack.
		expressionsScroll.GetComponent<RectTransform> ().sizeDelta = new Vector2 (expressionsScroll.GetComponent<RectTransform> ().sizeDelta.x, buttonSize.y * buttonScale * 1.05f);
		var faciallist = ConfigData.GetFacialExpressionList();
		lockedNotification.SetActive(false);

		foreach(var item in faciallist)
		{
			GameObject go = Instantiate(buttonPrefab);

			go.transform.SetParent(viewPort.GetChild(0));
			go.transform.localScale = Vector3.one * buttonScale;
			FacialExpressionButton button = go.GetComponent<FacialExpressionButton>();

			button.facialButtonClicked = HandleNotificationShow;

			bool isLocked = true;

			// The admin status is compared as an integer, and any value of 1 or more unlocks every
			// expression.
			if ((int)StaticPlayer.playerData.playerAdminStatus >= 1)
				isLocked = false;
			else
				isLocked = StaticPlayer.playerData.experienceLevel < item.Value.experienceNeeded;

			button.SetFacialExpression(item.Key, isLocked);
			button.SetLevelInfo(item.Value.experienceNeeded);
			buttons.Add(item.Key, button);
		}


		// Any scroll movement hides the notice.
		expressionsScroll.onValueChanged.AddListener (HandleNotificationHide);
		isInitialized = true;
	}

	#endregion 

	#region Notification Handling

	void HandleNotificationHide(Vector2 v)
	{
		// Does nothing until a notice has been shown at least once.
		if(notificationTween != null)
		{
			notificationTween.stop(false);
			lockedNotification.SetActive(false);
		}
	}

	void HandleNotificationShow(FacialExpressionButton button)
	{
		if(button.IsLocked())
		{
			lockedNotification.SetActive(true);
			CanvasGroup cg = lockedNotification.GetComponent<CanvasGroup>();
			cg.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TextManager.GetText("XP Level " + button.GetLevelValue() + " Required");


			// A running fade is stopped first, so only one tween drives the notice's alpha.
			if(notificationTween != null)
				notificationTween.stop(false);

			notificationTween = cg.ZKalphaTo(0, 3);
			notificationTween.setFrom(1);

			notificationTween.setCompletionHandler(HandleNotificationComplete);
			notificationTween.start();

			// Under the button, (0, -116) places the notice below the clicked button. Moving it
			// back under this panel keeps that world position, since SetParent defaults to keeping
			// world position.
			cg.transform.SetParent(button.transform);

			RectTransform rect = cg.GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(0, -116);
			rect.SetParent(transform);
		}
	}

	void HandleNotificationComplete(ITween<float> tween)
	{
		// Hides the notice once the fade reaches zero.
		lockedNotification.SetActive(false);
	}

	#endregion

	/// <summary>
	/// Holds serialized per-animation settings that are edited in the inspector through
	/// supportedAnimations.
	/// </summary>
	[System.Serializable]
	public class AnimationConfig
	{
		public AnimationNames animationName;
		public bool isLocked;
		public bool isFavorite;
		public float unlockValue;
	}


}
