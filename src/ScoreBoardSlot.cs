/*
 * Drives one scoreboard row built from a RectTransform. SetUIElement finds the row's child widgets
 * by name, SetData or ClearData store the row's values, and RefreshUI writes those values into the
 * widgets. A row uses one of three layouts chosen by ScoreBoardSlotType: Race shows time and
 * deaths, PvP shows kills, deaths and a kill/death ratio, and PvE shows a row of life icons and a
 * kill count. SetIsFinished and SetIsInThisWorld only store flags that RefreshUI reads, so they
 * must be called before it to take effect. Values and widgets are kept apart, so a slot can be
 * refilled and refreshed repeatedly.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreBoardSlot
{
    // Base gameobject
    RectTransform baseObject;

    // Sub GameObjects
    Image playerFace;
    /// <summary>
    /// Shown only by RefreshUI, for a PvE or PvP row whose PlayerData is the local player's.
    /// </summary>
    Image playerHighlight;
    TextMeshProUGUI positionLabel;
    TextMeshProUGUI nameLabel;
    TextMeshProUGUI timeLabel;
    TextMeshProUGUI deathsLabel;
    Image deathsIcon;
    TextMeshProUGUI pvpKillsLabel;
    TextMeshProUGUI pvpDeathsLabel;

    TextMeshProUGUI pvpKDLabel;

    RectTransform itemsCollectedGroup;
    TextMeshProUGUI itemsCollectedLabel;
    Image itemsCollectedIcon;

    RectTransform pveLivesLeftGroup;
    /// <summary>
    /// Copied by RefreshUI whenever pveLivesLeftGroup has fewer children than maxLives; the copies
    /// stay under the group and are reused on later refreshes.
    /// </summary>
    Image pveLivesTemplate;
    TextMeshProUGUI pveKillsLabel;
    Image pveKillsIcon;
    /// <summary>
    /// Taken from baseObject itself rather than a child; its click listeners are replaced on every
    /// SetData call.
    /// </summary>
    Button button;

    // Data
    public enum ScoreBoardSlotType
    {
        Unknown,
        Race, // User completing rounds
        PvP,
        PvE
    }
    /// <summary>
    /// Chooses which columns RefreshUI shows. Unknown, as set by ClearData, hides the Race, PvP and
    /// PvE columns alike and falls into the time branch.
    /// </summary>
    ScoreBoardSlotType type;
    string userID;
    string name;
    /// <summary>
    /// Set to -1 by the kill-based SetData overload and to double.MaxValue by ClearData.
    /// </summary>
    double timeInMilliseconds;
    /// <summary>
    /// Set to -1 by the time-based SetData overload, so it reads as unset.
    /// </summary>
    int kills;
    int deaths;
    /// <summary>
    /// Number of life icons shown for PvE; the default of -1 shows none.
    /// </summary>
    int maxLives;
    /// <summary>
    /// Compared by reference with StaticPlayer.playerData to spot the local player's row, and also
    /// used to render the face.
    /// </summary>
    PlayerData playerData;
    System.Action<string> buttonAction;

    //
    bool isInThisWorld;
    /// <summary>
    /// Both flags are read only by the PvE branch of RefreshUI: finished swaps the life icons for
    /// an exit icon, and isInThisWorld being false turns the row red.
    /// </summary>
    bool finished;

    // Colors
    readonly Color green = new Color(0.21f, 0.85f, 0.48f, 1f);
    readonly Color red = new Color(1f, 0.35f, 0.35f, 1f);

    //
    const string defaultPvpString = "{0}\n<size=40>{1}";

    // ---
    public ScoreBoardSlot(RectTransform baseObject)
    {
        // Every widget lookup happens in SetUIElement, so a slot built with a null base has no
        // widgets until SetUIElement is given a real one.
        SetUIElement(baseObject);
    }

    /// <summary>
    /// Time-based overload for Race rows; kills is set to -1. Listeners are removed first so a
    /// reused slot never fires the previous row's callback, and the lambda reads this.userID at
    /// click time.
    /// </summary>
    public void SetData(ScoreBoardSlotType type, string userID, string name, double timeInMilliseconds, int deaths, int maxLives = -1, PlayerData pd = null, System.Action<string> buttonAction = null)
    {
        this.type = type;
        this.userID = userID;
        this.name = name;
        this.timeInMilliseconds = timeInMilliseconds;
        this.kills = -1;
        this.deaths = deaths;
        this.maxLives = maxLives;
        this.playerData = pd;
        this.buttonAction = buttonAction;

        button.onClick.RemoveAllListeners();
        if(buttonAction != null)
        {
            button.onClick.AddListener(()=> { buttonAction.Invoke(this.userID); });
        }
    }

    /// <summary>
    /// Kill-based overload for PvP and PvE rows; timeInMilliseconds is set to -1, and the button is
    /// wired the same way as in the time-based overload.
    /// </summary>
    public void SetData(ScoreBoardSlotType type, string userID, string name, int kills, int deaths, int maxLives = -1, PlayerData pd = null, System.Action<string> buttonAction = null)
    {
        this.type = type;
        this.userID = userID;
        this.name = name;
        this.timeInMilliseconds = -1;
        this.kills = kills;
        this.deaths = deaths;
        this.maxLives = maxLives;
        this.playerData = pd;
        this.buttonAction = buttonAction;

        button.onClick.RemoveAllListeners();
        if (buttonAction != null)
        {
            button.onClick.AddListener(() => { buttonAction.Invoke(this.userID); });
        }
    }

    public void ClearData()
    {
        // A null action leaves the button with no listeners, while a time of double.MaxValue and
        // deaths of -1 mark the slot as empty.
        SetData(ScoreBoardSlotType.Unknown, "", "", double.MaxValue, -1, -1, null, null);
        if (this.baseObject != null)
        {
            this.baseObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reactivates the row, then sets position, colors, column visibility and the values for the
    /// row's type. The face sprite is refreshed even when there is no base object.
    /// </summary>
    public void RefreshUI(int siblingIndex = -1)
    {
        if (this.baseObject != null)
        {
            // re-enable the gameobject
            this.baseObject.gameObject.SetActive(true);

            // Update various labels
            if (siblingIndex >= 0 && type != ScoreBoardSlotType.PvE)
            {
                // Position follows sibling order: siblingIndex 0 moves the row to the top and
                // shows "1.", and index 4 shows "5.". PvE rows and a negative index get no
                // position text and keep their place.
                this.baseObject.SetSiblingIndex(siblingIndex);
                this.positionLabel.text = TextManager.GetText((siblingIndex + 1) + ".");
            }
            else
            {
                this.positionLabel.text = string.Empty;
            }

            this.nameLabel.text = name;
            playerHighlight.gameObject.SetActive(false);
            // Only PvP and PvE rows are colored here; a Race row keeps whatever color SetTextColor
            // last gave it.
            if (type == ScoreBoardSlotType.PvE || type == ScoreBoardSlotType.PvP)
            {
                if (this.playerData == StaticPlayer.playerData)
                {
                    this.nameLabel.color = green;
                    this.pveKillsLabel.color = green;
                    this.itemsCollectedLabel.color = green;
                    playerHighlight.gameObject.SetActive(true);
                }
                else
                {
                    this.nameLabel.color = Color.white;
                    this.pveKillsLabel.color = Color.white;
                    this.itemsCollectedLabel.color = Color.white;
                }
            }
            // Time (left column)
            deathsIcon.gameObject.SetActive(this.type == ScoreBoardSlotType.Race);
            deathsLabel.gameObject.SetActive(this.type == ScoreBoardSlotType.Race);
            timeLabel.gameObject.SetActive(this.type == ScoreBoardSlotType.Race);

            // PVP stuff (right column)
            pvpKillsLabel.gameObject.SetActive(this.type == ScoreBoardSlotType.PvP);
            pvpDeathsLabel.gameObject.SetActive(this.type == ScoreBoardSlotType.PvP);

            pvpKDLabel.gameObject.SetActive(this.type == ScoreBoardSlotType.PvP);

            // PVE stuff (right column)
            pveLivesLeftGroup.gameObject.SetActive(this.type == ScoreBoardSlotType.PvE);
            pveKillsLabel.gameObject.SetActive(this.type == ScoreBoardSlotType.PvE);
            pveKillsIcon.gameObject.SetActive(this.type == ScoreBoardSlotType.PvE);

            // Is PVP 
            if (type == ScoreBoardSlotType.PvP)
            {
                // The ratio falls back to the kill count when there are no deaths: 7 kills and 2
                // deaths give "3.5", and 4 kills with 0 deaths give "4.0". Each label puts its
                // caption on the first line and the value at size 40 below it.
                float kD = deaths > 0 ? (float)kills / (float)deaths : kills;
                this.pvpKDLabel.text = string.Format(defaultPvpString, "K/D", kD.ToString("0.0"));
                this.pvpKillsLabel.text = string.Format(defaultPvpString, "kills", kills.ToString());
                this.pvpDeathsLabel.text = string.Format(defaultPvpString, "deaths", deaths.ToString());
            }
            // Is PVE label
            else if (type == ScoreBoardSlotType.PvE)
            {
                // Fix lives count
                int i = 0;
                // Grows the icon group to maxLives children by copying the template, then sets one
                // icon per life. While the row is not finished, icon i is a filled skull when i <
                // deaths: with maxLives 3 and deaths 1, icon 0 is filled and icons 1 and 2 are
                // empty. When finished, icon 0 becomes the exit icon and the rest are hidden.
                for (; i < maxLives; i++)
                {
                    if (i >= pveLivesLeftGroup.childCount)
                    {
                        GameObject.Instantiate<Image>(pveLivesTemplate, pveLivesLeftGroup);
                    }

                    if (i < pveLivesLeftGroup.childCount)
                    {
                        // Normal
                        if (!finished)
                        {
                            pveLivesLeftGroup.GetChild(i).gameObject.SetActive(true);
                            if (deaths - 1 >= i)
                            {
                                pveLivesLeftGroup.GetChild(i).GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.LifeSkullFilled);
                            }
                            else
                            {
                                pveLivesLeftGroup.GetChild(i).GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.LifeSkullEmpty);
                            }
                        }
                        // Finished
                        else
                        {
                            // Show exit icon for the first life
                            if (i == 0)
                            {
                                pveLivesLeftGroup.GetChild(i).gameObject.SetActive(true);
                                pveLivesLeftGroup.GetChild(i).GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.ExitIcon);
                            }
                            // Hide the other lives
                            else
                            {
                                pveLivesLeftGroup.GetChild(i).gameObject.SetActive(false);
                            }
                        }
                    }

                }
                // Continues from where the first loop stopped and hides icons beyond maxLives,
                // such as copies made for an earlier, larger maxLives.
                for (; i < pveLivesLeftGroup.childCount; i++)
                {
                    pveLivesLeftGroup.GetChild(i).gameObject.SetActive(false);
                }

                this.pveKillsLabel.text = this.kills.ToString();
                // All lives lost
                if (!finished)
                {
                    // Red overrides the green or white set above. With maxLives 3 and deaths 3 the
                    // difference is 0, so the row turns red; with deaths 2 it turns red only if
                    // the player is not in this world. Finished rows keep their earlier color.
                    if (maxLives - deaths <= 0)
                    {
                        this.nameLabel.color = red;
                        this.pveKillsLabel.color = red;
                        this.itemsCollectedLabel.color = red;
                    }
                    else
                    {
                        if (!isInThisWorld)
                        {
                            this.nameLabel.color = red;
                            this.pveKillsLabel.color = red;
                            this.itemsCollectedLabel.color = red;
                        }
                    }
                }
            }
            else
            {
                // Also reached by Unknown rows. The time is cast to int before formatting, and a
                // negative deaths count, as set by ClearData, shows "N/A".
                string timeString = TextManager.GetTimerStringFromMilliseconds((int)timeInMilliseconds);
                this.timeLabel.text = timeString;
                this.deathsLabel.text = deaths < 0 ? TextManager.GetText("<size=26>N/A") : deaths.ToString();
            }
        }
        UpdateFaceSprite();
    }

    /// <summary>
    /// The group appears only when it is requested and a sprite is given, so a null sprite hides it
    /// even when active is true. Collecting 3 of 10 items shows "3/10".
    /// </summary>
    public void SetItemsCollected(int amount, int total, Sprite itemSprite, bool active = false)
    {
        active = active && itemSprite != null;
        itemsCollectedGroup.gameObject.SetActive(active);

        if (active)
        {
            this.itemsCollectedLabel.text = string.Format("{0}/{1}", amount, total);
            this.itemsCollectedIcon.sprite = itemSprite;
        }
    }

    // ---

    public void SetIsInThisWorld(bool here)
    {
        this.isInThisWorld = here;
    }

    public void SetIsFinished(bool finished)
    {
        this.finished = finished;
    }

    // ---

    public void UpdateFaceSprite()
    {
        // Needs both the face image and PlayerData; slots without PlayerData, such as cleared
        // ones, keep their current face.
        if (playerFace != null && playerData != null)
        {
            ControllerHelper.playerRenderingForHeadImage.Activate(playerData, playerFace);
            playerFace.SetNativeSize();
        }
    }

    // ---

    public string GetPlayerID()
    {
        return userID;
    }

    public string GetPlayerName()
    {
        return name;
    }

    // ---

    internal bool HasUIElement()
    {
        return baseObject != null;
    }

    /// <summary>
    /// Widgets are found by child name under the base. The items label and icon are searched inside
    /// the ItemsCollected group, and the life template inside PveLivesLeft. A null base only clears
    /// baseObject and leaves the earlier widget references in place.
    /// </summary>
    internal void SetUIElement(RectTransform baseObject)
    {
        this.baseObject = baseObject;
        if (baseObject != null)
        {
            positionLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "PositionText");
            nameLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "PlayerNameAndClan");
            timeLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "TimeLabel");
            deathsLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "DeathsLabel");
            deathsIcon = BaseMenuUI.FindComponent<Image>(baseObject, "DeathsIcon");
            pvpKillsLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "PvpKillsLabel");
            pvpDeathsLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "PvpDeathsLabel");
            pvpKDLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "PvpKDLabel");
            itemsCollectedGroup = BaseMenuUI.FindComponent<RectTransform>(baseObject, "ItemsCollected");
            itemsCollectedLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(itemsCollectedGroup, "ItemsCollectedLabel");
            itemsCollectedIcon = BaseMenuUI.FindComponent<Image>(itemsCollectedGroup, "ItemIcon");
            pveLivesLeftGroup = BaseMenuUI.FindComponent<RectTransform>(baseObject, "PveLivesLeft");
            pveLivesTemplate = BaseMenuUI.FindComponent<Image>(pveLivesLeftGroup, "LifeIcon");
            pveKillsLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(baseObject, "PveKillsLabel");
            pveKillsIcon = BaseMenuUI.FindComponent<Image>(baseObject, "PveKillsIcon");
            playerFace = BaseMenuUI.FindComponent<Image>(baseObject, "PlayerFace");
            playerHighlight = BaseMenuUI.FindComponent<Image>(baseObject, "PlayerHighlight");
            button = baseObject.GetComponent<Button>();
        }
    }

    /// <summary>
    /// Covers only the position, name, time and PvP labels, so the PvE kills and items labels keep
    /// their color; RefreshUI later recolors the name on PvP and PvE rows.
    /// </summary>
    internal void SetTextColor(Color c)
    {
        positionLabel.color = c;
        nameLabel.color = c;
        timeLabel.color = c;
        deathsLabel.color = c;
        pvpKillsLabel.color = c;
        pvpDeathsLabel.color = c;
        pvpKDLabel.color = c;
    }

    internal RectTransform GetUIElement()
    {
        return baseObject;
    }
}
