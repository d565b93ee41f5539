// The world canvas's shop menus as their prefab files hold them (RootUI finds a menu's prefab by the
// menu's type name): the shop (the main menu's shop page with its logic, opened in the world by the
// HUD's and the options menu's shop buttons and by the not-enough-gems popups), the purchase of
// inventory space (an empty inventory slot opens it) and the not-enough-gems popup (the FAM machines
// and the quest giver open it); and the shop's parts in the world scene: the pool manager its
// buttons come from and the account bar it shows.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class WorldShopPrefabs
{
    public static GameObject Shop()
    {
        var go = WorldUiPrefabs.Template("MainMenuShop");
        MainMenuScene.Shop(go);
        return go;
    }

    // The price of the next slots on the buy button, which asks for them (the button's persistent
    // call passes the ten slots the body names); and the close button.
    public static GameObject InventoryShop()
    {
        var go = WorldUiPrefabs.Template("InventoryShopUI", 600f, 400f);
        var root = go.transform;
        var ui = go.AddComponent<InventoryShopUI>();
        ui.titleText = Window(root);
        ui.bodyText = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "PopupBG/BodyText", 560f, 160f);
        var buy = WorldUiPrefabs.ImageButton(root, "PopupBG/BuyButton", 240f, 80f);
        buy.onClick.AddListener(PersistentCall.On(buy.gameObject, ui, nameof(InventoryShopUI.BuyInventorySpace), 10).Invoke);
        ui.priceText = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "PopupBG/BuyButton/PriceText", 160f, 60f);
        WorldUiPrefabs.Ui<Image>(root, "PopupBG/BuyButton/GemIcon", 40f, 40f);
        WorldUiPrefabs.ImageButton(root, "PopupBG/CloseButton", 60f, 60f).onClick.AddListener(ui.Close);
        return go;
    }

    // The title, the reason and the button to more gems (the popup wires its buttons itself).
    public static GameObject BuyMoreGems()
    {
        var go = WorldUiPrefabs.Template("PopupBuyMoreGems", 600f, 400f);
        var root = go.transform;
        var ui = go.AddComponent<PopupBuyMoreGems>();
        ui.titleText = Window(root);
        ui.upperSubtitleText = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "PopupBG/SubtitleText", 560f, 120f);
        ui.buyButton = WorldUiPrefabs.ImageButton(root, "PopupBG/BuyButton", 240f, 80f);
        ui.buttonText = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "PopupBG/BuyButton/Text", 200f, 60f);
        ui.closeButton = WorldUiPrefabs.ImageButton(root, "PopupBG/CloseButton", 60f, 60f);
        return go;
    }

    // A popup's background and its title.
    static TextMeshProUGUI Window(Transform root)
    {
        WorldUiPrefabs.Ui<Image>(root, "PopupBG", 600f, 400f);
        return WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "PopupBG/TitleText", 560f, 60f);
    }

    // The account bar over the shop (RootUI puts it on the canvas).
    public static GameObject AccountInfoBar()
    {
        var go = WorldUiPrefabs.Template("AccountInfoBar", 1280f, 80f);
        return MainMenuScene.AccountInfoBar(go);
    }

    [WorldScenePart]
    static void ShopPool() => MainMenuScene.ShopPool();
}
