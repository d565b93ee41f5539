/*
 * Shows the reward popup after a purchase, a rewarded ad or a VIP login bonus, and drives its show
 * and hide tweens. StartAnimator picks one of three branches by category tag. Each branch sets
 * static SimpleBluePopupUI hooks (show and hide animation, image size, completion handler), builds
 * the popup, locks its CanvasGroup and prepares the prize flight toward the account label. The
 * show tween unlocks the popup in SetCompleted, and a hide-completion handler later updates the
 * account label and raises OnAnimationEnded.
 */
using UnityEngine;
using System.Collections;
using Prime31.ZestKit;
using System;
using static UISpriteStorage;

public class SimpleBluePopupPrizeAnimator : MonoBehaviour
{
    /// <summary>
    /// Raised from both hide-completion handlers with the popup, after the account label's hide
    /// animation has been requested.
    /// </summary>
    public Action<SimpleBluePopupUI> OnAnimationEnded;

    public SimpleBluePopupPrizeAnimator()
    {
    }

    /// <summary>
    /// We can start an animation with the prize to show to the player or just showing her gems
    /// </summary>

    public void StartAnimator(string categoryTAG, string storeSKU = "")
    {
        // "Gems" and "VIP Packs" share one branch, "Free Gems" has its own, and any other tag,
        // including an empty one, falls through to the VIP login-bonus popup. A null categoryTAG
        // throws here at the first CompareTo.
        if(categoryTAG.CompareTo("Gems") == 0 || categoryTAG.CompareTo("VIP Packs") == 0)
        {
            // Some code to get the category item and the correct image to animate
            bool isGems = categoryTAG.CompareTo("Gems") == 0;
            MainMenuShopLogic menu = GameObject.FindObjectOfType<MainMenuShopLogic>();
            // The animated image config is keyed by the purchased SKU here, whereas the Free Gems
            // branch uses the fixed key "ADShow".
            MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf conf = menu.GetStoreImageAnimation(storeSKU);
            IapItems.IapItem gem = IapItems.GetIAPFromCategory(categoryTAG, storeSKU);
            AccountInfoLabel.Instance.DoShowAnimation();
            // Override animations before setting this popup
            SimpleBluePopupUI.OverrideShowAnimation(PopupShowAnimation);
            SimpleBluePopupUI.OverrideHideAnimation(PopupHideAnimation);
            SimpleBluePopupUI.SetImageCustomSize(new Vector3(445f, 230f, 0f), new Vector3(0f, -128f, 0));
            string title = gem.buyAmount+" Gems "+TextManager.GetText("Received");
            if(categoryTAG.CompareTo("VIP Packs") == 0)
            {
                // VIP purchases get a handler that marks the account as VIP, while gem purchases
                // use the gem-highlighting handler.
                SimpleBluePopupUI.PrizeAnimationCompletedHandler(HideVIPCompleteHandle);
                title =gem.buyAmount+" VIP Days "+TextManager.GetText("Received");
            }
            else
            {
                SimpleBluePopupUI.PrizeAnimationCompletedHandler(HideCompletedHandler);
            }

            // Both the positive button and the clickable image callback go to HandlePositiveClick,
            // so a click only plays sound and particles and grants nothing itself.
            SimpleBluePopupUI popup = SimpleBluePopupUI.SetupShowButtonAndAnimatedImage(title, TextManager.GetText("Thank you for your purchase!"), conf, "OK", 235.4f, null, HandlePositiveClick);
            // Disable the interactable button
            popup.GetComponent<CanvasGroup>().interactable = false;
            // Get the prizeSprite
            if(isGems)
            {
                // Gem rewards fly a Gem sprite with a count of 10 toward the diamonds counter
                // text.
                popup.PrepareForPrizeAnimation(StoreSprites.Gem, AudioManager.SoundType.PrizeAcquired, 10, AccountInfoLabel.Instance.diamondsCountText.rectTransform);
            }
            else
            {
                // The VIP sprite is found by name: the SKU text after the last dot, upper-cased,
                // is compared to each StoreSprites name, e.g. "pack.gold" gives "GOLD". If no name
                // matches, PrepareForPrizeAnimation is not called for this popup.
                string[] file =storeSKU.Split('.');
                string extension = file[file.Length-1].ToUpper();
                Array enumValues = System.Enum.GetValues(typeof(StoreSprites));
                foreach(var val in enumValues)
                {
                    if(val.ToString().CompareTo(extension) == 0)
                    {
                        popup.PrepareForPrizeAnimation((StoreSprites) val, AudioManager.SoundType.PrizeAcquired, 1, AccountInfoLabel.Instance.accountInfoText.rectTransform);
                        break;
                    }
                }
            }
                
        }
        
        else if(categoryTAG.CompareTo("Free Gems") == 0)
        {
            // Some code to get the category item and the correct image to animate
            MainMenuShopLogic menu = GameObject.FindObjectOfType<MainMenuShopLogic>();
            MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf conf = menu.GetStoreImageAnimation("ADShow");
            IapItems.IapItem gem = IapItems.GetIAPFromCategory(categoryTAG, storeSKU);
            AccountInfoLabel.Instance.DoShowAnimation();
            // Override animations before setting this popup
            SimpleBluePopupUI.OverrideShowAnimation(PopupShowAnimation);
            SimpleBluePopupUI.OverrideHideAnimation(PopupHideAnimation);
            SimpleBluePopupUI.SetImageCustomSize(new Vector3(445f, 230f, 0f), new Vector3(0f, -128f, 0));
            string title = gem.buyAmount+" Free Gems "+TextManager.GetText("Received");
            SimpleBluePopupUI.PrizeAnimationCompletedHandler(HideCompletedHandler);

            // The popup text comes from MainMenuShopLogic's shared reward strings instead of the
            // title built just above.
            SimpleBluePopupUI popup = SimpleBluePopupUI.SetupShowButtonAndAnimatedImage(MainMenuShopLogic.rewardReceivedTitle, MainMenuShopLogic.rewardReceivedBody, conf, "OK", 235.4f, null, HandlePositiveClick);
            // Disable the interactable button
            popup.GetComponent<CanvasGroup>().interactable = false;
            // Get the prizeSprite
            popup.PrepareForPrizeAnimation(StoreSprites.Gem, AudioManager.SoundType.PrizeAcquired, 10, AccountInfoLabel.Instance.diamondsCountText.rectTransform);

        }
        else
        {
            // The day count is read before the popup is built and is folded into the localisation
            // key, e.g. 3 gives the key "3 Days Left".
            int days = StaticPlayer.playerData.GetActiveVIPDays();
            AccountInfoLabel.Instance.DoShowAnimation();
            // Override animations before setting this popup
            SimpleBluePopupUI.OverrideShowAnimation(PopupShowAnimation);
            SimpleBluePopupUI.OverrideHideAnimation(PopupHideAnimation);
            SimpleBluePopupUI.PrizeAnimationCompletedHandler(HideCompletedHandler);
            SimpleBluePopupUI.SetImageCustomSize(new Vector3(445f, 230f, 0f), new Vector3(0f, -128f, 0));
            // The four frame names are passed in frame order to the ribbon popup, and its Claim
            // button routes to UpdateGiveawayGems, which grants the gems.
            SimpleBluePopupUI popup = SimpleBluePopupUI.SetupAndShowButtonAndRibbon(TextManager.GetText("VIP log in Bonus"), TextManager.GetText("Here's a Reward for being a VIP!"), 
                                                                                TextManager.GetText(days+" Days Left"), 
                                                                                new string[]{"VIP_loginBonus_frame1", "VIP_loginBonus_frame2", 
                                                                                            "VIP_loginBonus_frame3", "VIP_loginBonus_frame4"}, 
                                                                                "Claim", 230F, null, UpdateGiveawayGems);
            popup.PrepareForPrizeAnimation(StoreSprites.Gem, AudioManager.SoundType.PrizeAcquired, 10, AccountInfoLabel.Instance.diamondsCountText.rectTransform);
            // In this branch the lock comes after PrepareForPrizeAnimation. SetCompleted lifts the
            // lock once the show tween ends.
            popup.GetComponent<CanvasGroup>().interactable = false;
        }
    }

