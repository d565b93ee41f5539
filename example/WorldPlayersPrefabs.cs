// The world scene's share for the other players and trading, as the scene and prefab files hold it
// (RootUI finds a menu's prefab by the menu's type name): the trade confirmation, the info card of
// another player, the own player's info, the list to pick a player of the world from; and in the
// scene the trade visualization the particle manager copies (the items flying between the traders),
// the world controller's player rig that draws the own player in the player info, and the trade
// request's icon and button on the speech bubble prefab.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static WorldUiPrefabs;

public static class WorldPlayersPrefabs
{
    static Button Button(Transform root, string path, UnityAction action, float width = 200f, float height = 60f)
    {
        var button = WorldUiPrefabs.ImageButton(root, path, width, height);
        button.onClick.AddListener(action);
        return button;
    }

    static void Texts(Transform root, float width, params string[] paths)
    {
        foreach (var path in paths) WorldUiPrefabs.Ui<TextMeshProUGUI>(root, path, width, 40f);
    }

    [WorldScenePart]
    static void ScenePart()
    {
        GameObject.FindGameObjectWithTag("ParticleManager").GetComponent<ParticleManager>().tradeVisualizationPrefab = TradeVisualization();
        GameObject.FindGameObjectWithTag("WorldController").GetComponent<WorldController>().characterUIWrapper = CharacterCreationPrefabs.PlayerRenderingForUI();

        // The speech bubble prefab is the trade request bubble too (SpeechBubbleManager): the icon
        // and button in its bubble, and the message background the trade bubble hides.
        var speech = GameObject.FindGameObjectWithTag("FreeSpaceController").GetComponent<FreeSpaceController>().speechBubblePrefab.transform;
        WorldUiPrefabs.Ui<Image>(speech, "Bubble/Icon", 64f, 64f);
        WorldUiPrefabs.ImageButton(speech, "Bubble/Button", 96f, 96f);
        WorldUiPrefabs.Ui<Image>(speech, "MessageBG", 200f, 40f);
    }

    // The traded items flying from each trader to the other: four wrappers a side (block or seed
    // sprite) and the puff each ends in.
    static GameObject TradeVisualization()
    {
        var go = EngineHost.CreatePrefab("TradeVisualization");
        var visualization = go.AddComponent<TradeVisualization>();
        var wrappers = new GameObject[2][];
        var ends = new TradeVisualizationEndAnimator[2][];
        for (int side = 0; side < 2; side++)
        {
            wrappers[side] = new GameObject[TradeOverlayUI.numberOfButtons];
            ends[side] = new TradeVisualizationEndAnimator[TradeOverlayUI.numberOfButtons];
            for (int i = 0; i < TradeOverlayUI.numberOfButtons; i++)
            {
                var wrapper = SceneKit.Path(go.transform, "Player" + (side + 1) + "Wrapper" + (i + 1));
                SceneKit.Path<SpriteRenderer>(wrapper.transform, "BlockSprite");
                SceneKit.Path<SpriteRenderer>(wrapper.transform, "SeedSprite");
                wrappers[side][i] = wrapper;
                var end = SceneKit.Path<SpriteRenderer>(go.transform, "TradeVisualizationEffects/Player" + (side + 1) + "End" + (i + 1));
                ends[side][i] = end.gameObject.AddComponent<TradeVisualizationEndAnimator>();
                ends[side][i].sprites = WorldPrefabs.Arts(4);
            }
        }
        visualization.player1Wrapper1GameObjects = wrappers[0];
        visualization.player2Wrapper1GameObjects = wrappers[1];
        visualization.player1TradeVisualizationEndAnimator = ends[0];
        visualization.player2TradeVisualizationEndAnimator = ends[1];
        return go;
    }

