/*
 * The main menu's bottom bar (Canvas/ContentArea/BottomBar): one button for each page of the menu,
 * children of this object named ButtonNews, ButtonAccount, ButtonWorlds, ButtonSocial and
 * ButtonShop, each with a Button and an Image. A click asks MainMenuLogic to change to the button's
 * page and highlights the button by its image colour. The shop button on the shop page opens the
 * shop's root category instead. The bar slides in from below the content area and out again with a
 * ZestKit tween timed and eased by MainMenuLogic, and its buttons answer only while it is shown.
 */
using System;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBottomBar : BaseMenuUI
{
	private static readonly string[] buttonNames = { "ButtonNews", "ButtonAccount", "ButtonWorlds", "ButtonSocial", "ButtonShop" };
	private static readonly Type[] buttonMenus = { typeof(MainMenuNews), typeof(MainMenuPersonal), typeof(MainMenuWorlds), typeof(MainMenuSocial), typeof(MainMenuShop) };

	public Color colorSelected = Color.white;
	public Color colorNotSelected = new Color(0.6f, 0.6f, 0.6f, 1f);

	private Button[] buttons;
	private MainMenuLogic ourMainMenuLogic;
	private MainMenuShopLogic ourMainMenuShopLogic;
	private ITween<Vector3> bottomBarTween;
	private int barHeight;

	protected override void FindOwnComponents()
	{
		buttons = new Button[buttonNames.Length];
		for (int i = 0; i < buttonNames.Length; i++)
		{
			buttons[i] = FindComponent<Button>(buttonNames[i]);
		}
	}

	public override void RegisterListeners()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			Type menuType = buttonMenus[i];
			buttons[i].onClick.AddListener(() => ButtonClicked(menuType));
		}
	}

	/// <summary>
	/// Init has parented the bar under the content area: it starts hidden below it, for
	/// AnimateShowBottomBar to slide it in.
	/// </summary>
	protected override void SetupMenu(int width, int height)
	{
		transform.localPosition = GetHiddenPosition();
		tweenState = MenuTweenState.Hidden;
	}

	/// <summary>
	/// Called from MainMenuLogic.Awake, before Init.
	/// </summary>
	public void SetHeight(int height)
	{
		barHeight = height;

		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
	}

	public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
	{
		ourMainMenuLogic = newMainMenuLogic;
	}

	public void SetOurMainMenuShopLogic(MainMenuShopLogic newMainMenuShopLogic)
	{
		ourMainMenuShopLogic = newMainMenuShopLogic;
	}

	public void EnableButtonObjects()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].gameObject.SetActive(true);
		}
	}

	public void HighlightButtonAsSelected(Type menuType)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].GetComponent<Image>().color = buttonMenus[i] == menuType ? colorSelected : colorNotSelected;
		}
	}

	public void AnimateShowBottomBar()
	{
		gameObject.SetActive(true);
		BottomBarAnimation(GetShownPosition(), MenuTweenState.Visible);
	}

	public void AnimateHideBottomBar()
	{
		BottomBarAnimation(GetHiddenPosition(), MenuTweenState.Hidden);
	}

	/// <summary>
	/// Puts a running slide at its end at once, so that the buttons are in place (the instruction
	/// popups point at them).
	/// </summary>
	public void SkipBottomBarAnimation()
	{
		if (bottomBarTween != null && bottomBarTween.isRunning())
		{
			bottomBarTween.stop(true);
		}
	}

	private void BottomBarAnimation(Vector3 newLocalPosition, MenuTweenState newState)
	{
		if (bottomBarTween != null && bottomBarTween.isRunning())
		{
			bottomBarTween.stop();
		}

		tweenState = MenuTweenState.Tweening;
		bottomBarTween = transform.ZKlocalPositionTo(newLocalPosition, ourMainMenuLogic.timeMenuTransition)
			.setEaseType(ourMainMenuLogic.animMenuTransition)
			.setRecycleTween(false)
			.setCompletionHandler(tween => { tweenState = newState; });
		bottomBarTween.start();
	}

	private Vector3 GetShownPosition()
	{
		return new Vector3(0f, -(MainMenuContent.height + barHeight) * 0.5f, 0f);
	}

	private Vector3 GetHiddenPosition()
	{
		return GetShownPosition() - new Vector3(0f, barHeight, 0f);
	}

	private void ButtonClicked(Type menuType)
	{
		if (!ShouldWeHandleButtonPress() || ourMainMenuLogic.MenuIsAnimating() || ourMainMenuLogic.CheckMenusTweeningState())
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();

		if (menuType == ourMainMenuLogic.GetCurrentMenu())
		{
			if (menuType == typeof(MainMenuShop))
			{
				ourMainMenuShopLogic.OpenRootCategory();
			}
			return;
		}

		HighlightButtonAsSelected(menuType);
		ourMainMenuLogic.ChangeToMenu(menuType);
	}
}
