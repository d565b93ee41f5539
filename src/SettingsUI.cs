/*
 * Runs a settings menu with two tabs and a list of setting rows. Each row is a TabItem that shows
 * a current state and moves to the next state when its button is clicked. SetupMenu must run
 * first, because it fills the static tab and item arrays from ConfigData and every other method
 * here indexes into them. A click goes through OnItemGroupButtonClick, which advances the row and
 * attaches the matching Toggle...Logic method. That method writes ConfigData and PlayerPrefs at
 * once, or, for clicks that ask for a restart, only when the user confirms on leaving. Show and
 * hide are scale tweens paired with alpha tweens.
 */
using BasicTypes;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using TMPro;
using Prime31.ZestKit;

public class SettingsUI : BaseMenuUI
{
    /// <summary>
    /// Scale used while hidden. SettingsUIAnimation compares its target against this value to
    /// choose the direction of the alpha tween.
    /// </summary>
    static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    /// <summary>
    /// Not readonly because SetupMenu replaces it with the menu scale factor on x and y, keeping z
    /// at 1.
    /// </summary>
    static Vector3 visibleScale = Vector3.one;
    /// <summary>
    /// Values double as indices into tabs. TAB_COUNT sizes that array and is not a tab itself.
    /// </summary>
    public enum SettingsTabs
    {
        TAB_GAMESETTINGS,
        TAB_ABOUT,
        TAB_COUNT
    }

    /// <summary>
    /// Values index tabItems and ITEM_COUNT gives its length, so a new row needs an entry here and
    /// a constructor call in SetupMenu.
    /// </summary>
    public enum TabItems
    {
        ITEM_CONTROLS,
        ITEM_AUDIO,
        ITEM_ANIMATIONS,
        ITEM_BACKGROUNDS,
        ITEM_SHADOWS,
        ITEM_SLOTSIZE,
        ITEM_COUNT
    }

    /// <summary>
    /// Applies a row's chosen state. It receives the raw state number: 0 or 1 for plain toggles,
    /// and a slot size index for the slot size row.
    /// </summary>
    private delegate void SettingToggleFunction(int newState);

    private ITween<Vector3> settingsUITween;
    public Sprite enabledTabSprite;
    public Sprite disabledTabSprite;

    public Color enabledTabTextColor;
    public Color disabledTabTextColor;

    public Color onColor;
    public Color offColor;

    /// <summary>
    /// Static like tabs and tabItems, so the static UseAlphaTweens can reach it. It stays null
    /// until SetupMenu runs, which UseAlphaTweens checks for.
    /// </summary>
    private static AlphaTweenableMenu alphaTweens;

    static SettingsTab[] tabs;
    static TabItem[] tabItems;

    private static float scaleFactor = 1f;

    /// <summary>
    /// Pairs a header button with its content panel. The button's click is wired to
    /// OnHeaderTabClick with this tab's index.
    /// </summary>
    private class SettingsTab
    {
        /// <summary>
        /// Static, so every tab reads its sprites and colors from the SettingsUI passed to the most
        /// recent constructor.
        /// </summary>
        private static SettingsUI parent;
        private Button tabHeader;
        private RectTransform tabContents;
        public SettingsTab(SettingsUI parent, SettingsTabs tabID, string headerName, string contentsName)
        {
            SettingsTab.parent = parent;
            tabHeader = BaseMenuUI.FindComponent<Button>(parent.transform, headerName);
            // The delegate captures tabID, so each header selects its own tab.
            tabHeader.onClick.AddListener(delegate { OnHeaderTabClick((int)tabID); });
            tabContents = BaseMenuUI.FindComponent<RectTransform>(parent.transform, contentsName);
        }

        /// <summary>
        /// Swaps the header sprite and title color, and shows or hides the content panel. SelectTab
        /// calls it on every tab, so only the chosen tab ends up enabled.
        /// </summary>
        public void Enable(bool enabled)
        {
            tabHeader.GetComponent<Image>().sprite = enabled ? parent.enabledTabSprite : parent.disabledTabSprite;
            BaseMenuUI.FindComponent<TextMeshProUGUI>(tabHeader.transform, "TabHeaderTitle").color = enabled ? parent.enabledTabTextColor : parent.disabledTabTextColor;
            tabContents.gameObject.SetActive(enabled);
        }
    }

