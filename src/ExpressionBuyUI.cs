/*
 * Drives a modal screen for buying one facial expression, picked through the static
 * wantedExpression, which must be set before the menu refreshes. DoVisualRefresh fills the price
 * and level labels from config and renders a character preview, and the menu scales in and out
 * with a 0.25 second tween. Buying goes through a confirmation popup, then sends a buy request and
 * waits for a network callback. The reply either records the spend and returns to the selection
 * menu, or offers the gem shop. Cancel and the hardware back button both return to
 * SelectExpressionUI.
 */
using System;
using System.Collections;
using Kernys.Bson;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExpressionBuyUI : BaseMenuUI
{
	/// <summary>
	/// Static so a caller can pick the expression before this menu is shown; every refresh,
	/// purchase request and local gem update reads it.
	/// </summary>
	public static AnimationNames wantedExpression;

	public Button buyButton;

	public Button cancelButton;

	public Image characterSlotImage;

	public TextMeshProUGUI expressionPriceLabel;

	public TextMeshProUGUI experienceLevelLabel;

	/// <summary>
	/// Last scale tween started, kept so that a forced change can stop it.
	/// </summary>
	private ITween<Vector3> tween;

	private Vector3 hiddenScale = Vector3.zero;

	private Vector3 visibleScale = Vector3.one;

	/// <summary>
	/// Off-screen character renderer that feeds characterSlotImage; its root object is destroyed
	/// once hiding finishes.
	/// </summary>
	private PlayerRenderingForUI playerRendererForUI;

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		if (doInstant)
		{
			base.transform.localScale = hiddenScale;
			HideCompleted();
		}
		else
		{
			// The handler gets the instance back through the tween context set in DoAnimation
			// rather than capturing this.
			Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween)
			{
				ExpressionBuyUI expressionBuyUI = (ExpressionBuyUI)tween.context;
				expressionBuyUI.HideCompleted();
			};
			DoAnimation(hiddenScale, MenuTweenState.Visible, false, doAfterTween);
		}
	}

	/// <summary>
	/// Runs only after the hide tween completes, so the preview object stays alive through the
	/// shrinking animation.
	/// </summary>
	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		if (this.playerRendererForUI != null)
		{
			UnityEngine.Object.Destroy(this.playerRendererForUI.transform.root.gameObject);
		}
		base.gameObject.SetActive(false);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		if (doInstant)
		{
			base.transform.localScale = visibleScale;
		}
		else
		{
			Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween)
			{
				ExpressionBuyUI expressBuyUI = (ExpressionBuyUI)tween.context;
				expressBuyUI.ShowCompleted();
			};
			DoAnimation(visibleScale, MenuTweenState.Visible, false, doAfterTween);
		}
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// With forced true, the state and scale change at once and any running tween is stopped;
	/// otherwise the state stays Tweening until doAfterTween sets the final state.
	/// </summary>
	private void DoAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (tween != null)
			{
				tween.stop(true);
			}
			base.transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			tween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			tween.start();
		}
	}

	protected override void SetupMenu(int width, int height)
	{
		// Visible size follows the shared menu scale factor, e.g. a factor of 0.8 gives a visible
		// scale of (0.8, 0.8, 0.8).
		visibleScale = Vector3.one * globalScaleFactorForMenus;
		buyButton.onClick.AddListener(BuyExpressionButtonPressed);
		cancelButton.onClick.AddListener(HandleCancel);
		base.transform.localScale = hiddenScale;
		if (ControllerHelper.worldController != null)
		{
			// Places the preview far from the scene at (-1000, -1000) and shows it through the UI
			// image.
			playerRendererForUI = ControllerHelper.worldController.CreatePlayerRenderingForUI(new Vector3(-1000f, -1000f));
			playerRendererForUI.image = characterSlotImage;
		}
		base.transform.localScale = Vector3.zero;
	}

	private void BuyExpressionButtonPressed()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		// Only the popup's confirm button goes on to HandleBuyExpression; this step sends nothing
		// to the server.
		BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, TextManager.GetText("Confirm Purchase"), TextManager.GetText("Are you sure you want to buy this expression?"), TextManager.GetText("Buy"), TextManager.GetText("Cancel"), HandleBuyExpression);
		ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
	}

	private void HandleBuyExpression()
	{
		if (ShouldWeHandleButtonPress())
		{
			ControllerHelper.audioManager.PlayButtonClick();
			LoadingScreenController.ShowLoading();
			// Registered before sending so the reply always finds a handler;
			// HandleExpressionBought clears it after one reply.
			ControllerHelper.networkClient.OnExpressionBuy = HandleExpressionBought;
			OutgoingMessages.BuyExpression(wantedExpression);
		}
	}

	private void HandleExpressionBought(BSONObject currentMessage)
	{
		StartCoroutine(ExpressionBoughtCoroutine(currentMessage));
		ControllerHelper.networkClient.OnExpressionBuy = null;
	}

	private IEnumerator ExpressionBoughtCoroutine(BSONObject currentMessage)
	{
		// Waits until the confirmation popup is neither topmost nor mid-tween, so a following
		// popup or menu swap does not overlap its closing.
		while (ControllerHelper.rootUI != null && (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(BluePopupUI) || (ControllerHelper.rootUI.GetUIElementOfType<BluePopupUI>() != null && ControllerHelper.rootUI.GetUIElementOfType<BluePopupUI>().GetTweenState() != 0)))
		{
			yield return null;
		}
		LoadingScreenController.HideLoading();
		// Gems are deducted locally only after the server reports success; a reply with neither
		// success nor the insufficient-gems reason only hides the loading screen.
		if (currentMessage.ContainsKey(NetStrings.PaymentSuccessfull))
		{
			StaticPlayer.playerData.TryToUseGemsForExpression(wantedExpression);
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseSuccess);
			ControllerHelper.rootUI.SwapToMenu(typeof(ExpressionBuyUI), typeof(SelectExpressionUI));
		}
		else if (currentMessage.ContainsKey(NetStrings.ErrorReason) && (UseResult)(byte)currentMessage[NetStrings.ErrorReason].int32Value == UseResult.NotSuffiecientGems)
		{
			// Reached when the error reason, read as a byte, maps to UseResult.NotSuffiecientGems.
			ShowNeedMoreGems();
		}
	}

	private void ShowNeedMoreGems()
	{
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
		BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, "Not enough gems!", "Enter Shop to buy more gems.", "Enter Shop", "Cancel", delegate
		{
			ControllerHelper.audioManager.PlayButtonClick();
			ControllerHelper.rootUI.SwapToMenu(typeof(ExpressionBuyUI), typeof(MainMenuShop));
			// The shop is looked up in the menu cache after the swap, and when it is found it
			// loads category 1.
			MainMenuShop mainMenuShop = (MainMenuShop)ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop));
			if ((bool)mainMenuShop)
			{
				MainMenuShopLogic shopLogic = mainMenuShop.GetComponent<MainMenuShopLogic>();
				shopLogic.LoadCategory(1);
			}
		});
		BluePopupUI bluePopup = ControllerHelper.rootUI.GetUIElementOfType<BluePopupUI>();
		// A popup still mid-tween is hidden at once before it is shown again with the new text.
		if (bluePopup != null && bluePopup.GetTweenState() == MenuTweenState.Tweening)
		{
			bluePopup.ForceHideMenu();
		}
		ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
	}

	private void HandleCancel()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		ControllerHelper.rootUI.SwapToMenu(typeof(ExpressionBuyUI), typeof(SelectExpressionUI));
	}

	public override void DoVisualRefresh()
	{
		base.gameObject.SetActive(true);
		// If the expression is missing from config, the labels and preview are left unchanged.
		var facialExpressionList = ConfigData.GetFacialExpressionList();
		if (facialExpressionList.ContainsKey(wantedExpression))
		{
			expressionPriceLabel.text = facialExpressionList[wantedExpression].unlockPrize.ToString();
			experienceLevelLabel.text = facialExpressionList[wantedExpression].experienceNeeded.ToString();
			if (ControllerHelper.worldController != null)
			{
				if (this.playerRendererForUI != null)
				{
					UnityEngine.Object.Destroy(this.playerRendererForUI.transform.root.gameObject);
				}
				playerRendererForUI = ControllerHelper.worldController.CreatePlayerRenderingForUI(new Vector3(-1000f, -1000f));
				playerRendererForUI.image = characterSlotImage;
				playerRendererForUI.ActivateExpressionPreview(wantedExpression);
			}
		}
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	/// <summary>
	/// Back acts exactly like the cancel button.
	/// </summary>
	public override void HardwareBackButtonPressed()
	{
		HandleCancel();
	}
}
