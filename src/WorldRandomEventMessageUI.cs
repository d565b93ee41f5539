/*
 * Shows a short-lived popup with an optional looping sprite animation and optional body text,
 * animated in and out by fading, sliding, both, or not at all. A static setup call stores the
 * content and the animation type. DoVisualRefresh then applies them to the image and text and
 * works out the slide positions. The show and hide coroutines pick completion handlers and hand
 * off to InfoPopupUIAnimation, which either snaps to the end state or starts 0.35-second tweens.
 * ShowCompleted starts a five-second lifetime that Update counts down before hiding the menu.
 * Content is held in static fields that ClearInfo resets on teardown.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class WorldRandomEventMessageUI : BaseMenuUI
{
    /// <summary>
    /// ShowCompleted refills windowLifetime from this value each time the popup finishes appearing.
    /// </summary>
    private const float maxWindowLifetime = 5.0f; // In seconds

    /// <summary>
    /// Counts down only while the menu is Visible; in any other state Update zeroes it and calls
    /// HideMenu.
    /// </summary>
    private float windowLifetime; // In seconds
    /// <summary>
    /// Time left before the next sprite frame; DoShowAnimation resets it to frameDuration.
    /// </summary>
    private float frameTimer; // In seconds
    /// <summary>
    /// Index into spriteAnimationFrames, wrapped by FrameChanged.
    /// </summary>
    private int currentFrame;
    
    private RectTransform topItems;
    private Image topImage;
    private TextMeshProUGUI bodyText;

    /// <summary>
    /// Tween handles are kept so a forced transition can stop the tweens still running.
    /// </summary>
    private ITween<float> worldRandomEventMessageUIAlphaTween;
    private ITween<Vector3> worldRandomEventMessageUIMoveTween;
    private ITween<float> bodyTextAlphaTween;

    /// <summary>
    /// These statics are filled by SetupWorldRandomEventMessageUI before the instance refreshes,
    /// are shared by every instance, and are cleared by ClearInfo.
    /// </summary>
    private static Sprite[] spriteAnimationFrames = null;
    private static string infoText = null;
    /// <summary>
    /// Holds this default only until setup or ClearInfo replaces it with a value from ConfigData.
    /// </summary>
    private static float frameDuration = 0.3f;
    
    private static AnimationType animType;
    public enum AnimationType { Instant, Slide, Fade, Scale, SlideAndFade };
    /// <summary>
    /// Index 0 is the shown position and index 1 the hidden one; null means not yet computed for
    /// the current content.
    /// </summary>
    private static Vector2[] slideAnimationCoordinates = null;

    //
    // Set Up and Tear Down
    protected override void FindOwnComponents()
    {
        topItems = FindComponent<RectTransform>(transform, "TopItems");
        topImage = FindComponent<Image>(transform, "TopItems/MainImage");

        bodyText = FindComponent<TextMeshProUGUI>(transform, "TopItems/BodyText");
    }

    protected override void SetupMenu(int width, int height)
    {
        // The scale and the size work together so the on-screen size stays width by height, e.g.
        // width 1920 with factor 2 gives sizeDelta 960, scaled back up to 1920.
        float worldSpaceScaleFactor = globalScaleFactor;
        transform.localScale = new Vector3(worldSpaceScaleFactor, worldSpaceScaleFactor, 1.0f);
        
        RectTransform imRect = this.GetComponent<RectTransform>();
        imRect.sizeDelta = new Vector2(width / worldSpaceScaleFactor, height / worldSpaceScaleFactor);
        
        // Starts hidden at once; DoHideAnimation still waits one frame before acting.
        StartCoroutine(DoHideAnimation(true));
    }

    public override bool IsPartOfMenuStack()
    {
        return false;
    }

    public override void RemoveListeners()
    {
        // Resets the shared static content and unloads the sprites the loader brought in;
        // OnDestroy repeats the same cleanup.
        ClearInfo();
        WorldRandomEventSpriteLoader.UnloadCustomAssets();
    }

    void OnDestroy()
    {
        ClearInfo();
        WorldRandomEventSpriteLoader.UnloadCustomAssets();
    }

    public override void DoVisualRefresh()
    {
        if (spriteAnimationFrames != null)
        {
            // Restarts the animation at the first frame; Update advances it from here.
            currentFrame = 0;
            topImage.sprite = spriteAnimationFrames[currentFrame];
        }

        if (infoText != null)
        {
            bodyText.text = infoText;
            bodyText.gameObject.SetActive(true);
        }
        else
        {
            bodyText.gameObject.SetActive(false);
        }

        // Calculate show/hide coordinates based on screen size and sprite dimensions
        if (animType == AnimationType.Slide || animType == AnimationType.SlideAndFade)
        {
            // Computed once per setup, since setup nulls the array, and only when a first sprite
            // exists; without one the slide tweens are skipped.
            if (spriteAnimationFrames != null && spriteAnimationFrames[0] != null && slideAnimationCoordinates == null)
            {
                slideAnimationCoordinates = new Vector2[2];
                // Screen.height / 2 is integer division before the float divide, e.g. height 1081
                // and factor 2 give 540 / 2 = 270.
                float topY = Screen.height / 2 / globalScaleFactor;

                slideAnimationCoordinates[0] = new Vector2(0.0f, topY);
                // The hidden position is the shown one minus (image y minus half its scaled
                // height), e.g. topY 270, image y -50, height 100, scale 1 gives 270 - (-50 - 50)
                // = 370.
                slideAnimationCoordinates[1] = slideAnimationCoordinates[0] - new Vector2(0.0f, topImage.rectTransform.localPosition.y
                    - (topImage.rectTransform.sizeDelta.y * topImage.rectTransform.localScale.y / 2));

                // Parks the group at the hidden position so the next show slides it in.
                topItems.localPosition = slideAnimationCoordinates[1];
            }
        }
    }

    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {}

    //
    // Public Setup
    public static void SetupWorldRandomEventMessageUI(WorldRandomEventType eventType = WorldRandomEventType.Unknown, string titleText = null, string bodyText = null, Sprite[] spriteAnimationFrames = null, AnimationType animType = AnimationType.Fade)
    {
        // Only the body text, frames and animation type are stored; eventType is used just to look
        // up the frame duration.
        WorldRandomEventMessageUI.infoText = bodyText;
        WorldRandomEventMessageUI.spriteAnimationFrames = spriteAnimationFrames;
        WorldRandomEventMessageUI.animType = animType;

        // Forces DoVisualRefresh to recompute slide positions for the new sprites.
        slideAnimationCoordinates = null;

        frameDuration = ConfigData.GetEventUIAnimationFrameDuration(eventType);
    }

    //
    // Run UI
    private void Update()
    {
        // Update lifetime window if there is one - MUST be shown to bother updating lifetime
        if (windowLifetime > 0.0f && tweenState == MenuTweenState.Visible) 
        {
            windowLifetime -= Time.deltaTime;
        }
        else
        {
            windowLifetime = 0.0f;
            HideMenu();
        }

        // Handle multiple-image frame animations
        if (gameObject.activeSelf && spriteAnimationFrames != null && spriteAnimationFrames.Length > 0)
        {
            // When the timer runs out it refills to frameDuration and advances one frame, so with
            // 0.3 seconds a frame shows for a little over 0.3 seconds, depending on frame length.
            if (frameTimer > 0.0f)
            {
                frameTimer -= Time.deltaTime;
            }
            else
            {
                frameTimer = frameDuration;
                FrameChanged();
            }
        }
    }

    /// <summary>
    /// Keeps the image's RGB and changes only alpha, on both the image and the body text.
    /// </summary>
    private void SetAlphas(float alpha)
    {
        topImage.color = new Color(topImage.color.r, topImage.color.g, topImage.color.b, alpha);
        bodyText.alpha = alpha;
    }

    //
    // Hide and Show Animations
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        // Handlers stay null for Instant and Scale; with no tween started, InfoPopupUIAnimation
        // then calls HideCompleted directly. With SlideAndFade both tweens carry a handler, so
        // HideCompleted runs once per tween.
        System.Action<ITween<float>> alphaCompletionHandler = null;
        System.Action<ITween<Vector3>> slideCompletionHandler = null;

        if (animType == AnimationType.Fade || animType == AnimationType.SlideAndFade)
        {
            // tween.context is this instance because InfoPopupUIAnimation calls setContext(this).
            alphaCompletionHandler = (tween) => ((WorldRandomEventMessageUI)tween.context).HideCompleted();
        }

        if (animType == AnimationType.Slide || animType == AnimationType.SlideAndFade)
        {
            slideCompletionHandler = (tween) => ((WorldRandomEventMessageUI)tween.context).HideCompleted();
        }

        InfoPopupUIAnimation(MenuTweenState.Hidden, doInstant, alphaCompletionHandler, slideCompletionHandler);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        System.Action<ITween<float>> alphaCompletionHandler = null;
        System.Action<ITween<Vector3>> slideCompletionHandler = null;

        if (animType == AnimationType.Fade || animType == AnimationType.SlideAndFade)
        {
            alphaCompletionHandler = (tween) => ((WorldRandomEventMessageUI)tween.context).ShowCompleted();
        }

        if (animType == AnimationType.Slide || animType == AnimationType.SlideAndFade)
        {
            slideCompletionHandler = (tween) => ((WorldRandomEventMessageUI)tween.context).ShowCompleted();
        }

        // Gives the first sprite frame a full duration before Update advances it.
        frameTimer = frameDuration;

        InfoPopupUIAnimation(MenuTweenState.Visible, false, alphaCompletionHandler, slideCompletionHandler);
    }

    /// <summary>
    /// With forced set, it snaps to newState and stops the running tweens. Otherwise it enters
    /// Tweening and starts 0.35-second tweens whose handlers finish the transition.
    /// </summary>
    void InfoPopupUIAnimation(MenuTweenState newState, bool forced, System.Action<ITween<float>> alphaCompletionHandler, System.Action<ITween<Vector3>> slideCompletionHandler)
    {
        // Any state other than Hidden is treated as showing.
        bool isShow = (newState == MenuTweenState.Hidden) ? false : true;

        if (forced)
        {
            // Don't bother with a tween, statechange immediately
            tweenState = newState;

            if (animType == AnimationType.Fade || animType == AnimationType.SlideAndFade)
            {
                // Kill any ongoing alpha tween too
                if(worldRandomEventMessageUIAlphaTween != null)
                {
                    worldRandomEventMessageUIAlphaTween.stop(true, false);
                }
                if (bodyTextAlphaTween != null)
                {
                    bodyTextAlphaTween.stop(false, false);
                }
                float newAlpha = isShow ? 1.0f : 0.0f;
                SetAlphas(newAlpha);
            }

            if (animType == AnimationType.Slide || animType == AnimationType.SlideAndFade)
            {
                if (worldRandomEventMessageUIMoveTween != null)
                {
                    worldRandomEventMessageUIMoveTween.stop(false, false);
                }
                // Without computed coordinates the position is left untouched.
                if (slideAnimationCoordinates != null && slideAnimationCoordinates.Length == 2)
                {
                    // 0 = Show position, 1 = Hide position
                    topItems.localPosition = slideAnimationCoordinates[isShow ? 0 : 1];
                }
            }
        }
        else
        {
            // Animation is starting, but hasn't finished
            tweenState = MenuTweenState.Tweening;
            // Tracks whether any tween will later call a completion handler.
            bool tweenStarted = false;

            if (animType == AnimationType.SlideAndFade || animType == AnimationType.Slide)
            {
                if (slideAnimationCoordinates != null && slideAnimationCoordinates.Length == 2)
                {
                    Vector2 newPos = slideAnimationCoordinates[isShow ? 0 : 1];
                    worldRandomEventMessageUIMoveTween = topItems.ZKlocalPositionTo(newPos, 0.35f).setContext(this).setCompletionHandler(slideCompletionHandler);
                    worldRandomEventMessageUIMoveTween.start();
                    tweenStarted = true;
                }
            }

            if (animType == AnimationType.Fade || animType == AnimationType.SlideAndFade)
            {
                float newAlpha = isShow ? 1.0f : 0.0f;

                worldRandomEventMessageUIAlphaTween = topImage.ImageAlphaTo(newAlpha, 0.35f).setContext(this).setCompletionHandler(alphaCompletionHandler);
                worldRandomEventMessageUIAlphaTween.start();

                // The body text tween has no handler; only the image alpha tween reports
                // completion for the fade.
                ITween<float> tmpAlphaTween = bodyText.TMPalphaTo(newAlpha, 0.35f);
                tmpAlphaTween.start();
                bodyTextAlphaTween = tmpAlphaTween;
                tweenStarted = true;
            }
            else
            {
                // Types without a fade are forced fully opaque, so an earlier fade-out cannot
                // leave them invisible.
                SetAlphas(1.0f);
            }

            // No tween was started (Instant, Scale, or Slide without coordinates), so the
            // completion runs now and the state leaves Tweening.
            if (!tweenStarted)
            {
                if (isShow)
                {
                    ShowCompleted();
                }
                else
                {
                    HideCompleted();
                }
            }
        }
    }        

    /// <summary>
    /// Snaps to the final hidden alpha and position, then deactivates the object, which also stops
    /// Update.
    /// </summary>
    void HideCompleted()
    {
        if (animType == AnimationType.Fade || animType == AnimationType.SlideAndFade)
        {
            SetAlphas(0.0f);
        }

        if (animType == AnimationType.Slide || animType == AnimationType.SlideAndFade)
        {
            if (slideAnimationCoordinates != null && slideAnimationCoordinates.Length == 2)
            {
                 topItems.localPosition = slideAnimationCoordinates[1];
            }
        }

        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The lifetime starts only here, so the five seconds count from the end of the show tween.
    /// </summary>
    void ShowCompleted()
    {
        if (animType == AnimationType.Fade || animType == AnimationType.SlideAndFade)
        {
            SetAlphas(1.0f);
        }

        if (animType == AnimationType.Slide || animType == AnimationType.SlideAndFade)
        {
            if (slideAnimationCoordinates != null && slideAnimationCoordinates.Length == 2)
            {
                topItems.localPosition = slideAnimationCoordinates[0];
            }
        }

        tweenState = MenuTweenState.Visible;

        windowLifetime = maxWindowLifetime;
    }

    /// <summary>
    /// If an instance exists and is visible or mid-tween, it is marked Visible and then hidden and
    /// reshown instantly. Otherwise the root UI toggles the menu on.
    /// </summary>
    internal static new void ForceShowMenu()
    {
        WorldRandomEventMessageUI menu = ControllerHelper.rootUI.GetUIElementOfType<WorldRandomEventMessageUI>();

        if (menu != null && (menu.tweenState == MenuTweenState.Tweening || menu.tweenState == MenuTweenState.Visible))
        {
            menu.tweenState = MenuTweenState.Visible;
            if (menu.gameObject.activeSelf)
            {
                menu.HideMenu(true);
            }
            menu.ShowMenu(true);
        }
        else // Not active
        {
            ControllerHelper.rootUI.OnOrOffMenu(typeof(WorldRandomEventMessageUI));
        }
    }

    void FrameChanged()
    {
        // Wraps around, e.g. with three frames the index runs 0, 1, 2, 0.
        currentFrame = (currentFrame + 1) % spriteAnimationFrames.Length;
        topImage.sprite = spriteAnimationFrames[currentFrame];
        // Resizes the image to each sprite's own pixel size, so frames of different sizes change
        // the layout.
        topImage.SetNativeSize();
    }

    /// <summary>
    /// Empties the shared content so a later popup starts without old text, frames or slide
    /// positions. The frame duration goes back to the Unknown event's value.
    /// </summary>
    void ClearInfo()
    {
        slideAnimationCoordinates = null;
        infoText = null;
        spriteAnimationFrames = null;
        frameDuration = ConfigData.GetEventUIAnimationFrameDuration(WorldRandomEventType.Unknown);
    }
}
