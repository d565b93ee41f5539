/*
 * Shows a popup listing each player's kills and deaths for the battle scoreboard, and refreshes it
 * in place with data fetched over the network. UpdateScores registers the static
 * RefreshBattleScoreBoardData as the network client's reply handler and sends the request. The
 * handler rebuilds a static list of rows. If this menu is the topmost one, the handler then
 * redraws it and arms a five-second timer, and Update counts that timer down to send the next
 * request. So while the menu stays on top, it polls once per reply. Showing and hiding are scale
 * tweens, and SetupMenu shrinks the popup's heights by a clamped multiple of the global UI scale.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattleScoreBoardResultsUI : BaseMenuUI
{		
	/// <summary>
	/// Shown through noScoresLabel, which RefreshUI makes visible only while there are no rows.
	/// </summary>
	private readonly static string noScoresText = "No pixelians have fallen in battle yet.\nActivate a Battle Lock to start recording statistics in this world.";

	private TextMeshProUGUI noScoresLabel;
	private RectTransform headerBG; // for readjusting the header of the menu
	private RectTransform popupBG; // for readjusting the background
	private RectTransform bodyBG; // for readjusting the body background height
	private RectTransform scoresGroup; // content for the viewport
	private RectTransform scoresViewport; // the size of the masked area
	private RectTransform scoresContainer; // stuff within the masked area
	private Button closeButton;
	public Sprite slotBG;

	/// <summary>
	/// One scoreboard row; pd is either the local player's own data or a network player's data
	/// looked up by id when the reply arrives.
	/// </summary>
	private struct RemoteData
	{
		public string name;
		public PlayerData pd;
		public int kills;
		public int deaths;
	}

	private List<ScoreBoardSlot> scoreSlots = new List<ScoreBoardSlot>();

	/// <summary>
	/// Seconds to wait after a reply before the next request, while this menu is topmost.
	/// </summary>
	private const float scoreboardRefreshTime = 5f;
	/// <summary>
	/// Zero or below means idle: Update counts down only while this is positive, and only
	/// RefreshBattleScoreBoardData sets it positive.
	/// </summary>
	private float scoreboardRefreshTimer = 0f;

	public GameObject scoreBoardSlotPrefab;

    private readonly static Vector3 hiddenScale = globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;

	private ITween<Vector3> scaleUITween;

	/// <summary>
	/// Starts at MaxValue so that the first time UpdateLocalBestTime receives always becomes the
	/// best.
	/// </summary>
	private static double localBestTime = double.MaxValue;

	protected override void FindOwnComponents()
	{
		noScoresLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/BodyBG/ScoresGroup/NoScoresLabel");
		headerBG = FindComponent<RectTransform>(transform, "HeaderBG");
		popupBG = FindComponent<RectTransform>(transform, "PopupBG");
		bodyBG = FindComponent<RectTransform>(transform, "PopupBG/BodyBG");
		scoresGroup = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/ScoresGroup");
		scoresViewport = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/ScoresGroup/Viewport");
		scoresContainer = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/ScoresGroup/Viewport/Content");
		closeButton = FindComponent<Button>(transform, "PositiveButton");
	}

	/// <summary>
	/// Static so that the static network handler can fill it without an instance; the instance's
	/// RefreshUI reads it.
	/// </summary>
	private static List<RemoteData> scoreBoardPlayerDatas = new List<RemoteData>();

	/// <summary>
	/// Captured in SetupMenu before AdjustHeight runs, so that scoresGroup and scoresViewport are
	/// always sized from these originals rather than from already scaled values.
	/// </summary>
	private float defaultScoresGroupY;
	private float defaultScoresGroupH;
	private float defaultViewportH;
	private float scaleMultiplier;

    protected override void SetupMenu(int width, int height)
	{
        float globalScaleFactor = BaseMenuUI.globalScaleFactor;
        visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1f);

        defaultScoresGroupY = scoresGroup.anchoredPosition.y;
		// For example, a global scale of 0.8 takes 7 * 0.2 = 1.4 off the group height; at scale 1
		// nothing is taken off.
		float groupPadding = 7f * (1 - globalScaleFactor);
		defaultScoresGroupH = scoresGroup.sizeDelta.y - groupPadding;
		defaultViewportH = scoresViewport.sizeDelta.y;

		// For example, a scale of 0.4 gives 0.5, which is clamped up to 0.6; a scale of 0.95 gives
		// 1.05, which is clamped down to 1.
		scaleMultiplier = Mathf.Clamp((globalScaleFactor + .1f), .6f, 1f);
		AdjustHeight(scaleMultiplier);
	}

	public override void DoVisualRefresh()
	{
		gameObject.SetActive(true);
		// Starts from the hidden scale so that the show tween grows the popup from it.
		transform.localScale = hiddenScale;

		noScoresLabel.text = noScoresText;

		RefreshUI();
		// Zeroed so that Update sends no second request while this one is pending; the reply arms
		// the timer again.
		scoreboardRefreshTimer = 0f;
		UpdateScores();
	}
	
	private void Update()
	{
		if (scoreboardRefreshTimer > 0)
		{
			scoreboardRefreshTimer -= Time.deltaTime;
			// Fires once, because the timer stays at or below zero until the next reply sets it
			// again.
			if (scoreboardRefreshTimer <= 0)
			{
				UpdateScores();
			}
		}
	}
	
	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		// The completion lambda reaches this menu through tween.context, which DefaultUIAnimation
		// sets with setContext(this).
		DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, (tween) =>
		{
			((BattleScoreBoardResultsUI)tween.context).HideCompleted();
		});
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, (tween) =>
		{
			((BattleScoreBoardResultsUI)tween.context).ShowCompleted();
		});
	}

	private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		// The forced branch stops any running tween and snaps the scale at once; both callers here
		// pass false, so they always tween over 0.25 seconds.
		if (forced)
		{
			tweenState = newState;
			if (scaleUITween != null && scaleUITween.isRunning())
			{
				scaleUITween.stop(true, true);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			scaleUITween = transform.ZKlocalScaleTo(newLocalScale, .25f).setContext(this).setCompletionHandler(doAfterTween);
			scaleUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// Deactivating the object also stops Update, so polling halts once the menu is hidden.
		gameObject.SetActive(false);

		if (ControllerHelper.worldButtonsUI != null)
		{
			ControllerHelper.worldButtonsUI.ForceUpdate();
		}
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	public static void UpdateScores()
	{
		// The handler is assigned again on each call, so the most recent assignment is the one
		// that receives the reply.
		ControllerHelper.networkClient.actionGetBattleScoreBoardPlayerDatas = RefreshBattleScoreBoardData;
		OutgoingMessages.GetBattleScoreBoardData();
	}

	public static void ResetLocalTime()
	{
		localBestTime = double.MaxValue;
	}

	/// <summary>
	/// Keeps only the smallest time seen since the last ResetLocalTime.
	/// </summary>
	public static void UpdateLocalBestTime(double newTime)
	{
		if (newTime < localBestTime)
		{
			localBestTime = newTime;
		}
	}

	public static void RefreshBattleScoreBoardData(string[] playerIds, int[] kills, int[] deaths)
	{
		if (playerIds != null && kills != null && deaths != null)
		{
			if (playerIds.Length != kills.Length || deaths.Length != playerIds.Length)
			{
				Debug.LogError("Faulty battle scoreboard data, id, kill and death amounts don't match.");
			}

			// Cleared first so that each reply replaces the rows instead of adding to them.
			scoreBoardPlayerDatas.Clear();
			for (int i = 0; i < playerIds.Length; i++)
			{
				// An id that matches neither the local player nor a known network player gives
				// null and is skipped, so there can be fewer rows than ids.
				PlayerData pd = playerIds[i] == StaticPlayer.playerData.playerId ? StaticPlayer.playerData : NetworkPlayers.GetNetworkPlayerData(playerIds[i]);
				if (pd != null)
				{
					RemoteData newData = new RemoteData();
					if (pd == StaticPlayer.playerData)
					{
						newData.name = StaticPlayer.theRealPlayername;
					}
					else
					{
						newData.name = NetworkPlayers.GetNameWithId(playerIds[i]);
					}
					newData.pd = pd;
					newData.kills = kills[i];
					newData.deaths = deaths[i];
					scoreBoardPlayerDatas.Add(newData);
				}
			}
		}
		else
		{
			scoreBoardPlayerDatas.Clear();
		}

		// Redraws and re-arms polling only when this menu is topmost; otherwise the rows wait for
		// the next DoVisualRefresh.
		if (ControllerHelper.rootUI != null && ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(BattleScoreBoardResultsUI))
		{
			ControllerHelper.rootUI.GetUIElementOfType<BattleScoreBoardResultsUI>().RefreshUI();
			ControllerHelper.rootUI.GetUIElementOfType<BattleScoreBoardResultsUI>().scoreboardRefreshTimer = scoreboardRefreshTime;
		}
	}

	/// <summary>
	/// Reuses slots by index and creates them on demand, then clears the leftovers; for example, 3
	/// rows with 5 existing slots fill slots 0 to 2 and clear slots 3 and 4.
	/// </summary>
	public void RefreshUI()
	{
		if (scoreBoardPlayerDatas != null)
		{
			for (int i = 0; i < scoreBoardPlayerDatas.Count; i++)
			{
				PlayerData pd = scoreBoardPlayerDatas[i].pd;
				pd.playerId = scoreBoardPlayerDatas[i].pd.playerId;

				ScoreBoardSlot slot = null;
				// Count < i + 1 means there is no slot at index i yet; since i rises by one each
				// pass, the new slot lands at exactly index i.
				if (scoreSlots.Count < i + 1)
				{
					RectTransform box = Instantiate(scoreBoardSlotPrefab).GetComponent<RectTransform>();
					box.GetComponent<Image>().sprite = slotBG;
					box.SetParent(scoresContainer, false);
					box.localScale = Vector3.one;
					slot = new ScoreBoardSlot(box);
					slot.SetUIElement(box);
					slot.SetTextColor(Color.white);
					scoreSlots.Add(slot);
				}
				else
				{
					slot = scoreSlots[i];
					// The slot exists but has no element, so it is replaced in place with one
					// built from a fresh prefab instance.
					if (scoreSlots[i].HasUIElement() == false)
					{
						RectTransform box = Instantiate(scoreBoardSlotPrefab).GetComponent<RectTransform>();
						box.GetComponent<Image>().sprite = slotBG;
						box.SetParent(scoresContainer, false);
						box.localScale = Vector3.one;
						scoreSlots[i] = new ScoreBoardSlot(box);
						scoreSlots[i].SetUIElement(box);
						scoreSlots[i].SetTextColor(Color.white);
						slot = scoreSlots[i];
					}
				}
				slot.SetData(ScoreBoardSlot.ScoreBoardSlotType.PvP, pd.playerId, scoreBoardPlayerDatas[i].name, scoreBoardPlayerDatas[i].kills, scoreBoardPlayerDatas[i].deaths, -1, pd, null);
				// Passing i as the sibling index keeps the on-screen order the same as the list
				// order.
				slot.RefreshUI(i);
			}

			for (int i = scoreBoardPlayerDatas.Count; i < scoreSlots.Count; i++)
			{
				scoreSlots[i].ClearData();
			}

			noScoresLabel.gameObject.SetActive(scoreBoardPlayerDatas.Count < 1);
		}
		else
		{
			noScoresLabel.gameObject.SetActive(true);
		}
		FixSlotBackgroundColors();
	}

	/// <summary>
	/// Alternates alpha 0.5 and 1 across the slots that have an element, starting at 0.5; slots
	/// without an element do not flip the pattern.
	/// </summary>
	private void FixSlotBackgroundColors()
	{
		bool isWhite = false;
		for (int i = 0; i < scoreSlots.Count; i++)
		{
			if (scoreSlots[i].HasUIElement() == true)
			{
				if (isWhite)
				{
					scoreSlots[i].GetUIElement().GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
				}
				else
				{
					scoreSlots[i].GetUIElement().GetComponent<Image>().color = new Color(1f, 1f, 1f, .5f);
				}
				isWhite = !isWhite;
			}
		}
	}

	/// <summary>
	/// Scales the header and close-button y positions and the popup and body heights by the factor.
	/// It restores the scores group and viewport from their stored defaults before scaling them.
	/// </summary>
	private void AdjustHeight(float scaleMultiplier)
	{
		headerBG.localPosition = new Vector3(headerBG.localPosition.x, headerBG.localPosition.y * scaleMultiplier, headerBG.localPosition.z);
		popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, popupBG.sizeDelta.y * scaleMultiplier);
		bodyBG.sizeDelta = new Vector2(bodyBG.sizeDelta.x, bodyBG.sizeDelta.y * scaleMultiplier);
		closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, closeButton.transform.localPosition.y * scaleMultiplier, closeButton.transform.localPosition.z);

		scoresGroup.anchoredPosition = new Vector3(0, defaultScoresGroupY, 0);
		scoresGroup.sizeDelta = new Vector2(scoresGroup.sizeDelta.x, defaultScoresGroupH * scaleMultiplier);
		scoresViewport.sizeDelta = new Vector2(scoresViewport.sizeDelta.x, defaultViewportH * scaleMultiplier);
	}

	private void UpdateHeight() // this is here to forcefully update the scrollrect elements in case it doesn't end up getting called on its own when the scrollrect transform is readjusted
	{
		scoresGroup.anchoredPosition = new Vector3(0, defaultScoresGroupY, 0);
		scoresGroup.sizeDelta = new Vector2(scoresGroup.sizeDelta.x, defaultScoresGroupH * scaleMultiplier); // height
		scoresViewport.sizeDelta = new Vector2(scoresViewport.sizeDelta.x, defaultViewportH * scaleMultiplier); // height
	}

	private void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(GetType());
	}
	/// <summary>
	/// The back button takes the same path as the close button, so the same press check and click
	/// sound apply.
	/// </summary>
	public override void HardwareBackButtonPressed()
	{
		PositiveButtonClicked();
	}

	public void PositiveButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		ClosePopup();
	}
}
