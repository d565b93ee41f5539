/*
 * Drives a reveal card for a randomly rolled item. Init resets the card face-down: it shows the
 * placeholder sprite, clears the amount and hides the flares, badges and label. SetRarity stores
 * the rarity that later picks the background tint, the badge, the rare glow colour and the sound
 * in PlaySFX. Hide squeezes the card's x-scale almost to zero, and its completion handler calls
 * HideCompleted. HideCompleted swaps in the real sprite and amount, plays the flash, rotation and
 * label tweens, and calls Show to widen the card again, which gives a flip. Hide and Show share
 * the stored scale tween, so each stops a running one before starting its own.
 */
using UnityEngine;
using System;
using Prime31.ZestKit;
using UnityEngine.UI;

public class MainMenuRandomItemScript : MonoBehaviour
{
    /// <summary>
    /// Only the x axis is squeezed, so tweening between this and visibleScale makes the card turn
    /// edge-on and back, like a horizontal flip.
    /// </summary>
    Vector3 hiddenScale = new Vector3(.001f, 1.0f, 1.0f);
    Vector3 visibleScale = Vector3.one;

    public Color rareFlareColor;
    public Color ultraRareFlareColor;

    public UnityEngine.UI.Image[] backgroundGroup;
    public UnityEngine.UI.Image flareBackground;
    public UnityEngine.UI.Image flare_flash;

    public UnityEngine.UI.Image itemLabelGroup;

    public TMPro.TextMeshProUGUI label;

    public GameObject rarityBadge_Rare;
    public GameObject rarityBadge_Ultra;

    public GameObject flare_flashwhenRare;

    /// <summary>
    /// Cached in Awake from the children named Icon and IconShadow, for the sprite swaps in Init
    /// and SetPrizeImage.
    /// </summary>
    GameObject icon;
    GameObject iconShadow;
    Image iconImage;
    Image iconShadowImage;

    RectTransform recttransformIconImage;
    RectTransform recttransformIconShadowImage;

    private TMPro.TextMeshProUGUI labelAmount;
    /// <summary>
    /// Stays Common until SetRarity runs; PlaySFX, SetHSL and HideCompleted all branch on it.
    /// </summary>
    ItemRollValuation rarity = ItemRollValuation.Common;

    public Sprite defaultIconSprite;
    /// <summary>
    /// Set by Init but shown only once SetPrizeImage runs; until then the icon displays
    /// defaultIconSprite.
    /// </summary>
    Sprite itemSprite;
    int itemAmount;

    /// <summary>
    /// The current scale tween, shared by Hide and Show so that one can stop the other's running
    /// tween.
    /// </summary>
    ITween<Vector3> tween;

    void Awake()
    {
        icon = transform.Find("Icon").gameObject;
        if (icon != null)
        {
            iconImage = icon.GetComponent<Image>();
            recttransformIconImage = icon.GetComponent<RectTransform>();
        }
        iconShadow = transform.Find("IconShadow").gameObject;
        if (iconShadow != null)
        {
            iconShadowImage = iconShadow.GetComponent<Image>();
            recttransformIconShadowImage = iconShadow.GetComponent<RectTransform>();
        }

        labelAmount = transform.Find("Label").GetComponent<TMPro.TextMeshProUGUI>();

        // Both flare images start fully transparent; HideCompleted and Show fade them in and out
        // with alpha tweens.
        if (flare_flash != null)
        {
            Color c = flare_flash.color; c.a = 0;
            flare_flash.color = c;
        }

        if (flareBackground != null)
        {
            Color c = flareBackground.color; c.a = 0;
            flareBackground.color = c;
            flareBackground.gameObject.SetActive(false);
        }

        if (itemLabelGroup != null)
        {
            // A zero scale hides the label group until HideCompleted tweens it to full size or
            // ShowPrize sets it directly.
            itemLabelGroup.transform.localScale = Vector2.zero;
        }
    }

    public Image GetIcon()
    {
        return icon.GetComponent<Image>();
    }

