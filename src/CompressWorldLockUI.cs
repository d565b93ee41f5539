/*
 * Shows a confirmation window for converting between platinum locks, world locks and lock parts,
 * then asks the server to perform the chosen conversion. A caller first stores the selected lock
 * and direction through the static setter. The show coroutine reads them to fill in the amounts,
 * picks one of four animations, and scales the window in. The convert button checks counts and
 * inventory room locally, registers a reply handler, shows a loading screen and sends a compress
 * or decompress message. When the reply arrives while the window is visible, the resulting lock
 * image flies to the centre, drops off-screen and the menu closes; hiding clears both network
 * handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using TMPro;

public class CompressWorldLockUI : BaseMenuUI
{

	/// <summary>
	/// Conversion animation objects. For each of the three lock types the show coroutine activates
	/// one of these and deactivates the other three.
	/// </summary>
	public GameObject platinumBreakAnimation;
	public GameObject worldLockCompressAnimation;
	public GameObject wlToPartsAnimation;
	public GameObject partsToWLAnimation;
	
	/// <summary>
	/// Result images shown after a successful reply. They start hidden, are reparented during the
	/// flight, and are put back with their scale and position restored.
	/// </summary>
	public Image platinumLockImage;
	public Image worldLockImage;
	public Image lockPartImage;

    public TextMeshProUGUI titleTextMesh;
    public TextMeshProUGUI descriptionTextMesh;
    public TextMeshProUGUI buttonTextMesh;
    public TextMeshProUGUI fromLockTextMesh;
    public TextMeshProUGUI toLockTextMesh;

    /// <summary>
    /// {0} is the source amount, {1} the source name, {2} the target amount and {3} the target
    /// name, with an "s" appended to the target.
    /// </summary>
    string defaultDescriptionText = "Convert {0} {1} to {2} {3}s";

    private Vector3 showScale = Vector3.one;
    private Vector3 hiddenScale = Vector3.zero;
    /// <summary>
    /// Captured from the platinum image in Start and used to restore all three result images, so
    /// the three share one resting position.
    /// </summary>
    private Vector3 lockAnimationAnchoredPosition = Vector3.zero;
    /// <summary>
    /// Static, so the selection set before the menu opens is seen when it shows. compress only
    /// matters for a world lock: true converts to platinum, false to parts.
    /// </summary>
    static private PlayerData.InventoryKey currentLockIK;
    static private bool compress = false;

	void Start()
	{
        lockAnimationAnchoredPosition = platinumLockImage.GetComponent<RectTransform>().anchoredPosition;
	}
	
	RectTransform targetTransform;

    /// <summary>
    /// The shown scale follows the global UI scale factor. The window stays collapsed at zero until
    /// the show tween runs.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        showScale = Vector3.one * globalScaleFactor;
        transform.localScale = Vector3.zero;
    }
	
	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}
	
	/// <summary>
	/// Undoes what DoLockAnimation leaves behind, a canvas group alpha of 0 and an active result
	/// image, so the window can be shown again.
	/// </summary>
	public override void DoVisualRefresh ()
	{
        gameObject.SetActive(true);
        transform.localScale = hiddenScale;
        platinumLockImage.gameObject.SetActive(false);
        worldLockImage.gameObject.SetActive(false);
        lockPartImage.gameObject.SetActive(false);
        GetComponent<CanvasGroup>().alpha = 1f;
    }

    /// <summary>
    /// Because doInstant is false, the state argument passed to DoAnimation is ignored and the
    /// state stays Tweening until HideCompleted sets Hidden. The delegate finds the instance
    /// through the tween context.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        System.Action<ITween<Vector3>> doAfter = delegate (ITween<Vector3> tween) {
            var tClass = (CompressWorldLockUI)tween.context;
            tClass.HideCompleted();
        };

        DoAnimation(hiddenScale, MenuTweenState.Visible, false, doAfter);
    }

	/// <summary>
	/// Clearing both network handlers here stops a reply that arrives after closing from reaching
	/// this menu's handlers.
	/// </summary>
	private void HideCompleted()
	{
        tweenState = MenuTweenState.Hidden;
        ControllerHelper.networkClient.OnWorldLockDeCompressMessage = null;
        ControllerHelper.networkClient.OnWorldLockCompressMessage = null;
        gameObject.SetActive(false);
	}

    /// <summary>
    /// Fills the labels from the stored lock and direction, then scales in. The from label turns
    /// red when the player holds too few, so white is restored first; the colour otherwise persists
    /// from the last opening.
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        fromLockTextMesh.color = Color.white;
        int fromRate = 1;
        int toRate = 1;
        World.BlockType toType = World.BlockType.None;
        if (currentLockIK.blockType == World.BlockType.LockPlatinum)
        {
            fromRate = 1;
            toRate = ConfigData.worldLockConversionRate;
            toType = World.BlockType.LockWorld;
            buttonTextMesh.text = TextManager.GetText("Convert");
            titleTextMesh.text = TextManager.GetText("Lock Conversion");
            platinumBreakAnimation.gameObject.SetActive(true);
            worldLockCompressAnimation.gameObject.SetActive(false);
            wlToPartsAnimation.gameObject.SetActive(false);
            partsToWLAnimation.gameObject.SetActive(false);
            short val = StaticPlayer.playerData.GetCount(currentLockIK);
            
            // Platinum break: the label shows 1 when at least one is held, otherwise the held
            // count in red.
            if (val >= 1)
            {
                fromLockTextMesh.text = 1.ToString();
            }
            else
            {
                fromLockTextMesh.color = Color.red;
                fromLockTextMesh.text = val.ToString();
            }
            toLockTextMesh.text = ConfigData.worldLockConversionRate.ToString();
        }
        else if (currentLockIK.blockType == World.BlockType.LockWorld)
        {
            // Compress, rate world locks into one platinum lock. With a rate of 100 and 40 held,
            // the label reads 40 in red; with 150 held it reads 100.
            if (compress)
            {
                fromRate = ConfigData.worldLockConversionRate;
                toRate = 1;
                toType = World.BlockType.LockPlatinum;
                buttonTextMesh.text = TextManager.GetText("Convert");
                titleTextMesh.text = TextManager.GetText("Lock Conversion");
                platinumBreakAnimation.gameObject.SetActive(false);
                worldLockCompressAnimation.gameObject.SetActive(true);
                wlToPartsAnimation.gameObject.SetActive(false);
                partsToWLAnimation.gameObject.SetActive(false);
                short val = StaticPlayer.playerData.GetCount(currentLockIK);
                if (val < ConfigData.worldLockConversionRate)
                {
                    fromLockTextMesh.color = Color.red;
                    fromLockTextMesh.text = val.ToString();
                }
                else
                {
                    fromLockTextMesh.text = ConfigData.worldLockConversionRate.ToString();
                }
                toLockTextMesh.text = 1.ToString();
            }
            else
            {
                // Decompress, one world lock into the part rate in parts. Here the label shows the
                // required 1 even when none are held, only coloured red.
                fromRate = 1;
                toRate = ConfigData.worldLockPartConversionRate;
                toType = World.BlockType.LockPart;
                buttonTextMesh.text = TextManager.GetText("Convert");
                titleTextMesh.text = TextManager.GetText("Lock Conversion");
                platinumBreakAnimation.gameObject.SetActive(false);
                worldLockCompressAnimation.gameObject.SetActive(false);
                wlToPartsAnimation.gameObject.SetActive(true);
                partsToWLAnimation.gameObject.SetActive(false);
                short val = StaticPlayer.playerData.GetCount(currentLockIK);
                if (val < fromRate)
                {
                    fromLockTextMesh.color = Color.red;
                    fromLockTextMesh.text = fromRate.ToString();
                }
                else
                {
                    fromLockTextMesh.text = fromRate.ToString();
                }
                toLockTextMesh.text = toRate.ToString();
            }
            
        }
        else if (currentLockIK.blockType == World.BlockType.LockPart)
        {
            // Parts into one world lock. A shortfall shows the held count in red, the same as the
            // compress branch.
            fromRate = ConfigData.worldLockPartConversionRate;
            toRate = 1;
            toType = World.BlockType.LockWorld;
            buttonTextMesh.text = TextManager.GetText("Convert");
            titleTextMesh.text = TextManager.GetText("Lock Conversion");
            platinumBreakAnimation.gameObject.SetActive(false);
            worldLockCompressAnimation.gameObject.SetActive(false);
            wlToPartsAnimation.gameObject.SetActive(false);
            partsToWLAnimation.gameObject.SetActive(true);
            short val = StaticPlayer.playerData.GetCount(currentLockIK);
            if (val < ConfigData.worldLockPartConversionRate)
            {
                fromLockTextMesh.color = Color.red;
                fromLockTextMesh.text = val.ToString();
            }
            else
            {
                fromLockTextMesh.text = ConfigData.worldLockPartConversionRate.ToString();
            }
            toLockTextMesh.text = toRate.ToString();
        }
        // For a platinum lock with a rate of 100 this reads "Convert 1 <platinum name> to 100
        // <world lock name>s". If the stored lock matches no branch, both rates stay 1 and toType
        // stays None.
        descriptionTextMesh.text = string.Format(defaultDescriptionText, fromRate, TextManager.GetBlockTypeName(currentLockIK.blockType),
            toRate, TextManager.GetBlockTypeName(toType));
        System.Action<ITween<Vector3>> doAfter = delegate (ITween<Vector3> tween) {
            var tClass = (CompressWorldLockUI)tween.context;
            tClass.ShowCompleted();
        };

        // tweenState stays Tweening until ShowCompleted runs, and the reply handlers only animate
        // once it is Visible.
        DoAnimation(showScale, MenuTweenState.Visible, false, doAfter);
    }

    //--------------Android Back Button----------------
    public override void HardwareBackButtonPressed()
    {
        DoCancel();
    }

	/// <summary>
	/// Toggles this menu through the root UI, which leads to the hide coroutine. Ignored while
	/// ShouldWeHandleButtonPress returns false.
	/// </summary>
	public void DoCancel()
	{
		if (ShouldWeHandleButtonPress() == false)
			return;
		
		ControllerHelper.audioManager.PlayButtonClick();

        ControllerHelper.rootUI.OnOrOffMenu(typeof(CompressWorldLockUI));
    }

    /// <summary>
    /// Validates locally and sends one request. Each success path registers the matching reply
    /// handler and shows loading before the message goes out. Failures play a fail sound and swap
    /// to a popup instead.
    /// </summary>
    public void DoCompressDecompress()
    {
        if (ShouldWeHandleButtonPress() == false)
            return;

        ControllerHelper.audioManager.PlayButtonClick();

        if (currentLockIK.blockType == World.BlockType.LockPart) {
            short val = StaticPlayer.playerData.GetCount(currentLockIK);
            // Requires at least the part rate in parts, plus room for one world lock
            // (CanPlayerPick returning All).
            if (val >= ConfigData.worldLockPartConversionRate)
            {
                PlayerData.InventoryKey worldLockKey = new PlayerData.InventoryKey(World.BlockType.LockWorld);
                PickUpResult pickUpTest = StaticPlayer.playerData.CanPlayerPick(worldLockKey);
                if (pickUpTest == PickUpResult.All)
                {
                    // Registered before sending so the reply is caught. HandleWorldLockCompress
                    // clears it again.
                    ControllerHelper.networkClient.OnWorldLockCompressMessage = HandleWorldLockCompress;



                    LoadingScreenController.ShowLoading("Loading");
                    OutgoingMessages.CompressWorldLock(worldLockKey);
                }
                else
                {
                    
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
                    // The popup's action swaps back to this menu, so the player returns to the
                    // converter after dismissing it.
                    BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), "Ok", "Cancel", delegate {
                        ControllerHelper.rootUI.SwapToMenu(typeof(BluePopupUI), typeof(CompressWorldLockUI));
                    }, null);
                    ControllerHelper.rootUI.SwapToMenu(typeof(CompressWorldLockUI), typeof(BluePopupUI));
                }
            }
            else
            {
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
                BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Not Enough Lock Parts"), TextManager.GetText(ConfigData.worldLockPartConversionRate + " Lock Parts needed!"), "Ok", null, delegate
                {
                    ControllerHelper.rootUI.SwapToMenu(typeof(BluePopupUI), typeof(CompressWorldLockUI));
                }, null);
                ControllerHelper.rootUI.SwapToMenu(typeof(CompressWorldLockUI), typeof(BluePopupUI));
            }
        }
        else if (currentLockIK.blockType == World.BlockType.LockWorld)
        {
            if (compress)
            {
                short val = StaticPlayer.playerData.GetCount(currentLockIK);
                // Same pattern as the parts branch: rate world locks held and room for one
                // platinum lock.
                if (val >= ConfigData.worldLockConversionRate)
                {
                    PlayerData.InventoryKey platinumLockKey = new PlayerData.InventoryKey(World.BlockType.LockPlatinum);
                    PickUpResult pickUpTest = StaticPlayer.playerData.CanPlayerPick(platinumLockKey);
                    if (pickUpTest == PickUpResult.All)
                    {
                        ControllerHelper.networkClient.OnWorldLockCompressMessage = HandleWorldLockCompress;
                        LoadingScreenController.ShowLoading("Loading");
                        OutgoingMessages.CompressWorldLock(platinumLockKey);
                    }
                    else
                    {
                        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
                        BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), "Ok", "Cancel", delegate {
                            ControllerHelper.rootUI.SwapToMenu(typeof(BluePopupUI), typeof(CompressWorldLockUI));
                        }, null);
                        ControllerHelper.rootUI.SwapToMenu(typeof(CompressWorldLockUI), typeof(BluePopupUI));
                    }
                }
                else
                {
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
                    BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Not Enough World Locks"), TextManager.GetText(ConfigData.worldLockConversionRate + " World Locks needed!"), "Ok", null, delegate
                    {
                        ControllerHelper.rootUI.SwapToMenu(typeof(BluePopupUI), typeof(CompressWorldLockUI));
                    }, null);
                    ControllerHelper.rootUI.SwapToMenu(typeof(CompressWorldLockUI), typeof(BluePopupUI));
                }


                
            }
            else
            {
                // Decompress checks only that the inventory can take the full part rate of parts.
                // The handler is still registered before the send.
                PlayerData.InventoryKey partLockKey = new PlayerData.InventoryKey(World.BlockType.LockPart, PlayerData.InventoryItemType.Count);
                PickUpResult pickUpTest = StaticPlayer.playerData.CanPlayerPick(partLockKey, (short)ConfigData.worldLockPartConversionRate);
                if (pickUpTest == PickUpResult.All)
                {
                    LoadingScreenController.ShowLoading("Loading");
                    ControllerHelper.networkClient.OnWorldLockDeCompressMessage = HandleWorldLockDecompress;
                    OutgoingMessages.DeCompressWorldLock(partLockKey);
                }
                else
                {
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
                    // Passes no action delegate, unlike the compress failures, which return to
                    // this menu.
                    BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), "Ok", "Cancel", null, null);
                    ControllerHelper.rootUI.SwapToMenu(typeof(CompressWorldLockUI), typeof(BluePopupUI));
                }
            }

        }
        else if (currentLockIK.blockType == World.BlockType.LockPlatinum)
        {
            // Breaking a platinum lock requires room for the full world lock rate of world locks.
            PlayerData.InventoryKey worldLockKey = new PlayerData.InventoryKey(World.BlockType.LockWorld);
            PickUpResult pickUpTest = StaticPlayer.playerData.CanPlayerPick(worldLockKey, (short)ConfigData.worldLockConversionRate);
            if(pickUpTest == PickUpResult.All)
            {
                LoadingScreenController.ShowLoading("Loading");

                ControllerHelper.networkClient.OnWorldLockDeCompressMessage = HandleWorldLockDecompress;
                OutgoingMessages.DeCompressWorldLock(worldLockKey);
            }
            else
            {
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
                BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), "Ok", "Cancel", null, null);
                ControllerHelper.rootUI.SwapToMenu(typeof(CompressWorldLockUI), typeof(BluePopupUI));
            }
        }
    }

    /// <summary>
    /// Reply to either compress request; the message content is not read. Clearing the handler
    /// makes it act once per request. The flight animation plays only when the window is fully
    /// shown, otherwise the window is left as it is.
    /// </summary>
    void HandleWorldLockCompress(Kernys.Bson.BSONObject currentMessage)
    {
        LoadingScreenController.HideLoading();
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.LockCompress);
        ControllerHelper.networkClient.OnWorldLockCompressMessage = null;
        if(tweenState == MenuTweenState.Visible)
        {
            DoLockAnimation();
        }
        
    }

    /// <summary>
    /// Picks the result image: platinum for compress, part for world lock decompress, and world
    /// lock otherwise (parts to world lock and platinum break). Reparenting to the window's parent
    /// keeps the image visible after the canvas group alpha drops to 0.
    /// </summary>
    void DoLockAnimation()
    {
        var canvasGroup = GetComponent<CanvasGroup>();
        TweenChain tween = new TweenChain();

        if (currentLockIK.blockType == World.BlockType.LockWorld)
        {
            if (compress)
            {
                platinumLockImage.gameObject.SetActive(true);
                platinumLockImage.transform.SetParent(transform.parent);
                targetTransform = platinumLockImage.GetComponent<RectTransform>();
            }
            else
            {
                lockPartImage.gameObject.SetActive(true);
                lockPartImage.transform.SetParent(transform.parent);
                targetTransform = lockPartImage.GetComponent<RectTransform>();
            }
        }
        else
        {
            worldLockImage.gameObject.SetActive(true);
            worldLockImage.transform.SetParent(transform.parent);
            targetTransform = worldLockImage.GetComponent<RectTransform>();
        }

        // Sparkles are spawned on the image, scaled up and moved to the parent so they outlive the
        // faded window. They are destroyed after 5 seconds.
        var sparkles = ControllerHelper.particleManager.DoClaimPrize1Effect(targetTransform.transform, Vector2.zero);
        sparkles.transform.localScale = Vector3.one * 200f;
        Destroy(sparkles, 5f);
        
        sparkles.transform.SetParent(transform.parent);

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
        }

        // Over 0.4 s the image moves to anchored zero in the parent. The chain then continues in
        // CompressAnimationDone.
        var animatePrize = targetTransform.ZKanchoredPositionTo(Vector2.zero, 0.4f);
        tween.appendTween(animatePrize);
        tween.start();

        tween.setCompletionHandler(CompressAnimationDone);
    }

    /// <summary>
    /// Returns all three images to this window with unit scale and the position saved in Start, so
    /// the next conversion starts from the same layout. It then toggles the menu closed, which runs
    /// the hide coroutine.
    /// </summary>
    void CompressAnimationReallyDone(ITween<Vector3> party)
    {
        platinumLockImage.transform.SetParent(transform);
        worldLockImage.transform.SetParent(transform);
        lockPartImage.transform.SetParent(transform);
        platinumLockImage.GetComponent<RectTransform>().localScale = Vector3.one;
        worldLockImage.GetComponent<RectTransform>().localScale = Vector3.one;
        lockPartImage.GetComponent<RectTransform>().localScale = Vector3.one;

        worldLockImage.GetComponent<RectTransform>().anchoredPosition = lockAnimationAnchoredPosition;
        platinumLockImage.GetComponent<RectTransform>().anchoredPosition = lockAnimationAnchoredPosition;
        lockPartImage.GetComponent<RectTransform>().anchoredPosition = lockAnimationAnchoredPosition;
        ControllerHelper.rootUI.OnOrOffMenu(GetType());

        
    }

    /// <summary>
    /// After a 0.5 s pause the image drops to y -1000 over 0.4 s while shrinking to zero over 0.3
    /// s. Only the longer position tween carries the completion handler, so cleanup follows both,
    /// at 0.9 s.
    /// </summary>
    void CompressAnimationDone(TweenChain chain)
    {
        var invtabRefreshTween = targetTransform.ZKlocalPositionTo(new Vector3(0f, -1000f, 0f), 0.4f);
        var scaleDownPop = targetTransform.ZKlocalScaleTo(Vector3.zero, 0.3f);
        invtabRefreshTween.setDelay(0.5f);
        scaleDownPop.setDelay(0.5f);
        invtabRefreshTween.start();
        scaleDownPop.start();


        invtabRefreshTween.setCompletionHandler(CompressAnimationReallyDone);
    }
    
    /// <summary>
    /// Reply to either decompress request. It mirrors HandleWorldLockCompress but clears the
    /// decompress handler.
    /// </summary>
    void HandleWorldLockDecompress(Kernys.Bson.BSONObject currentMessage)
    {
        LoadingScreenController.HideLoading();
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.LockCompress);
        ControllerHelper.networkClient.OnWorldLockDeCompressMessage = null;
        if (tweenState == MenuTweenState.Visible)
        {
            DoLockAnimation();
        }
    }

    /// <summary>
    /// Marks the window fully shown, which the reply handlers require before animating.
    /// </summary>
    void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

    /// <summary>
    /// Instant mode stops any running window tween, jumps to the scale and applies the given state.
    /// Animated mode sets Tweening and leaves the final state to doAfter, which gets this instance
    /// through the tween context.
    /// </summary>
    void DoAnimation(Vector3 scale, MenuTweenState tweenState, bool doInstant, System.Action<ITween<Vector3>> doAfter)
    {
        if (doInstant)
        {
            this.tweenState = tweenState;
            if(windowAnimation != null)
            {
                windowAnimation.stop(true);
            }
            transform.localScale = scale;
        }
        else
        {
            const float kTweenTime = 0.25f;
            this.tweenState = MenuTweenState.Tweening;
            windowAnimation = transform.ZKlocalScaleTo(scale, kTweenTime).setContext(this).setCompletionHandler(doAfter);
            windowAnimation.start();
        }
    }

	
	/// <summary>
	/// Kept so instant mode can stop a window tween that is still running.
	/// </summary>
	ITween<Vector3> windowAnimation;

    /// <summary>
    /// Must be called before the menu opens. The show coroutine and the convert button read these
    /// values, which persist until the next call.
    /// </summary>
    public static void SetCompressWorldLockUIValues(PlayerData.InventoryKey itemToShow, bool compress)
    {
        currentLockIK = itemToShow;
        CompressWorldLockUI.compress = compress;
    }
}
