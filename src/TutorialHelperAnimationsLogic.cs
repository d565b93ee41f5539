/*
 * Shows tutorial hints on screen: a pulsing highlight frame over the jump or action button,
 * growing and fading rectangles over a visible world UI button, and a tapping finger over the
 * first orange block from a fixed list of map points. A tutorial bot's customData picks which of
 * these starts. SetJumpButton, SetActionButton and SetWorldUIButtons create the frames and a pool
 * of three highlight rectangles, and Update reads worldUIButtons every frame, so they must run
 * first. The portal and finger effects share that pool and hand it over through the flags
 * animatingPortalButtons, animatingFinger, rectHighlightsActive and rectAnimationPlaying. When a
 * finger animation ends, another one is scheduled while an orange block remains.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using BasicTypes;

public class TutorialHelperAnimationsLogic : MonoBehaviour
{
    /// <summary>
    /// Sprites loaded from these paths with Resources.Load are unloaded again in OnDestroy.
    /// </summary>
    private const string actionButtonImagePath = "Textures/Tutorial/tutorial_hudButton_highlight_50percent";
    private const string rectHighlightPath = "Textures/Tutorial/tutorial_rectangleButton_highlight";
    private const string fingerSpritePath1 = "Textures/Tutorial/tutorial_finger";
    private const string fingerSpritePath2 = "Textures/Tutorial/tutorial_finger_press";

    private Image jumpButtonFrame;
    private Image actionButtonFrame;
    private Sprite rectHighlight;
    private RectTransform[] rectHighlights;
    private RectTransform finger;
    private Sprite[] fingerAnimFrames;
    private Vector2i fingerMapPoint;
    /// <summary>
    /// Candidate map points for the finger, checked in array order; the first that holds an
    /// OrangeBlock is the one pointed at.
    /// </summary>
    private readonly Vector2i[] blockCoords = new Vector2i[]
    {
        new Vector2i(0x41, 0x28),
        new Vector2i(0x41, 0x27),
        new Vector2i(0x41, 0x26),
        new Vector2i(0x42, 0x26),
        new Vector2i(0x43, 0x26)
    };
    /// <summary>
    /// While the player stands on any of these map points, Update starts no world UI button
    /// highlight.
    /// </summary>
    private readonly Vector2i[] noAnimationWorldUIButtonCoords = new Vector2i[]
    {
        new Vector2i(48,38),
        new Vector2i(49,38),
        new Vector2i(49,39),
        new Vector2i(48,39)
    };

    /// <summary>
    /// Player position when the portal highlight last started. Update restarts the highlight only
    /// after the player has moved away from it horizontally.
    /// </summary>
    private Vector2i playerLastMapPointWhenAnimatingPortalButtons = Vector2i.GetZero();
    private RectTransform[] worldUIButtons;
    /// <summary>
    /// The frame that is pulsing now. PumpItemAlpha keeps looping only while this still refers to
    /// its own frame, so changing or clearing it ends that loop.
    /// </summary>
    private GameObject currentlyAnimatedControl;
    /// <summary>
    /// Cleared to tell a running EnlargeAndFade loop to stop. rectAnimationPlaying stays true from
    /// the start of that loop until its cleanup has finished.
    /// </summary>
    private bool rectHighlightsActive;
    private bool animatingPortalButtons;
    private bool animatingFinger;
    private bool rectAnimationPlaying;
    /// <summary>
    /// Null until the first bot with customData 2, and false once no orange block is left. Case 2
    /// sets it only while it is null, so after false the finger never restarts.
    /// </summary>
    private bool? allowFingerAnimations;

    void OnDestroy()
    {
        if (jumpButtonFrame != null && jumpButtonFrame.sprite != null)
        {
            Resources.UnloadAsset(jumpButtonFrame.sprite);
        }
        if (actionButtonFrame != null && actionButtonFrame.sprite != null)
        {
            Resources.UnloadAsset(actionButtonFrame.sprite);
        }
        if (rectHighlight != null)
        {
            Resources.UnloadAsset(rectHighlight);
        }
        if (fingerAnimFrames != null)
        {
            for (int i = 0; i < fingerAnimFrames.Length; i++)
            {
                Resources.UnloadAsset(fingerAnimFrames[i]);
            }
        }
        // Pairs with the listener added in Start.
        TutorialBotSignWorldMessages.RemoveBotTriggeredListener(TutorialBotTriggered);
    }

    void Start()
    {
        if (finger == null)
        {
            CreateFinger();
        }
        rectHighlightsActive = animatingPortalButtons = animatingFinger = rectAnimationPlaying = false;
        allowFingerAnimations = null;
        TutorialBotSignWorldMessages.AddBotTriggeredListener(TutorialBotTriggered);
    }

    void TutorialBotTriggered(TutorialBotData botData)
    {
        // customData 0 pulses the action button, 1 the jump button and 2 starts the finger. Other
        // values do nothing.
        switch (botData.customData)
        {
            case 0:
                AnimateActionButton();
                break;
            case 1:
                AnimateJumpButton();
                break;
            case 2:
                if (allowFingerAnimations == null)
                {
                    allowFingerAnimations = true;
                }
                AnimateFinger();
                break;
        }
    }

    public void CreateFinger()
    {
        // The parent sits under CanvasUI with the global UI scale. Update and PlayFingerAnimation
        // move this parent to the block's screen position, while the finger keeps a fixed offset
        // inside it.
        RectTransform mainParent = new GameObject("TutorialFingerParent").AddComponent<RectTransform>();
        mainParent.SetParent(GameObject.Find("CanvasUI").transform);
        mainParent.localScale = Vector2.one * BaseMenuUI.globalScaleFactor;

        finger = new GameObject("TutorialFinger").AddComponent<RectTransform>();
        finger.SetParent(mainParent, false);
        finger.localPosition = new Vector2(20, -94);
        Image img = finger.gameObject.AddComponent<Image>();
        img.raycastTarget = false;

        fingerAnimFrames = new Sprite[2];
        fingerAnimFrames[0] = Resources.Load<Sprite>(fingerSpritePath1);
        fingerAnimFrames[1] = Resources.Load<Sprite>(fingerSpritePath2);
        img.sprite = fingerAnimFrames[0];
        img.SetNativeSize();

        // Hidden until PlayFingerAnimation shows it.
        mainParent.gameObject.SetActive(false);
    }

    public void SetJumpButton(Image jumpButton)
    {
        RectTransform rt = jumpButton.GetComponent<RectTransform>();

        RectTransform parent = new GameObject("JumpButtonFrame").AddComponent<RectTransform>();

        parent.SetParent(jumpButton.transform.parent);
        // The frame is a sibling of the button at the same local position, with its x scale
        // negated to mirror the sprite. raycastTarget is off so taps still reach the button.
        parent.localScale = new Vector2(rt.localScale.x * -1, rt.localScale.y);
        parent.pivot = new Vector2(0.5043f, 0.4897f);
        parent.localPosition = rt.localPosition;

        Image img = parent.gameObject.AddComponent<Image>();
        Sprite sprite = Resources.Load<Sprite>(actionButtonImagePath);
        img.sprite = sprite;
        img.raycastTarget = false;
        parent.sizeDelta = new Vector2(256, 243);

        jumpButtonFrame = img;
        jumpButtonFrame.gameObject.SetActive(false);

        // Tapping the real button stops the pulse, but only if this frame is the one pulsing.
        jumpButton.GetComponentInChildren<Button>().onClick.AddListener(delegate { StopJumpButtonAnimation(); });
    }

    public void SetActionButton(Image actionButton)
    {
        RectTransform rt = actionButton.GetComponent<RectTransform>();

        RectTransform parent = new GameObject("ActionButtonFrame").AddComponent<RectTransform>();

        parent.SetParent(actionButton.transform.parent);
        parent.localScale = new Vector2(rt.localScale.x * -1, rt.localScale.y);
        parent.pivot = new Vector2(0.5043f, 0.4897f);
        parent.localPosition = rt.localPosition;

        Image img = parent.gameObject.AddComponent<Image>();
        Sprite sprite = Resources.Load<Sprite>(actionButtonImagePath);
        img.sprite = sprite;
        img.raycastTarget = false;
        parent.sizeDelta = new Vector2(256, 243);

        actionButtonFrame = img;
        actionButtonFrame.gameObject.SetActive(false);

        // Same setup as the jump frame, with its own frame and stop listener.
        actionButton.GetComponentInChildren<Button>().onClick.AddListener(delegate { StopActionButtonAnimation(); });
    }

    public void SetWorldUIButtons(RectTransform[] buttons)
    {
        worldUIButtons = buttons;

        rectHighlight = Resources.Load<Sprite>(rectHighlightPath);
        // Three rectangles are created without a parent and hidden. Sliced images keep their
        // border when stretched. The portal effect uses two of them and the finger uses all three.
        rectHighlights = new RectTransform[3];
        for (int i = 0; i < rectHighlights.Length; i++)
        {
            rectHighlights[i] = new GameObject("TutorialHighlight" + i).AddComponent<RectTransform>();
            Image img = rectHighlights[i].gameObject.AddComponent<Image>();
            img.sprite = rectHighlight;
            img.raycastTarget = false;
            img.type = Image.Type.Sliced;
            rectHighlights[i].gameObject.SetActive(false);
        }
    }

    public void AnimateJumpButton()
    {
        StartCoroutine(PumpItemAlpha(jumpButtonFrame));
    }

    public void AnimateActionButton()
    {
        StartCoroutine(PumpItemAlpha(actionButtonFrame));
    }

    public void AnimatePortalButton(RectTransform button)
    {

        // The highlights copy the size of the button's Bubble/Button child and are centred on it.
        Transform backgroundParent = BaseMenuUI.FindGameObject(button.transform, "Bubble/Button").transform;

        RectTransform backgroundParentRT = backgroundParent.GetComponent<RectTransform>();

        Image[] images = new Image[2];
        for (int i = 0; i < 2; i++)
        {
            rectHighlights[i].gameObject.SetActive(true);
            rectHighlights[i].SetParent(backgroundParentRT);
            rectHighlights[i].sizeDelta = backgroundParentRT.sizeDelta;
            rectHighlights[i].localScale = Vector2.one;
            rectHighlights[i].localPosition = Vector2.zero;
            images[i] = rectHighlights[i].GetComponent<Image>();
        }

        // Clearing animatingFinger ends a running finger loop, which releases the shared
        // rectangles to this effect.
        animatingPortalButtons = true;
        animatingFinger = false;

        // The condition is read every frame, so the loop ends as soon as Update clears
        // animatingPortalButtons.
        StartCoroutine(EnlargeAndFade(images, () => animatingPortalButtons));
    }

    public void AnimateFinger()
    {
        // Does nothing until a bot with customData 2 has enabled the finger, and nothing after it
        // has been disabled.
        if (allowFingerAnimations == null)
        {
            return;
        }

        if (!allowFingerAnimations.Value)
        {
            return;
        }

        Vector2i? coord = GetFreeMapPointForFingerAnimation();

        if (coord == null)
        {
            allowFingerAnimations = false;
            return;
        }

        if (finger == null)
        {
            CreateFinger();
        }

        fingerMapPoint = coord.Value;

        // Clearing this ends the portal loop and releases the wait in PlayFingerAnimation.
        animatingPortalButtons = false;
        StartCoroutine(PlayFingerAnimation());
    }

    private Vector2i? GetFreeMapPointForFingerAnimation()
    {
        for (int i = 0; i < blockCoords.Length; i++)
        {
            if (ControllerHelper.worldController.world.GetBlockType(blockCoords[i]) == World.BlockType.OrangeBlock)
            {
                return blockCoords[i];
            }
        }
        // Disables the finger as a side effect, so any caller that gets null also finds finger
        // animations turned off.
        allowFingerAnimations = false;
        return null;
    }

    void StopJumpButtonAnimation()
    {
        // Clearing currentlyAnimatedControl makes the PumpItemAlpha loop exit and restore the
        // frame's colour.
        if (currentlyAnimatedControl == jumpButtonFrame.gameObject)
        {
            currentlyAnimatedControl = null;
            jumpButtonFrame.gameObject.SetActive(false);
        }
    }

    void StopActionButtonAnimation()
    {
        if (currentlyAnimatedControl == actionButtonFrame.gameObject)
        {
            currentlyAnimatedControl = null;
            actionButtonFrame.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Enters when no portal highlight runs, or when the player's x has moved more than one
        // column from where it last started. Example: last x 10 and current x 12 re-evaluates, but
        // x 11 keeps the running highlight. A change in y alone does not count.
        if (!animatingPortalButtons ||
            (ControllerHelper.worldController.player.currentPlayerMapPoint != playerLastMapPointWhenAnimatingPortalButtons &&
            Mathf.Abs(ControllerHelper.worldController.player.currentPlayerMapPoint.x - playerLastMapPointWhenAnimatingPortalButtons.x) > 1))
        {
            // The first active button wins. The excluded-point check depends only on the player's
            // position, so standing on one skips every button. If no button is animated, the flag
            // below becomes false, which also ends a running EnlargeAndFade through its condition.
            for (int j = 0; j < worldUIButtons.Length; j++)
            {
                if (worldUIButtons[j].gameObject.activeSelf)
                {
                    bool animate = true;
                    for (int i = 0; i < noAnimationWorldUIButtonCoords.Length; i++)
                    {
                        if (ControllerHelper.worldController.player.currentPlayerMapPoint == noAnimationWorldUIButtonCoords[i])
                        {
                            animate = false;
                            break;
                        }
                    }
                    if (animate)
                    {
                        AnimatePortalButton(worldUIButtons[j]);
                        playerLastMapPointWhenAnimatingPortalButtons = ControllerHelper.worldController.player.currentPlayerMapPoint;
                        // Returning here skips the finger position update for this frame.
                        return;
                    }
                }
            }
            animatingPortalButtons = false;
        }

        if (finger != null && animatingFinger)
        {
            // The finger stops once its block is no longer orange; PlayFingerAnimation then hides
            // it and may schedule the next block.
            if (ControllerHelper.worldController.world.GetBlockType(fingerMapPoint) != World.BlockType.OrangeBlock)
            {
                animatingFinger = false;
            }
            else
            {
                finger.parent.localPosition = FloatingUIElementUtility.GetFloatingUIAbsoluteLocalPos(ControllerHelper.worldController.ConvertMapPointToWorldPoint(fingerMapPoint)) * BaseMenuUI.globalScaleFactor;
            }
        }
    }

    IEnumerator PumpItemAlpha(Image target)
    {
        // Triggering the frame that already pulses is a no-op. A different frame takes over, and
        // the old frame's loop exits because currentlyAnimatedControl no longer matches it.
        if (currentlyAnimatedControl == target.gameObject)
        {
            yield break;
        }
        if (currentlyAnimatedControl != null)
        {
            currentlyAnimatedControl.gameObject.SetActive(false);
        }

        float time = 2.0f; // duration
        float t = 0.0f;
        float direction = 1f;
        Color startColor = target.color;
        Color endColor = startColor;
        endColor.a = 0f;
        currentlyAnimatedControl = target.gameObject;
        currentlyAnimatedControl.SetActive(true);
        while (currentlyAnimatedControl != null && currentlyAnimatedControl == target.gameObject)
        {
            // t moves by 2 per second, so 0 to 1 takes 0.5 s (about 0.033 per frame at 60 fps).
            // Alpha therefore goes from full to transparent and back once per second.
            t += time * Time.deltaTime * direction;
            target.color = Color.Lerp(startColor, endColor, t);

            if (t > 1)
            {
                t = 1;
                direction *= -1;
            }
            else if (t < 0)
            {
                t = 0;
                direction *= -1;
            }

            yield return null;
        }
        // Restores the original alpha after the pulse is stopped or replaced.
        target.color = startColor;
    }

    IEnumerator EnlargeAndFade(Image[] targets, Func<bool> condition)
    {
        // Clearing the flag stops any earlier loop. This one waits until that loop's cleanup has
        // hidden the rectangles and cleared rectAnimationPlaying.
        rectHighlightsActive = false;
        yield return new WaitUntil(() => !rectAnimationPlaying);
        rectHighlightsActive = true;
        const float baseTime = 5f / 6f;
        float[] t = new float[targets.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            // Staggers the start times as t = (1/n - 1) * i. For n = 3 this gives 0, -2/3 and
            // -4/3, so at 5/6 per second the later rectangles start 0.8 s and 1.6 s after the
            // first. For n = 2 it gives 0 and -0.5.
            t[i] = (1f / targets.Length) - 1f;
            t[i] *= i;
        }
        // Re-shows the targets, because the earlier loop's cleanup may have hidden the rectangles
        // during the wait.
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i].gameObject.SetActive(true);
        }

        Color startColor = targets[0].color;
        Color endColor = startColor;
        endColor.a = 0f;
        Vector2 defaultSize = targets[0].rectTransform.sizeDelta;
        rectAnimationPlaying = true;
        while (rectHighlightsActive && condition())
        {
            for (int i = 0; i < targets.Length; i++)
            {
                // A cycle from 0 to 1 at 5/6 per second lasts 1.2 s. Color.Lerp clamps t, so alpha
                // fades from the start value to 0 while the size grows from its default to three
                // times that at t = 1.
                t[i] += baseTime * Time.deltaTime;
                targets[i].color = Color.Lerp(startColor, endColor, t[i]);
                targets[i].rectTransform.sizeDelta = defaultSize + new Vector2(defaultSize.x * t[i] * 2, defaultSize.y * t[i] * 2);

                // Above 1 the rectangle restarts at 0. While t is still negative it is kept
                // invisible by zero alpha until its delay has run out.
                if (t[i] > 1)
                {
                    t[i] = 0;
                }
                else if (t[i] < 0)
                {
                    var col = targets[i].color;
                    col.a = 0;
                    targets[i].color = col;
                }
            }
            yield return null;
        }
        // Cleanup restores the colour, hides all three rectangles and clears rectAnimationPlaying,
        // which releases a loop waiting to start.
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i].color = startColor;
        }
        rectHighlightsActive = false;
        for (int i = 0; i < rectHighlights.Length; i++)
        {
            rectHighlights[i].gameObject.SetActive(false);
        }
        rectAnimationPlaying = false;
    }

    IEnumerator PlayFingerAnimation()
    {
        // Allows only one finger loop at a time.
        if (animatingFinger)
        {
            yield break;
        }
        animatingFinger = true;
        finger.parent.localPosition = FloatingUIElementUtility.GetFloatingUIAbsoluteLocalPos(ControllerHelper.worldController.ConvertMapPointToWorldPoint(fingerMapPoint)) * BaseMenuUI.globalScaleFactor;
        finger.parent.gameObject.SetActive(true);
        // Stops a running portal highlight loop, then waits for animatingPortalButtons to clear;
        // AnimateFinger clears it before starting this.
        rectHighlightsActive = false;
        yield return new WaitUntil(() => !animatingPortalButtons);
        Image[] images = new Image[3];
        Transform targetParent = finger.parent;
        for (int i = 0; i < 3; i++)
        {
            rectHighlights[i].gameObject.SetActive(true);
            rectHighlights[i].SetParent(targetParent);
            // Putting the rectangles first in sibling order draws them beneath the finger.
            rectHighlights[i].SetAsFirstSibling();
            rectHighlights[i].sizeDelta = Vector2.one * 50;
            rectHighlights[i].localScale = Vector2.one;
            rectHighlights[i].localPosition = Vector2.zero;
            images[i] = rectHighlights[i].GetComponent<Image>();
        }

        // This loop ends when animatingFinger is cleared, either by Update after the block changes
        // or by AnimatePortalButton.
        StartCoroutine(EnlargeAndFade(images, () => animatingFinger));

        rectHighlightsActive = true;
        float frameDuration = 0.5f;
        float t = 0;
        Image img = finger.GetComponent<Image>();
        int currentFrame = 0;
        while (animatingFinger)
        {
            // Every 0.5 s the sprite switches between the two frames: 0, 1, 0, and so on.
            t += Time.deltaTime;
            if (t > frameDuration)
            {
                t = 0;
                currentFrame++;
                currentFrame %= fingerAnimFrames.Length;
                img.sprite = fingerAnimFrames[currentFrame];
            }
            yield return null;
        }
        finger.parent.gameObject.SetActive(false);
        // Schedules the next finger only while finger animations are still allowed.
        if (allowFingerAnimations.Value)
        {
            StartCoroutine(WaitForAnotherFingerAnimation());
        }
    }

    IEnumerator WaitForAnotherFingerAnimation()
    {
        float timer = 5;
        bool animateNextBlock = false;
        // Picks the next block to point at, then checks every 5 s whether it is still the first
        // orange block. If it is the same, that block is animated. If another block is first, the
        // timer restarts with that one. If none is left, the finger is disabled. When nothing is
        // free at the start, the loop is skipped and AnimateFinger returns at once, because the
        // lookup has already disabled it.
        Vector2i? nextFreeCoord = GetFreeMapPointForFingerAnimation();
        while (!animateNextBlock && nextFreeCoord != null)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                Vector2i? currentPoint = GetFreeMapPointForFingerAnimation();
                if (currentPoint == null)
                {
                    allowFingerAnimations = false;
                    animatingFinger = false;
                    yield break;
                }
                else if (currentPoint == nextFreeCoord)
                {
                    animateNextBlock = true;
                }
                else
                {
                    nextFreeCoord = currentPoint;
                    timer = 5;
                }
            }
            yield return null;
        }
        AnimateFinger();
    }
}
