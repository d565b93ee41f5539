/*
 * Drives character creation: it finds its child objects, builds one tinted button per configured
 * skin tone, scales itself in and out by tween, and holds the chosen gender and skin tone index
 * until the player confirms. SetupMenu lays out the screen. A coroutine then waits until the
 * sprite setters have enabled both preview images, hands off from the title or loading screen, and
 * may show the legal popup. Accepting copies the choices into StaticPlayer.playerData and opens
 * the country menu under a dark veil. That menu's back button leads to DoneClicked, which hides it
 * and loads the tutorial world.
 */
using Prime31.ZestKit;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the main character creation screen in which the
/// player selects their gender, skin tone, and <c>Country</c>.
/// </summary>
public class CharacterCreationUI : BaseMenuUI
{
    /// <summary>
    /// Scale of the <c>CharacterCreationUI</c> menu while it is hidden.
    /// </summary>
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;

    /// <summary>
    /// <c>MainMenu</c> logic object.
    /// </summary>
    private MainMenuLogic ourMainMenuLogic;

    /// <summary>
    /// A visual timeline describing the show/hide animations of
    /// the <c>CharacterCreationUI</c>.
    /// </summary>
    private ITween<Vector3> characterCreationTween;

    /// <summary>
    /// Describes the player's gender (male or female).
    /// </summary>
    private GameObject selectMale;

    /// <summary>
    /// Describes the player's gender (male or female).
    /// </summary>
    private GameObject selectFemale;

    /// <summary>
    /// Arrow that points to the character (male or female) that is currently selected.
    /// </summary>
    private GameObject selectionArrow;

    /// <summary>
    /// The scroll view that allows the player to select their
    /// skin tone out of a bunch of skin colors provided.
    /// </summary>
    private ScrollRect skintoneScroll;

    /// <summary>
    /// Scroll container for the skin tone options we build in
    /// <c>AddSkinColor</c>.
    /// </summary>
    private RectTransform scrollContent;

    /// <summary>
    /// Image that follows the skin tone select button the player
    /// presses.
    /// </summary>
    private Image selectionFrame;

    /// <summary>
    /// Player preview image for the main menu.
    /// </summary>
    public Image malePlayerImage;

    /// <summary>
    /// Player preview image for the main menu.
    /// </summary>
    public Image femalePlayerImage;

    /// <summary>
    /// Male UI preview player.
    /// </summary>
    private PlayerRenderingForUI malePlayer;

    /// <summary>
    /// Female UI preview player.
    /// </summary>
    private PlayerRenderingForUI femalePlayer;

    /// <summary>
    /// Sprite for the skin tone selector buttons.
    /// </summary>
    public Sprite skintoneGraphic;

    /// <summary>
    /// Material to be shared between skin tone select buttons. Should
    /// be similar to <c>BaseHueSaturationBrightnessTintUI</c>.
    /// </summary>
    public Material skintoneMaterial;

    /// <summary>
    /// Index in <see cref="ConfigData.skinColorHSBvalues"/> pointing to
    /// the currently selected skin tone.
    /// </summary>
    private int currentSkinColorIndex = ConfigData.defaultSkinColorIndex;

    /// <summary>
    /// Black "veil" that covers the entire menu when player creation
    /// has been completed up to <see cref="flagSelectionMenu"/>.
    /// </summary>
    public Image blackVeil;

    /// <summary>
    /// Country selection screen that requires a name and flag to
    /// be supplied by the user before the game begins.
    /// </summary>
    public CountrySelectionUI flagSelectionMenu;

    /// <summary>
    /// Popup that describes the agreement of Terms of Service and
    /// our Privacy Policy.
    /// </summary>
    public MainMenuPopup legalTextPopup;

    /// <summary>
    /// Current player gender.
    /// </summary>
    private PlayerData.Gender currentGender;

    /// <summary>
    /// See <see cref="FindOwnComponents"/>. Generic recommendations
    /// to find child components from the current GameObject
    /// <c>transform</c> component.
    /// </summary>
    protected override void FindOwnComponents()
    {
        // Here we are finding the components and gameObjects on the Characte Selection from Unity
        selectMale = FindGameObject(this.transform, "SelectMale");
        selectFemale = FindGameObject(this.transform, "SelectFemale");
        selectionArrow = FindGameObject(this.transform, "SelectionArrow");
        skintoneScroll = FindComponent<ScrollRect>(this.transform, "SkintoneScroll");
        // This is looked up under the scroll found on the previous line, and the frame below under
        // this content, so these lookups must stay in this order. Because the frame is a child of
        // the content, it scrolls together with the skin tone buttons.
        scrollContent = FindComponent<RectTransform>(skintoneScroll.transform, "Viewport/Content");
        selectionFrame = FindComponent<Image>(scrollContent.transform, "SkinSelectionFrame");
    }

