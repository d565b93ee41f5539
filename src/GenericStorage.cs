/*
 * Serves sprites, offsets, pivots, materials and animation data to the rest of the game, keyed by
 * block type, gem type, tree index, AI enemy type, familiar type or inventory item type. The first
 * getter call, or Unity's Start, runs MyStart, which flattens the lists in
 * ControllerHelper.blockSpriteStorages and ControllerHelper.animationStorages into arrays indexed
 * by the int value of World.BlockType. Block getters branch on direction and the another-state
 * flag, and the per-direction lookups fall back to the plain block data when no entry matches. AI
 * enemy and familiar tables are built separately on first use from whatever AIEnemyStorage or
 * FamiliarStorage FindObjectOfType returns. Tree, seed and inventory lookups read the inspector
 * arrays, using indices from ConfigData or fixed slot numbers. Most misses return null,
 * Vector2.zero or another default instead of throwing.
 */
using UnityEngine;

public class GenericStorage : MonoBehaviour
{
    /// <summary>
    /// MyStart sets this at its end. Every getter that reads the block or animation tables checks
    /// it first, so those getters work even when another script calls them before Unity runs Start.
    /// The tree offset, tree shadow, stack number, image background and AI enemy or familiar
    /// getters skip the check because they read only inspector fields or their own tables.
    /// </summary>
    bool isStarted;

    /// <summary>
    /// These four offsets go with the four generic shadow sprites. The shadow offset getters return
    /// them when a block type is flagged for the generic shadow. They are also the fallback when no
    /// per-frame shadow entry exists, so an offset query for an unlisted block still returns a
    /// usable vector and never Vector2.zero.
    /// </summary>
    public Vector2 blockShadowCenterGenericOffset = new Vector2(0.08f, 0f);
    public Vector2 blockShadowRightGenericOffset = new Vector2(0.32f, 0f);
    public Vector2 blockShadowBottomGenericOffset = new Vector2(0.08f, -0.08f);
    public Vector2 blockShadowCornerGenericOffset = new Vector2(0.32f, -0.08f);

    /// <summary>
    /// spriteGems is indexed directly by the int value of World.GemType. spriteSeeds is indexed by
    /// ConfigData.GetBlockSeedSpriteIndex, so its order must match what ConfigData returns and not
    /// the block type values.
    /// </summary>
    public Sprite[] spriteGems;
    public Sprite[] spriteSeeds;

    /// <summary>
    /// treeTops and treeBottoms are flat arrays in which each tree sprite index owns five
    /// consecutive entries, one per step. The getters read entry index * 5 + step, so tree index 2
    /// at step 3 reads entry 13.
    /// </summary>
    public Sprite[] treeTops;
    public Sprite[] treeBottoms;
    /// <summary>
    /// The two offset arrays follow the same five-entries-per-tree layout as the sprite arrays. The
    /// sprite and offset for one tree and step share a position, so all four arrays must keep the
    /// same order.
    /// </summary>
    public Vector2[] treeTopOffsets;
    public Vector2[] treeBottomOffsets;

    /// <summary>
    /// GetTreeBlockImagePosition reads this array by plain index, without the five-per-tree layout
    /// the other tree arrays use.
    /// </summary>
    public Vector2[] treeBlockImagePositions;

    /// <summary>
    /// Each element holds the four shadow pieces and their offsets for one tree entry. treeShadows
    /// uses the same index * 5 + step layout as treeTops.
    /// </summary>
    [System.Serializable]
    public class TreeShadowsArray // just to display array in editor
    {
        public Sprite centerSprite;
        public Sprite rightSprite;
        public Sprite bottomSprite;
        public Sprite cornerSprite;
        
        public Vector2 centerOffset;
        public Vector2 rightOffset;
        public Vector2 bottomOffset;
        public Vector2 cornerOffset;
    }

    /// <summary>
    /// The eight tree shadow getters each read one field of the element at index * 5 + step. A
    /// position outside the array gives null or Vector2.zero.
    /// </summary>
    public TreeShadowsArray[] treeShadows;

    /// <summary>
    /// When blockUseGenericShadow is set for a type, every shadow sprite getter for that type
    /// returns one of these four sprites in place of the type's own shadow frames. The array forms
    /// wrap the sprite in a one-element array.
    /// </summary>
    public Sprite blockShadowCenterGeneric;
    public Sprite blockShadowRightGeneric;
    public Sprite blockShadowBottomGeneric;
    public Sprite blockShadowCornerGeneric;

    /// <summary>
    /// GetBlockImageBackground reads fixed slots 0 to 6, so the inspector array needs at least
    /// seven entries for every case of its switch to work.
    /// </summary>
    public Sprite[] blockImageBackgrounds;  // index order are the same as in InventoryItemType

    /// <summary>
    /// A number's slot is the number itself: GetStackNumberSprite(3) reads slot 3, and
    /// GetStackNumberBySprite returns the slot where it finds a sprite.
    /// </summary>
    public Sprite[] stackNumberSprites;

    // helpers optimization
    Sprite[] blockUISprites;
    /// <summary>
    /// MyStart fills these tables, and each is indexed by (int)World.BlockType. A slot holds the
    /// value from the last storage entry that lists that type. Slots of types that no storage lists
    /// keep the array default: null, false or zero.
    /// </summary>
    Sprite[][] blockSprites;
    Sprite[][] blockAnotherStateSprites;

    /// <summary>
    /// Effect sprites are per-frame arrays like blockSprites but have no per-direction variant.
    /// Only their offset goes through the direction entries.
    /// </summary>
    Sprite[][] blockEffectSprites;
    bool[] blockShouldRotateEffectByDirection;
    Sprite[] blockLightSprite;
    Vector2[] blockSpriteOffsets;
    Vector2[] blockEffectOffsets;
    Vector2[] blockLightOffsets;
    /// <summary>
    /// A type that no storage lists keeps 0 here from the array default. GetBlockLightScaleFactor
    /// returns 1 only when its index check fails, not for an unlisted type.
    /// </summary>
    float[] blockLightScaleFactors;

    Sprite[][] blockAlternativeSprites;

    /// <summary>
    /// When a type's flag is true, the non-direction shadow getters return the generic sprites and
    /// offsets and never read blockShadows for that type.
    /// </summary>
    bool[] blockUseGenericShadow;
    /// <summary>
    /// Each slot holds the type's per-frame shadow entries. Every ShadowsArray carries both the
    /// plain and the another-state sprite and offset for all four pieces, so both kinds of shadow
    /// getter use the same frame count.
    /// </summary>
    SpriteStorage.ShadowsArray[][] blockShadows;

    Material[] blockSharedMaterials;
    Material[] blockAlternativeSharedMaterials;

    /// <summary>
    /// Each slot holds the type's direction entries. The direction getters scan
    /// directionSpritesArray from the start and use the first entry whose direction matches, so a
    /// repeated direction is only reached in the cases where an earlier match fails a length check.
    /// </summary>
    SpriteStorage.DirectionSprites[] blockDirectionSprites;

    /// <summary>
    /// animationSprites and animationPivots are parallel per wearable type: the same slot number
    /// selects a frame's sprite and its pivot. animationUISprites holds the optional icon.
    /// </summary>
    Sprite[] animationUISprites;
    Sprite[][] animationSprites;
    /// <summary>
    /// Both default index tables are keyed by the int value of AnimationHotSpots, not by the order
    /// the hot spots are listed in. animationHotSpots keeps that listing order.
    /// </summary>
    Vector2[][] animationPivots;
    AnimationHotSpots[][] animationHotSpots;
    int[][] animationDefaultSpriteIndex;
    int[][] animationDefaultAlternativeSpriteIndex;
    /// <summary>
    /// The layout is [block type][hot spot][animation][frame], and each entry is a slot in
    /// animationSprites. A null at any level means that combination has no frame data. An entry of
    /// -1 marks a frame that shows no sprite.
    /// </summary>
    int[][][][] animationSpritesIndex;

    // AI enemy and familiar animation tables: the entries of AIEnemyStorage and FamiliarStorage indexed by type, and their animations indexed by type and animation name
    AIEnemyStorage.AIEnemyArray[] aiEnemyArrays;
    /// <summary>
    /// Both tables stay null until InitAIEnemyTables finds an AIEnemyStorage with a list.
    /// GetAIEnemyArray treats null as "not built yet", so while no store exists each call searches
    /// the scene again.
    /// </summary>
    AIEnemyStorage.AnimationsArray[][] aiEnemyAnimations;
    FamiliarStorage.FamiliarArray[] familiarArrays;
    /// <summary>
    /// The familiar tables follow the same rules as the AI enemy tables and are built by
    /// InitFamiliarTables on first use.
    /// </summary>
    FamiliarStorage.AnimationsArray[][] familiarAnimations;


