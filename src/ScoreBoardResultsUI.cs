/*
 * Shows the race scoreboard popup for one map point. The player-data cache, the local best time
 * and the map point are static, so they are shared by every instance and stay set between
 * openings. DoVisualRefresh redraws from the cache, then UpdateScores registers
 * RefreshScoreBoardData as the network callback and requests fresh data; the reply merges into the
 * cache and redraws the list only if this popup is topmost. RefreshUI pairs the world's race
 * scores with cached player data to fill a reusable list of slots. SetupPlayerSlot shows an extra
 * row with the local best time when the player is not on the board, and UpdateHeight shrinks the
 * scroll area to make room for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using BasicTypes;

public class ScoreBoardResultsUI : BaseMenuUI {
	private struct RemoteData {
		public string name;
		public PlayerData pd;
	}

	private static readonly string headerText = "Scoreboard";
	private static readonly string noScoresText = "This Scoreboard has no scores recorded yet.\nA player needs to go through Start and Finish points to get a score recorded.";

	private TextMeshProUGUI headerLabel = null;
	private TextMeshProUGUI noScoresLabel = null;
	private RectTransform headerBG = null;
	private RectTransform popupBG = null;
	private RectTransform bodyBG = null;
	private RectTransform scoresGroup = null;
	private RectTransform scoresViewport = null;
	private RectTransform scoresContainer = null;
	private ScoreBoardSlot playerExtraSlot = null;
	private Button closeButton = null;
	[SerializeField]
	public GameObject scoreBoardSlotPrefab = null;
	[SerializeField]
	public Sprite playerSlotBG = null;


	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

	/// <summary>
	/// Set in SetupMenu from the global scale factor and used as the target of the show tween.
	/// </summary>
	private static Vector3 visibleScale = Vector3.one;

	/// <summary>
	/// Set through SetScoreBoardResultsUIValues; it is used for the permission check and for score
	/// removal requests.
	/// </summary>
	private static Vector2i mapPoint;

	private ITween<Vector3> scaleUITween;

	private List<ScoreBoardSlot> scoreSlots = new List<ScoreBoardSlot>();

	/// <summary>
	/// Captured once in SetupMenu, before any height changes, so UpdateHeight recomputes from these
	/// baselines instead of compounding earlier edits.
	/// </summary>
	private float defaultScoresGroupY;
	private float defaultScoresGroupH;
	private float defaultViewportH;
	private float scaleMultiplier;

	/// <summary>
	/// Keyed by user id; later data for the same id overwrites the entry, and this class never
	/// removes entries.
	/// </summary>
	private static Dictionary<string, RemoteData> scoreBoardPlayerDatas = new Dictionary<string, RemoteData>();
	/// <summary>
	/// double.MaxValue stands for "no local time recorded yet".
	/// </summary>
	private static double localBestTime = double.MaxValue;

	/// <summary>
	/// Paths are relative to this menu's transform; the player slot wraps an existing child instead
	/// of a prefab instance.
	/// </summary>
	protected override void FindOwnComponents() {
		headerLabel = FindComponent<TextMeshProUGUI>(transform, "HeaderText");
		noScoresLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/BodyBG/ScoresGroup/NoScoresLabel");
		headerBG = FindComponent<RectTransform>(transform, "HeaderBG");
		popupBG = FindComponent<RectTransform>(transform, "PopupBG");
		bodyBG = FindComponent<RectTransform>(transform, "PopupBG/BodyBG");
		scoresGroup = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/ScoresGroup");
		scoresViewport = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/ScoresGroup/Viewport");
		scoresContainer = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/ScoresGroup/Viewport/Content");
		closeButton = FindComponent<Button>(transform, "PositiveButton");
		RectTransform pSlotGO = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/PlayerSlot");
		playerExtraSlot = new ScoreBoardSlot(pSlotGO);
	}

	/// <summary>
	/// With a global scale factor of 0.7, 2.1 px is taken off the group height, and the multiplier
	/// becomes clamp(0.8) = 0.8. A factor of 0.4 clamps to 0.6 and a factor of 1.0 clamps to 1.0.
	/// </summary>
	protected override void SetupMenu(int width, int height) {
		float gsf = globalScaleFactor;
		visibleScale = new Vector3(gsf, gsf, 1.0f);

		defaultScoresGroupY = scoresGroup.anchoredPosition.y;
		float yShrinky = 7.0f * (1 - gsf); // manually calculated for lower resolutions
		defaultScoresGroupH = scoresGroup.sizeDelta.y - yShrinky;
		defaultViewportH = scoresViewport.sizeDelta.y;
		scaleMultiplier = Mathf.Clamp(gsf + 0.1f, 0.6f, 1.0f);
		AdjustHeight(scaleMultiplier);
	}

	/// <summary>
	/// Starts from the hidden scale so the show tween grows the popup. The list is first drawn from
	/// cached data; fresh data redraws it later through the network callback.
	/// </summary>
	public override void DoVisualRefresh() {
		gameObject.SetActive(true);
		transform.localScale = hiddenScale;
		headerLabel.text = headerText;
		noScoresLabel.text = noScoresText;
		RefreshUI();
		SetupPlayerSlot();
		UpdateScores();
	}

	public override bool DoesMenuNeedBlackVeil() {
		return true;
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false) {
		yield return null;
		// Waits one frame before tweening; the handler casts the tween context back to this menu
		// because setContext stores it.
		DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, tween => ((ScoreBoardResultsUI)tween.context).HideCompleted());
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false) {
		yield return null;
		DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, tween => ((ScoreBoardResultsUI)tween.context).ShowCompleted());
	}

	/// <summary>
	/// The forced path stops any running tween and sets the scale at once. The normal path marks
	/// the menu as Tweening until the completion handler sets the final state.
	/// </summary>
	private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween) {
		if (forced) {
			tweenState = newState;
			if (scaleUITween != null && scaleUITween.isRunning()) {
				scaleUITween.stop(true, true);
			}
			transform.localScale = newLocalScale;
		} else {
			tweenState = MenuTweenState.Tweening;
			scaleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			scaleUITween.start();
		}
	}

	/// <summary>
	/// Deactivates the popup and asks the world buttons to refresh.
	/// </summary>
	void HideCompleted() {
		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive(false);
		if (ControllerHelper.worldButtonsUI != null) {
			ControllerHelper.worldButtonsUI.ForceUpdate();
		}
	}

	void ShowCompleted() {
		tweenState = MenuTweenState.Visible;
	}

	public static void UpdateScores() {
		// The handler is assigned rather than added, so it replaces any earlier one before the
		// request is sent.
		ControllerHelper.networkClient.actionGetScoreBoardPlayerDatas = RefreshScoreBoardData;
		OutgoingMessages.GetScoreBoardData();
	}

	public static void ResetLocalTime() {
		localBestTime = double.MaxValue;
	}

	/// <summary>
	/// Keeps only the smallest time: 12.5 after 14.0 is stored, and a later 13.0 is ignored.
	/// </summary>
	public static void UpdateLocalBestTime(double newTime) {
		if (newTime < localBestTime) {
			localBestTime = newTime;
		}
	}

	/// <summary>
	/// Null arrays abort the whole update. Mismatched lengths are logged but still processed up to
	/// the shortest array: with 3 ids and 2 names, only the first two entries are cached.
	/// </summary>
	public static void RefreshScoreBoardData(string[] ids, string[] names, PlayerData[] playerDatas) {
		if (ids == null || names == null || playerDatas == null) {
			Debug.LogError("Faulty score board data NULL: ids == null: " + (ids == null) + " namess == null: " + (names == null) + " playerDatas == null: " + (playerDatas == null));
			return;
		}
		if (ids.Length != names.Length || ids.Length != playerDatas.Length) {
			Debug.LogError("Faulty score board data, id, name and playerData amounts don't match.");
		}
		for (int i = 0; i < ids.Length; i++) {
			if (i < names.Length && i < playerDatas.Length) {
				scoreBoardPlayerDatas[ids[i]] = new RemoteData { name = names[i], pd = playerDatas[i] };
			}
		}
		if (ControllerHelper.rootUI != null) {
			// The cache is filled either way, but the list is only redrawn when this popup is the
			// topmost menu.
			if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ScoreBoardResultsUI)) {
				ControllerHelper.rootUI.GetUIElementOfType<ScoreBoardResultsUI>().RefreshUI();
			}
		}
	}

	public void RefreshUI() {
		// fill UI with data from ControllerHelper.worldController.world.GetRaceScores();
		if (scoreBoardPlayerDatas != null) {
			// Score i is shown in slot i; slots are created as needed and reused across refreshes.
			List<World.ScorePair> scorePairs = ControllerHelper.worldController.world.GetRaceScores();
			for (int i = 0; i < scorePairs.Count; i++) {
				if (scoreBoardPlayerDatas.ContainsKey(scorePairs[i].userId)) {
					// The playerId on the cached pd is set to the score's user id before pd is
					// handed to the slot.
					PlayerData copyPData = scoreBoardPlayerDatas[scorePairs[i].userId].pd;
					copyPData.playerId = scorePairs[i].userId;
					ScoreBoardSlot scoreBoardSlot = null;
					// No slot exists at this index yet, so a prefab instance is created under the
					// content container and appended.
					if (scoreSlots.Count < i + 1) {
						RectTransform go = Instantiate(scoreBoardSlotPrefab).GetComponent<RectTransform>();
						go.SetParent(scoresContainer, false);
						go.localScale = Vector3.one;
						scoreBoardSlot = new ScoreBoardSlot(go);
						scoreBoardSlot.SetUIElement(go);
						scoreSlots.Add(scoreBoardSlot);
					} else {
						scoreBoardSlot = scoreSlots[i];
						// A stored slot whose UI element is gone is replaced with a new prefab
						// instance.
						if (!scoreSlots[i].HasUIElement()) {
							RectTransform go = Instantiate(scoreBoardSlotPrefab).GetComponent<RectTransform>();
							go.SetParent(scoresContainer, false);
							go.localScale = Vector3.one;
							scoreSlots[i] = new ScoreBoardSlot(go);
							scoreSlots[i].SetUIElement(go);
							scoreBoardSlot = scoreSlots[i];
						}
					}
					Action<string> onXClickAction = null;
					// Only a user with rights to modify the item at mapPoint gets a remove
					// callback. It opens a confirmation popup, and choosing Remove sends the
					// removal for mapPoint and the chosen id.
					if (ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(mapPoint, StaticPlayer.playerData)) {
						onXClickAction = (string idToRemove) => {
							PopupUI.SetPopupValue(PopupMode.OkAndCancelAndClose, TextManager.GetText("Remove Score?"), TextManager.GetText("Do you want to remove this score from the Scoreboard? This can not be undone!"), 
												  TextManager.GetText("Remove"), "Cancel", new PopupEvent(() => {
													  OutgoingMessages.SendRemoveSingleScoreBoardScore(mapPoint, idToRemove);
											  }));
							ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
						};
					}
					scoreBoardSlot.SetData(ScoreBoardSlot.ScoreBoardSlotType.Race,
										   scorePairs[i].userId,
										   scoreBoardPlayerDatas[scorePairs[i].userId].name,
										   scorePairs[i].raceTimeInMilliseconds,
										   scorePairs[i].deaths,
										   -1,
										   copyPData,
										   onXClickAction);
					scoreBoardSlot.RefreshUI(i);
				} else {
					Debug.LogWarning("Player Data not found for Score Board ID " + scorePairs[i].userId);
					if (i < scoreSlots.Count) {
						scoreSlots[i].ClearData();
					}
					continue;
				}
			}
			// Slots beyond the current score count are cleared, not destroyed, so they can be
			// reused.
			for (int i = scorePairs.Count; i < scoreSlots.Count; i++) {
				scoreSlots[i].ClearData();
			}
			noScoresLabel.gameObject.SetActive(scorePairs.Count < 1);
		} else {
			noScoresLabel.gameObject.SetActive(true);
		}
		// Runs after the slots are filled, because it reads each slot's player id.
		FixSlotBackgroundColors();
	}

	/// <summary>
	/// Hides the extra row when there is no local time, when the board is empty, or when the player
	/// already has a row on the board. Otherwise it shows the local best time.
	/// </summary>
	private void SetupPlayerSlot() {
		// set player version if available
		List<World.ScorePair> scorePairs = ControllerHelper.worldController.world.GetRaceScores();
		if (localBestTime == double.MaxValue || scorePairs.Count < 1) {
			playerExtraSlot.GetUIElement().gameObject.SetActive(false);
			UpdateHeight();
		} else {
			for (int i = 0; i < scorePairs.Count; i++) {
				if (scorePairs[i].userId == StaticPlayer.playerData.playerId) {
					if (playerExtraSlot.GetUIElement().gameObject.activeSelf) {
						playerExtraSlot.GetUIElement().gameObject.SetActive(false);
						UpdateHeight();
					}
					return;
				}
			}
			if (localBestTime != double.MaxValue) {
				playerExtraSlot.GetUIElement().gameObject.SetActive(true);
				// -1 is passed when the world's death counter is inactive.
				int deathCounterAmount = !ControllerHelper.worldController.world.IsDeathCounterActive() ? -1 : StaticPlayer.playerData.GetDeathCounter();
				playerExtraSlot.SetData(ScoreBoardSlot.ScoreBoardSlotType.Race,
										StaticPlayer.playerData.playerId,
										StaticPlayer.theRealPlayername,
										localBestTime,
										deathCounterAmount,
										-1,
										StaticPlayer.playerData);
				playerExtraSlot.RefreshUI(-1);
				UpdateHeight();
			}
		}
	}

	/// <summary>
	/// Alternates between two backgrounds. The player's own row gets playerSlotBG but still flips
	/// the alternation, while slots without a UI element are skipped and do not flip it.
	/// </summary>
	private void FixSlotBackgroundColors() {
		bool blueBG = false;
		for (int i = 0; i < scoreSlots.Count; i++) {
			if (scoreSlots[i].HasUIElement()) {
				if (scoreSlots[i].GetPlayerID() == StaticPlayer.playerData.playerId) {
					scoreSlots[i].GetUIElement().GetComponent<Image>().sprite = playerSlotBG;
				} else if (blueBG) {
					scoreSlots[i].GetUIElement().GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetScrollElementsBG(false);
				} else {
					scoreSlots[i].GetUIElement().GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetScrollElementsBG(true);
				}
				blueBG = !blueBG;
			}
		}
	}
	
	// used for first time setup
	private void AdjustHeight(float scaleMultiplier) {
		// Runs once from SetupMenu. It scales header and button positions and popup heights by the
		// multiplier, then subtracts the extra player row's height from the scores area if that
		// row is active.
		float heightToRemove = playerExtraSlot.GetUIElement().gameObject.activeSelf ? playerExtraSlot.GetUIElement().sizeDelta.y : 0;
		
		headerLabel.transform.localPosition = new Vector3(headerLabel.transform.localPosition.x, headerLabel.transform.localPosition.y * scaleMultiplier, headerLabel.transform.localPosition.z);
		headerBG.localPosition = new Vector3(headerBG.localPosition.x, headerBG.localPosition.y * scaleMultiplier, headerBG.localPosition.z);
		popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, popupBG.sizeDelta.y * scaleMultiplier);
		bodyBG.sizeDelta = new Vector2(bodyBG.sizeDelta.x, bodyBG.sizeDelta.y * scaleMultiplier);
		closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, closeButton.transform.localPosition.y * scaleMultiplier, closeButton.transform.localPosition.z);
		scoresGroup.anchoredPosition = new Vector3(0, defaultScoresGroupY + heightToRemove, 0);
		scoresGroup.sizeDelta = new Vector2(scoresGroup.sizeDelta.x, defaultScoresGroupH * scaleMultiplier - heightToRemove);
		scoresViewport.sizeDelta = new Vector2(scoresViewport.sizeDelta.x, (defaultViewportH - heightToRemove) * scaleMultiplier);
	}

	/// <summary>
	/// Recomputes only the scores area from stored defaults, so repeated calls do not compound.
	/// With a multiplier of 0.8, a viewport of 500 and a 60 px player row, the viewport becomes
	/// 340.
	/// </summary>
	private void UpdateHeight() {
		float heightToRemove = playerExtraSlot.GetUIElement().gameObject.activeSelf ? playerExtraSlot.GetUIElement().sizeDelta.y : 0;
		scoresGroup.anchoredPosition = new Vector3(0, defaultScoresGroupY + heightToRemove, 0);
		scoresGroup.sizeDelta = new Vector2(scoresGroup.sizeDelta.x, defaultScoresGroupH * scaleMultiplier - heightToRemove);
		scoresViewport.sizeDelta = new Vector2(scoresViewport.sizeDelta.x, defaultViewportH * scaleMultiplier - heightToRemove);
	}

	private void ClosePopup() {
		ControllerHelper.rootUI.OnOrOffMenu(GetType());
	}

	/// <summary>
	/// Call this before opening the popup so the permission check and removals target the right
	/// scoreboard.
	/// </summary>
	public static void SetScoreBoardResultsUIValues(Vector2i mapPoint) {
		ScoreBoardResultsUI.mapPoint = mapPoint;
	}

	// ACTIONS START

	public override void HardwareBackButtonPressed() {
		// The hardware back button closes the popup the same way as the positive button.
		PositiveButtonClicked();
	}

    public void PositiveButtonClicked() {
		// Ignores presses that ShouldWeHandleButtonPress rejects, so no click sound plays and the
		// popup stays open.
		if (!ShouldWeHandleButtonPress()) return;
        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();
	}
}
