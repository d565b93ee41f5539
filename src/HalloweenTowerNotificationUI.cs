/*
 * Shows a timed banner for the Halloween tower challenge, driven by a static mode and wait time
 * that are set before the menu opens. DoVisualRefresh copies the static wait time into a
 * per-instance countdown and picks either the waiting-text view or the image view. Update then
 * subtracts frame time and, depending on mode, rewrites the wait estimate, steps a 3-2-1 countdown
 * with sounds, or shows the completion image. Opening and closing slide the panel with position
 * tweens whose handlers set the tween state, and the countdown and completion paths close the menu
 * through the root UI.
 */
using System;
using System.Collections;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class HalloweenTowerNotificationUI : BaseMenuUI
{
    private static Vector3 visibleScale = Vector3.one;
    public Sprite getReadySprite;
    public Sprite gogogoSprite;
    public Sprite completedSprite;
    public Sprite[] timeSprites;

    public enum ChallengeNotificationType
    {
        Unknown,
        WaitingForPlayers,
        GetReady,
        Start,
        EnemiesKilled,
        Complete
    }

    private RectTransform topGroup;
    private Image mainBG;

    private RectTransform basicView;
    private Image basicViewImage;

    private RectTransform waitingTimeView;
    private TMPro.TextMeshProUGUI waitingTimeLabel;

    /// <summary>
    /// These two statics let SetHalloweenNotificationUIValues work without an instance; the wait
    /// time only reaches the countdown at the next DoVisualRefresh.
    /// </summary>
    private static float waitTimeInSeconds;
    private static ChallengeNotificationType mode;
    /// <summary>
    /// Decremented in Update every frame and in every mode, even after it goes negative;
    /// DoVisualRefresh and HideAndShow reset it.
    /// </summary>
    float timeLeftInSeconds;

    // TweenList
    private ITween<Vector3> locationUITween;

    private const string defaultWaitingTimeText = "Estimated wait time: {0}s";
    private const string defaultWaitingDefaultText = "Waiting for players...";
    /// <summary>
    /// Stops a second CloseAfterTime coroutine from starting while one is pending; it is cleared by
    /// DoVisualRefresh or after a close that actually happens.
    /// </summary>
    private bool closeCoroutineRunning;
    private int lastCounterAudioPlayedTime = 666;	//because right now we are doing switch-cases based on this var, I've added arbitrary var for switch-case
    private bool isTowerStartAudioPlayed = true;	//to play audio at start instead of 4...3 timer's first call...

    protected override void FindOwnComponents()
    {
        topGroup = FindComponent<RectTransform>(transform, "TopItems");
        mainBG = FindComponent<Image>(topGroup, "MainBG");
        basicView = FindComponent<RectTransform>(mainBG.rectTransform, "BasicView");
        basicViewImage = FindComponent<Image>(basicView, "BasicViewImage");
        waitingTimeView = FindComponent<RectTransform>(mainBG.rectTransform, "WaitingTimeView");
        waitingTimeLabel = FindComponent<TMPro.TextMeshProUGUI>(waitingTimeView, "WaitingTimeLabel");
    }

    /// <summary>
    /// Dividing the size by the same factor used for the scale makes the scaled panel cover the
    /// given pixel area; for example, a width of 1920 with factor 2 gives a sizeDelta width of 960,
    /// drawn at 1920.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        float globalFactor = BaseMenuUI.globalScaleFactor;
        visibleScale = new Vector3(globalFactor, globalFactor, 1f);
        transform.localScale = visibleScale;

        RectTransform rt = GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2((float)width / globalFactor, (float)height / globalFactor);
    }

    void Update()
    {
        timeLeftInSeconds -= Time.deltaTime;

        if (mode == ChallengeNotificationType.WaitingForPlayers)
        {
            if (timeLeftInSeconds < 0)
            {
                waitingTimeLabel.text = defaultWaitingDefaultText;
            }
            else
            {
                // The cast truncates, so 4.9 seconds left reads as "4s" and anything from 0 up to
                // 1 reads as "0s"; below zero the plain waiting text replaces it.
                waitingTimeLabel.text = string.Format(defaultWaitingTimeText, (int)timeLeftInSeconds);
            }
        }
        else if (mode == ChallengeNotificationType.GetReady)
        {
            SetupGetReadyViewByTimeLeft(timeLeftInSeconds);
            basicViewImage.SetNativeSize();
        }
        else if (mode == ChallengeNotificationType.Complete)
        {
            basicViewImage.sprite = completedSprite;
            basicViewImage.SetNativeSize();
            // Final State for Challenge
            if (timeLeftInSeconds < 0)
            {
                // Switching to Unknown makes every branch of Update skip, so ClosePopup is
                // requested only once.
                mode = ChallengeNotificationType.Unknown;
                ClosePopup();
            }
        }
    }

    public override void DoVisualRefresh()
    {
        gameObject.SetActive(true);

        transform.localScale = visibleScale;

        // Exactly one view is active: the text view for WaitingForPlayers and the image view for
        // every other mode.
        waitingTimeView.gameObject.SetActive(mode == ChallengeNotificationType.WaitingForPlayers);
        basicView.gameObject.SetActive(!(mode == ChallengeNotificationType.WaitingForPlayers));
        
        timeLeftInSeconds = waitTimeInSeconds;
        closeCoroutineRunning = false;
    }

    //This menu has no icon.
    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
    }

    public override bool IsPartOfMenuStack()
    {
        return false;
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        Action <ITween<Vector3>> hidden = (ITween<Vector3> tween) =>
        {
            HalloweenTowerNotificationUI thisMenu = (HalloweenTowerNotificationUI)tween.context;
            thisMenu.HideCompleted();
        };
        // Hides by sliding the panel up by the background's height; showing slides it back to the
        // origin.
        DefaultUIAnimation(new Vector2(0f, mainBG.rectTransform.sizeDelta.y), MenuTweenState.Hidden, false, hidden);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        Action <ITween<Vector3>> shown = (ITween<Vector3> tween) =>
        {
            HalloweenTowerNotificationUI thisMenu = (HalloweenTowerNotificationUI)tween.context;
            thisMenu.ShowCompleted();
        };
        DefaultUIAnimation(new Vector2(0f, 0f), MenuTweenState.Visible, false, shown);
    }

    /// <summary>
    /// Every caller in this class passes forced as false, so the path taken records Tweening and
    /// leaves the final state to the completion handler.
    /// </summary>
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
            tweenState = MenuTweenState.Tweening;
            // setContext(this) is what lets the handlers above cast tween.context back to this
            // menu.
            locationUITween = transform.ZKlocalPositionTo(newLocalPos, tweenTimeForElements).setContext(this);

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

        this.gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Only stores the values; the menu must be opened separately.
    /// </summary>
    public static void SetHalloweenNotificationUIValues(ChallengeNotificationType mode, float waitTime)
    {
        // Set static after this doesn't open menu
        HalloweenTowerNotificationUI.mode = mode;
        waitTimeInSeconds = waitTime;
    }

    /// <summary>
    /// Slides the panel out, refreshes it while hidden, then slides it back in, chaining the steps
    /// through completion handlers. The DoVisualRefresh in the hide handler copies
    /// waitTimeInSeconds into timeLeftInSeconds, replacing newWaitTime once the hide finishes.
    /// </summary>
    public IEnumerator HideAndShow(float newWaitTime)
    {
        timeLeftInSeconds = newWaitTime;
        if (locationUITween != null && locationUITween.isRunning())
        {
            locationUITween.stop(false,false);
        }
        yield return null;

        Action<ITween<Vector3>> hidden = (ITween<Vector3> tween1) =>
        {
            HalloweenTowerNotificationUI thisMenu = (HalloweenTowerNotificationUI)tween1.context;
            thisMenu.ShowCompleted();
            //Refresh the data on this screen before showing it.
            DoVisualRefresh();

            Action<ITween<Vector3>> shown = (ITween<Vector3> tween2) =>
            {
                HalloweenTowerNotificationUI me = (HalloweenTowerNotificationUI)tween2.context;
                me.ShowCompleted();
            };
            DefaultUIAnimation(new Vector2(0f, 0f), MenuTweenState.Visible, false, shown);
        };
        DefaultUIAnimation(new Vector2(0f, mainBG.rectTransform.sizeDelta.y), MenuTweenState.Hidden, false, hidden);
    }

    /// <summary>
    /// Rounds to the nearest second: 3.4 and 2.6 both give 3 and the third time sprite, and 1.4
    /// gives 1 and the first. At 3.6 the result is 4, which falls to default, and because the field
    /// (the same value) is above 3, the get-ready sprite shows. Results of 0 or below show the go
    /// sprite, play the start sound once, and schedule a close one second later.
    /// </summary>
    private void SetupGetReadyViewByTimeLeft(float timeLeftInSeconds)
    {
        switch (Mathf.RoundToInt(timeLeftInSeconds))
        {
            case 1:
                basicViewImage.sprite = timeSprites[0];
                PlayTowerCounterAudio(1);
                break;
            case 2:
                basicViewImage.sprite = timeSprites[1];
                PlayTowerCounterAudio(2);
                break;
            case 3:
                basicViewImage.sprite = timeSprites[2];
                PlayTowerCounterAudio(3);
                break;
            default:
                if (this.timeLeftInSeconds > 3)
                {
                    basicViewImage.sprite = getReadySprite;
                }
                else
                {
                    if (!isTowerStartAudioPlayed)
                    {
                        float effectLength = ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.HalloweenTowerStart, 0f, -1);
                        WorldRandomEventType currentType = WorldRandomEventType.HalloweenTower;
                        if (ConfigData.GetMusicIndexFromWorldRandomEventType(currentType) > 0)
                            ControllerHelper.audioManager.PlayEventMusic(ConfigData.GetMusicIndexFromWorldRandomEventType(currentType), effectLength * 0.1f, currentType);
                        isTowerStartAudioPlayed = true;
                    }
                    basicViewImage.sprite = gogogoSprite;
                    if (!closeCoroutineRunning)
                    {
                        // Later frames still land in this branch, so the flag set inside the
                        // coroutine is what prevents repeated closes.
                        StartCoroutine(CloseAfterTime(1f));
                    }
                }
                break;
        }
    }

    private void PlayTowerCounterAudio(int seconds)
    {
        if (lastCounterAudioPlayedTime != seconds) //to to prevent many times playing same audio loop..
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.HalloweenTowerCounter, 0f, -1);
            // Remembering the second makes each of 3, 2 and 1 sound once, even though Update calls
            // this every frame. Clearing isTowerStartAudioPlayed arms the start sound for the go
            // sprite.
            lastCounterAudioPlayedTime = seconds;
            isTowerStartAudioPlayed = false;     //mark so audio can be played next time on gogogo sprite call...
        }
    }

    /// <summary>
    /// If the menu is not Visible when the delay ends, nothing closes and the flag stays set, so no
    /// further close is scheduled until DoVisualRefresh clears it.
    /// </summary>
    private IEnumerator CloseAfterTime(float time)
    {
        closeCoroutineRunning = true;
        yield return new WaitForSeconds(time);
        if (GetTweenState() == MenuTweenState.Visible)
        {
            ClosePopup();
            closeCoroutineRunning = false;
        }
    }

    //close ui'yi kapatıyor
    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(GetType());
    }

    /*  
     *  Button and Hardware related functions below
     *  These only exists to help keep each menu coherent and cycle-free.
     */

    //A positive no matter what. Only has an X button
    public override void HardwareBackButtonPressed()
    {
        PositiveButtonPressed();
    }

    public void PositiveButtonPressed()
    {
        NegativeButtonPressed();
    }

    /// <summary>
    /// The hardware back and positive buttons both end here, and only the click sound plays; none
    /// of these paths closes the menu.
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