    /// <summary>
    /// One setting row. state is what the row shows and originalState is the last applied value; a
    /// difference between them, with a confirmFunction attached, marks a change still waiting to be
    /// applied.
    /// </summary>
    private class TabItem
    {
        public enum Type
        {
            Toggle,
            MultiState
        }

        /// <summary>
        /// Set by OnItemGroupButtonClick on each click, and cleared by ConfirmStateAndRun whether
        /// or not it ran.
        /// </summary>
        public SettingToggleFunction confirmFunction;

        private static SettingsUI parent;
        TextMeshProUGUI toggleButtonText;
        TextMeshProUGUI stateText;
        int originalState;
        int state;
        int minValue;
        int maxValue;
        string[] stateTexts;
        string[] buttonTexts;
        Type type;
        /// <summary>
        /// stateTexts is indexed by state minus minValue, so its length sets how many states the
        /// row cycles through. buttonTexts may be shorter, in which case the button keeps its last
        /// text for the higher states.
        /// </summary>
        public TabItem(SettingsUI parent, string itemGroupName, int initialState = 1, string[] stateTexts = null, string[] buttonTexts = null, string descriptionTextName = "ItemDescriptionText", string stateTextName = "ItemCurrentState", string buttonTextName = "ItemButtonText", Type type = Type.Toggle, int minValue = 0)
        {
            TabItem.parent = parent;
            toggleButtonText = BaseMenuUI.FindComponent<TextMeshProUGUI>(parent.transform, itemGroupName + "/" + buttonTextName);
            stateText = BaseMenuUI.FindComponent<TextMeshProUGUI>(parent.transform, itemGroupName + "/" + stateTextName);
            // The defaults make a two-state toggle: state 0 shows Off with an Enable button, and
            // state 1 shows On with a Disable button.
            this.stateTexts = stateTexts ?? new string[] { "Off", "On" };
            this.buttonTexts = buttonTexts ?? new string[] { "Enable", "Disable" };
            this.type = type;
            this.minValue = minValue;
            originalState = initialState;
            // Only the lower bound is applied here. A value below minValue, such as -1 for an
            // unset slot size, is raised to minValue.
            if (originalState < this.minValue)
                originalState = this.minValue;
            // Runs before confirmFunction is cleared. Since originalState equals state afterwards,
            // a new row never needs confirmation.
            SetState(originalState);
            confirmFunction = null;

        }

        public void ToggleState()
        {
            // Cycles from minValue up to minValue plus the number of state texts minus one.
            // Example with minValue 1 and three texts: state 3 gives (3 - 1 + 1) % 3 = 0, so the
            // next state is 1. With the default two texts and minValue 0, state 1 goes to 0.
            int newState = (state - minValue + 1) % stateTexts.Length;
            SetState(newState + minValue);
        }

        public void SetState(int newState)
        {
            state = newState;

            // There is no range check, so newState must lie in the span covered by stateTexts.
            stateText.text = stateTexts[state - minValue];
            // Toggle rows use onColor only for nonzero states. MultiState rows always use onColor,
            // since none of their states means off.
            stateText.color = state > 0 || type == Type.MultiState ? parent.onColor : parent.offColor;
            if (state - minValue < buttonTexts.Length)
                toggleButtonText.text = buttonTexts[state - minValue];

        }

        /// <summary>
        /// Applies the state and makes it the new baseline. The function is dropped afterwards, so
        /// a later click must attach it again.
        /// </summary>
        public void ConfirmStateAndRun()
        {
            if (originalState != state && confirmFunction != null)
            {
                originalState = state;
                confirmFunction(originalState);
            }
            confirmFunction = null;
        }

