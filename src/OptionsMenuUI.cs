/*
 * Drives the in-world options menu: a middle button group that scales in and out, top and bottom
 * bars that slide on and off the screen edges, a favorite-world toggle with a ring of coloured
 * segments, and buttons that swap to other menus or leave the world. SetupMenu must run first,
 * since it builds the ring, sizes the veils and computes the shared static positions that every
 * later show and hide tweens toward. DoVisualRefresh then snaps the groups to their hidden state,
 * so the show animation always starts from off-screen. The middle-group tween alone carries the
 * completion handler, so tweenState reaches Visible or Hidden only when that scale tween ends.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options main menu UI.
/// This menu contains all of the other menus, and can be accessed at any time.
/// </summary>
public class OptionsMenuUI : BaseMenuUI
{
    /// <summary>
    /// Scale the middle group shrinks to when hidden; also compared against the target scale to
    /// tell a hide from a show.
    /// </summary>
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;

    private ITween<Vector3> midGroupTween;
    private ITween<Vector3> topGroupTween;
    private ITween<Vector3> bottomGroupTween;
    /// <summary>
    /// Static, so every instance shares these positions; SetupMenu overwrites them each time it
    /// runs.
    /// </summary>
    private static Vector2 topVisiblePos;
    private static Vector2 bottomVisiblePos;
    private static Vector2 topHiddenPos;
    private static Vector2 bottomHiddenPos;

    public CanvasGroup favoriteListFullNotification;
    public Sprite favoriteOn, favoriteOff, favoriteError;
    /// <summary>
    /// Nullable so that "not yet known" is distinct from false; GetWorldFavoriteStatus is what sets
    /// it.
    /// </summary>
    private bool? isFavorite;
    private bool fakeState = false;
    public Color colorOn, colorOff, onError;

    private Button shopButton;
    private RectTransform shopNewBadge;
    private TextMeshProUGUI shopNewText;

    private Button favoriteButton;
    private TextMeshProUGUI tapToFavoriteText;
    private TextMeshProUGUI currentWorldText;
    private TextMeshProUGUI worldNameText;
    private TextMeshProUGUI playerAmountText;
    /// <summary>
    /// Rich-text prefix that draws a glyph from another font asset in front of the player count.
    /// </summary>
    private const string playerAmountTextTags = "<font=\"Font-Icons SDF\" material=\"Font-Icons SDF - Blue Planet Text\">i</font> ";

    public GameObject ringPart;
    
    private Image notificationIcon;
    private RectTransform topGroup;
    private RectTransform bottomGroup;
    private RectTransform midGroup;
    private static AlphaTweenableMenu alphaTweens;

    private GameObject adminPanelButton;
    private TextMeshProUGUI textAdminTools;

    private bool isFavoriteInventoryFull = false;
    private Coroutine inventoryFullNotificationRoutine;

    /// <summary>
    /// Both factors are reset to 1 in SetupMenu on screens that are not small, so later code can
    /// multiply by them unconditionally.
    /// </summary>
    public float smallScreenScale = 1.2f;
    public float smallScreenScaleTopAndBottom = 1.35f;

    protected override void FindOwnComponents()
    {
        favoriteButton = FindComponent<Button>(transform, "TopGroup/ScaleGroup/FavoriteButton");
        
        shopButton = FindComponent<Button>(transform, "MidGroup/ShopButton");
        // The badge and its label are looked up under the shop button, so the shop button must be
        // resolved first.
        shopNewBadge = FindComponent<RectTransform>(shopButton.transform, "NewStuffBadge");
        shopNewText = FindComponent<TextMeshProUGUI>(shopNewBadge.transform, "TextNewStuff");

        tapToFavoriteText = FindComponent<TextMeshProUGUI>(transform, "TopGroup/ScaleGroup/TapToAddText");
        currentWorldText = FindComponent<TextMeshProUGUI>(transform, "TopGroup/ScaleGroup/CurrentWorldText");
        worldNameText = FindComponent<TextMeshProUGUI>(transform, "TopGroup/ScaleGroup/WorldNameText");
        playerAmountText = FindComponent<TextMeshProUGUI>(transform, "TopGroup/ScaleGroup/WorldPlayerAmountText");

        notificationIcon = FindComponent<Image>(transform, "MidGroup/NotificationIcon");
        topGroup = FindComponent<RectTransform>(transform, "TopGroup");
        midGroup = FindComponent<RectTransform>(transform, "MidGroup");
        bottomGroup = FindComponent<RectTransform>(transform, "BottomGroup");

        adminPanelButton = FindGameObject("MidGroup/AdminToolsButton");
        textAdminTools = FindComponent<TextMeshProUGUI>("MidGroup/AdminToolsButton/TextAdminTools");
    }

    protected override void SetupMenu(int width, int height)
    {
        // note: do not alter scale factor depending on aspect ratio - this spacing works well for all aspect ratios
        float localScaleFactor = globalScaleFactorForMenus;
        // The root is scaled by the global menu factor; all child sizes below are therefore in
        // unscaled local units.
        visibleScale = new Vector3(localScaleFactor, localScaleFactor, 1.0f);
        transform.localScale = visibleScale;

        // Stored statically so the static UseAlphaTweens can reach it without an instance.
        alphaTweens = AlphaTweenableMenu.SetupGenericAlphaTweenableMenuComponent(transform, 0.35f);

        TextMeshProUGUI textPlayerInfo = FindComponent<TextMeshProUGUI>("MidGroup/TextPlayerInfo");
        textPlayerInfo.text = TextManager.GetText("Player Info");
        TextMeshProUGUI textRespawn = FindComponent<TextMeshProUGUI>("MidGroup/TextRespawn");
        textRespawn.text = TextManager.GetText("Respawn");
        TextMeshProUGUI textExitWorld = FindComponent<TextMeshProUGUI>("MidGroup/TextExitWorld");
        textExitWorld.text = TextManager.GetText("Exit World");
        TextMeshProUGUI textSettings = FindComponent<TextMeshProUGUI>("MidGroup/TextSettings");
        textSettings.text = TextManager.GetText("Settings");
        TextMeshProUGUI textBack = FindComponent<TextMeshProUGUI>("BottomGroup/TextBack");
        textBack.text = TextManager.GetText("Back");
        
        Transform ringRoot = FindComponent<Transform>(transform, "TopGroup/ScaleGroup/FavButtonBG");
        Transform TargetRingTransform = ringRoot;
        float angle = 0;
        // Thirteen segments spaced evenly around a circle, about 27.69 degrees apart.
        float angleStep = 360 / 13.0f;
        for (int i = 0; i < 13; i++)
        {
            GameObject go = Instantiate(ringPart);
            go.transform.SetParent(TargetRingTransform);

            float rads = angle * Mathf.PI / 180;
            go.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            // Segment i sits on a radius of 25 measured clockwise from straight up; for i = 1 the
            // angle is about 27.69 degrees, giving roughly (11.62, 22.14). Each segment is then
            // rotated by -angle so it stays tangent to the ring.
            go.transform.localPosition = new Vector3(Mathf.Sin(rads) * 25, Mathf.Cos(rads) * 25, 0);
            go.transform.eulerAngles = new Vector3(0, 0, -angle);
            angle += angleStep;
        }

        // we need to set width of top and bottom veils, as they are stretched to fit rotated child lines (and now the screen was wider)
        // this really is the only place where we need it
        float rotationScreenWidth = width / globalScaleFactorForMenus;

        RectTransform topVeil = FindComponent<RectTransform>("TopGroup/TopVeil");
        topVeil.sizeDelta = new Vector2(rotationScreenWidth, topVeil.sizeDelta.y);
        RectTransform topLine = FindComponent<RectTransform>("TopGroup/TopLine");
        topLine.sizeDelta = new Vector2(rotationScreenWidth, topLine.sizeDelta.y);
        RectTransform bottomVeil = FindComponent<RectTransform>("BottomGroup/BottomVeil");
        bottomVeil.sizeDelta = new Vector2(rotationScreenWidth, bottomVeil.sizeDelta.y);
        RectTransform bottomLine = FindComponent<RectTransform>("BottomGroup/BottomLine");
        bottomLine.sizeDelta = new Vector2(rotationScreenWidth, bottomLine.sizeDelta.y);

        SetCurrentWorldText();
        worldNameText.text = ControllerHelper.worldController.world.worldName;

        // The ring segments must already exist at this point, because SetFavoriteButtonStatus
        // colours every child of the ring root.
        SetFavoriteButtonStatus();

        // for small screen
        if (IsSmallScreen())
        {
            List<RectTransform> topAndBottomGroupRects = new List<RectTransform>();
            topAndBottomGroupRects.Add(FindComponent<RectTransform>(transform, "TopGroup/ScaleGroup"));
            topAndBottomGroupRects.Add(FindComponent<RectTransform>(transform, "BottomGroup/ButtonBack"));
            topAndBottomGroupRects.Add(textBack.rectTransform);
            for (int i = 0; i < topAndBottomGroupRects.Count; i++)
            {
                RectTransform topOrBottomRT = topAndBottomGroupRects[i];
                topOrBottomRT.localScale *= smallScreenScaleTopAndBottom;
            }
            RectTransform midRT = midGroup;
            midRT.localScale *= smallScreenScale;
        }
        else
        {
            smallScreenScale = smallScreenScaleTopAndBottom = 1;
        }

        // The bars are pushed outward by 65% of the extra middle scale, times the line's local
        // offset. With 1.2 that is 0.2 × 0.65 = 0.13 of topLine's position; with a factor of 1 the
        // offset is zero and the visible position is the prefab position. Only x and y are kept,
        // because the target is a Vector2.
        topVisiblePos = topGroup.localPosition + topLine.localPosition * (smallScreenScale - 1) * 0.65f;
        bottomVisiblePos = bottomGroup.localPosition + bottomLine.localPosition * (smallScreenScale - 1) * 0.65f;
        // Hidden positions centre the bar horizontally and move it 1.5 veil heights past its
        // visible y, for example 300 units for a veil 200 units tall.
        topHiddenPos = new Vector2(0, topVisiblePos.y + GetHeightInPixels(topVeil) * 1.5f);
        bottomHiddenPos = new Vector2(0, bottomVisiblePos.y - GetHeightInPixels(bottomVeil) * 1.5f);

        // The admin button is switched on only for admins and moderators; only moderators get the
        // label changed, and admins keep the prefab's label text.
        if (StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin || StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            adminPanelButton.SetActive(true);

            if (StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
            {
                textAdminTools.text = "Mod Tools";
            }
        }
    }

    public override void DoVisualRefresh()
    {
        // The notification dot shows while any achievement is still unclaimed.
        notificationIcon.gameObject.SetActive(!AchievementsUI.HaveAchievementsBeenClaimed());

        ItemPacks.CheckNewItems();

        if (ItemPacks.newItemPacks.Count > 0)
        {
            // New packs are summed across all categories. The badge shows only when that total is
            // above zero, because a category key may hold an empty list.
            int stuffCount = 0;

            foreach (KeyValuePair<string, List<ItemPacks.ItemPack>> category in ItemPacks.newItemPacks)
            {
                stuffCount += category.Value.Count;
            }

            if (stuffCount > 0)
            {
                shopNewBadge.gameObject.SetActive(true);

                shopNewText.text = stuffCount + TextManager.GetText(" New Packs ");
            }
            else
            {
                shopNewBadge.gameObject.SetActive(false);
            }
        }
        else
        {
            shopNewBadge.gameObject.SetActive(false);
        }

        // Snapping to the hidden state here makes the show tweens start from off-screen, not from
        // wherever the last animation left the groups.
        midGroup.localScale = hiddenScale;
        topGroup.localPosition = topHiddenPos;
        bottomGroup.localPosition = bottomHiddenPos;

        playerAmountText.text = playerAmountTextTags + (NetworkPlayers.GetNetworkPlayersCount() + 1);

        // Refreshed on every visual refresh, since the lock owner can change while the menu is
        // closed.
        SetCurrentWorldText();
    }
    
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waits one frame before starting the tweens.
        yield return null;
        // The delegate captures nothing; it reaches the menu through the tween context set by
        // setContext(this).
        Action<ITween<Vector3>> completionHandler = delegate (ITween<Vector3> tween)
        {
            OptionsMenuUI menu = (OptionsMenuUI)tween.context;
            menu.HideCompleted();
        };
        OptionsMenuUIAnimation(hiddenScale, topHiddenPos, bottomHiddenPos, MenuTweenState.Hidden, false, completionHandler);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> completionHandler = delegate (ITween<Vector3> tween)
        {
            OptionsMenuUI menu = (OptionsMenuUI)tween.context;
            menu.ShowCompleted();
        };
        // The middle group returns to a uniform smallScreenScale, which is 1 unless SetupMenu
        // found a small screen.
        OptionsMenuUIAnimation(Vector3.one * smallScreenScale, topVisiblePos, bottomVisiblePos, MenuTweenState.Visible, false, completionHandler);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// With forced set, running tweens are stopped and the end state is applied at once; otherwise
    /// new tweens start from the current scale and positions.
    /// </summary>
    private void OptionsMenuUIAnimation(Vector3 newLocalScale, Vector3 topPos, Vector3 bottomPos, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        // from is optional. If not specified, scale will start at the current position.
        if (forced)
        {
            tweenState = newState;
            // before tweening, stop any existing tweens so that we don't create new ones
            // this could occur if player rapidly taps the menu button
            if (midGroupTween != null)
            {
                midGroupTween.stop(true);
            }
            if (topGroupTween != null)
            {
                topGroupTween.stop(true);
            }
            if (bottomGroupTween != null)
            {
                bottomGroupTween.stop(true);
            }
            midGroup.localScale = newLocalScale;
            topGroup.localPosition = topPos;
            bottomGroup.localPosition = bottomPos;
        }
        else
        {
            // do alpha tweens before positional tweens, since alpha tweens refer to existing position/scale data
            // and also determine whether or not to set any positional tweens
            alphaTweens.TweenIfRequired(newLocalScale == hiddenScale);
            tweenState = MenuTweenState.Tweening;
            // Hiding takes 0.15 s and showing takes 0.4 s for the middle group, while the bars
            // always slide for 0.25 s. Only this tween gets doAfterTween, so its end decides when
            // the state changes.
            midGroupTween =
                midGroup.ZKlocalScaleTo(newLocalScale, newLocalScale == hiddenScale ? 0.15f : 0.4f).
                         setContext(this).
                         setCompletionHandler(doAfterTween);
            midGroupTween.start();
            topGroupTween = topGroup.ZKlocalPositionTo(topPos, 0.25f);
            topGroupTween.start();
            bottomGroupTween = bottomGroup.ZKlocalPositionTo(bottomPos, 0.25f);
            bottomGroupTween.start();
        }
    }
    
    public static void UseAlphaTweens()
    {
        // Null until SetupMenu has run at least once, so other menus can call this before the
        // options menu exists.
        if (alphaTweens != null)
        {
            alphaTweens.UseAlphaTween();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // Deactivation happens only after the hide tween has finished, so the animation stays
        // visible.
        gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    private void ClosePopup()
    {
        // Toggles this menu through the root UI; the close animation comes from there.
        ControllerHelper.rootUI.OnOrOffMenu(typeof(OptionsMenuUI));
    }

    private void SetCurrentWorldText()
    {
        // A null helper means the world has no lock.
        if (ControllerHelper.worldController.world.GetLockWorldHelper() == null)
        {
            currentWorldText.text = TextManager.GetText("NO WORLD LOCK");
        }
        else
        {
            string ownerOfLockText = TextManager.GetText("WORLD LOCK OWNER: ");
            
            // When the lock belongs to the configured master owner ID, the configured master name
            // is shown in place of the owner name stored on the lock.
            if (ControllerHelper.worldController.world.GetLockWorldHelper().GetPlayerWhoOwnsLockId() == ConfigData.lockMasterUserOwnerID)
            {
                currentWorldText.text = ownerOfLockText + ConfigData.masterUserName;
                return;
            }

            currentWorldText.text = ownerOfLockText + ControllerHelper.worldController.world.GetLockWorldHelper().GetPlayerWhoOwnsLockName();
        }
    }

    /// <summary>
    /// Shows the world's average rating and how many have rated it, e.g. "Rating: 4.5 (2)",
    /// on the rating label when the menu has one.
    /// </summary>
    public void SetRatingText()
    {
        Transform ratingLabel = transform.Find("TopGroup/ScaleGroup/WorldRatingText");
        // The label is optional; without it the method returns and changes nothing.
        if (ratingLabel == null)
        {
            return;
        }

        List<World.WorldRating> ratings = ControllerHelper.worldController.world.worldRatings;
        float sum = 0f;
        for (int i = 0; i < ratings.Count; i++)
        {
            sum += ratings[i].rating;
        }

        // Two ratings of 4 and 5 give 9 / 2 and produce "4.5 (2)". With no ratings the average is
        // forced to 0, giving "0.0 (0)" and avoiding a division by zero. The translated format
        // string must keep both placeholders.
        ratingLabel.GetComponent<TextMeshProUGUI>().text = string.Format(TextManager.GetText("Rating: {0} ({1})"), (ratings.Count > 0 ? sum / ratings.Count : 0f).ToString("0.0"), ratings.Count);
    }

   /// <summary>
   /// Only records what it is given; it does not touch the button visuals.
   /// </summary>
   public void GetWorldFavoriteStatus(bool isFavorite, bool isFavoriteWorldInventoryFull)
    {
        this.isFavorite = isFavorite;
        isFavoriteInventoryFull = isFavoriteWorldInventoryFull;
    }

    IEnumerator ShowInventoryFullNotification()
    {
        // Runs only when the favorite list is at or above the limit; otherwise the coroutine ends
        // at once.
        if (StaticPlayer.playerData.FavoriteWorldList.Count >= ConfigData.favoriteWorldListMaxCount)
        {
            favoriteButton.GetComponent<Image>().sprite = favoriteError;
            SetRingColor(onError);
            // The notification fades from fully opaque to transparent over 2 seconds, matching the
            // wait below, after which the button and ring go back to the off look.
            var flashFadeOut = favoriteListFullNotification.ZKalphaTo(0, 2f);
            flashFadeOut.setFrom(1.0f);
            flashFadeOut.start();
            yield return new WaitForSeconds(2);
            favoriteButton.GetComponent<Image>().sprite = favoriteOff;
            SetRingColor(colorOff);
        }

    }

    private void SetFavoriteButtonStatus()
    {
        string worldName = ControllerHelper.worldController.world.worldName;
        // Membership is tested by world name, so the list stores names.
        if (StaticPlayer.playerData.FavoriteWorldList.Contains(worldName))
        {
            favoriteButton.GetComponent<Image>().sprite = favoriteOn;
            tapToFavoriteText.text = "world added to favorites\ntap to remove";
            SetRingColor(colorOn);
        }
        else
        {
            favoriteButton.GetComponent<Image>().sprite = favoriteOff;
            tapToFavoriteText.text = "tap to add to favorites";
            SetRingColor(colorOff);
        }
    }

    private void SetWorldAsFavorite()
    {
        string worldName = ControllerHelper.worldController.world.worldName;

        // Three outcomes: an existing favorite is removed, a new one is added if the list has
        // room, otherwise the full-list flash plays. In both list changes the local list is
        // updated before the message is sent, and the button visuals are refreshed afterwards.
        if (StaticPlayer.playerData.FavoriteWorldList.Contains(worldName))
        {
            StaticPlayer.playerData.FavoriteWorldList.Remove(worldName);
            OutgoingMessages.RemoveFromFavoriteWorld();
            SetFavoriteButtonStatus();
        }
        else if (StaticPlayer.playerData.FavoriteWorldList.Count < ConfigData.favoriteWorldListMaxCount)
        {           
            StaticPlayer.playerData.FavoriteWorldList.Add(worldName);
            OutgoingMessages.SetFavoriteWorld();
            SetFavoriteButtonStatus();
        }
        else
        {
            // Stopping the previous flash before starting a new one means rapid taps restart the
            // 2-second sequence; two flashes never run against each other.
            if(inventoryFullNotificationRoutine != null)
            {
                StopCoroutine(inventoryFullNotificationRoutine);
            }

             // Resets the button to its normal look first, so the flash always starts from a
             // consistent state.
             SetFavoriteButtonStatus();
             inventoryFullNotificationRoutine = StartCoroutine(ShowInventoryFullNotification());
        }
    }

    private void SetRingColor(Color ringColor)
    {
        // Every child of the ring root, which includes the segments created in SetupMenu, must
        // carry an Image component.
        Transform favRingRoot = FindComponent<Transform>(transform, "TopGroup/ScaleGroup/FavButtonBG");
        
        for (int i = 0; i < favRingRoot.childCount; ++i)
        {
            favRingRoot.GetChild(i).GetComponent<Image>().color = ringColor;
        }
    }

    public override void HardwareBackButtonPressed()
    {
        // Ignored unless this menu is topmost, so a back press meant for a submenu does not close
        // the options menu.
        if (ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(OptionsMenuUI))
        {
            return;
        }

        BackButtonClicked();
    }

    public void FavoriteButtonClicked()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        SetWorldAsFavorite();
    }

    public void EnterShopButtonClicked()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.SwapToMenu(typeof(OptionsMenuUI), typeof(MainMenuShop), false);
        // The shop is fetched from the menu cache after the swap, and its first category is
        // loaded.
        MainMenuShop shop = (MainMenuShop)ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop));
        MainMenuShopLogic logic = shop.GetComponent<MainMenuShopLogic>();
        logic.LoadCategory(0);
    }

    private void AfterWWWFinished(MainMenuShopLogic logic)
    {
        logic.LoadCategory(0);
        // Clearing the callback makes it run only once per assignment.
        logic.onWWWFinished = null;
    }

    public void PlayerInfoButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // Both this menu and the target are told to use their alpha tweens before the swap starts
        // the hide and show animations.
        UseAlphaTweens();
        PlayerInfoUI.UseAlphaTweens();
        ControllerHelper.rootUI.SwapToMenu(typeof(OptionsMenuUI), typeof(PlayerInfoUI), false);
    }

    public void PlayerRespawnButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // The spawn point is reset before the respawn, so the player reappears at the world's
        // start point.
        ControllerHelper.worldController.world.ResetSpawnPositionToStartPoint();

        // With the network client disabled, the player is killed locally; otherwise a respawn
        // request is sent with the current time.
        if (ControllerHelper.worldController.isNetworkClientDisabled)
        {
            ControllerHelper.worldController.player.KillPlayer(World.BlockType.None);
        }
        else
        {
            OutgoingMessages.SendRespawn(JalvovikTime.Get());
        }

        ClosePopup();
    }

    public void ExitWorldButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        DeltaDNAHelper.Instance.lastUIAction = "Ingame menu";

        if (ControllerHelper.audioManager != null)
        {
            ControllerHelper.audioManager.FadeOutMusic();
        }

        // The loading screen goes up before the scene change begins.
        LoadingScreenController.ShowLoading("Loading", true, string.Empty, 0, true);

        SceneLoader.GoFromWorldToMainMenu();
    }

    public void SettingsButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        UseAlphaTweens();
        SettingsUI.UseAlphaTweens();
        ControllerHelper.rootUI.SwapToMenu(typeof(OptionsMenuUI), typeof(SettingsUI), false);
    }

    public void BackButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();
    }

    public void AdminToolsButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // Moderators get the mod tools; everyone else who can reach this button, meaning admins
        // given the SetupMenu check, gets the admin tools.
        if (StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
        {
            ControllerHelper.rootUI.SwapToMenu(typeof(OptionsMenuUI), typeof(ModToolsUI),false);
        }
        else
        {
            ControllerHelper.rootUI.SwapToMenu(typeof(OptionsMenuUI), typeof(AdminToolsUI),false);
        }
    }
}
