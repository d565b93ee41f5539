/*
 * Drives the main menu's special event button, which appears only while the server reports a
 * recognised world event. QueryForCurrentEvents registers SetCurrentEvent as the network client's
 * reply handler and sends the query. The reply keeps the first running event, and
 * SetupBasedOnEvent loads its icon, activates the button if the worlds menu is visible and shows a
 * countdown to that event's fixed end time. GetActionBasedOnCurrentEvent returns the matching
 * join-world callback. SetMainMenuWorldsLogic must be called before a reply naming a recognised
 * event arrives, because the setup reads the worlds menu's tween state.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuSpecialEventButton : MonoBehaviour
{
    private const float glowRotationSpeed = -10f;

    public TextMeshProUGUI timerText;

    public Image iconImage;

    public RectTransform glowParent;

    private MainMenuWorlds mainMenuWorldsLogic;

    /// <summary>
    /// Fixed end times for the countdowns, one per event family.
    /// </summary>
    private readonly DateTime stPatricksEventEndTime = new DateTime(2017, 3, 21);

    private readonly DateTime summerQuestEndTime = new DateTime(2017, 8, 31);

    private readonly DateTime halloweenEndTime = new DateTime(2017, 11, 22);

    /// <summary>
    /// Starts as None, so the button stays disabled until a server reply names a recognised event.
    /// </summary>
    private WorldRandomEventType currentEvent = WorldRandomEventType.None;

    public MainMenuSpecialEventButton()
    {
    }

    /// <summary>
    /// Four event values enable the button: StPatricks, Summer and the two Halloween types. None,
    /// or any other value, disables it.
    /// </summary>
    public bool CanBeEnabled()
    {
        if (this.currentEvent == WorldRandomEventType.StPatricks)
        {
            return true;
        }
        if (this.currentEvent == WorldRandomEventType.Summer)
        {
            return true;
        }
        if (this.currentEvent == WorldRandomEventType.HalloweenTower || this.currentEvent == WorldRandomEventType.HalloweenSpirits)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Mirrors CanBeEnabled: each recognised event maps to a closure that joins a world by name,
    /// and both Halloween types share the Igor world. Any other event returns null, so callers must
    /// handle a null action.
    /// </summary>
    public Action GetActionBasedOnCurrentEvent(MainMenuLogic mainMenu)
    {
        if (this.currentEvent == WorldRandomEventType.StPatricks)
        {
            return () => {
                if (mainMenu != null)
                {
                    mainMenu.ClickJoinWorldFromMainMenu(TextManager.GetText("LEPRECHAUNCAVE"), string.Empty);
                }
            };
        }
        if (this.currentEvent == WorldRandomEventType.Summer)
        {
            return () => {
                if (mainMenu != null)
                {
                    mainMenu.ClickJoinWorldFromMainMenu(TextManager.GetText("SUMMERQUEST"), string.Empty);
                }
            };
        }
        if (this.currentEvent != WorldRandomEventType.HalloweenTower && this.currentEvent != WorldRandomEventType.HalloweenSpirits)
        {
            return null;
        }
        return () => {
            if (mainMenu != null)
            {
                mainMenu.ClickJoinWorldFromMainMenu(ConfigData.GetWorldNameFromWorldType(WorldType.Igor), string.Empty);
            }
        };
    }

    /// <summary>
    /// Releases the event sprites that SetupBasedOnEvent loaded, once the button is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        WorldRandomEventSpriteLoader.UnloadCustomAssets();
    }

    public void QueryForCurrentEvents()
    {
        if (ControllerHelper.networkClient != null)
        {
            // The assignment replaces any handler already stored on the client, so the reply goes
            // to this button alone.
            ControllerHelper.networkClient.actionGotActiveWorldRandomEvents = new Action<WorldRandomEventType[]>(this.SetCurrentEvent);
            OutgoingMessages.QueryAllActiveWorldRandomEvents();
        }
    }

    public void SetCurrentEvent(WorldRandomEventType[] runningEvents)
    {
        // Only the first running event is used. A null or empty array resets the event to None
        // without calling the setup, so the button's current active state is left as it is.
        if (runningEvents != null && runningEvents.Length > 0)
        {
            this.currentEvent = runningEvents[0];
            this.SetupBasedOnEvent();
        }
        else
        {
            this.currentEvent = WorldRandomEventType.None;
        }
        // Delegate equality compares target and method, so a freshly built delegate for this
        // method matches the stored one. The handler is cleared only when it still belongs to this
        // button, leaving a handler that another object installed in place.
        if (ControllerHelper.networkClient != null && ControllerHelper.networkClient.actionGotActiveWorldRandomEvents == new Action<WorldRandomEventType[]>(this.SetCurrentEvent))
        {
            ControllerHelper.networkClient.actionGotActiveWorldRandomEvents = null;
        }
    }

    public void SetMainMenuWorldsLogic(MainMenuWorlds menu)
    {
        this.mainMenuWorldsLogic = menu;
    }

    /// <summary>
    /// The three event branches differ only in which end time feeds the countdown.
    /// </summary>
    private void SetupBasedOnEvent()
    {
        if (this.currentEvent == WorldRandomEventType.StPatricks)
        {
            this.iconImage.enabled = true;
            this.iconImage.sprite = WorldRandomEventSpriteLoader.LoadEventMainMenuButtonSprite(this.currentEvent);
            this.iconImage.SetNativeSize();
            // The button is activated only when the worlds menu is fully visible; otherwise its
            // active state is left unchanged.
            if (this.mainMenuWorldsLogic.GetTweenState() == MenuTweenState.Visible)
            {
                base.gameObject.SetActive(true);
            }
            // A button still at the global hidden scale is restored to full size, so it is not
            // invisible once active.
            if (base.gameObject.transform.localScale == BaseMenuUI.globalHiddenScaleVector3)
            {
                base.gameObject.transform.localScale = Vector3.one;
            }
            // The countdown is computed once here and Update never refreshes it, so the text stays
            // fixed until the next reply runs this setup again.
            TimeSpan timeLeft = this.stPatricksEventEndTime - JalvovikTime.Get();
            this.timerText.gameObject.SetActive(true);
            this.timerText.text = Functions.GetStringFromTimeSpan(timeLeft, 2) + " left";
        }
        else if (this.currentEvent == WorldRandomEventType.Summer)
        {
            this.iconImage.enabled = true;
            this.iconImage.sprite = WorldRandomEventSpriteLoader.LoadEventMainMenuButtonSprite(this.currentEvent);
            this.iconImage.SetNativeSize();
            if (this.mainMenuWorldsLogic.GetTweenState() == MenuTweenState.Visible)
            {
                base.gameObject.SetActive(true);
            }
            if (base.gameObject.transform.localScale == BaseMenuUI.globalHiddenScaleVector3)
            {
                base.gameObject.transform.localScale = Vector3.one;
            }
            TimeSpan timeLeft = this.summerQuestEndTime - JalvovikTime.Get();
            this.timerText.gameObject.SetActive(true);
            this.timerText.text = Functions.GetStringFromTimeSpan(timeLeft, 2) + " left";
        }
        else if (this.currentEvent == WorldRandomEventType.HalloweenTower || this.currentEvent == WorldRandomEventType.HalloweenSpirits)
        {
            this.iconImage.enabled = true;
            this.iconImage.sprite = WorldRandomEventSpriteLoader.LoadEventMainMenuButtonSprite(this.currentEvent);
            this.iconImage.SetNativeSize();
            if (this.mainMenuWorldsLogic.GetTweenState() == MenuTweenState.Visible)
            {
                base.gameObject.SetActive(true);
            }
            if (base.gameObject.transform.localScale == BaseMenuUI.globalHiddenScaleVector3)
            {
                base.gameObject.transform.localScale = Vector3.one;
            }
            TimeSpan timeLeft = this.halloweenEndTime - JalvovikTime.Get();
            this.timerText.gameObject.SetActive(true);
            this.timerText.text = Functions.GetStringFromTimeSpan(timeLeft, 2) + " left";
        }
        else
        {
            // An unrecognised event hides the button.
            base.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (this.glowParent != null && this.glowParent.gameObject.activeSelf)
        {
            this.glowParent.Rotate(Vector3.forward * Time.deltaTime * -10f);
        }
    }
}