    // Both sides' items once both have locked them: the final accept and cancel, and the slot area
    // with the positions of the given and got items and their lock marks.
    [WorldMenu]
    static GameObject TradeConfirmation()
    {
        var go = Template("TradeConfirmationUI", 900f, 600f);
        var root = go.transform;
        var ui = go.AddComponent<TradeConfirmationUI>();
        WorldUiPrefabs.Ui<Image>(root, "BG", 900f, 600f);
        Texts(root, 800f, "HeaderText", "GiveText", "GetText");
        Button(root, "PositiveButton", ui.ConfirmFinalTradeButtonClicked);
        Button(root, "NegativeButton", ui.CancelFinalTradeButtonClicked);
        var slots = WorldUiPrefabs.Rect(root, "SlotArea", 800f, 400f);
        for (int i = 1; i <= TradeOverlayUI.numberOfButtons; i++)
        {
            WorldUiPrefabs.Rect(slots, "GivePos" + i, 96f, 96f).localPosition = new Vector3((i - 2.5f) * 110f, 100f, 0f);
            WorldUiPrefabs.Rect(slots, "GetPos" + i, 96f, 96f).localPosition = new Vector3((i - 2.5f) * 110f, -100f, 0f);
            WorldUiPrefabs.Ui<Image>(slots, "Confirmed" + i + "Pos", 32f, 32f).rectTransform.localPosition = new Vector3((i - 2.5f) * 110f + 40f, 140f, 0f);
            WorldUiPrefabs.Ui<Image>(slots, "PartnerConfirmed" + i + "Pos", 32f, 32f).rectTransform.localPosition = new Vector3((i - 2.5f) * 110f + 40f, -60f, 0f);
        }
        return go;
    }

    // Another player's card: the name, and the XP level, status and character age the server tells
    // (each with its loading dots until then).
    [WorldMenu]
    static GameObject PlayerInfoLite()
    {
        var go = Template("PlayerInfoLiteUI", 600f, 400f);
        var root = go.transform;
        var ui = go.AddComponent<PlayerInfoLiteUI>();
        Texts(root, 560f, "HeaderText");
        for (int i = 1; i <= 3; i++)
        {
            WorldUiPrefabs.Ui<Image>(root, "LineBG" + i, 560f, 60f);
            Texts(root, 260f, "TitleText" + i, "ValueText" + i, "ValueLoadingText" + i);
        }
        Button(root, "CloseButton", ui.CloseButtonClicked, 60f, 60f);
        return go;
    }

    // The own player's info from the options menu: statistics, XP, VIP, gender, skin colour and
    // country (their pictures are buttons that change them), the achievements' progress and the
    // character drawn by the player rig.
    [WorldMenu]
    static GameObject PlayerInfo()
    {
        var go = Template("PlayerInfoUI", 1000f, 700f);
        var root = go.transform;
        var ui = SceneKit.Wire(go.AddComponent<PlayerInfoUI>());
        ui.skinColorImage.material = new Material(Shader.Find("Sprites/Default"));
        foreach (var progress in new[] { ui.xpLevelProgressbar, ui.achievementProgressbar })
        {
            progress.barImage.rectTransform.sizeDelta = new Vector2(300f, 30f);
        }
        Button(root, "CloseButton", ui.Close, 60f, 60f);
        Button(root, "AchievementsButton", ui.AchievementsButtonPressed);
        ui.genderButtonTargetImage.gameObject.AddComponent<Button>().onClick.AddListener(ui.ChangeGender);
        ui.skinColorImage.gameObject.AddComponent<Button>().onClick.AddListener(ui.OpenColorSelection);
        ui.flagImage.gameObject.AddComponent<Button>().onClick.AddListener(ui.OpenCountrySelection);
        return go;
    }

    // The players of the world to pick one from (to offer the world lock to): an element a player,
    // copied from the cloneable one.
    [WorldMenu]
    static GameObject SelectPlayerFromWorld()
    {
        var go = Template("SelectPlayerFromWorldUI", 700f, 800f);
        var root = go.transform;
        var ui = go.AddComponent<SelectPlayerFromWorldUI>();
        WorldUiPrefabs.Ui<Image>(root, "PopupBG", 700f, 800f);
        WorldUiPrefabs.Ui<Image>(root, "HeaderBG", 700f, 80f);
        Texts(root, 600f, "HeaderText");
        Button(root, "CloseButton", ui.CloseButtonClicked, 60f, 60f);
        WorldUiPrefabs.Ui<Image>(root, "BodyBG", 660f, 600f);
        WorldUiPrefabs.Ui<VerticalLayoutGroup>(root, "BodyBG/Viewport/Content", 660f, 600f);
        var element = WorldUiPrefabs.Rect(root, "BodyBG/Viewport/Content/CloneableElement", 640f, 100f);
        WorldUiPrefabs.ImageButton(element, "Button", 640f, 100f);
        WorldUiPrefabs.Ui<Image>(element, "PlayerFace", 80f, 80f);
        Texts(element, 400f, "Name", "Location");
        return go;
    }
}