    /// <summary>
    /// Content animation
    /// </summary>

    void PopupHideAnimation(SimpleBluePopupUI popup)
    {
        // Fades the whole popup out over 0.2 s within a 0.25 s party while it scales to
        // visibleScale. No completion handler is set here.
        CanvasGroup background = popup.GetComponent<CanvasGroup>();
        TweenParty party = new TweenParty(.25f);
        party.addTween(background.ZKalphaTo(0, .2f));
        party.addTween(popup.transform.ZKlocalScaleTo(SimpleBluePopupUI.visibleScale, .1f));
        party.setTimeScale(1f);
        party.setEaseType(EaseType.Linear);
        party.setContext(popup);
        party.start();
    }

    /// <summary>
    /// Plays the shop flip-card sound and ignores the popup argument.
    /// </summary>
    void GiveAwayClick(SimpleBluePopupUI popupUI)
    {
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ShopFlipCard);
    }

    void UpdateGiveawayGems(SimpleBluePopupUI popupUI)
    {
        // Adds the shared daily giveaway amount to the player's gems, then plays the same feedback
        // as any positive click.
        StaticPlayer.playerData.AddGems(RollDailyBonus.giveAwayGems);
        HandlePositiveClick(popupUI);

    }

    void HandlePositiveClick(SimpleBluePopupUI popup)
    {
        // Do some particle emit when clicking positive
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.LevelUpPlayer);
        // The claim effect is spawned at the positive button. It is then moved under the first
        // Canvas found and made its last sibling so it draws over the other UI. With no Canvas it
        // stays where it was created.
        GameObject go = ControllerHelper.particleManager.DoClaimPrize2Effect(popup.GetPositiveButton().transform, Vector3.zero);
        Canvas root = GameObject.FindObjectOfType<Canvas>();
        if (root)
        {
            go.transform.SetParent(root.transform);
            go.transform.SetAsLastSibling();
        }
    }

    void HideVIPCompleteHandle(SimpleBluePopupUI popup)
    {
        // Unity's bool conversion skips a popup that is already destroyed.
        if(popup)
        {
            popup.SendMessage("HideCompleted");
        }
        MainMenuShop menu = GameObject.FindObjectOfType<MainMenuShop>();
        // The account label is hidden after 2 s when no shop is open or the shop has finished
        // showing. While the shop is mid-tween, the label is left as it is.
        if (menu != null && menu.GetTweenState() == MainMenuShop.TweenState.kTweenShowCompleted)
        {
            AccountInfoLabel.Instance.DoHideAnimation(2f);
        }
        else if (menu == null)
        {
            AccountInfoLabel.Instance.DoHideAnimation(2f);
        }
        if(OnAnimationEnded != null)
        {
            OnAnimationEnded(popup);
        }
        // The VIP flag and highlight are applied after OnAnimationEnded runs. The gem handler
        // below highlights before notifying.
        AccountInfoLabel.Instance.SetAsVIP(true);
        AccountInfoLabel.Instance.HighlightAccount();
    }

    void HideCompletedHandler(SimpleBluePopupUI popup)
    {
        if(popup)
        {
            popup.SendMessage("HideCompleted");
        }
        MainMenuShop menu = GameObject.FindObjectOfType<MainMenuShop>();
        if (menu != null && menu.GetTweenState() == MainMenuShop.TweenState.kTweenShowCompleted)
        {
            AccountInfoLabel.Instance.DoHideAnimation(2f);
        }
        else if (menu == null)
        {
            AccountInfoLabel.Instance.DoHideAnimation(2f);
        }
        AccountInfoLabel.Instance.HighLightGems();
        if(OnAnimationEnded != null)
        {
            OnAnimationEnded(popup);
        }
    }

    void PopupShowAnimation(SimpleBluePopupUI popup)
    {
        CanvasGroup background = popup.GetComponent<CanvasGroup>();
        // Alpha is reset to 0 first so the fade always starts from invisible, even if the popup
        // was shown earlier.
        background.alpha = 0f;
        TweenParty party = new TweenParty(.8f);
        party.addTween(background.ZKalphaTo(1, .1f));
        party.addTween(popup.transform.ZKlocalScaleTo(SimpleBluePopupUI.visibleScale, .1f));
        party.setTimeScale(1f);
        party.setEaseType(EaseType.BackOut);
        // SetCompleted re-enables interaction, so buttons stay locked until this 0.8 s party
        // finishes.
        party.setCompletionHandler(SetCompleted);
        party.setContext(popup);
        party.start();

        // Runs alongside the tween. The sound and first claim effect come after a 0.1 s delay.
        StartCoroutine(WaitAndPlaySound(popup));

    }

    IEnumerator WaitAndPlaySound(SimpleBluePopupUI popup)
    {
        // The delay equals the fade and scale tween length used in PopupShowAnimation.
        yield return new WaitForSeconds(.1f);
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ClaimPrizeShow);
        GameObject go = ControllerHelper.particleManager.DoClaimPrize1Effect(popup.transform, Vector3.zero);

        Canvas root = GameObject.FindObjectOfType<Canvas>();
        if (root)
        {
            go.transform.SetParent(root.transform);
            go.transform.SetAsLastSibling();
        }
    }

    void SetCompleted(ITween<float> tween)
    {
        // The context set in PopupShowAnimation is the popup, so this cast depends on the party's
        // setContext call.
        SimpleBluePopupUI popup = (SimpleBluePopupUI)tween.context;
        // DontRequireReceiver keeps Unity from logging an error if nothing on the popup handles
        // ShowCompleted.
        popup.SendMessage("ShowCompleted", SendMessageOptions.DontRequireReceiver);       
        popup.GetComponent<CanvasGroup>().interactable = true;
    }
}
