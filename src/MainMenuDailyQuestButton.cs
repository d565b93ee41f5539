/*
 * Drives the main menu's daily quest button: it decides whether the button is shown, writes a
 * status line into its timer text, and spins its glow every frame. SetText calls CanBeEnabled and
 * then scans the player's daily quest holders. DailyQuestButtonPressed hands back a callback that
 * opens the daily quest world through the main menu.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuDailyQuestButton : MonoBehaviour
{
    private const float glowRotationSpeed = -10f;

    public TextMeshProUGUI timerText;

    public Image iconImage;

    public RectTransform glowParent;

    public MainMenuDailyQuestButton()
    {
    }

    /// <summary>
    /// Before the tutorial quests are completed, the button is enabled only while the ongoing
    /// tutorial quest is the last one in the list. For example, with three tutorial quests it
    /// appears only while the third is ongoing. After that, it is enabled whenever daily quest
    /// holders exist.
    /// </summary>
    public bool CanBeEnabled()
    {
        if (!StaticPlayer.playerData.isTutorialQuestsCompleted)
        {
            List<DailyQuest> tutorialQuests = DailyQuestGiver.GetTutorialQuests();
            if (tutorialQuests != null && tutorialQuests.Count > 0 && StaticPlayer.playerData.GetOnGoingTutorialQuest() != null)
            {
                DailyQuest dailyQuest = tutorialQuests[tutorialQuests.Count - 1];
                if (StaticPlayer.playerData.GetOnGoingTutorialQuest().GetID().Equals(dailyQuest.GetID()))
                {
                    return true;
                }
            }
        }
        else if (StaticPlayer.playerData.GetDailyGuestHolders() != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a closure rather than acting, so the caller can attach it to a click; with a null
    /// menu the closure does nothing.
    /// </summary>
    public Action DailyQuestButtonPressed(MainMenuLogic mainMenu)
    {
        return () => {
            if (mainMenu != null)
            {
                mainMenu.ClickJoinWorldFromMainMenu(TextManager.GetText("DAILYQUEST"), string.Empty);
            }
        };
    }

    public void SetText()
    {
        // The status text starts hidden and is shown only when a holder below has something to
        // report.
        this.timerText.gameObject.SetActive(false);
        if (this.CanBeEnabled())
        {
            base.gameObject.SetActive(true);
            PlayerData.DailyQuestHolder[] dailyGuestHolders = StaticPlayer.playerData.GetDailyGuestHolders();
            if (dailyGuestHolders != null)
            {
                for (int i = 0; i < dailyGuestHolders.Length; i++)
                {
                    if (dailyGuestHolders[i] != null)
                    {
                        if (dailyGuestHolders[i].currentQuest != null)
                        {
                            if (dailyGuestHolders[i].currentQuest.IsQuestCompleted())
                            {
                                this.timerText.gameObject.SetActive(true);
                                this.timerText.text = TextManager.GetText("Quest Completed!");
                                return;
                            }
                        }
                        else if (dailyGuestHolders[i].nextTimeSlotIsAvailable < DateTime.UtcNow)
                        {
                            this.timerText.gameObject.SetActive(true);
                            this.timerText.text = TextManager.GetText("New Available!");
                        }
                    }
                }
            }
            else
            {
                base.gameObject.SetActive(false);
            }
        }
        else
        {
            base.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (this.glowParent != null && this.glowParent.gameObject.activeSelf)
        {
            // Rotates about the z axis at 10 degrees per second clockwise, independent of frame
            // rate through deltaTime.
            this.glowParent.Rotate(Vector3.forward * Time.deltaTime * -10f);
        }
    }
}
