// The world canvas's social menus as their prefab files hold them (RootUI finds a menu's prefab by
// the menu's type name): the player lists with the friends tab and their slots, the friend list for
// a private message, the achievements with their slots and the claim popup, the daily bonus popup;
// and what the world scene holds for them: on the HUD the chat's ChatUI on the chat drawer (with the
// private channel's formatting) and the achievement notification's button, the JalvovikInputField
// object that reads the on-screen keyboard, and the rig that draws the players' faces.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class WorldSocialPrefabs
{
    [WorldScenePart]
    static void ScenePart()
    {
        Hud(WorldUiPrefabs.GameplayUI().transform);
        SceneKit.Object("JalvovikInputField").AddComponent<JalvovikInputField>();
        HeadImageRig();
    }

    static GameObject Template(string name)
    {
        var go = EngineHost.CreatePrefab(name);
        go.AddComponent<RectTransform>();
        return go;
    }

    static T At<T>(Transform root, string path) where T : Component => MainMenuPrefabs.At<T>(root, path);

    static Button Button(Transform root, string path, UnityAction action = null)
    {
        var button = At<Button>(root, path);
        button.image = button.GetComponent<Image>() ?? button.gameObject.AddComponent<Image>();
        if (action != null) button.onClick.AddListener(action);
        return button;
    }

    static void Texts(Transform root, params string[] paths)
    {
        foreach (var path in paths) At<TextMeshProUGUI>(root, path);
    }

    #region Player lists

    // The players of the world and the friends, a tab each; the friends tab has its own status
    // toggles and the button that shows the offline friends.
    [WorldMenu]
    static GameObject PlayerLists()
    {
        var go = Template("PlayerListsUI");
        var root = go.transform;
        var ui = go.AddComponent<PlayerListsUI>();
        Texts(root, "HeaderText");
        At<RectTransform>(root, "HeaderBG");
        At<Image>(root, "Icon");
        Button(root, "CloseButton", ui.CloseClicked);

        Button(root, "PopupBG/FriendsTabHeaderBG", ui.FriendsTabClicked);
        Texts(root, "PopupBG/FriendsTabHeaderBG/FriendsAmount", "PopupBG/FriendsTabHeaderBG/FriendsTitle");
        At<Image>(root, "PopupBG/FriendsTabHeaderBG/NotificationIcon");
        Button(root, "PopupBG/PlayersTabHeaderBG", ui.WorldPlayersTabClicked);
        Texts(root, "PopupBG/PlayersTabHeaderBG/PlayersTitle");

        const string friends = "PopupBG/FriendsTab/";
        At<VerticalLayoutGroup>(root, friends + "Viewport/Content");
        Button(root, friends + "Viewport/Content/ShowOfflineFriendsSlot", ui.ShowOfflineFriendsClicked);
        Texts(root, friends + "Viewport/Content/ShowOfflineFriendsSlot/OfflineFriendsText", friends + "NoFriendsText",
            friends + "TextShowOnline", friends + "TextShowLocation");
        Button(root, friends + "CheckBoxShowOnline", ui.ShowOwnStatusClicked);
        Button(root, friends + "CheckBoxShowLocation", ui.ShowOwnLocationClicked);
        At<VerticalLayoutGroup>(root, "PopupBG/PlayersTab/Viewport/Content");

        ui.friendSlotPrefab = FriendSlot();
        ui.playerSlotPrefab = PlayerSlot();
        SceneKit.Wire(ui);
        return go;
    }

    // A friend (or a friend request, with its accept and decline buttons) in the friends tab.
    static GameObject FriendSlot()
    {
        var go = Template("FriendSlot");
        var root = go.transform;
        go.AddComponent<Button>().image = go.AddComponent<Image>();
        Texts(root, "PlayerNameAndClan", "StatusContainer/WorldNameText");
        At<Image>(root, "PlayerFace");
        At<Image>(root, "StatusContainer/OnlineMarker");
        Button(root, "StatusContainer/AcceptButton");
        Button(root, "StatusContainer/DeclineButton");
        return go;
    }

    // A player of the world in the players tab.
    static GameObject PlayerSlot()
    {
        var go = Template("PlayerSlot");
        var root = go.transform;
        go.AddComponent<Button>().image = go.AddComponent<Image>();
        Texts(root, "PlayerNameAndClan", "StatusContainer/RightsText");
        At<Image>(root, "PlayerFace");
        return go;
    }

    // The online friends to send a private message to: an element a friend, copied from the
    // cloneable one.
    [WorldMenu]
    static GameObject PrivateMessageFriendList()
    {
        var go = Template("PrivateMessageFriendListUI");
        var root = go.transform;
        var ui = go.AddComponent<PrivateMessageFriendListUI>();
        Button(root, "CloseButton", ui.CloseButtonClicked);
        Texts(root, "HeaderText");
        At<RectTransform>(root, "PopupBG");
        At<RectTransform>(root, "HeaderBG");
        const string element = "BodyBG/Viewport/Content/CloneableElement/";
        Texts(root, element + "Name", element + "Location");
        Button(root, element + "Button");
        At<Image>(root, element + "PlayerFace");
        SceneKit.Wire(ui);
        return go;
    }

    #endregion

    #region Achievements

    // The achievements: the total's claim button above, a slot an achievement in the scroll list.
    [WorldMenu]
    static GameObject Achievements()
    {
        var go = Template("AchievementsUI");
        var root = go.transform;
        var ui = go.AddComponent<AchievementsUI>();
        At<Image>(root, "FlyingStar").gameObject.SetActive(false);
        At<RectTransform>(root, "MiddleItems/Scroll View/Viewport/Content");
        At<Image>(root, "MiddleItems/Scroll View/TopFade");
        At<Image>(root, "MiddleItems/Scroll View/BottomFade");
        Texts(root, "TopItems/TotalCompletedText", "TopItems/ClaimTotalButton/ClaimTotalText", "TopItems/ClaimTotalButton/NextTotalAchievementsText");
        Button(root, "TopItems/ClaimTotalButton", ui.ClaimTotalButtonPressed);
        At<Image>(root, "TopItems/ClaimTotalButton/NextTotalAchievementsText/NextStar");
        Button(root, "BackButton", ui.BackButtonPressed);
        ui.achievementsSlotButtonPrefab = AchievementSlot();
        SceneKit.Wire(ui);
        return go;
    }

    static GameObject AchievementSlot()
    {
        var go = Template("AchievementSlot");
        var root = go.transform;
        ((RectTransform)root).sizeDelta = new Vector2(900f, 160f);
        Texts(root, "Title", "Description", "AchievementProgressBarBG/AchievementProgressBarText", "PrizeText", "CompletedText", "ClaimButton/ClaimButtonText");
        At<Image>(root, "AchievementIcon");
        At<Image>(root, "PrizeText/PrizeIcon");
        At<Progressbar>(root, "AchievementProgressBarBG").barImage = At<Image>(root, "AchievementProgressBarBG/Bar");
        Button(root, "ClaimButton");
        At<RectTransform>(root, "StarGroup");
        go.AddComponent<AchievementSlot>();
        return go;
    }

    // The reward of an achievement level, or a message, with one button.
    [WorldMenu]
    static GameObject AchievementClaimPopup()
    {
        var go = Template("AchievementClaimPopupUI");
        var root = go.transform;
        var ui = go.AddComponent<AchievementClaimPopupUI>();
        Texts(root, "HeaderText", "BodyText", "BodyBG/PrizeText", "InfoText", "ActionButton/ActionButtonText");
        At<Image>(root, "BodyBG/PrizeText/PrizeImage");
        At<Image>(root, "BodyBG/PrizeText/PrizeShadow");
        Button(root, "ActionButton", ui.ActionButtonClicked);
        SceneKit.Wire(ui);
        return go;
    }

    #endregion

    // The daily bonus box's popup: the prize shown once rolled, and the button that rolls and then
    // takes the prize (its listener is the menu's own).
    [WorldMenu]
    static GameObject DailyBonus()
    {
        var go = Template("DailyBonusUI");
        var root = go.transform;
        Texts(root, "HeaderText", "PrizeAmountText", "ActionButton/ActionButtonText");
        At<Image>(root, "PrizeImage");
        Button(root, "ActionButton");
        SceneKit.Wire(go.AddComponent<DailyBonusUI>());
        return go;
    }

    // Hot spots the head draws, one child sprite a hot spot, named after it.
    static readonly (string name, AnimationHotSpots hotSpot)[] headParts =
    {
        ("Face", AnimationHotSpots.Face), ("Eyebrows", AnimationHotSpots.Eyebrows), ("Eyeballs", AnimationHotSpots.Eyeballs),
        ("PupilLeft", AnimationHotSpots.PupilLeft), ("PupilRight", AnimationHotSpots.PupilRight), ("Mouth", AnimationHotSpots.Mouth),
        ("ContactLenses", AnimationHotSpots.ContactLenses), ("Eyelashes", AnimationHotSpots.Eyelashes), ("Hair", AnimationHotSpots.Hair),
        ("Hat", AnimationHotSpots.Hat), ("Mask", AnimationHotSpots.Mask)
    };

    // What draws the players' faces in the lists: a camera far from the world, with the renderer
    // that keeps each player's head picture, looking at a head of its own (the rig is switched on
    // only while it draws).
    static void HeadImageRig()
    {
        var rig = SceneKit.Object("PlayerHeadImageRig");
        rig.transform.position = new Vector3(-200f, -200f, 0f);
        var headObject = SceneKit.Object("PlayerForHeadImage", rig.transform);
        var head = SceneKit.Path<AnimatorJalvovik>(headObject.transform, ConfigData.playerHead);
        int count = headParts.Length;
        head.animationHotSpots = headParts.Select(part => part.hotSpot).ToArray();
        head.blockTypes = new World.BlockType[count];
        head.childTransforms = new Transform[count];
        head.childTransformsOriginalPositions = new Vector2[count];
        head.childTransformsOriginalOrderInLayer = new int[count];
        head.enabledWhenFemale = Enumerable.Repeat(true, count).ToArray();
        head.wearableAnimators = new WearableAnimatorJalvovik[count];
        for (int i = 0; i < count; i++)
        {
            head.childTransforms[i] = SceneKit.Path<SpriteRenderer>(head.transform, headParts[i].name).transform;
            head.childTransformsOriginalOrderInLayer[i] = i;
        }
        head.animationsArray = Enumerable.Range((int)AnimationNames.Idle, AnimationNames.END_OF_THE_ENUM - AnimationNames.Idle)
            .Select(name => new AnimatorJalvovik.AnimationsArray
            {
                helper = ((AnimationNames)name).ToString(),
                animation = (AnimationNames)name,
                nextAnimation = AnimationNames.Null,
                instantiateEffect = new AnimatorJalvovik.InstantiateEffect[0],
                loop = true,
                frameRate = 10,
                framesArray = new[] { new AnimatorJalvovik.FramesArray { childOffsets = new Vector2[0], childOrderInLayer = new int[0] } }
            }).ToArray();

        var forHead = headObject.AddComponent<PlayerForHeadImage>();
        forHead.pupilLeft = head.transform.Find("PupilLeft");
        forHead.pupilRight = head.transform.Find("PupilRight");
        forHead.eyeLashes = head.transform.Find("Eyelashes").gameObject;
        forHead.eyebrowsHueSatBrightSpriteRenderer = head.transform.Find("Eyebrows").GetComponent<SpriteRenderer>();
        forHead.eyeballsHueSatBrightSpriteRenderer = head.transform.Find("Eyeballs").GetComponent<SpriteRenderer>();
        forHead.skinHueSatBrightSpriteRenderers = new[] { head.transform.Find("Face").GetComponent<SpriteRenderer>() };
        forHead.otherHueSatBrightSpriteRenderers = head.GetComponentsInChildren<SpriteRenderer>();
        SceneKit.Wire(forHead);

        var texture = new RenderTexture(40, 40, 0);
        var camera = SceneKit.Path<Camera>(rig.transform, "HeadCamera");
        camera.orthographic = true;
        camera.targetTexture = texture;
        var renderer = camera.gameObject.AddComponent<PlayerRenderingForHeadImage>();
        renderer.playerForHeadImageScript = forHead;
        renderer.renderingCamera = camera;
        renderer.renderTexture = texture;
        SceneKit.Wire(renderer);
    }

    // The HUD's parts for these menus: the chat drawer's ChatUI with its channels' formatting
    // (world, global, private, frequency), its message field and chat window; and the achievement
    // notification, which opens the achievements when tapped.
    static void Hud(Transform gameplayUI)
    {
        var drawer = gameplayUI.Find("-- Chat Drawer --/ChatDrawer");
        if (drawer.GetComponent<ChatUI>() == null)
        {
            var talk = drawer.Find("InputAnimationMask/TalkBGX");
            var field = At<TMP_InputField_Custom>(talk, "ChatInputField");
            At<Text>(field.transform, "Bullet");
            var window = gameplayUI.Find("-- Chat Drawer --/ChatBackgroundContainerX/ChatBGX");
            var scroll = window.gameObject.AddComponent<ScrollRect>();
            scroll.content = At<RectTransform>(window, "ViewportX/ContentX");
            At<TextMeshProUGUI>(scroll.content, "ChatText");
            At<Text>(window, "ViewportX/NewMessages/NewMessagesLabel");

            var chat = drawer.gameObject.AddComponent<ChatUI>();
            chat.channelFormattings = new[] { "World", "Global", "Private", "Frequency" }
                .Select(name => new Channel.ChannelFormatting { visibleName = name, nameColor = Color.white, textColor = Color.white, textFieldSprite = new Sprite(), talkBGSprite = new Sprite() }).ToArray();
            chat.fontSize = 24f;
            SceneKit.Wire(chat);
            talk.Find("ChannelButton").GetComponent<Button>().onClick.AddListener(chat.OnChannelButtonClick);
            var chatButton = gameplayUI.Find("-- Right Buttons --/ChatButtonX");
            var call = chatButton.gameObject.AddComponent<ChatButtonCall>();
            call.gameplayUI = gameplayUI.GetComponent<GameplayUI>();
            call.chatUI = chat;
            chatButton.GetComponent<Button>().onClick.AddListener(call.Click);
        }

        var notification = gameplayUI.Find("-- Left Buttons --/SettingsButtonContainer/AchievementUnlockedNotification");
        if (notification.GetComponent<Button>() == null)
        {
            notification.gameObject.AddComponent<Button>().onClick.AddListener(notification.GetComponent<AchievementUnlockedNotification>().OnClick);
        }
    }
}

// What the HUD's chat button's call holds in the prefab: the menu it calls and the chat it passes.
public class ChatButtonCall : MonoBehaviour
{
    public GameplayUI gameplayUI;
    public ChatUI chatUI;

    public void Click() => gameplayUI.ChatButtonClicked(chatUI);
}