    /// <summary>
    /// Resolves the sprite a wearable shows at one hot spot for one animation frame. The frame's
    /// entry in animationSpritesIndex picks a slot of animationSprites. If any level of that table
    /// is missing, or the frame is past its end, the hot spot's default index or default
    /// alternative index is used instead. The result is null for BlockType.None, for a frame entry
    /// of -1, and when the default index is out of range.
    /// </summary>
    public Sprite GetAnimationSprite(World.BlockType blockType, AnimationHotSpots hotSpot, AnimationNames animationName, int frameIndex, bool useAlternative = false)
    {
        if (!isStarted)
        {
            MyStart();
        }

        if (blockType == World.BlockType.None)
        {
            return null;
        }

        // The casts are stored in shared scratch fields, not locals. Any other getter that runs in
        // between overwrites them, so they hold only the current call's values.
        blockTypeIndexHelper = (int)blockType;
        hotSpotIndexHelper = (int)hotSpot;

        // FallParachute has no frame table of its own here. It reads Fall's table, so the two
        // animations show the same frames at every hot spot.
        if (animationName == AnimationNames.FallParachute)
        {
            animationName = AnimationNames.Fall;
        }

        animationIndexHelper = (int)animationName;

        // Each null check guards one level of the jagged table in order: type, hot spot,
        // animation, frame. A wearable that lacks any level drops to the default branch instead of
        // throwing. Entries below -1 or past the end of animationSprites also go to the default
        // branch. Example: if animationSpritesIndex[t][h][a] is {4, 5, -1}, frame 1 gives
        // animationSprites[t][5], frame 2 gives null, and frame 3 uses the default index.
        if (frameIndex >= 0 && animationSpritesIndex[blockTypeIndexHelper] != null && animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper] != null && animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper] != null && animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper].Length > frameIndex && animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper][frameIndex] >= -1 && animationSprites[blockTypeIndexHelper].Length > animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper][frameIndex])
        {
            // -1 is an explicit "nothing drawn" marker. It returns null at once and never falls
            // back to the default sprite.
            if (animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper][frameIndex] == -1)
            {
                return null;
            }
            else
            {
                return animationSprites[blockTypeIndexHelper][animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper][frameIndex]];
            }
        }
        else
        {
            // useAlternative only matters on this fallback path. A frame found in the table
            // returns the same sprite whatever the flag.
            if (useAlternative)
            {
                // For a wearable that has hot spots, a hot spot it does not list keeps 0 in the
                // int array MyStart allocates. That hot spot then gets animationSprites[t][0] here
                // rather than null.
                if (animationDefaultAlternativeSpriteIndex[blockTypeIndexHelper] != null && animationDefaultAlternativeSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper] >= 0 && animationDefaultAlternativeSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper] < animationSprites[blockTypeIndexHelper].Length)
                {
                    return animationSprites[blockTypeIndexHelper][animationDefaultAlternativeSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper]];
                }
            }
            else
            {
                // The default index is checked against the sprite array length, so a default index
                // that points past the wearable's sprites makes the method return null instead of
                // throwing.
                if (animationDefaultSpriteIndex[blockTypeIndexHelper] != null && animationDefaultSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper] >= 0 && animationDefaultSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper] < animationSprites[blockTypeIndexHelper].Length)
                {
                    return animationSprites[blockTypeIndexHelper][animationDefaultSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper]];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Mirrors GetAnimationSprite over animationPivots, so for the same arguments the pivot comes
    /// from the same slot as the sprite. One difference: a -1 entry fails the &gt;= 0 test here and
    /// takes the default branch, so a frame that shows no sprite still gets the hot spot's default
    /// pivot.
    /// </summary>
    public Vector2 GetAnimationSpritePivot(World.BlockType blockType, AnimationHotSpots hotSpot, AnimationNames animationName, int frameIndex, bool useAlternative = false)
    {
        if (!isStarted)
        {
            MyStart();
        }

        if (blockType == World.BlockType.None)
        {
            return Vector2.zero;
        }

        blockTypeIndexHelper = (int)blockType;
        hotSpotIndexHelper = (int)hotSpot;

        // Like the sprite getter, FallParachute reads Fall's table, so its pivots stay paired with
        // the frames the sprite getter returns.
        if (animationName == AnimationNames.FallParachute)
        {
            animationName = AnimationNames.Fall;
        }

        animationIndexHelper = (int)animationName;

        if (frameIndex >= 0 && animationSpritesIndex[blockTypeIndexHelper] != null && animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper] != null && animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper] != null && animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper].Length > frameIndex && animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper][frameIndex] >= 0 && animationPivots[blockTypeIndexHelper].Length > animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper][frameIndex])
        {
            return animationPivots[blockTypeIndexHelper][animationSpritesIndex[blockTypeIndexHelper][hotSpotIndexHelper][animationIndexHelper][frameIndex]];
        }
        else
        {
            if (useAlternative)
            {
                if (animationDefaultAlternativeSpriteIndex[blockTypeIndexHelper] != null && animationDefaultAlternativeSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper] >= 0 && animationDefaultAlternativeSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper] < animationPivots[blockTypeIndexHelper].Length)
                {
                    return animationPivots[blockTypeIndexHelper][animationDefaultAlternativeSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper]];
                }
            }
            else
            {
                if (animationDefaultSpriteIndex[blockTypeIndexHelper] != null && animationDefaultSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper] >= 0 && animationDefaultSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper] < animationPivots[blockTypeIndexHelper].Length)
                {
                    return animationPivots[blockTypeIndexHelper][animationDefaultSpriteIndex[blockTypeIndexHelper][hotSpotIndexHelper]];
                }
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Returns the hot spots in the order the wearable's storage lists them. A type without hot
    /// spots gets a new empty array on each call, so callers can loop without a null check. A
    /// non-empty result is the stored array itself and is shared with every other caller.
    /// </summary>
    public AnimationHotSpots[] GetAnimationHotSpots(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        blockTypeIndexHelper = (int)blockType;
        if (animationHotSpots[blockTypeIndexHelper] != null)
        {
            return animationHotSpots[blockTypeIndexHelper];
        }

        return new AnimationHotSpots[0];
    }

    /// <summary>
    /// A wearable without a UI sprite falls back to the first frame of its animation sprites, and
    /// to null when it has no sprites. A missing icon therefore still shows the wearable's first
    /// frame.
    /// </summary>
    public Sprite GetAnimationUISprite(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        blockTypeIndexHelper = (int)blockType;
        if (animationUISprites[blockTypeIndexHelper] == null)
        {
            if (animationSprites[blockTypeIndexHelper] != null && animationSprites[blockTypeIndexHelper].Length > 0)
            {
                return animationSprites[blockTypeIndexHelper][0];
            }
            else
            {
                return null;
            }
        }
        return animationUISprites[blockTypeIndexHelper];
    }


    // AI enemy animation getters

    // The AI enemy store lives on its own object (kept between scenes); its tables are made on first use
    void InitAIEnemyTables()
    {
        // Builds two lookups from the store's list: entries by enemy type, and, for each type, an
        // array of its animations indexed by animation name. An enemy listed twice keeps the later
        // entry. A name listed twice within one enemy keeps the later animation. Types absent from
        // the list keep null slots, which the getters treat as "no such enemy".
        AIEnemyStorage aiEnemyStorage = FindObjectOfType<AIEnemyStorage>();
        if (aiEnemyStorage != null && aiEnemyStorage.aiEnemies != null)
        {
            // Sized by END_OF_ENUM so that every enemy type value below it has a slot. Both tables
            // are assigned only when the store and its list exist; otherwise they stay null and
            // the next lookup tries again.
            aiEnemyArrays = new AIEnemyStorage.AIEnemyArray[(int)AIEnemyType.END_OF_ENUM];
            aiEnemyAnimations = new AIEnemyStorage.AnimationsArray[(int)AIEnemyType.END_OF_ENUM][];
            for (int i = 0; i < aiEnemyStorage.aiEnemies.Length; i++)
            {
                int aiEnemyIndex = (int)aiEnemyStorage.aiEnemies[i].aiEnemyType;
                aiEnemyArrays[aiEnemyIndex] = aiEnemyStorage.aiEnemies[i];
                // Every listed enemy gets a full-size animation array even if it lists no
                // animations. Its unlisted names stay null, and DoesAIEnemyHaveAnimation reports
                // those as missing.
                aiEnemyAnimations[aiEnemyIndex] = new AIEnemyStorage.AnimationsArray[(int)AIEnemyAnimationAnimationNames.END_OF_THE_ENUM];
                for (int j = 0; j < aiEnemyStorage.aiEnemies[i].animations.Length; j++)
                {
                    aiEnemyAnimations[aiEnemyIndex][(int)aiEnemyStorage.aiEnemies[i].animations[j].animation] = aiEnemyStorage.aiEnemies[i].animations[j];
                }
            }
        }
    }

    /// <summary>
    /// Runs InitAIEnemyTables if the tables are still null. It then range-checks the type against
    /// the table, so a negative or too-large value gives null instead of throwing, as does a type
    /// the store does not list.
    /// </summary>
    AIEnemyStorage.AIEnemyArray GetAIEnemyArray(AIEnemyType aiEnemyType)
    {
        if (aiEnemyArrays == null)
        {
            InitAIEnemyTables();
        }

        if (aiEnemyArrays != null && (int)aiEnemyType >= 0 && (int)aiEnemyType < aiEnemyArrays.Length)
        {
            return aiEnemyArrays[(int)aiEnemyType];
        }

        return null;
    }

    /// <summary>
    /// Calls GetAIEnemyArray first so the tables are built and the type is range-checked before
    /// aiEnemyAnimations is read. A null result means either the enemy or the named animation is
    /// not listed.
    /// </summary>
    AIEnemyStorage.AnimationsArray GetAIEnemyAnimationArray(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
    {
        if (GetAIEnemyArray(aiEnemyType) != null && aiEnemyAnimations[(int)aiEnemyType] != null)
        {
            return aiEnemyAnimations[(int)aiEnemyType][(int)animationName];
        }

        return null;
    }

    // Sprite index of the frame; when the animation has no such frame, the given default index
    int GetAIEnemySpriteIndex(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName, int frameIndex, int defaultIndex)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        // Example: with spriteIndex {3, 4}, frame 1 returns 4, while frame 2 or frame -1 returns
        // defaultIndex. The caller picks which default to pass, either the body's or the eye
        // lids'.
        if (animationArray != null && frameIndex >= 0 && frameIndex < animationArray.spriteIndex.Length)
        {
            return animationArray.spriteIndex[frameIndex];
        }

        return defaultIndex;
    }

    /// <summary>
    /// Lists the animation names in the store's listing order, including any duplicate names, built
    /// into a new array on each call. An unknown enemy gives an empty array, so callers never get
    /// null.
    /// </summary>
    public AIEnemyAnimationAnimationNames[] GetAIEnemyAnimations(AIEnemyType aiEnemyType)
    {
        AIEnemyStorage.AIEnemyArray aiEnemyArray = GetAIEnemyArray(aiEnemyType);

        if (aiEnemyArray == null)
        {
            return new AIEnemyAnimationAnimationNames[0];
        }

        AIEnemyAnimationAnimationNames[] animations = new AIEnemyAnimationAnimationNames[aiEnemyArray.animations.Length];
        for (int i = 0; i < animations.Length; i++)
        {
            animations[i] = aiEnemyArray.animations[i].animation;
        }

        return animations;
    }

    /// <summary>
    /// Looks in the name-indexed table, so it returns false both for an unknown enemy and for a
    /// name the enemy does not list.
    /// </summary>
    public bool DoesAIEnemyHaveAnimation(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
    {
        return GetAIEnemyAnimationArray(aiEnemyType, animationName) != null;
    }

    /// <summary>
    /// The frame's sprite index, or the enemy's defaultSpriteIndex when the frame is missing, is
    /// range-checked against sprites. An out-of-range index in the data therefore gives null
    /// instead of throwing.
    /// </summary>
    public Sprite GetAIEnemyAnimationSprite(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName, int frameIndex)
    {
        AIEnemyStorage.AIEnemyArray aiEnemyArray = GetAIEnemyArray(aiEnemyType);

        if (aiEnemyArray != null)
        {
            int spriteIndex = GetAIEnemySpriteIndex(aiEnemyType, animationName, frameIndex, aiEnemyArray.defaultSpriteIndex);
            if (spriteIndex >= 0 && spriteIndex < aiEnemyArray.sprites.Length)
            {
                return aiEnemyArray.sprites[spriteIndex];
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same sprite index as GetAIEnemyAnimationSprite, so a frame's pivot always matches
    /// the body sprite drawn for it. A missing enemy or an out-of-range index gives Vector2.zero.
    /// </summary>
    public Vector2 GetAIEnemyAnimationSpritePivot(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName, int frameIndex)
    {
        AIEnemyStorage.AIEnemyArray aiEnemyArray = GetAIEnemyArray(aiEnemyType);

        if (aiEnemyArray != null)
        {
            int spriteIndex = GetAIEnemySpriteIndex(aiEnemyType, animationName, frameIndex, aiEnemyArray.defaultSpriteIndex);
            if (spriteIndex >= 0 && spriteIndex < aiEnemyArray.pivots.Length)
            {
                return aiEnemyArray.pivots[spriteIndex];
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// The enemy has one eye lids sprite for all frames. Only its pivot changes per frame, through
    /// GetAIEnemyAnimationSpriteEyeLidsPivot.
    /// </summary>
    public Sprite GetAIEnemyAnimationEyeLidsSprite(AIEnemyType aiEnemyType)
    {
        AIEnemyStorage.AIEnemyArray aiEnemyArray = GetAIEnemyArray(aiEnemyType);

        return aiEnemyArray != null ? aiEnemyArray.eyeLidsSprite : null;
    }

    // The eye lids pivots go with the body sprites: the pivot of the frame's body sprite index
    public Vector2 GetAIEnemyAnimationSpriteEyeLidsPivot(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName, int frameIndex)
    {
        AIEnemyStorage.AIEnemyArray aiEnemyArray = GetAIEnemyArray(aiEnemyType);

        if (aiEnemyArray != null)
        {
            // The fallback here is defaultEyeLidsSpriteIndex, not defaultSpriteIndex. When a frame
            // is missing, the eye lids can therefore take a different pivot slot from the one the
            // body sprite takes.
            int spriteIndex = GetAIEnemySpriteIndex(aiEnemyType, animationName, frameIndex, aiEnemyArray.defaultEyeLidsSpriteIndex);
            if (spriteIndex >= 0 && spriteIndex < aiEnemyArray.eyeLidsPivots.Length)
            {
                return aiEnemyArray.eyeLidsPivots[spriteIndex];
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// One offset per enemy, applied the same way to every animation. Vector2.zero when the enemy
    /// is unknown.
    /// </summary>
    public Vector2 GetAIEnemyAnimationOffset(AIEnemyType aiEnemyType)
    {
        AIEnemyStorage.AIEnemyArray aiEnemyArray = GetAIEnemyArray(aiEnemyType);

        return aiEnemyArray != null ? aiEnemyArray.offset : Vector2.zero;
    }

    /// <summary>
    /// One sound per frame. A missing animation, a null sound array or a frame past its end gives
    /// SoundType.None, so callers can play nothing without checking.
    /// </summary>
    public AudioManager.SoundType GetAIEnemyAnimationSoundType(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName, int frameIndex)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        if (animationArray != null && animationArray.soundType != null && frameIndex >= 0 && frameIndex < animationArray.soundType.Length)
        {
            return animationArray.soundType[frameIndex];
        }

        return AudioManager.SoundType.None;
    }

    /// <summary>
    /// False for an unknown enemy or animation, so eye lids blinking stays off unless the data
    /// turns it on.
    /// </summary>
    public bool GetAIEnemyAnimationUseEyeLidsBlink(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        return animationArray != null && animationArray.useEyeLidsBlink;
    }

    /// <summary>
    /// An unknown enemy or animation gives AIEnemyAnimationAnimationNames.None, which callers can
    /// use as "no follow-up animation".
    /// </summary>
    public AIEnemyAnimationAnimationNames GetAIEnemyNextAnimation(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        return animationArray != null ? animationArray.nextAnimation : AIEnemyAnimationAnimationNames.None;
    }

    /// <summary>
    /// Loop and play-to-end flags read false when the enemy or animation is missing.
    /// </summary>
    public bool GetAIEnemyAnimationLoop(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        return animationArray != null && animationArray.loop;
    }

    /// <summary>
    /// 0 when the enemy or animation is missing. The loop flag is read separately through
    /// GetAIEnemyAnimationLoop.
    /// </summary>
    public int GetAIEnemyAnimationMaxLoopCount(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        return animationArray != null ? animationArray.maxLoopCount : 0;
    }

    public bool GetAIEnemyAnimationPlayToEnd(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        return animationArray != null && animationArray.playToEnd;
    }

    /// <summary>
    /// 0 when the enemy or animation is missing. Callers that divide by the frame rate need to
    /// handle that 0.
    /// </summary>
    public int GetAIEnemyAnimationFrameRate(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        return animationArray != null ? animationArray.frameRate : 0;
    }

    // Number of frames (sprites) in the animation
    public int GetAIEnemyAnimationFrameCount(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        // Counts the entries in spriteIndex, not in frameCount. Nothing here keeps the two arrays
        // the same length; the per-frame overload checks frameCount's own length.
        return animationArray != null ? animationArray.spriteIndex.Length : 0;
    }

    // How many ticks one frame lasts (0 counts as 1)
    public int GetAIEnemyAnimationFrameCount(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName, int frameIndex)
    {
        AIEnemyStorage.AnimationsArray animationArray = GetAIEnemyAnimationArray(aiEnemyType, animationName);

        // frameCount may be null for an animation that does not set per-frame lengths. That case,
        // and a frame past the array, returns 0.
        if (animationArray != null && animationArray.frameCount != null && frameIndex >= 0 && frameIndex < animationArray.frameCount.Length)
        {
            return animationArray.frameCount[frameIndex];
        }

        return 0;
    }

    // Familiar animation getters

    // The familiar store lives on its own object (kept between scenes); its tables are made on first use
    void InitFamiliarTables()
    {
        // Same construction as InitAIEnemyTables, over the familiar store's list. A duplicate
        // familiar type or a duplicate animation name within one familiar keeps the later entry.
        // Unlisted types keep null slots.
        FamiliarStorage familiarStorage = FindObjectOfType<FamiliarStorage>();
        if (familiarStorage != null && familiarStorage.familiars != null)
        {
            // Sized by FamiliarType.END_OF_THE_ENUM. Nothing is assigned when no FamiliarStorage
            // is found, so GetFamiliarArray searches again on its next call.
            familiarArrays = new FamiliarStorage.FamiliarArray[(int)FamiliarType.END_OF_THE_ENUM];
            familiarAnimations = new FamiliarStorage.AnimationsArray[(int)FamiliarType.END_OF_THE_ENUM][];
            for (int i = 0; i < familiarStorage.familiars.Length; i++)
            {
                int familiarIndex = (int)familiarStorage.familiars[i].familiarType;
                familiarArrays[familiarIndex] = familiarStorage.familiars[i];
                // Each listed familiar gets an array with one slot per FamiliarAnimationNames
                // value. Names it does not list stay null and read as missing.
                familiarAnimations[familiarIndex] = new FamiliarStorage.AnimationsArray[(int)FamiliarAnimationNames.END_OF_THE_ENUM];
                for (int j = 0; j < familiarStorage.familiars[i].animations.Length; j++)
                {
                    familiarAnimations[familiarIndex][(int)familiarStorage.familiars[i].animations[j].animation] = familiarStorage.familiars[i].animations[j];
                }
            }
        }
    }

    /// <summary>
    /// Builds the tables on first use, then range-checks the type. It returns null for an unknown,
    /// unlisted or out-of-range familiar type.
    /// </summary>
    FamiliarStorage.FamiliarArray GetFamiliarArray(FamiliarType familiarType)
    {
        if (familiarArrays == null)
        {
            InitFamiliarTables();
        }

        if (familiarArrays != null && (int)familiarType >= 0 && (int)familiarType < familiarArrays.Length)
        {
            return familiarArrays[(int)familiarType];
        }

        return null;
    }

    /// <summary>
    /// Goes through GetFamiliarArray so the tables exist and the type is range-checked before
    /// familiarAnimations is indexed.
    /// </summary>
    FamiliarStorage.AnimationsArray GetFamiliarAnimationArray(FamiliarType familiarType, FamiliarAnimationNames animationName)
    {
        if (GetFamiliarArray(familiarType) != null && familiarAnimations[(int)familiarType] != null)
        {
            return familiarAnimations[(int)familiarType][(int)animationName];
        }

        return null;
    }

    // Sprite index of the frame; when the animation has no such frame, the given default index
    int GetFamiliarSpriteIndex(FamiliarType familiarType, FamiliarAnimationNames animationName, int frameIndex, int defaultIndex)
    {
        FamiliarStorage.AnimationsArray animationArray = GetFamiliarAnimationArray(familiarType, animationName);

        // Example: with spriteIndex {0, 2, 5}, frame 2 returns 5, while frame 3 returns the
        // default index the caller passed in.
        if (animationArray != null && frameIndex >= 0 && frameIndex < animationArray.spriteIndex.Length)
        {
            return animationArray.spriteIndex[frameIndex];
        }

        return defaultIndex;
    }

    /// <summary>
    /// Returns the names in listing order as a new array. An unknown familiar gives an empty array.
    /// </summary>
    public FamiliarAnimationNames[] GetFamiliarAnimations(FamiliarType familiarType)
    {
        FamiliarStorage.FamiliarArray familiarArray = GetFamiliarArray(familiarType);

        if (familiarArray == null)
        {
            return new FamiliarAnimationNames[0];
        }

        FamiliarAnimationNames[] animations = new FamiliarAnimationNames[familiarArray.animations.Length];
        for (int i = 0; i < animations.Length; i++)
        {
            animations[i] = familiarArray.animations[i].animation;
        }

        return animations;
    }

    /// <summary>
    /// Uses the frame's sprite index, or defaultSpriteIndex when the frame is missing. It returns
    /// null when that index falls outside the familiar's sprites.
    /// </summary>
    public Sprite GetFamiliarAnimationSprite(FamiliarType familiarType, FamiliarAnimationNames animationName, int frameIndex)
    {
        FamiliarStorage.FamiliarArray familiarArray = GetFamiliarArray(familiarType);

        if (familiarArray != null)
        {
            int spriteIndex = GetFamiliarSpriteIndex(familiarType, animationName, frameIndex, familiarArray.defaultSpriteIndex);
            if (spriteIndex >= 0 && spriteIndex < familiarArray.sprites.Length)
            {
                return familiarArray.sprites[spriteIndex];
            }
        }

        return null;
    }

    /// <summary>
    /// Takes the same index as GetFamiliarAnimationSprite, so a frame's pivot always matches its
    /// body sprite.
    /// </summary>
    public Vector2 GetFamiliarAnimationSpritePivot(FamiliarType familiarType, FamiliarAnimationNames animationName, int frameIndex)
    {
        FamiliarStorage.FamiliarArray familiarArray = GetFamiliarArray(familiarType);

        if (familiarArray != null)
        {
            int spriteIndex = GetFamiliarSpriteIndex(familiarType, animationName, frameIndex, familiarArray.defaultSpriteIndex);
            if (spriteIndex >= 0 && spriteIndex < familiarArray.pivots.Length)
            {
                return familiarArray.pivots[spriteIndex];
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// A single eye lids sprite per familiar. Only its pivot varies per frame.
    /// </summary>
    public Sprite GetFamiliarAnimationEyeLidsSprite(FamiliarType familiarType)
    {
        FamiliarStorage.FamiliarArray familiarArray = GetFamiliarArray(familiarType);

        return familiarArray != null ? familiarArray.eyeLidsSprite : null;
    }

    // The eye lids pivots go with the body sprites: the pivot of the frame's body sprite index
    public Vector2 GetFamiliarAnimationSpriteEyeLidsPivot(FamiliarType familiarType, FamiliarAnimationNames animationName, int frameIndex)
    {
        FamiliarStorage.FamiliarArray familiarArray = GetFamiliarArray(familiarType);

        if (familiarArray != null)
        {
            // A missing frame falls back to defaultEyeLidsSpriteIndex. That slot is then checked
            // against eyeLidsPivots, not against the body pivots.
            int spriteIndex = GetFamiliarSpriteIndex(familiarType, animationName, frameIndex, familiarArray.defaultEyeLidsSpriteIndex);
            if (spriteIndex >= 0 && spriteIndex < familiarArray.eyeLidsPivots.Length)
            {
                return familiarArray.eyeLidsPivots[spriteIndex];
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Per-familiar offset shared by all animations. Vector2.zero when the familiar is unknown.
    /// </summary>
    public Vector2 GetFamiliarAnimationOffset(FamiliarType familiarType)
    {
        FamiliarStorage.FamiliarArray familiarArray = GetFamiliarArray(familiarType);

        return familiarArray != null ? familiarArray.offset : Vector2.zero;
    }

    /// <summary>
    /// False unless the animation exists and sets useEyeLidsBlink.
    /// </summary>
    public bool GetFamiliarAnimationUseEyeLidsBlink(FamiliarType familiarType, FamiliarAnimationNames animationName)
    {
        FamiliarStorage.AnimationsArray animationArray = GetFamiliarAnimationArray(familiarType, animationName);

        return animationArray != null && animationArray.useEyeLidsBlink;
    }

    /// <summary>
    /// FamiliarAnimationNames.None signals that no follow-up animation exists, either from the data
    /// or because the animation is missing.
    /// </summary>
    public FamiliarAnimationNames GetFamiliarNextAnimation(FamiliarType familiarType, FamiliarAnimationNames animationName)
    {
        FamiliarStorage.AnimationsArray animationArray = GetFamiliarAnimationArray(familiarType, animationName);

        return animationArray != null ? animationArray.nextAnimation : FamiliarAnimationNames.None;
    }

    public bool GetFamiliarAnimationLoop(FamiliarType familiarType, FamiliarAnimationNames animationName)
    {
        FamiliarStorage.AnimationsArray animationArray = GetFamiliarAnimationArray(familiarType, animationName);

        return animationArray != null && animationArray.loop;
    }

    /// <summary>
    /// 0 for a missing familiar or animation, the same fallback the frame rate getter below uses.
    /// </summary>
    public int GetFamiliarAnimationMaxLoopCount(FamiliarType familiarType, FamiliarAnimationNames animationName)
    {
        FamiliarStorage.AnimationsArray animationArray = GetFamiliarAnimationArray(familiarType, animationName);

        return animationArray != null ? animationArray.maxLoopCount : 0;
    }

    public bool GetFamiliarAnimationPlayToEnd(FamiliarType familiarType, FamiliarAnimationNames animationName)
    {
        FamiliarStorage.AnimationsArray animationArray = GetFamiliarAnimationArray(familiarType, animationName);

        return animationArray != null && animationArray.playToEnd;
    }

    public int GetFamiliarAnimationFrameRate(FamiliarType familiarType, FamiliarAnimationNames animationName)
    {
        FamiliarStorage.AnimationsArray animationArray = GetFamiliarAnimationArray(familiarType, animationName);

        return animationArray != null ? animationArray.frameRate : 0;
    }

    // Number of frames (sprites) in the animation
    public int GetFamiliarAnimationFrameCount(FamiliarType familiarType, FamiliarAnimationNames animationName)
    {
        FamiliarStorage.AnimationsArray animationArray = GetFamiliarAnimationArray(familiarType, animationName);

        // Number of spriteIndex entries; 0 when the familiar or animation is missing.
        return animationArray != null ? animationArray.spriteIndex.Length : 0;
    }

    // How many ticks one frame lasts (0 counts as 1)
    public int GetFamiliarAnimationFrameCount(FamiliarType familiarType, FamiliarAnimationNames animationName, int frameIndex)
    {
        FamiliarStorage.AnimationsArray animationArray = GetFamiliarAnimationArray(familiarType, animationName);

        // A null frameCount array or a frame past its end returns 0.
        if (animationArray != null && animationArray.frameCount != null && frameIndex >= 0 && frameIndex < animationArray.frameCount.Length)
        {
            return animationArray.frameCount[frameIndex];
        }

        return 0;
    }

    public Sprite GetItempackCoverImage(string imageName)
    {
        return null; 
    }


    /// <summary>
    /// Any direction other than None goes through the direction entries. Otherwise the method
    /// returns the type's uiSprite, or frame 0 of its block sprites when no UI sprite was set, so a
    /// block with only world sprites still gets an icon.
    /// </summary>
    public Sprite GetBlockUISprite(World.BlockType blockType, BlockDirection blockDirection = BlockDirection.None)
    {
        if (!isStarted)
        {
            MyStart();
        }

        if (blockDirection != BlockDirection.None)
        {
            return GetDirectionUISprite(blockType, blockDirection);
        }

        int index = (int)blockType;
        if (index >= 0 && blockUISprites.Length > index - 1)
        {
            if (blockUISprites[index] == null)
            {
                return HelperGetBlockSprite(blockType);
            }
            else
            {
                return blockUISprites[index];
            }
        }
        else
        {
            return HelperGetBlockSprite(blockType);
        }
    }

    /// <summary>
    /// Looks for the first direction entry that matches and returns its uiSprite. If that entry has
    /// no UI sprite, the loop stops without trying later entries with the same direction. The
    /// method then falls through to GetBlockDirectionSprite at frame 0, which in turn falls back to
    /// the plain block's frame 0.
    /// </summary>
    public Sprite GetDirectionUISprite(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    if (blockDirectionSprites[index].directionSpritesArray[i].uiSprite != null)
                    {
                        return blockDirectionSprites[index].directionSpritesArray[i].uiSprite;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        return GetBlockDirectionSprite(blockType, blockDirection);
    }

    /// <summary>
    /// With no direction this reads the plain per-frame sprites. Otherwise it reads the direction
    /// entry, which itself falls back to the plain sprites for the same frame.
    /// </summary>
    public Sprite GetBlockSprite(World.BlockType blockType, BlockDirection blockDirection = BlockDirection.None, int frameIndex = 0)
    {
        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockSprite(blockType, frameIndex);
        }

        return GetBlockDirectionSprite(blockType, blockDirection, frameIndex);
    }

    /// <summary>
    /// Returns null for a type without sprites or for a negative frame or one past the end, so
    /// animated callers can stop at the end of the frames.
    /// </summary>
    Sprite HelperGetBlockSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockSprites.Length > index - 1 && frameIndex >= 0 && blockSprites[index] != null && blockSprites[index].Length > frameIndex)
        {
            return blockSprites[index][frameIndex];
        }

        return null;
    }

    /// <summary>
    /// With no direction, the plain frame array. Otherwise the matching direction entry's array, or
    /// the plain array when no entry matches.
    /// </summary>
    public Sprite[] GetBlockSprites(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockSprites(blockType);
        }

        return GetBlockDirectionSprites(blockType, blockDirection);
    }

    /// <summary>
    /// Returns the stored array itself, the same array the storage entry holds, so a caller that
    /// writes into it changes what every later lookup sees.
    /// </summary>
    public Sprite[] HelperGetBlockSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockSprites.Length > index - 1)
        {
            return blockSprites[index];
        }

        return null;
    }

    /// <summary>
    /// With no direction, the plain sprite offset. Otherwise the first matching direction entry's
    /// offset, or the plain offset when no entry matches.
    /// </summary>
    public Vector2 GetBlockSpriteOffset(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockSpriteOffset(blockType);
        }

        return GetBlockDirectionSpriteOffset(blockType, blockDirection);
    }

    public Vector2 HelperGetBlockSpriteOffset(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockSpriteOffsets.Length > index - 1)
        {
            return blockSpriteOffsets[index];
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Effect frames have no direction variant. A type or frame without data gives null.
    /// </summary>
    public Sprite GetBlockEffectSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockEffectSprites.Length > index - 1 && frameIndex >= 0 && blockEffectSprites[index] != null && blockEffectSprites[index].Length > frameIndex)
        {
            return blockEffectSprites[index][frameIndex];
        }

        return null;
    }

    public Sprite[] GetBlockEffectSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockEffectSprites.Length > index - 1)
        {
            return blockEffectSprites[index];
        }

        return null;
    }

    /// <summary>
    /// False both for an index that fails the check and for a type no storage lists.
    /// </summary>
    public bool GetRotateEffectByDirection(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockShouldRotateEffectByDirection.Length > index - 1)
        {
            return blockShouldRotateEffectByDirection[index];
        }

        return false;
    }

    /// <summary>
    /// Direction None reads blockAnotherStateSprites. Any other direction reads the direction
    /// entry's anotherStateSprites and falls back to the plain another-state frame.
    /// </summary>
    public Sprite GetBlockAnotherStateSprite(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockAnotherStateSprite(blockType, frameIndex);
        }

        return GetBlockAnotherStateDirectionSprite(blockType, blockDirection, frameIndex);
    }

    public Sprite HelperGetBlockAnotherStateSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockAnotherStateSprites.Length > index - 1 && frameIndex >= 0 && blockAnotherStateSprites[index] != null && blockAnotherStateSprites[index].Length > frameIndex)
        {
            return blockAnotherStateSprites[index][frameIndex];
        }

        return null;
    }

    public Sprite[] GetBlockAnotherStateSprites(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockAnotherStateSprites(blockType);
        }

        return GetBlockAnotherStateDirectionSprites(blockType, blockDirection);
    }

    /// <summary>
    /// Returns the stored array, or null for a type without another-state sprites.
    /// </summary>
    public Sprite[] HelperGetBlockAnotherStateSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockAnotherStateSprites.Length > index - 1)
        {
            return blockAnotherStateSprites[index];
        }

        return null;
    }

    /// <summary>
    /// The light sprite has no frames or direction variant. Only its offset depends on direction.
    /// </summary>
    public Sprite GetBlockLightSprite(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockLightSprite.Length > index - 1)
        {
            return blockLightSprite[index];
        }

        return null;
    }

    /// <summary>
    /// With no direction, the plain effect offset. Otherwise the first matching direction entry's
    /// effectOffset.
    /// </summary>
    public Vector2 GetBlockEffectOffset(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockEffectOffset(blockType);
        }

        return GetBlockDirectionEffectOffset(blockType, blockDirection);
    }

    public Vector2 HelperGetBlockEffectOffset(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockEffectOffsets.Length > index - 1)
        {
            return blockEffectOffsets[index];
        }

        return Vector2.zero;
    }

    /// <summary>
    /// With no direction, the plain light offset. Otherwise the first matching direction entry's
    /// lightOffset.
    /// </summary>
    public Vector2 GetBlockLightOffset(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockLightOffset(blockType);
        }

        return GetBlockDirectionLightOffset(blockType, blockDirection);
    }

    public Vector2 HelperGetBlockLightOffset(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockLightOffsets.Length > index - 1)
        {
            return blockLightOffsets[index];
        }

        return Vector2.zero;
    }

    /// <summary>
    /// 1 is returned only when the index check fails. A type listed in no storage returns the 0
    /// left by the array default.
    /// </summary>
    public float GetBlockLightScaleFactor(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockLightScaleFactors.Length > index - 1)
        {
            return blockLightScaleFactors[index];
        }

        return 1f;
    }

    /// <summary>
    /// Alternative frames have no direction variant and no fallback to the plain frames; a type
    /// without them gives null.
    /// </summary>
    public Sprite GetBlockAlternativeSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockAlternativeSprites.Length > index - 1 && frameIndex >= 0 && blockAlternativeSprites[index] != null && blockAlternativeSprites[index].Length > frameIndex)
        {
            return blockAlternativeSprites[index][frameIndex];
        }

        return null;
    }

    public Sprite[] GetBlockAlternativeSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockAlternativeSprites.Length > index - 1)
        {
            return blockAlternativeSprites[index];
        }

        return null;
    }


    /// <summary>
    /// useAnotherState is checked before the direction, so another-state shadows ignore the
    /// direction. Among the remaining cases, None reads the per-type shadows and any other
    /// direction reads the direction entry's shadows.
    /// </summary>
    public Sprite GetBlockShadowCenterSprite(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState, int frameIndex = 0)
    {
        if (useAnotherState)
        {
            return GetBlockShadowCenterAnotherStateSprite(blockType, frameIndex);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowCenterSprite(blockType, frameIndex);
        }

        return GetBlockShadowCenterDirectionSprite(blockType, blockDirection, frameIndex);
    }

    /// <summary>
    /// The generic flag is checked first, so a flagged type gets blockShadowCenterGeneric whatever
    /// its own shadow data or frame. Otherwise the method returns the frame's center sprite, or
    /// null when the type has no shadows or the frame is out of range.
    /// </summary>
    public Sprite HelperGetBlockShadowCenterSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowCenterGeneric;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].centerSprite;
        }

        return null;
    }

    public Sprite[] GetBlockShadowCenterSprites(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState)
    {
        if (useAnotherState)
        {
            return GetBlockShadowCenterAnotherStateSprites(blockType);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowCenterSprites(blockType);
        }

        return GetBlockShadowCenterDirectionSprites(blockType, blockDirection);
    }

    /// <summary>
    /// Builds a new array on each call. A generic type gets a one-element array holding the generic
    /// sprite. Otherwise there is one element per shadow frame, and null when the type has no
    /// shadows.
    /// </summary>
    public Sprite[] HelperGetBlockShadowCenterSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Sprite[] result = new Sprite[1];
            result[0] = blockShadowCenterGeneric;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Sprite[] result = new Sprite[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].centerSprite;
            }

            return result;
        }

        return null;
    }

    public Vector2 GetBlockShadowCenterOffset(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState, int frameIndex = 0)
    {
        if (useAnotherState)
        {
            return GetBlockShadowCenterAnotherStateOffset(blockType, frameIndex);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowCenterOffset(blockType, frameIndex);
        }

        return GetBlockShadowCenterDirectionOffset(blockType, blockDirection, frameIndex);
    }

    /// <summary>
    /// Unlike the sprite getter, this falls back to blockShadowCenterGenericOffset rather than a
    /// zero or null value, so an offset query never reports "no data".
    /// </summary>
    public Vector2 HelperGetBlockShadowCenterOffset(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowCenterGenericOffset;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].centerOffset;
        }

        return blockShadowCenterGenericOffset;
    }

    public Vector2[] GetBlockShadowCenterOffsets(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState)
    {
        if (useAnotherState)
        {
            return GetBlockShadowCenterAnotherStateOffsets(blockType);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowCenterOffsets(blockType);
        }

        return GetBlockShadowCenterDirectionOffsets(blockType, blockDirection);
    }


    /// <summary>
    /// Never returns null. A generic type, or a type without shadows, gets a one-element array
    /// holding the generic center offset. Other types get one offset per shadow frame.
    /// </summary>
    public Vector2[] HelperGetBlockShadowCenterOffsets(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Vector2[] result = new Vector2[1];
            result[0] = blockShadowCenterGenericOffset;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Vector2[] result = new Vector2[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].centerOffset;
            }

            return result;
        }

        Vector2[] resultNotNull = new Vector2[1];
        resultNotNull[0] = blockShadowCenterGenericOffset;

        return resultNotNull;
    }

    /// <summary>
    /// Same dispatch order as the center piece: the another-state flag first, then None against a
    /// real direction.
    /// </summary>
    public Sprite GetBlockShadowRightSprite(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState, int frameIndex = 0)
    {
        if (useAnotherState)
        {
            return GetBlockShadowRightAnotherStateSprite(blockType, frameIndex);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowRightSprite(blockType, frameIndex);
        }

        return GetBlockShadowRightDirectionSprite(blockType, blockDirection, frameIndex);
    }

    /// <summary>
    /// Generic flag first, then the frame's right sprite. Null when neither applies, while the
    /// matching offset getter falls back to the generic right offset.
    /// </summary>
    public Sprite HelperGetBlockShadowRightSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowRightGeneric;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].rightSprite;
        }

        return null;
    }

    public Sprite[] GetBlockShadowRightSprites(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState)
    {
        if (useAnotherState)
        {
            return GetBlockShadowRightAnotherStateSprites(blockType);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowRightSprites(blockType);
        }

        return GetBlockShadowRightDirectionSprites(blockType, blockDirection);
    }

    /// <summary>
    /// New array on each call: one generic element when flagged, one element per frame otherwise,
    /// and null when the type has no shadows.
    /// </summary>
    public Sprite[] HelperGetBlockShadowRightSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Sprite[] result = new Sprite[1];
            result[0] = blockShadowRightGeneric;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Sprite[] result = new Sprite[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].rightSprite;
            }

            return result;
        }

        return null;
    }

    public Vector2 GetBlockShadowRightOffset(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState, int frameIndex = 0)
    {
        if (useAnotherState)
        {
            return GetBlockShadowRightAnotherStateOffset(blockType, frameIndex);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowRightOffset(blockType, frameIndex);
        }

        return GetBlockShadowRightDirectionOffset(blockType, blockDirection, frameIndex);
    }

    /// <summary>
    /// Falls back to blockShadowRightGenericOffset both when the type is flagged and when no frame
    /// entry exists.
    /// </summary>
    public Vector2 HelperGetBlockShadowRightOffset(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowRightGenericOffset;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].rightOffset;
        }

        return blockShadowRightGenericOffset;
    }

    public Vector2[] GetBlockShadowRightOffsets(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState)
    {
        if (useAnotherState)
        {
            return GetBlockShadowRightAnotherStateOffsets(blockType);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowRightOffsets(blockType);
        }

        return GetBlockShadowRightDirectionOffsets(blockType, blockDirection);
    }


    /// <summary>
    /// Always returns at least one element. Both fallback cases hold blockShadowRightGenericOffset.
    /// </summary>
    public Vector2[] HelperGetBlockShadowRightOffsets(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Vector2[] result = new Vector2[1];
            result[0] = blockShadowRightGenericOffset;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Vector2[] result = new Vector2[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].rightOffset;
            }

            return result;
        }

        Vector2[] resultNotNull = new Vector2[1];
        resultNotNull[0] = blockShadowRightGenericOffset;

        return resultNotNull;
    }

    public Sprite GetBlockShadowBottomSprite(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState, int frameIndex = 0)
    {
        if (useAnotherState)
        {
            return GetBlockShadowBottomAnotherStateSprite(blockType, frameIndex);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowBottomSprite(blockType, frameIndex);
        }

        return GetBlockShadowBottomDirectionSprite(blockType, blockDirection, frameIndex);
    }

    /// <summary>
    /// Generic flag first, then the frame's bottom sprite, then null.
    /// </summary>
    public Sprite HelperGetBlockShadowBottomSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowBottomGeneric;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].bottomSprite;
        }

        return null;
    }

    public Sprite[] GetBlockShadowBottomSprites(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState)
    {
        if (useAnotherState)
        {
            return GetBlockShadowBottomAnotherStateSprites(blockType);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowBottomSprites(blockType);
        }

        return GetBlockShadowBottomDirectionSprites(blockType, blockDirection);
    }

    /// <summary>
    /// Builds a new array holding the bottom sprite of every shadow frame. Callers may change it
    /// without touching the stored shadows.
    /// </summary>
    public Sprite[] HelperGetBlockShadowBottomSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Sprite[] result = new Sprite[1];
            result[0] = blockShadowBottomGeneric;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Sprite[] result = new Sprite[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].bottomSprite;
            }

            return result;
        }

        return null;
    }

    public Vector2 GetBlockShadowBottomOffset(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState, int frameIndex = 0)
    {
        if (useAnotherState)
        {
            return GetBlockShadowBottomAnotherStateOffset(blockType, frameIndex);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowBottomOffset(blockType, frameIndex);
        }

        return GetBlockShadowBottomDirectionOffset(blockType, blockDirection, frameIndex);
    }

    /// <summary>
    /// Falls back to blockShadowBottomGenericOffset when the type is flagged or has no entry for
    /// this frame.
    /// </summary>
    public Vector2 HelperGetBlockShadowBottomOffset(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowBottomGenericOffset;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].bottomOffset;
        }
        
        return blockShadowBottomGenericOffset;
    }

    public Vector2[] GetBlockShadowBottomOffsets(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState)
    {
        if (useAnotherState)
        {
            return GetBlockShadowBottomAnotherStateOffsets(blockType);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowBottomOffsets(blockType);
        }

        return GetBlockShadowBottomDirectionOffsets(blockType, blockDirection);
    }


    /// <summary>
    /// Never null. The generic bottom offset fills a one-element result whenever the type has no
    /// per-frame shadows.
    /// </summary>
    public Vector2[] HelperGetBlockShadowBottomOffsets(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Vector2[] result = new Vector2[1];
            result[0] = blockShadowBottomGenericOffset;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Vector2[] result = new Vector2[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].bottomOffset;
            }

            return result;
        }

        Vector2[] resultNotNull = new Vector2[1];
        resultNotNull[0] = blockShadowBottomGenericOffset;

        return resultNotNull;
    }


    public Sprite GetBlockShadowCornerSprite(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState, int frameIndex = 0)
    {
        if (useAnotherState)
        {
            return GetBlockShadowCornerAnotherStateSprite(blockType, frameIndex);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowCornerSprite(blockType, frameIndex);
        }

        return GetBlockShadowCornerDirectionSprite(blockType, blockDirection, frameIndex);
    }

    /// <summary>
    /// Generic flag first, then the frame's corner sprite, then null.
    /// </summary>
    public Sprite HelperGetBlockShadowCornerSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowCornerGeneric;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].cornerSprite;
        }

        return null;
    }

    public Sprite[] GetBlockShadowCornerSprites(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState)
    {
        if (useAnotherState)
        {
            return GetBlockShadowCornerAnotherStateSprites(blockType);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowCornerSprites(blockType);
        }

        return GetBlockShadowCornerDirectionSprites(blockType, blockDirection);
    }

    /// <summary>
    /// New array on each call, built the same way as the other pieces' sprite arrays: one generic
    /// element, one element per frame, or null.
    /// </summary>
    public Sprite[] HelperGetBlockShadowCornerSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Sprite[] result = new Sprite[1];
            result[0] = blockShadowCornerGeneric;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Sprite[] result = new Sprite[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].cornerSprite;
            }

            return result;
        }

        return null;
    }

    public Vector2 GetBlockShadowCornerOffset(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState, int frameIndex = 0)
    {
        if (useAnotherState)
        {
            return GetBlockShadowCornerAnotherStateOffset(blockType, frameIndex);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowCornerOffset(blockType, frameIndex);
        }

        return GetBlockShadowCornerDirectionOffset(blockType, blockDirection, frameIndex);
    }

    /// <summary>
    /// Falls back to blockShadowCornerGenericOffset, so the corner piece is always placed even
    /// without data.
    /// </summary>
    public Vector2 HelperGetBlockShadowCornerOffset(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowCornerGenericOffset;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].cornerOffset;
        }

        return blockShadowCornerGenericOffset;
    }

    public Vector2[] GetBlockShadowCornerOffsets(World.BlockType blockType, BlockDirection blockDirection, bool useAnotherState)
    {
        if (useAnotherState)
        {
            return GetBlockShadowCornerAnotherStateOffsets(blockType);
        }

        if (blockDirection == BlockDirection.None)
        {
            return HelperGetBlockShadowCornerOffsets(blockType);
        }

        return GetBlockShadowCornerDirectionOffsets(blockType, blockDirection);
    }

    /// <summary>
    /// Never null. Types without per-frame shadows get a one-element array holding the generic
    /// corner offset.
    /// </summary>
    public Vector2[] HelperGetBlockShadowCornerOffsets(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Vector2[] result = new Vector2[1];
            result[0] = blockShadowCornerGenericOffset;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Vector2[] result = new Vector2[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].cornerOffset;
            }

            return result;
        }

        Vector2[] resultNotNull = new Vector2[1];
        resultNotNull[0] = blockShadowCornerGenericOffset;

        return resultNotNull;
    }

    /// <summary>
    /// Another-state shadows read the same blockShadows entries as the plain ones, taking each
    /// entry's centerAnotherStateSprite. The generic flag overrides them the same way, returning
    /// the plain generic sprite because no generic another-state sprite exists.
    /// </summary>
    public Sprite GetBlockShadowCenterAnotherStateSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowCenterGeneric;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].centerAnotherStateSprite;
        }

        return null;
    }

    /// <summary>
    /// One element per shadow frame taken from the another-state field, or the generic sprite for
    /// flagged types. Null when the type has no shadows.
    /// </summary>
    public Sprite[] GetBlockShadowCenterAnotherStateSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Sprite[] result = new Sprite[1];
            result[0] = blockShadowCenterGeneric;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Sprite[] result = new Sprite[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].centerAnotherStateSprite;
            }

            return result;
        }

        return null;
    }

    /// <summary>
    /// The fallbacks reuse the plain offset lookup with BlockType.None. Unless a storage entry was
    /// registered under None, that lookup ends in blockShadowCenterGenericOffset.
    /// </summary>
    public Vector2 GetBlockShadowCenterAnotherStateOffset(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return HelperGetBlockShadowCenterOffset(World.BlockType.None, 0);
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].centerAnotherStateOffset;
        }

        return HelperGetBlockShadowCenterOffset(World.BlockType.None, 0);
    }

    /// <summary>
    /// Falls back through HelperGetBlockShadowCenterOffsets with BlockType.None. Unless None has
    /// its own shadow data, that returns a one-element array with the generic center offset, so the
    /// result is never null.
    /// </summary>
    public Vector2[] GetBlockShadowCenterAnotherStateOffsets(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return HelperGetBlockShadowCenterOffsets(World.BlockType.None);
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Vector2[] result = new Vector2[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].centerAnotherStateOffset;
            }

            return result;
        }

        return HelperGetBlockShadowCenterOffsets(World.BlockType.None);
    }

    /// <summary>
    /// Another-state right sprite of the given frame, the generic right sprite for flagged types,
    /// or null.
    /// </summary>
    public Sprite GetBlockShadowRightAnotherStateSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowRightGeneric;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].rightAnotherStateSprite;
        }

        return null;
    }

    /// <summary>
    /// Builds a new array from each frame's rightAnotherStateSprite. Null when the type has no
    /// shadows and is not flagged.
    /// </summary>
    public Sprite[] GetBlockShadowRightAnotherStateSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Sprite[] result = new Sprite[1];
            result[0] = blockShadowRightGeneric;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Sprite[] result = new Sprite[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].rightAnotherStateSprite;
            }

            return result;
        }

        return null;
    }

    /// <summary>
    /// Both fallbacks go through the plain right-offset lookup for BlockType.None and normally end
    /// in blockShadowRightGenericOffset.
    /// </summary>
    public Vector2 GetBlockShadowRightAnotherStateOffset(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return HelperGetBlockShadowRightOffset(World.BlockType.None, 0);
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].rightAnotherStateOffset;
        }

        return HelperGetBlockShadowRightOffset(World.BlockType.None, 0);
    }

    /// <summary>
    /// Not null in practice: the fallback array comes from the plain right-offset lookup for None,
    /// which always returns at least one element.
    /// </summary>
    public Vector2[] GetBlockShadowRightAnotherStateOffsets(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return HelperGetBlockShadowRightOffsets(World.BlockType.None);
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Vector2[] result = new Vector2[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].rightAnotherStateOffset;
            }

            return result;
        }

        return HelperGetBlockShadowRightOffsets(World.BlockType.None);
    }

    /// <summary>
    /// Another-state bottom sprite of the frame, or the generic bottom sprite when flagged, or
    /// null.
    /// </summary>
    public Sprite GetBlockShadowBottomAnotherStateSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowBottomGeneric;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].bottomAnotherStateSprite;
        }

        return null;
    }

    /// <summary>
    /// One bottomAnotherStateSprite per frame in a new array, a one-element generic array when
    /// flagged, or null.
    /// </summary>
    public Sprite[] GetBlockShadowBottomAnotherStateSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Sprite[] result = new Sprite[1];
            result[0] = blockShadowBottomGeneric;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Sprite[] result = new Sprite[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].bottomAnotherStateSprite;
            }

            return result;
        }

        return null;
    }

    /// <summary>
    /// Falls back through the plain bottom-offset lookup for BlockType.None, which ends in
    /// blockShadowBottomGenericOffset unless None has shadow data.
    /// </summary>
    public Vector2 GetBlockShadowBottomAnotherStateOffset(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return HelperGetBlockShadowBottomOffset(World.BlockType.None, 0);
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].bottomAnotherStateOffset;
        }

        return HelperGetBlockShadowBottomOffset(World.BlockType.None, 0);
    }

    /// <summary>
    /// The fallback array comes from HelperGetBlockShadowBottomOffsets, which returns at least one
    /// element.
    /// </summary>
    public Vector2[] GetBlockShadowBottomAnotherStateOffsets(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return HelperGetBlockShadowBottomOffsets(World.BlockType.None);
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Vector2[] result = new Vector2[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].bottomAnotherStateOffset;
            }

            return result;
        }

        return HelperGetBlockShadowBottomOffsets(World.BlockType.None);
    }

    /// <summary>
    /// Another-state corner sprite of the frame, or the generic corner sprite when flagged, or
    /// null.
    /// </summary>
    public Sprite GetBlockShadowCornerAnotherStateSprite(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return blockShadowCornerGeneric;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].cornerAnotherStateSprite;
        }

        return null;
    }

    /// <summary>
    /// New array of cornerAnotherStateSprite values, one per frame. Null when the type has no
    /// shadows.
    /// </summary>
    public Sprite[] GetBlockShadowCornerAnotherStateSprites(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            Sprite[] result = new Sprite[1];
            result[0] = blockShadowCornerGeneric;

            return result;
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Sprite[] result = new Sprite[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].cornerAnotherStateSprite;
            }

            return result;
        }

        return null;
    }

    /// <summary>
    /// The fallback uses the plain corner-offset lookup for BlockType.None, normally
    /// blockShadowCornerGenericOffset.
    /// </summary>
    public Vector2 GetBlockShadowCornerAnotherStateOffset(World.BlockType blockType, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return HelperGetBlockShadowCornerOffset(World.BlockType.None, 0);
        }

        if (index >= 0 && blockShadows.Length > index - 1 && frameIndex >= 0 && blockShadows[index] != null && blockShadows[index].Length > frameIndex)
        {
            return blockShadows[index][frameIndex].cornerAnotherStateOffset;
        }

        return HelperGetBlockShadowCornerOffset(World.BlockType.None, 0);
    }

    /// <summary>
    /// The fallback is HelperGetBlockShadowCornerOffsets(None), which returns at least one element.
    /// </summary>
    public Vector2[] GetBlockShadowCornerAnotherStateOffsets(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockUseGenericShadow.Length > index - 1 && blockUseGenericShadow[index])
        {
            return HelperGetBlockShadowCornerOffsets(World.BlockType.None);
        }

        if (index >= 0 && blockShadows.Length > index - 1 && blockShadows[index] != null)
        {
            Vector2[] result = new Vector2[blockShadows[index].Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = blockShadows[index][i].cornerAnotherStateOffset;
            }

            return result;
        }

        return HelperGetBlockShadowCornerOffsets(World.BlockType.None);
    }

    /// <summary>
    /// Not cached. It asks ConfigData which entry of ControllerHelper.blockSpriteStorages holds the
    /// type and delegates to that storage. It doesn't run MyStart, and the index ConfigData returns
    /// must be within the storage list.
    /// </summary>
    public SpriteStorage.AnimalAnimations GetBlockAnimalAnimations(World.BlockType blockType)
    {
        return ControllerHelper.blockSpriteStorages[ConfigData.GetBlockStorageIndex(blockType)].GetBlockAnimalAnimations(blockType);
    }

    /// <summary>
    /// Scans the direction entries in order. An entry with the right direction but too few frames
    /// doesn't end the search, so a later entry with the same direction can still supply the frame.
    /// Example: with entries [Left with 1 frame, Left with 3 frames], Left frame 2 comes from the
    /// second entry. With no usable match, the result is the plain block sprite for the same frame.
    /// </summary>
    public Sprite GetBlockDirectionSprite(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].sprites.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].sprites[frameIndex];
                }
            }
        }

        return HelperGetBlockSprite(blockType, frameIndex);
    }

    /// <summary>
    /// Returns the first matching entry's sprites array itself, even when it is empty. Only when no
    /// entry has the direction does it fall back to the plain frame array.
    /// </summary>
    public Sprite[] GetBlockDirectionSprites(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].sprites;
                }
            }
        }

        return HelperGetBlockSprites(blockType);
    }

    /// <summary>
    /// Offset of the first entry with a matching direction. The plain block offset is used only
    /// when no entry matches.
    /// </summary>
    public Vector2 GetBlockDirectionSpriteOffset(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].spritesOffset;
                }
            }
        }

        return HelperGetBlockSpriteOffset(blockType);
    }

    /// <summary>
    /// effectOffset of the first matching direction entry, otherwise the plain effect offset from
    /// blockEffectOffsets.
    /// </summary>
    public Vector2 GetBlockDirectionEffectOffset(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].effectOffset;
                }
            }
        }

        return HelperGetBlockEffectOffset(blockType);
    }

    /// <summary>
    /// lightOffset of the first matching direction entry, otherwise the plain light offset.
    /// </summary>
    public Vector2 GetBlockDirectionLightOffset(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].lightOffset;
                }
            }
        }

        return HelperGetBlockLightOffset(blockType);
    }

    /// <summary>
    /// Skips matching entries whose anotherStateSprites are null or too short, then falls back to
    /// the plain another-state sprite for the same frame. Without those the result is null.
    /// </summary>
    public Sprite GetBlockAnotherStateDirectionSprite(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].anotherStateSprites != null && blockDirectionSprites[index].directionSpritesArray[i].anotherStateSprites.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].anotherStateSprites[frameIndex];
                }
            }
        }

        return HelperGetBlockAnotherStateSprite(blockType, frameIndex);
    }

    /// <summary>
    /// Returns the first matching entry's anotherStateSprites as they are, null included. The plain
    /// another-state array is used only when no entry has the direction.
    /// </summary>
    public Sprite[] GetBlockAnotherStateDirectionSprites(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].anotherStateSprites;
                }
            }
        }

        return HelperGetBlockAnotherStateSprites(blockType);
    }

    /// <summary>
    /// The direction entry is checked before the generic shadow flag, so a type with direction
    /// shadows ignores blockUseGenericShadow for matching directions. The fallback passes no frame
    /// index and therefore reads frame 0 of the plain or generic center shadow.
    /// </summary>
    public Sprite GetBlockShadowCenterDirectionSprite(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].shadows.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].shadows[frameIndex].centerSprite;
                }
            }
        }

        return HelperGetBlockShadowCenterSprite(blockType);
    }

    /// <summary>
    /// Copies the center sprite of every shadow in the first matching direction entry into a new
    /// array. With no match, the plain result applies, which may be null.
    /// </summary>
    public Sprite[] GetBlockShadowCenterDirectionSprites(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    Sprite[] result = new Sprite[blockDirectionSprites[index].directionSpritesArray[i].shadows.Length];
                    for (int j = 0; j < result.Length; j++)
                    {
                        result[j] = blockDirectionSprites[index].directionSpritesArray[i].shadows[j].centerSprite;
                    }

                    return result;
                }
            }
        }

        return HelperGetBlockShadowCenterSprites(blockType);
    }

    /// <summary>
    /// The fallback drops frameIndex, so a missing direction frame gets the plain center offset of
    /// frame 0, or the generic offset.
    /// </summary>
    public Vector2 GetBlockShadowCenterDirectionOffset(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].shadows.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].shadows[frameIndex].centerOffset;
                }
            }
        }

        return HelperGetBlockShadowCenterOffset(blockType);
    }

    /// <summary>
    /// One center offset per shadow of the matching direction entry. With no match, the plain
    /// offsets, which are never null.
    /// </summary>
    public Vector2[] GetBlockShadowCenterDirectionOffsets(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    Vector2[] result = new Vector2[blockDirectionSprites[index].directionSpritesArray[i].shadows.Length];
                    for (int j = 0; j < result.Length; j++)
                    {
                        result[j] = blockDirectionSprites[index].directionSpritesArray[i].shadows[j].centerOffset;
                    }

                    return result;
                }
            }
        }

        return HelperGetBlockShadowCenterOffsets(blockType);
    }

    /// <summary>
    /// The first matching entry with enough shadow frames supplies the right sprite. Otherwise the
    /// plain right sprite of frame 0.
    /// </summary>
    public Sprite GetBlockShadowRightDirectionSprite(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].shadows.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].shadows[frameIndex].rightSprite;
                }
            }
        }

        return HelperGetBlockShadowRightSprite(blockType);
    }

    /// <summary>
    /// New array of the matching entry's right sprites, or the plain right sprites when no entry
    /// matches.
    /// </summary>
    public Sprite[] GetBlockShadowRightDirectionSprites(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    Sprite[] result = new Sprite[blockDirectionSprites[index].directionSpritesArray[i].shadows.Length];
                    for (int j = 0; j < result.Length; j++)
                    {
                        result[j] = blockDirectionSprites[index].directionSpritesArray[i].shadows[j].rightSprite;
                    }

                    return result;
                }
            }
        }

        return HelperGetBlockShadowRightSprites(blockType);
    }

    /// <summary>
    /// The right offset of the matching entry's frame, or the plain frame 0 right offset or the
    /// generic right offset.
    /// </summary>
    public Vector2 GetBlockShadowRightDirectionOffset(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].shadows.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].shadows[frameIndex].rightOffset;
                }
            }
        }

        return HelperGetBlockShadowRightOffset(blockType);
    }

    /// <summary>
    /// Offsets from the matching direction entry, or the plain right offsets, which always contain
    /// at least one element.
    /// </summary>
    public Vector2[] GetBlockShadowRightDirectionOffsets(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    Vector2[] result = new Vector2[blockDirectionSprites[index].directionSpritesArray[i].shadows.Length];
                    for (int j = 0; j < result.Length; j++)
                    {
                        result[j] = blockDirectionSprites[index].directionSpritesArray[i].shadows[j].rightOffset;
                    }

                    return result;
                }
            }
        }

        return HelperGetBlockShadowRightOffsets(blockType);
    }

    /// <summary>
    /// The matching entry's bottom sprite for the frame, otherwise the plain bottom sprite of frame
    /// 0.
    /// </summary>
    public Sprite GetBlockShadowBottomDirectionSprite(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].shadows.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].shadows[frameIndex].bottomSprite;
                }
            }
        }

        return HelperGetBlockShadowBottomSprite(blockType);
    }

    /// <summary>
    /// New array of the matching entry's bottom sprites, or the plain bottom sprite array.
    /// </summary>
    public Sprite[] GetBlockShadowBottomDirectionSprites(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    Sprite[] result = new Sprite[blockDirectionSprites[index].directionSpritesArray[i].shadows.Length];
                    for (int j = 0; j < result.Length; j++)
                    {
                        result[j] = blockDirectionSprites[index].directionSpritesArray[i].shadows[j].bottomSprite;
                    }

                    return result;
                }
            }
        }

        return HelperGetBlockShadowBottomSprites(blockType);
    }

    /// <summary>
    /// Bottom offset for the frame from the matching entry, otherwise the plain frame 0 or generic
    /// bottom offset.
    /// </summary>
    public Vector2 GetBlockShadowBottomDirectionOffset(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].shadows.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].shadows[frameIndex].bottomOffset;
                }
            }
        }

        return HelperGetBlockShadowBottomOffset(blockType);
    }

    /// <summary>
    /// Bottom offsets of the matching entry, otherwise the plain bottom offsets, which are never
    /// null.
    /// </summary>
    public Vector2[] GetBlockShadowBottomDirectionOffsets(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    Vector2[] result = new Vector2[blockDirectionSprites[index].directionSpritesArray[i].shadows.Length];
                    for (int j = 0; j < result.Length; j++)
                    {
                        result[j] = blockDirectionSprites[index].directionSpritesArray[i].shadows[j].bottomOffset;
                    }

                    return result;
                }
            }
        }

        return HelperGetBlockShadowBottomOffsets(blockType);
    }

    /// <summary>
    /// Corner sprite for the frame from the matching entry, otherwise the plain corner sprite of
    /// frame 0.
    /// </summary>
    public Sprite GetBlockShadowCornerDirectionSprite(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].shadows.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].shadows[frameIndex].cornerSprite;
                }
            }
        }

        return HelperGetBlockShadowCornerSprite(blockType);
    }

    /// <summary>
    /// New array of the matching entry's corner sprites, otherwise the plain corner sprites.
    /// </summary>
    public Sprite[] GetBlockShadowCornerDirectionSprites(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    Sprite[] result = new Sprite[blockDirectionSprites[index].directionSpritesArray[i].shadows.Length];
                    for (int j = 0; j < result.Length; j++)
                    {
                        result[j] = blockDirectionSprites[index].directionSpritesArray[i].shadows[j].cornerSprite;
                    }

                    return result;
                }
            }
        }

        return HelperGetBlockShadowCornerSprites(blockType);
    }

    /// <summary>
    /// Corner offset from the matching entry's frame, otherwise the plain frame 0 or generic corner
    /// offset.
    /// </summary>
    public Vector2 GetBlockShadowCornerDirectionOffset(World.BlockType blockType, BlockDirection blockDirection, int frameIndex = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection && blockDirectionSprites[index].directionSpritesArray[i].shadows.Length > frameIndex)
                {
                    return blockDirectionSprites[index].directionSpritesArray[i].shadows[frameIndex].cornerOffset;
                }
            }
        }

        return HelperGetBlockShadowCornerOffset(blockType);
    }

    /// <summary>
    /// Corner offsets of the matching entry, otherwise the plain corner offsets, which are never
    /// null.
    /// </summary>
    public Vector2[] GetBlockShadowCornerDirectionOffsets(World.BlockType blockType, BlockDirection blockDirection)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;
        if (index >= 0 && blockDirectionSprites.Length > index - 1 && blockDirectionSprites[index] != null && blockDirectionSprites[index].directionSpritesArray != null)
        {
            for (int i = 0; i < blockDirectionSprites[index].directionSpritesArray.Length; i++)
            {
                if (blockDirectionSprites[index].directionSpritesArray[i].direction == blockDirection)
                {
                    Vector2[] result = new Vector2[blockDirectionSprites[index].directionSpritesArray[i].shadows.Length];
                    for (int j = 0; j < result.Length; j++)
                    {
                        result[j] = blockDirectionSprites[index].directionSpritesArray[i].shadows[j].cornerOffset;
                    }

                    return result;
                }
            }
        }

        return HelperGetBlockShadowCornerOffsets(blockType);
    }

    /// <summary>
    /// The gem type's int value indexes spriteGems directly. Values outside the array give null.
    /// </summary>
    public Sprite GetGemSprite(World.GemType gemType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)gemType;
        if (index >= 0 && index < this.spriteGems.Length)
        {
            return this.spriteGems[index];
        }

        return null;
    }

    /// <summary>
    /// ConfigData maps the block type to a seed sprite slot. A negative slot, or one past the end
    /// of spriteSeeds, gives null.
    /// </summary>
    public Sprite GetSeedSprite(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = ConfigData.GetBlockSeedSpriteIndex(blockType);
        if (index >= 0 && index < this.spriteSeeds.Length)
        {
            return this.spriteSeeds[index];
        }

        return null;
    }

    /// <summary>
    /// ConfigData gives the tree sprite index, and the int overload turns it and the step into a
    /// position in treeTops.
    /// </summary>
    public Sprite GetTreeTop(World.BlockType blockType, int step)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeTop(index, step);
    }

    /// <summary>
    /// The index * 5 shift is applied only when index is within treeTops. Otherwise step alone is
    /// used as the position. Example: index 1, step 4 reads entry 9, while index -1, step 4 reads
    /// entry 4.
    /// </summary>
    public Sprite GetTreeTop(int index, int step)
    {
        if (!isStarted)
        {
            MyStart();
        }

        if (index >= 0 && index < this.treeTops.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeTops.Length)
        {
            return this.treeTops[step];
        }

        return null;
    }

    /// <summary>
    /// ConfigData's tree sprite index for the block type, passed to the int overload.
    /// </summary>
    public Sprite GetTreeBot(World.BlockType blockType, int step)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeBot(index, step);
    }

    /// <summary>
    /// Same five-per-tree layout as GetTreeTop, over treeBottoms. Example: index 3, step 0 reads
    /// entry 15.
    /// </summary>
    public Sprite GetTreeBot(int index, int step)
    {
        if (!isStarted)
        {
            MyStart();
        }

        if (index >= 0 && index < this.treeBottoms.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeBottoms.Length)
        {
            return this.treeBottoms[step];
        }

        return null;
    }

    public Vector2 GetTreeTopOffset(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeTopOffset(index, step);
    }

    /// <summary>
    /// Doesn't run MyStart, because it reads only the inspector array. Index 0, step 2 reads entry
    /// 2.
    /// </summary>
    public Vector2 GetTreeTopOffset(int index, int step)
    {
        if (index >= 0 && index < this.treeTopOffsets.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeTopOffsets.Length)
        {
            return this.treeTopOffsets[step];
        }

        return Vector2.zero;
    }

    public Vector2 GetTreeBotOffset(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeBotOffset(index, step);
    }

    /// <summary>
    /// Uses the same position as GetTreeBot for the same arguments, so a bottom sprite and its
    /// offset come from matching entries.
    /// </summary>
    public Vector2 GetTreeBotOffset(int index, int step)
    {
        if (index >= 0 && index < this.treeBottomOffsets.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeBottomOffsets.Length)
        {
            return this.treeBottomOffsets[step];
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Reads the array at the given index, and returns Vector2.zero when the index is not below the
    /// array's length.
    /// </summary>
    public Vector2 GetTreeBlockImagePosition(int index)
    {
        if (index < this.treeBlockImagePositions.Length)
        {
            return this.treeBlockImagePositions[index];
        }

        return Vector2.zero;
    }

    public Sprite GetTreeShadowCenterSprite(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeShadowCenterSprite(index, step);
    }

    /// <summary>
    /// The shift applies only when index is within treeShadows; the position is then checked again
    /// against the same array. Null when it falls outside.
    /// </summary>
    public Sprite GetTreeShadowCenterSprite(int index, int step)
    {
        if (index >= 0 && index < this.treeShadows.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeShadows.Length)
        {
            return this.treeShadows[step].centerSprite;
        }

        return null;
    }

    public Sprite GetTreeShadowRightSprite(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeShadowRightSprite(index, step);
    }

    /// <summary>
    /// Right piece of the tree shadow at index * 5 + step, or null.
    /// </summary>
    public Sprite GetTreeShadowRightSprite(int index, int step)
    {
        if (index >= 0 && index < this.treeShadows.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeShadows.Length)
        {
            return this.treeShadows[step].rightSprite;
        }

        return null;
    }

    public Sprite GetTreeShadowBottomSprite(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeShadowBottomSprite(index, step);
    }

    /// <summary>
    /// Bottom piece of the tree shadow at index * 5 + step, or null.
    /// </summary>
    public Sprite GetTreeShadowBottomSprite(int index, int step)
    {
        if (index >= 0 && index < this.treeShadows.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeShadows.Length)
        {
            return this.treeShadows[step].bottomSprite;
        }

        return null;
    }

    public Sprite GetTreeShadowCornerSprite(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeShadowCornerSprite(index, step);
    }

    /// <summary>
    /// Corner piece of the tree shadow at index * 5 + step, or null.
    /// </summary>
    public Sprite GetTreeShadowCornerSprite(int index, int step)
    {
        if (index >= 0 && index < this.treeShadows.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeShadows.Length)
        {
            return this.treeShadows[step].cornerSprite;
        }

        return null;
    }

    public Vector2 GetTreeShadowCenterOffset(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeShadowCenterOffset(index, step);
    }

    /// <summary>
    /// Center offset of the same tree shadow element the center sprite getter reads, or
    /// Vector2.zero when out of range.
    /// </summary>
    public Vector2 GetTreeShadowCenterOffset(int index, int step)
    {
        if (index >= 0 && index < this.treeShadows.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeShadows.Length)
        {
            return this.treeShadows[step].centerOffset;
        }

        return Vector2.zero;
    }

    public Vector2 GetTreeShadowRightOffset(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeShadowRightOffset(index, step);
    }

    /// <summary>
    /// Right offset at index * 5 + step, or Vector2.zero.
    /// </summary>
    public Vector2 GetTreeShadowRightOffset(int index, int step)
    {
        if (index >= 0 && index < this.treeShadows.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeShadows.Length)
        {
            return this.treeShadows[step].rightOffset;
        }

        return Vector2.zero;
    }

    public Vector2 GetTreeShadowBottomOffset(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeShadowBottomOffset(index, step);
    }

    /// <summary>
    /// Bottom offset at index * 5 + step, or Vector2.zero.
    /// </summary>
    public Vector2 GetTreeShadowBottomOffset(int index, int step)
    {
        if (index >= 0 && index < this.treeShadows.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeShadows.Length)
        {
            return this.treeShadows[step].bottomOffset;
        }

        return Vector2.zero;
    }

    public Vector2 GetTreeShadowCornerOffset(World.BlockType blockType, int step)
    {
        int index = ConfigData.GetBlockTreeSpriteIndex(blockType);
        return GetTreeShadowCornerOffset(index, step);
    }

    /// <summary>
    /// Corner offset at index * 5 + step, or Vector2.zero.
    /// </summary>
    public Vector2 GetTreeShadowCornerOffset(int index, int step)
    {
        if (index >= 0 && index < this.treeShadows.Length)
        {
            step += index * 5;
        }

        if (step >= 0 && step < this.treeShadows.Length)
        {
            return this.treeShadows[step].cornerOffset;
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Picks the icon source by item type: block-like items use the block UI sprite with the given
    /// direction, seeds use the seed sprite, and wearables and weapons use the animation UI sprite.
    /// The direction is passed only for block-like items. Any other item type gives null.
    /// </summary>
    public Sprite GetSpriteForUI(PlayerData.InventoryKey key, BlockDirection blockDirection = BlockDirection.None)
    {
        switch (key.itemType)
        {
            case PlayerData.InventoryItemType.Block:
            case PlayerData.InventoryItemType.BlockBackground:
            case PlayerData.InventoryItemType.BlockWater:
            case PlayerData.InventoryItemType.Throwable:  // landmine icon for example
            case PlayerData.InventoryItemType.Consumable: // snowball for example
                return GetBlockUISprite(key.blockType, blockDirection);
            case PlayerData.InventoryItemType.Seed:
                return GetSeedSprite(key.blockType);
            case PlayerData.InventoryItemType.WearableItem:
            case PlayerData.InventoryItemType.Weapon:
                return GetAnimationUISprite(key.blockType);
        }

        return null;
    }

    /// <summary>
    /// Fixed slots: blocks and water share slot 0, and seed, weapon, wearable, throwable,
    /// consumable and background take slots 1 to 6. Any item type not in the switch also gets slot
    /// 0.
    /// </summary>
    public Sprite GetBlockImageBackground(PlayerData.InventoryItemType inventoryItemType)
    {
        switch (inventoryItemType)
        {
            case PlayerData.InventoryItemType.Block:
            case PlayerData.InventoryItemType.BlockWater:
                return this.blockImageBackgrounds[0];
            
            case PlayerData.InventoryItemType.Seed:
                return this.blockImageBackgrounds[1];
            
            case PlayerData.InventoryItemType.Weapon:
                return this.blockImageBackgrounds[2];

            case PlayerData.InventoryItemType.WearableItem:
                return this.blockImageBackgrounds[3];

            case PlayerData.InventoryItemType.Throwable:
                return this.blockImageBackgrounds[4];

            case PlayerData.InventoryItemType.Consumable:
                return this.blockImageBackgrounds[5];
            case PlayerData.InventoryItemType.BlockBackground:
                return this.blockImageBackgrounds[6];
        }

        return this.blockImageBackgrounds[0];
    }




    /// <summary>
    /// The number is the slot itself. Numbers not below the array's length give null.
    /// </summary>
    public Sprite GetStackNumberSprite(int number)
    {
        if (this.stackNumberSprites.Length > 0 && this.stackNumberSprites.Length > number)
        {
            return this.stackNumberSprites[number];
        }

        return null;
    }

    /// <summary>
    /// Linear search by reference. A sprite that isn't found returns 0, which can't be told apart
    /// from a match at slot 0.
    /// </summary>
    public int GetStackNumberBySprite(Sprite stackNumberSprite)
    {
        for (int i = 0; i < this.stackNumberSprites.Length; i++)
        {
            if (this.stackNumberSprites[i] == stackNumberSprite)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// A type no storage lists keeps a null material slot.
    /// </summary>
    public Material GetSharedMaterial(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;

        if (index >= 0 && blockSharedMaterials.Length > index - 1)
        {
            return blockSharedMaterials[index];
        }

        return null;
    }

    /// <summary>
    /// Read from the alternativeSharedMaterial the storage entry sets for the type; null when the
    /// type has none.
    /// </summary>
    public Material GetAlternativeSharedMaterial(World.BlockType blockType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        int index = (int)blockType;

        if (index >= 0 && blockAlternativeSharedMaterials.Length > index - 1)
        {
            return blockAlternativeSharedMaterials[index];
        }

        return null;
    }

    /// <summary>
    /// The getters may already have run MyStart before Unity calls Start. The flag stops the tables
    /// from being rebuilt.
    /// </summary>
    void Start()
    {
        if (!isStarted)
        {
            MyStart();
        }
    }

    /// <summary>
    /// Scratch fields shared by the animation getters. They carry no state between calls.
    /// </summary>
    int blockTypeIndexHelper;

    int hotSpotIndexHelper;

    int animationIndexHelper;

    /// <summary>
    /// Builds every block and animation lookup in one pass over the storages. Later entries for the
    /// same type replace earlier ones, so a type listed in two storages takes the values of the one
    /// that comes later in the list.
    /// </summary>
    void MyStart()
    {
        // The block tables are created only when ControllerHelper.blockSpriteStorages exists.
        if (ControllerHelper.blockSpriteStorages != null)
        {
            // Every block table has 750 slots, so each block type filled here must have an int
            // value below 750.
            blockUISprites = new Sprite[750];
            blockSprites = new Sprite[750][];
            blockEffectSprites = new Sprite[750][];
            blockShouldRotateEffectByDirection = new bool[750];
            blockAnotherStateSprites = new Sprite[750][];
            blockLightSprite = new Sprite[750];
            blockSpriteOffsets = new Vector2[750];
            blockEffectOffsets = new Vector2[750];
            blockLightOffsets = new Vector2[750];
            blockLightScaleFactors = new float[750];
            blockAlternativeSprites = new Sprite[750][];
            blockUseGenericShadow = new bool[750];
            blockShadows = new SpriteStorage.ShadowsArray[750][];
            blockSharedMaterials = new Material[750];
            blockAlternativeSharedMaterials = new Material[750];
            blockDirectionSprites = new SpriteStorage.DirectionSprites[750];

            // Each inner loop walks the same entry list and fills one table, so after the outer
            // loop every table holds the same set of types.
            for (int i = 0; i < ControllerHelper.blockSpriteStorages.Length; i++)
            {
                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockUISprites[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].uiSprite;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockSprites[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].sprites;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockEffectSprites[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].effectSprites;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockShouldRotateEffectByDirection[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].shouldRotateEffectByDirection;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockAnotherStateSprites[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].anotherStateSprites;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockLightSprite[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].lightSprite;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockSpriteOffsets[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockSpriteOffset;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockEffectOffsets[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].effectOffset;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockLightOffsets[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].lightOffset;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockLightScaleFactors[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].lightScaleFactor;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockAlternativeSprites[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].alternativeSprites;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockUseGenericShadow[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].useGenericShadow;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockShadows[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].shadows;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockSharedMaterials[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].sharedMaterial;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockAlternativeSharedMaterials[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].alternativeSharedMaterial;
                }

                for (int j = 0; j < ControllerHelper.blockSpriteStorages[i].blockSprites.Length; j++)
                {
                    blockDirectionSprites[(int)ControllerHelper.blockSpriteStorages[i].blockSprites[j].blockType] = ControllerHelper.blockSpriteStorages[i].blockSprites[j].directionSprites;
                }
            }
        }
        // The wearable tables are filled the same way, from ControllerHelper.animationStorages,
        // and are also sized 750.
        if (ControllerHelper.animationStorages != null)
        {
            animationUISprites = new Sprite[750];
            animationSprites = new Sprite[750][];
            animationPivots = new Vector2[750][];
            animationHotSpots = new AnimationHotSpots[750][];
            animationDefaultSpriteIndex = new int[750][];
            animationDefaultAlternativeSpriteIndex = new int[750][];
            animationSpritesIndex = new int[750][][][];
            for (int i = 0; i < ControllerHelper.animationStorages.Length; i++)
            {
                for (int j = 0; j < ControllerHelper.animationStorages[i].wearables.Length; j++)
                {
                    animationUISprites[(int)ControllerHelper.animationStorages[i].wearables[j].blockType] = ControllerHelper.animationStorages[i].wearables[j].uiSprite;
                    animationSprites[(int)ControllerHelper.animationStorages[i].wearables[j].blockType] = ControllerHelper.animationStorages[i].wearables[j].sprites;
                    animationPivots[(int)ControllerHelper.animationStorages[i].wearables[j].blockType] = ControllerHelper.animationStorages[i].wearables[j].pivots;

                    // Only wearables with at least one hot spot get hot spot, default index and
                    // frame tables. Others keep null slots, and the animation getters then return
                    // null or Vector2.zero.
                    if (ControllerHelper.animationStorages[i].wearables[j].animationHotSpots.Length > 0)
                    {
                        animationHotSpots[(int)ControllerHelper.animationStorages[i].wearables[j].blockType] = new AnimationHotSpots[ControllerHelper.animationStorages[i].wearables[j].animationHotSpots.Length];
                        // Both default index arrays have 34 slots indexed by hot spot value, so
                        // hot spot values must be below 34. Unlisted hot spots keep 0.
                        animationDefaultSpriteIndex[(int)ControllerHelper.animationStorages[i].wearables[j].blockType] = new int[34];

                        animationDefaultAlternativeSpriteIndex[(int)ControllerHelper.animationStorages[i].wearables[j].blockType] = new int[34];
                        animationSpritesIndex[(int)ControllerHelper.animationStorages[i].wearables[j].blockType] = new int[34][][];

                        for (int k = 0; k < ControllerHelper.animationStorages[i].wearables[j].animationHotSpots.Length; k++)
                        {
                            // animationHotSpots keeps the hot spots in listing order at position
                            // k, while the default indices are stored at the hot spot's own value.
                            animationHotSpots[(int)ControllerHelper.animationStorages[i].wearables[j].blockType][k] = ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animationHotSpot;
                            animationDefaultSpriteIndex[(int)ControllerHelper.animationStorages[i].wearables[j].blockType][(int)ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animationHotSpot] = ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].defaultSpriteIndex;
                            animationDefaultAlternativeSpriteIndex[(int)ControllerHelper.animationStorages[i].wearables[j].blockType][(int)ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animationHotSpot] = ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].defaultAlternativeSpriteIndex;

                            // A hot spot with animations gets a frame table of 73 slots indexed by
                            // animation value, so animation values must be below 73. Unlisted
                            // animations stay null and take the default branch in the getters.
                            if (ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animations.Length > 0)
                            {
                                animationSpritesIndex[(int)ControllerHelper.animationStorages[i].wearables[j].blockType][(int)ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animationHotSpot] = new int[73][];

                                for (int l = 0; l < ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animations.Length; l++)
                                {
                                    animationSpritesIndex[(int)ControllerHelper.animationStorages[i].wearables[j].blockType][(int)ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animationHotSpot][(int)ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animations[l].animation] = new int[ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animations[l].spriteIndex.Length];
                                    // The stored frame table is the storage's own spriteIndex
                                    // array, so changes to that array show up in later lookups.
                                    animationSpritesIndex[(int)ControllerHelper.animationStorages[i].wearables[j].blockType][(int)ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animationHotSpot][(int)ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animations[l].animation] = ControllerHelper.animationStorages[i].wearables[j].animationHotSpots[k].animations[l].spriteIndex;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Set only after both fills finish. An exception during a fill leaves it false, and the
        // next getter call runs MyStart again.
        this.isStarted = true;
    }
}
