/*
 * Lets the player pick a skin colour from a grid of buttons rebuilt each time the menu is enabled,
 * one per configured skin colour. Each button is tinted through its own copy of the skintone
 * material; clicking it moves the selection highlight onto it, applies the colour and a matching
 * eyebrow colour to the target preview player, stores the colour index in the player data, and
 * raises OnColorChange. The menu shows and hides by tweening its scale, and Close returns the
 * highlight to this object before closing through the root UI.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using System.Collections;

public class CharacterColorSelectionUI : BaseMenuUI
{
    public delegate void ColorChanged(HueSaturationBrightnessTint HSB);
    /// <summary>
    /// Raised after each colour pick with the chosen values, even when no target player is set.
    /// </summary>
    public event ColorChanged OnColorChange;
    public Material skintoneMaterial;
    public GridLayoutGroup grid;
    public Sprite skintoneGraphic;
    public Image selectionImage;
    private PlayerRenderingForUI targetPlayer;
    ITween<Vector3> tween;

    Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    Vector3 visibleScale = Vector3.one;

    void OnEnable()
    {
        if (grid)
        {
            // First, clear all of the previous color buttons
            Transform T = grid.transform;
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and every old button is removed.
            for (int i = 0; i < T.childCount; i++)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
            
            // Stops at the shorter of the colour table and normalPlayerSkinColorSettingsAmount:
            // with 12 values and an amount of 8, only the first 8 get buttons.
            for (int i = 0; i < ConfigData.skinHueSatBrightValues.Length && i < ConfigData.normalPlayerSkinColorSettingsAmount; i++)
            {
                GameObject g = AddSkinColor(ConfigData.skinHueSatBrightValues[i]);
                // The button matching the saved skinColorIndex gets the highlight; with no player
                // data none does.
                if(StaticPlayer.playerData != null && StaticPlayer.playerData.skinColorIndex == i)
                {
                    SetHighlightPosition(g.GetComponent<Button>().transform);
                }
            }
        }
    }

    private void SetHighlightPosition(Transform _t)
    {
        // As a child of the button, the highlight follows it wherever the grid layout puts it.
        selectionImage.transform.SetParent(_t);
        selectionImage.transform.localPosition = Vector3.zero;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer()
    {
        return 1;
    }

    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
    }

    GameObject AddSkinColor(HueSaturationBrightnessTint HSB)
    {
        GameObject g = new GameObject("skincolor" + HSB.hue);
        Button btn = g.AddComponent<Button>();
        ColorBlock c = btn.colors;
        c.normalColor = Color.white;
        c.highlightedColor = Color.white;
        // Only the pressed state gets a light yellow tint; the others stay white so the colour
        // comes from the image.
        c.pressedColor = new Color(1.0f, 1.0f, 0.682353f, 1.0f);
        c.disabledColor = Color.white;
        btn.colors = c;
        Image i = g.AddComponent<Image>();
        btn.targetGraphic = i;
        i.sprite = skintoneGraphic;
        // Each button needs its own material because each sets its own _Color; a shared material
        // would show every button with the last tint.
        Material skintoneMaterialInstance = new Material(skintoneMaterial);
        skintoneMaterialInstance.SetColor("_Color", HSB.tintColor);
        i.material = skintoneMaterialInstance;
        // The image colour comes from hue, saturation and brightness while tintColor goes to the
        // material, so both shape the look.
        i.color = Functions.HSLToColor(HSB.hue, HSB.saturation, HSB.brightness);
        g.transform.SetParent(grid.transform);
        g.transform.localScale = Vector3.one;
        HueSaturationBrightnessTint buttonHSB = HSB;
        btn.onClick.AddListener(() => 
        {
            SetHighlightPosition(btn.transform);
            SetSkinColor(buttonHSB);
        });
        return g;
    }

    public void SetTargetPlayer(PlayerRenderingForUI targetPlayer)
    {
        this.targetPlayer = targetPlayer;
    }

    void SetSkinColor(HueSaturationBrightnessTint HSB)
    {
        ControllerHelper.audioManager.PlaySelectionClick();

        // The index, not the values, is what the player data and the eyebrow lookup use.
        int colorIndex = ConfigData.GetSkinColorIndex(HSB);

        if (targetPlayer != null)
        {
            // This is how we change the color of the player on character creation
            targetPlayer.playerForUIScript.SetPlayerSkinHueSatBright(HSB);

            // Also have the eyebrows match the current skin color
            targetPlayer.playerForUIScript.SetPlayerEyebrowsHueSatBright(ConfigData.GetEyebrowsColor(colorIndex));

        }

        // Also set the skin color index on the player data for future instantiations
        StaticPlayer.playerData.skinColorIndex = colorIndex;

        // Now send this color to all of the other people who need to know about the change
        if (OnColorChange != null)
            OnColorChange(HSB);
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        if (doInstant)
        {
            // An instant hide snaps to hidden scale with no completion handler, so the object
            // stays active.
            UIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
        }

        yield return null;
        if (!doInstant)
        {
            System.Action<ITween<Vector3>> onCompleteFunc; 
            onCompleteFunc = (tween) => {(tween.context as CharacterColorSelectionUI).HideCompleted();};
            UIAnimation(hiddenScale, MenuTweenState.Hidden, false, onCompleteFunc);
        }
    }

    private void UIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;
            if (tween != null)
            {
                tween.stop(true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            tween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            tween.start();
        }
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        this.gameObject.SetActive(false);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        if (doInstant)
        {
            UIAnimation(visibleScale, MenuTweenState.Visible, true, null);
        }

        yield return null;
        if (!doInstant)
        {
            System.Action<ITween<Vector3>> onCompleteFunc; 
            onCompleteFunc = (tween) => {(tween.context as CharacterColorSelectionUI).ShowCompleted();};
            UIAnimation(visibleScale, MenuTweenState.Visible, false, onCompleteFunc);
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1f);
        transform.localScale = hiddenScale;

        // Dividing by globalScaleFactor cancels the menu's own scale and multiplying applies
        // globalScaleFactorForMenus: with factors 2 and 1.5, a scale of 1 becomes 0.75, which
        // shows as 1.5 under the parent.
        Transform backButton = FindGameObject(transform, "BackButton").transform;
        Transform backButtonText = FindGameObject(transform, "BackButtonText").transform;
        backButton.localScale /= globalScaleFactor;
        backButton.localScale *= globalScaleFactorForMenus;
        backButtonText.localScale /= globalScaleFactor;
        backButtonText.localScale *= globalScaleFactorForMenus;
    }

    public override void HardwareBackButtonPressed()
    {
        Close();
    }

    public void Close()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // Moves the highlight out of the grid first, so it is not destroyed with the buttons when
        // OnEnable rebuilds them.
        this.selectionImage.transform.SetParent(this.transform);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(CharacterColorSelectionUI));
    }
}
