// ConvertShardsClaimUi
using BasicTypes;
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup menu that plays the claim animation when shards are converted into one result item. The
/// static SetValues must be called first: it stores the shard key, the result key and a placeholder
/// sprite, and DoVisualRefresh reads them. DoVisualRefresh shows the placeholder in the result
/// slot, spawns one shard image per ConfigData.shardConversionRate at the centre, and gives each
/// one a random target outside the background. It then starts the MoveAnimationShards coroutine,
/// which flies the shards out, pulls them back to pulse the result slot, and swaps in the real item
/// sprite with particles and a sound. The shard data, tween arrays, particle object and running
/// flag are static and shared. StopAnimationShards and ClearData reset them, and OnClaimClick calls
/// both before the menu closes.
/// </summary>
public class ConvertShardsClaimUI : BaseMenuUI
{
    // Inner type specification

    private struct AnimationData
    {
        // Inner member specification

        public Image item;

        /// <summary>
        /// Outward target in menu-local units: the sampled pixel offset divided by visibleScale.
        /// </summary>
        public Vector2 curvePoint;

        /// <summary>
        /// Total flight time in seconds. The outward and return legs each use half of it, and the
        /// rotation tween uses all of it.
        /// </summary>
        public float shardFlightTime;

        /// <summary>
        /// Z rotation in degrees from r.Next(-45, 45), so the range is -45 to 44.
        /// </summary>
        public float angle;
    }

    // Instance member specification

    // Public accessors

    public RectTransform background;

    public TextMeshProUGUI headerLabel;

    public Image resultItemImage;

    public Image resultItemShadow;

    // Static memebers

    private static PlayerData.InventoryKey resultItem;

    /// <summary>
    /// Key whose UI sprite every flying shard shows.
    /// </summary>
    private static PlayerData.InventoryKey convertedShard;

    /// <summary>
    /// Placeholder shown in the result slot until the shards have arrived.
    /// </summary>
    private static Sprite emptyShardSprite;

    // Private accessors

    private Vector3 visibleScale = Vector3.one;

    /// <summary>
    /// Scale set before the show tween grows the menu to visibleScale.
    /// </summary>
    private Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

    /// <summary>
    /// Current show/hide scale tween of the whole menu. It is kept so the instant path can stop it.
    /// </summary>
    private ITween<Vector3> claimReplicatorItemUIAnimation;

    /// <summary>
    /// At most one effect is tracked: each new effect destroys the previous one first.
    /// </summary>
    private static GameObject particles;

    /// <summary>
    /// Movement, scale and rotation tweens, one slot per shard, indexed like animationData.
    /// </summary>
    private static ITween<Vector3>[] movementTweens;

    private static ITween<Vector3>[] scaleTweens;

    private static ITween<Vector3>[] rotationTweens;

    /// <summary>
    /// Pulse tween on the result image. It is checked so that arriving shards do not stack pulses.
    /// </summary>
    private ITween<Vector3> resultItemPump;

    /// <summary>
    /// True while MoveAnimationShards runs. Completion callbacks and
    /// AnimateResultItemTransformation do nothing once it is false.
    /// </summary>
    private static bool shardAnimationRunning;

    /// <summary>
    /// Handle that StopAnimationShards passes to StopCoroutine.
    /// </summary>
    private Coroutine shardCoroutine;

    /// <summary>
    /// With no random spread, each shard takes 0.35 s out and 0.35 s back.
    /// </summary>
    private const float shardFlightTime = 0.7f;

    /// <summary>
    /// Peak scale of the result pulse. It also enlarges the no-landing zone around the background.
    /// </summary>
    private const float rewardItemPumpScale = 1.2f;

    private static AnimationData[] animationData;

    // Instance methods and properties

    protected override void SetupMenu(int width, int height)
    {
        // Clears a flag that may be left over from an earlier showing of this menu.
        shardAnimationRunning = false;

        int slotPixelSize = BaseMenuUI.GetDefaultSizeOfSlotInPixels(height);
        // Integer division: a 64 px slot gives 2, and 48 px gives 1.
        selectedBlockSizeMultiplier = slotPixelSize / 32;

        float globalScaleFactor = BaseMenuUI.globalScaleFactor;
        // Only x and y carry the global factor. z stays 1.
        visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1f);

