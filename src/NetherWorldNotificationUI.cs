/*
 * Drives a full-screen notification panel for nether world phases: waiting for players, a
 * get-ready countdown, a start banner, enemies cleared and completion. The static
 * SetNetherWorldNotificationUIValues sets the phase and its duration before the menu refreshes.
 * DoVisualRefresh then copies that duration into timeLeftInSeconds and chooses between the
 * waiting-time view and the image view. Update counts the time down each frame, updates the label
 * or sprite for the current mode, and closes the menu through rootUI when a timed mode runs out.
 * Show and hide animations move the panel's local position with a 0.25-second tween and record the
 * result in tweenState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class NetherWorldNotificationUI : BaseMenuUI
{
    /// <summary>
    /// Countdown sprites, indexed by whole seconds left: 0, 1 and 2.
    /// </summary>
    public Sprite[] timeSprites;
    public Sprite getReadySprite;
    public Sprite startSprite;
    public Sprite completedSprite;
    public Sprite enemiesCleared;

    private RectTransform topGroup;
    private Image mainBG;

    private RectTransform basicView;
    private Image basicViewImage;


    private RectTransform waitingTimeView;
    private TextMeshProUGUI waitingTimeLabel;

    /// <summary>
    /// Starts at a value other than 1, 2 or 3, so the first counted second always plays its sound.
    /// </summary>
    private int lastCounterAudioPlayedTime = 666;

    /// <summary>
    /// These are static so they can be set before the menu instance refreshes. They keep their
    /// values across openings.
    /// </summary>
    private static float waitTimeInSeconds = 0;
    private static HalloweenTowerNotificationUI.ChallengeNotificationType mode;
    private static Vector3 visibleScale = Vector3.one;
    private float timeLeftInSeconds = 0;

    ITween<Vector3> locationUITween;

    private const string defaultWaitingTimeText = "Estimated wait time: {0}s";
    private const string defaultWaitingDefaultText = "Waiting for players...";

    protected override void FindOwnComponents()
    {
        topGroup = FindComponent<RectTransform>(transform, "TopItems");
        mainBG = FindComponent<Image>(topGroup, "MainBG");

        basicView = FindComponent<RectTransform>(mainBG.rectTransform, "BasicView");
        basicViewImage = FindComponent<Image>(basicView, "BasicViewImage");

        waitingTimeView = FindComponent<RectTransform>(mainBG.rectTransform, "WaitingTimeView");
        waitingTimeLabel = FindComponent<TextMeshProUGUI>(waitingTimeView, "WaitingTimeLabel");
    }

    /// <summary>
    /// The panel is scaled by globalScaleFactor and its size divided by the same factor, so it
    /// still covers the screen. For example, a width of 1920 with scale 2 gives a sizeDelta of 960,
    /// drawn at 1920.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        float scale = globalScaleFactor;
        visibleScale = new Vector3(scale, scale, 1);
        transform.localScale = visibleScale;
        RectTransform rectTransform = base.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(((float)width) / scale, ((float)height) / scale);
    }

    private void Update()
    {
        // The countdown keeps running in every mode, including Unknown.
        timeLeftInSeconds -= Time.deltaTime;

        if (mode == HalloweenTowerNotificationUI.ChallengeNotificationType.WaitingForPlayers)
        {
            // Once the estimate passes zero, the label falls back to the plain waiting text. This
            // mode never closes itself.
            if (timeLeftInSeconds < 0)
            {
                waitingTimeLabel.text = defaultWaitingDefaultText;
            }
            else
            {
                // The cast truncates, so 7.9 seconds shows as 7s.
                waitingTimeLabel.text = string.Format(defaultWaitingTimeText, ((int)timeLeftInSeconds));
            }
        }
        else if (mode == HalloweenTowerNotificationUI.ChallengeNotificationType.GetReady)
        {
            // When the countdown passes zero, this call switches the mode to Start and resets the
            // time to 4. The check below then sees a positive value, so the get-ready mode hands
            // over to the start banner instead of closing.
            SetupGetReadyViewByTimeLeft(timeLeftInSeconds);
            basicViewImage.SetNativeSize();

            if (timeLeftInSeconds < 0)
            {
                // Resetting the mode to Unknown stops Update from touching the view and from
                // calling ClosePopup again.
                mode = HalloweenTowerNotificationUI.ChallengeNotificationType.Unknown;
                ClosePopup();
            }
        }
        else if (mode == HalloweenTowerNotificationUI.ChallengeNotificationType.Start)
        {
            basicViewImage.sprite = startSprite;
            basicViewImage.SetNativeSize();

            if (timeLeftInSeconds < 0)
            {
                mode = HalloweenTowerNotificationUI.ChallengeNotificationType.Unknown;
                ClosePopup();
            }
        }
        else if (mode == HalloweenTowerNotificationUI.ChallengeNotificationType.EnemiesKilled)
        {
            basicViewImage.sprite = enemiesCleared;
            basicViewImage.SetNativeSize();

            if (timeLeftInSeconds < 0)
            {
                mode = HalloweenTowerNotificationUI.ChallengeNotificationType.Unknown;
                ClosePopup();
            }
        }
        else if (mode == HalloweenTowerNotificationUI.ChallengeNotificationType.Complete)
        {
            basicViewImage.sprite = completedSprite;
            basicViewImage.SetNativeSize();

            if (timeLeftInSeconds < 0)
            {
                mode = HalloweenTowerNotificationUI.ChallengeNotificationType.Unknown;
                ClosePopup();
            }
        }
    }

    /// <summary>
    /// Runs each time the menu is shown. It restores the scale, picks the view for the current mode
    /// and restarts the countdown from the static wait time.
    /// </summary>
    public override void DoVisualRefresh()
    {
        gameObject.SetActive(true);
        transform.localScale = visibleScale;

        waitingTimeView.gameObject.SetActive(mode == HalloweenTowerNotificationUI.ChallengeNotificationType.WaitingForPlayers);
        basicView.gameObject.SetActive(mode != HalloweenTowerNotificationUI.ChallengeNotificationType.WaitingForPlayers);

        timeLeftInSeconds = waitTimeInSeconds;
        closeCoroutineRunning = false;
    }

    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
    }

    public override bool IsPartOfMenuStack()
    {
        return false;
    }

    /// <summary>
    /// Waits one frame, then slides the panel up by its background height and deactivates it when
    /// the tween ends.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> example1 = (ITween<Vector3> tween) =>
        {
            NetherWorldNotificationUI item = (NetherWorldNotificationUI)tween.context;
            item.HideCompleted();
        };

        DefaultUIAnimation(new Vector2(0, mainBG.rectTransform.sizeDelta.y), MenuTweenState.Hidden, false, example1);

    }

    /// <summary>
    /// Waits one frame, then slides the panel back to the origin.
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> example1 = (ITween<Vector3> tween) =>
        {
            NetherWorldNotificationUI item = (NetherWorldNotificationUI)tween.context;
            item.ShowCompleted();
        };
        DefaultUIAnimation(new Vector2(0, 0), MenuTweenState.Visible, false, example1);
    }

    private void DefaultUIAnimation(Vector3 newLocalPos, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween = null)
    {
        if (forced)
        {
            tweenState = newState;
            if (locationUITween != null && locationUITween.isRunning())
            {
                locationUITween.stop(true, true);
            }
            transform.localScale = newLocalPos;
        }
        else
        {
            // Marks the panel as Tweening until the completion handler sets the final state. The
            // tween gets this panel as context so the handler can cast it back.
            tweenState = MenuTweenState.Tweening;
            locationUITween = transform.ZKlocalPositionTo(newLocalPos, 0.25f).setContext(this);
            if (doAfterTween != null)
            {
                locationUITween.setCompletionHandler(doAfterTween);
            }
            locationUITween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Must be called before the menu is refreshed, because DoVisualRefresh reads these values.
    /// </summary>
    public static void SetNetherWorldNotificationUIValues(HalloweenTowerNotificationUI.ChallengeNotificationType mode, float waitTime)
    {
        NetherWorldNotificationUI.mode = mode;
        NetherWorldNotificationUI.waitTimeInSeconds = waitTime;
    }

    /// <summary>
    /// Slides the panel up, refreshes its content once hidden, then slides it back down. The hidden
    /// handler runs DoVisualRefresh, which resets timeLeftInSeconds from the static wait time.
    /// </summary>
    public IEnumerator HideAndShow(float newWaitTime)
    {
        timeLeftInSeconds = newWaitTime;
        if (locationUITween != null && locationUITween.isRunning())
        {
            locationUITween.stop(false, false);
        }

        yield return null;

        Action<ITween<Vector3>> hidden = (ITween<Vector3> tween1) =>
        {
            NetherWorldNotificationUI item = (NetherWorldNotificationUI)tween1.context;
            item.ShowCompleted();
            DoVisualRefresh();

            Action<ITween<Vector3>> shown = (ITween<Vector3> tween2) =>
            {
                NetherWorldNotificationUI item2 = (NetherWorldNotificationUI)tween2.context;
                item2.ShowCompleted();
            };
            DefaultUIAnimation(new Vector2(0, 0), MenuTweenState.Visible, false, shown);
        };

        DefaultUIAnimation(new Vector2(0, mainBG.rectTransform.sizeDelta.y), MenuTweenState.Hidden, false, hidden);
    }

    /// <summary>
    /// Update passes the field itself, so the parameter and this.timeLeftInSeconds hold the same
    /// value here.
    /// </summary>
    private void SetupGetReadyViewByTimeLeft(float timeLeftInSeconds)
    {
        // Once the countdown passes zero, the mode changes to Start with a 4-second banner and the
        // start sound plays a single time.
        if (this.timeLeftInSeconds < 0)
        {
            mode = HalloweenTowerNotificationUI.ChallengeNotificationType.Start;
            basicViewImage.sprite = startSprite;
            this.timeLeftInSeconds = 4.0f;

            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.NetherStart);
            return;
        }

        // For example, 1.7 seconds floors to 1, which shows timeSprites[1] and passes 2 to
        // PlayCounterAudio. Passing seconds plus one keeps each tick distinct.
        int secondsLeft = Mathf.FloorToInt(timeLeftInSeconds);
        switch (secondsLeft)
        {
            case 0:
                basicViewImage.sprite = timeSprites[0];
                PlayCounterAudio(1);
                break;
            case 1:
                basicViewImage.sprite = timeSprites[1];
                PlayCounterAudio(2);
                break;
            case 2:
                basicViewImage.sprite = timeSprites[2];
                PlayCounterAudio(3);
                break;
            default:
                // Three or more seconds left shows the get-ready sprite.
                if (this.timeLeftInSeconds > 2)
                {
                    basicViewImage.sprite = getReadySprite;
                }
                break;
        }
    }

    /// <summary>
    /// The counter sound plays only when the value differs from the last one played, so each second
    /// sounds once even though Update calls this every frame.
    /// </summary>
    private void PlayCounterAudio(int seconds)
    {
        if (lastCounterAudioPlayedTime != seconds)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.HalloweenTowerCounter);
            lastCounterAudioPlayedTime = seconds;
        }
    }

    private bool closeCoroutineRunning = false;
    IEnumerator CloseAfterTime(float time)
    {
        closeCoroutineRunning = true;
        yield return new WaitForSeconds(time);

        if (GetTweenState() == MenuTweenState.Visible)
        {
            ClosePopup();
            closeCoroutineRunning = false;
        }
    }

    /// <summary>
    /// Closes only from the Visible state by toggling this menu type through rootUI. While a tween
    /// is running, the call does nothing.
    /// </summary>
    private void ClosePopup()
    {
        if (tweenState == MenuTweenState.Visible)
        {
            ControllerHelper.rootUI.OnOrOffMenu(GetType());
        }
    }

    /// <summary>
    /// The back button goes through PositiveButtonPressed to NegativeButtonPressed.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        PositiveButtonPressed();
    }

    public void PositiveButtonPressed()
    {
        NegativeButtonPressed();
    }

    /// <summary>
    /// Only plays the click sound, and only when ShouldWeHandleButtonPress allows it. No button
    /// closes the panel.
    /// </summary>
    public void NegativeButtonPressed()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
    }
}
