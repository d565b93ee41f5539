/*
 * Shows the end-of-challenge results screen: a header, a completion percentage with its progress
 * bar, and then either a failure panel with two speech-bubble texts and an image or a row of prize
 * slots. Callers first store the values through the static SetChallengeResultsUIValues, because
 * the data lives in static fields shared by every instance, and DoVisualRefresh reads them back
 * when the menu is refreshed. SetupMenu derives the scale used by the show tween and the slot
 * multiplier that SetupPrizes uses to size item sprites. Showing and hiding run a 0.25-second
 * local-scale tween whose completion handler sets the tween state, and hiding also deactivates the
 * object.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
public class ChallengeResultsUI:BaseMenuUI
{
	private RectTransform topGroup;
	private RectTransform middleGroup;
	private TextMeshProUGUI headerLabel;
	private Progressbar progressBar;
	private TextMeshProUGUI progressLabel;
	private RectTransform failGroup;
	private TextMeshProUGUI failLabelL;
	private TextMeshProUGUI failLabelR;
	private Image failMainImage;
	private HorizontalLayoutGroup prizeGroup;
	private GameObject prizeSlotTemplate;
	/// <summary>
	/// The menu starts at hiddenScale and tweens back to it when hiding. visibleScale is static and
	/// is rewritten by each SetupMenu call from the global scale factor.
	/// </summary>
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	private const string defaultProgressText = "{0}%";
	private static string headerText = "You idiot!";
	/// <summary>
	/// These static fields keep the values from the last SetChallengeResultsUIValues call and
	/// persist between showings until overwritten.
	/// </summary>
	private static bool failure = false;
	private static int progressPercentage = 0;
	private static string failTextL = "";
	private static string failTextR = "";
	private static CollectableData[] drops = null;
	private static Action positiveButtonAction = null;
	/// <summary>
	/// This is the slot size in 32-pixel units, set in SetupMenu. It both indexes the menu scale
	/// table and multiplies each item sprite's native size.
	/// </summary>
	private static int selectedBlockSizeMultiplier = 1;
	public Sprite igorSprite;
	private ITween<Vector3> scaleUITween = null;
    public ChallengeResultsUI()
	{
	}
    protected override void FindOwnComponents()
	{
		this.topGroup = BaseMenuUI.FindComponent<RectTransform>(base.transform, "TopGroup");
		this.middleGroup = BaseMenuUI.FindComponent<RectTransform>(base.transform, "MiddleGroup");
		this.headerLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(this.topGroup, "TitleLabel");
		this.progressBar = BaseMenuUI.FindComponent<Progressbar>(this.middleGroup, "Progress");
		this.progressLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(this.middleGroup, "CompletedPercentageLabel");
		this.failGroup = BaseMenuUI.FindComponent<RectTransform>(this.middleGroup, "FailGroup");
		this.failLabelL = BaseMenuUI.FindComponent<TextMeshProUGUI>(this.failGroup, "SpeechBubbleL/SpeechBubbleLLabel");
		this.failLabelR = BaseMenuUI.FindComponent<TextMeshProUGUI>(this.failGroup, "SpeechBubbleR/SpeechBubbleRLabel");
		this.failMainImage = BaseMenuUI.FindComponent<Image>(this.failGroup, "FailMainImage");
		this.prizeGroup = BaseMenuUI.FindComponent<HorizontalLayoutGroup>(this.middleGroup, "PrizeGroup");
		this.prizeSlotTemplate = BaseMenuUI.FindGameObject(this.prizeGroup.transform, "PrizeSlotTemplate");
	}
    protected override void SetupMenu(int width, int height)
	{
		int maxSizeOfSlotInPixels = BaseMenuUI.GetMaxSizeOfSlotInPixels(height);
		// Integer division drops the remainder, so 96 gives 3 and 80 gives 2. The next line
		// indexes with this value minus one, so it needs a quotient of at least 1.
		ChallengeResultsUI.selectedBlockSizeMultiplier = maxSizeOfSlotInPixels / 32;
		float slotScaleFactor = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[ChallengeResultsUI.selectedBlockSizeMultiplier - 1];
		float scaleFactor = BaseMenuUI.globalScaleFactor;
		// Only x and y take the scale factor; z stays at 1.
		ChallengeResultsUI.visibleScale = new Vector3(scaleFactor, scaleFactor, 1f);
		RectTransform menuRect = base.GetComponent<RectTransform>();
		// The size is divided by the scale factor so that, once the menu is scaled up by that
		// factor, it covers width by height pixels. For example, 1920 wide with a factor of 2
		// gives 960 units.
		menuRect.sizeDelta = new Vector2((float)width / scaleFactor, (float)height / scaleFactor);
		menuRect.localPosition = Vector2.zero;
		RectTransform background = BaseMenuUI.FindComponent<RectTransform>(base.transform, "Background");
		RectTransform backgroundStars = BaseMenuUI.FindComponent<RectTransform>(base.transform, "BackgroundStars");
		RectTransform backgroundGlow = BaseMenuUI.FindComponent<RectTransform>(base.transform, "BgGlow_withRotation");
		background.sizeDelta = new Vector2((float)width / scaleFactor, (float)height / scaleFactor);
		backgroundStars.sizeDelta = new Vector2((float)width / scaleFactor, (float)height / scaleFactor);
		backgroundGlow.sizeDelta = new Vector2((float)width / scaleFactor, (float)height / scaleFactor);
		Image prizeSlot = BaseMenuUI.FindComponent<Image>(this.prizeSlotTemplate.transform, "PrizeSlot");
		// The template slot is scaled by slotScaleFactor / scaleFactor, so the menu's own scale
		// multiplies it back to slotScaleFactor on screen. Clones made in SetupPrizes copy this
		// scale.
		prizeSlot.transform.localScale = Vector3.one * slotScaleFactor / scaleFactor;
	}
    public override void DoVisualRefresh()
	{
		base.gameObject.SetActive(true);
		// Starting at the hidden scale lets the show tween grow the menu from it.
		base.transform.localScale = ChallengeResultsUI.hiddenScale;
		this.headerLabel.text = ChallengeResultsUI.headerText;
		// The stored percentage was capped at 100, so the bar gets at most 1.0; for example, 45
		// becomes 0.45. Only the upper bound is capped, so a negative value passes straight
		// through.
		this.progressLabel.text = string.Format("{0}%", ChallengeResultsUI.progressPercentage);
		this.progressBar.SetProgress((float)ChallengeResultsUI.progressPercentage / 100f);
		// The failure group and the prize group are never both left active: one is switched on and
		// the other off.
		if (ChallengeResultsUI.failure)
		{
			this.prizeGroup.gameObject.SetActive(false);
			this.failGroup.gameObject.SetActive(true);
			this.failLabelL.text = ChallengeResultsUI.failTextL;
			this.failLabelR.text = ChallengeResultsUI.failTextR;
			this.failMainImage.enabled = true;
			this.failMainImage.sprite = this.igorSprite;
		}
		else
		{
			this.failGroup.gameObject.SetActive(false);
			this.prizeGroup.gameObject.SetActive(true);
			this.SetupPrizes(ChallengeResultsUI.drops);
		}
	}
    protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant = false)
	{
		// Yielding null delays the tween start by one frame.
		yield return null;
		this.DefaultUIAnimation(ChallengeResultsUI.hiddenScale, MenuTweenState.Hidden, false, delegate(ITween<Vector3> tween)
		{
			// The tween's context was set to this menu in DefaultUIAnimation, so the cast recovers
			// the instance the handler belongs to.
			ChallengeResultsUI challengeResultsUI = (ChallengeResultsUI)tween.context;
			challengeResultsUI.HideCompleted();
		});
		yield break;
	}
    protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		this.DefaultUIAnimation(ChallengeResultsUI.visibleScale, MenuTweenState.Visible, false, delegate(ITween<Vector3> tween)
		{
			ChallengeResultsUI challengeResultsUI = (ChallengeResultsUI)tween.context;
			challengeResultsUI.ShowCompleted();
		});
		yield break;
	}
	/// <summary>
	/// With forced set, it stops any running tween, passing true, true to stop, and snaps straight
	/// to the new scale and state. Otherwise the state stays Tweening until the completion handler
	/// runs after 0.25 seconds.
	/// </summary>
	private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			this.tweenState = newState;
			if (this.scaleUITween != null && this.scaleUITween.isRunning())
			{
				this.scaleUITween.stop(true, true);
			}
			base.transform.localScale = newLocalScale;
		}
		else
		{
			this.tweenState = MenuTweenState.Tweening;
			// The tween is kept in scaleUITween so a forced call can stop it while it runs.
			this.scaleUITween = ZestKitExtensions.ZKlocalScaleTo(base.transform, newLocalScale, 0.25f).setContext(this).setCompletionHandler(doAfterTween);
			this.scaleUITween.start();
		}
	}
	private void HideCompleted()
	{
		this.tweenState = MenuTweenState.Hidden;
		// The object is deactivated only after the hide tween ends; DoVisualRefresh activates it
		// again.
		base.gameObject.SetActive(false);
	}
	private void ShowCompleted()
	{
		this.tweenState = MenuTweenState.Visible;
	}
	/// <summary>
	/// Stores the values for the next refresh. The percentage is capped at 100, and a null drops
	/// array becomes an empty one, so SetupPrizes fills nothing and hides every slot.
	/// </summary>
	public static void SetChallengeResultsUIValues(string title, bool failure, int progressPercentage = 0, string failTextL = "", string failTextR = "", CollectableData[] drops = null, Action positiveButtonAction = null, Sprite failSprite = null)
	{
		ChallengeResultsUI.headerText = title;
		ChallengeResultsUI.failure = failure;
		ChallengeResultsUI.progressPercentage = Math.Min(progressPercentage, 100);
		ChallengeResultsUI.failTextL = failTextL;
		ChallengeResultsUI.failTextR = failTextR;
		ChallengeResultsUI.drops = drops ?? new CollectableData[0];
		ChallengeResultsUI.positiveButtonAction = positiveButtonAction;
	}
    /// <summary>
    /// Slots are the prize group's children, taken by index, and a clone of the template is added
    /// whenever there are too few. For example, with one child and three drops, i = 1 and i = 2
    /// each append a clone that GetChild(i) then finds.
    /// </summary>
    private void SetupPrizes(CollectableData[] drops)
	{
		for (int i = 0; i < drops.Length; i++)
		{
			if (this.prizeGroup.transform.childCount < i + 1)
			{
				UnityEngine.Object.Instantiate<GameObject>(this.prizeSlotTemplate, this.prizeGroup.transform);
			}
			// A slot is activated even when its drop is null, but only non-null drops get filled
			// below.
			this.prizeGroup.transform.GetChild(i).gameObject.SetActive(true);
			if (!(this.prizeGroup.transform.GetChild(i) == null) && drops[i] != null)
			{
				GameObject prizeSlotObject = this.prizeGroup.transform.GetChild(i).gameObject;
				TextMeshProUGUI itemNameLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(prizeSlotObject.transform, "ItemNameLabel");
				itemNameLabel.text = TextManager.GetBlockTypeName(drops[i].blockType);
				Image prizeSlot = BaseMenuUI.FindComponent<Image>(prizeSlotObject.transform, "PrizeSlot");
				ItemRollValuation genericItemRarity = TextManager.GetGenericItemRarity(drops[i].GetInventoryKey());
				Image rewardFlare = BaseMenuUI.FindComponent<Image>(prizeSlot.rectTransform, "FlareForReward");
				// Common items hide the flare; every other rarity shows it, tinted with that
				// rarity's colour.
				if (genericItemRarity == ItemRollValuation.Common)
				{
					rewardFlare.gameObject.SetActive(false);
				}
				else
				{
					rewardFlare.gameObject.SetActive(true);
					rewardFlare.color = ControllerHelper.uiSpriteStorage.GetItemRarityColor(genericItemRarity);
				}
				prizeSlot.sprite = ControllerHelper.uiSpriteStorage.GetItemRaritySlot(genericItemRarity);
				prizeSlot.material = ControllerHelper.uiSpriteStorage.GetItemRaritySlotMaterial(genericItemRarity);
				prizeSlot.color = ControllerHelper.uiSpriteStorage.GetItemRarityHSLColor(genericItemRarity);
				Image rarityBadge = BaseMenuUI.FindComponent<Image>(prizeSlot.rectTransform, "RarityBadge");
				Sprite itemRarityBadge = ControllerHelper.uiSpriteStorage.GetItemRarityBadge(TextManager.GetGenericItemRarity(drops[i].GetInventoryKey()));
				// The badge image is disabled when the sprite storage returns no badge for the
				// rarity.
				if (itemRarityBadge != null)
				{
					rarityBadge.enabled = true;
					rarityBadge.sprite = itemRarityBadge;
				}
				else
				{
					rarityBadge.enabled = false;
				}
				TextMeshProUGUI amountText = BaseMenuUI.FindComponent<TextMeshProUGUI>(prizeSlot.rectTransform, "AmountText");
				// The amount label shows only for positive amounts, so 0 hides it.
				if (drops[i].amount > 0)
				{
					amountText.gameObject.SetActive(true);
					amountText.text = drops[i].amount.ToString();
				}
				else
				{
					amountText.gameObject.SetActive(false);
				}
				Image itemImage = BaseMenuUI.FindComponent<Image>(prizeSlot.rectTransform, "PrizeSlotItem");
				Image itemShadow = BaseMenuUI.FindComponent<Image>(prizeSlot.rectTransform, "PrizeSlotItemShadow");
				// This cancels the menu scale and the template scale so the item isn't scaled
				// twice. For example, visibleScale.x 2 and template scale 1 give 0.5.
				itemImage.transform.localScale = Vector3.one / ChallengeResultsUI.visibleScale.x / this.prizeSlotTemplate.transform.localScale.x;
				itemImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(drops[i].GetInventoryKey(), BlockDirection.None);
				Functions.SetImageHSL(drops[i].inventoryItemType, drops[i].blockType, itemImage);
				itemImage.SetNativeSize();
				// Native size times the multiplier: a 16x16 sprite with multiplier 3 becomes
				// 48x48.
				itemImage.rectTransform.sizeDelta *= (float)ChallengeResultsUI.selectedBlockSizeMultiplier;
				// When shadows are on, the shadow copies the item's sprite, scale and final size;
				// otherwise it is hidden.
				if (itemShadow != null)
				{
					itemShadow.gameObject.SetActive(ConfigData.useShadows);
					if (ConfigData.useShadows)
					{
						itemShadow.transform.localScale = itemImage.transform.localScale;
						itemShadow.sprite = itemImage.sprite;
						itemShadow.SetNativeSize();
						itemShadow.rectTransform.sizeDelta = itemImage.rectTransform.sizeDelta;
					}
				}
			}
		}
		// Slots left over from an earlier showing with more drops are hidden.
		for (int j = drops.Length; j < this.prizeGroup.transform.childCount; j++)
		{
			this.prizeGroup.transform.GetChild(j).gameObject.SetActive(false);
		}
	}
    /// <summary>
    /// The back button behaves exactly like the positive button.
    /// </summary>
    public override void HardwareBackButtonPressed()
	{
		this.PositiveButtonPressed();
	}
	public void PositiveButtonPressed()
	{
		// The base class check decides whether the press counts; only then do the click sound and
		// the stored callback run. The callback may be null.
		if (!this.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		if (ChallengeResultsUI.positiveButtonAction != null)
		{
			ChallengeResultsUI.positiveButtonAction();
		}
	}
}
