/*
 * Handles achievement messages from the server and inventory changes that may affect achievements.
 * The progress, level and reward handlers each read a two-int list of achievement id and value,
 * ignore any other shape, and write the result into StaticPlayer.playerData.achievementState. Only
 * after that do they refresh AchievementsUI, and only when it is the topmost menu. The inventory
 * hooks never complete an achievement locally. They compare local counts with the next threshold
 * and ask the server to re-evaluate through OutgoingMessages.SendEvaluateAchievementState.
 */
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;

/// <summary>
/// Utility class for the achievement system.
/// </summary>
public static class AchievementUtility {
    #region Incoming Message Handling

    /// <summary>
    /// Applies a progress update. For example, a payload of [5, 40] sets the achievement whose enum
    /// value is 5 to progress 40. A null list, or a list of any length other than 2, is dropped
    /// silently.
    /// </summary>
    public static void UpdateAchievementProgress(BSONObject message)
    {
        List<int> uae = message[NetStrings.AchievementProgressUpdate].int32ListValue;
        if (uae != null && uae.Count == 2)
        {
            PlayerData.Achievement achievement = (PlayerData.Achievement)uae[0];
            int progress = uae[1];

            StaticPlayer.playerData.achievementState.SetLocalAchievementProgress(achievement, progress);

            UpdateAchievementsUIIfAvailable();
        }
    }

    /// <summary>
    /// Records a completed level from [achievement id, level]. The level is cast to byte, so only
    /// values 0 to 255 pass through unchanged.
    /// </summary>
    public static void SetAchievementLevel(BSONObject message)
    {
        List<int> uae = message[NetStrings.AchievementLevelComplete].int32ListValue;
        if (uae != null && uae.Count == 2)
        {
            PlayerData.Achievement achievement = (PlayerData.Achievement)uae[0];
            int lvl = uae[1];

            StaticPlayer.playerData.achievementState.SetLocalAchievementLevel(achievement, (byte)lvl);

            // Runs after the level is stored, so the notification reads the new state. It appears
            // only when GameplayUI is on top.
            ShowNotificationsIfAvailable(achievement);

            // Special cases for linking.
            if (achievement == PlayerData.Achievement.Instagram)
            {
                // For these two achievements, reaching a level also clears the loading screen and
                // opens the matching link through Unity's OS URL handler.
                LoadingScreenController.HideLoading();
                Application.OpenURL(AchievementsUI.instagramLink);
            }
            else if (achievement == PlayerData.Achievement.Youtube)
            {
                LoadingScreenController.HideLoading();
                Application.OpenURL(AchievementsUI.youtubeLink);
            }

            UpdateAchievementsUIIfAvailable();
            // Runs whatever menu is showing, unlike the refresh above, which needs AchievementsUI
            // to be topmost.
            AchievementsUI.MarkAchievementsUnclaimed();
        }
    }

