/*
 * Shows the local player's profile menu. Each time the object is enabled it spawns an off-screen
 * character preview drawn into the character slot image, then fills the country, skin color,
 * gender, statistics, VIP, experience and achievement panels from the static player data. Buttons
 * open the country and color pickers, toggle gender, or swap to the achievements, shop or options
 * menus; the pickers report back through events that feed the same SetCountryInfo and SetColorInfo
 * methods. Show and hide are scale tweens whose completion handler, reached through the tween
 * context, records the final menu state. Hiding also deactivates the object, and OnDisable then
 * destroys the preview.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;

public class PlayerInfoUI : BaseMenuUI
{
    //Text Placeholders
    public TextMeshProUGUI 	gemsCollectedText;
    public TextMeshProUGUI 	blocksDestroyedText;
    public TextMeshProUGUI 	accountAgeText;
    public TextMeshProUGUI  xpLevelProgressbarTitle;
    public TextMeshProUGUI	xpLevelText;
    public TextMeshProUGUI	nextLevelText;
    public TextMeshProUGUI	vipStatusText;
    public TextMeshProUGUI	vipDaysLeftText;
    public TextMeshProUGUI 	genderText;
    public TextMeshProUGUI 	genderButtonText;
    public Image 		    genderImage;
    public TextMeshProUGUI 	skinColorText;
    public TextMeshProUGUI 	countryNameText;
    public Image		    flagImage;

    public Image 			genderButtonTargetImage;
    public Image		    skinColorImage;

    public Progressbar xpLevelProgressbar;
    public Progressbar achievementProgressbar;
    public TextMeshProUGUI achievementProgressText;

    public Image 			characterSlotImage;
    /// <summary>
    /// Its whole root hierarchy is destroyed in OnDisable, so every enable works with a freshly
    /// created preview.
    /// </summary>
    private PlayerRenderingForUI playerRendererForUI;

    /// <summary>
    /// Holds the running show or hide tween so that a forced transition can stop it before snapping
    /// the scale.
    /// </summary>
    private ITween<Vector3> optionsMenuUITween;

    /// <summary>
    /// Filled as unlocked/total, for example 3 of 40 achievements shows "3/40".
    /// </summary>
    private readonly string achievementProgressDefaultText = "{0}/{1}";

    public Sprite maleButtonSprite;
    public Sprite femaleButtonSprite;

    public Button getVIPStatusButton;

    public Sprite maleIndicatorSprite;
    public Sprite femaleIndicatorSprite;

    public Image notificationIcon;

    /// <summary>
    /// Static so the static UseAlphaTweens can reach it without an instance; each SetupMenu call
    /// replaces it.
    /// </summary>
    private static AlphaTweenableMenu alphaTweens;

    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    /// <summary>
    /// Starting value only; SetupMenu recomputes it from the global menu scale factor.
    /// </summary>
    private Vector3 visibleScale = new Vector3(0.4f, 0.4f, 0.4f);

    void OnStart()
    {
    }

    /// <summary>
    /// Rebuilds the whole panel on every activation, so statistics, VIP time and experience are
    /// current whenever the menu opens. The preview is placed far off-screen at (-1000, -1000) and
    /// rendered into characterSlotImage. It is activated once at the end, after skin color and
    /// gender are applied, which is why those calls here pass activate as false.
    /// </summary>
    void OnEnable ()
    {
        if(ControllerHelper.worldController != null)
        {
            playerRendererForUI = ControllerHelper.worldController.CreatePlayerRenderingForUI(new Vector3(-1000, -1000, 0));

            playerRendererForUI.image = characterSlotImage;
        }

        short countryCode = StaticPlayer.playerData.countryCode;
        PlayerData.Gender gender = StaticPlayer.playerData.gender;

        SetColorInfo(ConfigData.GetSkinColor(StaticPlayer.playerData.skinColorIndex));

        SetCountryInfo(countryCode);
        SetGenderInfo(gender);
        SetStatsInfo ();
        SetVIPInfo();
        SetXPInfo();
        SetAchievementsInfo();
        if(playerRendererForUI != null) playerRendererForUI.Activate();
    }

    /// <summary>
    /// Destroying the root object rather than the component removes the entire off-screen character
    /// built in OnEnable.
    /// </summary>
    void OnDisable ()
    {
        if(playerRendererForUI != null)
        {
            Destroy(playerRendererForUI.transform.root.gameObject);
        }
    }

    /// <summary>
    /// Any gender other than Male gets the female button and indicator sprites. With activate set,
    /// the preview is re-rendered so the change shows at once.
    /// </summary>
    void SetGenderInfo(PlayerData.Gender gender, bool activate = false)
    {
        PlayerData.Gender previousGender = StaticPlayer.playerData.gender;

        genderText.text = gender.ToString();
        genderButtonText.text = gender.ToString();

        if(gender == PlayerData.Gender.Male)
        {
            genderButtonTargetImage.sprite = maleButtonSprite;
            genderImage.sprite = maleIndicatorSprite;
        }
        else
        {
            genderButtonTargetImage.sprite = femaleButtonSprite;
            genderImage.sprite = femaleIndicatorSprite;
        }

        if(activate)
        {
            playerRendererForUI.Activate();
        }
    }

    /// <summary>
    /// Also used as the OnCountryChanged handler of the country picker. When the code has no flag
    /// in the storage dictionary, the previous flag sprite stays while the name label is still
    /// updated.
    /// </summary>
    void SetCountryInfo(short countryInfo)
    {
        Dictionary<short, Sprite> flags = ControllerHelper.uiSpriteStorage.GetCountryCodesAndFullFlags();
        if(flags.ContainsKey(countryInfo))
        {
            flagImage.sprite = flags[countryInfo];
        }
        string countryName = ControllerHelper.uiSpriteStorage.GetCountryName(countryInfo);
        // Upper-casing with the invariant culture keeps the label independent of the device
        // locale.
        countryNameText.text = countryName.ToUpperInvariant();
    }

    void SetVIPInfo ()
    {
        if(StaticPlayer.playerData.IsPlayerCurrentlyVIP())
        {
            vipStatusText.text = "Active";
            vipStatusText.color = Color.green;
            // Remaining time is rounded to the nearest whole day, so 2.6 days left shows "3 Days"
            // and 2.4 shows "2 Days".
            vipDaysLeftText.text = Mathf.RoundToInt((float)(StaticPlayer.playerData.vipEndTime - JalvovikTime.Get()).TotalDays).ToString() + " Days";
        }
        else
        {
            vipStatusText.text = "Off";
            vipStatusText.color = Color.red;
            vipDaysLeftText.text = "0 Days";
        }
    }

    /// <summary>
    /// Shows progress inside the current level: ConfigData splits the total experience into the
    /// part earned within this level and the span needed to reach the next one. Example: 150 earned
    /// of a 400 span gives a bar value of 0.375 and the text "150/400".
    /// </summary>
    void SetXPInfo()
    {
        int xpLevel = StaticPlayer.playerData.experienceLevel;
        int currentLevelExperience = ConfigData.GetExperienceAmountInCurrentLevel(xpLevel, StaticPlayer.playerData.experienceAmount);
        int xpToNextLevel = ConfigData.GetExperienceAmountFromCurrentLevelToNextLevel(xpLevel);

        xpLevelText.text = xpLevel.ToString();

        bool isMaxLevel = false;
        // The top level counts as maxed only when no experience has accrued inside it.
        if(xpLevel == ConfigData.experienceMaxLevel && currentLevelExperience == 0)
        {
            isMaxLevel = true;
        }

        if(isMaxLevel)
        {
            xpLevelProgressbarTitle.text = TextManager.GetText("Max XP Level");
        }
        else
        {
            xpLevelProgressbarTitle.text = TextManager.GetText("XP To Next Level");
        }

        float progress = (float)currentLevelExperience / (float)xpToNextLevel;
        // At max level the bar is forced full whatever the ratio gave, and the ratio text is
        // cleared below.
        if(isMaxLevel) progress = 1;

        xpLevelProgressbar.currentValue = progress;

        StringBuilder sb = new StringBuilder();
        sb.Append(currentLevelExperience);
        sb.Append("/");
        sb.Append(xpToNextLevel);

        if(isMaxLevel)
        {
            nextLevelText.text = string.Empty;
        }
        else
        {
            nextLevelText.text = sb.ToString();
        }
        sb = null;

    }

    void SetAchievementsInfo()
    {
        int unlockedAchievemenets = StaticPlayer.playerData.achievementState.GetTotalAchievementsUnlocked();
        int totalAchievements = StaticPlayer.playerData.achievementState.GetTotalAchievementsCount();

        achievementProgressText.text = string.Format(achievementProgressDefaultText, unlockedAchievemenets, totalAchievements);

        // With nothing unlocked the bar is set to 0 without dividing; 10 of 40 unlocked gives
        // 0.25.
        if(unlockedAchievemenets != 0)
            achievementProgressbar.currentValue = (float)unlockedAchievemenets / (float)totalAchievements;
        else
            achievementProgressbar.currentValue = 0f;

    }

    void SetAccountInfo ()
    {

    }

    void SetStatsInfo()
    {
        if(StaticPlayer.playerData != null)
        {
            gemsCollectedText.text = StaticPlayer.playerData.GetStatistic(PlayerData.StatisticsKey.Gems_Collected).ToString();
            blocksDestroyedText.text = StaticPlayer.playerData.GetStatistic(PlayerData.StatisticsKey.Blocks_Destroyed).ToString();

            DateTime accountAge = StaticPlayer.playerData.accountAge;
            DateTime currentDay = JalvovikTime.Get();
            // The int cast truncates, so an account 5.9 days old reads "5 Days", unlike the
            // rounding used for VIP days.
            accountAgeText.text = ((int)(currentDay - accountAge).TotalDays).ToString() + " Days";
        }
    }

    /// <summary>
    /// Sets only the button sprite, a subset of what SetGenderInfo does.
    /// </summary>
    void SetGenderButton(PlayerData.Gender gender)
    {
        if(gender == PlayerData.Gender.Male)
        {
            genderButtonTargetImage.sprite = maleButtonSprite;
        }
        else
        {
            genderButtonTargetImage.sprite = femaleButtonSprite;
        }
    }

    public override void DoVisualRefresh()
    {
        // Resetting to the hidden scale lets the show tween grow from it. The notification icon is
        // shown only when AchievementsUI.HaveAchievementsBeenClaimed returns false.
        transform.localScale = hiddenScale;
        notificationIcon.gameObject.SetActive(!AchievementsUI.HaveAchievementsBeenClaimed());
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    protected override void SetupMenu(int width, int height)
    {
        float minScale = 0.35f;
        // Both x and y follow the global menu scale but never drop below 0.35, and z stays 1: a
        // factor of 0.3 gives (0.35, 0.35, 1), while 0.8 gives (0.8, 0.8, 1).
        visibleScale = new UnityEngine.Vector3(Mathf.Max(minScale, globalScaleFactorForMenus), Mathf.Max(minScale, globalScaleFactorForMenus), 1);
        transform.localScale = hiddenScale;

        alphaTweens = AlphaTweenableMenu.SetupGenericAlphaTweenableMenuComponent(transform, 0.25f);
        // The menu starts fully transparent before UseAlphaTweens is applied.
        alphaTweens.SetAlphas(0.0f);
        UseAlphaTweens();

        return;
    }

    public static void UseAlphaTweens()
    {
        if(alphaTweens != null) alphaTweens.UseAlphaTween();
    }

    /// <summary>
    /// Waits one frame, then starts the shrink tween with forced false. The handler gets the
    /// instance back from the tween context rather than capturing it, and HideCompleted deactivates
    /// the object only once the tween ends.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        System.Action<ITween<Vector3>> DoAfterTween = (tween) =>
        {
            PlayerInfoUI thisInstance = (PlayerInfoUI)tween.context;
            thisInstance.HideCompleted();
        };
        PlayerInfoAnimationSetup(hiddenScale, MenuTweenState.Hidden, false, DoAfterTween);

    }

    /// <summary>
    /// Deactivating the object triggers OnDisable, which destroys the preview.
    /// </summary>
    void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        System.Action<ITween<Vector3>> DoAfterTween = (tween) =>
        {
            PlayerInfoUI thisInstance = (PlayerInfoUI)tween.context;
            thisInstance.ShowCompleted();
        };
        PlayerInfoAnimationSetup(visibleScale, MenuTweenState.Visible, false, DoAfterTween);
    }

    void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Subscribed in OpenColorSelection; passes activate as true so the preview redraws with the
    /// picked color.
    /// </summary>
    void ColorSelection_OnColorChange(HueSaturationBrightnessTint HSB)
    {
        SetColorInfo (HSB, true);
    }

    /// <summary>
    /// Only colors found in ConfigData's skin color list (index not -1) change anything; any other
    /// color leaves the UI as it was. The material takes the tint color, while the image color is
    /// converted from hue, saturation and brightness. The slot label is one-based, so index 0 shows
    /// "Slot 1".
    /// </summary>
    void SetColorInfo(HueSaturationBrightnessTint HSB, bool activate = false)
    {
        int index = ConfigData.GetSkinColorIndex(HSB);
        if(index != -1)
        {
            skinColorImage.material.SetColor("_Color", HSB.tintColor);
            skinColorImage.color = Functions.HSLToColor(HSB.hue, HSB.saturation, HSB.brightness);

            if(activate)
            {
                playerRendererForUI.Activate();
            }

            skinColorText.text = "Slot " + (index + 1);
        }
    }

    /// <summary>
    /// The forced path stops any running tween and snaps the scale and state at once. Otherwise the
    /// state becomes Tweening until the completion handler sets the final state.
    /// </summary>
    void PlayerInfoAnimationSetup(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;

            if (this.optionsMenuUITween != null)
            {
                this.optionsMenuUITween.stop(true);
            }

            this.transform.localScale = newLocalScale;
        }
        else
        {
            // The fade direction is chosen by comparing against hiddenScale, so it counts as
            // hiding only when the target is exactly that vector.
            alphaTweens.TweenIfRequired(newLocalScale == hiddenScale);
            tweenState = MenuTweenState.Tweening;
            this.optionsMenuUITween = this.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements);
            this.optionsMenuUITween.setContext(this);
            this.optionsMenuUITween.setCompletionHandler(doAfterTween);
            this.optionsMenuUITween.start();
        }
    }



    /// <summary>
    /// Reacts only when this menu is on top, so a back press meant for a picker opened over it
    /// leaves this menu open.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if(ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(PlayerInfoUI))
        {
            return;
        }

        Close();
    }

    /// <summary>
    /// Pushes the player's name-list entry and sends gender, country and skin index through
    /// OutgoingMessages.PlayerInfoUpdated. It then triggers both this menu's and the options menu's
    /// alpha tweens before swapping back to the options menu.
    /// </summary>
    public void Close()
    {
        ControllerHelper.audioManager.PlayButtonClick();

        ControllerHelper.playerNamesManager.UpdatePlayerEntryValues(
            StaticPlayer.playerData.playerId,
            StaticPlayer.theRealPlayername,
            "ZZZ",
            "FF00FF", // Color.magenta,
            StaticPlayer.playerData.countryCode,
            StaticPlayer.playerData.IsPlayerCurrentlyVIP(),
            StaticPlayer.playerData.IsPlayerCurrentlyAdmin(),
            StaticPlayer.playerData.IsPlayerCurrentlyMod(),
            StaticPlayer.playerData.IsPlayerCurrentlyInfluencer()
            );

        OutgoingMessages.PlayerInfoUpdated(StaticPlayer.playerData.gender, StaticPlayer.playerData.countryCode, StaticPlayer.playerData.skinColorIndex);

        UseAlphaTweens();
        OptionsMenuUI.UseAlphaTweens();
        ControllerHelper.rootUI.SwapToMenu(typeof(PlayerInfoUI), typeof(OptionsMenuUI), false);
    }

    public void AchievementsButtonPressed()
    {
        // Presses that ShouldWeHandleButtonPress rejects are ignored before any sound or menu
        // change.
        if(!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        // This menu and Achievement.Total are handed to AchievementsUI before the swap.
        AchievementsUI.SetupAchievementsUI(this, PlayerData.Achievement.Total);

        UseAlphaTweens();
        ControllerHelper.rootUI.SwapToMenu(typeof(PlayerInfoUI), typeof(AchievementsUI), false);
    }


     /**
     * Player Info UI,
     * Country Selection,
     * Colour Selection,
     * Gender Buttons
     */
    public void OpenCountrySelection()
    {
        // The picker is toggled on first and then fetched from the menu cache. Each call adds
        // SetCountryInfo to its OnCountryChanged event.
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(CountrySelectionUI));
        CountrySelectionUI countrySelectionUI = (CountrySelectionUI)ControllerHelper.rootUI.GetMenufromCache(typeof(CountrySelectionUI));
        countrySelectionUI.OnCountryChanged += SetCountryInfo;
    }

    public void OpenColorSelection()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(CharacterColorSelectionUI));
        CharacterColorSelectionUI csMenu = (CharacterColorSelectionUI)ControllerHelper.rootUI.GetMenufromCache(typeof(CharacterColorSelectionUI));
        // The cast result is checked through Unity's object-to-bool conversion. The picker is then
        // given the preview so it can recolor it, and this menu subscribes to its color changes.
        if(csMenu)
        {
            csMenu.SetTargetPlayer(playerRendererForUI);
            csMenu.OnColorChange += ColorSelection_OnColorChange;
        }
    }

    public void ChangeGender()
    {
        ControllerHelper.audioManager.PlayButtonClick();

        // Male becomes Female and every other value becomes Male. The shared player data is
        // written first, so both SetGenderInfo and the world player's SetGender read the new
        // value.
        if(StaticPlayer.playerData.gender == PlayerData.Gender.Male)
        {
            StaticPlayer.playerData.gender = PlayerData.Gender.Female;
        }
        else
        {
            StaticPlayer.playerData.gender = PlayerData.Gender.Male;
        }

        SetGenderInfo(StaticPlayer.playerData.gender, true);
        ControllerHelper.worldController.player.SetGender();
    }

    public void BuyVIP()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // The shop is fetched from the cache right after the swap, and category 2 is loaded
        // through its MainMenuShopLogic component.
        ControllerHelper.rootUI.SwapToMenu(typeof(PlayerInfoUI), typeof(MainMenuShop), false);
        MainMenuShop shop = (MainMenuShop)ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop));
        MainMenuShopLogic logic = shop.GetComponent<MainMenuShopLogic>();
        logic.LoadCategory(2);
    }

    private void AfterWWWFinished(MainMenuShopLogic logic)
    {
        logic.LoadCategory(2);
        // Clearing the callback after loading keeps it from running again.
        logic.onWWWFinished = null;
    }
}