    /// <summary>
    /// See <see cref="SetupMenu(int, int)"/>. Here we are setting the size of the Characte Selection menu.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        // The veil starts fully transparent and inactive. ShowLegalText and SkinColorSelected
        // activate it and fade its alpha up, and it is faded back to zero on accept or when
        // creation finishes.
        blackVeil.color = new Color(0, 0, 0, 0);
        blackVeil.gameObject.SetActive(false);
        // Here we are getting the button on the Country Selection Menu, to set the logic for it.
        Button flagSelectionbackButtonButton = flagSelectionMenu.transform.FindChild("BackButton").GetComponent<Button>();
        // The country menu's back button finishes creation instead of returning to skin selection.
        // DoneClicked fades the veil, hides that menu and loads the tutorial world.
        flagSelectionbackButtonButton.onClick.AddListener(() => DoneClicked());
        // The country menu starts at the shared hidden scale and inactive, so that the ShowMenu
        // call in SkinColorSelected can bring it in.
        flagSelectionMenu.transform.localScale = globalHiddenScaleVector3;
        flagSelectionMenu.gameObject.SetActive(false);

        // Marked hidden so the first show starts from a known state.
        tweenState = MenuTweenState.Hidden;
        // Female is the default. SelectGender also sets currentGender, so accepting without ever
        // tapping a gender stores Female.
        SelectGender(selectFemale);

        // skintone setting
        RectTransform skintoneScrollViewport = FindComponent<RectTransform>(skintoneScroll.transform, "Viewport");
        // calculate how much space the skintone frame selector will consume
        float halfImageBorderSize = (selectionFrame.GetComponent<Image>().sprite.border.x / 2.0f);
        // The frame is a square as tall as the viewport, while each grid cell is shrunk by half
        // the sprite's left border, so the frame's border overlaps the cell edges. For example, a
        // 100 unit tall viewport and a 20 unit border give a 100 by 100 frame around 90 by 90
        // cells, and the content height becomes 90 plus 5.
        selectionFrame.GetComponent<RectTransform>().sizeDelta = new Vector2(skintoneScrollViewport.rect.height,
                                                                             skintoneScrollViewport.rect.height);
        // we only have to set the cell size as the grid handles the spacing
        GridLayoutGroup grid = scrollContent.GetComponent<GridLayoutGroup>();
        // set the cellsize
        grid.cellSize = new Vector2(skintoneScrollViewport.rect.height - halfImageBorderSize,
                                    skintoneScrollViewport.rect.height - halfImageBorderSize);
        // this size is important to rubberband scroll correctly, keep the cell size part in there to cover the padding
        scrollContent.sizeDelta = new Vector2((grid.cellSize.x + grid.spacing.x) * Mathf.Min(ConfigData.skinHueSatBrightValues.Length, ConfigData.normalPlayerSkinColorSettingsAmount),
                                              grid.cellSize.y + (halfImageBorderSize / 2.0f));
        // render xx number of select buttons where xx is based off the normalPlayerSkinColorSettingsAmount.
        for (int i = 0; i < ConfigData.skinHueSatBrightValues.Length && i < ConfigData.normalPlayerSkinColorSettingsAmount; ++i)
        {
            // Only the first normalPlayerSkinColorSettingsAmount entries get a button, capped by
            // the array length. With 8 configured values and a limit of 6, six buttons are added
            // in array order.
            AddSkinColor(ConfigData.skinHueSatBrightValues[i]);
        }

        // The popup stays inactive until ShowLegalText activates and fills it.
        legalTextPopup.gameObject.SetActive(false);

