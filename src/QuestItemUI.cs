/*
 * Fills one quest reward or requirement row: a sprite, an optional matching shadow, an amount
 * label and, where wired, a progress bar and text comparing what the player owns against a
 * required amount. SetupScale stores the scale values that ScalePrizeImage later reads, so it has
 * to run before SetGeneralImage or SetItem; otherwise unit scale and a multiplier of 1 apply. Only
 * SetItem(QuestItem) records targetItem for the getters; calling the string overload directly
 * leaves targetItem as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestItemUI : MonoBehaviour {

	public enum RewardImageType {
		GEM,
		XP,
		Item,
        VIP
	}

	public Sprite xpRewardImage;
	public Sprite gemRewardImage;

	public TextMeshProUGUI progressText;

	public Image requirementImage;
	public Image imageShadow;
	public Progressbar progressBar;
	public TextMeshProUGUI itemAmountLabel;
	public TextMeshProUGUI bodyLabel;

	private const string noSpaceForFullRewardText = "No space for full reward!\n{0} out of {1} received.";
	private const string incompleteAmountText = "<#FF3333FF>{0}</color>";

	/// <summary>
	/// Whole-number factor applied to the image's native sizeDelta, derived from the slot size in
	/// SetupScale.
	/// </summary>
	int selectedBlockSizeMultiplier = 1;
	protected readonly float[] menuScaleFactorsBasedOnSpriteMultipliers = { 0.4f, 0.4f, 0.58f, 0.8f, 1.03f, 1.1f };
	private Vector3 imageScale = Vector3.one;

	QuestGivers.QuestItem targetItem;


	/// <summary>
	/// Integer division by 32: a 96 px slot gives a multiplier of 3, and any slot under 32 px gives
	/// 0. The image scale divides out the global scale factor, so a factor of 0.5 with extraFactor
	/// 1 gives a local scale of 2.
	/// </summary>
	public void SetupScale(int height, float extraFactor = 1.0f) {
		int size = BaseMenuUI.GetDefaultSizeOfSlotInPixels(height);
		selectedBlockSizeMultiplier = size / 32;
		float scaleFactor = BaseMenuUI.globalScaleFactor;
		imageScale = Vector3.one * (1 / scaleFactor) * extraFactor;
	}

	public void SetGeneralImage(RewardImageType imageType, int amount) {
		switch (imageType) {
			case RewardImageType.GEM:
				requirementImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconGem);
				break;
			case RewardImageType.XP:
				requirementImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconXP);
				break;
            case RewardImageType.VIP:
                requirementImage.sprite = ControllerHelper.uiSpriteStorage.GetStoreImages(UISpriteStorage.StoreSprites.VIP_GOLD).sprite;
                break;
			// Item leaves whatever sprite is already assigned.
			default:
				break;
		}
		// SetNativeSize resets sizeDelta to the sprite's pixel size, so the multiplication in
		// ScalePrizeImage starts from that size and does not compound over repeated calls.
		requirementImage.SetNativeSize();
		ScalePrizeImage();

		if (itemAmountLabel != null) {
			itemAmountLabel.gameObject.SetActive(true);
			itemAmountLabel.text = TextManager.SeparateThousandsWithSpaces(amount);
		}
	}

	/// <summary>
	/// The shadow copies the final sprite, scale and size of the main image, so it must run after
	/// the sprite and native size are set.
	/// </summary>
	private void ScalePrizeImage() {
		requirementImage.transform.localScale = imageScale;
		requirementImage.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;
		if (ConfigData.useShadows) {
			imageShadow.gameObject.SetActive(true);
			imageShadow.sprite = requirementImage.sprite;
			imageShadow.SetNativeSize();
			imageShadow.transform.localScale = imageScale;
			imageShadow.rectTransform.sizeDelta = requirementImage.rectTransform.sizeDelta;
		} else {
			imageShadow.gameObject.SetActive(false);
		}
	}


	public void SetItem(string blockTypeString, PlayerData.InventoryItemType itemType, int itemAmount = 0, int fullAmount = -1) {
		int intBlockType = EnumTools.TurnBlockTypeStringToInt(blockTypeString);
		World.BlockType worldBlockType = (World.BlockType)intBlockType;
		int invKeyInt = PlayerData.InventoryKey.BlockTypeAndInventoryItemTypeToInt(worldBlockType, itemType);
		requirementImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(PlayerData.InventoryKey.IntToInventoryKey(invKeyInt), BlockDirection.None);
		requirementImage.SetNativeSize();
		Functions.SetImageHSL(itemType, worldBlockType, requirementImage);

		ScalePrizeImage();

		short playerHas = StaticPlayer.playerData.GetCount(PlayerData.InventoryKey.IntToInventoryKey(invKeyInt));
		if (progressBar != null) {
			// Owned count divided by the required amount: 30 owned of 40 gives 0.75. A required
			// amount of 0 or less shows a full bar, and the ratio is not clamped here.
			progressBar.SetProgress(itemAmount > 0 ? (float)StaticPlayer.playerData.GetCount(PlayerData.InventoryKey.IntToInventoryKey(invKeyInt)) / (float)itemAmount : 1f);
		}
		if (progressText != null) {
			// The owned count is capped for display, so owning 50 of 40 shows "40 / 40".
			progressText.text = TextManager.SeparateThousandsWithSpaces(Mathf.Min(playerHas, itemAmount)) + " / " + TextManager.SeparateThousandsWithSpaces(itemAmount);
		}

		if (itemAmountLabel != null) {
			itemAmountLabel.gameObject.SetActive(true);
			// A fullAmount of -1 (the default) or one equal to itemAmount counts as a full reward.
			// Otherwise, for 3 received of 5, the body reads "No space for full reward! 3 out of 5
			// received." and the amount label shows 3 inside a TextMeshPro color tag.
			if (fullAmount == -1 || itemAmount == fullAmount) {
				bodyLabel.text = TextManager.GetText("Here's your Quest reward!");
				itemAmountLabel.text = TextManager.SeparateThousandsWithSpaces(itemAmount);
			} else {
				bodyLabel.text = string.Format(noSpaceForFullRewardText, itemAmount, fullAmount);
				itemAmountLabel.text = string.Format(incompleteAmountText, itemAmount, fullAmount);
			}
		}
	}

	public short GetQuestItemAmount() {
		return targetItem.amount;
	}

	public QuestGivers.QuestItem.QuestItemType GetQuestItemType() {
		return targetItem.itemType;
	}

	public string GetQuestBlockString() {
		return targetItem.id;
	}

	public World.BlockType GetQuestBlockType() {
		return (World.BlockType)EnumTools.TurnBlockTypeStringToInt(targetItem.id);
	}

	/// <summary>
	/// Converts the quest item type to an inventory type and leaves fullAmount at its default, so
	/// the full-reward text is shown.
	/// </summary>
	public void SetItem(QuestGivers.QuestItem item) {
		targetItem = item;
		SetItem(item.id, QuestGivers.QuestItemTypeToInventoryType(item.itemType), item.amount);
	}
}
