/*
 * Shows a scaled popup whose input field holds a portal ID that the caller stores beforehand
 * through the static SetID, because DoVisualRefresh copies that static text into the field on each
 * refresh. Showing and hiding tween the transform's scale between the shared hidden scale and the
 * global scale factor, and the tween's completion handler finishes the state change. The OK
 * button, the Cancel button and the hardware back button each play a click and toggle this menu
 * through the root UI, and none of them reads the field back.
 */
using TMPro;
using UnityEngine;
using Prime31.ZestKit;

public class PortalIDPopupUI : BaseMenuUI
{
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	private static float scaleFactor = 1;
	private static string idText = string.Empty;
	private ITween<Vector3> portalIDPopupUITween;
	private static TMP_InputField_Custom idInputfield;

	protected override void FindOwnComponents()
	{
		idInputfield = FindComponent<TMP_InputField_Custom>("PortalNameInputfield").GetComponent<TMP_InputField_Custom>();
	}

	protected override void SetupMenu(int width, int height)
	{
		scaleFactor = globalScaleFactor;
		// Z stays 1, so only width and height scale; a global factor of 0.8 gives (0.8, 0.8, 1).
		visibleScale = new Vector3(scaleFactor, scaleFactor, 1);
		transform.localScale = hiddenScale;
	}

	public override void DoVisualRefresh()
	{
		idInputfield.text = idText;
	}

	protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant = false)
	{
		// Waits one frame before starting the tween; tweenState then stays Tweening until the
		// completion handler runs.
		yield return null;
		PortalPopupUIAnimation(hiddenScale, MenuTweenState.Hidden, false, (tween) =>
		{
			var aboutUI = (PortalIDPopupUI)tween.context;
			aboutUI.HideCompleted();
		});
	}

	protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		PortalPopupUIAnimation(visibleScale, MenuTweenState.Visible, false, (tween) =>
		{
			var aboutUI = (PortalIDPopupUI)tween.context;
			aboutUI.ShowCompleted();
		});
	}

	private void PortalPopupUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced,
		System.Action<ITween<Vector3>> doAfterTween)
	{
		// A forced call stops any running tween with stop(true) and sets the state and scale at
		// once; otherwise the new state is applied only when doAfterTween runs.
		if (forced)
		{
			tweenState = newState;

			if (portalIDPopupUITween != null)
			{
				portalIDPopupUITween.stop(true);
			}

			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;

			portalIDPopupUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).
				setContext(this).
				setCompletionHandler(doAfterTween);

			portalIDPopupUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// The object is deactivated only after the shrink tween completes, so the hide animation
		// stays visible.
		gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}
	
	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}
	
	public static void SetID(string id)
	{
		idText = id;
	}
	
	public override void HardwareBackButtonPressed()
	{
		CancelButtonClicked();
	}
	
	public void OkButtonClicked()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		ControllerHelper.rootUI.OnOrOffMenu(typeof(PortalIDPopupUI));
	}
	
	public void CancelButtonClicked()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		ControllerHelper.rootUI.OnOrOffMenu(typeof(PortalIDPopupUI));
	}
}