        // The rest of start-up runs only once both preview images are enabled, which needs
        // WaitForSprite to have finished for each gender.
        StartCoroutine(WaitForPlayerSprites());
    }

    /// <summary>
    /// See <see cref="SetOurMainMenuLogic(MainMenuLogic)"/>. Setter for our
    /// <see cref="MainMenuLogic"/> instance.
    /// </summary>
    public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
    {
        // This must be set before any animated show or hide. The tween reads its duration and ease
        // from this object, and both completion methods call into it.
        ourMainMenuLogic = newMainMenuLogic;
    }

    /// <summary>
    /// See <see cref="DoVisualRefresh"/>. Show the <c>CharacterCreationUI</c>
    /// to the user.
    /// </summary>
    public override void DoVisualRefresh()
    {
        // This only resets the scale and activates the object. DoShowAnimation is what tweens the
        // scale up to Vector3.one.
        transform.localScale = hiddenScale;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// See <see cref="DoHideAnimation(bool)"/>. Hide the <c>CharacterCreationUI</c>.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // An instant hide completes synchronously before the first yield. An animated one starts a
        // frame later and reaches HideCompleted through the tween's completion handler.
        if (doInstant)
        {
            CharacterCreationUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
        }
        yield return null;

        if (!doInstant)
        {
            CharacterCreationUIAnimation(hiddenScale, MenuTweenState.Hidden, false, (tween) =>
            {
                // The tween hands back the context given to setContext, which is this menu.
                CharacterCreationUI target = (CharacterCreationUI)tween.context;
                target.HideCompleted();
            });
        }
    }

    /// <summary>
    /// See <see cref="DoShowAnimation(bool)"/>. Show the <c>CharacterCreationUI</c>.
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        // This mirrors the hide path: instant shows finish before the yield, and animated ones
        // finish in ShowCompleted.
        if (doInstant)
        {
            CharacterCreationUIAnimation(Vector3.one, MenuTweenState.Visible, true, null);
        }
        yield return null;

        if (!doInstant)
        {
            CharacterCreationUIAnimation(Vector3.one, MenuTweenState.Visible, false, (tween) =>
            {
                CharacterCreationUI target = (CharacterCreationUI)tween.context;
                target.ShowCompleted();
            });
        }
    }

    /// <summary>
    /// Show or hide the <c>CharacterCreationUI</c> to the user
    /// with a custom animation.
    /// </summary>
    private void CharacterCreationUIAnimation(Vector3 newLocalScale,
        MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
        // In the forced path, any running tween is stopped before the scale is set directly, so a
        // half-finished tween cannot keep changing the scale afterwards.
        if (forced)
        {
            tweenState = newState;
            if (characterCreationTween != null)
            {
                characterCreationTween.stop(true);
            }

            transform.localScale = newLocalScale;

            // No tween will fire a completion handler here, so the matching completion method is
            // called directly.
            if (tweenState == MenuTweenState.Hidden)
            {
                HideCompleted();
            }
            else if (tweenState == MenuTweenState.Visible)
            {
                ShowCompleted();
            }
        }
        else
        {
            // The state stays Tweening until the handler passed in calls HideCompleted or
            // ShowCompleted. A null handler would leave it there.
            tweenState = MenuTweenState.Tweening;
            characterCreationTween = this.transform
                .ZKlocalScaleTo(newLocalScale, ourMainMenuLogic.timeMenuTransition)
                .setEaseType(ourMainMenuLogic.animMenuTransition)
                .setContext(this)
                .setCompletionHandler(doAfterTween);
            // The tween is built fully (duration, ease, context, handler) before it is started.
            characterCreationTween.start();
        }
    }

    /// <summary>
    /// Called after the <c>CharacterCreationUI</c> has been hidden.
    /// </summary>
    private void HideCompleted()
    {
        // Deactivating the object at the end means a hidden menu is inactive, and any coroutines
        // running on it stop.
        tweenState = MenuTweenState.Hidden;

        // This releases the main menu's animating flag that was held during the transition.
        ourMainMenuLogic.SetMenuAnimating(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called after the <c>CharacterCreationUI</c> has been shown.
    /// </summary>
    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
        // Once visible, this screen hides the shared back button and the loading indicator.
        ourMainMenuLogic.HideBackButton();
        ourMainMenuLogic.HideLoading();
    }

    // This creates the skin color circles from the skin color data you have on ConfigData
    private void AddSkinColor(HueSaturationBrightnessTint HSB)
    {
        // The object name only carries the hue. Clicks are tied to their entry through the
        // captured value below, not through the name.
        GameObject skinColorButton = new GameObject("skincolor" + HSB.hue);

        // We are adding all the components this will need. I am tweaking the colors of the buttons to my liking.
        Button mainButton = skinColorButton.AddComponent<Button>();
        // ColorBlock is a struct, so it is edited as a copy and written back afterwards. Assigning
        // a field of mainButton.colors directly does not compile.
        ColorBlock btnColors = mainButton.colors;
        btnColors.normalColor = Color.white;
        btnColors.highlightedColor = Color.white;
        // Every state except pressed stays white, so the image color alone shows the skin tone and
        // pressing only adds a tint.
        btnColors.pressedColor = new Color(255 / 255.0f, 255 / 255.0f, 174 / 255.0f, 255 / 255.0f);
        btnColors.disabledColor = Color.white;
        mainButton.colors = btnColors;

        Image mainButtonImage = skinColorButton.AddComponent<Image>();
        // The button tints this image on state changes.
        mainButton.targetGraphic = mainButtonImage;
        mainButtonImage.sprite = skintoneGraphic;

        // Each button gets its own material copy, so setting its tint leaves the shared
        // skintoneMaterial and the other buttons unchanged.
        Material selectionMaterial = new Material(skintoneMaterial);
        selectionMaterial.SetColor("_Color", HSB.tintColor);
        mainButtonImage.material = selectionMaterial;
        // The visible color comes from hue, saturation and brightness, while the tint travels
        // separately through the material.
        mainButtonImage.color = Functions.HSLToColor(HSB.hue, HSB.saturation, HSB.brightness);

        // Parenting under the content lets its GridLayoutGroup position and size the button.
        skinColorButton.transform.SetParent(scrollContent);
        // SetParent keeps the world transform by default, which can leave an odd local scale under
        // a scaled parent, so it is reset to one.
        skinColorButton.transform.localScale = Vector3.one;

        // The struct is copied into a local that the click lambda captures, so each button keeps
        // its own entry.
        HueSaturationBrightnessTint buttonHSB = HSB;
        mainButton.onClick.AddListener(() =>
        {
            // The frame moves to the button's world position at click time, so it lines up even
            // after the content has scrolled.
            SetSkinSelectionPos(skinColorButton.transform.position);
            SetSkinColor(buttonHSB);
        });
    }

    /// <summary>
    /// Moves the golden border on the selected skin color
    /// to the position we just pressed, and automatically
    /// handles the logic for showing and hiding the golden
    /// border when a skin tone select button is pressed.
    /// </summary>
    /// <param name="pos"></param>
    private void SetSkinSelectionPos(Vector3? pos = null)
    {
        // Passing no position hides the frame. Any position shows it there in world space.
        if (pos == null)
        {
            selectionFrame.gameObject.SetActive(false);
            return;
        }
        selectionFrame.gameObject.SetActive(true);
        selectionFrame.transform.position = pos.Value;
    }

    /// <summary>
    /// Setter for the <c>Female</c> <see cref="PlayerRenderingForUI"/>.
    /// </summary>
    /// <param name="playerRenderingForUI"></param>
    internal void SetFemalePlayerSprite(PlayerRenderingForUI playerRenderingForUI)
    {
        // The renderer is stored for skin updates, and its preview image is hidden until the
        // sprite exists.
        femalePlayer = playerRenderingForUI;
        StartCoroutine(WaitForSprite(femalePlayer, femalePlayerImage));
    }

    /// <summary>
    /// Setter for the <c>Male</c> <see cref="PlayerRenderingForUI"/>.
    /// </summary>
    /// <param name="playerRenderingForUI"></param>
    internal void SetMalePlayerSprite(PlayerRenderingForUI playerRenderingForUI)
    {
        malePlayer = playerRenderingForUI;
        StartCoroutine(WaitForSprite(malePlayer, malePlayerImage));
    }

    /// <summary>
    /// Disable the <see cref="Image"/>, and wait for the player's sprite
    /// to load before enabling the <see cref="Image"/>again.
    /// </summary>
    /// <param name="uiPlayer"></param>
    /// <param name="image"></param>
    /// <returns></returns>
    private IEnumerator WaitForSprite(PlayerRenderingForUI uiPlayer, Image image)
    {
        // The image is disabled first, and the loop polls once per frame until the renderer's
        // sprite is non-null. The enabled flag set at the end is what WaitForPlayerSprites waits
        // on.
        image.enabled = false;
        while (uiPlayer.image.sprite == null)
        {
            yield return null;
        }
        image.enabled = true;
    }

    /// <summary>
    /// Coroutine to automatically enable/disable the preview
    /// player images, as well as to display the legal text
    /// popup if needed.
    /// </summary>
    private IEnumerator WaitForPlayerSprites()
    {
        // This polls each frame until both preview images are enabled, which WaitForSprite does
        // once its renderer's sprite is set.
        while (!malePlayerImage.enabled || !femalePlayerImage.enabled)
        {
            yield return null;
        }

        // When arriving from the title screen, the scene change is handed to the title screen
        // logic. Otherwise the loading screen is simply hidden.
        if (CharacterCreationLogic.GetPreviousSceneName().Equals("TitleScreen"))
        {
            // Touch up with Second part of the title crawl animations so game doesn't load immediately, and then go from there
            StartCoroutine(TitleScreenLogic.AllowSceneChange("CharacterCreation", "CharacterCreaterMainCamera", "EventSystem"));
        }
        else
        {
            LoadingScreenController.HideLoading();
        }

        // A stored 1 means accepted. A missing key reads as 0, so on first launch the popup is
        // shown.
        ConfigData.legalTextsShown = PlayerPrefs.GetInt(ConfigData.legalTextsShownKey, 0) == 1 ? true : false;
        if (!ConfigData.legalTextsShown)
        {
            ShowLegalText();
        }
    }

    /// <summary>
    /// Fade in the <see cref="blackVeil"/>, and show the legal text
    /// popup to the user.
    /// </summary>
    private void ShowLegalText()
    {
        // The veil goes behind the popup. The accept handler later turns off its raycast target so
        // touches reach the menu again.
        blackVeil.gameObject.SetActive(true);
        blackVeil.ImageAlphaTo(0.78431372549019607843137254901961f, 0.25f).start();
        legalTextPopup.gameObject.SetActive(true);
        // Three actions are wired up: accept, which saves and lifts the veil, and two that only
        // open an external page.
        legalTextPopup.Setup(
            Popup.ButtonPopup,
            0f,
            0,
            null, null, null,
            string.Empty, string.Empty, string.Empty,
            TextManager.GetText("By tapping \"Accept\" I confirm I have read and accept the Jalvovik Terms of Service and Privacy Policy"),
            new MainMenuPopupEvent(() =>
            {
                ControllerHelper.audioManager.PlayButtonClick();
                // The flag is written to PlayerPrefs and saved immediately, so the popup does not
                // return on the next launch even if the app closes before any later save.
                ConfigData.legalTextsShown = true;
                PlayerPrefs.SetInt(ConfigData.legalTextsShownKey, ConfigData.legalTextsShown ? 1 : 0);
                PlayerPrefs.Save();
                blackVeil.ImageAlphaTo(0, 0.25f).start();
                blackVeil.raycastTarget = false;
            }),
            TextManager.GetText("Accept"),
            new MainMenuPopupEvent(() =>
            {
                Application.OpenURL("http://jalvovik.example/tos_2016.html");
            }),
            TextManager.GetText("Terms of Service"),
            new MainMenuPopupEvent(() =>
            {
                Application.OpenURL("http://jalvovik.example/privacypolicy.html");
            }),
            TextManager.GetText("Privacy Policy"),
            null
        );
        // On small screens the popup is enlarged by half.
        if (IsSmallScreen())
        {
            legalTextPopup.transform.localScale = Vector2.one * 1.5f;
        }
        legalTextPopup.ShowMenu(false);
    }

    /// <summary>
    /// With no sound, instantly select the gender that the player wants.
    /// </summary>
    /// <param name="selectedGender"></param>
    public void SelectGender(GameObject selectedGender)
    {
        // Adjust the selection icon
        selectionArrow.transform.position = new Vector3(selectedGender.transform.position.x, selectionArrow.transform.position.y, selectionArrow.transform.position.z);
        // Anything that is not selectMale counts as female, both for the dimmed side and for
        // currentGender.
        GameObject unSelectedGender = (selectedGender == selectMale ? selectFemale : selectMale);

        currentGender = selectedGender == selectMale ? PlayerData.Gender.Male : PlayerData.Gender.Female;

        // Glow and character tint for the selected and unselected gender
        FindGameObject(selectedGender.transform, "Glow").SetActive(true);
        // The selected side is drawn at full white, and the other side at half gray with its glow
        // off.
        FindGameObject(selectedGender.transform, "CharacterStand").GetComponent<Image>().color = new Color(1, 1, 1); // show the stand
        FindGameObject(selectedGender.transform, "CharacterImage").GetComponent<Image>().color = new Color(1, 1, 1); // show the character image
        FindGameObject(unSelectedGender.transform, "Glow").SetActive(false);
        FindGameObject(unSelectedGender.transform, "CharacterStand").GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f); // dim the stand
        FindGameObject(unSelectedGender.transform, "CharacterImage").GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f); // dim the character image
    }

    /// <summary>
    /// Called when a player presses on a gender button.
    /// </summary>
    /// <param name="selectedGender"></param>
    public void SelectGenderClicked(GameObject selectedGender)
    {
        // Only the click path plays a sound. SetupMenu calls SelectGender directly and stays
        // silent.
        ControllerHelper.audioManager.PlaySelectionClick();
        SelectGender(selectedGender);
    }

    /// <summary>
    /// When the player presses the <b>Accept</b> button when on the skin tone selection screen,
    /// show the <c>CountrySelectionUI</c> screen with the <see cref="blackVeil"/> enabled.
    /// </summary>
    public void SkinColorSelected()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // The choices are written into the shared player data now. The country menu and
        // DoneClicked later read countryCode from the same object.
        StaticPlayer.playerData.gender = currentGender;
        StaticPlayer.playerData.skinColorIndex = currentSkinColorIndex;

        blackVeil.gameObject.SetActive(true);
        blackVeil.ImageAlphaTo(0.78431372549019607843137254901961f, 0.25f).start();

        // The veil fades in while the country menu animates over it.
        flagSelectionMenu.ShowMenu(false);
    }

    /// <summary>
    /// Play sound, wait for menu animations and start the game.
    /// </summary>
    public void DoneClicked()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // The coroutine runs on this object, so it stops if this menu is deactivated before it
        // finishes.
        StartCoroutine(WaitForMenuAnimationAndStartGame());
    }

    /// <summary>
    /// Fade out the <see cref="blackVeil"/>, wait for the <see cref="flagSelectionMenu"/>
    /// menu to hide, and start the game.
    /// </summary>
    private IEnumerator WaitForMenuAnimationAndStartGame()
    {
        // The veil fades out while the country menu hides, and the loop waits at the end of each
        // frame until that menu reports Hidden.
        blackVeil.ImageAlphaTo(0, 0.25f).start();
        flagSelectionMenu.HideMenu(false);
        while (flagSelectionMenu.GetTweenState() != MenuTweenState.Hidden)
        {
            yield return new WaitForEndOfFrame();
        }

        // On devices with 512 MB of memory or less, the loading screen is shown and one frame
        // passes so it is drawn before the heavier steps and the scene load.
        if (SystemInfo.systemMemorySize <= 512)
        {
            LoadingScreenController.ShowLoading("Loading", true, string.Empty, 0, true);
            yield return new WaitForEndOfFrame();
        }

        // Gender is finalized and the character reported before the tutorial state changes and the
        // world scene is loaded, so the saved state matches the reported one.
        StaticPlayer.playerData.FinalizeGenderSelectionBeforeTutorialStarts();
        DeltaDNAHelper.Instance.RecordCharacterSelection(currentGender.ToString());
        OutgoingMessages.SendCharacterCreatedMessage(currentGender, StaticPlayer.playerData.countryCode, currentSkinColorIndex);
        StaticPlayer.playerData.ChangeTutorialState(PlayerData.TutorialState.TutorialWorld);

        SceneLoader.GoFromMainMenuToWorld(ConfigData.tutorialWorldName);
    }

    /// <summary>
    /// Updates the <see cref="currentSkinColorIndex"/> and both
    /// <see cref="PlayerRenderingForUI"/> preview player images.
    /// </summary>
    /// <param name="HSB"></param>
    private void SetSkinColor(HueSaturationBrightnessTint HSB)
    {
        ControllerHelper.audioManager.PlaySelectionClick();
        // The index is updated even when the previews are not set yet, so SkinColorSelected still
        // stores the latest choice.
        currentSkinColorIndex = ConfigData.GetSkinColorIndex(HSB);
        // Both previews get the same skin values, and the eyebrow color is looked up from the new
        // index rather than from the HSB entry.
        if (malePlayer != null && femalePlayer != null)
        {
            malePlayer.playerForUIScript.SetPlayerSkinHueSatBright(HSB);
            malePlayer.playerForUIScript.SetPlayerEyebrowsHueSatBright(ConfigData.GetEyebrowsColor(currentSkinColorIndex));
            femalePlayer.playerForUIScript.SetPlayerSkinHueSatBright(HSB);
            femalePlayer.playerForUIScript.SetPlayerEyebrowsHueSatBright(ConfigData.GetEyebrowsColor(currentSkinColorIndex));
        }
    }
}
