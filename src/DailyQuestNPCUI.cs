/*
 * The quest bot's popup about one daily quest (SetTargetQuest; without one, the player's ongoing
 * tutorial quest): its icon, title, progress and reward, and what the bot says. For a quest whose
 * requirement is met the bot says the quest's complete message, unless the info is asked for
 * (SetForceShowInfo, after a tutorial prize is claimed): then, as for a quest in progress, it tells
 * the quest's description. The close button hides it. A completed daily quest's claim button takes
 * its prize (CompleteAndClaimPrize), tells the server, whose reply frees the quest's slot, and shows the
 * prize (ClaimPrizeUI). Show and hide scale it with a ZestKit tween.
 */
using System.Collections;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestNPCUI : BaseMenuUI
{
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;

	private static DailyQuest targetQuest;
	private static bool forceShowInfo = false;

	private Image questIcon;
	private TextMeshProUGUI titleText;
	private TextMeshProUGUI speechText;
	private TextMeshProUGUI progressText;
	private TextMeshProUGUI rewardText;
	private Button closeButton;
	private Button claimButton;

	protected override void FindOwnComponents()
	{
		questIcon = FindComponent<Image>("QuestIcon");
		titleText = FindComponent<TextMeshProUGUI>("TitleText");
		speechText = FindComponent<TextMeshProUGUI>("SpeechText");
		progressText = FindComponent<TextMeshProUGUI>("ProgressText");
		rewardText = FindComponent<TextMeshProUGUI>("RewardText");
		closeButton = FindComponent<Button>("CloseButton");
		claimButton = FindComponent<Button>("ClaimButton");
	}

	public override void RegisterListeners()
	{
		closeButton.onClick.AddListener(CloseButtonClicked);
		claimButton.onClick.AddListener(ClaimButtonClicked);
	}

	protected override void SetupMenu(int width, int height)
	{
		visibleScale = new Vector3(BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor, 1f);
	}

	public static void SetTargetQuest(DailyQuest quest)
	{
		targetQuest = quest;
	}

	public static void SetForceShowInfo(bool value)
	{
		forceShowInfo = value;
	}

	public override void DoVisualRefresh()
	{
		transform.localScale = hiddenScale;

		DailyQuest quest = targetQuest != null ? targetQuest : StaticPlayer.playerData.GetOnGoingTutorialQuest();
		if (quest == null)
		{
			return;
		}

		questIcon.sprite = quest.GetIcon();
		titleText.text = quest.GetTitle();
		progressText.text = TextManager.SeparateThousandsWithSpaces(quest.GetProgressCurrentValue()) + " / " + TextManager.SeparateThousandsWithSpaces(quest.GetProgressMaxValue());

		int prizeAmount = quest.GetPrizeAmount();
		rewardText.text = TextManager.GetText("Reward: ") + (prizeAmount == 0 ? string.Empty : TextManager.SeparateThousandsWithSpaces(prizeAmount));

		string[] completeMessage = quest.GetCompleteMessage();
		claimButton.gameObject.SetActive(false);
		if (quest.IsQuestCompleted() && !forceShowInfo && completeMessage != null)
		{
			speechText.text = string.Join("\n", completeMessage);
			claimButton.gameObject.SetActive(!quest.isTutorialQuest);
		}
		else
		{
			speechText.text = quest.GetDescription();
		}
	}

	public void ClaimButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		targetQuest.CompleteAndClaimPrize(StaticPlayer.playerData);
		OutgoingMessages.CompleteQuestPhase(targetQuest.GetID(), (short)targetQuest.GetCurrentStep());

		DailyQuest.PrizeType prizeType = targetQuest.GetPrizeType();
		if (prizeType == DailyQuest.PrizeType.InventoryItem)
		{
			World.BlockType prizeBlock = (World.BlockType)EnumTools.TurnBlockTypeStringToInt(targetQuest.GetPrizeItemName());
			ClaimPrizeUI.SetPrizeItem(QuestItemUI.RewardImageType.Item, targetQuest.GetPrizeItemName(), ConfigData.GetBlockTypeInventoryItemType(prizeBlock), targetQuest.GetPrizeAmount());
		}
		else
		{
			ClaimPrizeUI.SetPrizeItem(prizeType == DailyQuest.PrizeType.XP ? QuestItemUI.RewardImageType.XP : prizeType == DailyQuest.PrizeType.VIP ? QuestItemUI.RewardImageType.VIP : QuestItemUI.RewardImageType.GEM, targetQuest.GetPrizeAmount());
		}
		ControllerHelper.rootUI.OnOrOffMenu(typeof(DailyQuestNPCUI));
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ClaimPrizeUI));
	}

	public void CloseButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		ControllerHelper.rootUI.OnOrOffMenu(typeof(DailyQuestNPCUI));
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		PopupAnimation(visibleScale, MenuTweenState.Visible);
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		forceShowInfo = false;
		yield return null;
		PopupAnimation(hiddenScale, MenuTweenState.Hidden);
	}

	private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState)
	{
		tweenState = MenuTweenState.Tweening;
		transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setCompletionHandler(tween =>
		{
			tweenState = newState;
			if (newState == MenuTweenState.Hidden)
			{
				gameObject.SetActive(false);
			}
		}).start();
	}
}
