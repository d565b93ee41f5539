// The world canvas's mini-game and score board menus as their prefab files hold them: the fossil
// puzzle (ArchaeologyGameUI: its nine slots on the game area, the clouds drifting behind, the start
// and close buttons), the race and battle score boards with their slot prefab, and the challenge
// results with its prize slot template; and what the HUD holds for battles: the kill notification
// and the battle on/off banner.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static WorldUiPrefabs;

public static class WorldMiniGamePrefabs
{
    [WorldMenu]
    static GameObject ArchaeologyGame()
    {
        var go = Template("ArchaeologyGameUI", 1280f, 720f);
        var root = go.transform;
        var ui = go.AddComponent<ArchaeologyGameUI>();
        Ui<TextMeshProUGUI>(root, "TopItems/HeaderLabel", 600f, 60f);
        Ui<Image>(root, "TopItems/TimeBG", 500f, 60f);
        Ui<TextMeshProUGUI>(root, "TopItems/TimeBG/TimerLabel", 480f, 50f);
        ImageButton(root, "BottomItems/StartButton", 240f, 80f).onClick.AddListener(ui.StartButtonPressed);
        Ui<TextMeshProUGUI>(root, "BottomItems/StartButton/StartText", 220f, 60f);
        ImageButton(root, "CloseButton", 60f, 60f).onClick.AddListener(ui.NegativeButtonPressed);
        Ui<Image>(root, "MiddleItems/GameArea", 330f, 330f);
        for (int i = 0; i < 9; i++)
        {
            ImageButton(root, "MiddleItems/GameArea/Slot" + i, 110f, 110f);
        }
        for (int i = 0; i < 3; i++)
        {
            Ui<Image>(root, "MiddleItems/Clouds/Cloud" + i, 200f, 100f).rectTransform.localPosition = new Vector3(i * 400f - 400f, 250f, 0f);
        }
        return go;
    }

    // The race results: a slot a racer, and the player's own best time below them when it is not among them.
    [WorldMenu]
    static GameObject ScoreBoardResults()
    {
        var go = Template("ScoreBoardResultsUI", 800f, 600f);
        var ui = go.AddComponent<ScoreBoardResultsUI>();
        ScoreBoard(go.transform, ui.PositiveButtonClicked);
        Slot(Rect(go.transform, "PopupBG/BodyBG/PlayerSlot", 700f, 80f));
        ui.scoreBoardSlotPrefab = ScoreBoardSlot();
        ui.playerSlotBG = WorldPrefabs.Art(700, 80);
        return go;
    }

    [WorldMenu]
    static GameObject BattleScoreBoardResults()
    {
        var go = Template("BattleScoreBoardResultsUI", 800f, 600f);
        var ui = go.AddComponent<BattleScoreBoardResultsUI>();
        ScoreBoard(go.transform, ui.PositiveButtonClicked);
        ui.scoreBoardSlotPrefab = ScoreBoardSlot();
        ui.slotBG = WorldPrefabs.Art(700, 80);
        return go;
    }

    static void ScoreBoard(Transform root, UnityEngine.Events.UnityAction close)
    {
        Ui<TextMeshProUGUI>(root, "HeaderText", 600f, 60f);
        Rect(root, "HeaderBG", 800f, 80f).localPosition = new Vector3(0f, 300f, 0f);
        Ui<Image>(root, "PopupBG", 800f, 560f);
        Ui<Image>(root, "PopupBG/BodyBG", 760f, 500f);
        Ui<ScrollRect>(root, "PopupBG/BodyBG/ScoresGroup", 740f, 480f);
        Rect(root, "PopupBG/BodyBG/ScoresGroup/Viewport", 740f, 480f);
        Ui<VerticalLayoutGroup>(root, "PopupBG/BodyBG/ScoresGroup/Viewport/Content", 740f, 480f);
        Ui<TextMeshProUGUI>(root, "PopupBG/BodyBG/ScoresGroup/NoScoresLabel", 700f, 120f);
        ImageButton(root, "PositiveButton", 200f, 60f).onClick.AddListener(close);
    }

    // A score board's line: place, face, name; the race's time and deaths, the battle's kills,
    // deaths and K/D, the PvE lives and kills and the items collected.
    static GameObject ScoreBoardSlot()
    {
        var go = Template("ScoreBoardSlot", 700f, 80f);
        Slot(go.transform);
        return go;
    }

    static void Slot(Transform slot)
    {
        slot.gameObject.AddComponent<Image>();
        slot.gameObject.AddComponent<Button>().image = slot.GetComponent<Image>();
        foreach (var text in new[] { "PositionText", "PlayerNameAndClan", "TimeLabel", "DeathsLabel", "PvpKillsLabel", "PvpDeathsLabel", "PvpKDLabel", "PveKillsLabel" })
        {
            Ui<TextMeshProUGUI>(slot, text, 120f, 60f);
        }
        foreach (var image in new[] { "DeathsIcon", "PveKillsIcon", "PlayerFace", "PlayerHighlight" })
        {
            Ui<Image>(slot, image, 48f, 48f);
        }
        Ui<TextMeshProUGUI>(slot, "ItemsCollected/ItemsCollectedLabel", 100f, 40f);
        Ui<Image>(slot, "ItemsCollected/ItemIcon", 32f, 32f);
        Ui<Image>(slot, "PveLivesLeft/LifeIcon", 32f, 32f);
    }

