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
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	private const string defaultProgressText = "{0}%";
	private static string headerText = "You idiot!";
	private static bool failure = false;
	private static int progressPercentage = 0;
	private static string failTextL = "";
	private static string failTextR = "";
	private static CollectableData[] drops = null;
	private static Action positiveButtonAction = null;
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
		ChallengeResultsUI.selectedBlockSizeMultiplier = maxSizeOfSlotInPixels / 32;
		float num = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[ChallengeResultsUI.selectedBlockSizeMultiplier - 1];
		float num2 = BaseMenuUI.globalScaleFactor;
		ChallengeResultsUI.visibleScale = new Vector3(num2, num2, 1f);
		RectTransform component = base.GetComponent<RectTransform>();
		component.sizeDelta = new Vector2((float)width / num2, (float)height / num2);
		component.localPosition = Vector2.zero;
		RectTransform rectTransform = BaseMenuUI.FindComponent<RectTransform>(base.transform, "Background");
		RectTransform rectTransform2 = BaseMenuUI.FindComponent<RectTransform>(base.transform, "BackgroundStars");
		RectTransform rectTransform3 = BaseMenuUI.FindComponent<RectTransform>(base.transform, "BgGlow_withRotation");
		rectTransform.sizeDelta = new Vector2((float)width / num2, (float)height / num2);
		rectTransform2.sizeDelta = new Vector2((float)width / num2, (float)height / num2);
		rectTransform3.sizeDelta = new Vector2((float)width / num2, (float)height / num2);
		Image image = BaseMenuUI.FindComponent<Image>(this.prizeSlotTemplate.transform, "PrizeSlot");
		image.transform.localScale = Vector3.one * num / num2;
	}
    public override void DoVisualRefresh()
	{
		base.gameObject.SetActive(true);
		base.transform.localScale = ChallengeResultsUI.hiddenScale;
		this.headerLabel.text = ChallengeResultsUI.headerText;
		this.progressLabel.text = string.Format("{0}%", ChallengeResultsUI.progressPercentage);
		this.progressBar.SetProgress((float)ChallengeResultsUI.progressPercentage / 100f);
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
		yield return null;
		this.DefaultUIAnimation(ChallengeResultsUI.hiddenScale, MenuTweenState.Hidden, false, delegate(ITween<Vector3> tween)
		{
			ChallengeResultsUI challengeResultsUI = (ChallengeResultsUI)((ITweenControl)tween).context;
			challengeResultsUI.HideCompleted();
		});
		yield break;
	}
    protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		this.DefaultUIAnimation(ChallengeResultsUI.visibleScale, MenuTweenState.Visible, false, delegate(ITween<Vector3> tween)
		{
			ChallengeResultsUI challengeResultsUI = (ChallengeResultsUI)((ITweenControl)tween).context;
			challengeResultsUI.ShowCompleted();
		});
		yield break;
	}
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
			this.scaleUITween = ZestKitExtensions.ZKlocalScaleTo(base.transform, newLocalScale, 0.25f).setContext(this).setCompletionHandler(doAfterTween);
			this.scaleUITween.start();
		}
	}
	private void HideCompleted()
	{
		this.tweenState = MenuTweenState.Hidden;
		base.gameObject.SetActive(false);
	}
	private void ShowCompleted()
	{
		this.tweenState = MenuTweenState.Visible;
	}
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
    private void SetupPrizes(CollectableData[] drops)
	{
		for (int i = 0; i < drops.Length; i++)
		{
			if (this.prizeGroup.transform.childCount < i + 1)
			{
				UnityEngine.Object.Instantiate<GameObject>(this.prizeSlotTemplate, this.prizeGroup.transform);
			}
			this.prizeGroup.transform.GetChild(i).gameObject.SetActive(true);
			if (!(this.prizeGroup.transform.GetChild(i) == null) && drops[i] != null)
			{
				GameObject gameObject = this.prizeGroup.transform.GetChild(i).gameObject;
				TextMeshProUGUI textMeshProUGUI = BaseMenuUI.FindComponent<TextMeshProUGUI>(gameObject.transform, "ItemNameLabel");
				textMeshProUGUI.text = TextManager.GetBlockTypeName(drops[i].blockType);
				Image image = BaseMenuUI.FindComponent<Image>(gameObject.transform, "PrizeSlot");
				ItemRollValuation genericItemRarity = TextManager.GetGenericItemRarity(drops[i].GetInventoryKey());
				Image image2 = BaseMenuUI.FindComponent<Image>(image.rectTransform, "FlareForReward");
				if (genericItemRarity == ItemRollValuation.Common)
				{
					image2.gameObject.SetActive(false);
				}
				else
				{
					image2.gameObject.SetActive(true);
					image2.color = ControllerHelper.uiSpriteStorage.GetItemRarityColor(genericItemRarity);
				}
				image.sprite = ControllerHelper.uiSpriteStorage.GetItemRaritySlot(genericItemRarity);
				image.material = ControllerHelper.uiSpriteStorage.GetItemRaritySlotMaterial(genericItemRarity);
				image.color = ControllerHelper.uiSpriteStorage.GetItemRarityHSLColor(genericItemRarity);
				Image image3 = BaseMenuUI.FindComponent<Image>(image.rectTransform, "RarityBadge");
				Sprite itemRarityBadge = ControllerHelper.uiSpriteStorage.GetItemRarityBadge(TextManager.GetGenericItemRarity(drops[i].GetInventoryKey()));
				if (itemRarityBadge != null)
				{
					image3.enabled = true;
					image3.sprite = itemRarityBadge;
				}
				else
				{
					image3.enabled = false;
				}
				TextMeshProUGUI textMeshProUGUI2 = BaseMenuUI.FindComponent<TextMeshProUGUI>(image.rectTransform, "AmountText");
				if (drops[i].amount > 0)
				{
					textMeshProUGUI2.gameObject.SetActive(true);
					textMeshProUGUI2.text = drops[i].amount.ToString();
				}
				else
				{
					textMeshProUGUI2.gameObject.SetActive(false);
				}
				Image image4 = BaseMenuUI.FindComponent<Image>(image.rectTransform, "PrizeSlotItem");
				Image image5 = BaseMenuUI.FindComponent<Image>(image.rectTransform, "PrizeSlotItemShadow");
				image4.transform.localScale = Vector3.one / ChallengeResultsUI.visibleScale.x / this.prizeSlotTemplate.transform.localScale.x;
				image4.sprite = ControllerHelper.genericStorage.GetSpriteForUI(drops[i].GetInventoryKey(), BlockDirection.None);
				Functions.SetImageHSL(drops[i].inventoryItemType, drops[i].blockType, image4);
				image4.SetNativeSize();
				image4.rectTransform.sizeDelta *= (float)ChallengeResultsUI.selectedBlockSizeMultiplier;
				if (image5 != null)
				{
					image5.gameObject.SetActive(ConfigData.useShadows);
					if (ConfigData.useShadows)
					{
						image5.transform.localScale = image4.transform.localScale;
						image5.sprite = image4.sprite;
						image5.SetNativeSize();
						image5.rectTransform.sizeDelta = image4.rectTransform.sizeDelta;
					}
				}
			}
		}
		for (int j = drops.Length; j < this.prizeGroup.transform.childCount; j++)
		{
			this.prizeGroup.transform.GetChild(j).gameObject.SetActive(false);
		}
	}
    public override void HardwareBackButtonPressed()
	{
		this.PositiveButtonPressed();
	}
	public void PositiveButtonPressed()
	{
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