        /// <summary>
        /// False when the row has been cycled back to its applied value, for example after two
        /// clicks on a two-state row.
        /// </summary>
        public bool RequiresConfirmation()
        {
            return originalState != state && confirmFunction != null;
        }

        public void RevertState()
        {
            SetState(originalState);
        }

        public int GetState()
        {
            return state;
        }
    }


    /// <summary>
    /// These getters turn ConfigData flags into row states: true gives 1 and false gives 0.
    /// </summary>
    int GetControlsSettingState()
    {
        return Convert.ToInt32(ConfigData.useDefaultControlLayout);
    }

    int GetAudioSettingState()
    {
        // Inverted, so state 1 means sound on, that is, muteAudio is false.
        return Convert.ToInt32(!ConfigData.muteAudio);
    }

    int GetAnimationsSettingState()
    {
        return Convert.ToInt32(ConfigData.useCollectableAnimation);
    }

    int GetBackgroundsSettingState()
    {
        return Convert.ToInt32(ConfigData.useBackground);
    }

    int GetShadowsSettingState()
    {
        return Convert.ToInt32(ConfigData.useShadows);
    }

    int GetSlotSizeSetting()
    {
        return ConfigData.slotSizeSetting;
    }

    /// <summary>
    /// Each Toggle...Logic method updates ConfigData, stores the value under its PlayerPrefs key as
    /// 1 or 0, and saves at once. This one also makes the gameplay UI redraw its control buttons.
    /// State 1 is Layout A in the row's texts.
    /// </summary>
    void ToggleControlsLogic(int defaultControlsOn)
    {
        ConfigData.useDefaultControlLayout = Convert.ToBoolean(defaultControlsOn);
        PlayerPrefs.SetInt(ConfigData.useDefaultControlLayoutSaveKey, (ConfigData.useDefaultControlLayout ? 1 : 0));
        PlayerPrefs.Save();
        GameplayUI gameplayUI = ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>();
        gameplayUI.UpdateControlButtonLayout();
    }

    void ToggleAudioLogic(int audioOn)
    {
        ConfigData.muteAudio = !Convert.ToBoolean(audioOn);
        PlayerPrefs.SetInt(ConfigData.muteAudioSaveKey, (ConfigData.muteAudio ? 1 : 0));
        PlayerPrefs.Save();
        // Applies the change to playback right away, not only to the stored flag.
        if (ConfigData.muteAudio)
            ControllerHelper.audioManager.MuteAudio();
        else
            ControllerHelper.audioManager.UnmuteAudio();
    }

    /// <summary>
    /// One row state drives two flags, collectable animation and debris particles, each saved under
    /// its own key.
    /// </summary>
    void ToggleAnimationsLogic(int animationsOn)
    {
        ConfigData.useCollectableAnimation = Convert.ToBoolean(animationsOn);
        ConfigData.useDebrisParticles = Convert.ToBoolean(animationsOn);
        PlayerPrefs.SetInt(ConfigData.useCollectableAnimationSaveKey, (ConfigData.useCollectableAnimation ? 1 : 0));
        PlayerPrefs.SetInt(ConfigData.useDebrisParticlesSaveKey, (ConfigData.useDebrisParticles ? 1 : 0));
        PlayerPrefs.Save();
    }

    void ToggleBackgroundsLogic(int backgroundsOn)
    {
        ConfigData.useBackground = Convert.ToBoolean(backgroundsOn);
        PlayerPrefs.SetInt(ConfigData.useBackgroundSaveKey, (ConfigData.useBackground ? 1 : 0));
        PlayerPrefs.Save();
    }

    void ToggleShadowsLogic(int shadowsOn)
    {
        ConfigData.useShadows = Convert.ToBoolean(shadowsOn);
        PlayerPrefs.SetInt(ConfigData.useShadowsSaveKey, (ConfigData.useShadows ? 1 : 0));
        PlayerPrefs.Save();
    }

