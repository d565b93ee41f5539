/*
 * Shows a popup after a world random event with a result line, a reward image and amount, an
 * animated header, and for claims an optional button to watch an ad for one extra item. The static
 * SetupValues stores all content in static fields before the menu opens. DoVisualRefresh copies
 * that content into the labels, and SetupByType picks the layout for the popup type. Update cycles
 * the header frames and spins the glow, while show and hide are scale tweens. The static instance
 * lets DefaultAdWatchedCallback start the icon flight that adds one to the shown amount, and
 * ClearInfo resets the static content on close, removal or destroy.
 */
using System;
using System.Collections;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WorldRandomEventRewardClaimUI : BaseMenuUI
{
	/// <summary>
	/// Degrees per second added to the glow group's Z rotation in Update, so the glow turns 10
	/// degrees per second in the negative direction.
	/// </summary>
	private const float glowRotationSpeed = -10f;
	private float frameTimer;
	private int currentFrame;
	private bool adPrizeAnimationRunning;
	private const float adPrizeAnimDuration = 1f;
	private Vector3 adPrizeIconStartPos;
	/// <summary>
	/// Peak offset added to the icon's straight flight line, weighted by sin(pi*t) so it is zero at
	/// both ends; at t=0.5 the icon sits 250 by 100 units (times globalScaleFactor) off the line.
	/// </summary>
	private readonly Vector3 adPrizeAnimBend = new Vector3(250f, 100f, 0f) * globalScaleFactor;
	private const float cloverPumpScaleAfterAnim = 1.2f;
	private ITween<Vector3> cloverPump;
	private ITween<Vector3> popupTween;
	private Coroutine adPrizeCoroutine;
	/// <summary>
	/// Static content written by SetupValues before an instance exists and read by DoVisualRefresh;
	/// ClearInfo resets most of these fields.
	/// </summary>
	private static WorldRandomEventType eventType;
	private static string resultText;
	private static string rewardText;
	private static string rewardAmountText;
	private static string additionalInfoText;
	private static string actionButtonText;
	private static ClaimPopupType popupType;
	private static Action actionButtonAction;
	private static DeltaDNAHelper.EventPrizeDelegate adWatchedCallback;
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	private static float frameDuration = 0.3f;
	private static float scaleFactor = 1f;
	private static Sprite[] headerSprites = null;
	/// <summary>
	/// Assigned in SetupMenu and nulled on RemoveListeners and OnDestroy; DefaultAdWatchedCallback
	/// does nothing while it is null.
	/// </summary>
	private static WorldRandomEventRewardClaimUI instance = null;
	private static PlayerData.InventoryKey rewardItemType;
	private static int rewardAmount;
	
	private Image headerImage;
	private TextMeshProUGUI resultLabel;
	private Image resultLabelIcon;
	private TextMeshProUGUI rewardLabel;
	private RectTransform rewardContainer;
	private TextMeshProUGUI rewardAmountLabel;
	private Image rewardImage;
	private RectTransform rewardGlowGroup;
	private Button adButton;
	private Image adPrizeIcon;
	private TextMeshProUGUI additionalInfoLabel;
	private TextMeshProUGUI buttonText;

	public enum ClaimPopupType
	{
		Claim,
		GenericInfo
	}

	protected override void FindOwnComponents()
	{
		headerImage = this.FindComponent<Image>("HeaderImage");
		resultLabel = this.FindComponent<TextMeshProUGUI>("ResultBG/ResultLabel");
		// Searched under resultLabel's transform, so resultLabel must be found first.
		resultLabelIcon = FindComponent<Image>(resultLabel.transform, "ResultLabelIcon");
		rewardLabel = this.FindComponent<TextMeshProUGUI>("RewardText");
		rewardContainer = this.FindComponent<RectTransform>("RewardAreaFrame/RewardContainer");
		rewardAmountLabel = this.FindComponent<TextMeshProUGUI>("RewardAreaFrame/RewardContainer/RewardAmountText");
		rewardImage = this.FindComponent<Image>("RewardAreaFrame/RewardContainer/RewardImage");
		rewardGlowGroup = this.FindComponent<RectTransform>("RewardAreaFrame/RewardGlow");
		adButton = this.FindComponent<Button>("AdButton");
		adPrizeIcon = this.FindComponent<Image>("AdPrizeIcon");
		additionalInfoLabel = this.FindComponent<TextMeshProUGUI>("AdditionalInfoText");
		buttonText = this.FindComponent<TextMeshProUGUI>("ActionButton/ActionButtonText");
	}

	protected override void SetupMenu(int width, int height)
	{
		scaleFactor = globalScaleFactor;
		visibleScale = new Vector3(scaleFactor, scaleFactor, 1f);
		adPrizeAnimationRunning = false;
		// Records the icon's resting position once; every reset of the flight animation returns
		// the icon here.
		adPrizeIconStartPos = adPrizeIcon.rectTransform.anchoredPosition;
		instance = this;
	}

	public override void DoVisualRefresh()
	{
		OutgoingMessages.SendLocationStatusUpdate(NetStrings.LocationShop);
		// Starts at the hidden scale so the show tween can grow it to visibleScale.
		transform.localScale = hiddenScale;

		// The loader returns null for event types it has no header frames for, and then the header
		// keeps its current sprite.
		if (headerSprites != null)
		{
			currentFrame = 0;
			headerImage.sprite = headerSprites[currentFrame];
		}
		
		buttonText.text = actionButtonText;
		resultLabel.text = resultText;
		rewardLabel.text = rewardText;
		rewardAmountLabel.text = rewardAmountText;
		resultLabelIcon.sprite = WorldRandomEventSpriteLoader.LoadEventResultSprite(eventType);
		resultLabelIcon.SetNativeSize();
		
		SetupByType();
		SetupRewardImage();
	}

	private void SetupByType()
	{
		if (popupType == ClaimPopupType.Claim)
		{
			additionalInfoLabel.gameObject.SetActive(false);
			rewardGlowGroup.gameObject.SetActive(true);
			//if we don't have a valid reward item, we hide the ad button
			//if we are at max count for the item, we hide the ad button
			if (rewardItemType != null && StaticPlayer.playerData.GetCount(rewardItemType) < ConfigData.GetMaxItemsPerSlot(rewardItemType))
			{
				adButton.gameObject.SetActive(true);
				adPrizeIcon.gameObject.SetActive(true);
				adPrizeIcon.sprite = WorldRandomEventSpriteLoader.LoadEventAdRewardSprite(eventType);
				adPrizeIcon.SetNativeSize();
				// Clears any scale, position and rotation left by an earlier flight, so the icon
				// shows at rest.
				adPrizeIcon.rectTransform.localScale = Vector3.one;
				adPrizeIcon.rectTransform.anchoredPosition = adPrizeIconStartPos;
				adPrizeIcon.rectTransform.localEulerAngles = Vector3.zero;
			}
			else
			{
				adButton.gameObject.SetActive(false);
				adPrizeIcon.gameObject.SetActive(false);
			}
		}
		else if (popupType == ClaimPopupType.GenericInfo)
		{
			// Only null hides the label; an empty string still shows an empty label.
			if (additionalInfoText != null)
			{
				additionalInfoLabel.text = additionalInfoText;
				additionalInfoLabel.gameObject.SetActive(true);
			}
			else
			{
				additionalInfoLabel.gameObject.SetActive(false);
			}
			rewardGlowGroup.gameObject.SetActive(false);
			adButton.gameObject.SetActive(false);
			adPrizeIcon.gameObject.SetActive(false);
		}
	}

	private void SetupRewardImage()
	{
		rewardImage.sprite = WorldRandomEventSpriteLoader.LoadEventRewardSprite(eventType);
		rewardImage.SetNativeSize();
	}

	public override void RemoveListeners()
	{
		ClearInfo();
		instance = null;
		WorldRandomEventSpriteLoader.UnloadCustomAssets();
	}
    
	private void OnDestroy()
	{
		ClearInfo();
		instance = null;
		WorldRandomEventSpriteLoader.UnloadCustomAssets();
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	private void Update()
	{
		if (gameObject.activeSelf && headerSprites != null && headerSprites.Length > 0)
		{
			// frameTimer starts at 0, so the first Update advances at once; later each frame stays
			// about frameDuration (0.3 s by default) plus one Update before changing.
			if (frameTimer > 0)
			{
				frameTimer -= Time.deltaTime;
			}
			else
			{
				frameTimer = frameDuration;
				FrameChanged();
			}
		}

		if (rewardGlowGroup.gameObject.activeSelf)
		{
			rewardGlowGroup.Rotate(Vector3.forward * Time.deltaTime * glowRotationSpeed);
		}
	}

	private void FrameChanged()
	{
		// Wraps around; with 4 sprites, frame 3 moves to frame 0.
		currentFrame = (currentFrame + 1) % headerSprites.Length;
		headerImage.sprite = headerSprites[currentFrame];
		headerImage.SetNativeSize();
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		// Waits one frame before the tween starts.
		yield return null;
		PopupAnimation(hiddenScale, MenuTweenState.Hidden, false, tween => { ((WorldRandomEventRewardClaimUI) tween.context).HideCompleted(); });
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		PopupAnimation(visibleScale, MenuTweenState.Visible, false, tween => { ((WorldRandomEventRewardClaimUI) tween.context).ShowCompleted(); });
	}
	
	/// <summary>
	/// The forced branch stops any running tween and sets the scale and state at once; otherwise
	/// the state stays Tweening until the completion handler sets the final state.
	/// </summary>
	private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (popupTween != null)
			{
				popupTween.stop(true, false);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			// The context is set to this so the completion lambdas can cast tween.context back to
			// the popup and call its private handlers.
			popupTween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			popupTween.start();
		}
	}
	
	public void AnimateAdPrize()
	{
		// Hides the ad button so it can't be pressed again, and stops any running flight so the
		// new one starts from rest.
		adButton.gameObject.SetActive(false);
		adPrizeIcon.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
		StopAdPrizeAnimation();
		adPrizeCoroutine = StartCoroutine(MoveAdPrizeIconCurved());
	}

	public void StopAdPrizeAnimation()
	{
		if (adPrizeCoroutine != null)
		{
			StopCoroutine(adPrizeCoroutine);
			adPrizeCoroutine = null;
		}
		if (cloverPump != null && cloverPump.isRunning())
		{
			cloverPump.stop(true, false);
		}
		cloverPump = null;
		// The icon is reset and hidden only when a flight was cut off midway; a finished flight
		// has already hidden it.
		if (adPrizeAnimationRunning)
		{
			adPrizeIcon.gameObject.SetActive(false);
			adPrizeIcon.rectTransform.anchoredPosition = adPrizeIconStartPos;
			adPrizeIcon.rectTransform.localScale = Vector3.one;
			adPrizeIcon.rectTransform.localEulerAngles = Vector3.zero;
		}
		adPrizeAnimationRunning = false;
	}

	private IEnumerator MoveAdPrizeIconCurved()
	{
		adPrizeAnimationRunning = true;
		// The icon stays hidden for 0.1 s before the flight begins.
		yield return new WaitForSeconds(.1f);
		adPrizeIcon.gameObject.SetActive(true);
		adPrizeIcon.rectTransform.anchoredPosition = adPrizeIconStartPos;
		Vector3 startPos = adPrizeIcon.rectTransform.position;
		Vector3 endPos = rewardImage.rectTransform.position;
		// Counts down from 1 s. At timer 0.75, distance is 0.25, the bend is about 0.707 of its
		// peak, rotation is 90 degrees and scale is 0.75 + 0.375 = 1.125.
		float timer = adPrizeAnimDuration;
		do
		{
			float distance = 1f - timer / adPrizeAnimDuration;
			Vector3 currentPos = Vector3.Lerp(startPos, endPos, distance);
			currentPos.x += adPrizeAnimBend.x * Mathf.Sin(Mathf.Clamp01(distance) * Mathf.PI);
			currentPos.y += adPrizeAnimBend.y * Mathf.Sin(Mathf.Clamp01(distance) * Mathf.PI);
			currentPos.z += adPrizeAnimBend.z * Mathf.Sin(Mathf.Clamp01(distance) * Mathf.PI);
			adPrizeIcon.rectTransform.localEulerAngles = new Vector3(0f, 0f, distance * 360f);
			adPrizeIcon.rectTransform.position = currentPos;
			adPrizeIcon.rectTransform.localScale = Vector3.one * (1f - distance) * 1f + Vector3.one * 1.5f * distance;
			// Yielding before the decrement draws the first frame at distance 0.
			yield return null;
			timer -= Time.deltaTime;
		} while (timer > 0f);
		adPrizeIcon.gameObject.SetActive(false);
		adPrizeIcon.rectTransform.anchoredPosition = adPrizeIconStartPos;
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.StarHit);
		// After landing, the icon is hidden, a sound plays and the reward container pulses between
		// its scale and 1.2 in a ping-pong loop.
		cloverPump = rewardContainer.ZKlocalScaleTo(Vector3.one * cloverPumpScaleAfterAnim, 0.3f);
		cloverPump.setLoops(LoopType.PingPong).setEaseType(EaseType.CircOut).start();
		adPrizeAnimationRunning = false;
		// The label switches to the plain number; an amount of 3 from SetupValues shows "4",
		// replacing any formatted rewardAmountText.
		rewardAmount++;
		rewardAmountLabel.text = rewardAmount.ToString();
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// Deactivating the object ends the hide, so Update stops running until the menu is shown
		// again.
		gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// Must run before the menu is shown, because DoVisualRefresh reads only these static fields.
	/// The header frames are loaded here from the event type and popup type.
	/// </summary>
	public static void SetupValues(ClaimPopupType type = ClaimPopupType.Claim, WorldRandomEventType eventType = WorldRandomEventType.Unknown, PlayerData.InventoryKey rewardItem = default, string resultText = "", string rewardText = null, string rewardAmountText = null, string additionalInfoText = null, int rewardAmount = 0, Action actionButtonAction = null, string actionButtonText = "", DeltaDNAHelper.EventPrizeDelegate adWatchedAction = null, int blackVeilLayer = 0)
	{
		headerSprites = WorldRandomEventSpriteLoader.LoadEventRewardHeaderSprites(eventType, type);
		popupType = type;
		WorldRandomEventRewardClaimUI.eventType = eventType;
		rewardItemType = rewardItem;
		WorldRandomEventRewardClaimUI.resultText = resultText;
		WorldRandomEventRewardClaimUI.rewardText = rewardText;
		WorldRandomEventRewardClaimUI.rewardAmountText = rewardAmountText;
		WorldRandomEventRewardClaimUI.additionalInfoText = additionalInfoText;
		WorldRandomEventRewardClaimUI.rewardAmount = rewardAmount;
		// The ad callback is kept only for Claim popups, the one type that can show the ad button.
		if (type == ClaimPopupType.Claim)
		{
			adWatchedCallback = adWatchedAction;
		}
		else
		{
			adWatchedCallback = null;
		}

		WorldRandomEventRewardClaimUI.actionButtonAction = actionButtonAction;
		WorldRandomEventRewardClaimUI.actionButtonText = actionButtonText;
		frameDuration = ConfigData.GetEventUIAnimationFrameDuration(eventType);
	}

	private void ClosePopup()
	{
		// Reports the current world as the location, replacing the shop location sent when the
		// popup refreshed.
		OutgoingMessages.SendLocationStatusUpdate(ControllerHelper.worldController.world.worldName);
		ClearInfo();
		if (ControllerHelper.rootUI != null)
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(WorldRandomEventRewardClaimUI));
		}
	}

	private void ClearInfo()
	{
		// The reward item is reset to the none key rather than null.
		rewardItemType = PlayerData.InventoryKey.GetNoneBlockKey();
		eventType = WorldRandomEventType.Unknown;
		resultText = null;
		rewardText = null;
		rewardAmountText = null;
		additionalInfoText = null;
		frameDuration = ConfigData.GetEventUIAnimationFrameDuration(WorldRandomEventType.Unknown);
		rewardAmount = 0;
		adWatchedCallback = null;
		actionButtonAction = null;
		actionButtonText = null;
	}

	public static void DefaultAdWatchedCallback()
	{
		if (instance != null)
		{
			instance.AnimateAdPrize();
		}
	}

	public override void HardwareBackButtonPressed()
	{
		// The back button acts exactly as the action button, running its action and closing.
		ActionButtonPressed();
	}
	
	public void ActionButtonPressed()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();

		if (actionButtonAction != null)
		{
			// Runs before ClosePopup, while the static content still holds this popup's values.
			actionButtonAction();
		}
		
		ClosePopup();
	}

	public void AdButtonPressed()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		
		ControllerHelper.audioManager.PlayButtonClick();
		
		if (rewardItemType != null)
		{
			// Capacity is checked again at press time, because the count may have changed since
			// SetupByType.
			var itemCount = StaticPlayer.playerData.GetCount(rewardItemType);
			// A full slot or a null DeltaDNAHelper.Instance both lead to the inventory-full popup.
			if (itemCount < ConfigData.GetMaxItemsPerSlot(rewardItemType) && DeltaDNAHelper.Instance != null)
			{
				// Sets the shop location while the rewarded ad is shown.
				OutgoingMessages.SendLocationStatusUpdate(NetStrings.LocationShop);
				UnityAdsManager.Instance.ShowRewardedAd(UnityAdsManager.AdType.EVENT_EXTRA_ITEM);
			}
			else
			{
				BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"),
					TextManager.GetText("Can't watch ad for more items because there is no room for the reward item!"), "Ok", "Cancel", null, null, 0, 0);
				ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
			}
		}
	}
}
