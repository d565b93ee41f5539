// The world canvas's quest menus as their prefab files hold them: the quest giver's window (the quest
// NPC drawn in its slot, the speech bubble, the requirements and prize, the wave progress and the
// buttons of each layer), the prize claim, the daily quest bot's popup and the generic claim popup
// (the FAM machines' products). And what the world scene holds for them: the quest NPC rig the
// quest giver draws its NPC with (WorldController.questNPCUIWrapper) and the daily quest board, a
// slot (DailyQuestButton) a daily quest, in slot order.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static WorldCraftingPrefabs;

public static class WorldQuestPrefabs
{
    public const int DailyQuestSlots = 3;

    [WorldScenePart]
    static void ScenePart()
    {
        GameObject.FindGameObjectWithTag("WorldController").GetComponent<WorldController>().questNPCUIWrapper = QuestNPCUIWrapper();
        DailyQuestBoard(GameObject.Find("CanvasUI").transform);
    }

    // The NPC: direction > wrapper > body (and its eye lids); for each look every body animation,
    // two frames, in the order of QuestNPCBodyAnimationType.
    static GameObject QuestNPCUIWrapper()
    {
        var go = EngineHost.CreatePrefab("QuestNPCUIWrapper");
        var rendering = SceneKit.Path(go.transform, "QuestNPCRenderingForUI").AddComponent<QuestNPCRenderingForUI>();
        rendering.renderingCamera = SceneKit.Path(go.transform, "QuestNPCRenderingForUI/RenderingCamera").AddComponent<Camera>();
        rendering.renderTexture = new RenderTexture(64, 64, 0);
        rendering.renderingCamera.targetTexture = rendering.renderTexture;
        rendering.spriteRenderer = SceneKit.Path(go.transform, "QuestNPCRenderingForUI/Sprite").AddComponent<SpriteRenderer>();

        var npc = WorldPrefabs.Bare<QuestNPC>("QuestNPC");
        npc.directionTransform = SceneKit.Path(npc.transform, "DirectionWrapper").transform;
        npc.wrapperTransform = SceneKit.Path(npc.transform, "DirectionWrapper/Wrapper").transform;
        npc.bodySpriteRenderer = SceneKit.Path(npc.transform, "DirectionWrapper/Wrapper/Body").AddComponent<SpriteRenderer>();
        npc.bodyTransform = npc.bodySpriteRenderer.transform;
        npc.eyeLidsSpriteRenderer = SceneKit.Path(npc.transform, "DirectionWrapper/Wrapper/Body/EyeLids").AddComponent<SpriteRenderer>();
        npc.eyeLids = npc.eyeLidsSpriteRenderer.gameObject;
        var looks = new List<QuestNPC.QuestNPCPartsArray>();
        for (var look = (QuestNPCVisualType)0; look < QuestNPCVisualType.END_OF_THE_ENUM; look++)
        {
            var animations = new QuestNPC.QuestNPCBodyAnimationsArray[(int)QuestNPC.QuestNPCBodyAnimationType.END_OF_ENUM];
            for (int i = 0; i < animations.Length; i++)
            {
                animations[i] = new QuestNPC.QuestNPCBodyAnimationsArray
                {
                    questNPCBodyAnimation = (QuestNPC.QuestNPCBodyAnimationType)i,
                    helper = ((QuestNPC.QuestNPCBodyAnimationType)i).ToString(),
                    sprites = WorldPrefabs.Arts(2, 32, 48),
                    offsets = new Vector2[2],
                    frameRate = 10,
                    loop = true,
                    useEyeLidsBlink = true
                };
            }
            looks.Add(new QuestNPC.QuestNPCPartsArray { questNPCVisualType = look, helper = look.ToString(), eyeLidsSprite = WorldPrefabs.Art(32, 48), questNPCBodyAnimations = animations });
        }
        npc.questNPCParts = looks.ToArray();
        rendering.questNPCPrefab = npc.gameObject;
        return go;
    }

    // A quest item (requirement or prize): its image and shadow, the progress and the amount.
    static Image QuestItem(Transform root, string path) => QuestItem(Ui<Image>(root, path, 96f, 96f));

    static Image QuestItem(Image image)
    {
        var item = image.gameObject.AddComponent<QuestItemUI>();
        item.imageShadow = Ui<Image>(image.transform, "Shadow", 64f, 64f);
        item.requirementImage = Ui<Image>(image.transform, "Item", 64f, 64f);
        item.progressBar = Bar(image.transform, "Progress", 90f);
        item.progressText = Ui<TextMeshProUGUI>(image.transform, "Progress/ProgressText", 90f, 30f);
        item.xpRewardImage = WorldPrefabs.Art(32, 32);
        item.gemRewardImage = WorldPrefabs.Art(32, 32);
        return image;
    }