    void ToggleSlotSizeLogic(int newSize)
    {
        // Stores the slot size index chosen in SetupSlotSizeItem, from 0 for Tiny up to 3 for
        // Large, not a pixel size.
        ConfigData.slotSizeSetting = newSize;
        PlayerPrefs.SetInt(ConfigData.slotSizeSettingSaveKey, ConfigData.slotSizeSetting);
        PlayerPrefs.Save();
    }

    protected override void FindOwnComponents()
    {
    }

    /// <summary>
    /// Order matters here. Tabs must exist before SelectTab, and the slot size row is built last
    /// because its allowed values depend on the screen height. The menu ends hidden, with its scale
    /// at hiddenScale and its alphas at 0.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        tabs = new SettingsTab[(int)SettingsTabs.TAB_COUNT];
        tabs[(int)SettingsTabs.TAB_GAMESETTINGS] = new SettingsTab(this, SettingsTabs.TAB_GAMESETTINGS, "GameSettingsTabHeader", "GameSettingsTab");
        tabs[(int)SettingsTabs.TAB_ABOUT] = new SettingsTab(this, SettingsTabs.TAB_ABOUT, "AboutTabHeader", "AboutTab");

        SelectTab(tabs[(int)SettingsTabs.TAB_GAMESETTINGS]);

        tabItems = new TabItem[(int)TabItems.ITEM_COUNT];
        // The controls row is MultiState, so both layout texts show in onColor. With only one
        // button text, only state 0 sets the label, and state 1 leaves it as it was.
        tabItems[(int)TabItems.ITEM_CONTROLS] = new TabItem(this, "GameSettingsTab/ScrollView/ItemContainer/ItemGroupControls", GetControlsSettingState(), new string[] { "Layout B", "Layout A" }, new string[] { "Toggle" }, "ItemDescriptionText", "ItemCurrentState", type: TabItem.Type.MultiState);
        // The remaining toggle rows use the default Off and On texts.
        tabItems[(int)TabItems.ITEM_AUDIO] = new TabItem(this, "GameSettingsTab/ScrollView/ItemContainer/ItemGroupAudio", GetAudioSettingState());
        tabItems[(int)TabItems.ITEM_ANIMATIONS] = new TabItem(this, "GameSettingsTab/ScrollView/ItemContainer/ItemGroupAnimations", GetAnimationsSettingState());
        tabItems[(int)TabItems.ITEM_BACKGROUNDS] = new TabItem(this, "GameSettingsTab/ScrollView/ItemContainer/ItemGroupBackgrounds", GetBackgroundsSettingState());
        tabItems[(int)TabItems.ITEM_SHADOWS] = new TabItem(this, "GameSettingsTab/ScrollView/ItemContainer/ItemGroupShadows", GetShadowsSettingState());
        SetupSlotSizeItem(height);

        scaleFactor = BaseMenuUI.globalScaleFactorForMenus;
        visibleScale = new Vector3(scaleFactor, scaleFactor, 1f);
        transform.localScale = hiddenScale;

