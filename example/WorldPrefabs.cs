// The world scene's prefabs, built once per run as templates outside the scenes: the player
// character (NetworkClient.playerPrefab and WorldController.playerPrefab), the block sprite object
// the world controller lays out for every block, and the smaller templates its controllers copy.
// Blank placeholder sprites stand for the art; their sizes are the art's sizes in pixels.
using System;
using System.Collections.Generic;
using Prime31;
using TMPro;
using UnityEngine;

public static class WorldPrefabs
{
    static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

    public static void Clear() => made.Clear();

    static GameObject Once(string name, Func<GameObject> build)
    {
        GameObject go;
        if (!made.TryGetValue(name, out go) || go == null) made[name] = go = build();
        return go;
    }

    // A scene object with its component, wired as SceneKit.Add does it (see Wire).
    public static T Add<T>(string name, Transform parent = null, string tag = null) where T : Component
    {
        return Wire(SceneKit.Object(name, parent, tag).AddComponent<T>());
    }

    // A template with its component, wired as SceneKit.Prefab does it (see Wire).
    public static T Prefab<T>(string name) where T : Component
    {
        return Wire(EngineHost.CreatePrefab(name).AddComponent<T>());
    }

    // A template with its component and nothing filled in: the builder sets its fields.
    public static T Bare<T>(string name) where T : Component
    {
        return EngineHost.CreatePrefab(name).AddComponent<T>();
    }

