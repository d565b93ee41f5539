// The world canvas's notification popups as their prefab files hold them: the maintenance break
// banner, which slides down from the top of the screen and counts down to the break, and the info
// popup (a title and a line, "Trade cancelled"), which fades in and out by itself.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class WorldPopupPrefabs
{
    [WorldMenu]
    static GameObject MaintenanceBreak()
    {
        var go = EngineHost.CreatePrefab("MaintenanceBreakUI");
        go.AddComponent<RectTransform>();
        var banner = go.AddComponent<MaintenanceBreakUI>();
        banner.itemRoot = WorldUiPrefabs.Rect(go.transform, "ItemRoot", 600f, 120f);
        WorldUiPrefabs.Ui<Image>(go.transform, "ItemRoot/BannerBG", 600f, 120f);
        WorldUiPrefabs.Ui<TextMeshProUGUI>(go.transform, "ItemRoot/HeaderText", 560f, 50f).text = "Maintenance break";
        banner.maintenanceCounter = WorldUiPrefabs.Ui<TextMeshProUGUI>(go.transform, "ItemRoot/CounterText", 560f, 50f);
        return go;
    }

    [WorldMenu]
    static GameObject InfoPopup()
    {
        var go = EngineHost.CreatePrefab("InfoPopupUI");
        go.AddComponent<RectTransform>();
        go.AddComponent<InfoPopupUI>();
        WorldUiPrefabs.Ui<Image>(go.transform, "MessageBG", 600f, 200f);
        WorldUiPrefabs.Ui<TextMeshProUGUI>(go.transform, "MessageBG/TitleText", 560f, 50f);
        WorldUiPrefabs.Ui<TextMeshProUGUI>(go.transform, "MessageBG/BodyText", 560f, 100f);
        return go;
    }
}