    [WorldMenu]
    static GameObject QuestGiver()
    {
        var go = Template("QuestGiverUI", 1100f, 600f);
        var root = go.transform;
        var ui = go.AddComponent<QuestGiverUI>();
        ui.rootRect = Ui<RectTransform>(root, "Root", 1100f, 600f);
        var layer = Ui<RectTransform>(root, "Root/NormalQuestLayer", 1100f, 600f).transform;
        Ui<Image>(layer, "Ribbon", 800f, 80f);
        ui.ribbonMiddle = layer.Find("Ribbon").GetComponent<Image>();
        ui.ribbonLeft = Ui<Image>(layer, "Ribbon/EndLeft", 80f, 80f);
        ui.ribbonRight = Ui<Image>(layer, "Ribbon/EndRight", 80f, 80f);
        ui.questOnGoingBackground = Ui<Image>(layer, "QuestOnGoingBackground", 1100f, 600f).gameObject;
        ui.questEndBackground = Ui<Image>(layer, "QuestEndBackground", 1100f, 600f).gameObject;
        ui.questNPCSlotImage = Ui<Image>(layer, "QuestNPCSlot", 200f, 200f);
        ui.titleText = Ui<TextMeshProUGUI>(layer, "Ribbon/TitleText", 700f, 60f);
        ui.speechBubbleText = Ui<TextMeshProUGUI>(layer, "SpeechBubble/SpeechBubbleText", 600f, 200f);
        ui.questlineCompletedText = Ui<TextMeshProUGUI>(layer, "QuestlineCompletedText", 600f, 60f);
        ui.requirementList = Ui<HorizontalLayoutGroup>(layer, "RequirementList", 500f, 120f);
        ui.requirementsPrefab = QuestItem(Template("QuestRequirement", 96f, 96f).AddComponent<Image>());
        ui.prizeImage = QuestItem(layer, "PrizeImage");
        ui.prizeImage.GetComponent<QuestItemUI>().itemAmountLabel = Ui<TextMeshProUGUI>(layer, "PrizeImage/AmountLabel", 90f, 30f);
        ui.prizeImage.GetComponent<QuestItemUI>().bodyLabel = Ui<TextMeshProUGUI>(layer, "PrizeImage/BodyLabel", 200f, 30f);
        ui.waveProgressParent = Ui<RectTransform>(layer, "WaveProgress", 400f, 80f).gameObject;
        ui.waveProgressTitleText = Ui<TextMeshProUGUI>(layer, "WaveProgress/TitleText", 400f, 30f);
        ui.waveProgressBar = Bar(layer, "WaveProgress/Progress", 400f);
        ui.waveProgressBarProgressText = Ui<TextMeshProUGUI>(layer, "WaveProgress/Progress/ProgressText", 200f, 30f);
        ui.altRequirementsTitleText = Ui<TextMeshProUGUI>(layer, "AltRequirementsTitleText", 400f, 40f);
        ui.altRequirementsParent = Ui<RectTransform>(layer, "AltRequirements", 600f, 100f);
        ui.altRequirementsButtons = new List<Button>();
        ui.altRequirementsLabels = new List<TextMeshProUGUI>();
        ui.altRequirementsIcons = new List<Image>();
        for (int i = 1; i <= 3; i++)
        {
            ui.altRequirementsButtons.Add(Button(layer, "AltRequirements/AltRequirement" + i));
            ui.altRequirementsLabels.Add(Ui<TextMeshProUGUI>(layer, "AltRequirements/AltRequirement" + i + "/Label", 100f, 40f));
            ui.altRequirementsIcons.Add(Ui<Image>(layer, "AltRequirements/AltRequirement" + i + "/Icon", 32f, 32f));
        }
        ui.requirementImages = new List<Image>();
        ui.startQuestButton = LabeledButton(layer, "StartQuestButton");
        ui.cancelQuestPhaseCompleteButton = LabeledButton(layer, "CancelButton");
        ui.completeQuestPhaseButton = LabeledButton(layer, "CompleteButton");
        ui.questOkButton = LabeledButton(layer, "OkButton");
        ui.questEndButton = LabeledButton(layer, "EndButton");
        return go;
    }

    static Button LabeledButton(Transform root, string path)
    {
        var button = Button(root, path);
        Texts(root, path + "/Label");
        return button;
    }

    // The prize of a quest phase and the claim button.
    [WorldMenu]
    static GameObject ClaimPrize()
    {
        var go = Template("ClaimPrizeUI", 500f, 500f);
        var root = go.transform;
        var ui = go.AddComponent<ClaimPrizeUI>();
        ui.prizeImage = QuestItem(root, "PrizeImage");
        ui.prizeImage.GetComponent<QuestItemUI>().itemAmountLabel = Ui<TextMeshProUGUI>(root, "PrizeImage/AmountLabel", 90f, 30f);
        ui.prizeImage.GetComponent<QuestItemUI>().bodyLabel = Ui<TextMeshProUGUI>(root, "BodyLabel", 400f, 60f);
        ui.claimButton = LabeledButton(root, "ClaimButton");
        return go;
    }

