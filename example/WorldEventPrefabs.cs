// The world canvas's menus of the world random events and the special worlds, as their prefab
// files hold them: the event message over the game (its animated image and text), the event's
// reward claim popup, and the halloween tower's and the nether world's challenge countdowns (the
// get ready, count and go images, the waiting time); and on the HUD the nether world's
// notification of what a player did there.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static WorldUiPrefabs;

public static class WorldEventPrefabs
{
    [WorldMenu]
    static GameObject WorldRandomEventMessage()
    {
        var go = Template("WorldRandomEventMessageUI", 1280f, 720f);
        go.AddComponent<WorldRandomEventMessageUI>();
        Rect(go.transform, "TopItems", 800f, 300f);
        Ui<Image>(go.transform, "TopItems/MainImage", 600f, 200f).rectTransform.localPosition = new Vector3(0f, 100f, 0f);
        Ui<TextMeshProUGUI>(go.transform, "TopItems/BodyText", 700f, 80f);
        return go;
    }

    [WorldMenu]
    static GameObject WorldRandomEventRewardClaim()
    {
        var go = Template("WorldRandomEventRewardClaimUI", 800f, 700f);
        var root = go.transform;
        var ui = go.AddComponent<WorldRandomEventRewardClaimUI>();
        Ui<Image>(root, "HeaderImage", 600f, 160f);
        Ui<Image>(root, "ResultBG", 600f, 60f);
        Ui<TextMeshProUGUI>(root, "ResultBG/ResultLabel", 560f, 60f);
        Ui<Image>(root, "ResultBG/ResultLabel/ResultLabelIcon", 48f, 48f);
        Ui<TextMeshProUGUI>(root, "RewardText", 560f, 60f);
        Ui<Image>(root, "RewardAreaFrame", 300f, 300f);
        Ui<Image>(root, "RewardAreaFrame/RewardGlow", 300f, 300f);
        Rect(root, "RewardAreaFrame/RewardContainer", 200f, 200f);
        Ui<Image>(root, "RewardAreaFrame/RewardContainer/RewardImage", 128f, 128f);
        Ui<TextMeshProUGUI>(root, "RewardAreaFrame/RewardContainer/RewardAmountText", 100f, 40f);
        ImageButton(root, "AdButton", 200f, 60f).onClick.AddListener(ui.AdButtonPressed);
        Ui<Image>(root, "AdPrizeIcon", 64f, 64f);
        Ui<TextMeshProUGUI>(root, "AdditionalInfoText", 560f, 80f);
        ImageButton(root, "ActionButton", 240f, 70f).onClick.AddListener(ui.ActionButtonPressed);
        Ui<TextMeshProUGUI>(root, "ActionButton/ActionButtonText", 220f, 60f);
        return go;
    }

    [WorldMenu]
    static GameObject HalloweenTowerNotification()
    {
        var go = Countdown("HalloweenTowerNotificationUI");
        var ui = go.AddComponent<HalloweenTowerNotificationUI>();
        ui.getReadySprite = WorldPrefabs.Art(300, 100);
        ui.gogogoSprite = WorldPrefabs.Art(300, 100);
        ui.completedSprite = WorldPrefabs.Art(300, 100);
        ui.timeSprites = WorldPrefabs.Arts(3, 100, 100);
        return go;
    }

    [WorldMenu]
    static GameObject NetherWorldNotification()
    {
        var go = Countdown("NetherWorldNotificationUI");
        var ui = go.AddComponent<NetherWorldNotificationUI>();
        ui.getReadySprite = WorldPrefabs.Art(300, 100);
        ui.startSprite = WorldPrefabs.Art(300, 100);
        ui.completedSprite = WorldPrefabs.Art(300, 100);
        ui.enemiesCleared = WorldPrefabs.Art(300, 100);
        ui.timeSprites = WorldPrefabs.Arts(3, 100, 100);
        return go;
    }

    // A challenge's banner at the top: one image, or the time left to wait for the others.
    static GameObject Countdown(string name)
    {
        var go = Template(name, 1280f, 720f);
        Ui<Image>(go.transform, "TopItems/MainBG", 600f, 160f);
        Ui<Image>(go.transform, "TopItems/MainBG/BasicView/BasicViewImage", 300f, 100f);
        Ui<TextMeshProUGUI>(go.transform, "TopItems/MainBG/WaitingTimeView/WaitingTimeLabel", 560f, 60f);
        return go;
    }

    // The nether world's notification of a kill, a key or a treasure found, a player out or through.
    [WorldScenePart]
    static void NetherHud()
    {
        var hud = WorldUiPrefabs.GameplayUI().transform;
        if (hud.Find("-- Notifications --/NetherWorldNotification") != null)
        {
            return;
        }
        WorldMiniGamePrefabs.SpecialNotification<NetherWorldNotification>(hud, "-- Notifications --/NetherWorldNotification");
    }
}