        if (!ConfigData.useShadows)
        {
            // Removed for good when shadows are off. Every later shadow access is guarded by
            // ConfigData.useShadows.
            UnityEngine.Object.Destroy(resultItemShadow.gameObject);
        }
    }

    /// <summary>
    /// Puts the sprite for the given key into the result slot, sized to native pixels times
    /// selectedBlockSizeMultiplier, and mirrors it onto the shadow.
    /// </summary>
    private void UpdateSpriteIconAndItsDimensions(PlayerData.InventoryKey ik)
    {
        float menuScaleFactor = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[selectedBlockSizeMultiplier - 1];

        // The inverse of the menu scale cancels the menu's scaling, so the sprite shows at its
        // native size. For example, visibleScale 2 gives a local scale of 0.5.
        this.resultItemImage.transform.localScale = Vector2.one / this.visibleScale.x;

        this.resultItemImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);
        Functions.SetImageHSL(ik.itemType, ik.blockType, resultItemImage);
        this.resultItemImage.SetNativeSize();
        // Enlarges the native size by the block multiplier, e.g. a 16 px sprite becomes 32 px at
        // multiplier 2.
        this.resultItemImage.rectTransform.sizeDelta *= (float)selectedBlockSizeMultiplier;

        if (ConfigData.useShadows)
        {
            // The shadow copies scale, sprite and size so that it matches the image exactly.
            this.resultItemShadow.transform.localScale = resultItemImage.transform.localScale;
            this.resultItemShadow.sprite = resultItemImage.sprite;
            this.resultItemShadow.SetNativeSize();
            this.resultItemShadow.rectTransform.sizeDelta = resultItemImage.rectTransform.sizeDelta;
        }
    }

    /// <summary>
    /// Same sizing as UpdateSpriteIconAndItsDimensions, but it uses emptyShardSprite as the
    /// placeholder.
    /// </summary>
    private void SetUnknownShardSprite(ShardRarity shardRarity)
    {
        float menuScaleFactor = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[selectedBlockSizeMultiplier - 1];

        this.resultItemImage.transform.localScale = Vector2.one / this.visibleScale.x;
        this.resultItemImage.sprite = emptyShardSprite;
        resultItemImage.SetNativeSize();
        this.resultItemImage.rectTransform.sizeDelta *= (float)selectedBlockSizeMultiplier;

        if (ConfigData.useShadows)
        {
            this.resultItemShadow.transform.localScale = resultItemImage.transform.localScale;
            this.resultItemShadow.sprite = resultItemImage.sprite;
            this.resultItemShadow.SetNativeSize();
            this.resultItemShadow.rectTransform.sizeDelta = resultItemImage.rectTransform.sizeDelta;
        }
    }

    public override void DoVisualRefresh()
    {
        // Activated here because HideCompleted deactivates the object.
        this.gameObject.SetActive(true);

        resultItemImage.enabled = true;

        if (ConfigData.useShadows)
        {
            resultItemShadow.enabled = true;
        }

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.LockCompress, 0f, -1);

        // Starts at the hidden scale so the show tween can grow it.
        transform.localScale = hiddenScale;

        headerLabel.text = TextManager.GetBlockTypeName(resultItem.blockType) + " Created!";

        SetUnknownShardSprite(ConfigData.GetShardRarity(resultItem.blockType));

        // Animate item randomly
        System.Random r = new System.Random();
        // Allocated fresh on each refresh, one entry per shard consumed by the conversion.
        animationData = new AnimationData[ConfigData.shardConversionRate];

        // Half-size of the background in screen pixels, enlarged by the pump scale. Targets are
        // kept outside this box. For example, a 200x100 background at scale 1.5 gives (180, 90).
        var backgroundActiveA = new Vector2i(
            (int)((background.sizeDelta.x / 2) * visibleScale.x * rewardItemPumpScale),
            (int)((background.sizeDelta.y / 2) * visibleScale.y * rewardItemPumpScale));
        // Half of 80% of the screen: 1920x1080 gives (768, 432).
        var boundaryA = new Vector2i((int)((Screen.width * 0.8f) / 2), (int)((Screen.height * 0.8f) / 2));

        // When the background is wider and taller than the 80% area, the sampling area grows by
        // 1.2 so that targets can land beyond the background.
        if (boundaryA.x < backgroundActiveA.x && boundaryA.y < backgroundActiveA.y)
        {
            boundaryA.x = (int)((boundaryA.x) * rewardItemPumpScale);
            boundaryA.y = (int)((boundaryA.y) * rewardItemPumpScale);
        }

        for (int i = 0; i < animationData.Length; i++)
        {
            // Random.Next excludes the upper bound, so samples run from -boundary up to boundary
            // minus 1.
            float xx = r.Next(-boundaryA.x, boundaryA.x);
            float yy = r.Next(-boundaryA.y, boundaryA.y);

            // Resamples while the point falls inside the background box, up to 1000 tries. After
            // that the last sample is kept even if it is inside.
            for (int j = 0; j < 1000 &&
                            xx > -backgroundActiveA.x && xx < backgroundActiveA.x &&
                            yy > -backgroundActiveA.y && yy < backgroundActiveA.y; j++)
            {
                xx = r.Next(-boundaryA.x, boundaryA.x);
                yy = r.Next(-boundaryA.y, boundaryA.y);
            }

            // Converts screen pixels into the menu's local space, because the shards are children
            // of the scaled menu.
            xx /= visibleScale.x;
            yy /= visibleScale.y;

            animationData[i].curvePoint = new Vector2(xx, yy);
            int timeDiff = 0;
            // With timeDiff 0, r.Next(0, 0) returns 0, so every flight time is exactly 0.7.
            animationData[i].shardFlightTime = shardFlightTime + ((float)r.Next(-timeDiff, timeDiff) / 100f);
            animationData[i].angle = (float)r.Next(-45, 45);
        }

        // Create items
        for (int i = 0; i < animationData.Length; i++)
        {
            // The array was just allocated, so each slot is null here and a new image is made.
            if (animationData[i].item == null)
            {
                var shardObject = new GameObject("shard", typeof(Image));
                shardObject.transform.SetParent(this.transform);
                animationData[i].item = shardObject.GetComponent<Image>();
                animationData[i].item.rectTransform.localPosition = Vector2.zero;
                // Starting scale 2 equals startScale in MoveAnimationShards, which the return leg
                // restores.
                animationData[i].item.rectTransform.localScale = Vector2.one * 2f;
                // First sibling draws the shards behind the menu's other children during the
                // outward flight.
                animationData[i].item.rectTransform.SetAsFirstSibling();
            }
            animationData[i].item.sprite = ControllerHelper.genericStorage.GetSpriteForUI(convertedShard, BlockDirection.None);
            // Tinted with the result item's type, not the shard's.
            Functions.SetImageHSL(resultItem.itemType, resultItem.blockType, animationData[i].item);
            animationData[i].item.SetNativeSize();
        }

        // The handle is kept so StopAnimationShards can stop this exact coroutine.
        shardCoroutine = StartCoroutine(MoveAnimationShards());
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Shrinks the menu to zero. The handler gets the menu back from tween.context and
        // deactivates it.
        ClaimPrizeUIAnimation(Vector3.zero, MenuTweenState.Hidden, false, delegate (ITween<Vector3> tween)
        {
            ConvertShardsClaimUI convertShardsClaimUI = (ConvertShardsClaimUI)tween.context;
            convertShardsClaimUI.HideCompleted();
        }
        );
        // Returns at once. The tween finishes on its own and updates tweenState when it is done.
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
        // Grows the menu to visibleScale and marks it Visible when the tween completes.
        ClaimPrizeUIAnimation(this.visibleScale, MenuTweenState.Visible, false, delegate (ITween<Vector3> tween)
        {
            ConvertShardsClaimUI convertShardsClaimUI = (ConvertShardsClaimUI)tween.context;
            convertShardsClaimUI.ShowCompleted();
        }
        );
        yield break;
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // Deactivated only after the shrink tween ends, so the hide stays visible.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Both callers pass doInstant false. On that path tweenState stays Tweening until doAfter
    /// runs, 0.25 s later.
    /// </summary>
    private void ClaimPrizeUIAnimation(Vector3 scale, MenuTweenState tweenState, bool doInstant, Action<ITween<Vector3>> doAfter)
    {
        if (doInstant)
        {
            // On the instant path, the state and scale are set directly and any running menu tween
            // is stopped.
            this.tweenState = tweenState;

            if (claimReplicatorItemUIAnimation != null)
            {
                claimReplicatorItemUIAnimation.stop(true, true);
            }

            transform.localScale = scale;
        }
        else
        {
            this.tweenState = MenuTweenState.Tweening;
            claimReplicatorItemUIAnimation =
                transform.ZKlocalScaleTo(scale, 0.25F).setCompletionHandler(doAfter).setContext(this);
            claimReplicatorItemUIAnimation.start();
        }
    }

    /// <summary>
    /// StopCoroutine is given the handle stored when the coroutine started. The shardAnimationRunning
    /// flag also keeps tween callbacks that are still finishing from acting.
    /// </summary>
    public void StopAnimationShards()
    {
        if (shardCoroutine != null)
        {
            StopCoroutine(shardCoroutine);
            shardCoroutine = null;
        }

        // ClearTweenList detaches completion handlers before stopping, so the AnimDone closures
        // cannot fire while things are torn down.
        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        if (resultItemPump != null)
		{
            if (resultItemPump.isRunning())
			{
                resultItemPump.stop(true, true);
            }
        }
        resultItemPump = null;

        // If the coroutine already finished, it has already destroyed the shards and nulled
        // animationData. Otherwise the shards are destroyed here.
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
                    }
                }
            }

			animationData = null;
		}
		
        shardAnimationRunning = false;
    }

    /// <summary>
    /// Drives the shard sequence: outward burst, return to the centre, then the reveal of the
    /// result item. Each phase waits half of the longest flight time.
    /// </summary>
    private IEnumerator MoveAnimationShards()
    {
        shardAnimationRunning = true;

        // Defers the rest to the next frame.
        yield return null;

        // Any earlier effect is destroyed before a new one is spawned.
        if (particles != null)
        {
            UnityEngine.Object.Destroy(particles);
            particles = null;
        }
        particles = ControllerHelper.particleManager.DoReplicatorClaimEffect(base.transform, Vector3.zero);
        particles.transform.localScale *= BaseMenuUI.globalScaleFactorForMenus;
        Canvas root = UnityEngine.Object.FindObjectOfType<Canvas>();
        if (root != null)
        {
            // Reparented to the first Canvas found and moved to last sibling, so the effect draws
            // above the menu.
            particles.transform.SetParent(root.transform);
            particles.transform.SetAsLastSibling();
        }

        Vector3 startScale = Vector3.one * 2f;
        // Shards grow from 2 to 4 on the way out and shrink back to 2 on the way back.
        Vector3 endScale = Vector3.one * 4f;

        Vector2 center = Vector2.zero;

        // Longest flight time among the shards. It sets both phase waits, 0.7 s by default.
        float longestAnim = 0;

        for (int i = 0; i < animationData.Length; i++)
        {
            if (animationData[i].shardFlightTime > longestAnim)
            {
                longestAnim = animationData[i].shardFlightTime;
            }
        }

        Vector2 defaultItemScale = resultItemImage.rectTransform.localScale;

        // Old tweens are stopped and detached before new arrays replace the shared static
        // references.
        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        movementTweens = new ITween<Vector3>[animationData.Length];
        scaleTweens = new ITween<Vector3>[animationData.Length];
        rotationTweens = new ITween<Vector3>[animationData.Length];

        float timer = longestAnim;

        if (movementTweens != null)
        {
            for (int i = 0; i < movementTweens.Length; i++)
            {
                if (i < animationData.Length)
                {
                    if (animationData[i].item != null)
                    {
                        // The outward leg uses half the flight time with ExpoOut, so the shards
                        // burst fast and then slow down.
                        float shardFlightTime = animationData[i].shardFlightTime * 0.5f;
                        movementTweens[i] = animationData[i].item.rectTransform.ZKlocalPositionTo(animationData[i].curvePoint, shardFlightTime);

                        movementTweens[i].setEaseType(EaseType.ExpoOut);
                        movementTweens[i].start();

                        if (scaleTweens != null)
                        {
                            scaleTweens[i] = animationData[i].item.rectTransform.ZKlocalScaleTo(endScale, shardFlightTime);
                            scaleTweens[i].setEaseType(EaseType.ExpoOut);
                            scaleTweens[i].start();
                        }

                        if (rotationTweens != null)
						{
                            // Rotation runs over the full flight time, so it continues through the
                            // return leg.
                            rotationTweens[i] = animationData[i].item.rectTransform.ZKlocalEulersTo(new Vector3(0, 0, animationData[i].angle), animationData[i].shardFlightTime);
                            rotationTweens[i].start();
						}
					}
                }
            }
        }

        yield return new WaitForSeconds(longestAnim * 0.5f);
        // Checked again because ClearData can null the static data while the coroutine waits.
        if (movementTweens != null && animationData != null)
        {
            for (int i = 0; i < movementTweens.Length; i++)
            {
                if (i < animationData.Length)
                {
                    if (animationData[i].item != null)
                    {
                        float shardFlightTime = animationData[i].shardFlightTime * 0.5f;
                        // Moved to last sibling so the returning shards draw above the result
                        // image.
                        animationData[i].item.rectTransform.SetAsLastSibling();
                        // The return leg uses ExpoIn, so each shard speeds up into the centre.
                        movementTweens[i] = animationData[i].item.rectTransform.ZKlocalPositionTo(Vector3.zero, shardFlightTime);
                        movementTweens[i].setEaseType(EaseType.ExpoIn);
                        movementTweens[i].setContext(this);

						// A per-iteration copy, so each closure destroys its own shard rather than
						// the final loop index.
						int iTemporary = i;
						Action<ITween<Vector3>> AnimDone = delegate (ITween<Vector3> tween)
						{
							// A stopped animation ignores late completions.
							if (!shardAnimationRunning)
							{
								return;
							}

							ConvertShardsClaimUI convertShardsClaimUI = tween.context as ConvertShardsClaimUI;

							if (convertShardsClaimUI != null && convertShardsClaimUI.resultItemImage != null)
							{
								// A new pulse starts only when none is running, so shards arriving
								// together give one pulse rather than overlapping ones.
								if (convertShardsClaimUI.resultItemPump != null)
								{
									if (!convertShardsClaimUI.resultItemPump.isRunning())
									{
										convertShardsClaimUI.resultItemPump = convertShardsClaimUI.resultItemImage.rectTransform.ZKlocalScaleTo(
											defaultItemScale * rewardItemPumpScale,
												0.3f);
										// Ping-pong with one loop grows to 1.2 times the default
										// scale and comes back. Time scale 10 makes the pulse very
										// short.
										resultItemPump.setLoops(LoopType.PingPong, 1)
										.setEaseType(EaseType.ExpoOut).setTimeScale(10).start();
									}
								}
								else
								{
									convertShardsClaimUI.resultItemPump = convertShardsClaimUI.resultItemImage.rectTransform.ZKlocalScaleTo(defaultItemScale * rewardItemPumpScale, 0.3f);
									resultItemPump.setLoops(LoopType.PingPong, 1)
									.setEaseType(EaseType.ExpoOut).setTimeScale(10).start();
								}
							}
							
							// The slot keeps a reference to the destroyed object. Unity's null
							// comparison treats that object as null, so the later cleanup skips
							// it.
							if (animationData != null && animationData[iTemporary].item != null)
							{
								Destroy(animationData[iTemporary].item.gameObject);
							}
						};

						movementTweens[i].setCompletionHandler(AnimDone);
                        movementTweens[i].start();

                        if (scaleTweens != null)
                        {
                            // The return leg shrinks back to startScale over the same half
                            // duration.
                            scaleTweens[i] = animationData[i].item.rectTransform.ZKlocalScaleTo(startScale, shardFlightTime);
                            scaleTweens[i].start();
                        }
                    }
                }
            }
        }

        yield return new WaitForSeconds(longestAnim * 0.5f);

        // Drops tweens that are done or still running, with their handlers removed, before the
        // reveal.
        ClearTweenList(ref movementTweens);
        ClearTweenList(ref scaleTweens);
        ClearTweenList(ref rotationTweens);

        yield return null;

        // A pulse still in progress is stopped and given a frame to finish, so the new sprite's
        // scale is not fought over.
        if (resultItemImage != null)
		{
            if (resultItemPump != null)
			{
                if (resultItemPump.isRunning())
				{
                    resultItemPump.stop(true, true);
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        AnimateResultItemTransformation();

        yield return new WaitForSeconds(0.1F);

        // Cleared before the leftover cleanup. Any late AnimDone callback becomes a no-op.
        shardAnimationRunning = false;

        if (animationData != null)
        {
            for (int i = 0; i < animationData.Length; i++)
            {
                if (animationData[i].item != null)
                {
                    Destroy(animationData[i].item.gameObject);
                }
            }
        }
        animationData = null;
    }

    /// <summary>
    /// Reveals the result item: it swaps in the real sprite, then plays one large pulse, the
    /// transform particles and a sound.
    /// </summary>
    private void AnimateResultItemTransformation()
    {
        UpdateSpriteIconAndItsDimensions(resultItem);

        // Read after the resize, so it equals 1/visibleScale and does not include a pulse in
        // progress.
        Vector2 defaultItemScale = resultItemImage.rectTransform.localScale;

        if (resultItemImage != null)
        {
            // If the animation was stopped, the real sprite is still set, but no pulse, particles
            // or sound follow.
            if (!shardAnimationRunning)
			{
                return;
            }

            // The peak is 2.4 times the default scale (1.2 x 2), reached once and then reversed.
            resultItemPump = resultItemImage.rectTransform.ZKlocalScaleTo(defaultItemScale * rewardItemPumpScale * 2f, 0.3f);
            resultItemPump.setLoops(LoopType.PingPong, 1)
            .setEaseType(EaseType.CircleOut).start();

            if (particles != null)
            {
                UnityEngine.Object.Destroy(particles);
                particles = null;
            }

            particles =
                ControllerHelper.particleManager.DoBlueprintTransformEffect(base.transform, Vector3.zero);
            particles.transform.localScale *= BaseMenuUI.globalScaleFactorForMenus;
            Canvas root = UnityEngine.Object.FindObjectOfType<Canvas>();
            if (root != null)
            {
                particles.transform.SetParent(root.transform);
                particles.transform.SetAsLastSibling();
            }

            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.LevelUpPlayer, 0f, -1);
        }
    }

    /// <summary>
    /// Stops running tweens after removing their handlers, nulls each slot, and then nulls the
    /// caller's field through ref.
    /// </summary>
    private static void ClearTweenList(ref ITween<Vector3>[] list)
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
                    }

                    list[i] = null;
                }
            }
        }

        list = null;
    }

    /// <summary>
    /// Must run before the menu refreshes, because DoVisualRefresh and SlotPressed read these
    /// static values.
    /// </summary>
    public static void SetValues(PlayerData.InventoryKey convertedShardType, PlayerData.InventoryKey resultItem, Sprite emptyShardSprite)
    {
        convertedShard = convertedShardType;
        ConvertShardsClaimUI.resultItem = resultItem;

        ConvertShardsClaimUI.emptyShardSprite = emptyShardSprite;
    }

    /// <summary>
    /// Resets every piece of shared static state: particles, tweens, shard images, item keys and
    /// the running flag.
    /// </summary>
    public static void ClearData()
    {
        if (particles != null)
        {
            UnityEngine.Object.Destroy(particles);
            particles = null;
        }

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
                }
            }
        }
        animationData = null;

        // Keys fall back to the none-block key rather than keeping stale items.
        resultItem = PlayerData.InventoryKey.GetNoneBlockKey();
        convertedShard = PlayerData.InventoryKey.GetNoneBlockKey();
        emptyShardSprite = null;

        shardAnimationRunning = false;
    }

    /// <summary>
    /// The hardware back button behaves exactly like pressing the claim button.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        OnClaimClick();
    }

    public void OnClaimClick()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        // Stopped first, so that no tween callback runs while the menu closes.
        StopAnimationShards();

        resultItemImage.enabled = false;
        if (ConfigData.useShadows)
        {
            resultItemShadow.enabled = false;
        }

        // Passes this menu's type to rootUI.OnOrOffMenu, and then clears the static data.
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertShardsClaimUI));

        ClearData();

        ShowOverUI.Hide();
    }

    public void SlotPressed()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        // Shows the ShowOverUI popup at the result slot's world position, with the result key and
        // its rarity text.
        ShowOverUI.Show(
            resultItemImage.transform.position,
            resultItem,
            TextManager.GetShardRarity(resultItem.blockType),
            string.Empty);
    }

    /// <summary>
    /// Static, so it is shared by all instances. It stays 1 until SetupMenu sets it, and it indexes
    /// menuScaleFactorsBasedOnSpriteMultipliers with an offset of 1.
    /// </summary>
    private static int selectedBlockSizeMultiplier = 1;
}
