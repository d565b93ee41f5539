/*
 * Shows the popup that follows replicating a blueprint. The static SetValues must be called first
 * to store the blueprint and its result key. DoVisualRefresh then builds one image per required
 * shard unit, shuffles them, picks scatter points outside a safe zone around the background and
 * starts MoveAnimationShards. That coroutine flies the shards outward and then back to the centre,
 * pumping the blueprint slot as each one arrives. It finally swaps the slot for the result item
 * with a particle burst, and the claim button stays disabled while it runs. Shard data, tween
 * arrays, particles and the running flag are static, so StopAnimationShards and ClearData can tear
 * them down; OnClaimClick calls those two in that order before closing the menus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class ClaimReplicatorItemUI : BaseMenuUI
{
    public RectTransform background;
    public TMPro.TextMeshProUGUI headerLabel;

    public Image bpSlot;
    public Image bpSlotIcon;
    public Image resultItemImage;
    public Image resultItemShadow;

    public Button claimButton;
    
    /// <summary>
    /// Replaced in SetupMenu by the global menu scale; several child sizes are divided by its x so
    /// they keep their pixel size whatever the menu scale is.
    /// </summary>
    private Vector3 visibleScale = Vector3.one;
    private Vector3 hiddenScale = globalHiddenScaleVector3;

    /// <summary>
    /// Set only by SetValues and reset by ClearData; DoVisualRefresh dereferences blueprint, so
    /// SetValues must have been called since the last ClearData.
    /// </summary>
    private static PlayerData.InventoryKey resultItem;
    private static Blueprints.Blueprint blueprint;

    private ITween<Vector3> claimReplicatorItemUIAnimation;

    /// <summary>
    /// At most one effect is tracked: each new effect destroys the previous one first.
    /// </summary>
    private static GameObject particles;

    /// <summary>
    /// These three arrays run parallel to animationData, one tween per shard, and are rebuilt
    /// between the outward and inward phases.
    /// </summary>
    private static ITween<Vector3>[] movementTweens;
    private static ITween<Vector3>[] scaleTweens;
    private static ITween<Vector3>[] rotationTweens;

    /// <summary>
    /// Scale ping-pong on bpSlot; it is started by each shard arrival and again for the final
    /// transformation.
    /// </summary>
    private ITween<Vector3> resultItemPump;

    private Coroutine shardAnimationCoroutine;

    /// <summary>
    /// True from the start of MoveAnimationShards until its end; the arrival handlers and
    /// AnimateResultItemTransformation return early once it is false.
    /// </summary>
    private static bool shardAnimationRunning = false;
    /// <summary>
    /// Integer ratio of the default slot to 32 px, e.g. a 96 px slot gives 3; a slot under 32 px
    /// gives 0.
    /// </summary>
    private static int selectedBlockSizeMultiplier = 1;
    /// <summary>
    /// Base seconds per shard; each shard adds a random offset of -1.00 to +0.99, giving 1.00 to
    /// 2.99 s.
    /// </summary>
    private const float shardFlightTime = 2f;
    private const float rewardItemPumpScale = 1.05f;
    /// <summary>
    /// Per-shard state: its image, scatter target in local units, its own flight time and its final
    /// z rotation in degrees.
    /// </summary>
    private struct AnimationData
    {
        public Image item;
        public Vector2 curvePoint;
        public float shardFlightTime;
        public float angle;
    }
    private static AnimationData[] animationData;

    protected override void SetupMenu(int width, int height)
    {
        // Cleared here so a stale flag from an earlier run cannot make handlers skip or act.
        shardAnimationRunning = false;

        int defaultsize = GetDefaultSizeOfSlotInPixels(height);
        selectedBlockSizeMultiplier = defaultsize / 32;

        float menuScale = globalScaleFactor;
        this.visibleScale = new Vector3(menuScale, menuScale, 1.0f);
    }

    /// <summary>
    /// Dividing localScale by the menu scale cancels the parent's scale, so the sprite shows at
    /// native size times the block multiplier; e.g. a menu scale of 1.5 gives a localScale of about
    /// 0.667.
    /// </summary>
    private void UpdateSpriteIconAndItsDimensions(PlayerData.InventoryKey ik)
    {
        this.bpSlot.transform.localScale = Vector3.one / visibleScale.x;

        this.resultItemImage.rectTransform.localScale = Vector3.one / visibleScale.x;
        this.resultItemImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik);
        Functions.SetImageHSL(ik.itemType, ik.blockType, this.resultItemImage);
        this.resultItemImage.SetNativeSize();
        // E.g. a 16x16 sprite with multiplier 3 becomes 48x48.
        this.resultItemImage.rectTransform.sizeDelta *= (float)selectedBlockSizeMultiplier;

        if (ConfigData.useShadows == true)
        {
            this.resultItemShadow.rectTransform.localScale = Vector3.one / visibleScale.x;
            this.resultItemShadow.sprite = this.resultItemImage.sprite;
            this.resultItemShadow.SetNativeSize();
            // The shadow copies the size after multiplication, so it matches the item exactly.
            this.resultItemShadow.rectTransform.sizeDelta = this.resultItemImage.rectTransform.sizeDelta;
        }
        else
        {
            // This deactivates the object, and nothing in this class reactivates it; the enabled
            // toggles elsewhere only touch the component.
            this.resultItemShadow.gameObject.SetActive(false);
        }
    }

    public override void DoVisualRefresh()
    {
        gameObject.SetActive(true);
        resultItemImage.enabled = true;
        if (ConfigData.useShadows == true)
        {
            resultItemShadow.enabled = true;
        }

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.LockCompress);

        // Starts at the hidden scale so the show tween grows the panel from there.
        transform.localScale = this.hiddenScale;

        this.headerLabel.text = TextManager.GetBlockTypeName(blueprint.GetResultItem()) + " Created!";
        bpSlotIcon.enabled = bpSlot.enabled = true;

        // At first the result image shows the blueprint item; AnimateResultItemTransformation
        // later swaps in resultItem.
        PlayerData.InventoryKey ik = new PlayerData.InventoryKey(blueprint.GetBlueprintItem(), ConfigData.GetBlockTypeInventoryItemType(blueprint.GetBlueprintItem()));
        this.UpdateSpriteIconAndItsDimensions(ik);

        List<Blueprints.ShardTuple> shards = blueprint.GetRequiredShards();
        List<World.BlockType> shardList = new List<World.BlockType>();

        // Expands each tuple into one entry per required unit, e.g. {A x2, B x1} becomes [A, A,
        // B]; a zero amount adds nothing.
        for (int i = 0; i < shards.Count; ++i)
        {
            for (int j = 0; j < shards[i].requiredAmount; ++j)
            {
                shardList.Add(shards[i].blockType);
            }
        }
        
        // Each distinct block type fetches its sprite once, however many shards share it.
        Dictionary<World.BlockType, Sprite> shardSpriteLookup = new Dictionary<World.BlockType, Sprite>();

        for (int i = 0; i < shardList.Count; ++i)
        {
            if (!shardSpriteLookup.ContainsKey(shardList[i]))
            {
                Sprite s = new Sprite();
                PlayerData.InventoryKey k = new PlayerData.InventoryKey(shardList[i], ConfigData.GetBlockTypeInventoryItemType(shardList[i]));
                s = ControllerHelper.genericStorage.GetSpriteForUI(k);
                shardSpriteLookup[shardList[i]] = s;
            }
        }

        // Shuffle
	    Random rng = new Random();
	    // Fisher–Yates shuffle: n walks from Count-1 down to 1 and swaps slot n with a random slot
	    // k in [0, n].
	    int n = shardList.Count;
	    while (n > 1) 
	    {
	        n--;
		    int k = rng.Next(n + 1);
            World.BlockType value = shardList[k];
            shardList[k] = shardList[n];
            shardList[n] = value;
        }

        // The array is freshly allocated, so every item starts null and each shard gets a new
        // image object below.
        animationData = new AnimationData[shardList.Count];
        
        const float safezoneMargin = 0.2f;
        // Half the background size in screen pixels plus 20%; e.g. a 400x300 background at scale 1
        // gives 240x180.
        BasicTypes.Vector2i safezone = new BasicTypes.Vector2i((int)((this.background.sizeDelta.x / 2) * this.visibleScale.x * (1.0f + safezoneMargin)),
                                         (int)((this.background.sizeDelta.y / 2) * this.visibleScale.y * (1.0f + safezoneMargin)));
                
        // Half of 80% of the screen, e.g. 1920x1080 gives 768x432.
        BasicTypes.Vector2i screenSize = new BasicTypes.Vector2i((int)((Screen.width * (1.0f - safezoneMargin)) / 2), (int)((Screen.height * (1.0f - safezoneMargin)) / 2));

        // If BP placed outside the safe zone, let the shards limit of scattering increase to the new safe zone
        if ((screenSize.x < safezone.x) && (screenSize.y < safezone.y))
        {
            // The scatter area grows by 20% only when the safe zone exceeds it on both axes, e.g.
            // 768 becomes 921.
            screenSize.x = (int)(screenSize.x * (1.0f + safezoneMargin));
            screenSize.y = (int)(screenSize.y * (1.0f + safezoneMargin));
        }

        for (int i = 0; i < animationData.Length; ++i)
        {
            // Random.Next excludes its upper bound, so x lies in [-screenSize.x, screenSize.x).
            float x = rng.Next(-screenSize.x, screenSize.x);
            float y = rng.Next(-screenSize.y, screenSize.y);
            // Rejection sampling: up to 1000 redraws while the point is inside the safe zone; if
            // all of them land inside, the last point is kept.
            for (int j = 0; j < 1000; j++)
            {
                if ((x > -safezone.x) && (x < safezone.x) && (y > -safezone.y) && (y < safezone.y))
                {
                    x = rng.Next(-screenSize.x, screenSize.x);
                    y = rng.Next(-screenSize.y, screenSize.y);
                }
                else
                {
                    break;
                }
            }

            // Converts screen pixels into the panel's local units by undoing the menu scale.
            x /= visibleScale.x;
            y /= visibleScale.y;

            animationData[i].curvePoint = new Vector2(x, y);

            int maxDelta = 100;
            animationData[i].shardFlightTime = shardFlightTime + ((float)(rng.Next(-maxDelta, maxDelta)) / 100);
            // Final tilt of -45 to 44 degrees.
            animationData[i].angle = rng.Next(-45, 45);
        }

        for (int i = 0; i < animationData.Length; ++i)
        {
            if (animationData[i].item == null)
            {
                GameObject go = new GameObject("shard", new Type[] { typeof(UnityEngine.UI.Image) } );

                go.transform.SetParent(transform);

                animationData[i].item = go.GetComponent<UnityEngine.UI.Image>();
                animationData[i].item.rectTransform.localPosition = Vector2.zero;
                // Matches startScale in MoveAnimationShards, which the inward phase returns to.
                animationData[i].item.rectTransform.localScale = Vector3.one * 2;
                // First sibling draws the shard behind the panel's other children during the
                // outward phase; the inward phase moves it to the front.
                animationData[i].item.rectTransform.SetAsFirstSibling();
            }

            // Every type in shardList was added to the lookup above, so this key always exists.
            animationData[i].item.sprite = shardSpriteLookup[shardList[i]];
            Functions.SetImageHSL(ConfigData.GetBlockTypeInventoryItemType(shardList[i]), shardList[i], animationData[i].item);
            animationData[i].item.SetNativeSize();
        }

        shardAnimationCoroutine = StartCoroutine(MoveAnimationShards());
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // The completion handler gets the instance back through the tween context set in
        // ClaimPrizeUIAnimation, then deactivates the panel.
        Action<ITween<Vector3>> delToExecute = (tween) =>
        {
            ClaimReplicatorItemUI claimReplicatorItemUI = (ClaimReplicatorItemUI)tween.context;
            claimReplicatorItemUI.HideCompleted();
        };

        this.ClaimPrizeUIAnimation(Vector3.zero, MenuTweenState.Hidden, false, delToExecute);
        // The coroutine ends at once; the scale tween runs on its own and finishes the state
        // change in its handler.
        yield break;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer()
    {
        return 1;
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        Action<ITween<Vector3>> delToExecute = (tween) =>
        {
            ClaimReplicatorItemUI claimReplicatorItemUI = (ClaimReplicatorItemUI)tween.context;
            claimReplicatorItemUI.ShowCompleted();
        };

        // Grows to visibleScale, and ShowCompleted marks the menu visible once the tween ends.
        this.ClaimPrizeUIAnimation(this.visibleScale, MenuTweenState.Visible, false, delToExecute);
        yield break;
    }

    private void ShowCompleted()
    {
        this.tweenState = MenuTweenState.Visible;
    }

    private void HideCompleted()
    {
        this.tweenState = MenuTweenState.Hidden;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// The instant path stops any running panel tween and snaps the scale. The tween path marks the
    /// state as Tweening until the doAfter handler sets the final state. Both callers here pass
    /// false.
    /// </summary>
    private void ClaimPrizeUIAnimation(Vector3 scale, MenuTweenState tweenState, bool doInstant, Action<ITween<Vector3>> doAfter)
    {
        if (doInstant == true)
        {
            this.tweenState = tweenState;
            if (this.claimReplicatorItemUIAnimation != null)
            {
                this.claimReplicatorItemUIAnimation.stop(true, true);
            }
            this.transform.localScale = scale;
        }
        else
        {
            this.tweenState = MenuTweenState.Tweening;

            this.claimReplicatorItemUIAnimation = this.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setCompletionHandler(doAfter).setContext(this);
            this.claimReplicatorItemUIAnimation.start();
        }
    }

    /// <summary>
    /// Stops the coroutine first so no later phase runs, then stops every shard tween and any slot
    /// pump.
    /// </summary>
    public void StopAnimationShards()
    {
        if (shardAnimationCoroutine != null)
        {
            StopCoroutine(shardAnimationCoroutine);
            shardAnimationCoroutine = null;
        }
        
        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        if ((resultItemPump != null) && (resultItemPump.isRunning() == true))
        {
            resultItemPump.stop(true, true);
        }
        resultItemPump = null;

        // Shard objects are destroyed here only if the coroutine was mid-run; after a normal
        // finish it has already nulled animationData.
        if (shardAnimationRunning == true)
        {
            if (animationData != null)
            {
                for (int i = 0; i < animationData.Length; ++i)
                {
                    if (animationData[i].item != null)
                    {
                        GameObject.Destroy(animationData[i].item.gameObject);
                        animationData[i].item = null;
                    }
                }
            }
            animationData = null;
        }

        shardAnimationRunning = false;

        // Re-enabled whether or not an animation was running.
        this.SetClaimButtonEnabled(true);
    }

    private IEnumerator MoveAnimationShards()
    {
        // The claim button is disabled for the whole animation and re-enabled at its end or by
        // StopAnimationShards.
        this.SetClaimButtonEnabled(false);
        shardAnimationRunning = true;
        yield return null;

        if (particles != null)
        {
            GameObject.Destroy(particles);
            particles = null;
        }
        // The effect is reparented to the first Canvas found and moved to the last sibling so it
        // draws above the menu.
        particles = ControllerHelper.particleManager.DoReplicatorClaimEffect(transform, Vector3.zero);
        particles.transform.localScale *= globalScaleFactorForMenus;
        Canvas canvas = FindObjectOfType<Canvas>();
        if (canvas != null)
        {
            particles.transform.SetParent(canvas.transform);
            particles.transform.SetAsLastSibling();
        }

        Vector3 startScale = Vector3.one * 2;
        Vector3 endScale = Vector3.one * 4;

        Vector2 center = Vector2.zero;

        // The waits below use the slowest shard's time, so each phase has finished for every shard
        // before the next one begins.
        float longestAnim = 0f;
        for (int i = 0; i < animationData.Length; ++i)
        {
            if (animationData[i].shardFlightTime > longestAnim)
            {
                longestAnim = animationData[i].shardFlightTime;
            }
        }

        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        movementTweens = new ITween<Vector3>[animationData.Length];
        scaleTweens = new ITween<Vector3>[animationData.Length];
        rotationTweens = new ITween<Vector3>[animationData.Length];

        Vector2 defaultSlotScale = this.bpSlot.rectTransform.localScale;

        if (movementTweens != null)
        {
            for (int i = 0; i < movementTweens.Length; ++i)
            {
                if (i < animationData.Length)
                {
                    if (animationData[i].item != null)
                    {
                        // Outward phase: 66% of the shard's own time, easing out to its scatter
                        // point while growing from scale 2 to 4. The rotation tween spans the full
                        // flight time.
                        float MERGINGTIME = animationData[i].shardFlightTime * .66f;
                        movementTweens[i] = animationData[i].item.rectTransform.ZKlocalPositionTo(animationData[i].curvePoint, MERGINGTIME);
                        movementTweens[i].setEaseType(Prime31.ZestKit.EaseType.ExpoOut);
                        movementTweens[i].start();

                        if (scaleTweens != null)
                        {
                            scaleTweens[i] = animationData[i].item.rectTransform.ZKlocalScaleTo(endScale, MERGINGTIME);
                            scaleTweens[i].setEaseType(Prime31.ZestKit.EaseType.ExpoOut);
                            scaleTweens[i].start();
                        }

                        if (rotationTweens != null)
                        {
                            rotationTweens[i] = animationData[i].item.rectTransform.ZKlocalEulersTo(new Vector3(0f, 0f, animationData[i].angle), animationData[i].shardFlightTime);
                            rotationTweens[i].start();
                        }
                    }
                }
            }
        }

        // E.g. a slowest shard of 2.9 s gives a 1.914 s wait.
        yield return new WaitForSeconds(longestAnim * .66f);
        
        if (movementTweens != null)
        {
            if (animationData != null)
            {
                for (int i = 0; i < movementTweens.Length; ++i)
                {
                    if (i < animationData.Length)
                    {
                        if (animationData[i].item != null)
                        {
                            // Inward phase: the remaining 33%, easing in back to the centre and
                            // shrinking to scale 2.
                            float MERGINGTIME = animationData[i].shardFlightTime * .33f;
                            // Last sibling so returning shards draw over the slot.
                            animationData[i].item.rectTransform.SetAsLastSibling();
                            movementTweens[i] = animationData[i].item.rectTransform.ZKlocalPositionTo(Vector3.zero, MERGINGTIME);
                            movementTweens[i].setEaseType(Prime31.ZestKit.EaseType.ExpoIn);
                            movementTweens[i].setContext(this);
                            // Copies the loop index so each closure keeps its own shard rather
                            // than the final value of i.
                            int index = i;

                            // Runs when a shard reaches the centre. It does nothing once the
                            // animation was stopped; otherwise it starts a slot pump unless one is
                            // already running, plays a sound and destroys that shard's object.
                            Action<ITween<Vector3>> delToExecute = (tween) =>
                            {
                                if (shardAnimationRunning == false)
                                {
                                    return;
                                }

                                ClaimReplicatorItemUI initiator = tween.context as ClaimReplicatorItemUI;

                                if (initiator != null)
                                {
                                    if (initiator.bpSlot != null)
                                    {
                                        if (initiator.resultItemPump == null)
                                        {
                                            // A single ping-pong to 1.05 times the slot scale over
                                            // 0.3 s, run with a time scale of 10.
                                            initiator.resultItemPump = initiator.bpSlot.rectTransform.ZKlocalScaleTo(defaultSlotScale * rewardItemPumpScale, 0.3f);
                                            resultItemPump.setLoops(Prime31.ZestKit.LoopType.PingPong, 1, 0f).setEaseType(Prime31.ZestKit.EaseType.ExpoOut).setTimeScale(10f).start();
                                        }
                                        else if (initiator.resultItemPump.isRunning() == false)
                                        {
                                            initiator.resultItemPump = initiator.bpSlot.rectTransform.ZKlocalScaleTo(defaultSlotScale * rewardItemPumpScale, 0.3f);
                                            resultItemPump.setLoops(Prime31.ZestKit.LoopType.PingPong, 1, 0f).setEaseType(Prime31.ZestKit.EaseType.ExpoOut).setTimeScale(10f).start();
                                        }
                                        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PrizeAcquired);
                                    }
                                }

                                if (animationData != null)
                                {
                                    if (animationData[index].item != null)
                                    {
                                        GameObject.Destroy(animationData[index].item.gameObject);
                                    }
                                }
                            };
                            movementTweens[i].setCompletionHandler(delToExecute);
                            movementTweens[i].start();

                            if (scaleTweens != null)
                            {
                                scaleTweens[i] = animationData[i].item.rectTransform.ZKlocalScaleTo(startScale, MERGINGTIME);
                                scaleTweens[i].start();
                            }
                        }
                    }
                }
            }
        }

        // Waits for the rest of the slowest shard's time, so both phases together take about
        // longestAnim seconds.
        yield return new WaitForSeconds(longestAnim * .33f);

        // Stops any tween still running and releases the arrays.
        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        yield return null;

        // A still-running arrival pump is stopped before the transformation pump replaces it.
        if ((resultItemImage != null) && (resultItemPump != null) && (resultItemPump.isRunning() == true))
        {
            resultItemPump.stop(true, true);
            yield return new WaitForEndOfFrame();
        }

        // Called while shardAnimationRunning is still true, because
        // AnimateResultItemTransformation returns early without that flag.
        this.AnimateResultItemTransformation();
        yield return new WaitForSeconds(0.1f);

        // From here on, late arrival handlers return early; any shard object still alive is
        // destroyed.
        shardAnimationRunning = false;
        if (animationData != null)
        {
            for (int i = 0; i < animationData.Length; ++i)
            {
                if (animationData[i].item != null)
                {
                    GameObject.Destroy(animationData[i].item.gameObject);
                }
            }
        }
        animationData = null;

        this.SetClaimButtonEnabled(true);
    }

    /// <summary>
    /// Swaps the result image to resultItem even when the animation was stopped. Only during a
    /// running animation does it hide the blueprint slot, pump the slot to 2.1 times its scale,
    /// replace the particle effect and play a sound.
    /// </summary>
    private void AnimateResultItemTransformation()
    {
        this.UpdateSpriteIconAndItsDimensions(resultItem);
        
        Vector2 defaultSlotScale = this.bpSlot.rectTransform.localScale;

        if (resultItemImage != null)
        {
            if (shardAnimationRunning == false)
            {
                return;
            }

            bpSlotIcon.enabled = bpSlot.enabled = false;

            resultItemPump = bpSlot.rectTransform.ZKlocalScaleTo(defaultSlotScale * rewardItemPumpScale * 2f, 0.3f);
            resultItemPump.setLoops(Prime31.ZestKit.LoopType.PingPong, 1, 0f).setEaseType(Prime31.ZestKit.EaseType.CircleOut).start();

            if (particles != null)
            {
                GameObject.Destroy(particles);
                particles = null;
            }
            particles = ControllerHelper.particleManager.DoBlueprintTransformEffect(transform, Vector3.zero);
            particles.transform.localScale *= globalScaleFactorForMenus;
            Canvas canvas = FindObjectOfType<Canvas>();
            if (canvas != null)
            {
                particles.transform.SetParent(canvas.transform);
                particles.transform.SetAsLastSibling();
            }

            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.LevelUpPlayer);
        }
    }

    private void SetClaimButtonEnabled(bool enabled = true)
    {
        // Swaps between normal and disabled sprites and toggles the Button component itself, so
        // clicks are ignored while it is disabled.
        this.claimButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(enabled ? UISpriteStorage.ButtonSprites.Standard_Normal : UISpriteStorage.ButtonSprites.Standard_Disabled);
        this.claimButton.enabled = enabled;
    }

    /// <summary>
    /// Takes the field by ref so the static field itself ends up null, not just a local copy.
    /// </summary>
    private static void ClearTweenList(ref ITween<Vector3>[] list)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Length; ++i)
            {
                if (list[i] != null)
                {
                    if (list[i].isRunning())
                    {
                        list[i].stop(true, true);
                    }
                    list[i] = null;
                }
            }
        }
        list = null;
    }

    /// <summary>
    /// Must run before the menu is shown: it stores the blueprint and builds the result key from
    /// its result item.
    /// </summary>
    public static void SetValues(Blueprints.Blueprint bp)
    {
        resultItem = new PlayerData.InventoryKey(bp.GetResultItem(), ConfigData.GetBlockTypeInventoryItemType(bp.GetResultItem()));
        blueprint = bp;
    }

    /// <summary>
    /// Static teardown of everything the animation leaves behind; resultItem becomes the none-block
    /// key and blueprint becomes null.
    /// </summary>
    public static void ClearData()
    {
        if (particles != null)
        {
            GameObject.Destroy(particles);
            particles = null;
        }

        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);
        if (animationData != null)
        {
            for (int i = 0; i < animationData.Length; ++i)
            {
                if (animationData[i].item != null)
                {
                    GameObject.Destroy(animationData[i].item.gameObject);
                }
            }
        }
        animationData = null;
        resultItem = PlayerData.InventoryKey.GetNoneBlockKey();
        blueprint = null;

        shardAnimationRunning = false;
    }

    public override void HardwareBackButtonPressed()
    {
        // The hardware back button acts exactly like pressing claim.
        this.OnClaimClick();
    }

    public void OnClaimClick()
    {
        if (this.ShouldWeHandleButtonPress() == false)
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        // The coroutine is stopped before ClearData destroys the shard objects and nulls
        // animationData, which the coroutine reads.
        StopAnimationShards();
        ClearData();

        resultItemImage.enabled = false;
        if (ConfigData.useShadows == true)
        {
            resultItemShadow.enabled = false;
        }

        // Asks the root UI to toggle this menu and ItemReplicatorUI, then hides any tooltip.
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ClaimReplicatorItemUI));
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemReplicatorUI));
        ShowOverUI.Hide();
    }

    public void SlotPressed()
    {
        if (this.ShouldWeHandleButtonPress() == false)
        {
            return;
        }

        // Shows a tooltip at the result image for resultItem, labelled with its block complexity.
        ShowOverUI.Show(this.resultItemImage.transform.position, resultItem, "Cmpl: " + ConfigData.GetBlockComplexity(resultItem.blockType));
    }
}