    public void PlaySFX()
    {
        // Each of the three rarities has its own flip sound; any other value plays nothing.
        if (rarity == ItemRollValuation.Common)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ShopFlipCard);
        }
        else if (rarity == ItemRollValuation.Rare)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ShopFlipCard_Rare);
        }
        else if (rarity == ItemRollValuation.UltraRare)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ShopFlipCard_UltraRare);
        }
    }

    /// <summary>
    /// Puts the card back in its face-down state for a new roll. The sprite and amount are only
    /// stored here and appear later through SetPrizeImage and SetPrizeValue. The icon and its
    /// shadow show the placeholder at native size and unit scale.
    /// </summary>
    public void Init(Sprite iconSprite, int amount, string itemName)
    {
        itemSprite = iconSprite;
        itemAmount = amount;


        iconImage.sprite = defaultIconSprite;
        iconImage.SetNativeSize();
        iconImage.transform.localScale = Vector3.one;
        icon.SetActive(true);


        iconShadowImage.sprite = defaultIconSprite;
        iconShadowImage.SetNativeSize();
        iconShadowImage.transform.localScale = Vector3.one;
        iconShadow.SetActive(true);



        if (labelAmount != null)
        {
            // Cleared here; SetPrizeValue refills it only when the amount is above zero, so an
            // amount of zero leaves it blank.
            labelAmount.text = String.Empty;
        }

        if (label != null)
        {
            label.text = itemName;
        }

        if (flareBackground)
        {
            Color c = flareBackground.color; c.a = 0;
            flareBackground.color = c;
            flareBackground.gameObject.SetActive(false);
        }

        if (flare_flash != null)
        {
            Color c = flare_flash.color; c.a = 0;
            flare_flash.color = c;
            flare_flash.gameObject.SetActive(false);
        }

        if (itemLabelGroup != null)
        {
            itemLabelGroup.transform.localScale = Vector2.zero;
        }

        rarityBadge_Rare.SetActive(false);
        rarityBadge_Ultra.SetActive(false);

        // Strips any rarity material and tint left by the previous roll and hides both badges.
        ResetHSL();

        flare_flashwhenRare.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reveals the prize without the flip: it sets the image and amount and shows the label group
    /// at full scale at once.
    /// </summary>
    public void ShowPrize(PlayerData.InventoryKey ik)
    {
        SetPrizeImage(ik);
        SetPrizeValue();


        labelAmount.gameObject.SetActive(true);
        itemLabelGroup.transform.localScale = Vector3.one;
    }



    /// <summary>
    /// Applies the rarity look to every background image. Rare and UltraRare get the HSV material,
    /// a tint from Functions.HSLToColor and their badge. Any other rarity restores the default
    /// material, white and no badges. The badges are switched inside the loop, so an empty array
    /// leaves them as they were.
    /// </summary>
    void SetHSL()
    {
        if (backgroundGroup != null)
        {
            for (int i = 0; i < backgroundGroup.Length; i++)
            {
                if (rarity == ItemRollValuation.Rare)
                {
                    backgroundGroup[i].material = ControllerHelper.uiSpriteStorage.spriteHSVMaterial;
                    backgroundGroup[i].color = Functions.HSLToColor(-160, 35, 0);
                    rarityBadge_Rare.SetActive(true);
                }
                else if (rarity == ItemRollValuation.UltraRare)
                {
                    backgroundGroup[i].material = ControllerHelper.uiSpriteStorage.spriteHSVMaterial;
                    backgroundGroup[i].color = Functions.HSLToColor(96, 0, 0);
                    rarityBadge_Ultra.SetActive(true);
                }
                else
                {
                    backgroundGroup[i].material = null;
                    backgroundGroup[i].color = Color.white;
                    rarityBadge_Ultra.SetActive(false);
                    rarityBadge_Rare.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Also switches the badges off only inside the loop, so with an empty backgroundGroup they
    /// keep their current state.
    /// </summary>
    void ResetHSL()
    {
        for (int i = 0; i < backgroundGroup.Length; i++)
        {
            backgroundGroup[i].material = null;
            backgroundGroup[i].color = Color.white;
            rarityBadge_Ultra.SetActive(false);
            rarityBadge_Rare.SetActive(false);
        }
    }

    /// <summary>
    /// Only stores the value; it takes effect when SetHSL, PlaySFX or HideCompleted next run.
    /// </summary>
    public void SetRarity(ItemRollValuation _rarity)
    {
        rarity = _rarity;
    }

    /// <summary>
    /// Starts the first half of the flip. The card snaps to full scale, any running scale tween is
    /// stopped, and the card shrinks to hiddenScale over 0.133 s. When that ends, HideCompleted(ik)
    /// swaps in the prize.
    /// </summary>
    public void Hide(PlayerData.InventoryKey ik)
    {
        transform.localScale = visibleScale;

        if (tween != null && tween.isRunning())
        {
            tween.stop(true);
        }

        tween = transform.ZKlocalScaleTo(hiddenScale, .133f).setContext(transform).setRecycleTween(false).setCompletionHandler((tween) =>
        {
            // The handler finds the card again from the tween context, which is its own transform,
            // rather than from a captured reference.
            var data = tween.context as RectTransform;
            MainMenuRandomItemScript script = data.GetComponent<MainMenuRandomItemScript>();
            if (script != null)
            {
                script.HideCompleted(ik);
            }
        });

        tween.start();
    }

    /// <summary>
    /// Shows the real sprite only if Init supplied one; otherwise the placeholder stays.
    /// SetNativeSize runs before sizeDelta is multiplied, so repeated calls don't compound. For
    /// example, a 32x32 sprite with a multiplier of 2 gets a sizeDelta of 64x64 and is then drawn
    /// at 1.8 scale. The icon is tinted by item and block type, then SetHSL tints the background
    /// for the rarity.
    /// </summary>
    void SetPrizeImage(PlayerData.InventoryKey ik)
    {
        if (icon != null)
        {
            if (itemSprite != null)
            {
                iconImage.sprite = itemSprite;
                iconImage.SetNativeSize();
                iconImage.transform.localScale = Vector3.one * 1.8f;
                recttransformIconImage.sizeDelta *= MainMenuLogic.pixelSpriteMultiplier;
                icon.SetActive(true);

                Functions.SetImageHSL(ik.itemType, ik.blockType, iconImage);
                SetHSL();

                // The shadow gets the same sprite and sizing so it lines up with the icon.
                if (iconShadow != null && itemSprite != null)
                {
                    iconShadowImage.sprite = itemSprite;
                    iconShadowImage.SetNativeSize();
                    iconShadowImage.transform.localScale = Vector3.one * 1.8f;
                    recttransformIconShadowImage.sizeDelta *= MainMenuLogic.pixelSpriteMultiplier;
                    iconShadow.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Leaves the text empty for zero or negative amounts.
    /// </summary>
    void SetPrizeValue()
    {
        if (labelAmount != null && itemAmount > 0)
        {
            labelAmount.text = itemAmount.ToString();
        }
    }

    /// <summary>
    /// Runs while the card is squeezed to hiddenScale, so the content swap happens while the card
    /// is edge-on. The flash fades in over 0.18 s and out over 0.266 s while turning for 0.3 s. The
    /// label grows and Show widens the card back out.
    /// </summary>
    public void HideCompleted(PlayerData.InventoryKey ik)
    {
        SetPrizeImage(ik);
        SetPrizeValue();

        flareBackground.gameObject.SetActive(true);
        flare_flash.gameObject.SetActive(true);

        // The rotation is reset first, so each reveal starts the turn from the same pose.
        flare_flash.rectTransform.localRotation = Quaternion.identity;
        var tweenFlash = flare_flash.ImageAlphaTo(1, .18f).setContext(this).setEaseType(EaseType.SineOut).setCompletionHandler((tween) =>
        {
            var tweenInner = flare_flash.ImageAlphaTo(0, 0.266f).setEaseType(EaseType.SineInOut);
            tweenInner.start();
        });

        // The target is a quarter turn that takes the flash's up axis onto its right axis.
        var tweenRotate = flare_flash.rectTransform.ZKlocalRotationTo(Quaternion.FromToRotation(flare_flash.rectTransform.up, flare_flash.rectTransform.right), .3f).setEaseType(EaseType.SineInOut).setRecycleTween(false);
        tweenRotate.start();

        tweenFlash.start();

        // Rare and UltraRare show the glow in their inspector colours. Common hides it and resets
        // it to half-transparent white.
        if (rarity != ItemRollValuation.Common)
        {
            flare_flashwhenRare.gameObject.SetActive(true);

            if (rarity == ItemRollValuation.Rare)
            {
                flare_flashwhenRare.GetComponent<Image>().color = rareFlareColor;
            }
            else if (rarity == ItemRollValuation.UltraRare)
            {
                flare_flashwhenRare.GetComponent<Image>().color = ultraRareFlareColor;
            }
        }
        else
        {
            flare_flashwhenRare.gameObject.SetActive(false);
            Color c = Color.white;
            c.a = .5f;
            flare_flashwhenRare.GetComponent<Image>().color = c;
        }

        if (itemLabelGroup != null)
        {
            // Grows the label group from zero to full size over the same 0.133 s as the card's
            // scale tween.
            var labelTween = itemLabelGroup.transform.ZKlocalScaleTo(Vector3.one, .133f).setRecycleTween(false);
            labelTween.start();
        }

        Show();
    }

    /// <summary>
    /// Second half of the flip. The card snaps to hiddenScale, any running scale tween is stopped,
    /// and the card widens to full scale over 0.133 s. At the same time the background flare fades
    /// in over 0.133 s and then out over 0.266 s.
    /// </summary>
    public void Show()
    {
        transform.localScale = hiddenScale;

        if (tween != null && tween.isRunning())
        {
            tween.stop(true);
        }

        tween = transform.ZKlocalScaleTo(visibleScale, .133f).setContext(transform).setRecycleTween(false).setCompletionHandler((tween) =>
        {
            var data = tween.context as RectTransform;
            MainMenuRandomItemScript script = data.GetComponent<MainMenuRandomItemScript>();
            if (script != null)
            {
                script.ShowCompleted();
            }
        });

        var flareTween = flareBackground.ImageAlphaTo(1, .133f).setContext(this).setCompletionHandler((tween) =>
        {
            var flareInnerTween = flareBackground.ImageAlphaTo(0, 0.266f);
            flareInnerTween.start();
        });
        flareTween.start();

        tween.start();
    }

    public void ShowCompleted()
    {
    }
}