    // The results of a challenge: the progress made, and the prizes won or Igor's words on a failure.
    [WorldMenu]
    static GameObject ChallengeResults()
    {
        var go = Template("ChallengeResultsUI", 1280f, 720f);
        var root = go.transform;
        var ui = go.AddComponent<ChallengeResultsUI>();
        ui.igorSprite = WorldPrefabs.Art(128, 128);
        foreach (var background in new[] { "Background", "BackgroundStars", "BgGlow_withRotation" })
        {
            Ui<Image>(root, background, 1280f, 720f);
        }
        Ui<TextMeshProUGUI>(root, "TopGroup/TitleLabel", 800f, 80f);
        var progress = Script<Progressbar>(root, "MiddleGroup/Progress");
        Ui<Image>(root, "MiddleGroup/Progress", 600f, 40f);
        progress.barImage = Ui<Image>(root, "MiddleGroup/Progress/Bar", 600f, 40f);
        Ui<TextMeshProUGUI>(root, "MiddleGroup/CompletedPercentageLabel", 200f, 40f);
        Ui<TextMeshProUGUI>(root, "MiddleGroup/FailGroup/SpeechBubbleL/SpeechBubbleLLabel", 300f, 100f);
        Ui<TextMeshProUGUI>(root, "MiddleGroup/FailGroup/SpeechBubbleR/SpeechBubbleRLabel", 300f, 100f);
        Ui<Image>(root, "MiddleGroup/FailGroup/FailMainImage", 128f, 128f);
        Ui<HorizontalLayoutGroup>(root, "MiddleGroup/PrizeGroup", 1000f, 200f);
        const string prize = "MiddleGroup/PrizeGroup/PrizeSlotTemplate";
        Ui<TextMeshProUGUI>(root, prize + "/ItemNameLabel", 160f, 40f);
        Ui<Image>(root, prize + "/PrizeSlot", 96f, 96f);
        foreach (var image in new[] { "FlareForReward", "RarityBadge", "PrizeSlotItemShadow", "PrizeSlotItem" })
        {
            Ui<Image>(root, prize + "/PrizeSlot/" + image, 64f, 64f);
        }
        Ui<TextMeshProUGUI>(root, prize + "/PrizeSlot/AmountText", 60f, 30f);
        ImageButton(root, "PositiveButton", 200f, 60f).onClick.AddListener(ui.PositiveButtonPressed);
        return go;
    }

    // A notification over the HUD's top (GameplayUISpecialNotification): who did what, their face
    // in a border, the reward or a line of text; hidden until shown.
    public static T SpecialNotification<T>(Transform hud, string path) where T : GameplayUISpecialNotification
    {
        var notification = Script<T>(hud, path);
        Rect(hud, path, 500f, 100f);
        var root = notification.transform;
        Ui<Image>(root, "RewardContainer", 200f, 60f);
        Ui<Image>(root, "RewardContainer/XPIcon", 32f, 32f);
        Ui<Image>(root, "RewardContainer/GemIcon", 32f, 32f);
        Ui<TextMeshProUGUI>(root, "RewardContainer/XpAmountLabel", 60f, 32f);
        Ui<TextMeshProUGUI>(root, "RewardContainer/GemAmountLabel", 60f, 32f);
        Ui<Image>(root, "TextContainer", 200f, 60f);
        Ui<TextMeshProUGUI>(root, "TextContainer/TopSubLabel", 200f, 40f);
        Ui<Image>(root, "FaceBorder", 80f, 80f);
        Ui<Image>(root, "FaceBorder/SpecialNotificationInfoIcon", 64f, 64f);
        Ui<TextMeshProUGUI>(root, "TopText", 300f, 40f);
        Ui<TextMeshProUGUI>(root, "PlayerNameText", 300f, 40f);
        notification.gameObject.SetActive(false);
        return notification;
    }

    // On the HUD: the kill notification (the other player's face, name and the reward) and the
    // banner that shows the battle going on or off.
    [WorldScenePart]
    static void BattleNotifications()
    {
        var hud = WorldUiPrefabs.GameplayUI().transform;
        if (hud.Find("-- Notifications --/BattleKillNotification") != null)
        {
            return;
        }
        SpecialNotification<BattleKillNotification>(hud, "-- Notifications --/BattleKillNotification");

        var battle = Script<BattleOnOffNotification>(hud, "-- Notifications --/BattleOnOff");
        Rect(battle.transform, "BattleOnOffNotification", 400f, 80f);
        Ui<Image>(battle.transform, "BattleOnOffNotification/TextOn", 400f, 80f);
        Ui<Image>(battle.transform, "BattleOnOffNotification/TextOff", 400f, 80f);
    }
}
