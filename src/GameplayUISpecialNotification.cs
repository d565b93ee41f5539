/*
 * Base for notification panels shown during gameplay. Setup has to run before anything else. It
 * reads the panel's authored width into maxWidth, then collapses the panel to zero width. It finds
 * the child images and labels by name, marks the tween state Hidden, records the icon's resting
 * position and size, and then calls the subclass's CustomSetup. Subclasses drive the reveal tween,
 * the timer and Hide.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public abstract class GameplayUISpecialNotification : MonoBehaviour
{
	/// <summary>
	/// {0} receives the reward amount; the green variant wraps the same text in a TextMeshPro
	/// colour tag.
	/// </summary>
	protected const string defaultRewardAmountText = "+{0}";
	protected const string defaultRewardAmountTextGreen = "<#61FF4DFF>+{0}</color>";
	protected const float animationDuration = 0.3f;
	protected const float revealedTimer = 2f;

	protected ITween<Vector2> revealTween;
	protected MenuTweenState tweenState;

	protected float maxWidth;
	protected float defaultIconYOffset;

	protected Vector2 defaultIconSize;

	protected RectTransform rect;

	protected TextMeshProUGUI topLabel;
	protected TextMeshProUGUI nameLabel;

	protected Image iconBorder;
	protected Image icon;
	protected Image rewardContainer;
	protected Image textContainer;

	protected Image xpIcon;
	protected Image gemIcon;

	protected TextMeshProUGUI xpLabel;
	protected TextMeshProUGUI gemsLabel;
	protected TextMeshProUGUI textContainerTopLabel;

	protected float timer;


	public void Setup()
	{
		rect = GetComponent<RectTransform>();

		// The width must be read before the next line zeroes it, because maxWidth is the only copy
		// of the authored width.
		maxWidth = rect.sizeDelta.x;
		rect.sizeDelta = new Vector2(0f, rect.sizeDelta.y);

		rewardContainer = BaseMenuUI.FindComponent<Image>(rect, "RewardContainer");
        textContainer = BaseMenuUI.FindComponent<Image>(rect, "TextContainer");
		iconBorder = BaseMenuUI.FindComponent<Image>(rect, "FaceBorder");
		// The icon is searched under FaceBorder, so FaceBorder must be found first.
		icon = BaseMenuUI.FindComponent<Image>(iconBorder.rectTransform, "SpecialNotificationInfoIcon");

		topLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(rect, "TopText");
		nameLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(rect, "PlayerNameText");

		xpIcon = BaseMenuUI.FindComponent<Image>(rewardContainer.rectTransform, "XPIcon");
        gemIcon = BaseMenuUI.FindComponent<Image>(rewardContainer.rectTransform, "GemIcon");

        xpLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(rewardContainer.rectTransform, "XpAmountLabel");
        gemsLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(rewardContainer.rectTransform, "GemAmountLabel");

		textContainerTopLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(textContainer.rectTransform, "TopSubLabel");

		revealTween = null;
		tweenState = MenuTweenState.Hidden;

		defaultIconYOffset = icon.rectTransform.localPosition.y;
		defaultIconSize = icon.rectTransform.sizeDelta;

		// Called last so the subclass sees every field above already filled.
		CustomSetup();
	}

	public MenuTweenState GetTweenState()
    {
		return tweenState;
    }

	protected abstract void CustomSetup();
	public abstract void Hide(bool instant = false);
}
