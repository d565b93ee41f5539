/*
 * Runs the main worlds menu: the root scale tweens in and out as in the other main menus, and once
 * shown, the planet buttons are laid out around the daily bonus button and popped in with
 * staggered delays. Button handlers open sub-menus through ourMainMenuLogic.ChangeToMenu, show the
 * rules popup, or join a world. Leaving the world name field validates the name, sends a lookup to
 * the server and registers UpdateLoadWorldInfo as the network client's callback. The reply sets
 * worldState, which EnterWorldButtonClicked sends along with selectedWorldName.
 * SetOurMainMenuLogic must be called before transitions, because timing, easing and every menu
 * action go through that MainMenuLogic.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;
using Kernys.Bson;
using System.Collections;

public class MainMenuWorlds : BaseMenuUI
{
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

	private GameObject contents;

	private ITween<Vector3> mainMenuWorldsUITween;

	private MainMenuLogic ourMainMenuLogic;

	/// <summary>
	/// SetDailyBonusAsHighlighted swaps between the Normal and Highlighted sprite pairs.
	/// </summary>
	public Sprite dailyBonusPlanetNormal = null;
    public Sprite dailyBonusIconNormal = null;

    public Sprite dailyBonusPlanetHighlighted = null;
    public Sprite dailyBonusIconHighlighted = null;

    [Header("Buttons")]
	public GameObject buttonDailyBonus;

    /// <summary>
    /// Found under buttonDailyBonus by FindOwnComponents; while they are null,
    /// SetDailyBonusAsHighlighted does nothing.
    /// </summary>
    Image dailyBonusPlanet = null;
    Image dailyBonusIcon = null;
    
    public GameObject buttonActiveWorlds;
	public GameObject buttonRecentlyVisited;
	public GameObject buttonWorldOfTheWeek;
	public GameObject buttonMyWorlds;
	public GameObject buttonHelp;
	public GameObject buttonRules;
	public GameObject buttonEnterWorld;
	public MainMenuSpecialEventButton buttonSpecialEvent;

	[Header("World Group")]
	public GameObject groupEnterWorld;

	[Header("Labels")]
	public TextMeshProUGUI textmeshLabelWorldDetails;
	public TextMeshProUGUI textmeshLabelLoading;

	/// <summary>
	/// Loop condition for AnimateLoadingText: it is set on a valid lookup and cleared when
	/// UpdateLoadWorldInfo receives the reply.
	/// </summary>
	bool loading = false;

	Vector3 visibleScale = Vector3.one;

	/// <summary>
	/// Set by SearchWorldByName before the reply arrives, and cleared on empty or invalid input, so
	/// EnterWorldButtonClicked may send an empty name.
	/// </summary>
	string selectedWorldName = string.Empty;

	[Header("Animations")]
	public float timeButtonsAppearPreDelay = 0.1f;
	/// <summary>
	/// With these defaults, ShowButtonUIAnimation delays are 0.1 s for daily bonus, 0.25 s for the
	/// inner pair, 0.4 s for the outer pair, and 0.7 s for help and rules.
	/// </summary>
	public float timeButtonsAppearSpacing = 0.15f;

	/// <summary>
	/// Holds "New", "Existing" or "Dynamic", and goes to ClickJoinWorldFromMainMenu together with
	/// selectedWorldName.
	/// </summary>
	string worldState = "New";

	void Start()
	{
        // Has an effect only if FindOwnComponents has already found the two Images; otherwise the
        // null check makes it a no-op.
        SetDailyBonusAsHighlighted(true);
	}

	protected override void FindOwnComponents()
	{
		// Find must locate "Contents", and under buttonDailyBonus "Planet" and "Icon"; a missing
		// child makes the chained call throw.
		contents = transform.Find("Contents").gameObject;

		if (buttonDailyBonus != null)
        {
			dailyBonusPlanet = buttonDailyBonus.transform.Find("Planet").GetComponent<Image>();
			dailyBonusIcon = buttonDailyBonus.transform.Find("Icon").GetComponent<Image>();
        }

		if (buttonSpecialEvent != null)
		{
			// Gives the special event button a reference back to this menu.
			buttonSpecialEvent.SetMainMenuWorldsLogic(this);
		}
    }

    protected override void SetupMenu(int width, int height)
	{
		tweenState = MenuTweenState.Visible;
	}

	public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
	{
		ourMainMenuLogic = newMainMenuLogic;
	}

	/// <summary>
	/// Deactivates all seven animated buttons so ShowButtonUIAnimation can pop them in, while the
	/// enter-world button and group stay active at display-metric scales. Only buttonSpecialEvent
	/// is null-checked; every other button field must be assigned.
	/// </summary>
	public override void DoVisualRefresh()
	{
		transform.localScale = hiddenScale;

		buttonActiveWorlds.SetActive(false);
		buttonDailyBonus.SetActive(false);
		buttonMyWorlds.SetActive(false);
		buttonRecentlyVisited.SetActive(false);
		buttonWorldOfTheWeek.SetActive(false);
		buttonHelp.SetActive(false);
		buttonRules.SetActive(false);
		if (buttonSpecialEvent != null)
		{
			buttonSpecialEvent.gameObject.SetActive(false);
		}
		buttonEnterWorld.transform.localScale = DisplayMetricsUtil.GetScale(UIElement.ButtonOrange);
		groupEnterWorld.transform.localScale = DisplayMetricsUtil.GetScale(UIElement.EnterWorldGroup);
		contents.SetActive(true);
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			MainMenuWorldsUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
		}

		yield return null;

		if (!doInstant)
		{
			Action<ITween<Vector3>> action = (tween) => {
				MainMenuWorlds mainMenuWorlds = (MainMenuWorlds)tween.context;
				mainMenuWorlds.HideCompleted();
			};

			MainMenuWorldsUIAnimation(hiddenScale, MenuTweenState.Hidden, false, action);
		}
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			MainMenuWorldsUIAnimation(Vector3.one, MenuTweenState.Visible, true, null);
		}

		yield return null;

		if (!doInstant)
		{
			Action<ITween<Vector3>> action = (tween) => {
				MainMenuWorlds mainMenuWorlds = (MainMenuWorlds)tween.context;
				mainMenuWorlds.ShowCompleted();
			};

			MainMenuWorldsUIAnimation(Vector3.one, MenuTweenState.Visible, false, action);
		}
	}

	/// <summary>
	/// With forced set, the state, scale and completion apply at once and doAfterTween is ignored.
	/// Otherwise the state stays Tweening until the tween's completion handler runs.
	/// </summary>
	private void MainMenuWorldsUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;

			if (mainMenuWorldsUITween != null)
			{
				mainMenuWorldsUITween.stop(true);
			}

			transform.localScale = newLocalScale;

			if (tweenState == MenuTweenState.Hidden)
			{
				HideCompleted();
			}
			else if (tweenState == MenuTweenState.Visible)
			{
				ShowCompleted();
			}
		}
		else
		{
			tweenState = MenuTweenState.Tweening;

			mainMenuWorldsUITween = transform.ZKlocalScaleTo(newLocalScale, ourMainMenuLogic.timeMenuTransition)
				.setEaseType(ourMainMenuLogic.animMenuTransition)
				.setContext(this)
				.setCompletionHandler(doAfterTween);
			
			mainMenuWorldsUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		
		ourMainMenuLogic.SetMenuAnimating(false);
		contents.SetActive(false);
	}

	/// <summary>
	/// The animating flag is cleared before the buttons pop in, so the menu counts as settled while
	/// they are still growing.
	/// </summary>
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;

        ourMainMenuLogic.HideBackButton();

        ourMainMenuLogic.SetMenuAnimating(false);

		ShowButtonUIAnimation();

		// The special event's button shows when the server tells of an event running.
		if (buttonSpecialEvent != null)
		{
			buttonSpecialEvent.QueryForCurrentEvents();
		}
	}

	/// <summary>
	/// Positions four planets horizontally around the daily bonus button, keeping each button's own
	/// y. It then resets each of the seven buttons to hidden, activates it, and tweens it to the
	/// planet scale.
	/// </summary>
	private void ShowButtonUIAnimation()
	{
		Vector2 scale = DisplayMetricsUtil.GetScale(UIElement.PlanetButton);
		
		float planetOffset = 390f;

		// Step is planetOffset * scale.x * 0.95: at scale.x = 1 it is 370.5, which puts active
		// worlds at -741, recently visited at -370.5, world of the week at +370.5 and my worlds at
		// +741 from daily bonus.
		buttonActiveWorlds.transform.localPosition = new Vector2(buttonDailyBonus.transform.localPosition.x - (planetOffset * 2.0f * (scale.x * 0.95f)), buttonActiveWorlds.transform.localPosition.y);
		buttonRecentlyVisited.transform.localPosition = new Vector2(buttonDailyBonus.transform.localPosition.x - (planetOffset * (scale.x * 0.95f)), buttonRecentlyVisited.transform.localPosition.y);
		buttonWorldOfTheWeek.transform.localPosition = new Vector2(buttonDailyBonus.transform.localPosition.x + (planetOffset * (scale.x * 0.95f)), buttonWorldOfTheWeek.transform.localPosition.y);
		buttonMyWorlds.transform.localPosition = new Vector2(buttonDailyBonus.transform.localPosition.x + (planetOffset * 2.0f * (scale.x * 0.95f)), buttonMyWorlds.transform.localPosition.y);

		// Each button is shrunk before it is activated, so it never shows a frame at full size
		// before its delayed tween starts.
		buttonDailyBonus.transform.localScale = hiddenScale;
		buttonDailyBonus.SetActive(true);
        buttonDailyBonus.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setDelay(timeButtonsAppearPreDelay).setEaseType(EaseType.BackOut).start();

		buttonRecentlyVisited.transform.localScale = hiddenScale;
		buttonRecentlyVisited.SetActive(true);
        buttonRecentlyVisited.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setDelay(timeButtonsAppearPreDelay + timeButtonsAppearSpacing).setEaseType(EaseType.BackOut).start();

		buttonWorldOfTheWeek.transform.localScale = hiddenScale;
		buttonWorldOfTheWeek.SetActive(true);
        buttonWorldOfTheWeek.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setDelay(timeButtonsAppearPreDelay + timeButtonsAppearSpacing).setEaseType(EaseType.BackOut).start();

		buttonActiveWorlds.transform.localScale = hiddenScale;
		buttonActiveWorlds.SetActive(true);
        buttonActiveWorlds.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setDelay(timeButtonsAppearPreDelay + 2.0f * timeButtonsAppearSpacing).setEaseType(EaseType.BackOut).start();

		buttonMyWorlds.transform.localScale = hiddenScale;
		buttonMyWorlds.SetActive(true);
        buttonMyWorlds.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setDelay(timeButtonsAppearPreDelay + 2.0f * timeButtonsAppearSpacing).setEaseType(EaseType.BackOut).start();

		buttonHelp.transform.localScale = hiddenScale;
		buttonHelp.SetActive(true);
        buttonHelp.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setDelay(timeButtonsAppearPreDelay + 4.0f * timeButtonsAppearSpacing).setEaseType(EaseType.BackOut).start();

		buttonRules.transform.localScale = hiddenScale;
		buttonRules.SetActive(true);
        buttonRules.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setDelay(timeButtonsAppearPreDelay + 4.0f * timeButtonsAppearSpacing).setEaseType(EaseType.BackOut).start();
    }

	public void ActiveWorldsButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

		// The sub-menu is chosen by its type; ChangeToMenu performs the switch.
		System.Type subMenuType = typeof(MainMenuWorldsSubMenuActiveWorlds);
		ourMainMenuLogic.ChangeToMenu(subMenuType);
	}

	public void RecentlyVisitedButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

		System.Type subMenuType = typeof(MainMenuWorldsSubMenuRecentlyVisited);
		ourMainMenuLogic.ChangeToMenu(subMenuType);
	}

	public void WorldOfTheWeekButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

		System.Type subMenuType = typeof(MainMenuWorldsSubMenuWorldOfTheWeek);
		ourMainMenuLogic.ChangeToMenu(subMenuType);
	}

	public void MyWorldsButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

		System.Type subMenuType = typeof(MainMenuWorldsSubMenuMyWorlds);
		ourMainMenuLogic.ChangeToMenu(subMenuType);
	}

	public void HelpButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

		System.Type subMenuType = typeof(MainMenuWorldsSubMenuHelp);
		ourMainMenuLogic.ChangeToMenu(subMenuType);

        DeltaDNAHelper.Instance.HelpEvent();
	}

	public void RulesButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        // Only the header goes through TextManager; the rule lines below are used as written.
        string rulesHeaderText = TextManager.GetText("Code of conduct and rules");

		string[] rules = { 
			"Be nice and helpful to others",
			"Do not share your password with anyone",
			"Never share your identity, address, email, phone number or any other personal information",
			"No hate speech, bullying, racism, hostile attitude etc. <i>Violation can result in a ban.</i>",
            "No gambling (casino, drop game etc. games of chance). <i>Violation can result in a ban.</i>",
            "Use of hack tools or any exploits <i>will result in a permanent ban.</i>",
			"Trade only with the trade tool, you can be scammed in drop trading.",
			"Scamming other players <i>can result in a ban.</i>",
			"Trading money or goods and services, including items from other games for ingame services or items is not allowed. <i>Violation can result in a ban.</i>",
			"No sexual content in any form. <i>Violation will result in a ban.</i>"
		};

		string rulesText = string.Empty;

		// Numbers each rule and separates them with blank lines, giving "1. Be nice…\n\n2. Do not
		// share…\n\n" and so on.
		for (int i = 0; i < rules.Length; i++)
		{
			rulesText += "" + (i + 1) + ". " + rules[i] + "\n\n";
		}

        ourMainMenuLogic.CreatePopup(Popup.Message, null, rulesHeaderText, rulesText, null, null, string.Empty, null, string.Empty);
	}

	public void DailyBonusButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        // The daily bonus goes back to its normal sprites once clicked.
        SetDailyBonusAsHighlighted(false);

		ourMainMenuLogic.ClickJoinWorldFromMainMenu("dailybonus", string.Empty);
	}

	public void SpecialEventButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

		// A null action, when no event applies, leaves the click with only its sound.
		Action joinEventWorld = buttonSpecialEvent.GetActionBasedOnCurrentEvent(ourMainMenuLogic);
		if (joinEventWorld != null)
		{
			joinEventWorld();
		}
	}

    void SetDailyBonusAsHighlighted(bool _active)
    {
        if (dailyBonusPlanet != null && dailyBonusIcon != null)
        {
            if (_active)
            {
                dailyBonusPlanet.sprite = dailyBonusPlanetHighlighted;
                dailyBonusIcon.sprite = dailyBonusIconHighlighted;
            }
            else
            {
				dailyBonusPlanet.sprite = dailyBonusPlanetNormal;
				dailyBonusIcon.sprite = dailyBonusIconNormal;
			}

			// Resizes each Image to the pixel size of its newly set sprite.
			dailyBonusPlanet.SetNativeSize();
			dailyBonusIcon.SetNativeSize();
		}
    }

	public void EnterWorldButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        ourMainMenuLogic.ClickJoinWorldFromMainMenu(selectedWorldName, worldState);
	}

	public void OnEnterWorldInputEnded(GameObject inputField)
	{
		if (inputField != null)
		{
			// Selection is cleared only when the event system is not already in the middle of
			// selecting.
			if (!ControllerHelper.eventSystem.alreadySelecting)
			{
				ControllerHelper.eventSystem.SetSelectedGameObject(null);
			}
		}
	}

	/// <summary>
	/// An empty name shows the create prompt, and an invalid name shows an error. Both reset the
	/// selection to a new world. A valid name shows the loading label and starts the server lookup.
	/// </summary>
	public void UpdateEnterWorldInputFieldOnDeselect(GameObject inputField)
	{
		if (inputField != null)
		{
			TMPro.TMP_InputField_Custom input = inputField.GetComponent<TMPro.TMP_InputField_Custom>();

			if (input != null)
			{
                string worldName = input.text.Trim().TrimStart().TrimEnd();

				if (worldName.Length > 0)
				{
					if (WorldNameChecker.Validate(worldName) == NameValidity.Ok)
					{
						loading = true;

						textmeshLabelWorldDetails.gameObject.SetActive(false);
						textmeshLabelLoading.gameObject.SetActive(true);

						// Started by name so that StopCoroutine("AnimateLoadingText") in
						// UpdateLoadWorldInfo can stop it.
						StartCoroutine("AnimateLoadingText");

						SearchWorldByName(worldName);
					}
					else
					{
						selectedWorldName = string.Empty;
						worldState = "New";
						textmeshLabelWorldDetails.text = TextManager.GetText("Invalid World name!");
					}
				}
				else
				{
					selectedWorldName = string.Empty;
					worldState = "New";
					textmeshLabelWorldDetails.text = TextManager.GetText("Create / Enter a World.");
				}
			}
		}
	}

	/// <summary>
	/// Cycles through one to three dots every 0.25 s; loading is checked only once per 0.75 s
	/// cycle, which is why UpdateLoadWorldInfo also stops it directly.
	/// </summary>
	IEnumerator AnimateLoadingText()
	{
		while (loading)
		{
			textmeshLabelLoading.text = "Loading.";
			yield return new WaitForSeconds(0.25f);

			textmeshLabelLoading.text = "Loading..";
			yield return new WaitForSeconds(0.25f);

			textmeshLabelLoading.text = "Loading...";
			yield return new WaitForSeconds(0.25f);
		}
	}

	/// <summary>
	/// Unregisters itself first, so only one reply is handled per lookup. A count of 0 or more
	/// means an existing world (3 shows "Current visitors: 3"), -1 means dynamic, and anything
	/// below -1 means new.
	/// </summary>
	public void UpdateLoadWorldInfo(BSONObject worldInfo)
	{
		ControllerHelper.networkClient.actionMainMenuUpdateLoadWorldInfo = null;

		loading = false;

		StopCoroutine("AnimateLoadingText");

		textmeshLabelLoading.gameObject.SetActive(false);
		textmeshLabelWorldDetails.gameObject.SetActive(true);

		int count = (int)worldInfo[NetStrings.Count];
		string text = "...";

		if (count >= 0)
		{
			worldState = "Existing";
			text = "Current visitors: " + count;
		}
		else if (count == -1)
		{
			worldState = "Dynamic";
			text = "Dynamic world.";
		}
		else
		{
			worldState = "New";
			text = "New world.";
		}

		textmeshLabelWorldDetails.text = text;
	}

	void SearchWorldByName(string worldName)
	{
		selectedWorldName = worldName;

		// The server gets the name in upper case, while selectedWorldName keeps the text as typed.
		OutgoingMessages.MenuWorldLoadInfo(worldName.ToUpper());
		ControllerHelper.networkClient.actionMainMenuUpdateLoadWorldInfo = UpdateLoadWorldInfo;
	}
}
