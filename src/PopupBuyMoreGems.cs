/*
 * Shows a modal prompt that offers to buy more gems, with a black veil behind it and a scale tween
 * for showing and hiding. Callers fill its static title, subtitle, price, optional buy action and
 * target shop node before it opens, and DoVisualRefresh copies the text into the labels. Show and
 * hide each start a ZestKit local-scale tween. The tween's completion handler finds this menu
 * again through the tween context and sets tweenState. Both buttons close through RootUI when it
 * exists and fall back to HideMenu otherwise.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupBuyMoreGems : BaseMenuUI
{
	public Button buyButton;

	public Button closeButton;

	public TextMeshProUGUI buttonText;

	public TextMeshProUGUI titleText;

	public TextMeshProUGUI upperSubtitleText;

	/// <summary>
	/// Static, so SetBlackVeilLayer changes the layer for every instance; the default is layer 1.
	/// </summary>
	private static int blackVeilLayer = 1;

	private Vector3 visibleScale;

	private ITween<Vector3> tween;

	/// <summary>
	/// Title, subtitle and price are static and shared by every instance; SetupInformation writes
	/// them and DoVisualRefresh reads them.
	/// </summary>
	private static string title;

	private static string uppertSubtitle;

	private static string price;

	/// <summary>
	/// When null, the buy button opens the in-app purchase shop instead. SetupInformation
	/// overwrites this on each call, so leaving out the argument resets it to null.
	/// </summary>
	private static Action customBuyButtonAction;

	private static ShopNode targetShopNode;

	public static void SetTargetShopNode(ShopNode node)
	{
		targetShopNode = node;
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	public override int GetBlackVeilLayer()
	{
		return blackVeilLayer;
	}

	/// <summary>
	/// Stores into static fields only; the labels change on the next DoVisualRefresh, so call this
	/// before the popup is shown.
	/// </summary>
	public static void SetupInformation(string _title, string _upperSubtitle, string _lowerSubtitle, string _priceLabel, Action _customBuyButtonAction = null)
	{
		title = _title;
		uppertSubtitle = _upperSubtitle;
		price = _priceLabel;
		customBuyButtonAction = _customBuyButtonAction;
	}

	/// <summary>
	/// Clearing the listeners first keeps each handler registered once, even though both
	/// SetupForMainMenu and SetupMenu call this.
	/// </summary>
	private void SetupButtons()
	{
		if (buyButton != null)
		{
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(GetMoreMoneyClicked);
		}
		if (closeButton != null)
		{
			closeButton.onClick.RemoveAllListeners();
			closeButton.onClick.AddListener(CloseButtonClicked);
		}
	}

	public override void DoVisualRefresh()
	{
		titleText.text = title;
		upperSubtitleText.text = uppertSubtitle;
		buttonText.text = price;
		base.DoVisualRefresh();
	}

	public override void HardwareBackButtonPressed()
	{
		CloseButtonClicked();
	}

	public void SetupForMainMenu()
	{
		visibleScale = Vector3.one;
		base.gameObject.SetActive(value: false);
		base.transform.localScale = globalHiddenScaleVector3;
		SetupButtons();
	}

	/// <summary>
	/// Here the visible scale follows the global UI scale, while SetupForMainMenu uses a scale of
	/// one.
	/// </summary>
	protected override void SetupMenu(int width, int height)
	{
		visibleScale = Vector3.one * globalScaleFactor;
		SetupButtons();
	}

	/// <summary>
	/// The object is activated so the shrink tween plays on a visible popup; HideCompleted
	/// deactivates it at the end of the tween.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		base.gameObject.SetActive(value: true);
		if (doInstant)
		{
			base.transform.localScale = globalHiddenScaleVector3;
			tweenState = MenuTweenState.Hidden;
		}
		if (!doInstant)
		{
			// The handler reaches the menu through tween.context, which PopupAnimation sets with
			// setContext(this).
			Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween)
			{
				PopupBuyMoreGems thisMenu = (PopupBuyMoreGems)tween.context;
				thisMenu.HideCompleted();
			};
			PopupAnimation(globalHiddenScaleVector3, MenuTweenState.Hidden, forced: false, doAfterTween);
		}
		yield break;
	}

	/// <summary>
	/// Ends a tweened hide: it deactivates the popup and asks MainMenuLogic, if present, to hide
	/// the black veil.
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

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		// Shrinks the popup before it is activated, so it doesn't appear at its old size for a
		// frame.
		base.transform.localScale = globalHiddenScaleVector3;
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
				PopupBuyMoreGems thisMenu = (PopupBuyMoreGems)tween.context;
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
	/// Forced jumps straight to the target scale and finishes any running tween. Otherwise
	/// tweenState stays Tweening until the completion handler runs.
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
		// Recycling is off, so the stored tween stays this popup's own object and a later forced
		// call can still stop it.
		tween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setRecycleTween(enableRecycling: false)
			.setCompletionHandler(doAfterTween);
		if (newState == MenuTweenState.Visible)
		{
			// A show always grows from zero, whatever the current scale is.
			tween.setFrom(Vector3.zero);
		}
		tween.start();
	}

	public void GetMoreMoneyClicked()
	{
		// A custom action replaces the whole default path, so the popup does not close itself
		// here.
		if (customBuyButtonAction == null)
		{
			MainMenuShopLogic instance = MainMenuShopLogic.GetInstance();
			MainMenuLogic instance2 = MainMenuLogic.GetInstance();
			if (instance2 != null)
			{
				instance2.RemoveAllPopups();
			}
			if (instance != null)
			{
				// With no target node, the category id is 0.
				instance.LoadInAppPurchaseCategory(targetShopNode?.GetId() ?? 0);
			}
			if (ControllerHelper.rootUI != null)
			{
				ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));
				// Closes an item pack window that is left on top once this popup is gone.
				if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(OpenItemPackUI))
				{
					ControllerHelper.rootUI.OnOrOffMenu(typeof(OpenItemPackUI));
				}
			}
			else
			{
				// Without RootUI, it goes through MainMenuLogic to hide the item pack window, then
				// hides this popup directly.
				instance2.HideOpenItemPackWindow();
				HideMenu();
			}
		}
		else
		{
			customBuyButtonAction();
		}
	}

	public static void SetBlackVeilLayer(int layer)
	{
		blackVeilLayer = layer;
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
			ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));
		}
		else
		{
			HideMenu();
		}
	}
}
