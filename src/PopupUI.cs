using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupUI : BaseMenuUI
{
	private static PopupMode popupMode = PopupMode.OkAndCancel;
	private static string topic = string.Empty;
	private static string body = string.Empty;
	private static string positiveOrAction = string.Empty;
	private static string negative = string.Empty;
	private static PopupEvent positiveButtonAction = null;
	private static PopupEvent negativeButtonAction = null;
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	private static float scaleFactor = 1;
	private static int blackVeilLayer = 0;
	private ITween<Vector3> popupTween;
	private Button positiveButton, negativeButton, closeButton, actionButton;
	private TextMeshProUGUI topicText, bodyText, positiveText, negativeText, actionText;

	protected override void FindOwnComponents()
	{
		positiveButton = FindComponent<Button>("PositiveButton");
		negativeButton = FindComponent<Button>("NegativeButton");
		closeButton = FindComponent<Button>("CloseButton");
		actionButton = FindComponent<Button>("ActionButton");
		topicText = FindComponent<TextMeshProUGUI>("HeaderText");
		bodyText = FindComponent<TextMeshProUGUI>("BodyText");
		positiveText = FindComponent<TextMeshProUGUI>("PositiveText");
		negativeText = FindComponent<TextMeshProUGUI>("NegativeText");
		actionText = FindComponent<TextMeshProUGUI>("ActionText");
	}

	protected override void SetupMenu(int width, int height)
	{
		scaleFactor = globalScaleFactor;
		visibleScale = new Vector3(scaleFactor, scaleFactor, 1);
		transform.localScale = hiddenScale;
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	public override int GetBlackVeilLayer()
	{
		return blackVeilLayer;
	}

	public override void DoVisualRefresh()
	{
		transform.localScale = hiddenScale;
		topicText.text = topic;
		bodyText.text = body;

		if (popupMode == PopupMode.JustClose)
		{
			DisableButtons(positiveButton, negativeButton, actionButton);
			DisableTexts(positiveText, negativeText, actionText);
			EnableButton(closeButton);
		}
		else if (popupMode == PopupMode.Action)
		{
			DisableButtons(closeButton, negativeButton, positiveButton);
			DisableTexts(negativeText, positiveText);
			EnableButton(actionButton);
			EnableText(actionText);
			actionText.text = positiveOrAction;
		}
		else if (popupMode == PopupMode.OkAndCancel)
		{
			DisableButton(closeButton);
			DisableButton(actionButton);
			DisableText(actionText);
			EnableButtons(negativeButton, positiveButton);
			EnableTexts(negativeText, positiveText);
			positiveText.text = positiveOrAction;
			negativeText.text = negative;
		}
		else if (popupMode == PopupMode.ActionAndClose)
		{
			DisableButtons(negativeButton, positiveButton);
			DisableTexts(negativeText, positiveText);
			EnableButton(closeButton);
			EnableButton(actionButton);
			EnableText(actionText);
			actionText.text = positiveOrAction;
		}
		else if (popupMode == PopupMode.OkAndCancelAndClose)
		{
			DisableButton(actionButton);
			DisableText(actionText);
			EnableButtons(closeButton, negativeButton, positiveButton);
			EnableTexts(negativeText, positiveText);
			positiveText.text = positiveOrAction;
			negativeText.text = negative;
		}
	}

	protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		PopupAnimation(hiddenScale, MenuTweenState.Hidden, false, (tween) =>
		{
			var popUI = (PopupUI)tween.context;
			popUI.HideCompleted();
		});
	}

	protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		PopupAnimation(visibleScale, MenuTweenState.Visible, false, (tween) =>
		{
			var popUI = (PopupUI)tween.context;
			popUI.ShowCompleted();
		});
	}

	private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced,
		System.Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;

			if (popupTween != null)
			{
				popupTween.stop(true);
			}

			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;

			popupTween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).
				setContext(this).
				setCompletionHandler(doAfterTween);

			popupTween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// Use this to setup the popupMenu.
	/// Change global variables to show anything on the popup.
	/// </summary>
	/// <param name="mode">Mode for popup.</param>
	/// <param name="topicText">Subject/Title Text.</param>
	/// <param name="bodyText">Body text. Main information for the popup.</param>
	/// <param name="positiveOrActionButtonText">Positive or Action Button text.</param>
	/// <param name="negativeButtonText">Negative Button text</param>
	/// <param name="positiveAction">Positive Button action.</param>
	/// <param name="negativeAction">Negative Button action.</param>
	/// <param name="blackVeilLayer">Blackveil layer on which it appears on top of other menus</param>
	public static void SetPopupValue(PopupMode mode, string topicText = "placeholder",
		string bodyText = "more placeholder", string positiveOrActionButtonText = "Ok",
		string negativeButtonText = "Cancel", PopupEvent positiveAction = null, PopupEvent negativeAction = null, int blackVeilLayer = 0)
	{
		popupMode = mode;
		topic = topicText;
		body = bodyText;
		positiveOrAction = positiveOrActionButtonText;
		negative = negativeButtonText;
		positiveButtonAction = positiveAction;
		negativeButtonAction = negativeAction;
		PopupUI.blackVeilLayer = blackVeilLayer;
	}

	// buttons should point to this method.
	private void ClosePopup()
	{
		if (ControllerHelper.rootUI)
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
		}
	}

	public override void HardwareBackButtonPressed()
	{
		// The reason why this is used is because if the menu was opened while this popup was
		// at the top of the menu stack, we will end up closing two menus. One intended, one
		// wrong intentionally. This causes both popup and the other menu to close. 
		// So here we check the top of the menu stack and return if it's not this popup.
		if (ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(PopupUI))
		{
			return;
		}

		// by default our hw back button issues a negative response.
		// so we have to check if the negative response is not null
		// and if it is, we use the positive action.
		if (negativeButtonAction != null)
		{
			NegativeButtonClicked();
		}
		else
		{
			PositiveButtonClicked();
		}
	}

	// positive button on the prefab should point to this method.
	public void PositiveButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		if (positiveButtonAction != null)
		{
			var action = positiveButtonAction;
			positiveButtonAction = null;
			action.Invoke();
		}

		ClosePopup();
	}

	// negative button on the prefab should point to this method.
	public void NegativeButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		if (negativeButtonAction != null)
		{
			negativeButtonAction.Invoke();
			negativeButtonAction = null;
		}

		ClosePopup();
	}
}
