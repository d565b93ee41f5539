/*
 * Runs a shop panel that scales in and out, either inside the main menu or as an overlay in the
 * game world, and hands item loading and clearing to MainMenuShopLogic. Awake caches the title
 * parts and the logic component, and SetupMenu sizes the panels from the root canvas. Showing and
 * hiding both go through MainMenuShopUIAnimation, which either sets the scale at once or runs a
 * short scale tween. Its completion steps, HideCompleted and ShowCompleted, clear or load shop
 * items and clear the main menu's animating flag. The inherited tweenState field records whether
 * the shop is Hidden, Tweening or Visible.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;

public class MainMenuShop : BaseMenuUI
{
	public Button closeButton;
	public Button backButton;
	public GameObject accountInfo;

	private GameObject contents;
	private MainMenuLogic ourMainMenuLogic;
	private MainMenuShopLogic ourMainMenuShopLogic;
	private ITween<Vector3> mainMenuShopUITween;
	public GameObject title;
	private RectTransform rectTitle;
	private TextMeshProUGUI labelTitle;

	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	/// <summary>
	/// Target scale for showing: it stays one inside the main menu and is replaced by the scaled
	/// value in SetupMenu elsewhere.
	/// </summary>
	private Vector3 showScale = Vector3.one;

	// The shop's tween states under the names other screens use
	public static class TweenState
	{
		public const MenuTweenState kTweenShowCompleted = MenuTweenState.Visible;
	}

	private void Awake()
	{
		if(title != null)
		{
			rectTitle = title.GetComponent<RectTransform>();
			labelTitle = title.transform.Find("Label").GetComponent<TextMeshProUGUI>();
			ourMainMenuShopLogic = GetComponent<MainMenuShopLogic>();
			// Awake skips all of this when title is unassigned, so ourMainMenuShopLogic then stays
			// null unless SetOurMainMenuShopLogic supplies it.
			if(ourMainMenuShopLogic != null && ourMainMenuShopLogic.IsInMainMenu())
			{
				closeButton.gameObject.SetActive(false);
				backButton.gameObject.SetActive(true);
			}
			else
			{
				closeButton.gameObject.SetActive(true);
				backButton.gameObject.SetActive(true);
			}
			ShowAccountInfoBar();
		}
	}

	public void LoadShop()
	{
		if(ourMainMenuShopLogic != null)
		{
			ourMainMenuShopLogic.LoadCategory();
		}
	}

	protected override void FindOwnComponents()
	{
		contents = transform.Find("Contents").gameObject;
	}

	protected override void SetupMenu(int width, int height)
	{
		RectTransform rtAllMenuShopUI = GetComponent<RectTransform>();

		if(ourMainMenuShopLogic != null && !ourMainMenuShopLogic.IsInMainMenu())
		{
			// Make sure that the MainMenu object scales properly
			Vector3 scale = transform.localScale;
			// Example: a local scale of 1 with a factor of 0.8 gives 0.8, which also becomes
			// showScale.
			scale *= globalScaleFactorForMenus;
			transform.localScale = scale;
			showScale = scale;
			
			RectTransform rtContent = contents.GetComponent<RectTransform>();
			RectTransform rtForeGround = contents.transform.GetChild(0).GetComponent<RectTransform>();
			RectTransform rootRectTransform = transform.root.GetComponent<RectTransform>();
			Vector2 rootSize = rootRectTransform.sizeDelta;
			rootSize.x = rootRectTransform.sizeDelta.x;
			rootSize.y = rootRectTransform.sizeDelta.y;
			// Dividing by the scale lets the panel fill the root once scaled: a 1920x1080 root at
			// 0.8 gives 2400x1350, and 2400x1350 times 0.8 is 1920x1080 again.
			rtAllMenuShopUI.sizeDelta = new Vector2(rootSize.x/showScale.x, rootSize.y/showScale.y);
			rtContent.sizeDelta = new Vector2(rootSize.x/showScale.x, rootSize.y/showScale.y);
			rtForeGround.sizeDelta = new Vector2(rootSize.x/showScale.x, rootSize.y/showScale.y);
			
			// Outside the main menu the shop starts hidden, while inside it, it counts as already
			// visible.
			tweenState = MenuTweenState.Hidden;
			
			rtContent.localPosition = Vector2.zero;
			rtForeGround.localPosition = new Vector3(0f, -10f, 0f);

			RectTransform rtCloseButton = closeButton.GetComponent<RectTransform>();
			// Places the close button one button height above the bottom edge: with a content
			// height of 1350 and a button height of 100, y = -(675 - 100) = -575.
			rtCloseButton.localPosition = new Vector3(0f, -(rtContent.sizeDelta.y/2-rtCloseButton.rect.height), 0f);

			RectTransform rtShopGrid = ourMainMenuShopLogic.transformShopGrid.GetComponent<RectTransform>();
			Vector3 position = rtShopGrid.localPosition;
			position.y += 80f;
			rtShopGrid.localPosition = position;
		}
		else
		{
			tweenState = MenuTweenState.Visible;
		}
	}
	
	public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
	{
		ourMainMenuLogic = newMainMenuLogic;
	}
	
	public void SetOurMainMenuShopLogic(MainMenuShopLogic newMainMenuShopLogic)
	{
		ourMainMenuShopLogic = newMainMenuShopLogic;
	}

	public override void DoVisualRefresh()
	{
		// When networking is off or the player is in menus, the panel collapses to the hidden
		// scale and its sizes are reset to the unscaled root size; contents are reactivated in
		// every case.
		if(!ControllerHelper.networkClient.enabled || ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InMenus)
		{
			transform.localScale = hiddenScale;
			title.SetActive(false);
			RectTransform rtAllMenuShopUI = GetComponent<RectTransform>();
			RectTransform rtContent = contents.GetComponent<RectTransform>();
			RectTransform rtForeGround = contents.transform.GetChild(0).GetComponent<RectTransform>();
			RectTransform rootRectTransform = transform.root.GetComponent<RectTransform>();
			Vector2 rootSize = rootRectTransform.sizeDelta;
			rootSize.x = rootRectTransform.sizeDelta.x;
			rootSize.y = rootRectTransform.sizeDelta.y;
			rtAllMenuShopUI.sizeDelta = new Vector2(rootSize.x, rootSize.y);
			rtContent.sizeDelta = new Vector2(rootSize.x, rootSize.y);
			rtForeGround.sizeDelta = new Vector2(rootSize.x, rootSize.y);
		}
		contents.SetActive(true);
	}

	private void OnDisable()
	{
		// Children are detached in reverse order so the indices stay valid while childCount
		// shrinks.
		for (int i = ourMainMenuShopLogic.transformShopGrid.childCount - 1; i >= 0; i--)
		{
			ourMainMenuShopLogic.transformShopGrid.GetChild(i).SetParent(null);
		}
	}

	private void OnApplicationQuit()
	{
		if(gameObject != null)
		{
			gameObject.SetActive(false);
		}
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			// An instant hide sets the scale and runs HideCompleted in the same call.
			MainMenuShopUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
		}

		if (!doInstant)
		{
			// The handler reaches the shop through the tween's context, which
			// MainMenuShopUIAnimation sets to this object.
			Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween) {
				MainMenuShop otherScript = (MainMenuShop)tween.context;
				otherScript.HideCompleted();
			};
			MainMenuShopUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
		}

		// The account label is hidden in both the instant and the animated path.
		AccountInfoLabel.Instance.DoHideAnimation(0);

		yield return null;
	}

	public override void ShowMenu(bool doInstant = false)
	{
		base.ShowMenu(doInstant);

		OutgoingMessages.SendLocationStatusUpdate(NetStrings.LocationShop);
		AccountInfoLabel.Instance.DoShowAnimation();
	}

	private IEnumerator WaitForOneFrame()
	{
		// Waits until the end of the frame, then polls once per frame until the AccountInfoLabel
		// instance exists.
		yield return new WaitForEndOfFrame();
		while(AccountInfoLabel.Instance == null)
		{
			yield return null;
		}
	}

	public override void HideMenu(bool doInstant = false)
	{
		// Both item pack windows are closed instantly before the shop itself hides.
		ourMainMenuShopLogic.itemPackContentWindow.HideMenu(true);
		ourMainMenuShopLogic.itempackBuyWindow.HideMenu(true);
		base.HideMenu(doInstant);

		// The reported location goes back to the menu inside the main menu, and to the current
		// world's name elsewhere.
		if(ourMainMenuShopLogic != null && ourMainMenuShopLogic.IsInMainMenu())
		{
			OutgoingMessages.SendLocationStatusUpdate(NetStrings.LocationMenu);
			if(ourMainMenuLogic != null)
			{
				ourMainMenuLogic.SetMenuAnimating(false);	
			}
		}
		else
		{
			OutgoingMessages.SendLocationStatusUpdate(ControllerHelper.worldController.world.worldName);
		}
	}

	public void ShowBackButton(bool b)
	{
		backButton.gameObject.SetActive(b);
		Vector3 position = backButton.transform.localPosition;
		// Aligns the back button's y with the title rect's y, keeping its x.
		position.y = rectTitle.rect.y;
		Vector3 backArrowPosition = backButton.GetComponent<RectTransform>().localPosition;
		backArrowPosition = position;
		backButton.GetComponent<RectTransform>().localPosition = backArrowPosition;

	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		MainMenuShopUIAnimation(showScale, MenuTweenState.Visible, true, null);
		yield return null;
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	/// <summary>
	/// When forced is true, it sets the state and scale directly and calls the matching completion
	/// step. Otherwise it animates the scale and leaves completion to doAfterTween. Show always
	/// passes forced, so only a non-instant hide animates.
	/// </summary>
	private void MainMenuShopUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if(forced)
		{
			tweenState = newState;
			if(mainMenuShopUITween != null)
			{
				mainMenuShopUITween.stop(true);
			}
			transform.localScale = newLocalScale;
			if(tweenState == MenuTweenState.Hidden)
			{
				HideCompleted();
			}
			else if(tweenState == MenuTweenState.Visible)
			{
				ShowCompleted();
			}
		}
		else
		{
			// A running tween is stopped first so that two tweens do not drive the scale at once.
			if (mainMenuShopUITween != null)
			{
				mainMenuShopUITween.stop(true);
			}

			// The state stays Tweening until the completion handler sets Hidden.
			tweenState = MenuTweenState.Tweening;
			mainMenuShopUITween = transform.ZKlocalScaleTo(newLocalScale, 0.2f)
				.setEaseType(EaseType.Linear)
				.setContext(this)
				.setRecycleTween(false)
				.setCompletionHandler(doAfterTween);

			mainMenuShopUITween.start();
		}
	}

	public void SetTitle(string _text)
	{
		// An empty string hides the title. Other text is applied only if Awake found the label.
		if(_text == string.Empty)
		{
			if(title != null)
			{
				title.SetActive(false);	
			}
		}
		else 
		{
			if(labelTitle != null)
			{
				labelTitle.text = _text;
				title.SetActive(true);	
			}
		}
	}
	
	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// Inside the main menu, items are cleared with false after the animating flag is released;
		// elsewhere they are cleared with true. Both paths then deactivate the contents and the
		// title.
		if(ourMainMenuShopLogic != null && ourMainMenuShopLogic.IsInMainMenu())
		{
			ourMainMenuLogic.SetMenuAnimating(false);
			ourMainMenuShopLogic.ClearShopItems(false);
		}
		else
		{
			// Clear all shop item objects
			ourMainMenuShopLogic.ClearShopItems(true);
		}
		contents.SetActive(false);
		title.SetActive(false);
	}
	
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;

		// Only inside the main menu does it show the loading indicator and release the animating
		// flag. Categories load only once a MainMenuLogic has been assigned.
		if(ourMainMenuShopLogic.IsInMainMenu())
		{
			ourMainMenuLogic.ShowLoading("Loading", false, string.Empty, true);
			ourMainMenuLogic.SetMenuAnimating(false);
		}
		title.SetActive(true);
		ourMainMenuShopLogic.SetSiblingIndex(false);

		if(ourMainMenuLogic != null)
		{
			ourMainMenuShopLogic.LoadCategory();
		}
	}

	public void ShowAccountInfoBar()
	{
	}

	public void HideAccountInfoBar()
	{
	}

	public override void HardwareBackButtonPressed()
	{
		// The hardware back key acts as the back button while that button is active, and as the
		// close button otherwise.
		if(backButton != null && backButton.gameObject.activeSelf)
		{
			BackButtonClick();
		}
		else 
		{
			CloseButtonClick();
		}
	}

	public void BackButtonClick()
	{
		if(!ShouldWeHandleButtonPress())
		{
			return;
		}
		
		ControllerHelper.audioManager.PlayButtonClick();
		if(ourMainMenuShopLogic != null)
		{
			ourMainMenuShopLogic.OpenParentCategory();
		}

	}

	public void CloseButtonClick()
	{
		if(!ShouldWeHandleButtonPress())
		{
			return;
		}
		
		ControllerHelper.audioManager.PlayButtonClick();
		// The close button toggles the shop through the root UI only outside the main menu; inside
		// it, only the click sound plays.
		if(ourMainMenuShopLogic != null && !ourMainMenuShopLogic.IsInMainMenu())
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(MainMenuShop));
		}
	}
}
