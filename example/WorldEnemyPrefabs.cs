// The world scene's AI enemies as the project's assets hold them: the AIEnemyStorage table (each
// enemy's sprites and animations, which GenericStorage reads) and each enemy's prefab in the
// resources folder "Prefabs/AIEnemies/<AIEnemyType>": the enemy's MonoBehaviour with its animator,
// its collider, and DirectionWrapper with the Body sprite (and its EyeLids) the animator draws and
// the BodySprite the take-hit colour flashes.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class WorldEnemyPrefabs
{
    // Each enemy type's MonoBehaviour.
    static readonly Dictionary<AIEnemyType, Type> behaviours = new Dictionary<AIEnemyType, Type>
    {
        { AIEnemyType.TestBlob, typeof(TestBlobMonoBehaviour) },
        { AIEnemyType.FlameBallGround, typeof(FlameBallGroundMonoBehaviour) },
        { AIEnemyType.FlameBallAir, typeof(FlameBallAirMonoBehaviour) },
        { AIEnemyType.FlameBallCharging, typeof(FlameBallChargingMonoBehaviour) },
        { AIEnemyType.ArmoredWalkerCharge, typeof(ArmoredWalkerChargeMonoBehaviour) },
        { AIEnemyType.RobeCaster, typeof(RobeCasterMonoBehaviour) },
        { AIEnemyType.TentacleShooter, typeof(TentacleShooterMonoBehaviour) },
        { AIEnemyType.RobeCasterSpell, typeof(RobeCasterSpellMonoBehaviour) },
        { AIEnemyType.TentacleShooterBullet, typeof(TentacleShooterBulletMonoBehaviour) },
        { AIEnemyType.StaffCaster, typeof(StaffCasterMonoBehaviour) },
        { AIEnemyType.StaffCasterSpell, typeof(StaffCasterSpellMonoBehaviour) },
        { AIEnemyType.Wraith, typeof(WraithMonoBehaviour) },
    };

    // Animations that run until another is played; the others play once.
    static readonly AIEnemyAnimationAnimationNames[] loopingAnimations =
    {
        AIEnemyAnimationAnimationNames.Idle, AIEnemyAnimationAnimationNames.Walk, AIEnemyAnimationAnimationNames.Fly, AIEnemyAnimationAnimationNames.Charge
    };

    const int framesPerAnimation = 4;

    [WorldScenePart]
    static void ScenePart()
    {
        GameObject.Find("AIEnemyStorage").GetComponent<AIEnemyStorage>().aiEnemies = Storage();
        foreach (var type in behaviours.Keys)
        {
            EngineHost.RegisterResource("Prefabs/AIEnemies/" + type, Enemy(type));
        }
    }

    // One entry a type: four frames of art, and every animation showing them in turn.
    public static AIEnemyStorage.AIEnemyArray[] Storage()
    {
        var entries = new List<AIEnemyStorage.AIEnemyArray>();
        foreach (var type in behaviours.Keys)
        {
            var animations = new List<AIEnemyStorage.AnimationsArray>();
            for (var name = AIEnemyAnimationAnimationNames.Idle; name < AIEnemyAnimationAnimationNames.END_OF_THE_ENUM; name++)
            {
                animations.Add(new AIEnemyStorage.AnimationsArray
                {
                    helper = name.ToString(),
                    animation = name,
                    nextAnimation = AIEnemyAnimationAnimationNames.None,
                    loop = Array.IndexOf(loopingAnimations, name) >= 0,
                    frameRate = 10,
                    spriteIndex = new[] { 0, 1, 2, 3 },
                    frameCount = new int[framesPerAnimation],
                    soundType = new AudioManager.SoundType[0]
                });
            }
            entries.Add(new AIEnemyStorage.AIEnemyArray
            {
                helper = type.ToString(),
                aiEnemyType = type,
                uiSprite = WorldPrefabs.Art(),
                sprites = WorldPrefabs.Arts(framesPerAnimation),
                pivots = new Vector2[framesPerAnimation],
                eyeLidsSprite = WorldPrefabs.Art(),
                eyeLidsPivots = new Vector2[framesPerAnimation],
                animations = animations.ToArray()
            });
        }
        return entries.ToArray();
    }

    // The enemy's prefab: about a block in size, its collider a trigger the player passes through.
    public static GameObject Enemy(AIEnemyType type)
    {
        var go = EngineHost.CreatePrefab(type.ToString());
        go.tag = "AIEnemy";
        var collider = go.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(0.28f, 0.28f);
        collider.isTrigger = true;
        var body = SceneKit.Path<SpriteRenderer>(go.transform, "DirectionWrapper/Body");
        SceneKit.Path<SpriteRenderer>(body.transform, "EyeLids").sortingOrder = 1;
        SceneKit.Path<SpriteRenderer>(go.transform, "DirectionWrapper/BodySprite");
        var enemy = (AIEnemyMonoBehaviourBase)go.AddComponent(behaviours[type]);
        enemy.lookDirectionType = AIEnemyMonoBehaviourBase.AIEnemyLookDirectionType.MoveFlipHorizontal;
        go.AddComponent<AIEnemyAnimator>().aiEnemyType = type;
        return go;
    }
}
