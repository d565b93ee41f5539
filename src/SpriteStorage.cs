/*
 * Inspector-filled sprite tables for block types. Each entry bundles a type's sprites, state
 * variants, effect and light data, shadow pieces, materials, animal animations and per-direction
 * variants. Here only GetBlockAnimalAnimations reads them, with a linear search over blockSprites.
 * isStarted and MyStart form a guard so that setup runs once, whether the first lookup or Start
 * comes first.
 */
using UnityEngine;
using System;

public class SpriteStorage : MonoBehaviour
{
    bool isStarted = false;
    /// <summary>
    /// All serialized data for one block type. Sprite arrays sit alongside their offsets, and
    /// shadows holds ShadowsArray entries.
    /// </summary>
    [Serializable]
    public class BlockSpriteArray
    {
        public string helper;
        public World.BlockType blockType;
        public Sprite uiSprite;
        public Sprite[] sprites;
        public Sprite[] anotherStateSprites;
        public Sprite[] alternativeSprites;
        public Sprite[] effectSprites;
        public bool useGenericShadow = true;
        public bool shouldRotateEffectByDirection = false;
        public Vector2 blockSpriteOffset;
        public Vector2 effectOffset;
        public Sprite lightSprite;
        public Vector2 lightOffset;
        public float lightScaleFactor;
        public ShadowsArray[] shadows;
        public Material sharedMaterial;
        public Material alternativeSharedMaterial;
        public AnimalAnimations animalAnimations;
        public DirectionSprites directionSprites;
    }

    public BlockSpriteArray[] blockSprites;

    /// <summary>
    /// Four shadow pieces, each with its own offset, plus the same four for the anotherState
    /// sprites.
    /// </summary>
    [Serializable]
    public class ShadowsArray
    {
        public Sprite centerSprite;
        public Vector2 centerOffset;
        public Sprite rightSprite;
        public Vector2 rightOffset;
        public Sprite bottomSprite;
        public Vector2 bottomOffset;
        public Sprite cornerSprite;
        public Vector2 cornerOffset;

        public Sprite centerAnotherStateSprite;
        public Vector2 centerAnotherStateOffset;
        public Sprite rightAnotherStateSprite;
        public Vector2 rightAnotherStateOffset;
        public Sprite bottomAnotherStateSprite;
        public Vector2 bottomAnotherStateOffset;
        public Sprite cornerAnotherStateSprite;
        public Vector2 cornerAnotherStateOffset;
    }

    /// <summary>
    /// animalSprites pairs each sprite with its own four shadow pieces; the idle, full and other
    /// animations are described by AnimalAnimationsArray entries.
    /// </summary>
    [Serializable]
    public class AnimalAnimations
    {
        public AnimalSpritesArray[] animalSprites;
        public AnimalAnimationsArray animalAnimationIdle;
        public AnimalAnimationsArray[] animalAnimationsArray;
        public AnimalAnimationsArray animalAnimationFull;
    }
    /// <summary>
    /// Each entry names an animation type and stores its sprite index list, loop count, cooldown
    /// values and speed.
    /// </summary>
    [Serializable]
    public class AnimalAnimationsArray
    {
        public string helper;
        public AnimationHelper.AnimalAnimationType animalAnimation;
        public int[] spritesIndex;
        public int loopCount;
        public float cooldownToChange; //the cooldown when its idle
        public float cooldownMinMax; // a small range added so it is randomly idling
        public float animationSpeed;
    }
    [Serializable]
    public class AnimalSpritesArray
    {
        public string helper;
        public Sprite sprite;
        public Sprite centerShadowSprite;
        public Vector2 centerShadowOffset;
        public Sprite rightShadowSprite;
        public Vector2 rightShadowOffset;
        public Sprite bottomShadowSprite;
        public Vector2 bottomShadowOffset;
        public Sprite cornerShadowSprite;
        public Vector2 cornerShadowOffset;
    }
    [Serializable]
    public class DirectionSprites
    {
        public DirectionSpritesArray[] directionSpritesArray;
    }
    /// <summary>
    /// Per-direction set of sprites, offsets and shadows, keyed by BlockDirection.
    /// </summary>
    [Serializable]
    public class DirectionSpritesArray
    {
        public string helper;
        public BlockDirection direction;
        public Sprite uiSprite;
        public Sprite[] sprites;
        public Sprite[] anotherStateSprites;
        public Vector2 spritesOffset;
        public Vector2 effectOffset;
        public Vector2 lightOffset;
        public ShadowsArray[] shadows;
    }

    /// <summary>
    /// Returns the animalAnimations of the first entry whose blockType matches, or null when none
    /// matches. It runs the setup guard first because it can be called before Start.
    /// </summary>
    public AnimalAnimations GetBlockAnimalAnimations(World.BlockType blockType)
    {
        if (!isStarted) { MyStart(); }
        for (int i = 0; i < blockSprites.Length; i++)
        {
            if (blockSprites[i].blockType == blockType) { return blockSprites[i].animalAnimations; }
        }
        return null;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (!isStarted) { MyStart(); }
    }

    /// <summary>
    /// Only marks setup as done; the flag stops Start and later lookups from repeating it.
    /// </summary>
    void MyStart()
    {
        isStarted = true;
    }
}
