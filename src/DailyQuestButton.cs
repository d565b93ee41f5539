/*
 * Drives one slot of the daily quest board. It picks a player-data quest holder by questIndex and
 * switches its layers, labels, icons and progress bar between an available slot, a waiting slot
 * with a countdown, and an active quest. SetupQuestSlot draws the slot and records questIndex and
 * shownProgress, and Update compares the live quest with what was drawn and redraws when they
 * differ. Handlers added in Start send requests through OutgoingMessages, open a discard
 * confirmation popup, or hand the slot's quest to DailyQuestNPCUI and open that menu. Every
 * handler reads questIndex, which only SetupQuestSlot sets.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static PlayerData;

public class DailyQuestButton : MonoBehaviour
{
    public GameObject getNewQuestLayer;
    public GameObject waitForNextQuestLayer;
    public GameObject completeQuestButton;

    public GameObject questInfoGroup;

    public TextMeshProUGUI questTitleLabel;
    public TextMeshProUGUI questinfoLabel;
    public TextMeshProUGUI waitforNextQuestTime;
    public TextMeshProUGUI prizeValueText;
    public TextMeshProUGUI progressValueText;

    public Progressbar progressBar;

    public Image prizeImage;
    public Image questIcon;

    public Button discardQuestButton;
    public Button startNewQuestButton;

    public GameObject questReceivedBot;
    public GameObject questAvailableBot;

    /// <summary>
    /// Slot position in the player's daily quest holders; stays 0 until SetupQuestSlot runs.
    /// </summary>
    private int questIndex;
    /// <summary>
    /// Progress value drawn by the last SetupQuestSlot for an active quest, compared in Update to
    /// spot changes.
    /// </summary>
    private int shownProgress;

    void Start()
    {
        // Listeners are added once in Start rather than in OnEnable, which can run each time the
        // slot is shown, so a click does not fire a handler more than once.
        startNewQuestButton.onClick.AddListener(StartNewQuest);
        discardQuestButton.onClick.AddListener(DiscardQuest);

        GetComponent<Button>().onClick.AddListener(ShowDetailedInfo);
        // completeQuestButton is held as a GameObject, so its Button component is fetched to
        // attach the listener.
        completeQuestButton.GetComponent<Button>().onClick.AddListener(CompleteQuestPhase);
    }

    // The board shows each slot's daily quest when it is opened, the slot's index its place on the board
    // (offline, the player has no data yet when the board starts).
    void OnEnable()
    {
        if (StaticPlayer.playerData != null)
        {
            SetupQuestSlot(transform.GetSiblingIndex());
        }
    }

    // The slot shows its quest again when the quest's progress moves or the quest gets done.
    void Update()
    {
        // An active completeQuestButton stands for "drawn as completed". Either a completion
        // change or, say, progress moving to 4 while shownProgress is 3 triggers a redraw. A slot
        // without a current quest is not redrawn from here.
        DailyQuestHolder questHolder = StaticPlayer.playerData != null ? StaticPlayer.playerData.GetDailyQuestHolder(questIndex) : null;
        if (questHolder != null && questHolder.currentQuest != null
            && (questHolder.currentQuest.IsQuestCompleted() != completeQuestButton.activeSelf || questHolder.currentQuest.GetProgressCurrentValue() != shownProgress))
        {
            SetupQuestSlot(questIndex);
        }
    }

    void CompleteQuestPhase(){
        ControllerHelper.audioManager.PlayButtonClick();
        // The target quest is set before OnOrOffMenu runs, so DailyQuestNPCUI already holds this
        // slot's quest.
        DailyQuestNPCUI.SetTargetQuest( StaticPlayer.playerData.GetDailyQuestHolder(questIndex).currentQuest );
        ControllerHelper.rootUI.OnOrOffMenu( typeof(DailyQuestNPCUI) );
    }

    void ShowDetailedInfo()
    {
        ControllerHelper.audioManager.PlayButtonClick();

        DailyQuestHolder questholder = StaticPlayer.playerData.GetDailyQuestHolder(questIndex);
        // The target is set even for an empty slot, so DailyQuestNPCUI can receive null before the
        // checks below decide whether to open the menu.
        DailyQuestNPCUI.SetTargetQuest(questholder.currentQuest);

        // For an empty slot, the detail menu opens only while tutorial quests remain and the
        // ongoing tutorial quest is not the final one in GetTutorialQuests. For an active quest it
        // always opens.
        if (questholder.currentQuest == null
            && StaticPlayer.playerData != null)
        {
            if (StaticPlayer.playerData.isTutorialQuestsCompleted)
            {
                return;
            }
            else
            {
                DailyQuest ongoingQuest = StaticPlayer.playerData.GetOnGoingTutorialQuest();
                var tutorialQuests = DailyQuestGiver.GetTutorialQuests();
                // IDs are matched when CompareTo returns 0, against the last entry of the tutorial
                // list.
                if (ongoingQuest != null && ongoingQuest.GetID().CompareTo(tutorialQuests[tutorialQuests.Count - 1].GetID()) == 0)
                {

                    return;
                }
            }
        }

        ControllerHelper.rootUI.OnOrOffMenu(typeof(DailyQuestNPCUI));
    }

    void StartNewQuest()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // Only sends the request for this slot and changes nothing on screen; the slot is redrawn
        // only through OnEnable or Update.
        OutgoingMessages.GetDailyQuest(questIndex);
    }

    void DiscardQuest()
    {
        ControllerHelper.audioManager.PlayButtonClick();

        // StartDiscard and CancelDiscard are passed as the popup's two callbacks, and the discard
        // request is sent only from StartDiscard.
        BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, TextManager.GetText("Remove Quest?"),
                                    TextManager.GetText("Are You sure?\nYou want to remove this Quest?\nNext Quest available in 8 hours"),
                                    TextManager.GetText("Yeah"),
                                    TextManager.GetText("Cancel"),
                                    StartDiscard,
                                    CancelDiscard
                                    );
        ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
    }

    void StartDiscard()
    {
        // The discard for questIndex goes out first, then the popup opened in DiscardQuest is
        // toggled through the same menu call.
        OutgoingMessages.DiscardDailyQuest(questIndex);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
    }

    void CancelDiscard()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
    }

    /// <summary>
    /// If the holder for index is null, nothing is redrawn, though questIndex is still updated. An
    /// empty holder shows the get-new-quest state once now reaches nextTimeSlotIsAvailable,
    /// otherwise a countdown. A holder with a quest shows its reward, title, icon and progress.
    /// </summary>
    public void SetupQuestSlot(int index)
    {
        DailyQuestHolder questHolder = StaticPlayer.playerData.GetDailyQuestHolder(index);
        // The current time comes from JalvovikTime.Get() and is compared directly with the
        // holder's nextTimeSlotIsAvailable.
        DateTime now = JalvovikTime.Get();
        questIndex = index;

        if (questHolder != null && questHolder.currentQuest == null) {
            progressBar.gameObject.SetActive(false);
            progressValueText.gameObject.SetActive(false);
            discardQuestButton.gameObject.SetActive(false);
            questReceivedBot.SetActive(false);
            questAvailableBot.SetActive(true);

            if (now >= questHolder.nextTimeSlotIsAvailable){
                Debug.Log("Slot is available");
                getNewQuestLayer.SetActive(true);
                startNewQuestButton.gameObject.SetActive(true);
                completeQuestButton.SetActive(false);
                questIcon.sprite = ControllerHelper.uiSpriteStorage.GetDailyQuestSprite(UISpriteStorage.DailyQuestIcon.Default);
                waitForNextQuestLayer.SetActive(false);
                questInfoGroup.SetActive(false);
                questTitleLabel.text = "Quest Available";
            } else if (questHolder.nextTimeSlotIsAvailable == DateTime.MinValue) {
                Debug.Log("No quest given ever?");
                getNewQuestLayer.SetActive(true);
                startNewQuestButton.gameObject.SetActive(true);
                completeQuestButton.SetActive(false);
                waitForNextQuestLayer.SetActive(false);
                questIcon.sprite = ControllerHelper.uiSpriteStorage.GetDailyQuestSprite(UISpriteStorage.DailyQuestIcon.Default);
                questInfoGroup.SetActive(false);
                questTitleLabel.text = "Quest Available";

            } else {
                Debug.Log("Quest is not yet available");
                // Remaining wait is the next-available time minus now; for example, available at
                // 14:00 with now at 12:30 leaves 1 hour 30 minutes for ParseTimespan to format.
                TimeSpan timeLeft = questHolder.nextTimeSlotIsAvailable - now;
                string timeleftString;
                getNewQuestLayer.SetActive(false);
                waitForNextQuestLayer.SetActive(true);

                timeleftString = TextManager.ParseTimespan(timeLeft, 2, true, true, true, true);
                waitforNextQuestTime.text = timeleftString;
            }
        } else if (questHolder != null) {
            discardQuestButton.gameObject.SetActive(true);
            questReceivedBot.SetActive(true);
            questAvailableBot.SetActive(false);

            questIcon.sprite = ControllerHelper.uiSpriteStorage.GetDailyQuestSprite(UISpriteStorage.DailyQuestIcon.Default);
            waitForNextQuestLayer.SetActive(false);
            getNewQuestLayer.SetActive(true);
            startNewQuestButton.gameObject.SetActive(false);
            Debug.Log(questHolder.currentQuest.GetName() + " Progress " + questHolder.currentQuest.GetQuestProgress());

            // Picks the reward icon by prize type; any prize type outside these four cases keeps
            // whatever sprite prizeImage already had.
            switch (questHolder.currentQuest.GetPrizeType())
            {
                case DailyQuest.PrizeType.GEM:
                    prizeImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconGem);
                    break;
                case DailyQuest.PrizeType.VIP:
                    prizeImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconVIP);
                    break;
                case DailyQuest.PrizeType.XP:
                    prizeImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconXP);
                    break;
                case DailyQuest.PrizeType.InventoryItem:
                    prizeImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconItem);
                    break;
            }

            // Resizes the Image to the chosen sprite's own pixel size, so each reward icon keeps
            // its drawn dimensions.
            prizeImage.SetNativeSize();
            int prizeAmount = questHolder.currentQuest.GetPrizeAmount();
            // A zero amount leaves the label as the translated "Reward: " alone; any other amount
            // is formatted with SeparateThousandsWithSpaces.
            string prizeAmountStr = prizeAmount == 0 ? string.Empty : TextManager.SeparateThousandsWithSpaces(prizeAmount);
            prizeValueText.text = TextManager.GetText("Reward: ") + prizeAmountStr;

            // Replaces the default icon set earlier in this branch with the quest's own icon.
            questIcon.sprite = questHolder.currentQuest.GetIcon();
            questTitleLabel.text = questHolder.currentQuest.GetTitle();
            // Recorded for Update, which redraws once the quest's current value moves away from
            // this number.
            shownProgress = questHolder.currentQuest.GetProgressCurrentValue();

            // A completed quest swaps its description for the complete button; Update reads that
            // button's active state as the drawn completion state.
            if (questHolder.currentQuest.IsQuestCompleted())
            {
                questInfoGroup.SetActive(false);
                completeQuestButton.SetActive(true);

                progressBar.gameObject.SetActive(true);
                progressValueText.gameObject.SetActive(true);
                // Both values are cast to float so that a partial ratio survives: 3 of 10 gives
                // 0.3, where integer division would give 0.
                progressBar.SetProgress((float)questHolder.currentQuest.GetProgressCurrentValue() / (float)questHolder.currentQuest.GetProgressMaxValue());
                progressValueText.text = TextManager.SeparateThousandsWithSpaces(questHolder.currentQuest.GetProgressCurrentValue()) + " / " + TextManager.SeparateThousandsWithSpaces(questHolder.currentQuest.GetProgressMaxValue());
            }
            else
            {
                progressValueText.gameObject.SetActive(true);
                progressBar.gameObject.SetActive(true);
                progressBar.SetProgress((float)questHolder.currentQuest.GetProgressCurrentValue() / (float)questHolder.currentQuest.GetProgressMaxValue());
                progressValueText.text = TextManager.SeparateThousandsWithSpaces(questHolder.currentQuest.GetProgressCurrentValue()) + " / " + TextManager.SeparateThousandsWithSpaces(questHolder.currentQuest.GetProgressMaxValue());
                questInfoGroup.SetActive(true);
                completeQuestButton.SetActive(false);
                questinfoLabel.text = questHolder.currentQuest.GetDescription();
            }
        }
    }
}
