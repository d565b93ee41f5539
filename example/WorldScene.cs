// The world scene as its scene file holds it: the Updater (which runs ControllerHelper.Init), the
// camera rig (JalvovikCamera with the main and background cameras), the world controller with the
// layers it lays the blocks out in, the controllers and storages ControllerHelper finds by tag, the
// world's edges, the darkness, the chat client and the UI canvas (RootUI) with its menu prefabs. Each part has its own method, so the
// scene can grow part by part.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class WorldScene
{
    // Block types below this bound have art (GenericStorage's tables hold 750).
    const int blockArtCount = 750;

    public static void Build()
    {
        WorldPrefabs.Clear();
        WorldUiPrefabs.Clear();
        Updater();
        Cameras();
        WorldLayers();
        Controllers();
        WorldEdges();
        Darkness();
        Storages();
        Ui();
        foreach (var part in WorldScenePartAttribute.Builders()) part.Invoke(null, null);
    }

    static void Updater()
    {
        var updater = SceneKit.Object("Updater", tag: "Updater").AddComponent<Updater>();
        updater.audioManagerPrefab = Prefabs.AudioManager();
        updater.networkClientPrefab = Prefabs.NetworkClient();
        updater.userIdentPrefab = Prefabs.UserIdent();
        WorldPrefabs.Add<EventSystem>("EventSystem");
    }

    // JalvovikCamera on the rig; Camera.main is its child, the background camera another child.
    static void Cameras()
    {
        var rig = SceneKit.Object("CameraRig");
        var main = SceneKit.Path<Camera>(rig.transform, "Main Camera");
        main.gameObject.tag = "MainCamera";
        main.orthographic = true;
        main.gameObject.AddComponent<AudioListener>();
        SceneKit.Path<PixelPerfectCamera>(rig.transform, "Main Camera");
        var background = SceneKit.Path<Camera>(rig.transform, "CameraBackground");
        background.gameObject.tag = "BackgroundCamera";
        SceneKit.Path<PixelPerfectCamera>(rig.transform, "CameraBackground");
        rig.AddComponent<JalvovikCamera>();

        var backgrounds = WorldPrefabs.Add<BackgroundController>("Background", tag: "Background");
        int count = Enum.GetValues(typeof(World.LayerBackgroundType)).Length;
        backgrounds.backgrounds = new GameObject[count];
        backgrounds.cameraColors = new Color[count];
        for (int i = 0; i < count; i++)
        {
            var type = (World.LayerBackgroundType)i;
            backgrounds.backgrounds[i] = SceneKit.Object(type.ToString(), backgrounds.transform);
            SceneKit.Path<ParallaxLayer>(backgrounds.backgrounds[i].transform, "Far").parallaxFactorType = ParallaxLayer.ParallaxFactorType.Slow;
            SceneKit.Path<ParallaxLayer>(backgrounds.backgrounds[i].transform, "Near").parallaxFactorType = ParallaxLayer.ParallaxFactorType.Fast;
            backgrounds.cameraColors[i] = new Color(0.4f, 0.7f, 1f);
        }
    }

    // The world controller and the layers it finds by tag.
    static void WorldLayers()
    {
        var controller = WorldPrefabs.Add<WorldController>("WorldController", tag: "WorldController");
        controller.playerPrefab = Prefabs.Player();
        controller.spritePrefab = WorldPrefabs.BlockSprite();
        controller.shadowPrefab = WorldPrefabs.Shadow();
        controller.effectPrefab = WorldPrefabs.AnimatedSprite("Effect");
        controller.lightPrefab = WorldPrefabs.AnimatedSprite("Light");
        controller.quadPrefab = WorldPrefabs.Quad("Quad");
        controller.quadAlternativePrefab = WorldPrefabs.Quad("QuadAlternative");
        controller.entrancePortalBackgroundPrefab = WorldPrefabs.EntrancePortalBackground();
        controller.treePrefab = WorldPrefabs.Tree();
        controller.spiritPrefab = WorldPrefabs.Spirit();
        controller.collectableBlockPrefab = WorldPrefabs.Collectable("CollectableBlock");
        controller.collectableSeedPrefab = WorldPrefabs.Collectable("CollectableSeed");
        controller.collectableGemPrefab = WorldPrefabs.Collectable("CollectableGem");
        controller.particle2DHitBlock = WorldPrefabs.Particles("HitBlockParticles");
        controller.particle2DDestroyBlock = WorldPrefabs.Particles("DestroyBlockParticles");
        controller.hitEffectPrefab = WorldPrefabs.HitEffect();
        controller.destroyEffectPrefab = WorldPrefabs.HitEffect();

        foreach (var layer in new[] { "BlockBackgroundLayer", "BlockLayer", "BlockWaterLayer", "TreeLayer", "LocksEffectiveAreaLayer" })
        {
            SceneKit.Object(layer, tag: layer);
        }
        var collectables = SceneKit.Object("CollectableLayer", tag: "CollectableLayer");
        foreach (var wrapper in new[] { "Blocks", "BlocksWithAlpha", "Clothes", "Seeds", "Gems" })
        {
            SceneKit.Object(wrapper, collectables.transform);
        }
        var freeSpace = SceneKit.Object("FreeSpaceLayer", tag: "FreeSpaceLayer");
        foreach (var part in new[] { "Front", "Back", "Wrench", "UIButtons" })
        {
            SceneKit.Object(part, freeSpace.transform);
        }
    }

    static void Controllers()
    {
        var freeSpace = WorldPrefabs.Add<FreeSpaceController>("FreeSpaceController", tag: "FreeSpaceController");
        freeSpace.wrenchPrefab = WorldPrefabs.Wrench();
        freeSpace.signBubblePrefab = WorldUiPrefabs.TextBubble("SignBubble");
        freeSpace.speechBubblePrefab = WorldUiPrefabs.TextBubble("SpeechBubble");
        freeSpace.textBubbleUpdater = WorldPrefabs.Add<TextBubbleUpdater>("TextBubbleUpdater", freeSpace.transform);
        var damage = WorldPrefabs.Add<DamageController>("DamageController", tag: "DamageController");
        damage.damagePrefab = WorldPrefabs.Damage();
        damage.shakePrefab = WorldPrefabs.Shake();
        var waiting = WorldPrefabs.Add<WaitingBlockController>("WaitingBlockController", tag: "WaitingBlockController");
        waiting.blockPrefab = WorldPrefabs.WaitingBlock();
        waiting.treePrefab = WorldPrefabs.WaitingTree();
        WorldPrefabs.Add<PlayerNamesManager>("PlayerNamesManager", tag: "PlayerNamesManager");
        WorldPrefabs.Add<CharacterRenderOrderController>("CharacterRenderOrderController", tag: "CharacterRenderOrderController");
        Teleports();
        var notifications = WorldPrefabs.Add<NotificationController>("NotificationController", tag: "NotificationController");
        notifications.notificationPrefab = WorldPrefabs.Notification();
        notifications.notificationUIPrefab = WorldPrefabs.NotificationUI();
        WorldPrefabs.Add<OffsetAnimator>("OffsetAnimator", tag: "OffsetAnimator");
        var particles = WorldPrefabs.Add<ParticleManager>("ParticleManager", tag: "ParticleManager");
        particles.treeLeafsPrefab = WorldPrefabs.TreeLeafs();
        particles.levelUpStarsPrefab = WorldPrefabs.LevelUpStars();
        WorldPrefabs.Add<ChatClient>("ChatClient");
    }

    // The world's edges: colliders on the block layer just outside the map on its four sides, which
    // keep the player in it. They are laid out for the world that has arrived (WorldEdges).
    static void WorldEdges()
    {
        var edges = SceneKit.Object("WorldEdges");
        foreach (var name in new[] { "Left", "Right", "Top", "Bottom" })
        {
            var edge = SceneKit.Object(name, edges.transform);
            edge.layer = LayerMask.NameToLayer("Block");
            edge.AddComponent<BoxCollider2D>();
        }
        edges.AddComponent<WorldEdges>();
    }

    // The darkness of a dark world: DarkController (found by its tag) lays its dark tiles around the
    // player when the world controller finds the world dark. The fog of war (its mesh a vertex a map
    // point, the camera that follows the main camera, the light that follows the player) is held
    // switched off: nothing in this version turns it on (see the README).
    static void Darkness()
    {
        WorldPrefabs.Add<DarkController>("DarkController", tag: "DarkController").darkPrefab = WorldPrefabs.Dark();
        var fog = SceneKit.Object("FogOfWar");
        fog.SetActive(false);
        var vertices = new Vector3[World.defaultWorldSizeX * World.defaultWorldSizeY];
        for (int i = 0; i < vertices.Length; i++) vertices[i] = new Vector3(i % World.defaultWorldSizeX * ConfigData.tileSizeX, i / World.defaultWorldSizeX * ConfigData.tileSizeY, 0f);
        fog.AddComponent<MeshFilter>().mesh = new Mesh { vertices = vertices };
        fog.AddComponent<MeshRenderer>();
        fog.AddComponent<FogOfWar>();
        WorldPrefabs.Child<Camera>(fog.transform, "FogOfWarCamera").gameObject.AddComponent<FogOfWarCamera>();
        WorldPrefabs.Child<SpriteRenderer>(fog.transform, "FogOfWarPlayerLight").gameObject.AddComponent<FogOfWarPlayerLight>();
    }

    // The teleport effect: a camera draws a copy of the player (PlayerForTeleport, far from the
    // world) into a render texture that the teleport turns into particles.
    static void Teleports()
    {
        var teleports = WorldPrefabs.Add<TeleportController>("TeleportController", tag: "TeleportController");
        var texture = new RenderTexture(32, 48, 0);
        var copyAt = new Vector3(-100f, -100f, 0f);
        teleports.renderCamera = SceneKit.Path<Camera>(teleports.transform, "TeleportCamera");
        teleports.renderCamera.transform.position = copyAt + new Vector3(0f, 0.24f, -10f);
        teleports.renderCamera.orthographicSize = 0.24f;
        teleports.renderCamera.backgroundColor = Color.clear;
        teleports.renderCamera.targetTexture = texture;
        teleports.renderCamera.gameObject.SetActive(false);
        teleports.teleportWrapperPrefab = WorldPrefabs.TeleportWrapper(texture);
        teleports.playerForTeleport = WorldPrefabs.PlayerForTeleport(teleports.transform, copyAt);
    }

    // The art: block sprites by block type, the generic sprites, UI sprites and animations.
    public static void Storages()
    {
        var blocks = WorldPrefabs.Add<SpriteStorage>("Blocks_01", tag: "BlockSpriteStorage");
        var entries = new System.Collections.Generic.List<SpriteStorage.BlockSpriteArray>();
        foreach (World.BlockType type in Enum.GetValues(typeof(World.BlockType)))
        {
            if (type == World.BlockType.None || (int)type >= blockArtCount || entries.Exists(e => e.blockType == type)) continue;
            entries.Add(new SpriteStorage.BlockSpriteArray
            {
                helper = type.ToString(),
                blockType = type,
                sprites = WorldPrefabs.Arts(1),
                anotherStateSprites = WorldPrefabs.Arts(1),
                alternativeSprites = new Sprite[0],
                effectSprites = WorldPrefabs.Arts(1),
                useGenericShadow = true,
                lightScaleFactor = 1f,
                shadows = new SpriteStorage.ShadowsArray[0],
                directionSprites = new SpriteStorage.DirectionSprites { directionSpritesArray = new SpriteStorage.DirectionSpritesArray[0] }
            });
        }
        blocks.blockSprites = entries.ToArray();

        // A wearable's art: one sprite drawn on each hot spot it covers (WearableHotSpotsValidity).
        var animations = WorldPrefabs.Add<AnimationStorage>("Animations_01", tag: "AnimationStorage");
        var wearables = new System.Collections.Generic.List<AnimationStorage.WearableArray>();
        for (int type = 1; type < blockArtCount; type++)
        {
            var hotSpots = new System.Collections.Generic.List<AnimationStorage.AnimationHotSpotArray>();
            for (int hotSpot = 1; hotSpot < 34; hotSpot++)
            {
                if (!WearableHotSpotsValidity.DoesWearableContainHotSpot(type, hotSpot)) continue;
                hotSpots.Add(new AnimationStorage.AnimationHotSpotArray { animationHotSpot = (AnimationHotSpots)hotSpot, animations = new AnimationStorage.AnimationsArray[0] });
            }
            if (hotSpots.Count == 0) continue;
            wearables.Add(new AnimationStorage.WearableArray
            {
                helper = ((World.BlockType)type).ToString(),
                blockType = (World.BlockType)type,
                sprites = WorldPrefabs.Arts(1),
                pivots = new Vector2[1],
                animationHotSpots = hotSpots.ToArray()
            });
        }
        animations.wearables = wearables.ToArray();

        var generic = WorldPrefabs.Add<GenericStorage>("GenericSpriteStorage", tag: "GenericSpriteStorage");
        generic.spriteGems = WorldPrefabs.Arts(Enum.GetValues(typeof(World.GemType)).Length, 16, 16);
        generic.spriteSeeds = WorldPrefabs.Arts(64, 16, 16);
        generic.treeTops = WorldPrefabs.Arts(64 * 5);
        generic.treeBottoms = WorldPrefabs.Arts(64 * 5);
        generic.treeTopOffsets = new Vector2[64 * 5];
        generic.treeBottomOffsets = new Vector2[64 * 5];
        generic.treeBlockImagePositions = new Vector2[64];
        generic.treeShadows = new GenericStorage.TreeShadowsArray[64 * 5];
        for (int i = 0; i < generic.treeShadows.Length; i++) generic.treeShadows[i] = new GenericStorage.TreeShadowsArray();
        generic.blockShadowCenterGeneric = WorldPrefabs.Art();
        generic.blockShadowRightGeneric = WorldPrefabs.Art();
        generic.blockShadowBottomGeneric = WorldPrefabs.Art();
        generic.blockShadowCornerGeneric = WorldPrefabs.Art();
        generic.blockImageBackgrounds = WorldPrefabs.Arts(7);
        generic.stackNumberSprites = WorldPrefabs.Arts(10, 8, 8);

        UiSprites(WorldPrefabs.Add<UISpriteStorage>("UISpriteStorage", tag: "UISpriteStorage"));
        WorldPrefabs.Add<WearableAnimationStorage>("WearableAnimationStorage");
        WorldPrefabs.Add<AIEnemyStorage>("AIEnemyStorage");
        WorldPrefabs.Add<FamiliarStorage>("FamiliarStorage");
    }

    // The UI art, each table as long as the enum that indexes it; expressions and flags are found
    // by the ends of their names ("happy", "locked_happy"; "flag_<country>_<ISO 3166 number>").
    public static void UiSprites(UISpriteStorage storage)
    {
        var faces = new System.Collections.Generic.List<Sprite>();
        var bodies = new System.Collections.Generic.List<Sprite>();
        foreach (var locked in new[] { "", "locked_" })
        {
            for (var name = AnimationNames.Wave; name < AnimationNames.END_OF_THE_ENUM; name++)
            {
                var sprite = WorldPrefabs.Art(64, 64);
                sprite.name = "expression_" + locked + name.ToString().ToLower().Replace("face", string.Empty);
                (name >= AnimationNames.FaceContent ? faces : bodies).Add(sprite);
            }
        }
        storage.faceExpressions = faces.ToArray();
        storage.bodyExpressions = bodies.ToArray();
        storage.inventorySlotBGs = WorldPrefabs.Arts(8, 64, 64);
        storage.usageSymbols = WorldPrefabs.Arts(4, 16, 16);
        storage.toolSprites = WorldPrefabs.Arts(2);
        storage.toggleSprites = WorldPrefabs.Arts(2);
        storage.onlineToggleSprites = WorldPrefabs.Arts(2);
        storage.scrollElementsBGBeigeAndBrown = WorldPrefabs.Arts(2);
        storage.genericButtonSprites = WorldPrefabs.Arts(Enum.GetNames(typeof(UISpriteStorage.ButtonSprites)).Length);
        storage.arrowSprites = WorldPrefabs.Arts(2);
        storage.achievementSprites = WorldPrefabs.Arts(Enum.GetNames(typeof(UISpriteStorage.AchievementSprite)).Length);
        storage.achievementIcons = WorldPrefabs.Arts(Enum.GetNames(typeof(PlayerData.Achievement)).Length);
        storage.miscSprites = WorldPrefabs.Arts(Enum.GetNames(typeof(UISpriteStorage.MiscSprites)).Length);
        storage.itemRaritySlots = WorldPrefabs.Arts((int)ItemRollValuation.END_OF_ENUM);
        storage.itemRarityBadges = WorldPrefabs.Arts((int)ItemRollValuation.END_OF_ENUM);
        storage.itemRarityColors = new Color[(int)ItemRollValuation.END_OF_ENUM];
        storage.dailyQuestSprites = WorldPrefabs.Arts(1);
        storage.storeImages = new Image[Enum.GetNames(typeof(UISpriteStorage.StoreSprites)).Length];
        for (int i = 0; i < storage.storeImages.Length; i++)
        {
            storage.storeImages[i] = SceneKit.Path<Image>(storage.transform, "Store/" + (UISpriteStorage.StoreSprites)i);
        }
        var flags = new System.Collections.Generic.List<Sprite>();
        foreach (var (country, code) in new[] { ("Finland", 246), ("UnitedKingdom", 826), ("UnitedStates", 840), ("Hacked", 999) })
        {
            var flag = WorldPrefabs.Art(32, 24);
            flag.name = "flag_" + country + "_" + code.ToString("D3");
            flags.Add(flag);
        }
        storage.fullFlags = flags.ToArray();
    }

    // The UI canvas: RootUI on "CanvasUI" with the menus and pieces it spawns (the world buttons
    // among them), and the UIScript object.
    static void Ui()
    {
        var canvas = WorldPrefabs.Add<Canvas>("CanvasUI");
        var root = WorldPrefabs.Wire(canvas.gameObject.AddComponent<RootUI>());
        root.uiPrefabs = WorldUiPrefabs.Menus();
        root.belts = new[] { WorldUiPrefabs.Belt() };
        root.mainSlots = new[] { WorldUiPrefabs.MainSlot() };
        root.itemSlots = new[] { WorldUiPrefabs.ItemSlot() };
        root.blackVeilPrefab = WorldUiPrefabs.BlackVeil();
        root.tapAndHoldPrefab = WorldUiPrefabs.TapAndHold();
        root.worldItemTextParentPrefab = WorldUiPrefabs.WorldItemTextParent();
        root.accountInfoLabel = WorldShopPrefabs.AccountInfoBar();
        // The world buttons come with the UI: RootUI spawns them when the world is in.
        var buttons = EngineHost.CreatePrefab("WorldUIButtons");
        buttons.AddComponent<RectTransform>();
        var worldButtons = WorldPrefabs.Wire(buttons.AddComponent<WorldButtonsUI>());
        worldButtons.buttonPrefab = WorldUiPrefabs.WorldButton();
        root.worldUIButtonsPrefab = worldButtons.gameObject;

        SceneKit.Object("UIScript", tag: "UIScript");
    }
}

