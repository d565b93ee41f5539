/*
 * Shows a modal prompt to buy more inventory slots, with a black veil behind it and a ZestKit
 * scale tween for showing and hiding. Pressing buy sends the purchase request and subscribes to
 * the shop logic's success and not-enough-gems events. Whichever result arrives unsubscribes both
 * events and closes the popup. Closing goes through RootUI when present, else through HideMenu.
 * Show and hide finish through tween completion handlers that find the menu via the tween context
 * and set tweenState.
 */
using System;
using System.Collections;
using Kernys.Bson;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupBuyMoreInventory : BaseMenuUI
{
	public Button buyButton;

	public Button closeButton;

	public TextMeshProUGUI buttonText;

	public TextMeshProUGUI titleText;

	public TextMeshProUGUI upperSubtitleText;

	public TextMeshProUGUI lowerSubtitleText;

	/// <summary>
	/// Static and shared by all instances; SetBlackVeilLayer changes it, and the default is layer
	/// 1.
	/// </summary>
	private static int blackVeilLayer = 1;

	private Vector3 visibleScale;

	private ITween<Vector3> tween;

	/// <summary>
	/// Only stored and returned; nothing in this class reads it for the purchase.
	/// </summary>
	private static ShopNode targetShopNode;

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	/// <summary>
	/// Removing the listeners first keeps each handler registered once across repeated setup calls.
	/// </summary>
	private void SetupButtons()
	{
		if (buyButton != null)
		{
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(GetMoreInventoryClicked);
		}
		if (closeButton != null)
		{
			closeButton.onClick.RemoveAllListeners();
			closeButton.onClick.AddListener(CloseButtonClicked);
		}
	}

	public override void DoVisualRefresh()
	{
		base.DoVisualRefresh();
	}

	public override int GetBlackVeilLayer()
	{
		return blackVeilLayer;
	}

	public override void HardwareBackButtonPressed()
	{
		CloseButtonClicked();
	}

	/// <summary>
	/// Starts inactive at zero scale, the same scale DoHideAnimation tweens to.
	/// </summary>
	public void SetupForMainMenu()
	{
		visibleScale = Vector3.one;
		base.gameObject.SetActive(value: false);
		base.transform.localScale = Vector3.zero;
		SetupButtons();
	}

	/// <summary>
	/// Visible scale follows the global UI scale here, instead of the scale of one used by
	/// SetupForMainMenu.
	/// </summary>
	protected override void SetupMenu(int width, int height)
	{
		SetupButtons();
		visibleScale = Vector3.one * globalScaleFactor;
	}

	/// <summary>
	/// The object is activated so the shrink tween plays visibly; HideCompleted deactivates it
	/// afterwards.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		base.gameObject.SetActive(value: true);
		if (doInstant)
		{
			base.transform.localScale = Vector3.zero;
			tweenState = MenuTweenState.Hidden;
		}
		if (!doInstant)
		{
			Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween)
			{
				PopupBuyMoreInventory thisMenu = (PopupBuyMoreInventory)tween.context;
				thisMenu.HideCompleted();
			};
			PopupAnimation(Vector3.zero, MenuTweenState.Hidden, forced: false, doAfterTween);
		}
		yield break;
	}

	/// <summary>
	/// Ends a tweened hide: it deactivates the popup and hides the black veil through MainMenuLogic
	/// when that exists.
	/// </summary>
	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		MainMenuLogic instance = MainMenuLogic.GetInstance();
		base.gameObject.SetActive(value: false);
		if (instance != null)
		{
			instance.HideBlackVeil(false);
		}
	}

	/// <summary>
	/// The scale is not reset before activation; on the tweened path, setFrom(Vector3.zero) makes
	/// the popup grow from zero anyway.
	/// </summary>
	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		base.gameObject.SetActive(value: true);
		if (doInstant)
		{
			base.transform.localScale = visibleScale;
			tweenState = MenuTweenState.Visible;
		}
		if (!doInstant)
		{
			Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween)
			{
				PopupBuyMoreInventory thisMenu = (PopupBuyMoreInventory)tween.context;
				thisMenu.ShowCompleted();
			};
			PopupAnimation(visibleScale, MenuTweenState.Visible, forced: false, doAfterTween);
		}
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// Forced sets the scale and state at once and finishes any running tween. The tweened path
	/// leaves tweenState at Tweening until ShowCompleted or HideCompleted runs.
	/// </summary>
	private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (tween != null)
			{
				tween.stop(bringToCompletion: true);
			}
			base.transform.localScale = newLocalScale;
			return;
		}
		tweenState = MenuTweenState.Tweening;
		tween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setRecycleTween(enableRecycling: false)
			.setCompletionHandler(doAfterTween);
		if (newState == MenuTweenState.Visible)
		{
			tween.setFrom(Vector3.zero);
		}
		tween.start();
	}

	public void GetMoreInventoryClicked()
	{
		// Does nothing, not even the click sound, when ShouldWeHandleButtonPress refuses the
		// press.
		if (ShouldWeHandleButtonPress())
		{
			ControllerHelper.audioManager.PlayButtonClick();
			MainMenuShopLogic instance = MainMenuShopLogic.GetInstance();
			if (instance != null)
			{
				// The request goes out first. The network client's buy-inventory action is then
				// pointed at the shop logic's handler, so the server response is routed there.
				OutgoingMessages.SendBuyInventorySlots();
				ControllerHelper.networkClient.actionBuyInventorySpace = instance.HandleInventorySpaceBuy;
				// Each click adds one subscription to each event; ClearAllCallBacks removes one of
				// each when a result arrives.
				instance.OnInventoryPurchaseSuccess += HandlePurchaseSuccess;
				instance.OnInventoryPurchaseNotEnoughGems += HandleNotEnoughGems;
			}
		}
	}

	/// <summary>
	/// Both handlers call this, so the popup stops listening once either outcome arrives; it does
	/// nothing if the shop logic is gone.
	/// </summary>
	private void ClearAllCallBacks()
	{
		MainMenuShopLogic instance = MainMenuShopLogic.GetInstance();
		if (instance != null)
		{
			instance.OnInventoryPurchaseSuccess -= HandlePurchaseSuccess;
			instance.OnInventoryPurchaseNotEnoughGems -= HandleNotEnoughGems;
		}
	}

	/// <summary>
	/// Only closes the popup; this class shows nothing further when gems are lacking.
	/// </summary>
	private void HandleNotEnoughGems(MainMenuShopLogic logic)
	{
		ClearAllCallBacks();
		if (ControllerHelper.rootUI != null)
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreInventory));
		}
		else
		{
			HideMenu();
		}
	}

	private void HandlePurchaseSuccess(MainMenuShopLogic logic)
	{
		ClearAllCallBacks();
		if (ControllerHelper.rootUI != null)
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreInventory));
		}
		else
		{
			HideMenu();
		}
		// After a successful purchase, the shared account label, if present, gets SetInfo(0).
		if (AccountInfoLabel.Instance != null)
		{
			AccountInfoLabel.Instance.SetInfo(0);
		}
	}

	/// <summary>
	/// Clears the shop's last position before closing.
	/// </summary>
	public void CloseButtonClicked()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		if (MainMenuShopLogic.GetInstance() != null)
		{
			MainMenuShopLogic.GetInstance().ClearLastShopPosition();
		}
		if (ControllerHelper.rootUI != null)
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreInventory));
		}
		else
		{
			HideMenu();
		}
	}

	public static void SetBlackVeilLayer(int layer)
	{
		blackVeilLayer = layer;
	}

	public static void SetTargetShopNode(ShopNode node)
	{
		targetShopNode = node;
	}

	/// <summary>
	/// Static, so the node set by SetTargetShopNode stays until it is replaced, across instances
	/// and openings.
	/// </summary>
	public static ShopNode GetTargetShopNode()
	{
		return targetShopNode;
	}
}