    [WorldMenu]
    static GameObject DailyQuestNPC()
    {
        var go = Template("DailyQuestNPCUI", 700f, 500f);
        var root = go.transform;
        go.AddComponent<DailyQuestNPCUI>();
        Ui<Image>(root, "QuestIcon", 64f, 64f);
        Texts(root, "TitleText", "SpeechText", "ProgressText", "RewardText");
        Button(root, "CloseButton", null, 60f, 60f);
        LabeledButton(root, "ClaimButton");
        return go;
    }

    // A prize: header, the prize's image, shadow and amount, one action button or positive and
    // negative ones.
    [WorldMenu]
    static GameObject GenericClaimPopup()
    {
        var go = Template("GenericClaimPopupUI", 600f, 500f);
        var root = go.transform;
        var ui = go.AddComponent<GenericClaimPopupUI>();
        Texts(root, "HeaderText", "BodyBG/BackgroundAnimation/PrizeAmountText");
        Ui<Image>(root, "BodyBG", 560f, 300f);
        Ui<Image>(root, "BodyBG/BackgroundAnimation/PrizeShadow", 64f, 64f);
        Button(root, "BodyBG/BackgroundAnimation/PrizeImage", ui.PrizeImageClicked, 64f, 64f);
        LabeledButtonTexted(root, "ActionButton", ui.ActionButtonClicked);
        LabeledButtonTexted(root, "PositiveButton", ui.PositiveButtonClicked);
        LabeledButtonTexted(root, "NegativeButton", ui.NegativeButtonClicked);
        ui.xpSprite = WorldPrefabs.Art(32, 32);
        ui.gemSprite = WorldPrefabs.Art(32, 32);
        return go;
    }

    static void LabeledButtonTexted(Transform root, string path, UnityEngine.Events.UnityAction action)
    {
        Button(root, path, action);
        Texts(root, path + "/" + path + "Text");
    }

    // The daily quest slots: a layer to get a new quest (with its button), the quest's info, progress
    // and reward, the complete (hidden until the quest is done) and discard buttons, then over them the
    // layer to wait for the next (as big as the slot) and the bots.
    static void DailyQuestBoard(Transform canvas)
    {
        var board = Ui<RectTransform>(canvas, "DailyQuestBoard", 900f, 300f).transform;
        for (int i = 0; i < DailyQuestSlots; i++)
        {
            var slot = Ui<RectTransform>(board, "DailyQuestSlot" + i, 280f, 300f).transform;
            Button(board, "DailyQuestSlot" + i, null, 280f, 300f);
            var button = slot.gameObject.AddComponent<DailyQuestButton>();
            button.getNewQuestLayer = Ui<RectTransform>(slot, "GetNewQuestLayer", 260f, 120f).gameObject;
            button.startNewQuestButton = LabeledButton(slot, "GetNewQuestLayer/StartNewQuestButton");
            button.questInfoGroup = Ui<RectTransform>(slot, "QuestInfoGroup", 260f, 80f).gameObject;
            button.questinfoLabel = Ui<TextMeshProUGUI>(slot, "QuestInfoGroup/InfoText", 260f, 80f);
            button.questTitleLabel = Ui<TextMeshProUGUI>(slot, "TitleText", 260f, 40f);
            button.prizeValueText = Ui<TextMeshProUGUI>(slot, "PrizeValueText", 200f, 40f);
            button.prizeImage = Ui<Image>(slot, "PrizeImage", 32f, 32f);
            button.questIcon = Ui<Image>(slot, "QuestIcon", 64f, 64f);
            button.progressBar = Bar(slot, "Progress", 240f);
            button.progressValueText = Ui<TextMeshProUGUI>(slot, "Progress/ProgressText", 200f, 30f);
            button.completeQuestButton = LabeledButton(slot, "CompleteQuestButton").gameObject;
            button.completeQuestButton.SetActive(false);
            button.discardQuestButton = LabeledButton(slot, "DiscardQuestButton");
            button.waitForNextQuestLayer = Ui<Image>(slot, "WaitForNextQuestLayer", 280f, 300f).gameObject;
            button.waitforNextQuestTime = Ui<TextMeshProUGUI>(slot, "WaitForNextQuestLayer/TimeText", 260f, 40f);
            button.questReceivedBot = Ui<Image>(slot, "QuestReceivedBot", 64f, 64f).gameObject;
            button.questAvailableBot = Ui<Image>(slot, "QuestAvailableBot", 64f, 64f).gameObject;
        }
    }
}