    public static void GiveAchievementReward(BSONObject currentMessage)
    {
        // The server sendt the Claim message so it is ok to remove "please wait" network block.
        LoadingScreenController.HideLoading();

        // The loading screen is hidden before this check, so even a malformed payload clears it.
        List<int> uae = currentMessage[NetStrings.AchievementRewardClaimed].int32ListValue;
        if (uae != null && uae.Count == 2)
        {
            PlayerData.Achievement achievement = (PlayerData.Achievement)uae[0];
            int lvl = uae[1];

            PlayerData pd = StaticPlayer.playerData;
            // The reward level is stored before the reward is granted. The reward is then looked
            // up by the same achievement and level.
            pd.achievementState.SetLocalAchievementRewardLevel(achievement, (byte)lvl);

            PlayerData.AchievementState.AchievementReward r = StaticPlayer.playerData.achievementState.GetReward(achievement, lvl);
            // A reward type outside these four cases grants nothing.
            switch(r.type)
            {
                case PlayerData.AchievementState.AchievementReward.AchievementRewardType.Gem:
                    pd.AddGems(r.amount);
                    break;
                case PlayerData.AchievementState.AchievementReward.AchievementRewardType.VIP:
                    pd.IncreaseVipTime(r.amount);
                    break;
                case PlayerData.AchievementState.AchievementReward.AchievementRewardType.XP:
                    pd.GiveExperience(r.amount);
                    break;
                case PlayerData.AchievementState.AchievementReward.AchievementRewardType.Item:
                    // The amount is narrowed to short for the inventory count.
                    pd.AddItemToInventory(r.itemRewardType, (short)r.amount);
                    break;
            }

            // Without a root UI, or when AchievementsUI is not topmost, the reward is granted but
            // no popup is shown.
            if (ControllerHelper.rootUI != null)
            {
                AchievementsUI achievementsUI = GetAchievementsUI();
                if (achievementsUI != null)
                {
                    // The Total achievement refreshes the whole UI and has no click action. Every
                    // other achievement refreshes only the list and animates its star when the
                    // Claim button is pressed.
                    bool total = achievement == PlayerData.Achievement.Total;
                    System.Action OnClick = null;
                    if (total == false)
                    {
                        // The closure captures the local achievement and lvl, so the star animated
                        // is the one claimed here.
                        OnClick = delegate() { achievementsUI.AnimateStar(achievement, lvl); };
                        achievementsUI.UpdateAchievementList();
                    }
                    else
                    {
                        achievementsUI.UpdateWholeUI();
                    }

                    // For Total the text quotes the amount required for this level. For example, a
                    // requirement of 10 reads "Here's a prize for gathering 10 Achievement Stars."
                    string message = total ? string.Format("Here's a prize for gathering {0} Achievement Stars.", StaticPlayer.playerData.achievementState.GetAmountRequirementForLevel(achievement, (byte)lvl)) : TextManager.GetText("Here's a prize for completing the Achievement.");
                    AchievementClaimPopupUI.SetPopupValue(AchievementClaimPopupUI.ClaimPopupType.Claim, TextManager.GetText("Great Job!"), message, r, TextManager.GetText("Claim"), OnClick);
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(AchievementClaimPopupUI));
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ClaimPrizeShow);
                }
            }
        }
    }

    /// <summary>
    /// Reads a single int as the failure reason. Unknown and any value not listed only clear the
    /// loading screen.
    /// </summary>
    public static void HandleAchievementFailure(BSONObject currentMessage)
    {
        LoadingScreenController.HideLoading();

        PlayerData.AchievementState.AchievementFailureReason afr = (PlayerData.AchievementState.AchievementFailureReason)currentMessage[NetStrings.AchievementFailure].int32Value;
        switch(afr)
        {
            case PlayerData.AchievementState.AchievementFailureReason.Unknown:

                // If this happens then chances are we have tried to claim an achievement that is not permitted to be claimed yet as we thought or there has been an error. Either way there is no accessible solution.
                break;
            case PlayerData.AchievementState.AchievementFailureReason.RewardNoInventorySpace:
                // The popup content is set even when there is no root UI; it is only shown when
                // one exists.
                AchievementClaimPopupUI.SetPopupValue(AchievementClaimPopupUI.ClaimPopupType.GenericInfo, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), null, TextManager.GetText("Ok"));
                if (ControllerHelper.rootUI != null)
                {
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(AchievementClaimPopupUI));
                }
                break;
            case PlayerData.AchievementState.AchievementFailureReason.InvalidClaimRequest:
                AchievementClaimPopupUI.SetPopupValue(AchievementClaimPopupUI.ClaimPopupType.GenericInfo, TextManager.GetText("Claim Failed"), TextManager.GetText("You are not eligible to claim  this reward."), null, TextManager.GetText("Ok"));
                if (ControllerHelper.rootUI != null)
                {
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(AchievementClaimPopupUI));
                }
                break;
        }
    }

    #endregion

    #region Update Information

    /// <summary>
    /// Called from the PlayerData-instance anytime an item is added or removed. <see cref="PlayerData.InventoryChangedEvent"/>
    /// 
    /// The PlayerDate keeps track of if the item is added to an already occupied slot or not, and will NOT call us if
    /// the item is added to an already occupied slot.
    /// </summary>
    public static void InventoryItemAddedOrRemoved(PlayerData.InventoryKey ik) 
    {
        // Only wearable items matter here, and only while Fashionista is not yet complete.
        if(!StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Fashionista) && ik.itemType == PlayerData.InventoryItemType.WearableItem)
        {
            // If the achievements progress is not close to completion we do not need to do a check. It is not free to do that / recount the whole inventory.
            int amountRequirementForNextLevel = StaticPlayer.playerData.achievementState.GetAmountRequirementForNextLevel(PlayerData.Achievement.Fashionista);
            // This cheap pre-check avoids scanning the inventory. For example, with a requirement
            // of 20 and 15 slots, nothing else runs.
            if(amountRequirementForNextLevel <= StaticPlayer.playerData.GetCurrentSlotsCount())
            {
                InventoryControl inventoryController = ControllerHelper.gameplayUI.GetInventoryControl();
                if (inventoryController != null)
                {
                    int wearableCount = 0;
                    PlayerData.InventoryKey[] inventoryItems = inventoryController.GetInventoryItems();
                    // Checks the same requirement against the actual item array before counting
                    // wearables.
                    if (amountRequirementForNextLevel <= inventoryItems.Length)
                    {
                        for (int i = 0; i < inventoryItems.Length; i++)
                        {
                            if(inventoryItems[i].itemType == PlayerData.InventoryItemType.WearableItem)
                            {
                                wearableCount++;
                            }
                        }

                        // The server is asked to evaluate only when the local wearable count could
                        // reach the next level. The server makes the final decision.
                        if (StaticPlayer.playerData.achievementState.CouldCompleteNextLevel(PlayerData.Achievement.Fashionista, wearableCount))
                        {
                            OutgoingMessages.SendEvaluateAchievementState(PlayerData.Achievement.Fashionista);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This method is called anytime stuff are added / removed from the inventory. "<see cref="PlayerData.InventorySlotsCountAndTypesChangedEvent"/>"
    /// </summary>
    public static void InventorySlotsRefreshed() 
    {
        // Hoarder is re-evaluated whenever the recorded amount is below the current slot count.
        // For example, a recorded 30 with 31 slots sends a request, while 31 with 31 does not.
        if (StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Hoarder) == false)
        {
            int currentSlotCount = StaticPlayer.playerData.GetCurrentSlotsCount();
            if (StaticPlayer.playerData.achievementState.GetAchievementAmount(PlayerData.Achievement.Hoarder) < currentSlotCount)
            {
                OutgoingMessages.SendEvaluateAchievementState(PlayerData.Achievement.Hoarder);
            }
        }

        if (StaticPlayer.playerData.achievementState.HasCompletedAchievement(PlayerData.Achievement.Fashionista) == false)
        {
            int currentSlotCount = StaticPlayer.playerData.GetCurrentSlotsCount();
            // Fashionista is compared with the total slot count here, not the wearable count. So
            // any growth in slots past the recorded amount triggers an evaluation.
            if (StaticPlayer.playerData.achievementState.GetAchievementAmount(PlayerData.Achievement.Fashionista) < currentSlotCount)
            {
                OutgoingMessages.SendEvaluateAchievementState(PlayerData.Achievement.Fashionista);
            }
        }
    }

    #endregion

    #region Private Helpers

    /// <summary>
    /// Shows the achievement notification only when GameplayUI is the topmost menu; under any other
    /// menu it is skipped.
    /// </summary>
    private static void ShowNotificationsIfAvailable(PlayerData.Achievement achievement)
    {
        if (ControllerHelper.rootUI != null)
        {
            System.Type topType = ControllerHelper.rootUI.GetTopMostMenuItem();
            if (topType == typeof(GameplayUI))
            {
                ControllerHelper.gameplayUI.GetAchievementNotification().Show(achievement, false);
            }
        }
    }

    /// <summary>
    /// Returns AchievementsUI only when it is the topmost menu. Otherwise it returns null, even if
    /// that UI exists lower in the stack.
    /// </summary>
    private static AchievementsUI GetAchievementsUI()
    {
        if (ControllerHelper.rootUI != null)
        {
            System.Type topType = ControllerHelper.rootUI.GetTopMostMenuItem();
            if (topType == typeof(AchievementsUI))
            {
                AchievementsUI achievementsUI = ControllerHelper.rootUI.GetUIElementOfType<AchievementsUI>();
                return achievementsUI;
            }
        }
        return null;
    }

    private static void UpdateAchievementsUIIfAvailable()
    {
        AchievementsUI achievementsUI = GetAchievementsUI();
        if (achievementsUI != null)
        {
            achievementsUI.UpdateWholeUI();
        }
    }

    #endregion
}