// Lays the world's edges out around the world the world controller holds, whenever its size in
// tiles changes: each tile is centred on its map point's world point.
public sealed class WorldEdges : MonoBehaviour
{
    int sizeX = -1, sizeY = -1;

    void LateUpdate()
    {
        var world = ControllerHelper.worldController != null ? ControllerHelper.worldController.world : null;
        if (world == null || (world.worldSizeX == sizeX && world.worldSizeY == sizeY)) return;
        sizeX = world.worldSizeX;
        sizeY = world.worldSizeY;
        float width = sizeX * ConfigData.tileSizeX, height = sizeY * ConfigData.tileSizeY;
        var corner = new Vector2(-ConfigData.tileSizeX * 0.5f, -ConfigData.tileSizeY * 0.5f);
        Place("Left", corner + new Vector2(-0.5f, height / 2f), new Vector2(1f, height + 2f));
        Place("Right", corner + new Vector2(width + 0.5f, height / 2f), new Vector2(1f, height + 2f));
        Place("Top", corner + new Vector2(width / 2f, height + 0.5f), new Vector2(width + 2f, 1f));
        Place("Bottom", corner + new Vector2(width / 2f, -0.5f), new Vector2(width + 2f, 1f));
    }

    void Place(string name, Vector2 centre, Vector2 size)
    {
        var edge = transform.Find(name);
        edge.position = centre;
        edge.GetComponent<BoxCollider2D>().size = size;
    }
}
