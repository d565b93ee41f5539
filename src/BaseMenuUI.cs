using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;

public enum MenuTweenState : byte { Hidden, Tweening, Visible}

/// <summary>
/// This abstract class is meant to be used as base class for new UIs
/// for standardizing the behaviour and visuals.
/// </summary>
public abstract class BaseMenuUI : MonoBehaviour {
    protected MenuTweenState tweenState;
    protected bool isMenuSetupDone;
    protected float lastButtonClickTime;

    public static readonly float tweenTimeForElements       = 0.25f;
    public static readonly float listUpdateInterval         = 3.0f;
    public static readonly float globalHiddenScale          = 0.0001f; // Scale to use in hidden state
    public static readonly Vector3 globalHiddenScaleVector3 = Vector3.one * 0.0001f;

    public static readonly float[] menuScaleFactorsBasedOnSpriteMultipliers = { 0.4f, 0.4f, 0.58f, 0.8f, 1.03f, 1.1f };

    // Animated familiar images are kept between half of this and this scale
    public static readonly float maxFamiliarAnimatedImageScale = 2f;

    public static float dpi {
        get {
            float dpi = Screen.dpi;
            float baseDpi = (dpi == 0f) ? 264f : dpi;
            return baseDpi;
        }
    }
    public static float dpiFactor {
        get {
            return Mathf.Pow((5.818181819f / (Screen.height / BaseMenuUI.dpi)), 0.25f);
        }
    }
    public static float dpiFactorRaw {
        get {
            return 5.818181819f / (Screen.height / BaseMenuUI.dpi);
        }
    }
    public static float globalScaleFactor {
        get {
            return 0.5f + (((float)Screen.height - 480f) / (1536f - 480f)) * 0.5f; // Thats 0.5f is the target scale factor
        }
    }
    public static float globalScaleFactorForButtons {
        get {
            return ((float)Screen.height / 1536) * dpiFactor;
        }
    }
    public static float globalScaleFactorForMenus {
        get {
            return ((float)Screen.height / 1536);
        }
    }

    /// <summary>
    /// Returns true if device is detected as a small device.
    /// </summary>
    /// <returns></returns>
    protected static bool IsSmallScreen() {
        float width = Screen.width / dpi;
        float height = Screen.height / dpi;
        float screenDiagonalAsPhysicalInchesMaybe = Mathf.Sqrt(width * width + height * height);

        return screenDiagonalAsPhysicalInchesMaybe < 7f;
    }

    // Possibly faulty method for getting scale
    // based on screen height.
    public static float CalculateLinearScaleFactor(int minHeight, int targetHeight, int screenHeight, float minScale, float targetScale) {
        return (minScale + (((float)screenHeight - (float)minHeight) / ((float)targetHeight - (float)minHeight)) * (targetScale - minScale));
    }

    public MenuTweenState GetTweenState() {
        return this.tweenState;
    }

    /// <summary>
    /// Every UI based on this class should have an init method, which calls
    /// this base class method.  Optional parameters for width and height can be provided,
    /// and those will end up to the SetupMenu method.
    /// 
    /// The UIs should not really need to do much else on the basis of init for starters.
    /// </summary>
    /// <param name="menuParent"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void Init(Transform menuParent, int width = 0, int height = 0) {
        base.transform.SetParent(menuParent);

        this.FindOwnComponents();
        this.RegisterListeners();
        this.SetupMenu(width, height);

