// The item pack window of the main menu's shop (BuyItempackUI): the pack's title, description and
// items, its price on the buy button, the free-with-an-ad button and the close button, which
// reports its use to analytics (UIAnalytics, as the prefab's inspector sets it). Nothing in the
// game opens it (the shop opens its own pack window); the opener puts it under the main menu's
// canvas, sets it up for the main menu and shows the pack in it.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class AdsPrefabs
{
    public static GameObject BuyItempackUI()
    {
        var go = EngineHost.CreatePrefab("BuyItempackUI");
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 600f);
        var ui = go.AddComponent<BuyItempackUI>();
        var root = go.transform;
        WorldUiPrefabs.Ui<Image>(root, "Background", 800f, 600f);
        ui.title = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "Title", 760f, 60f);
        ui.vipBadge = WorldUiPrefabs.Ui<Image>(root, "VipBadge", 64f, 64f);
        ui.limitedTimeOfferMark = WorldUiPrefabs.Ui<Image>(root, "LimitedTimeOfferMark", 96f, 96f);
        ui.limitedTimeOfferLabel = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "LimitedTimeOfferMark/Label", 200f, 60f);
        ui.coverImageObj = WorldUiPrefabs.Ui<Image>(root, "CoverImage", 760f, 200f).gameObject;
        ui.scrollRect = WorldUiPrefabs.Ui<ScrollRect>(root, "Scroll View", 760f, 200f).gameObject;
        ui.horizontalObject = WorldUiPrefabs.Ui<HorizontalLayoutGroup>(root, "Scroll View/Viewport/Content", 760f, 200f);
        WorldUiPrefabs.Ui<ContentSizeFitter>(root, "Scroll View/Viewport/Content");
        ui.descriptionGrid = WorldUiPrefabs.Ui<VerticalLayoutGroup>(root, "Description", 760f, 160f);
        ui.itemPackDescription = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "Description/Text", 740f, 100f);
        ui.requirementGrid = WorldUiPrefabs.Script<MaterialRequirementGridUI>(root, "Requirements/Grid");
        ui.requirementGrid.clonableElement = WorldUiPrefabs.Ui<Image>(root, "Requirements/Grid/Element", 96f, 96f).gameObject;
        ui.toolTipPrefab = WorldUiPrefabs.ShowOverUI();

        ui.buyButton = WorldUiPrefabs.ImageButton(root, "Buttons/BuyButton", 240f, 80f);
        ui.buyButtonText = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "Buttons/BuyButton/Text", 200f, 60f);
        ui.gemIcon = WorldUiPrefabs.Ui<Image>(root, "Buttons/BuyButton/GemIcon", 40f, 40f);
        ui.adButton = WorldUiPrefabs.ImageButton(root, "Buttons/AdButton", 240f, 80f);
        ui.adButtonText = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "Buttons/AdButton/Text", 200f, 60f);
        ui.closeButton = WorldUiPrefabs.ImageButton(root, "Buttons/CloseButton", 240f, 80f);
        ui.closeButtonText = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "Buttons/CloseButton/Text", 200f, 60f);
        var analytics = ui.closeButton.gameObject.AddComponent<UIAnalytics>();
        analytics.uiLocation = "BuyItempackUI";
        analytics.uiAction = "Close";
        analytics.uiName = "CloseButton";
        analytics.uiType = "Button";
        return go;
    }
}