        alphaTweens = AlphaTweenableMenu.SetupGenericAlphaTweenableMenuComponent(this.transform, .35f);
        alphaTweens.SetAlphas(0f);
        UseAlphaTweens();
    }

    public override void DoVisualRefresh()
    {
    }

    /// <summary>
    /// Waits one frame before starting the tween. The completion handler gets the menu back from
    /// the tween context set in SettingsUIAnimation, then deactivates it.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> doAfterSettingsUITween = delegate (ITween<Vector3> tween)
        {
            SettingsUI settishUI = (SettingsUI)tween.context;
            settishUI.HideCompleted();
        };
        // forced is false here, so the animated branch always runs from this method.
        SettingsUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterSettingsUITween);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> doAfterSettingsUITween = delegate (ITween<Vector3> tween)
        {
            SettingsUI settishUI = (SettingsUI)tween.context;
            settishUI.ShowCompleted();
        };
        SettingsUIAnimation(visibleScale, MenuTweenState.Visible, false, doAfterSettingsUITween);

    }

    /// <summary>
    /// When forced is true, it jumps straight to the target scale and state and stops any running
    /// tween. Otherwise it starts the alpha tween, fading out when the target is hiddenScale, marks
    /// the menu as Tweening, and scales over 0.25 seconds until the handler sets the final state.
    /// </summary>
    private void SettingsUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;
            if (settingsUITween != null)
                settingsUITween.stop(true);
            transform.localScale = newLocalScale;
        }
        else
        {
            alphaTweens.TweenIfRequired(newLocalScale == hiddenScale);
            tweenState = MenuTweenState.Tweening;
            // setContext(this) is what lets the handlers cast tween.context back to SettingsUI.
            settingsUITween = transform.ZKlocalScaleTo(newLocalScale, .25f).setContext(this).setCompletionHandler(doAfterTween);
            settingsUITween.start();
        }
    }

    internal static void UseAlphaTweens()
    {
        if (alphaTweens != null)
            alphaTweens.UseAlphaTween();
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // Deactivation happens only after the hide tween finishes, so the shrink stays visible.
        gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// Determine the allowed slot sizes for this resolution, and setup settings UI accordingly
    /// </summary>
    void SetupSlotSizeItem(int screenHeight)
    {
        // GetAllowedSlotSizes returns indices into typeNames. The row treats slots[0] as minValue
        // and cycles slots.Length states from there, so the list is used as consecutive ascending
        // indices.
        int recommendedSlotSize;
        int[] slots = GetAllowedSlotSizes(out recommendedSlotSize, screenHeight);
        string[] slotSizeNames = new string[slots.Length];
        string[] typeNames = new string[] { "Tiny", "Small", "Medium", "Large" };
        for (int i = 0; i < slotSizeNames.Length; i++)
        {
            slotSizeNames[i] = typeNames[slots[i]];
        }
        int slotSizeSetting = GetSlotSizeSetting();
        // -1 means no saved choice, so the allowed index whose slotSizes entry equals the
        // recommended size is picked. If none matches, the value stays -1 and the TabItem
        // constructor raises it to slots[0].
        if (slotSizeSetting == -1)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slotSizes[slots[i]] == recommendedSlotSize)
                {
                    slotSizeSetting = slots[i];
                    break;
                }
            }
        }
        // A saved size too large for this screen is lowered to the largest allowed one; for
        // example, a saved 3 with slots {0, 1, 2} becomes 2.
        if (slotSizeSetting > slots[slots.Length - 1])
            slotSizeSetting = slots[slots.Length - 1];
        tabItems[(int)TabItems.ITEM_SLOTSIZE] = new TabItem(this, "GameSettingsTab/ScrollView/ItemContainer/ItemGroupSlotSize", slotSizeSetting, slotSizeNames, new string[] { "Toggle" }, minValue: slots[0], type: TabItem.Type.MultiState);
    }

    public override void HardwareBackButtonPressed()
    {
        // Ignores the back button unless this menu is the topmost one.
        if (ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(SettingsUI))
        {
            return;
        }
        OnBackClicked();
    }

    public void OnBackClicked()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // Any row with an unapplied change turns leaving into a confirm popup. Otherwise the menu
        // returns to the options menu, with alpha tweens enabled on both menus.
        bool requiresConfirmation = false;
        for (int i = 0; i < tabItems.Length; i++)
        {
            if (tabItems[i].RequiresConfirmation())
            {
                requiresConfirmation = true;
                break;
            }
        }
        
        if (requiresConfirmation == true)
        {
            BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, TextManager.GetText("Confirm Changes"),
                TextManager.GetText("These settings require reloading the World.\nApply the changes and reload ?"), TextManager.GetText("Confirm"), TextManager.GetText("Cancel"),
                new PopupEvent(ConfirmChanges), new PopupEvent(RevertChanges));
            ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
        }
        else
        {
            UseAlphaTweens();
            OptionsMenuUI.UseAlphaTweens();
            ControllerHelper.rootUI.SwapToMenu(typeof(SettingsUI), typeof(OptionsMenuUI), false);
        }
    }

    /// <summary>
    /// Applies every pending row through its stored function, then reloads the world.
    /// </summary>
    private void ConfirmChanges()
    {
        for (int i = 0; i < tabItems.Length; i++)
        {
            if (tabItems[i].RequiresConfirmation())
            {
                tabItems[i].ConfirmStateAndRun();
            }
        }
        SceneLoader.ReloadWorld();
    }

    /// <summary>
    /// Puts pending rows back to their applied values and leaves this menu open. It then shows the
    /// black veil at this menu's sibling index if the veil is not already showing.
    /// </summary>
    private void RevertChanges()
    {
        for (int i = 0; i < tabItems.Length; i++)
        {
            if (tabItems[i].RequiresConfirmation())
            {
                tabItems[i].RevertState();
            }
        }
        if (ControllerHelper.rootUI.blackVeilTweenStates[GetBlackVeilLayer()] != RootUI.BlackVeilTweenState.Showing)
            ControllerHelper.rootUI.ShowBlackVeil(true, ControllerHelper.rootUI.GetUIElementOfType<SettingsUI>().transform.GetSiblingIndex());
    }

    public void OnControlsToggle(bool requireRestart)
    {
        OnItemGroupButtonClick(new SettingToggleFunction(ToggleControlsLogic), TabItems.ITEM_CONTROLS, requireRestart);
    }

    public void OnAudioToggle(bool requireRestart)
    {
        OnItemGroupButtonClick(new SettingToggleFunction(ToggleAudioLogic), TabItems.ITEM_AUDIO, requireRestart);
    }

    public void OnAnimationsToggle(bool requireRestart)
    {
        OnItemGroupButtonClick(new SettingToggleFunction(ToggleAnimationsLogic), TabItems.ITEM_ANIMATIONS, requireRestart);
    }

    public void OnBackgroundsToggle(bool requireRestart)
    {
        OnItemGroupButtonClick(new SettingToggleFunction(ToggleBackgroundsLogic), TabItems.ITEM_BACKGROUNDS, requireRestart);
    }

    public void OnShadowsToggle(bool requireRestart)
    {
        OnItemGroupButtonClick(new SettingToggleFunction(ToggleShadowsLogic), TabItems.ITEM_SHADOWS, requireRestart);
    }

    public void OnSlotSizeToggle(bool requireRestart)
    {
        OnItemGroupButtonClick(new SettingToggleFunction(ToggleSlotSizeLogic), TabItems.ITEM_SLOTSIZE, requireRestart);
    }

    /// <summary>
    /// Advances the row one state and attaches func. When requireRestart is false, the change is
    /// applied and saved immediately; otherwise it waits for ConfirmChanges or RevertChanges.
    /// </summary>
    private static void OnItemGroupButtonClick(SettingToggleFunction func, TabItems itemID, bool requireRestart)
    {
        ControllerHelper.audioManager.PlayButtonClick();
        TabItem item = tabItems[(int)itemID];
        int state = item.GetState();
        item.ToggleState();
        item.confirmFunction = func;
        if (requireRestart == false)
            item.ConfirmStateAndRun();
    }

    /// <summary>
    /// Does nothing unless ShouldWeHandleButtonPress allows it. Otherwise it plays the click sound
    /// and opens url through Unity.
    /// </summary>
    public void OnLinkClick(string url)
    {
        if (ShouldWeHandleButtonPress() == false)
            return;
        ControllerHelper.audioManager.PlayButtonClick();
        Application.OpenURL(url);
    }

    /// <summary>
    /// Static so the header listeners can call it. tabID indexes tabs.
    /// </summary>
    public static void OnHeaderTabClick(int tabID)
    {
        ControllerHelper.audioManager.PlayButtonClick();
        SelectTab(tabs[tabID]);
    }

    /// <summary>
    /// Compares by reference, enabling the given tab and disabling every other one.
    /// </summary>
    static void SelectTab(SettingsTab tab)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            if (tab == tabs[i])
            {
                tabs[i].Enable(true);
                continue;
            }
            tabs[i].Enable(false);
        }
    }
}
