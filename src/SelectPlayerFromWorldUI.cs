/*
 * Shows a popup listing the other network players, sorted by name, so one can be picked as a world
 * lock trade partner. Callers first call the static SetSelectPlayerFromWorldForLockTradeUIValues
 * to store the callback, header text, map point and calling menu, then open the menu, whose
 * refresh rebuilds the rows from a template child. While visible, Update rebuilds the list on a
 * timer and closes the popup once ShouldCloseMenuByPlayerValues holds for the stored map point.
 * Face images are filled by a coroutine spread over frames, or deferred until the show tween
 * completes when the object is inactive. Clicking a row checks the player's experience level,
 * closes the popup, invokes the stored callback with the player id and then clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using System;
using TMPro;

public class SelectPlayerFromWorldUI : BaseMenuUI
{
	/// <summary>
	/// Static, so the values stored by the static setter are read by whichever instance refreshes
	/// next.
	/// </summary>
	private static string topic = string.Empty;
	
	private static int screenWidth = 0;
	private static int screenHeight = 0;

	private Button closeButton;

	private RectTransform popupBG;
	private Transform headerBG;
	private RectTransform bodyBG;
	private RectTransform scrollView;

	private TextMeshProUGUI topicText;

	private GameObject cloneableScrollElement;

	private UISpriteStorage uiSpriteStorage;

	private readonly static Vector3 hiddenScale = globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	private ITween<Vector3> selectPlayerFromWorldUITween = null;

	private float basicScaleFactor;

	/// <summary>
	/// Countdown to the next list rebuild; DoVisualRefresh and Update reset it to
	/// listUpdateInterval.
	/// </summary>
	private static float updateTimer = 0;
	
	private const string elementName = "Element";
	private static SelectPlayerFromWorldType currentMenuType = SelectPlayerFromWorldType.SelectForLockTrade;
	private static BasicTypes.Vector2i currentMapPoint;
	private static BaseMenuUI callerMenu = null;

	private static Action<string> positiveAction = null;
	private Action showCompletedCoroutineAction;

	private bool updatingFaces;
	private Coroutine faceUpdateCoroutine;

	public SelectPlayerFromWorldUI()
	{

	}

	/// <summary>
	/// The timer only runs while no face pass is active, so a rebuild is postponed until the
	/// current pass ends. The timer resets even when the menu is not visible, which skips that
	/// rebuild.
	/// </summary>
	void Update()
	{
		if (!updatingFaces)
		{
			updateTimer -= Time.deltaTime;
		}			

		if (updateTimer < 0)
		{
			updateTimer = listUpdateInterval;

			if (tweenState == MenuTweenState.Visible)
			{
				PopulateScrollList();
			}
		}

		// Checked every frame, independent of the rebuild timer.
		if (ShouldCloseMenuByPlayerValues(currentMapPoint))
		{
			CloseByNegative();
		}
	}

	/// <summary>
	/// Walks the content children and reads the player id back from each row name written by
	/// UpdateScrollElementData ("Element " plus id and name joined by ';'). Names that don't split
	/// into exactly two space-separated parts are skipped.
	/// </summary>
	IEnumerator UpdateFaces()
	{
		if (updatingFaces)
			yield break;

		updatingFaces = true;

		var scrollElementsParent = cloneableScrollElement.transform.parent;
		int totalFaces = scrollElementsParent.childCount;
		int i = 0;
		for (; i < totalFaces; i++)
		{
			var tempChild = scrollElementsParent.GetChild(i);
			if (tempChild.name.StartsWith(elementName))
			{
				string[] elementNameSplitted = tempChild.name.Split(' ');
				if (elementNameSplitted.Length != 2)
				{
					continue;
				}

				string[] playerIdAndName = PlayerIdNameHelper.SplitCombined(elementNameSplitted[1]);
				if (playerIdAndName.Length != 2)
				{
					continue;
				}

				// The local player's own id resolves to StaticPlayer data, other ids to
				// NetworkPlayers; a null result leaves the face unchanged.
				var targetPlayer = playerIdAndName[0].Equals(StaticPlayer.playerData.playerId) ? StaticPlayer.playerData : NetworkPlayers.GetNetworkPlayerData(playerIdAndName[0]);
				if (targetPlayer != null)
					ControllerHelper.playerRenderingForHeadImage.Activate(targetPlayer, tempChild.Find("PlayerFace").GetComponent<Image>());
			}
			// Pacing runs after every child, template included. With a setting of 0.25, 1f / 0.25
			// gives 4 frames waited per child; with 3, it yields when i % 3 == 0, i.e. after
			// children 0, 3, 6.
			if (ConfigData.playerListFacesUpdatedPerFrame < 1)
			{
				int framesToWait = (int)(1f / ConfigData.playerListFacesUpdatedPerFrame);
				for (int j = 0; j < framesToWait; j++)
				{
					yield return null;
				}
			}
			else if (i % ConfigData.playerListFacesUpdatedPerFrame == 0)
			{
				yield return null;
			}
		}

		// Only reached when the pass finishes; when the coroutine is stopped, the callers of
		// StopFaceUpdate reset this flag themselves.
		updatingFaces = false;
	}

	/// <summary>
	/// When the object is inactive a coroutine cannot start, so a single deferred action is stored
	/// and run once by ShowCompleted.
	/// </summary>
	public void StartFaceUpdate()
	{
		if (gameObject.activeSelf)
		{
			if (!updatingFaces)
				faceUpdateCoroutine = StartCoroutine(UpdateFaces());
		}
		else
		{
			if (showCompletedCoroutineAction == null)
			{
				showCompletedCoroutineAction = new Action(() =>
				{
					if (!updatingFaces)
						faceUpdateCoroutine = StartCoroutine(UpdateFaces());
				});
			}
		}
	}

	/// <summary>
	/// Leaves updatingFaces as is; callers reset it.
	/// </summary>
	private void StopFaceUpdate()
	{
		if (faceUpdateCoroutine != null)
		{
			StopCoroutine(faceUpdateCoroutine);
			faceUpdateCoroutine = null;
		}
	}

	protected override void FindOwnComponents()
	{
		closeButton = FindComponent<Button>("CloseButton");

		topicText = FindComponent<TextMeshProUGUI>("HeaderText");

		cloneableScrollElement = FindGameObject("BodyBG/Viewport/Content/CloneableElement");

		popupBG = FindComponent<RectTransform>("PopupBG");
		headerBG = FindComponent<Transform>("HeaderBG");
		bodyBG = FindComponent<RectTransform>("BodyBG");
		// Both fields point at the BodyBG object, so AdjustHeight's scrollView resize acts on
		// BodyBG.
		scrollView = FindComponent<RectTransform>("BodyBG");

		uiSpriteStorage = ControllerHelper.uiSpriteStorage;
	}

	protected override void SetupMenu(int width, int height)
	{
		screenWidth = width;
		screenHeight = height;

		basicScaleFactor = globalScaleFactor;
		visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);
		// Example: a scale factor of 0.4 gives 0.5, clamped to 0.6; 0.95 gives 1.05, clamped to 1.
		// AdjustHeight multiplies the current sizes, so each setup call compounds on the previous
		// one.
		AdjustHeight(Mathf.Clamp(basicScaleFactor + 0.1f, 0.6f, 1f));

		updatingFaces = false;
		showCompletedCoroutineAction = null;
	}

	public override void DoVisualRefresh()
	{
		if (updatingFaces)
		{
			StopFaceUpdate();
			updatingFaces = false;
		}

		// Starts from the hidden scale so the show tween grows the popup from there.
		transform.localScale = hiddenScale;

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

	/// <summary>
	/// Waits one frame, then tweens; the completion handler recovers the instance from the tween
	/// context.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;

		Action<ITween<Vector3>> postAnimation = tween =>
		{
			var instance = (SelectPlayerFromWorldUI)tween.context;
			instance.HideCompleted();
		};

		SelectPlayerFromWorldUIAnimation(hiddenScale, MenuTweenState.Hidden, false, postAnimation);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;

		Action<ITween<Vector3>> postAnimation = tween =>
		{
			var instance = (SelectPlayerFromWorldUI)tween.context;
			instance.ShowCompleted();
		};

		SelectPlayerFromWorldUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, postAnimation);
	}

	/// <summary>
	/// The forced path sets the state and scale directly and stops any running tween; no completion
	/// handler runs on it, so ShowCompleted and HideCompleted are not called.
	/// </summary>
	private void SelectPlayerFromWorldUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;

			if(selectPlayerFromWorldUITween != null)
				selectPlayerFromWorldUITween.stop(true);

			transform.localScale = newLocalScale;
			return;
		}

		tweenState = MenuTweenState.Tweening;
		selectPlayerFromWorldUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this)
			.setCompletionHandler(doAfterTween);
		selectPlayerFromWorldUITween.start();
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs the face update deferred by StartFaceUpdate, once.
	/// </summary>
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;

		if(showCompletedCoroutineAction != null)
		{
			showCompletedCoroutineAction();
			showCompletedCoroutineAction = null;
		}
	}

	/// <summary>
	/// Must be called before the menu opens; the refresh reads the topic and Update reads the map
	/// point.
	/// </summary>
	public static void SetSelectPlayerFromWorldForLockTradeUIValues(Action<string> positiveAfterSelectionAction, BasicTypes.Vector2i mapPoint, BaseMenuUI caller = null)
	{
		currentMenuType = SelectPlayerFromWorldType.SelectForLockTrade;

		topic = TextManager.GetText("Suggest trade with");
		positiveAction = positiveAfterSelectionAction;
		callerMenu = caller;
		currentMapPoint = mapPoint;
	}

	/// <summary>
	/// Stops any face pass before the rows are destroyed, then removes every row named
	/// "Element...". The template keeps its own name and survives.
	/// </summary>
	private void ClosePopup()
	{
		if (updatingFaces)
		{
			StopFaceUpdate();
			updatingFaces = false;
		}

		ControllerHelper.rootUI.OnOrOffMenu(typeof(SelectPlayerFromWorldUI));

		ClearScrollList();

		//if caller is set
		if(callerMenu != null)
		{
			//if black veil is not showing then show it at the caller's sibling index
			if(ControllerHelper.rootUI.blackVeilTweenStates[GetBlackVeilLayer()] != RootUI.BlackVeilTweenState.Showing)
			{
				// Restores the veil at the caller's sibling index so the calling menu stays
				// covered as before.
				ControllerHelper.rootUI.ShowBlackVeil(true, callerMenu.transform.GetSiblingIndex(), 0);
			}
			
			callerMenu = null;
		}
	}

	/// <summary>
	/// childIndex alternates the row background: odd indices pass true, even ones false.
	/// </summary>
	void UpdateScrollElementData(Transform elementParent, string playerIdAndName, int childIndex)
	{
		var playerIdSplitted = PlayerIdNameHelper.SplitCombined(playerIdAndName);

		elementParent.Find("Name").GetComponent<TextMeshProUGUI>().text = playerIdSplitted[1];

		string worldNameText = TextManager.GetText("in this world");

		elementParent.Find("Location").GetComponent<TextMeshProUGUI>().text = worldNameText;

		Button elementButton = elementParent.Find("Button").GetComponent<Button>();
		// Rows are reused between rebuilds, so old click handlers are removed before binding the
		// current player id.
		elementButton.onClick.RemoveAllListeners();
		elementButton.onClick.AddListener(() => PlayerSelectedClicked(playerIdSplitted[0]));

		if (uiSpriteStorage != null)
		{
			elementParent.Find("Button").GetComponent<Image>().sprite = uiSpriteStorage.GetScrollElementsBG(!((childIndex % 2) == 0)); //set sprite bg
		}

		// The name is what UpdateFaces and ClearScrollList match on, so its format must stay in
		// step with both.
		elementParent.name = elementName + " " + playerIdSplitted[0] + ";" + playerIdSplitted[1];
	}

	/// <summary>
	/// Child 0 of the content is taken to be the template; rows are children 1 and up. Example:
	/// with 5 children and 2 players, children 3 and 4 are disabled and children 1 and 2 are
	/// reused; with 1 child and 2 players, two clones are created.
	/// </summary>
	private void PopulateScrollList()
	{
		if (cloneableScrollElement != null)
		{
			// The template is active while cloning so clones start active, then hidden again at
			// the end.
			cloneableScrollElement.SetActive(true);

			Transform invRelationsParent = cloneableScrollElement.transform.parent;

			var inRangePlayers = NetworkPlayers.GetPlayerIdAndNameOfOtherPlayers();

			inRangePlayers.Sort((x, y) => x.playerName.CompareTo(y.playerName));

			//disable extra objects
			if (invRelationsParent.childCount - 1 > inRangePlayers.Count)
			{
				for (int i = inRangePlayers.Count; i < invRelationsParent.childCount - 1; i++)
				{
					invRelationsParent.GetChild(i + 1).gameObject.SetActive(false);
				}
			}

			for (int i = 0; i < inRangePlayers.Count; i++)
			{
				var playerIdAndName = PlayerIdNameHelper.CombineIdAndName(inRangePlayers[i].playerId, inRangePlayers[i].playerName);
				
				GameObject elementParent = null;

				if (invRelationsParent.childCount - 1 < i + 1)
				{
					elementParent = Instantiate(cloneableScrollElement);
					elementParent.transform.SetParent(invRelationsParent);
					elementParent.transform.localScale = cloneableScrollElement.transform.localScale;
				}
				else
				{
					elementParent = invRelationsParent.GetChild(i + 1).gameObject;
				}

				UpdateScrollElementData(elementParent.transform, playerIdAndName, i + 1);

				elementParent.gameObject.SetActive(true);
			}

			cloneableScrollElement.SetActive(false);
		}

		StartFaceUpdate();
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so indexing by the original count stays valid
	/// while iterating.
	/// </summary>
	private void ClearScrollList()
	{
		var parent = cloneableScrollElement.transform.parent;

		int count = parent.childCount;
		for (int i = 0; i < count; i++)
		{
			var tempChild = parent.GetChild(i);
			if (tempChild.name.StartsWith(elementName))
			{
				Destroy(tempChild.gameObject);
			}
		}
	}

	private void AdjustHeight(float scaleMultiplier)
	{
		popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, popupBG.sizeDelta.y * scaleMultiplier);
		headerBG.localPosition = new Vector3(headerBG.localPosition.x, headerBG.localPosition.y * scaleMultiplier, headerBG.localPosition.z);

		scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, scrollView.sizeDelta.y * scaleMultiplier);

		closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, closeButton.transform.localPosition.y * scaleMultiplier, closeButton.transform.localPosition.z);

		topicText.transform.localPosition = new Vector3(topicText.transform.localPosition.x, topicText.transform.localPosition.y * scaleMultiplier, topicText.transform.localPosition.z);
	}

	public override void HardwareBackButtonPressed()
	{
		CloseByNegative();
	}

	/// <summary>
	/// The player is looked up again at click time; one who is gone or below the level limit leaves
	/// the popup open.
	/// </summary>
	public void PlayerSelectedClicked(string playerId)
	{
		if (!ShouldWeHandleButtonPress()) //call shouldwehandlebuttonpress, since this has animation
			return;

		ControllerHelper.audioManager.PlayButtonClick();

		var networkPlayer = NetworkPlayers.GetNetworkPlayerData(playerId);
		if (networkPlayer == null)
			return;
		if(networkPlayer.GetPlayerExperienceLevel() < ConfigData.worldLockTradeExperienceLevelLimit)
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.WorldLockTradePlayerExperienceLevelTooLow, transform);
			return;
		}

		// The popup closes before the callback runs, and the callback is cleared only afterwards.
		ClosePopup();

		if (positiveAction != null)
		{
			positiveAction(playerId);
		}

		ClearStaticDataAfterButtonPress();
	}

	public void CloseButtonClicked()
	{
		if (!ShouldWeHandleButtonPress()) //call shouldwehandlebuttonpress, since this has animation
			return;

		ControllerHelper.audioManager.PlayButtonClick();

		CloseByNegative();
	}

	/// <summary>
	/// Closing without a selection never invokes the callback; it is just cleared.
	/// </summary>
	private void CloseByNegative()
	{
		ClosePopup();

		ClearStaticDataAfterButtonPress();
	}

	private void ClearStaticDataAfterButtonPress()
	{
		positiveAction = null;
	}
}
