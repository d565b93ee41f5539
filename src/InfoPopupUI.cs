/*
 * Shows a short message that is not part of the menu stack; it fades in, stays a few seconds, then
 * fades out. Callers store the title and body through the static SetupInfoPopup, and
 * DoVisualRefresh copies them into the labels. Show and hide run 0.25-second alpha tweens. The
 * background tween's completion handler calls ShowCompleted or HideCompleted, which set the final
 * alpha and state. ShowCompleted starts the 3-second countdown that Update runs down.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class InfoPopupUI : BaseMenuUI
{

	static string titleText;
	static string infoText;
	const float maxWindowLifetime = 3.0f;
	/// <summary>
	/// Seconds left before the popup hides itself; it only counts down while the state is Visible.
	/// </summary>
	float windowLifetime = 0;
	Image background;
	TextMeshProUGUI header;
	TextMeshProUGUI bodyText;
	ITween<float> infoPopupUIAlphaTween;

	protected override void FindOwnComponents()
	{
		background = FindComponent<Image>(transform, "MessageBG");
		header = FindComponent<TextMeshProUGUI>(background.transform, "TitleText");
		bodyText = FindComponent<TextMeshProUGUI>(background.transform, "BodyText");
	}

	protected override void SetupMenu(int width, int height)
	{
		float globalScale = BaseMenuUI.globalScaleFactor;
		transform.localScale = new Vector3(globalScale, globalScale, 1);
		// Starts the popup transparent, Hidden and inactive until it is shown.
		HideCompleted();
	}

	public override bool IsPartOfMenuStack()
	{
		return false;
	}

	public override void DoVisualRefresh()
	{
		header.text = titleText;
		bodyText.text = infoText;
	}

	public override void SetPlayerMenuStatusIcon(bool iconOn)
	{
		return;
	}

	public static void SetupInfoPopup(string titleText, string bodyText)
	{
		InfoPopupUI.titleText = titleText;
		InfoPopupUI.infoText = bodyText;
	}

	void Update()
	{
		// At 60 frames per second the 3-second lifetime lasts about 180 frames. Once it reaches
		// zero, or while the state is anything but Visible, it is zeroed and a non-instant hide is
		// requested on every frame until HideCompleted deactivates the object.
		if (windowLifetime > 0 && tweenState == MenuTweenState.Visible)
		{
			windowLifetime -= Time.deltaTime;
		}
		else
		{
			windowLifetime = 0;
			HideMenu(false);
		}
	}

	void SetAlphas(float alpha)
	{
		background.color = new Color(background.color.r, background.color.g, background.color.b, alpha);
		header.alpha = alpha;
		bodyText.alpha = alpha;
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		Action<ITween<float>> doAfterTween = delegate (ITween<float> tween) {
				// InfoPopupUIAnimation sets the tween context to this instance, so the cast holds.
				InfoPopupUI itself = (InfoPopupUI)tween.context;
				itself.HideCompleted();
			};
		InfoPopupUIAnimation(0, MenuTweenState.Hidden, false, doAfterTween);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		Action<ITween<float>> doAfterTween = delegate (ITween<float> tween) {
				InfoPopupUI itself = (InfoPopupUI)tween.context;
				itself.ShowCompleted();
			};
		InfoPopupUIAnimation(1, MenuTweenState.Visible, false, doAfterTween);
	}

	void InfoPopupUIAnimation(float newAlpha, MenuTweenState newState, bool forced, Action<ITween<float>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (infoPopupUIAlphaTween != null)
			{
				infoPopupUIAlphaTween.stop(true);
			}
			SetAlphas(newAlpha);
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			// Only the background tween is stored and carries the completion handler; the label
			// tweens run beside it for the same 0.25 seconds.
			infoPopupUIAlphaTween = background.ImageAlphaTo(newAlpha, 0.25f).setContext(this).setCompletionHandler(doAfterTween);
			infoPopupUIAlphaTween.start();
			header.TMPalphaTo(newAlpha, 0.25f).start();
			bodyText.TMPalphaTo(newAlpha, 0.25f).start();
		}
	}

	void HideCompleted()
	{
		SetAlphas(0);
		tweenState = MenuTweenState.Hidden;
		this.gameObject.SetActive(false);
	}

	void ShowCompleted()
	{
		SetAlphas(1f);
		tweenState = MenuTweenState.Visible;
		windowLifetime = maxWindowLifetime;
	}

	internal static void ForceShowMenu()
	{
		InfoPopupUI infoPopupUi = ControllerHelper.rootUI.GetUIElementOfType<InfoPopupUI>();
		if (infoPopupUi != null)
		{
			// A popup that is already showing or fading in is redisplayed instantly instead of
			// being toggled off; any other state goes through OnOrOffMenu.
			if (infoPopupUi.tweenState == MenuTweenState.Tweening || infoPopupUi.tweenState == MenuTweenState.Visible)
			{
				infoPopupUi.tweenState = MenuTweenState.Visible;
				if (infoPopupUi.gameObject.activeSelf)
				{
					infoPopupUi.HideMenu(true);
				}
				infoPopupUi.ShowMenu(true);
				return;
			}
		}
		ControllerHelper.rootUI.OnOrOffMenu(typeof(InfoPopupUI));
	}
}
