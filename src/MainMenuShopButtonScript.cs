/*
 * Fills one shop entry button from a ShopNode. Awake caches child objects by path. Init sets the
 * title, description and price texts, the category background chosen by node id, the "new" and
 * ribbon labels, the ad image animation and the icon. The icon is either a local sprite or one
 * downloaded from a URL in a coroutine. SetAdState later switches the price area between a
 * watchable ad and a cooldown countdown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;

public class MainMenuShopButtonScript : MonoBehaviour
{
    ShopNode node;
    public GameObject group;
    public GameObject groupPrice;

    public UnityEngine.UI.Image storeImage;
    public TextMeshProUGUI textmeshLabelTitle;
    public TextMeshProUGUI textmeshLabelDescription;
    public TextMeshProUGUI textmeshLabelPrice;
    public TextMeshProUGUI textmeshLabelItemsToBuy;
    public TextMeshProUGUI textmeshLabelRibbon;
    public GameObject ribbonObject;

    GameObject mainCategoryDiamonds;
    GameObject mainCategoryItems;
    GameObject mainCategoryVip;

    public GameObject adImageOpen;
    public GameObject adImageClosed;

    public TextMeshProUGUI newProductText;

    public Texture2D imageWebBasicTexture;
    public GameObject imageNewProductRibbon;

    public UnityEngine.UI.Image imageIconLocal;
    RawImage imageIconWeb;

    /// <summary>
    /// Set when a download coroutine starts and cleared when it ends, so a repeat Init during a
    /// download does not start a second one.
    /// </summary>
    bool loading = false;

    void Awake()
    {
        // Paths are relative to the button; when a group is missing, its fields stay null and Init
        // skips them through its null checks.
        Transform itemImageBackground = transform.Find("Group/Item Background");
        if (itemImageBackground != null)
        {
            imageIconLocal = itemImageBackground.Find("Mask Area/Image Local").GetComponent<Image>();
            imageIconWeb = itemImageBackground.Find("Mask Area/Image Web").GetComponent<RawImage>();
        }

        Transform mainBackground = transform.Find("Main Background");
        if (mainBackground != null)
        {
            mainCategoryDiamonds = mainBackground.Find("Diamonds").gameObject;
            mainCategoryItems = mainBackground.Find("Items").gameObject;
            mainCategoryVip = mainBackground.Find("VIP").gameObject;
        }
        Transform bottom = transform.Find("Bottom");
        if (bottom != null)
        {
            // When Bottom exists, this replaces any label assigned in the inspector.
            textmeshLabelItemsToBuy = bottom.Find("Amount").GetComponent<TextMeshProUGUI>();
        }
    }

    public void RemoveNewLabel()
    {
        if (imageNewProductRibbon != null)
        {
            imageNewProductRibbon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing for a null node.
    /// </summary>
    public void Init(ShopNode node)
    {
        if (node != null)
        {
            this.node = node;
            float price = node.GetPrice();
            string description = node.GetDescription();

            if (textmeshLabelTitle != null)
            {
                textmeshLabelTitle.text = node.GetName();
            }


            // All three category backgrounds are hidden first. Then id 1 shows Diamonds, 2 shows
            // VIP and 3 shows Items; any other id shows none.
            if (mainCategoryDiamonds != null)
            {
                mainCategoryDiamonds.SetActive(false);
            }

            if (mainCategoryVip != null)
            {
                mainCategoryVip.SetActive(false);
            }

            if (mainCategoryItems != null)
            {
                mainCategoryItems.SetActive(false);
            }

            int id = node.GetId();
            if (id == 1)
            {
                mainCategoryDiamonds.SetActive(true);

            }
            else if (id == 2)
            {
                mainCategoryVip.SetActive(true);
            }
            else if (id == 3)
            {
                mainCategoryItems.SetActive(true);
            }

            if (adImageClosed != null)
            {
                adImageClosed.SetActive(false);
            }
            // Each call adds a StoreImageAnimation to the open ad image. It is set up from the
            // ADShow entry of the scene's MainMenuShopLogic and kept inactive until
            // SetAdState(true).
            if (adImageOpen != null)
            {
                adImageOpen.SetActive(false);
                MainMenuShopLogic.StoreImageAnimation script = adImageOpen.AddComponent<MainMenuShopLogic.StoreImageAnimation>();
                MainMenuShopLogic shopLogic = FindObjectOfType<MainMenuShopLogic>();
                MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf conf = shopLogic.FindLocalSprite("ADShow");
                script.SetTargetImage(adImageOpen.GetComponent<Image>());
                script.SetConf(conf);
                script.Init();
            }

            if (textmeshLabelDescription != null)
            {
                textmeshLabelDescription.text = description;

            }

            // IAP nodes show the store's localized price. Other nodes show their child count, so
            // three children give "3 Packs", or the raw price if the children list is null.
            if (textmeshLabelPrice != null)
            {
                if (node.isIAP())
                {
                    textmeshLabelPrice.text = node.GetLocalizedPrice();
                }
                else
                {
                    List<ShopNode> list = node.GetChildren();

                    if (list != null)
                    {
                        textmeshLabelPrice.text = list.Count + " Packs";
                    }
                    else
                    {
                        textmeshLabelPrice.text = node.GetPrice() + "";
                    }
                }
            }

            if (textmeshLabelItemsToBuy != null)
            {
                textmeshLabelItemsToBuy.text = node.GetCountItemsToBuy() + " packs";
            }

            // The price group is hidden only when the price is 0, the node has children and the
            // description is empty.
            if (groupPrice != null)
            {
                List<ShopNode> list = node.GetChildren();

                if (price == 0 && list != null && list.Count > 0)
                {
                    if (description != string.Empty)
                    {
                        groupPrice.SetActive(true);
                    }
                    else
                    {
                        groupPrice.SetActive(false);
                    }
                }
                else
                {
                    groupPrice.SetActive(true);
                }
            }

            Sprite imageSprite = node.GetImageSprite();
            string url = node.GetImageURL();

            // Reset to the placeholder texture and hidden until a download succeeds.
            if (imageIconWeb != null)
            {
                imageIconWeb.texture = imageWebBasicTexture;
                imageIconWeb.gameObject.SetActive(false);
            }

            if (imageNewProductRibbon != null)
            {
                if (node.IsNew())
                {
                    imageNewProductRibbon.SetActive(true);
                    newProductText.text = node.GetNewItemText();
                }
                else
                {
                    imageNewProductRibbon.SetActive(false);
                }
            }

            // The ribbon appears only when the node has ribbon text and both ribbon references are
            // set.
            if (node.RibbonText().CompareTo(string.Empty) != 0 && textmeshLabelRibbon != null && ribbonObject != null)
            {
                ribbonObject.SetActive(true);
                textmeshLabelRibbon.text = node.RibbonText();
            }
            else
            {
                if (ribbonObject != null)
                {
                    ribbonObject.SetActive(false);
                }
            }

            if (imageIconLocal != null)
            {
                imageIconLocal.gameObject.SetActive(false);
            }

            // Icon precedence: ad nodes get the localized free-gems title and no icon, then a
            // local sprite, then a web download. The download is skipped when the URL is "-" or
            // empty or a load is already running.
            if (node.IsAd())
            {
                textmeshLabelTitle.text = TextManager.GetText("I can has free Gems! ");
            }
            else if (imageIconLocal != null && imageSprite != null)
            {
                if (imageSprite != null)
                {
                    imageIconLocal.sprite = imageSprite;
                    imageIconLocal.SetNativeSize();
                    imageIconLocal.gameObject.SetActive(true);
                }
                else
                {
                    imageIconLocal.gameObject.SetActive(true);
                }
            }
            else if (imageIconWeb != null && url != "-" && url != string.Empty && loading == false)
            {
                loading = true;
                StartCoroutine(LoadImageFromUrl(url, imageIconWeb));
            }
        }
    }

    /// <summary>
    /// Only swaps the sprite; it neither resizes nor activates the image.
    /// </summary>
    public void UpdateImage(Sprite sprite)
    {
        if (imageIconLocal != null && sprite != null)
        {
            imageIconLocal.sprite = sprite;
        }
    }

    /// <summary>
    /// True shows the open ad image and a "Watch a Video" label. False shows the time left until
    /// lastShopAdWatchTime plus the cooldown. For example, a last watch at 10:00 with a 4-hour
    /// cooldown checked at 12:30 shows 01:30. TimeSpan.Hours drops whole days.
    /// </summary>
    public void SetAdState(bool b)
    {
        if (b)
        {
            adImageOpen.SetActive(true);
            adImageClosed.SetActive(false);



            textmeshLabelPrice.text = TextManager.GetText("Watch a Video");


        }
        else
        {
            System.DateTime lastAdReward = new System.DateTime(StaticPlayer.playerData.lastShopAdWatchTime.Ticks);
            lastAdReward = lastAdReward.AddHours(ConfigData.shopAdWatchCooldownInHours);
            TimeSpan timeLeft = lastAdReward.Subtract(JalvovikTime.Get());
            textmeshLabelPrice.text = timeLeft.Hours.ToString("00") + ":" + timeLeft.Minutes.ToString("00");

            adImageOpen.SetActive(false);
            adImageClosed.SetActive(true);
        }
    }

    /// <summary>
    /// Waits for the WWW download. On success it copies the image into a new ARGB32 texture without
    /// mipmaps, destroys the downloaded texture and shows the target. On an error the image stays
    /// hidden. In every path the loading flag is cleared at the end.
    /// </summary>
    IEnumerator LoadImageFromUrl(string url, RawImage targetImage = null)
    {
        if (url != string.Empty)
        {
            WWW www = new WWW(url);
            yield return www;

            Texture2D downloaded = string.IsNullOrEmpty(www.error) ? www.texture : null;
            if (downloaded != null && targetImage != null)
            {
                targetImage.texture = new Texture2D(downloaded.width, downloaded.height, TextureFormat.ARGB32, false);
                www.LoadImageIntoTexture(targetImage.texture as Texture2D);
                DestroyImmediate(downloaded);
                www.Dispose();
                www = null;
                targetImage.gameObject.SetActive(true);
            }
        }
        loading = false;
    }
}
