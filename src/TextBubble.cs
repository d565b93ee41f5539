/*
 * Shows a speech bubble only after its text has been sized. Show sets the text, zeroes the text
 * rect and queues the bubble with the shared TextBubbleUpdater. Once the text has a non-zero size,
 * the updater calls ShowAndAnimate, which fixes the bubble width and starts the show tween with
 * the completion action built in Show. HideCompleted stops any running tween, restores content
 * fitting and clears the text.
 */
using Prime31.ZestKit;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextBubble: SimpleBubble {

	private TextBubbleUpdater updater;
	private TextMeshProUGUI textBubbleText;
	private Action<ITween<Vector3>> afterTweenAction;
	private ContentSizeFitter contentRestraint;

	private static float maxWidth = 1100f;
	private static float minWidth = 180;

	public TextBubble(RectTransform parent, float animationSpeed = 0.25f, Vector3? customScale = null) : base(parent, animationSpeed, customScale) {
		updater = ControllerHelper.freeSpaceController.textBubbleUpdater;
		contentRestraint = bubble.GetComponent<ContentSizeFitter>();
		textBubbleText = (TextMeshProUGUI)parent.GetComponentInChildren(typeof(TextMeshProUGUI));
		Hide(true, null);
	}

	public override void UpdateScaleOnZoom() {
		if (tweenState != BubbleTweenState.Hidden && tweenState != BubbleTweenState.Hiding)
			bubbleBase.localScale = shownScale * FloatingUIElementUtility.GetTextZoomScale(FloatingUIElementUtility.FloatTextTypes.SpeechBubbles);
	}

	/// <summary>
	/// true sets the fitter to Unconstrained so a width assigned by hand stays; false returns to
	/// PreferredSize so the bubble fits its content again.
	/// </summary>
	private void LockHorizontally(bool lockSize = true) {
		contentRestraint.horizontalFit = lockSize ? ContentSizeFitter.FitMode.Unconstrained : ContentSizeFitter.FitMode.PreferredSize;
	}
	private void LockVertically(bool lockSize = true) {
		contentRestraint.verticalFit = lockSize ? ContentSizeFitter.FitMode.Unconstrained : ContentSizeFitter.FitMode.PreferredSize;
	}

	/// <summary>
	/// Copies the text width onto the bubble, clamped to 180..1100. A text 90 wide gives a bubble
	/// 180 wide, and 1500 gives 1100. Each branch locks horizontal fitting first so the fitter does
	/// not override the new width.
	/// </summary>
	private void ValidateSize() {
		var bubbleSize = textBubbleText.rectTransform.sizeDelta;
		float currentWidth = bubbleSize.x;
		float bubbleMaxWidth = maxWidth;
		if (currentWidth < minWidth) {
			LockHorizontally(true);
			bubble.sizeDelta = new Vector2(minWidth, bubble.sizeDelta.y);
		}
		else if (currentWidth > bubbleMaxWidth) {
			LockHorizontally(true);
			bubble.sizeDelta = new Vector2(bubbleMaxWidth, bubble.sizeDelta.y);
		}
		else if (currentWidth != bubble.sizeDelta.x) {
			LockHorizontally(true);
			bubble.sizeDelta = new Vector2(currentWidth, bubble.sizeDelta.y);
		}

	}

	public void ShowAndAnimate() {
		ValidateSize();
		SimpleBubbleTweenAnimation(shownScale * FloatingUIElementUtility.GetTextZoomScale(FloatingUIElementUtility.FloatTextTypes.SpeechBubbles), afterTweenAction);

	}

	public void Show(string bubbleText, Action doAfterTween=null) {
		// A hide tween that is still running is stopped without its completion handler, so that
		// handler never runs on a bubble being shown again.
		if (tweenState == BubbleTweenState.Hiding) {
			bubbleTween.setCompletionHandler(null);
			bubbleTween.stop(true);
			bubbleTween = null;
		}
		tweenState = BubbleTweenState.Showing;
		bubbleBase.gameObject.SetActive(true);
		textBubbleText.text = bubbleText;
		afterTweenAction = null;
		if (doAfterTween != null) {
			afterTweenAction = delegate (ITween<Vector3> tween) {
				TextBubble textbubble = (TextBubble)tween.context;
				textbubble.ShowCompleted();
				doAfterTween();
			};
		}
		else {
			afterTweenAction = delegate (ITween<Vector3> tween) {
				TextBubble textbubble = (TextBubble)tween.context;
				textbubble.ShowCompleted();
			};
		}
		// Zeroing the size makes HasSize return false until the text rect is sized again, and the
		// updater waits for that.
		textBubbleText.rectTransform.sizeDelta = Vector2.zero;
		updater.AddBubbleForSizeUpdate(this);
	}

	public bool HasSize() {
		return textBubbleText.rectTransform.sizeDelta != Vector2.zero;
	}

	public override void HideCompleted() {
		if (bubbleTween != null && bubbleTween.isRunning()) {
			bubbleTween.setCompletionHandler(null);
			bubbleTween.stop(true);
			bubbleTween = null;
		}
		tweenState = BubbleTweenState.Hidden;
		LockHorizontally(false);
		LockVertically(false);
		bubbleBase.gameObject.SetActive(false);
		textBubbleText.text = string.Empty;
	}


}
