/*
 * Fades a group of UI Image and TextMeshPro elements together by one shared alpha factor that
 * multiplies each element's own starting alpha. The constructor records those starting alphas, and
 * SetAlphas or AlphaTweenItems later scale them. SetAlphas applies the factor at once, while
 * AlphaTweenItems runs one ZestKit TweenParty over every element. UseAlphaTween arms a one-shot
 * flag, and TweenIfRequired consumes it: it fades to 0 or 1 when the flag is armed, and otherwise
 * snaps to full alpha.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;

/// <summary>
/// This class implements some helper methods to allow easier control over
/// alpha tweening for the requested UI item.
/// </summary>
public class AlphaTweenableMenu {

    /// <summary>
    /// One-shot request flag; each AlphaTweenItems call clears it, so UseAlphaTween must be called
    /// again before every faded TweenIfRequired.
    /// </summary>
    private bool useAlphaTween;
    private float tweenDuration;
    private Image[] imageComponents;
    /// <summary>
    /// Each element's authored alpha, matched by index, so a factor of 1 restores the authored
    /// look; for example, an image authored at 0.5 faded with factor 0.5 ends at 0.25.
    /// </summary>
    private float[] imageInitialAlphas;
    private TextMeshProUGUI[] tmpComponents;
    private float[] tmpInitialAlphas;
    /// <summary>
    /// The factor most recently applied or targeted, not a per-element alpha.
    /// </summary>
    private float currentAlpha;

    public AlphaTweenableMenu(Image[] imageComponents, TextMeshProUGUI[] tmpComponents, float duration, float initialAlpha = 1.0f) {
        this.imageComponents = imageComponents;
        this.imageInitialAlphas = new float[imageComponents.Length];
        for (int i = 0; i < this.imageComponents.Length; i++) {
            this.imageInitialAlphas[i] = this.imageComponents[i].color.a;
        }
        this.tmpComponents = tmpComponents;
        this.tmpInitialAlphas = new float[tmpComponents.Length];
        for (int i = 0; i < this.tmpComponents.Length; i++) {
            this.tmpInitialAlphas[i] = this.tmpComponents[i].alpha;
        }
        this.tweenDuration = duration;
        this.currentAlpha = initialAlpha;
    }

    /// <summary>
    /// Call this to set up a new instance of this class.
    /// </summary>
    /// <param name="uiElementParent"></param>
    /// <param name="fadeDuration"></param>
    /// <returns></returns>
    public static AlphaTweenableMenu SetupGenericAlphaTweenableMenuComponent(Transform uiElementParent, float fadeDuration) {
        // GetComponentsInChildren also returns the parent's own components, but by default skips
        // inactive objects, so hidden children are never faded.
        var imageComponents = uiElementParent.GetComponentsInChildren<Image>();
        var tmpComponents = uiElementParent.GetComponentsInChildren<TextMeshProUGUI>();
        return new AlphaTweenableMenu(imageComponents, tmpComponents, fadeDuration, 1.0f);
    }

    /// <summary>
    /// Call this to make the next TweenIfRequired call tween the alphas.
    /// </summary>
    public void UseAlphaTween() {
        this.useAlphaTween = true;
    }

    private void AlphaTweenItems(float newAlpha, bool doInstant = false) {
        if (doInstant) {
            SetAlphas(newAlpha);
            useAlphaTween = false;
            return;
        }

        // When already at the target, it first jumps to the opposite end so the fade still plays;
        // for example, a current of 0 and a target of 0 sets 1 and then fades to 0.
        if (this.currentAlpha == newAlpha) {
            if(this.currentAlpha == 0f) {
                this.SetAlphas(1f);
            }
            else {
                this.SetAlphas(0f);
            }
        }

        var imageGroupTween = new TweenParty(this.tweenDuration);

        for (int i = 0; i < this.imageComponents.Length; i++) {
            imageGroupTween.addTween(this.imageComponents[i].ImageAlphaTo(newAlpha * this.imageInitialAlphas[i], 0.3f));
        }
        for (int i = 0; i < this.tmpComponents.Length; i++) {
            imageGroupTween.addTween(this.tmpComponents[i].TMPalphaTo(newAlpha * this.tmpInitialAlphas[i], 0.3f));
        }

        imageGroupTween.start();
        // This is recorded as soon as the tween starts, not when it finishes.
        this.currentAlpha = newAlpha;

        useAlphaTween = false;
    }

    public void SetAlphas(float newAlpha) {
        for (int i = 0; i < this.imageComponents.Length; i++) {
            Color col = this.imageComponents[i].color;
            col.a = newAlpha * this.imageInitialAlphas[i];
            this.imageComponents[i].color = col;
        }
        for (int i = 0; i < this.tmpComponents.Length; i++) {
            this.tmpComponents[i].alpha = newAlpha * this.tmpInitialAlphas[i];
        }
        this.currentAlpha = newAlpha;
    }

    /// <summary>
    /// Call this from the owner of this class to actually do the tweening.
    /// </summary>
    /// <param name="hide"></param>
    internal void TweenIfRequired(bool hide) {
        // Without the flag, the group shows at full factor even when hide is true.
        if(useAlphaTween) {
            this.AlphaTweenItems(hide ? 0f : 1f);
        }
        else {
            this.SetAlphas(1f);
        }
    }
}