        this.isMenuSetupDone = true;
    }

    /// <summary>
    /// This method can be used when the menu should register listeners to various US.
    /// Note: you need to implement the method and remember to call this at proper 
    /// place, such as in init.
    /// </summary>
    public virtual void RegisterListeners() {
    }

    /// <summary>
    /// This method can be used when the menu should unregister listeners it has registered
    /// to various US.
    /// Note: you need to implement the method and remember to call this at proper 
    /// place, such as on destroying.
    /// </summary>
    public virtual void RemoveListeners() {
    }

    /// <summary>
    /// This is called at unity callback called at destroying an object
    /// by unity.
    /// </summary>
    private void OnDestroy() {
        this.RemoveListeners();
    }

    /// <summary>
    /// Every UI based on this class should have a method FindOwnComponents.  It should also 
    /// call this method as their first step.
    /// 
    /// The idea is that this way all the components used by the class are accessible from the
    /// methods as private members and are not in public domain.
    /// </summary>
    protected virtual void FindOwnComponents() {
    }

    /// <summary>
    /// This is similar to transform.Find, but for actual components.
    /// Note: be sure the component exists before using this, as it won't tell if the
    /// result is null or something non-null.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="exactGameObjectName"></param>
    /// <returns></returns>
    protected T FindComponent<T>(string exactGameObjectName) {
        return transform.Find(exactGameObjectName).GetComponent<T>();
    }

    /// <summary>
    /// This is version of FindComponent, which allows specifying some other first level
    /// parent than this object to be used, as well as making the method static.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="par"></param>
    /// <param name="exactGameObjectName"></param>
    /// <returns></returns>
    public static T FindComponent<T>(Transform par, string exactGameObjectName) {
        return par.Find(exactGameObjectName).GetComponent<T>();
    }

    /// <summary>
    /// This is similar to transform.Find, but for actual GameObjects.
    /// Note: be sure the GameObject exists before using this, as it won't tell if the
    /// result is null or something non-null.
    /// </summary>
    /// <param name="exactGameObjectName"></param>
    /// <returns></returns>
    protected GameObject FindGameObject(string exactGameObjectName) {
        return transform.Find(exactGameObjectName).gameObject;
    }

    /// <summary>
    /// This is version of FindGameObject, which allows specifying some other first level
    /// parent than this object to be used, as well as making the method static.
    /// </summary>
    /// <param name="par"></param>
    /// <param name="exactGameObjectName"></param>
    /// <returns></returns>
    public static GameObject FindGameObject(Transform par, string exactGameObjectName) {
        return par.Find(exactGameObjectName).gameObject;
    }

    /// <summary>
    /// Every UI based on this class should have a method SetupMenu, but it's okay for them
    /// to not do anything for now.  Please use the override to add proper size of the UI 
    /// and also to do some scaling operations that would otherwise probably need to be 
    /// written in Init.
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    protected virtual void SetupMenu(int width, int height) {
    }

    /// <summary>
    /// Classes based on this and that are around in the GUI can query using this method
    /// if player related position has changed enough for the menu to be closed.  The most common 
    /// case for this is that the player has moved too far away or has done something else
    /// not allowed while the menu is open.
    /// </summary>
    /// <param name="mapPoint"></param>
    /// <returns></returns>
    protected bool ShouldCloseMenuByPlayerValues(BasicTypes.Vector2i mapPoint) {
        if (this.tweenState == MenuTweenState.Visible && ControllerHelper.worldController.player != null) {
            if (ControllerHelper.worldController.player.IsPlayerDead() ||
                !ControllerHelper.worldController.world.IsMapPointNearEnough(mapPoint, ControllerHelper.worldController.player.currentPlayerMapPoint, ConfigData.defaultRange)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Override this when you don't want the menu it be displayed when history menus
    /// are being shown.
    /// </summary>
    /// <returns></returns>
    public virtual bool IsPartOfMenuStack() {
        return true;
    }

    /// <summary>
    /// If your menu should have a black veil that prevents clicking all else when
    /// the menu is open, override this method.
    /// </summary>
    /// <returns></returns>
    public virtual bool DoesMenuNeedBlackVeil() {
        return false;
    }

    /// <summary>
    /// Override this to explicitly set some layer for your menu if something else is
    /// wanted than that UI is automatically drawn on top.  Layer is also used for determining
    /// when to prevent clicking of all else when black veil is used.  Similar mechanism is used
    /// for prevent clicking when popups are open.
    /// </summary>
    /// <returns></returns>
    public virtual int GetBlackVeilLayer() {
        return 0;
    }

    /// <summary>
    /// If menu needs to be shown or hidden based on its current state, call this to do it
    /// as appropriate.
    /// </summary>
    public virtual void DoShowOrHideBasedOnCurrentState() {
        if (this.tweenState == MenuTweenState.Hidden) {
            this.ShowMenu();
        }
        else if (this.tweenState == MenuTweenState.Visible) {
            this.HideMenu();
        }
        else {
            // Do nothing when (currentTweenState == MenuTweenState.Tweening)
        }
    }

    /// <summary>
    /// Call this to show a menu based on this class.
    /// </summary>
    /// <param name="doInstant"></param>
    public virtual void ShowMenu(bool doInstant = false) {
        if (this.tweenState != MenuTweenState.Hidden) {
            return;
        }
        
        this.tweenState = MenuTweenState.Tweening;
        this.DoVisualRefresh();
        gameObject.SetActive(true);
        StartCoroutine(DoShowAnimation(doInstant));
    }

    /// <summary>
    /// Override this to setup how the show animation is supposed to be tweened.
    /// </summary>
    /// <param name="doInstant"></param>
    /// <returns></returns>
    protected virtual IEnumerator DoShowAnimation(bool doInstant = false) {
        this.tweenState = MenuTweenState.Visible;
        yield return null;
    }

    /// <summary>
    /// Call this to hide a menu based on this class.
    /// </summary>
    /// <param name="doInstant"></param>
    public virtual void HideMenu(bool doInstant = false) {
        if (this.tweenState != MenuTweenState.Visible) {
            return;
        }
        
        this.tweenState = MenuTweenState.Tweening;
        StartCoroutine(DoHideAnimation(doInstant));
    }

    /// <summary>
    /// Override this to setup how the hide animation is supposed to be tweened.
    /// </summary>
    /// <param name="doInstant"></param>
    /// <returns></returns>
    protected virtual IEnumerator DoHideAnimation(bool doInstant = false) {
        this.tweenState = MenuTweenState.Hidden;
        this.gameObject.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// This is just a way to turn on or off an icon on what player
    /// sees as his own avatar in the MMO.
    /// </summary>
    /// <param name="iconOn"></param>
    public virtual void SetPlayerMenuStatusIcon(bool iconOn) {
        ControllerHelper.playerNamesManager.UpdateMyStatusIcon(iconOn ? PlayerNamesManager.StatusIconType.Reading : PlayerNamesManager.StatusIconType.Empty);
    }

    /// <summary>
    /// This method is supposed to be used when it's suitable to make UI to show various
    /// texts reflecting real underlying state.
    /// </summary>
    public virtual void DoVisualRefresh() {
    }

    /// <summary>
    /// This is used to check if all the conditions are appropriate for pressing buttons
    /// of this menu.  This should always be called by all button actions of any derived class
    /// before allowing the action.
    /// 
    /// It checks that the UI is visible.
    /// </summary>
    /// <returns></returns>
    protected bool ShouldWeHandleButtonPress() {
        if (this.tweenState != MenuTweenState.Visible) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Call this when programatically triggering hardware back button press.
    /// </summary>
    public virtual void HardwareBackButtonPressed() {
    }

    /// <summary>
    /// Minor method provided in case you need automatic scaling that also
    /// resizes the container to keep the menu the same size during scaling.
    /// </summary>
    /// <param name="rec"></param>
    /// <param name="wantedSizeInVisiblePixels"></param>
    /// <param name="scale"></param>
    public static void SetScaleAndSize(RectTransform rec, Vector2 wantedSizeInVisiblePixels, float scale) {
        SetScaleAndSize(rec, Mathf.RoundToInt(wantedSizeInVisiblePixels.x), Mathf.RoundToInt(wantedSizeInVisiblePixels.y), scale);
    }

    /// <summary>
    /// Minor method provided in case you need automatic scaling that also
    /// resizes the container to keep the menu the same size during scaling.
    /// </summary>
    /// <param name="rec"></param>
    /// <param name="wantedWidthInVisiblePixels"></param>
    /// <param name="wantedHeightInVisiblePixels"></param>
    /// <param name="scale"></param>
    public static void SetScaleAndSize(RectTransform rec, int wantedWidthInVisiblePixels, int wantedHeightInVisiblePixels, float scale = 1f) {
        rec.sizeDelta = new Vector2(wantedWidthInVisiblePixels / scale, wantedHeightInVisiblePixels / scale);
        rec.localScale = new Vector3(scale, scale, 1);
    }

    /// <summary>
    /// Get the apparent size after scaling as a vector.
    /// </summary>
    /// <param name="rec"></param>
    /// <returns></returns>
    public static Vector2 GetSizeInPixels(RectTransform rec) {
        return new Vector2(rec.sizeDelta.x * rec.localScale.x, rec.sizeDelta.y  * rec.localScale.y);
    }

    /// <summary>
    /// Get the apparent width after scaling as an int.
    /// </summary>
    /// <param name="rec"></param>
    /// <returns></returns>
    public static int GetWidthInPixels(RectTransform rec) {
        return (int)(rec.sizeDelta.x * rec.localScale.x);
    }

    /// <summary>
    /// Get the apparent height after scaling as an int.
    /// </summary>
    /// <param name="rec"></param>
    /// <returns></returns>
    public static int GetHeightInPixels(RectTransform rec) {
        return (int)(rec.sizeDelta.y * rec.localScale.y);
    }

    /// <summary>
    /// Allows setting the font size on an UI.Text with some scale factor.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="scaleFactor"></param>
    public static void SetFontSize(Text text, float scaleFactor) {
        text.fontSize = Mathf.RoundToInt(text.fontSize * scaleFactor);
    }

    /// <summary>
    /// Allows setting the font size on an UI.Text with some scale factor.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="newSize"></param>
    /// <param name="scaleFactor"></param>
    public static void SetFontSize(Text text, int newSize, float scaleFactor) {
        text.fontSize = Mathf.RoundToInt(newSize * scaleFactor);
    }

    /// <summary>
    /// Allows setting the font size on an TextMeshProUGUI with some scale factor.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="scaleFactor"></param>
    public static void SetFontSize(TextMeshProUGUI text, int newSize, float scaleFactor) {
        text.fontSize = Mathf.RoundToInt(newSize * scaleFactor);
    }

    public static readonly int[] slotSizes = new int[] { 64, 96, 128, 160 };

    /// <summary>
    /// This method actually returns default slot size if it can find one from ConfigData.  Or it
    /// returns newly calculated default size.
    /// 
    /// Note now that ConfigData slotSizeSetting is used.
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static int GetSizeOfSlotInPixels(int width, int height) {
        int size = GetDefaultSizeOfSlotInPixels(height);
        if (ConfigData.slotSizeSetting >= 0 && ConfigData.slotSizeSetting < slotSizes.Length) {
            return slotSizes[ConfigData.slotSizeSetting];
        }

        return size;
    }

    /// <summary>
    /// The largest slot size allowed on this device (the default size when none is allowed).
    /// </summary>
    public static int GetMaxSizeOfSlotInPixels(int height) {
        int[] allowedSizes = GetAllowedSlotSizes(height);
        if (allowedSizes.Length > 0) {
            return slotSizes[allowedSizes[allowedSizes.Length - 1]];
        }

        return GetDefaultSizeOfSlotInPixels(height);
    }

    /// <summary>
    /// Do not call this unless you want to possibly use wastly different slot size than
    /// user has set, which is done in one place only at the time of writing.
    /// 
    /// Returns a default value.
    /// </summary>
    /// <param name="height"></param>
    /// <returns></returns>
    public static int GetDefaultSizeOfSlotInPixels(int height) {
        int sizeAsLines = height / 10;
        int multiplier = Mathf.RoundToInt(((float)(sizeAsLines) + 0.1f) / 32f * (dpiFactor - 0.06f));
        int temp1 = multiplier * 32;
        if (temp1 < slotSizes[0]) {
            temp1 = slotSizes[0];
        }
        else if (temp1 > slotSizes[slotSizes.Length - 1]) {
            temp1 = slotSizes[slotSizes.Length - 1];
        }

        return temp1;
    }

    /// <summary>
    /// Used to return all the allowed slot size settings by checking which are allowed
    /// on this device.  Provides a defaultSize to be set via it as a side effect.
    /// 
    /// Return array should be only used to verify if current setting is allowed.
    /// </summary>
    /// <param name="defaultSize"></param>
    /// <param name="screenHeight"></param>
    /// <returns></returns>
    public static int[] GetAllowedSlotSizes(out int defaultSize, int screenHeight) {
        defaultSize = GetDefaultSizeOfSlotInPixels(screenHeight);

        List<int> allowedSizes = new List<int>();
        for (int i = 0; i < slotSizes.Length; i++) {
            if (SlotSizeCanBeSetTo(defaultSize, slotSizes[i])) {
                allowedSizes.Add(i);
            }
        }
        return allowedSizes.ToArray();
    }

    /// <summary>
    /// Used to verify what value should be used at the point, which allows configuration
    /// files that were possibly edited to use other values to be accepted by checking
    /// if those values are allowed ones.
    /// 
    /// It returns -1 if cannot use the setting provided.
    /// </summary>
    /// <param name="setting"></param>
    /// <param name="screenHeight"></param>
    /// <returns></returns>
    public static int VerifySlotSizeSetting(int setting, int screenHeight) {
        int[] allowedSizes = GetAllowedSlotSizes(screenHeight);

        for (int i = 0; i < allowedSizes.Length; i++) {
            if (allowedSizes[i] == setting) {
                return allowedSizes[i];
            }
        }
        return -1;
    }
    /// <summary>
    /// Used to return all the allowed slot size settings by checking which are allowed
    /// on this device.
    /// 
    /// Return array should be only used to verify if current setting is allowed.
    /// </summary>
    /// <param name="screenHeight"></param>
    /// <returns></returns>
    public static int[] GetAllowedSlotSizes(int screenHeight) {
        int defaultSize = GetDefaultSizeOfSlotInPixels(screenHeight);

        List<int> allowedSizes = new List<int>();
        for (int i = 0; i < slotSizes.Length; i++) {
            if (SlotSizeCanBeSetTo(defaultSize, slotSizes[i])) {
                allowedSizes.Add(i);
            }
        }
        return allowedSizes.ToArray();
    }

    /// <summary>
    /// Check if the requested slot size is going to be allowed on this device.
    /// </summary>
    /// <param name="originalSize"></param>
    /// <param name="newSize"></param>
    /// <returns></returns>
    private static bool SlotSizeCanBeSetTo(int originalSize, int newSize) {
        if (newSize == originalSize) {
            return true;
        }

        float size = newSize;
        if (newSize > originalSize) {
            if (size <= slotSizes[slotSizes.Length - 1]) {
                float screenSizeInLines = Screen.height / (4f);
                float totalLineSizeWithPadding = size * 2;
                return totalLineSizeWithPadding < (screenSizeInLines * dpiFactor);
            }
        }
        else {
            if (size >= slotSizes[0]) {
                float screenSizeInLines2 = Screen.height / (size);
                float linesAllowed = 16f;

                return screenSizeInLines2 < linesAllowed;
            }
        }
        return false;
    }

    /// <summary>
    /// Call this to round the position of an object using Mathf.RoundToInt.
    /// </summary>
    /// <param name="trans"></param>
    public static void LocalPositionToRounded(Transform trans) {
        Vector3 pos = trans.localPosition;
        trans.localPosition = new Vector3((float)Mathf.RoundToInt(pos.x), (float)Mathf.RoundToInt(pos.y), (float)Mathf.RoundToInt(pos.z));
    }

    /// <summary>
    /// This is version of sizeDelta={width,height} setting, which rounds values using Mathf.RoundToInt.
    /// Use this to reduce visual artifacts due to rounding errors.
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="sizeDelta"></param>
    public static void SetSizeDeltaWithRounding(RectTransform rect, Vector2 sizeDelta) {
        rect.sizeDelta = new Vector2((float)Mathf.RoundToInt(sizeDelta.x), (float)Mathf.RoundToInt(sizeDelta.y));
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="button"></param>
    public static void EnableButton(Button button) {
        EnableOrDisable(new Button[] { button }, true);
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="buttons"></param>
    public static void EnableButtons(params Button[] buttons) {
        EnableOrDisable(buttons, true);
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="button"></param>
    public static void DisableButton(Button button) {
        EnableOrDisable(new Button[] { button }, false);
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="buttons"></param>
    public static void DisableButtons(params Button[] buttons) {
        EnableOrDisable(buttons, false);
    }

    private static void EnableOrDisable(Button[] buttons, bool newState) {
        for (int i = 0; i < buttons.Length; i++) {
            if (buttons[i] != null) {
                buttons[i].gameObject.SetActive(newState);
            }
        }
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="text"></param>
    public static void EnableText(Text text) {
        EnableOrDisable(new Text[] { text }, true);
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="texts"></param>
    public static void EnableTexts(params Text[] texts) {
        EnableOrDisable(texts, true);
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="text"></param>
    public static void DisableText(Text text) {
        EnableOrDisable(new Text[] { text }, false);
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="texts"></param>
    public static void DisableTexts(params Text[] texts) {
        EnableOrDisable(texts, false);
    }

    private static void EnableOrDisable(Text[] texts, bool newState) {
        for (int i = 0; i < texts.Length; i++) {
            texts[i].gameObject.SetActive(newState);
        }
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="text"></param>
    public static void EnableText(TextMeshProUGUI text) {
        EnableOrDisable(new TextMeshProUGUI[] { text }, true);
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="texts"></param>
    public static void EnableTexts(params TextMeshProUGUI[] texts) {
        EnableOrDisable(texts, true);
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="text"></param>
    public static void DisableText(TextMeshProUGUI text) {
        EnableOrDisable(new TextMeshProUGUI[] { text }, false);
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="texts"></param>
    public static void DisableTexts(params TextMeshProUGUI[] texts) {
        EnableOrDisable(texts, false);
    }

    private static void EnableOrDisable(TextMeshProUGUI[] texts, bool newState) {
        for (int i = 0; i < texts.Length; i++) {
            texts[i].gameObject.SetActive(newState);
        }
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="arrayToDisable"></param>
    public static void DisableFollowingChildren(Transform trans, params string[] arrayToDisable) {
        for (int i = 0; i < arrayToDisable.Length; i++) {
            if (trans.Find(arrayToDisable[i]) != null) {
                trans.Find(arrayToDisable[i]).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="button"></param>
    public static void EnableInteractionForButton(Button button) {
        button.interactable = true;
    }

    /// <summary>
    /// Just some convenience methods for enabling and disabling stuff.
    /// </summary>
    /// <param name="button"></param>
    public static void DisableInteractionFromButton(Button button) {
        button.interactable = false;
    }
}
