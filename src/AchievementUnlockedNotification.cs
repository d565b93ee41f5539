/*
 * Slides an achievement-unlocked panel in and out by tweening its width between 0 and the width
 * recorded at Setup. tweenState moves through Hidden, Tweening and Visible. Setup must run first,
 * since it records the full width and collapses the panel. Once visible, Update counts
 * revealedTimer down and then hides it. Clicking the panel opens the achievements menu at the last
 * target.
 */
using Prime31;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUnlockedNotification : MonoBehaviour
{
    /// <summary>
    /// The show tween lasts animationDuration and the hide tween lasts 0.2 seconds; revealedTimer
    /// is how long the panel stays fully open.
    /// </summary>
    const float animationDuration = 0.4f;
    const float revealedTimer = 5f;


    ITween<Vector2> revealTween;
    MenuTweenState tweenState;
    float maxWidth;
    RectTransform rect;

    Image icon = null;

    PlayerData.Achievement targetAchievement;

    float timer = 0;

    public void Setup()
    {
        rect = GetComponent<RectTransform>();
        icon = BaseMenuUI.FindComponent<Image>(rect, "AchievementIcon");
        maxWidth = rect.sizeDelta.x;
        rect.sizeDelta = new Vector2(0, rect.sizeDelta.y);
        revealTween = null;
        tweenState = MenuTweenState.Hidden;
    }

    void Update()
    {
        if (tweenState == MenuTweenState.Visible && timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                Hide();
                timer = 0;
            }
        }
    }

    public MenuTweenState GetTweenState() { return tweenState; }

    public void Show(PlayerData.Achievement achievement, bool instant = false)
    {
        // The target is stored before the early return, so a Show call while already visible
        // changes what OnClick opens but not the icon; General is never shown.
        targetAchievement = achievement;
        if (tweenState == MenuTweenState.Visible || achievement == PlayerData.Achievement.General)
            return;

        // Any running tween is stopped and dropped so two tweens don't drive the width at once.
        if (revealTween != null)
        {
            if (revealTween.isRunning())
                revealTween.stop(true);
            revealTween = null;
        }

        if (instant)
        {
            icon.sprite = ControllerHelper.uiSpriteStorage.GetAchievementIcon(achievement);
            ShowComplete();
            return;
        }

        gameObject.SetActive(true);
        icon.sprite = ControllerHelper.uiSpriteStorage.GetAchievementIcon(achievement);
        revealTween = rect.ZKsizeDeltaTo(new Vector2(maxWidth, rect.sizeDelta.y), animationDuration);
        // The completion handler reads the component back from the tween context, so the lambda
        // captures nothing.
        revealTween.setContext(this).setCompletionHandler(tween => ((AchievementUnlockedNotification)tween.context).ShowComplete()).start();
        tweenState = MenuTweenState.Tweening;

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.AchievementNotify);
    }

    public void Hide(bool instant = false)
    {
        if (tweenState == MenuTweenState.Hidden)
            return;

        if (revealTween != null)
        {
            if (revealTween.isRunning())
                revealTween.stop(true);
            revealTween = null;
        }

        if (instant)
        {
            HideComplete();
            return;
        }

        gameObject.SetActive(true);
        revealTween = rect.ZKsizeDeltaTo(new Vector2(0, rect.sizeDelta.y), 0.2f);
        revealTween.setContext(this).setCompletionHandler(tween => ((AchievementUnlockedNotification)tween.context).HideComplete()).start();
        tweenState = MenuTweenState.Tweening;
    }

    private void ShowComplete()
    {
        revealTween = null;
        tweenState = MenuTweenState.Visible;
        rect.sizeDelta = new Vector2(maxWidth, rect.sizeDelta.y);
        gameObject.SetActive(true);

        // The timer starts only once the panel is fully open, including for instant shows.
        timer = revealedTimer;
    }

    /// <summary>
    /// Besides collapsing and deactivating the panel, this shows the gameplay achievements icon,
    /// but only when GameplayUI is the top menu.
    /// </summary>
    private void HideComplete()
    {
        revealTween = null;
        tweenState = MenuTweenState.Hidden;
        rect.sizeDelta = new Vector2(0, rect.sizeDelta.y);
        gameObject.SetActive(false);
        AchievementsUI.MarkAchievementsUnclaimed();

        if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(GameplayUI))
        {
            ControllerHelper.gameplayUI.ShowAchievementsNotificationIcon(true);
        }
    }

    public void OnClick()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        AchievementsUI.SetupAchievementsUI(null, targetAchievement);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AchievementsUI));
    }

}
