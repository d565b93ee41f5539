/*
 * Plays the reveal for an item conversion: shard images burst out from the panel centre to random
 * points outside it, fly back in while pulsing a placeholder icon, and the real result icon then
 * appears with a particle burst and sound. SetValues stores the static converted item, result item
 * and placeholder sprite that DoVisualRefresh later reads, and DoVisualRefresh builds the
 * per-shard data and starts the MoveAnimationShards coroutine. Most animation state is static
 * (shard data, tween arrays, particles, the running flag), so it is shared across instances and
 * torn down by StopAnimationShards and ClearData. Show and hide scale the whole panel with one
 * tween whose completion handler sets tweenState. OnClaimClick stops the shards, toggles the menu
 * off and clears the static data, in that order.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Prime31.ZestKit;
using UnityEngine.UI;
using System;
using BasicTypes;

public class ConvertItemsClaimUI : BaseMenuUI
{
    /// <summary>
    /// Replaced in SetupMenu by globalScaleFactor on x and y; the icon and scatter code divides by
    /// it so children keep screen-pixel sizes inside the scaled panel.
    /// </summary>
    private Vector3 visibleScale = Vector3.one;
    /// <summary>
    /// DoVisualRefresh snaps the panel to this before the show tween grows it; hiding tweens to
    /// Vector3.zero instead.
    /// </summary>
    private Vector3 hiddenScale = globalHiddenScaleVector3;

    public RectTransform background;
    public TextMeshProUGUI headerLabel;

    public Image resultItemImage;
    public Image resultItemShadow;

    /// <summary>
    /// Set by SetValues and reset to the none-block key by ClearData; static, so every instance
    /// reads the same values.
    /// </summary>
    static PlayerData.InventoryKey resultItem = PlayerData.InventoryKey.GetNoneBlockKey();
    static PlayerData.InventoryKey convertedItem = PlayerData.InventoryKey.GetNoneBlockKey();
    static Sprite emptyItemSprite = null;

    /// <summary>
    /// The panel's show/hide scale tween, kept so an instant transition can stop it.
    /// </summary>
    ITween<Vector3> claimItemUIAnimation = null;

    /// <summary>
    /// Only one particle effect is kept at a time; each spawn destroys the previous one first.
    /// </summary>
    static GameObject particles = null;

    /// <summary>
    /// These arrays are indexed in parallel with animationData and are static so the static
    /// ClearData can stop them.
    /// </summary>
    static ITween<Vector3>[] movementTweens = null;
    static ITween<Vector3>[] scaleTweens = null;
    static ITween<Vector3>[] rotationTweens = null;

    /// <summary>
    /// Pulse on the result icon; shard arrivals only start a new one when none is running, so
    /// overlapping arrivals do not stack.
    /// </summary>
    ITween<Vector3> resultItemPump = null;

    Coroutine shardAnimationCoroutine = null;

    /// <summary>
    /// Integer division of the slot size by 32, e.g. a 100 px slot gives 3, and any slot under 32
    /// px gives 0.
    /// </summary>
    static int selectedBlockSizeMultiplier = 1;

    const float itemFlightTime = 0.7f;
    const float rewardItemPumpScale = 1.2f;

    /// <summary>
    /// Set when the coroutine starts; completion handlers and AnimateResultItemTransformation
    /// return early while it is false, and StopAnimationShards only destroys shard objects while it
    /// is true.
    /// </summary>
    static bool shardAnimationRunning = false;

    /// <summary>
    /// Per-shard data: its image, the scatter point in panel-local units, the total flight time
    /// (half spent going out, half coming back) and the final z rotation in degrees.
    /// </summary>
    struct AnimationData
    {
        public Image item;
        public Vector2 curvePoint;
        public float itemFlightTime;
        public float angle;
    };

    /// <summary>
    /// Reallocated on each DoVisualRefresh with ConfigData.shardConversionRate entries and nulled
    /// when the animation ends or is cleared.
    /// </summary>
    static AnimationData[] animationData = null;

    #region HudMenu Functions

    /// <summary>
    /// Resets the running flag, derives the size multiplier from the screen height and sets the
    /// visible scale. Without shadows the shadow object is destroyed, which is why every later use
    /// of resultItemShadow sits behind a ConfigData.useShadows check.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        shardAnimationRunning = false;

        int size = GetDefaultSizeOfSlotInPixels(height);//we are using height as it is shorter and the ideal size should be dependant on the shortest length

        selectedBlockSizeMultiplier = size / 32;

        float scalar = globalScaleFactor;
        visibleScale = new Vector3(scalar, scalar, 1.0f);

        if (!ConfigData.useShadows)
        {
            Destroy(this.resultItemShadow.gameObject);//get rid of the shadow shards if we don't care
        }//end if
    }

    /// <summary>
    /// Sets the real item sprite at native size times the multiplier. The local scale undoes the
    /// panel scale, e.g. visibleScale.x 2 gives 0.5. The shadow copies scale, sprite and size so it
    /// stays aligned with the icon.
    /// </summary>
    void UpdateSpriteIconAndItsDimensions(PlayerData.InventoryKey ik)
    {
        // Only the x component is used, so all three axes get the same counter-scale.
        resultItemImage.transform.localScale = Vector3.one / visibleScale.x;

        this.resultItemImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);
        Functions.SetImageHSL(ik.itemType, ik.blockType, resultItemImage);
        this.resultItemImage.SetNativeSize();
        this.resultItemImage.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;

        if (ConfigData.useShadows)
        {
            resultItemShadow.transform.localScale = resultItemImage.transform.localScale;
            this.resultItemShadow.sprite = this.resultItemImage.sprite;
            this.resultItemShadow.SetNativeSize();
            this.resultItemShadow.rectTransform.sizeDelta = resultItemImage.rectTransform.sizeDelta;
        }//enf if
    }//end UpdateSpriteIconAndItsDimensions

    /// <summary>
    /// Same sizing as UpdateSpriteIconAndItsDimensions, but uses the placeholder sprite passed to
    /// SetValues, shown while the shards fly.
    /// </summary>
    void SetUnknownItemSprite(ShardRarity shardRarity)
    {
        resultItemImage.transform.localScale = Vector3.one / visibleScale.x;

        this.resultItemImage.sprite = ConvertItemsClaimUI.emptyItemSprite;
        this.resultItemImage.SetNativeSize();
        this.resultItemImage.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;

        if (ConfigData.useShadows)
        {
            resultItemShadow.transform.localScale = resultItemImage.transform.localScale;

            this.resultItemShadow.sprite = this.resultItemImage.sprite;
            this.resultItemShadow.SetNativeSize();
            this.resultItemShadow.rectTransform.sizeDelta = resultItemImage.rectTransform.sizeDelta;
        }//enf if
    }//end SetUnknownItemSprite

    /// <summary>
    /// Activates the panel, re-enables the icons hidden by OnClaimClick and shrinks the panel to
    /// hiddenScale so the show tween grows from it. It then fills in the header and placeholder,
    /// picks a scatter point and timing for each shard, spawns the shard images and starts the
    /// coroutine.
    /// </summary>
    public override void DoVisualRefresh()
    {
        gameObject.SetActive(true);

        this.resultItemImage.enabled = true;
        if (ConfigData.useShadows)
        {
            this.resultItemShadow.enabled = true;
        }

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.LockCompress);

        this.transform.localScale = hiddenScale;

        this.headerLabel.text = TextManager.GetBlockTypeName(ConvertItemsClaimUI.resultItem.blockType) + " Created!";
        SetUnknownItemSprite(ConfigData.GetShardRarity(ConvertItemsClaimUI.resultItem.blockType));

        System.Random rand = new System.Random();

        animationData = new AnimationData[ConfigData.shardConversionRate];

        // Half the panel size, scaled by the panel scale and the 1.2 pump scale, is the box the
        // scatter points avoid; e.g. a 400x300 background at scale 1 gives (240, 180).
        Vector2i innerDimensions = new Vector2i((int)(this.background.sizeDelta.x / 2.0f * visibleScale.x * rewardItemPumpScale), (int)(this.background.sizeDelta.y / 2.0f * visibleScale.y * rewardItemPumpScale));
        // Scatter range is 80% of the screen, halved to get an extent from the centre, e.g.
        // 1920x1080 gives (768, 432).
        Vector2i outerDimensions = new Vector2i((int)(Screen.width * 0.8f / 2.0f), (int)(Screen.height * 0.8f / 2.0f));

        // When the screen box is smaller than the panel box on both axes, it is grown by 1.2, e.g.
        // 200 becomes 240, to leave room outside the panel.
        if (outerDimensions.x < innerDimensions.x && outerDimensions.y < innerDimensions.y)
        {
            outerDimensions.x = (int)(outerDimensions.x * rewardItemPumpScale);
            outerDimensions.y = (int)(outerDimensions.y * rewardItemPumpScale);
        }

        // load up various animation data all at once and once through the data
        // save for deletion later for when we spawn in resources
        for (int i = 0; i < animationData.Length; i++)
        {

            // Random.Next excludes its upper bound, so each coordinate falls in [-outer, outer).
            float randX = rand.Next(-outerDimensions.x, outerDimensions.x);
            float randY = rand.Next(-outerDimensions.y, outerDimensions.y);
            // Redraws up to 1000 times while the point lies strictly inside the inner box. After
            // that the last point is kept even if it is inside, which happens on every draw when
            // the outer box fits within the inner one.
            int watchdog = 0;
            while (watchdog++ < 1000 && (randX > (-innerDimensions.x) && randX < innerDimensions.x && randY > (-innerDimensions.y) && randY < innerDimensions.y))
            {
                randX = rand.Next(-outerDimensions.x, outerDimensions.x);
                randY = rand.Next(-outerDimensions.y, outerDimensions.y);
            }//end while

            // The offsets are in screen pixels, but shards are children of the scaled panel, so
            // dividing by the scale keeps the on-screen distance.
            randX /= visibleScale.x;
            randY /= visibleScale.y;

            animationData[i].curvePoint = new Vector2(randX, randY);

            // With a variance of 0, rand.Next(0, 0) returns 0, so every flight time is exactly 0.7
            // s.
            int flightTimeVariance = 0;
            animationData[i].itemFlightTime = itemFlightTime + (rand.Next(-flightTimeVariance, flightTimeVariance) / 100.0f);
            // The upper bound is exclusive, so angles range from -45 to 44 degrees.
            animationData[i].angle = rand.Next(-45, 45);
        }//end for

        //spawn in our images
        for (int i = 0; i < animationData.Length; i++)
        {
            // animationData was just reallocated, so item is null on each pass and a fresh shard
            // object is created every refresh.
            if (animationData[i].item == null)
            {
                // Each shard sits at the panel centre at scale 2, matching the coroutine's
                // startScale, and is placed as the first sibling so it draws behind the panel's
                // other children.
                GameObject go = new GameObject("shard", typeof(Image));
                go.transform.SetParent(gameObject.transform);

                animationData[i].item = go.GetComponent<Image>();

                animationData[i].item.rectTransform.localPosition = Vector2.zero;
                animationData[i].item.rectTransform.localScale = Vector3.one * 2.0f;
                animationData[i].item.rectTransform.SetAsFirstSibling();
            }//end if

            // The sprite comes from the converted item, but the HSL tint uses the result item's
            // types.
            animationData[i].item.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ConvertItemsClaimUI.convertedItem, BlockDirection.None);
            Functions.SetImageHSL(ConvertItemsClaimUI.resultItem.itemType, ConvertItemsClaimUI.resultItem.blockType, animationData[i].item);
            animationData[i].item.SetNativeSize();
        }

        // The handle is kept so StopAnimationShards can halt the sequence early.
        shardAnimationCoroutine = StartCoroutine(this.MoveAnimationShards());
    }//end DoVisualRefresh

    /// <summary>
    /// Shrinks the panel to zero; the completion handler marks it Hidden and deactivates it. The
    /// coroutine ends at once, so completion is tracked only through tweenState.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // The instance comes from the tween context, which ClaimPrizeUIAnimation sets to this.
        Action<ITween<Vector3>> finishHiding = (tween) =>
        {
            ConvertItemsClaimUI me = (ConvertItemsClaimUI)tween.context;

            me.HideCompleted();
        };

        this.ClaimPrizeUIAnimation(Vector3.zero, MenuTweenState.Hidden, false, finishHiding);

        yield break;
    }//end DoHideAnimation

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer()
    {
        return 1;
    }

    /// <summary>
    /// Grows the panel from hiddenScale to visibleScale; the handler marks it Visible once the
    /// tween finishes.
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        Action<ITween<Vector3>> completeShow = (tween) =>
        {
            ConvertItemsClaimUI me = (ConvertItemsClaimUI)tween.context;

            me.ShowCompleted();
        };

        this.ClaimPrizeUIAnimation(this.visibleScale, MenuTweenState.Visible, false, completeShow);

        yield break;
    }//end DoShowAnimation

    void ShowCompleted()
    {
        this.tweenState = MenuTweenState.Visible;
    }//end ShowCompleted

    void HideCompleted()
    {
        this.tweenState = MenuTweenState.Hidden;

        gameObject.SetActive(false);
    }//end HideCompleted

    /// <summary>
    /// In the instant branch it sets the final state, stops any running panel tween and snaps the
    /// scale. Otherwise the state is Tweening until doAfter, run as the completion handler, sets
    /// the final state.
    /// </summary>
    void ClaimPrizeUIAnimation(Vector3 scale, MenuTweenState tweenState, bool doInstant, Action<ITween<Vector3>> doAfter)
    {
        if (doInstant)
        {
            this.tweenState = tweenState;
            if (claimItemUIAnimation != null)
            {
                claimItemUIAnimation.stop(true, true);
            }

            this.transform.localScale = scale;
        }
        else
        {
            this.tweenState = MenuTweenState.Tweening;

            claimItemUIAnimation = this.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setCompletionHandler(doAfter).setContext(this);

            claimItemUIAnimation.start();
        }//end else
    }//end ClaimPrizeUIAnimation


    #endregion //HudMenu Functions

    /// <summary>
    /// Halts the coroutine and clears all tween arrays, which detaches their completion handlers so
    /// no late pulse or destroy runs, then stops the pulse. Shard objects are destroyed only while
    /// the running flag is set; once the coroutine has finished, it has already destroyed them and
    /// nulled the array.
    /// </summary>
    public void StopAnimationShards()
    {
        if (shardAnimationCoroutine != null)
        {
            this.StopCoroutine(shardAnimationCoroutine);
            shardAnimationCoroutine = null;
        }//end if

        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        if (resultItemPump != null && resultItemPump.isRunning())
        {
            resultItemPump.stop(true, true);
        }//end if

        resultItemPump = null;

        if (shardAnimationRunning)
        {
            if (animationData != null)
            {
                for (int i = 0; i < animationData.Length; i++)
                {
                    if (animationData[i].item != null)
                    {
                        Destroy(animationData[i].item.gameObject);
                        animationData[i].item = null;
                    }//end if
                }//end for
            }//end if

            animationData = null;
        }//end if

        shardAnimationRunning = false;
    }//end StopAnimationShards

    /// <summary>
    /// Waits a frame and spawns the claim particles. Each shard then tweens out to its scatter
    /// point, growing from 2 to 4 over half its flight time while rotating over the whole flight.
    /// After half the longest flight, the shards tween back to the centre, shrinking to 2, and each
    /// arrival pulses the icon and destroys its shard. A second wait is followed by clearing the
    /// tweens and swapping in the real icon, and after 0.1 s any shards left over are destroyed.
    /// </summary>
    IEnumerator MoveAnimationShards()
    {
        shardAnimationRunning = true;
        yield return null;

        if (particles != null)
        {
            Destroy(particles);
            particles = null;
        }//end if

        particles = ControllerHelper.particleManager.DoReplicatorClaimEffect(this.transform, Vector3.zero);
        // The particles are scaled for menus and moved under the Canvas that FindObjectOfType
        // returns, as its last sibling, so they draw over the other children there.
        particles.transform.localScale = particles.transform.localScale * globalScaleFactorForMenus;

        Canvas rootCanvas = FindObjectOfType<Canvas>();

        if (rootCanvas != null)
        {
            particles.transform.SetParent(rootCanvas.transform);
            particles.transform.SetAsLastSibling();
        }//end if

        Vector3 startScale = Vector3.one * 2;
        Vector3 endScale = Vector3.one * 4;

        Vector2 center = Vector2.zero;

        // Taken before any pulse starts, so each pulse targets 1.2 times the base scale rather
        // than compounding.
        Vector3 defaultItemScale = resultItemImage.rectTransform.localScale;

        // With every flight time at 0.7 s, each phase waits 0.35 s.
        float longestAnim = 0.0f;

        for (int i = 0; i < animationData.Length; i++)
        {
            if (animationData[i].itemFlightTime > longestAnim)
            {
                longestAnim = animationData[i].itemFlightTime;
            }//end if
        }//end for

        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        movementTweens = new ITween<Vector3>[animationData.Length];
        scaleTweens = new ITween<Vector3>[animationData.Length];
        rotationTweens = new ITween<Vector3>[animationData.Length];

        if (movementTweens != null)
        {
            for (int i = 0; i < movementTweens.Length; i++)
            {
                if (i < animationData.Length && animationData[i].item != null)
                {
                    float outTime = animationData[i].itemFlightTime * 0.5f;

                    // Movement and scale use half the flight time, while rotation uses the full
                    // time and keeps turning through the return.
                    movementTweens[i] = animationData[i].item.rectTransform.ZKlocalPositionTo(animationData[i].curvePoint, outTime);
                    movementTweens[i].setEaseType(EaseType.ExpoOut);
                    movementTweens[i].start();

                    if (scaleTweens != null)
                    {
                        scaleTweens[i] = animationData[i].item.rectTransform.ZKlocalScaleTo(endScale, outTime);
                        scaleTweens[i].setEaseType(EaseType.ExpoOut);
                        scaleTweens[i].start();
                    }//end if

                    if (rotationTweens != null)
                    {
                        rotationTweens[i] = animationData[i].item.rectTransform.ZKlocalEulersTo(new Vector3(0, 0, animationData[i].angle), animationData[i].itemFlightTime);
                        rotationTweens[i].start();
                    }//end if
                }//end if
            }//end for
        }//end if

        yield return new WaitForSeconds(longestAnim * 0.5f);

        if (movementTweens != null && animationData != null)
        {
            for (int i = 0; i < movementTweens.Length; i++)
            {
                if (i < animationData.Length && animationData[i].item != null)
                {
                    float inTime = animationData[i].itemFlightTime * 0.5f;

                    // Moving the shard last puts it in front of the result icon as it returns.
                    animationData[i].item.rectTransform.SetAsLastSibling();
                    movementTweens[i] = animationData[i].item.rectTransform.ZKlocalPositionTo(Vector3.zero, inTime);
                    movementTweens[i].setEaseType(EaseType.ExpoIn);
                    movementTweens[i].setContext(this);

                    // Copies the loop variable so each closure keeps its own shard index.
                    int index = i;

                    Action<ITween<Vector3>> completionCode = (tween) =>
                    {
                        if (!shardAnimationRunning)
                        {
                            return;
                        }//end if

                        ConvertItemsClaimUI me = tween.context as ConvertItemsClaimUI;

                        if (me != null && me.resultItemImage != null)
                        {
                            // A pulse is only started when none is running; at time scale 10 the
                            // 0.3 s ping-pong plays ten times faster, and arrivals during a pulse
                            // add none.
                            if (me.resultItemPump == null || !me.resultItemPump.isRunning())
                            {
                                me.resultItemPump = me.resultItemImage.rectTransform.ZKlocalScaleTo(defaultItemScale * rewardItemPumpScale, 0.3f);
                                me.resultItemPump.setLoops(LoopType.PingPong, 1).setEaseType(EaseType.ExpoOut).setTimeScale(10.0f).start();
                            }//end if
                        }//end if

                        // Destroys the shard but keeps the reference; Unity makes a destroyed
                        // Image compare equal to null, so later loops skip it.
                        if (animationData != null && animationData[index].item != null)
                        {
                            Destroy(animationData[index].item.gameObject);
                        }//end if
                    };//end Action

                    movementTweens[i].setCompletionHandler(completionCode);
                    movementTweens[i].start();

                    if (scaleTweens != null)
                    {
                        scaleTweens[i] = animationData[i].item.rectTransform.ZKlocalScaleTo(startScale, inTime);
                        scaleTweens[i].start();
                    }//end if

                }//end if
            }//end for
        }//end if

        yield return new WaitForSeconds(longestAnim * 0.5f);

        // Any return tween still running loses its completion handler here, so its shard is left
        // for the final destroy loop.
        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        yield return null;

        // Stops the pulse so the icon scale settles before AnimateResultItemTransformation reads
        // it, then waits for the frame to end.
        if (resultItemImage != null && resultItemPump != null && resultItemPump.isRunning())
        {
            resultItemPump.stop(true, true);
            yield return new WaitForEndOfFrame();
        }//end if

        AnimateResultItemTransformation();

        yield return new WaitForSeconds(0.1f);

        // Cleared before the final loop, so a StopAnimationShards call after this point leaves the
        // array alone.
        shardAnimationRunning = false;

        if (animationData != null)
        {
            for (int i = 0; i < animationData.Length; i++)
            {
                if (animationData[i].item != null)
                {
                    Destroy(animationData[i].item.gameObject);
                }//end if
            }//end for
        }//end if

        animationData = null;
    }//end MoveAnimationShards

    /// <summary>
    /// Swaps in the real result sprite and, if the animation was not stopped, pulses it to 2.4
    /// times its scale, replaces the particles with the transform effect and plays the prize sound.
    /// </summary>
    void AnimateResultItemTransformation()
    {
        //I am not fond of setting the item here, but we need to grab the icon after the block to shard animation
        //otherwise we have a shadow image that could be the opposite type
        UpdateSpriteIconAndItsDimensions(resultItem);

        // This equals the counter-scale just set, e.g. 0.5 at panel scale 2, so the pulse peaks at
        // 1.2.
        Vector2 origScale = resultItemImage.rectTransform.localScale;

        if (resultItemImage != null)
        {
            if (!shardAnimationRunning)
            {
                return;
            }//end if

            resultItemPump = resultItemImage.rectTransform.ZKlocalScaleTo(origScale * rewardItemPumpScale * 2.0f, 0.3f);
            resultItemPump.setLoops(LoopType.PingPong, 1).setEaseType(EaseType.CircOut).start();

            if (particles != null)
            {
                Destroy(particles);
                particles = null;
            }//end if

            particles = ControllerHelper.particleManager.DoBlueprintTransformEffect(this.transform, Vector3.zero);
            particles.transform.localScale = particles.transform.localScale * globalScaleFactorForMenus;

            Canvas rootCanvas = FindObjectOfType<Canvas>();

            if (rootCanvas != null)
            {
                particles.transform.SetParent(rootCanvas.transform);
                particles.transform.SetAsLastSibling();
            }//end if

            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PrizeAcquired);
        }//end if
    }//end AnimateResultItemTransformation
    #region cleanup

    /// <summary>
    /// The handler is detached before stop so stopping does not run completion code that pulses or
    /// destroys shards. The array reference is nulled through ref, so callers must reallocate
    /// before reuse.
    /// </summary>
    static void ClearTweenList(ref ITween<Vector3>[] list)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] != null)
                {
                    if (list[i].isRunning())
                    {
                        list[i].setCompletionHandler(null);
                        list[i].stop(true, true);
                    }//end if

                    list[i] = null;
                }//end if
            }//end for
        }//end if

        list = null;
    }//end ClearTweenList

    /// <summary>
    /// Static; store these before the menu is refreshed, because DoVisualRefresh reads them.
    /// </summary>
    public static void SetValues(PlayerData.InventoryKey convertedShardType, PlayerData.InventoryKey resultItem, Sprite emptyShardSprite)
    {
        ConvertItemsClaimUI.convertedItem = convertedShardType;
        ConvertItemsClaimUI.resultItem = resultItem;
        ConvertItemsClaimUI.emptyItemSprite = emptyShardSprite;
    }//end SetValues

    /// <summary>
    /// Static teardown: destroys the particles, the running tweens and the shard objects, then
    /// resets the stored keys, sprite and running flag.
    /// </summary>
    public static void ClearData()
    {
        if (particles != null)
        {
            Destroy(particles);
            particles = null;
        }//end if

        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        if (animationData != null)
        {
            for (int i = 0; i < animationData.Length; i++)
            {
                if (animationData[i].item != null)
                {
                    Destroy(animationData[i].item.gameObject);
                }//end if
            }//end for
        }//end if

        animationData = null;

        ConvertItemsClaimUI.resultItem = PlayerData.InventoryKey.GetNoneBlockKey();
        ConvertItemsClaimUI.convertedItem = PlayerData.InventoryKey.GetNoneBlockKey();
        ConvertItemsClaimUI.emptyItemSprite = null;
        shardAnimationRunning = false;
    }//end ClearData
    #endregion

    #region ButtonCode
    public override void HardwareBackButtonPressed()
    {
        OnClaimClick();
    }

    /// <summary>
    /// Stops the shards before hiding so no arrival handler pulses the icon during the hide. The
    /// menu is then toggled off, the static data is cleared, and the ShowOverUI popup that
    /// SlotPressed may have opened is hidden.
    /// </summary>
    public void OnClaimClick()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }//end if

        ControllerHelper.audioManager.PlayButtonClick();

        StopAnimationShards();
        this.resultItemImage.enabled = false;
        if (ConfigData.useShadows)
        {
            this.resultItemShadow.enabled = false;
        }

        ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertItemsClaimUI));

        ClearData();

        ShowOverUI.Hide();
    }//end OnClaimClick

    /// <summary>
    /// Opens the ShowOverUI popup at the icon's position for the result item, passing rarity text
    /// only when the converted item was a shard.
    /// </summary>
    public void SlotPressed()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }//end if

        if (ConvertItemsClaimUI.convertedItem.itemType == PlayerData.InventoryItemType.Shard)
        {
            ShowOverUI.Show(resultItemImage.transform.position, ConvertItemsClaimUI.resultItem, TextManager.GetShardRarity(ConvertItemsClaimUI.resultItem.blockType), string.Empty);
        }
        else
        {
            ShowOverUI.Show(resultItemImage.transform.position, ConvertItemsClaimUI.resultItem, null);
        }//end else
    }//end SlotPressed

    #endregion //ButtonCode
}//end ConvertItemsClaimUI
