/*
 * Builds and refreshes one row of an achievements list. Setup stores the achievement and icon,
 * finds the child UI elements by path, then calls UpdateInfo. UpdateInfo reads the player's
 * achievement state and picks one of three displays: fully completed, reward ready to claim, or in
 * progress. It then fills the progress bar, labels, prize icon and a row of stars. UpdateInfo can
 * run again to refresh the row, and it reuses the star images made on its first pass. The button
 * handlers play a click, show a loading screen and send an outgoing message, without changing the
 * slot themselves.
 */
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementSlot : MonoBehaviour 
{
    TextMeshProUGUI titleLabel = null;
    TextMeshProUGUI descriptionLabel = null;
    TextMeshProUGUI progressLabel = null;
    TextMeshProUGUI prizeLabel = null;
    TextMeshProUGUI completedLabel = null;
    TextMeshProUGUI claimButtonLabel = null;

    Image achievementIcon = null;
    Image prizeIcon = null;
    Button claimButton = null;

    /// <summary>
    /// These are resolved through TextManager once, on first use of the class; the progress text is
    /// a two-slot format filled with the current and required amounts.
    /// </summary>
    static readonly string defaultProgressText = TextManager.GetText("{0} / {1}");
    static readonly string defaultClaimText = TextManager.GetText("Claim");
    static readonly string defaultVisitText = TextManager.GetText("Visit");

    RectTransform starGroup = null;

    Progressbar progressBar = null;

    /// <summary>
    /// completed is set to true only in the maxed-out branch of UpdateInfo, and NeedsToBeHidden
    /// reads it; hasStars records that star images already exist under starGroup.
    /// </summary>
    PlayerData.Achievement achievement;
    bool completed = false;
    bool hasStars = false;

    #region Initialization

    /// <summary>
    /// Paths are relative to this slot's transform; every field here is null until this runs, so it
    /// must come before UpdateInfo.
    /// </summary>
    private void FindOwnComponents()
    {
        titleLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "Title");
        descriptionLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "Description");
        progressLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "AchievementProgressBarBG/AchievementProgressBarText");
        prizeLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "PrizeText");
        completedLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "CompletedText");

        claimButtonLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "ClaimButton/ClaimButtonText");

        achievementIcon = BaseMenuUI.FindComponent<Image>(transform, "AchievementIcon");
        prizeIcon = BaseMenuUI.FindComponent<Image>(transform, "PrizeText/PrizeIcon");

        progressBar = BaseMenuUI.FindComponent<Progressbar>(transform, "AchievementProgressBarBG");

        claimButton = BaseMenuUI.FindComponent<Button>(transform, "ClaimButton");

        starGroup = BaseMenuUI.FindComponent<RectTransform>(transform, "StarGroup");
    }

    public void Setup(PlayerData.Achievement achievement, Sprite icon)
    {
        this.achievement = achievement;
        this.completed = false;
        this.hasStars = false;
        if (gameObject != null)
        {
            FindOwnComponents();
            // A null icon hides both the icon's object and its Image component.
            achievementIcon.gameObject.SetActive(icon != null);
            achievementIcon.enabled = (icon != null);
            achievementIcon.sprite = icon;
            UpdateInfo();
        }
    }

    public void UpdateInfo()
    {
        // Listeners are cleared on every refresh so repeated UpdateInfo calls don't stack handlers
        // and fire claim or visit several times per press.
        claimButton.onClick.RemoveAllListeners();

        int amountRequirement;
        bool showStars = true;

        var maxLevel = StaticPlayer.playerData.achievementState.GetAchievementMaxLevel(achievement);
        var lastRewardLevel = StaticPlayer.playerData.achievementState.GetLastRewardLevelClaimed(achievement);

        // Maxed out: for example, with max level 3 and last claimed level 3, both sides of the
        // progress text show the level-3 requirement, the bar is full, and only the completed
        // label shows.
        if (lastRewardLevel >= maxLevel)
        {
            amountRequirement = StaticPlayer.playerData.achievementState.GetAmountRequirementForLevel(achievement, (byte)maxLevel);
            progressBar.currentValue = 1;
            progressLabel.text = string.Format(defaultProgressText, SeparateThousandsWithSpaces(amountRequirement), SeparateThousandsWithSpaces(amountRequirement));
            prizeLabel.gameObject.SetActive(false);
            claimButton.gameObject.SetActive(false);
            completedLabel.gameObject.SetActive(true);
            completed = true;
        }
        else
        {
            prizeLabel.gameObject.SetActive(true);
            completedLabel.gameObject.SetActive(false);
            // The next level is the last claimed level plus one; with level 1 claimed, the
            // requirement for level 2 is used here and in the description.
            amountRequirement = StaticPlayer.playerData.achievementState.GetAmountRequirementForLevel(achievement, (byte)(lastRewardLevel + 1));
            // Claimable: the bar is full, a green Claim button appears and the stars are hidden.
            if (StaticPlayer.playerData.achievementState.CanClaimReward(achievement, lastRewardLevel + 1))
            {
                progressBar.currentValue = 1;
                progressLabel.text = string.Format(defaultProgressText, SeparateThousandsWithSpaces(amountRequirement), SeparateThousandsWithSpaces(amountRequirement));
                prizeLabel.gameObject.SetActive(false);
                claimButton.gameObject.SetActive(true);
                claimButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.GreenButton);
                claimButtonLabel.text = defaultClaimText;

                claimButton.interactable = true;
                claimButton.enabled = true;
                claimButton.onClick.AddListener(() => ClaimPrizePressed());

                AchievementsUI.MarkAchievementsUnclaimed();
                showStars = false;
            }
            else
            {
                int amountEarned = StaticPlayer.playerData.achievementState.GetAchievementAmount(achievement);

                // For example, 250 earned of 1000 required gives 0.25.
                if (amountEarned != 0)
                    progressBar.currentValue = (float)amountEarned / (float)amountRequirement;
                else
                    progressBar.currentValue = 0;
                progressLabel.text = string.Format(defaultProgressText, SeparateThousandsWithSpaces(amountEarned), SeparateThousandsWithSpaces(amountRequirement));

                // In-progress Instagram and Youtube rows show a blue Visit button in place of
                // stars.
                if (achievement == PlayerData.Achievement.Instagram || achievement == PlayerData.Achievement.Youtube)
                {
                    claimButton.gameObject.SetActive(true);
                    claimButtonLabel.text = defaultVisitText;
                    showStars = false;

                    claimButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.BlueButton);
                    claimButton.onClick.AddListener(() => VisitWebsitePressed());
                }
                else
                {
                    claimButton.gameObject.SetActive(false);
                }
            }
            // The prize label ends up visible only when the next reward can't yet be claimed, but
            // the reward text and icon for the next level are set either way.
            prizeLabel.gameObject.SetActive(!StaticPlayer.playerData.achievementState.CanClaimReward(achievement, lastRewardLevel + 1));
            var reward = StaticPlayer.playerData.achievementState.GetReward(achievement, lastRewardLevel + 1);
            SetupPrizeLabelAndIcon(reward);
        }

        // Only Secret1 is hidden, and only until completed; the description's format slot receives
        // the requirement chosen above.
        bool needsToBeHidden = NeedsToBeHidden();

        titleLabel.text = TextManager.GetAchievementTitle(achievement, needsToBeHidden);
        descriptionLabel.text = string.Format(TextManager.GetAchievementDescription(achievement, needsToBeHidden), amountRequirement);

        if (showStars)
        {
            starGroup.gameObject.SetActive(true);
            if (!hasStars)
            {
                // One star per level up to maxLevel, gold for levels already claimed: with 2
                // claimed of 3, stars 0 and 1 are gold and star 2 is empty.
                for (int i = 0; i < maxLevel; ++i)
                {
                    // Create game objects
                    Image starImage = new GameObject().AddComponent<Image>();

                    starImage.raycastTarget = false;
                    starImage.transform.SetParent(starGroup);
                    starImage.transform.localScale = Vector2.one;
                    starImage.transform.localPosition = Vector2.zero;
                    if (i < lastRewardLevel && lastRewardLevel > 0)
                    {
                        starImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.StarGold);
                    }
                    else
                    {
                        starImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.StarEmpty);
                    }

                    starImage.SetNativeSize();
                    // If maxLevel is 0 the loop never runs and hasStars stays false.
                    hasStars = true;
                }
            }
            else
            {
                // Later refreshes only recolor the existing children, using the same gold rule as
                // on creation.
                for (int i = 0; i < starGroup.childCount; ++i)
                {
                    Image starImage = starGroup.GetChild(i).GetComponent<Image>();

                    if (i < lastRewardLevel && lastRewardLevel > 0)
                    {
                        starImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.StarGold);
                    }
                    else
                    {
                        starImage.sprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.StarEmpty);
                    }
                }
            }
        }
        else
        {
            starGroup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Levels are 1-based, so level 2 maps to child index 1. If no such star exists, the position
    /// falls back to the claim button when it is active, else to the slot itself.
    /// </summary>
    public Vector3 GetStarPositionAtLevel(int lvl)
    {
        int index = lvl - 1;

        if (index >= 0 && index < starGroup.childCount && starGroup.childCount > 0)
        {
            return starGroup.GetChild(index).position;
        }
        else if (claimButton.gameObject.activeSelf)
        {
            return claimButton.transform.position;
        }
        return transform.position;
    }

    private bool NeedsToBeHidden()
    {
        return (!completed && achievement == PlayerData.Achievement.Secret1); 
    }

    private void SetupPrizeLabelAndIcon(PlayerData.AchievementState.AchievementReward reward)
    {
        // VIP rewards take their text from AchievementsUI.GetPrizeText; every other type shows its
        // amount.
        if(reward.type == PlayerData.AchievementState.AchievementReward.AchievementRewardType.VIP)
        {
            prizeLabel.text = AchievementsUI.GetPrizeText(reward);
        }
        else
        {
            prizeLabel.text = reward.amount.ToString();
        }


        Sprite iconSprite = null;
        // A reward type outside these four cases leaves iconSprite null, yet the icon is still
        // enabled below.
        switch(reward.type)
        {
            case PlayerData.AchievementState.AchievementReward.AchievementRewardType.Gem:
                iconSprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconGem);
                break;
            case PlayerData.AchievementState.AchievementReward.AchievementRewardType.VIP:
                iconSprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconVIP);
                break;
            case PlayerData.AchievementState.AchievementReward.AchievementRewardType.XP:
                iconSprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconXP);
                break;
            case PlayerData.AchievementState.AchievementReward.AchievementRewardType.Item:
                iconSprite = ControllerHelper.uiSpriteStorage.GetAchievementSprite(UISpriteStorage.AchievementSprite.RewardIconItem);
                break;
        }
        prizeIcon.gameObject.SetActive(true);
        prizeIcon.enabled = true;
        prizeIcon.sprite = iconSprite;
        prizeIcon.SetNativeSize();
    }

    private string SeparateThousandsWithSpaces(int src)
    {
        // The invariant format is cloned because it is read-only, then given a space separator and
        // no decimals, so 1234567 becomes "1 234 567".
        System.Globalization.NumberFormatInfo numberFormatInfo = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
        numberFormatInfo.NumberGroupSeparator = " ";
        numberFormatInfo.NumberDecimalDigits = 0;
        return src.ToString("n", numberFormatInfo);
    }

    #endregion

    #region Data

    public bool IsCompleted() { return completed; }
    public PlayerData.Achievement GetAchievement() { return achievement; }

    #endregion

    // Events //

    private void ClaimPrizePressed()
    {
        ControllerHelper.audioManager.PlayButtonClick();

        // The level is recomputed from the current state at press time. This method neither
        // refreshes the slot nor hides the loading screen.
        int nextLevel = StaticPlayer.playerData.achievementState.GetLastRewardLevelClaimed(achievement) + 1;

        LoadingScreenController.ShowLoading("Fetching Prize");
        OutgoingMessages.SendClaimAchievementReward(achievement, nextLevel);
    }

    private void VisitWebsitePressed()
    {
        ControllerHelper.audioManager.PlayButtonClick();

        // The loading screen is shown in every case, but the trigger, sent with an amount of 1,
        // goes out only if that achievement is not yet completed.
        LoadingScreenController.ShowLoading("Confirming");
        if (achievement == PlayerData.Achievement.Instagram)
        {
            if (!StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Instagram))
            {
                OutgoingMessages.SendClientTriggerAchievement(PlayerData.Achievement.Instagram, 1);
            }
        }
        else if (achievement == PlayerData.Achievement.Youtube)
        {
            if (!StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Youtube))
            {
                OutgoingMessages.SendClientTriggerAchievement(PlayerData.Achievement.Youtube, 1);
            }
        }
    }
}