    // A child object with the component and nothing filled in: what the scene file sets comes after.
    public static T Child<T>(Transform parent, string path) where T : Component
    {
        GameObject go = SceneKit.Path(parent, path);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // SceneKit.Wire, but a reference to one of the game's own scripts is left empty (the scene sets
    // the ones it fills: a made-up Player or controller would come alive), and two-dimensional
    // arrays, which Unity does not serialise, stay null.
    public static T Wire<T>(T component) where T : Component
    {
        var fields = new List<System.Reflection.FieldInfo>();
        for (var type = component.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
        {
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                bool gameScript = typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Assembly == typeof(WorldController).Assembly;
                bool grid = field.FieldType.IsArray && field.FieldType.GetArrayRank() > 1;
                if ((gameScript || grid) && field.GetValue(component) == null) fields.Add(field);
            }
        }
        foreach (var field in fields)
        {
            if (field.FieldType.IsArray) field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), new int[field.FieldType.GetArrayRank()]));
        }
        SceneKit.Wire(component);
        foreach (var field in fields)
        {
            if (field.GetValue(component) is Component made && made != null) UnityEngine.Object.DestroyImmediate(made.gameObject);
            field.SetValue(component, null);
        }
        return component;
    }

    // A blank placeholder of a piece of art, w x h pixels at 100 pixels a unit, pivot at the centre.
    public static Sprite Art(int w = 32, int h = 32)
    {
        return Sprite.Create(new Texture2D(w, h), new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f));
    }

    public static Sprite[] Arts(int count, int w = 32, int h = 32)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++) sprites[i] = Art(w, h);
        return sprites;
    }

    static SpriteRenderer Renderer(Transform parent, string name)
    {
        return SceneKit.Path<SpriteRenderer>(parent, name);
    }

    #region Player

    // Hot spots each body part draws, one child sprite a hot spot, named after it.
    static readonly (string part, (string name, AnimationHotSpots hotSpot)[] children)[] bodyParts =
    {
        ("Back", new[] { ("Back", AnimationHotSpots.Back) }),
        ("Legs", new[] { ("Legs", AnimationHotSpots.Legs), ("Pants", AnimationHotSpots.Pants) }),
        ("Torso", new[] { ("Torso", AnimationHotSpots.Torso), ("TorsoBack", AnimationHotSpots.TorsoBack), ("TorsoFront", AnimationHotSpots.TorsoFront),
            ("BellyReplacerLeft", AnimationHotSpots.BellyReplacerLeft), ("BellyReplacerRight", AnimationHotSpots.BellyReplacerRight) }),
        ("BottomArm", new[] { ("BottomArm", AnimationHotSpots.BottomArm), ("ArmTopLeft", AnimationHotSpots.ArmTopLeft), ("BottomArmReplacerLeft", AnimationHotSpots.BottomArmReplacerLeft) }),
        ("Head", new[] { ("Face", AnimationHotSpots.Face), ("Eyebrows", AnimationHotSpots.Eyebrows), ("Eyeballs", AnimationHotSpots.Eyeballs),
            ("PupilLeft", AnimationHotSpots.PupilLeft), ("PupilRight", AnimationHotSpots.PupilRight), ("Mouth", AnimationHotSpots.Mouth),
            ("ContactLenses", AnimationHotSpots.ContactLenses), ("Eyelashes", AnimationHotSpots.Eyelashes), ("Hair", AnimationHotSpots.Hair),
            ("Hat", AnimationHotSpots.Hat), ("Mask", AnimationHotSpots.Mask) }),
        ("TopArm", new[] { ("TopArm", AnimationHotSpots.TopArm), ("ArmTopRight", AnimationHotSpots.ArmTopRight),
            ("BottomArmReplacerRight", AnimationHotSpots.BottomArmReplacerRight), ("TopArmItem", AnimationHotSpots.TopArmItem) }),
    };

    // Animations that run until another is played; the others play once.
    static readonly AnimationNames[] loopingAnimations =
    {
        AnimationNames.Idle, AnimationNames.Move, AnimationNames.Fall, AnimationNames.FallParachute, AnimationNames.Swim,
        AnimationNames.HoldGun, AnimationNames.Sit, AnimationNames.SitInBath, AnimationNames.Sleep, AnimationNames.SleepInBed,
        AnimationNames.DepressedLoop, AnimationNames.Invisible
    };

    // The player character: Wrapper/DirectionScale with the six body part animators, the name
    // label under UIWrapper, the box collider and the character controller that moves it.
    // (Prefabs.Player hands it out once per run, to the network client and the world controller.)
    public static GameObject Player()
    {
        var go = EngineHost.CreatePrefab("Player");
        go.tag = "Player";
        go.layer = LayerMask.NameToLayer("Player");
        var root = go.transform;

        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.2f, 0.5f);
        box.offset = new Vector2(0f, 0.25f);
        // The kinematic body the controller moves: it gets the trigger messages of what it touches.
        var body = go.AddComponent<Rigidbody2D>();
        body.isKinematic = true;
        var controller = go.AddComponent<CharacterController2D>();
        controller.platformMask = LayerMask.GetMask("Block", "BlockOneWay", "Doors");
        controller.oneWayPlatformMask = LayerMask.GetMask("BlockOneWay");
        controller.triggerMask = LayerMask.GetMask("Collectables", "Water");

        var player = go.AddComponent<Player>();

        var name = SceneKit.Path<TextMeshPro>(root, "UIWrapper/PlayerName");
        name.text = string.Empty;

        var scale = SceneKit.Path(root, "Wrapper/DirectionScale").transform;
        var animators = new Dictionary<string, AnimatorJalvovik>();
        foreach (var (part, children) in bodyParts)
        {
            animators[part] = BodyPart(scale, part, children, player);
        }
        foreach (var animator in animators.Values)
        {
            animator.headAnimator = animators["Head"];
        }

        var head = animators["Head"].transform;
        player.pupilLeft = head.Find("PupilLeft");
        player.pupilRight = head.Find("PupilRight");
        player.eyeLashes = head.Find("Eyelashes").gameObject;
        player.eyeLids = SceneKit.Path(head, "EyeLids");
        Renderer(player.eyeLids.transform, "Male");
        Renderer(player.eyeLids.transform, "Female");
        player.eyebrowsHueSatBrightSpriteRenderer = head.Find("Eyebrows").GetComponent<SpriteRenderer>();
        player.eyeballsHueSatBrightSpriteRenderer = head.Find("Eyeballs").GetComponent<SpriteRenderer>();
        player.skinHueSatBrightSpriteRenderers = new[]
        {
            head.Find("Face").GetComponent<SpriteRenderer>(),
            animators["Torso"].transform.Find("Torso").GetComponent<SpriteRenderer>(),
            animators["Legs"].transform.Find("Legs").GetComponent<SpriteRenderer>(),
            animators["TopArm"].transform.Find("TopArm").GetComponent<SpriteRenderer>(),
            animators["BottomArm"].transform.Find("BottomArm").GetComponent<SpriteRenderer>()
        };
        player.otherHueSatBrightSpriteRenderers = go.GetComponentsInChildren<SpriteRenderer>();

        var topArm = animators["TopArm"];
        player.rotatingTopArm = topArm.transform;
        player.topArmItem = topArm.transform.Find("TopArmItem").gameObject;
        player.topArmGlove = topArm.transform.Find("ArmTopRight").gameObject;
        var effect = Child<EffectAnimatorJalvovik>(topArm.transform, "Effect");
        Renderer(topArm.transform, "Effect");
        Renderer(effect.transform, "Glow");
        effect.animationsArray = new EffectAnimatorJalvovik.AnimationsArray[0];
        effect.masterAnimatorJalvovik = topArm;
        effect.indexBlockTypeInMasterAnimatorJalvovik = Array.IndexOf(topArm.animationHotSpots, AnimationHotSpots.TopArmItem);
        effect.bullets = Child<Bullets>(topArm.transform, "Effect/Bullets");
        topArm.effectAnimator = effect;

        player.wrenchSpriteRenderer = Renderer(root, "UIWrapper/Wrench");
        player.rightDeathByColliderPointTransform = SceneKit.Path(root, "DeathPointRight").transform;
        player.rightDeathByColliderPointTransform.localPosition = new Vector3(0.08f, 0.12f, 0f);
        player.leftDeathByColliderPointTransform = SceneKit.Path(root, "DeathPointLeft").transform;
        player.leftDeathByColliderPointTransform.localPosition = new Vector3(-0.08f, 0.12f, 0f);
        player.playerDust = Dust(root, "Dust");
        player.playerWaterSplash = Dust(root, "WaterSplash");
        player.playerQuickSandSplash = Dust(root, "QuickSandSplash");
        player.swimAudioSource = go.AddComponent<AudioSource>();
        player.directionTransformForPlayerCopy = scale;
        player.spriteRenderersForPlayerCopy = scale.GetComponentsInChildren<SpriteRenderer>();
        player.playerTextureMaterial = new Material(Shader.Find("Sprites/Default"));
        player.hitEffectPrefab = HitEffect();
        player.throwBlockPrefab = Prefab<ThrowBlock>("ThrowBlock").gameObject;
        return go;
    }

    // The copy of the player the teleport camera draws: a sprite for each of the player's sprites.
    public static PlayerForTeleport PlayerForTeleport(Transform parent, Vector3 position)
    {
        var copy = Child<PlayerForTeleport>(parent, "PlayerForTeleport");
        copy.transform.position = position;
        copy.directionalWrapper = SceneKit.Path(copy.transform, "DirectionScale").transform;
        copy.topArmRotationTransform = SceneKit.Path(copy.directionalWrapper, "TopArm").transform;
        copy.eyeLashes = SceneKit.Path(copy.directionalWrapper, "Eyelashes");
        copy.eyeLids = SceneKit.Path(copy.directionalWrapper, "EyeLids");
        int count = Prefabs.Player().GetComponent<Player>().spriteRenderersForPlayerCopy.Length;
        copy.spriteRenderers = new SpriteRenderer[count];
        for (int i = 0; i < count; i++) copy.spriteRenderers[i] = Renderer(copy.directionalWrapper, "Sprite" + i);
        copy.gameObject.SetActive(false);
        return copy;
    }

    // A teleport: the mesh of particles the player fades in or out of, under its wrapper.
    public static GameObject TeleportWrapper(RenderTexture texture) => Once("TeleportWrapper", () =>
    {
        var go = EngineHost.CreatePrefab("TeleportWrapper");
        var teleport = Child<Teleport>(go.transform, "Teleport");
        teleport.gameObject.AddComponent<MeshFilter>();
        teleport.gameObject.AddComponent<MeshRenderer>();
        teleport.renderTexture = texture;
        return go;
    });

    static PlayerDustAnimation Dust(Transform root, string name)
    {
        Renderer(root, name);
        var dust = Child<PlayerDustAnimation>(root, name);
        dust.sprites = Arts(4);
        return dust;
    }

    static AnimatorJalvovik BodyPart(Transform scale, string part, (string name, AnimationHotSpots hotSpot)[] children, Player player)
    {
        var animator = Child<AnimatorJalvovik>(scale, part);
        var hotSpots = Array.ConvertAll(children, c => c.hotSpot);
        animator.myPlayerScript = player;
        animator.animationHotSpots = hotSpots;
        animator.blockTypes = new World.BlockType[hotSpots.Length];
        animator.childTransforms = new Transform[hotSpots.Length];
        animator.childTransformsOriginalPositions = new Vector2[hotSpots.Length];
        animator.childTransformsOriginalOrderInLayer = new int[hotSpots.Length];
        animator.enabledWhenFemale = new bool[hotSpots.Length];
        animator.wearableAnimators = new WearableAnimatorJalvovik[hotSpots.Length];
        for (int i = 0; i < hotSpots.Length; i++)
        {
            var child = Renderer(animator.transform, children[i].name);
            child.sortingOrder = i;
            animator.childTransforms[i] = child.transform;
            animator.childTransformsOriginalOrderInLayer[i] = i;
            animator.enabledWhenFemale[i] = true;
        }

        var animations = new List<AnimatorJalvovik.AnimationsArray>();
        for (var name = AnimationNames.Idle; name < AnimationNames.END_OF_THE_ENUM; name++)
        {
            int frames = name == AnimationNames.Dying || name == AnimationNames.Hit ? 8 : 4;
            var animation = new AnimatorJalvovik.AnimationsArray
            {
                helper = name.ToString(),
                animation = name,
                nextAnimation = AnimationNames.Null,
                instantiateEffect = new AnimatorJalvovik.InstantiateEffect[0],
                loop = Array.IndexOf(loopingAnimations, name) >= 0 || name >= AnimationNames.FaceContent,
                // A body expression plays to its end before the player stands idle again.
                playToEnd = Array.IndexOf(ConfigData.bodyExpressions, name) >= 0,
                frameRate = 10,
                framesArray = new AnimatorJalvovik.FramesArray[frames]
            };
            for (int f = 0; f < frames; f++)
            {
                animation.framesArray[f] = new AnimatorJalvovik.FramesArray { childOffsets = new Vector2[0], childOrderInLayer = new int[0] };
            }
            animations.Add(animation);
        }
        animator.animationsArray = animations.ToArray();
        return animator;
    }

    #endregion

    #region Blocks

    // The object the world controller lays out for a block, background or water tile, and the
    // pieces it hangs on it: shadows, effect and light (both animated).
    public static GameObject BlockSprite() => Once("BlockSprite", () => Prefab<SpriteRenderer>("BlockSprite").gameObject);

    public static GameObject Shadow() => Once("Shadow", () => Prefab<SpriteRenderer>("Shadow").gameObject);

    public static GameObject AnimatedSprite(string name) => Once(name, () =>
    {
        var go = Prefab<SpriteRenderer>(name).gameObject;
        go.AddComponent<SpriteAnimation>();
        return go;
    });

    // Water drawn as a quad with its sorting order.
    public static GameObject Quad(string name) => Once(name, () =>
    {
        var go = Prefab<MeshRenderer>(name).gameObject;
        go.AddComponent<SetSortingOrder>();
        return go;
    });

    // A dark tile that DarkController lays over a map point: black, its alpha set by the light.
    public static GameObject Dark() => Once("Dark", () =>
    {
        var dark = Prefab<SpriteRenderer>("Dark");
        dark.color = Color.black;
        return dark.gameObject;
    });

    public static GameObject EntrancePortalBackground() => Once("EntrancePortalBackground", () => Prefab<SpriteRenderer>("EntrancePortalBackground").gameObject);

    // A planted tree: top and bottom sprites (first, under Sprites), its four shadow pieces and the
    // block icon on its sign.
    public static GameObject Tree() => Once("Tree", () =>
    {
        var tree = Bare<SeededTreeMono>("Tree");
        var root = tree.transform;
        tree.spriteRendererTop = Renderer(root, "Sprites/" + ConfigData.treeChildSpriteTopName);
        tree.spriteRendererBot = Renderer(root, "Sprites/" + ConfigData.treeChildSpriteBotName);
        tree.spriteShadowCenter = Renderer(root, ConfigData.treeChildShadowName + "/" + ConfigData.blockChildShadowCenterName);
        tree.spriteShadowRight = Renderer(root, ConfigData.treeChildShadowName + "/" + ConfigData.blockChildShadowRightName);
        tree.spriteShadowBottom = Renderer(root, ConfigData.treeChildShadowName + "/" + ConfigData.blockChildShadowBottomName);
        tree.spriteShadowCorner = Renderer(root, ConfigData.treeChildShadowName + "/" + ConfigData.blockChildShadowCornerName);
        tree.blockImageBackgroundSpriteRenderer = Renderer(root, "BlockImageBackground");
        tree.blockImageSpriteRenderer = Renderer(root, "BlockImageBackground/BlockImage");
        var coloring = tree.gameObject.AddComponent<TreeColoring>();
        coloring.sprite = tree.spriteRendererTop;
        return tree.gameObject;
    });

    // The leaves that fly when a tree grows a step: frames for each of the four steps after the first.
    public static GameObject TreeLeafs() => Once("TreeLeafs", () =>
    {
        var go = Prefab<SpriteRenderer>(ConfigData.treeLeafsEffectName).gameObject;
        var leafs = go.AddComponent<TreeLeafsAnimation>();
        leafs.treeSprites = new TreeLeafsAnimation.TreeSpriteArray[4];
        for (int i = 0; i < leafs.treeSprites.Length; i++)
        {
            leafs.treeSprites[i] = new TreeLeafsAnimation.TreeSpriteArray { sprites = Arts(4) };
        }
        leafs.animationSpeed = 10f;
        return go;
    });

    // A notice over a map point ("Inventory full", a crossbred seed's name, ...) that floats up and fades.
    public static GameObject Notification() => Once("Notification", () =>
    {
        var go = Prefab<TextMeshPro>("Notification").gameObject;
        go.AddComponent<DestroyTextAnimation>().doNotDestroyAtEnd = true;
        return go;
    });

    // The stars over a player who goes up a level, which go after they have played, and the
    // "LEVEL UP" text on their child, which floats up and fades.
    public static GameObject LevelUpStars() => Once("LevelUpStars", () =>
    {
        var go = EngineHost.CreatePrefab("LevelUpStars");
        go.AddComponent<DestroyParticleAfterPlay>().myParticleSystem = go.AddComponent<ParticleSystem>();
        Child<TextMeshPro>(go.transform, "Text").gameObject.AddComponent<DestroyTextAnimation>().startAtStart = true;
        return go;
    });

    public static GameObject NotificationUI() => Once("NotificationUI", () =>
    {
        var go = Prefab<TextMeshProUGUI>("NotificationUI").gameObject;
        go.AddComponent<DestroyTextAnimation>();
        return go;
    });

    // A collectable lying in the world: the trigger the player touches, and the picture (sprite
    // and stack number) that flies off when it is picked up.
    public static GameObject Collectable(string name) => Once(name, () =>
    {
        var collectable = Bare<Collectable>(name);
        var go = collectable.gameObject;
        go.layer = LayerMask.NameToLayer("Collectables");
        var trigger = go.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        trigger.size = new Vector2(0.2f, 0.2f);
        collectable.colliderTransform = go.transform;
        collectable.collectableGameObject = SceneKit.Path(go.transform, "Picture");
        collectable.spriteRenderer = Renderer(go.transform, "Picture/Sprite");
        collectable.stackNumberSpriteRenderer = Renderer(go.transform, "Picture/StackNumber");
        return go;
    });

    // A world random event's spirit: the parent flies, the spirit's frames in its child.
    public static GameObject Spirit() => Once("Spirit", () =>
    {
        var go = EngineHost.CreatePrefab("Spirit");
        var spirit = SceneKit.Path(go.transform, "Spirit").AddComponent<Spirit>();
        spirit.gameObject.AddComponent<SpriteRenderer>();
        spirit.sprites = Arts(4);
        spirit.hitEffectPrefab = HitEffect();
        return go;
    });

    // Block debris: a few small sprites with bodies that fly off.
    public static GameObject Particles(string name) => Once(name, () =>
    {
        var particles = Prefab<JalvovikParticleSystem2D>(name);
        const int count = 6;
        particles.spriteGameObjects = new GameObject[count];
        particles.spriteTransforms = new Transform[count];
        particles.sprites = new SpriteRenderer[count];
        particles.rigidbody2Ds = new Rigidbody2D[count];
        particles.colliders = new Collider2D[count];
        for (int i = 0; i < count; i++)
        {
            var sprite = Renderer(particles.transform, "Particle" + i);
            sprite.sprite = Art(4, 4);
            particles.sprites[i] = sprite;
            particles.spriteGameObjects[i] = sprite.gameObject;
            particles.spriteTransforms[i] = sprite.transform;
            particles.rigidbody2Ds[i] = sprite.gameObject.AddComponent<Rigidbody2D>();
            particles.colliders[i] = sprite.gameObject.AddComponent<BoxCollider2D>();
        }
        particles.doNotDestroy = true;
        return particles.gameObject;
    });

    // The cracks over a damaged block (a quad drawn with the block's texture) and its shadows.
    public static GameObject Damage() => Once("Damage", () =>
    {
        var damage = Bare<BlockDamage>(ConfigData.blockDamageName);
        damage.gameObject.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[4], uv = new Vector2[4], uv2 = new Vector2[4] };
        damage.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        damage.shadowCenterGameObject = Renderer(damage.transform, ConfigData.blockChildShadowCenterName).gameObject;
        damage.shadowRightGameObject = Renderer(damage.transform, ConfigData.blockChildShadowRightName).gameObject;
        damage.shadowBottomGameObject = Renderer(damage.transform, ConfigData.blockChildShadowBottomName).gameObject;
        damage.shadowCornerGameObject = Renderer(damage.transform, ConfigData.blockChildShadowCornerName).gameObject;
        return damage.gameObject;
    });

    // A copy of a block's pieces that shakes in its place when it is touched.
    public static GameObject Shake() => Once("Shake", () =>
    {
        var go = EngineHost.CreatePrefab(ConfigData.blockShakeWithoutDamageName);
        foreach (var name in new[] { ConfigData.blockChildSpriteName, ConfigData.blockChildEffectName, ConfigData.blockChildLightName,
            ConfigData.blockChildShadowCenterName, ConfigData.blockChildShadowRightName, ConfigData.blockChildShadowBottomName,
            ConfigData.blockChildShadowCornerName, ConfigData.blockEntrancePortalBackgroundSpriteName })
        {
            Renderer(go.transform, name).gameObject.SetActive(false);
        }
        return go;
    });

    public static GameObject HitEffect() => Once("HitEffect", () =>
    {
        var effect = Prefab<SpriteRenderer>("HitEffect").gameObject;
        effect.AddComponent<HitEffectAnimation>().sprites = Arts(4);
        return effect;
    });

    // A block on its way to the server: its collider and its sprite and effect under Wrapper.
    public static GameObject WaitingBlock() => Once("WaitingBlock", () =>
    {
        var go = EngineHost.CreatePrefab("WaitingBlock");
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<EdgeCollider2D>();
        Renderer(go.transform, ConfigData.playerWrapper + "/" + ConfigData.blockChildSpriteName);
        Renderer(go.transform, ConfigData.playerWrapper + "/" + ConfigData.blockChildEffectName);
        return go;
    });

    public static GameObject WaitingTree() => Once("WaitingTree", () =>
    {
        var go = EngineHost.CreatePrefab("WaitingTree");
        var top = Renderer(go.transform, ConfigData.treeChildSpriteTopName);
        Renderer(go.transform, ConfigData.treeChildSpriteBotName);
        go.AddComponent<TreeColoring>().sprite = top;
        return go;
    });

    // The free space markers and the wrench over a block the player may edit.
    public static GameObject Wrench() => Once("Wrench", () =>
    {
        var go = Prefab<SpriteRenderer>("Wrench").gameObject;
        Renderer(go.transform, "Sprite_Wrench");
        return go;
    });

    #endregion
}
