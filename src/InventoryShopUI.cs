/*
 * Sells extra inventory slots for gems through a confirm-style menu. OnEnable asks
 * InventorySlotUpgrades whether the player's current slot count has a next level and caches that
 * level's price. It also registers HandlePayment as the network client's buy-inventory callback.
 * BuyInventorySpace spends the gems locally, sends the purchase request and sets isBuying, which
 * blocks further presses until the server reply reaches HandlePayment. HandlePayment then updates
 * the stored slot count, grows the inventory UI and unregisters itself. A failure on either side
 * leads to the gem shop prompt or to a generic payment-failed popup.
 */
using BasicTypes;
using Kernys.Bson;
using Prime31.ZestKit;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryShopUI : BaseMenuUI
{
    public TextMeshProUGUI bodyText;

    public TextMeshProUGUI titleText;

    public TextMeshProUGUI priceText;

    private short currentSlotCount;

    private short newSlotCount;

    /// <summary>
    /// Set in OnEnable; when false, BuyInventorySpace does nothing beyond playing the click sound.
    /// </summary>
    private bool isUpgradeAvailable;

    /// <summary>
    /// Gem price of the next level for the slot count read in OnEnable; it is refreshed only when
    /// an upgrade exists.
    /// </summary>
    private int upgradePrice;

    /// <summary>
    /// True from the moment a purchase request is sent until HandlePayment runs, so a second
    /// request cannot be sent while one is pending.
    /// </summary>
    private bool isBuying;

    public void BuyInventorySpace(int amount)
    {
        if (!this.ShouldWeHandleButtonPress() || this.isBuying)
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        if (this.isUpgradeAvailable)
        {
            // Gems are deducted on the client before the server confirms; the NotEnough and
            // InvalidAmount results return without sending anything.
            UseResult x = StaticPlayer.playerData.UseGemsIfPossible(this.upgradePrice);
            if (x == UseResult.Success)
            {
                // The loading screen stays up until HandlePayment hides it.
                LoadingScreenController.ShowLoading("Loading", false, string.Empty, 0f, true);
                OutgoingMessages.SendBuyInventorySlots();
                this.isBuying = true;
                return;
            }
            if (x == UseResult.NotEnough)
            {
                this.ShowNeedMoreGems();
                return;
            }
            if (x == UseResult.InvalidAmount)
            {
                BluePopupUI.SetPopupValue(PopupMode.JustAction, MainMenuShopLogic.paymentFailedGenericTitle, MainMenuShopLogic.paymentFailedGenericBody, "Ok", "Cancel", new PopupEvent(this.HandlePopup), null, 0f, 0);
                ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
            }
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        Vector3 scale = base.transform.localScale;
        // Multiplies whatever scale is already present, so a prefab at scale 1 with a global
        // factor of 2 ends at 2; the result depends on the scale at the moment of the call.
        scale *= BaseMenuUI.globalScaleFactor;
        base.transform.localScale = scale;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    private void ShowNeedMoreGems()
    {
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail, 0f, -1);
        // Get Gems swaps this popup for the main shop and, if that menu is cached, loads its
        // category 1; Cancel closes the popup and hides the black veil.
        PopupUI.SetPopupValue(PopupMode.BuyMoreGems, "Not enough gems!", "Enter shop to buy more gems.", "Get Gems !", "Cancel", delegate
        {
            ControllerHelper.audioManager.PlayButtonClick();
            ControllerHelper.rootUI.SwapToMenu(typeof(PopupUI), typeof(MainMenuShop), false);
            BaseMenuUI menufromCache = ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop));
            if (menufromCache)
            {
                MainMenuShopLogic shopLogic = menufromCache.GetComponent<MainMenuShopLogic>();
                shopLogic.LoadCategory(1);
            }
        }, delegate
        {
            ControllerHelper.audioManager.PlayButtonClick();
            ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
            ControllerHelper.rootUI.HideBlackVeil(false, 0);
        }, 0);
        // Replaces this menu with the popup configured just above.
        ControllerHelper.rootUI.SwapToMenu(typeof(InventoryShopUI), typeof(PopupUI), false);
    }

    /// <summary>
    /// Receives the server reply through the callback registered in OnEnable. A Success value other
    /// than PaymentSuccessfull, an unknown error reason, or a reply with neither key only hides
    /// loading and resets the purchase state.
    /// </summary>
    private void HandlePayment(BSONObject message)
    {
        LoadingScreenController.HideLoading();
        if (message.ContainsKey(NetStrings.Success))
        {
            string strA = (string)message[NetStrings.Success];
            if (strA.CompareTo(NetStrings.PaymentSuccessfull) == 0)
            {
                BluePopupUI.SetPopupValue(PopupMode.JustAction, MainMenuShopLogic.paymentSuccessfulTitle, MainMenuShopLogic.paymentSuccessfulBody, "Ok", "Cancel", new PopupEvent(this.HandlePopup), null, 0f, 0);
                ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
                // Amount is the new total slot count. The old count is read before
                // UpdateSlotsCountTo so that the difference is the number of slots to add: 20
                // before and 30 returned gives StartCreateNewSlots(10).
                short num = (short)((int)message[NetStrings.Amount]);
                int currentSlotsCount = (int)StaticPlayer.playerData.GetCurrentSlotsCount();
                StaticPlayer.playerData.UpdateSlotsCountTo(num);
                GameplayUI uielementOfType = ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>();
                uielementOfType.GetInventoryControl().StartCreateNewSlots(num - currentSlotsCount);
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseSuccess, 0f, -1);
            }
        }
        else if (message.ContainsKey(NetStrings.ErrorReason))
        {
            string strA2 = (string)message[NetStrings.ErrorReason];
            if (strA2.CompareTo(NetStrings.NotEnoughMoney) == 0)
            {
                this.ShowNeedMoreGems();
            }
            else if (strA2.CompareTo(NetStrings.InvalidAmount) == 0)
            {
                BluePopupUI.SetPopupValue(PopupMode.JustAction, MainMenuShopLogic.paymentFailedGenericTitle, MainMenuShopLogic.paymentFailedGenericBody, "Ok", "Cancel", new PopupEvent(this.HandlePopup), null, 0f, 0);
                ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail, 0f, -1);
            }
        }
        // Unregisters this handler; it is registered again only when the menu is next enabled.
        ControllerHelper.networkClient.actionBuyInventorySpace = null;
        this.isBuying = false;
    }

    /// <summary>
    /// Action for the blue popups; it calls OnOrOffMenu for that popup and then for this menu.
    /// </summary>
    private void HandlePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
        ControllerHelper.rootUI.OnOrOffMenu(typeof(InventoryShopUI));
    }

    public void OnEnable()
    {
        short currentSlotsCount = StaticPlayer.playerData.GetCurrentSlotsCount();
        this.isUpgradeAvailable = InventorySlotUpgrades.IsThereUpgradeLevelAvailable(currentSlotsCount);
        short num = 0;
        if (this.isUpgradeAvailable)
        {
            this.upgradePrice = InventorySlotUpgrades.GetUpgradePriceInGems(currentSlotsCount);
            this.priceText.text = this.upgradePrice.ToString();
            num = InventorySlotUpgrades.GetNewSlotCountAfterUpgrade(currentSlotsCount);
        }
        this.titleText.text = MainMenuShopLogic.buyMoreSlotsTitle;
        this.bodyText.text = MainMenuShopLogic.buyMoreSlotsBody;
        ControllerHelper.networkClient.actionBuyInventorySpace = new Action<BSONObject>(this.HandlePayment);
    }

    public void Close()
    {
        if (!this.ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(InventoryShopUI));
    }
}
