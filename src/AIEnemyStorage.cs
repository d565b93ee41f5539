/*
 * Holds the sprites, pivots, eye-lid data, offsets and animation settings of each enemy type as
 * serialized arrays, and keeps itself alive across scene loads while playing. ExpandArrayWith
 * appends one AIEnemyArray by rebuilding aiEnemies from deep copies, so no element shares arrays
 * with the object passed in or with the previous array. ExecuteInEditMode makes Awake and Start
 * run outside play mode too.
 */
using System;
using UnityEngine;

/// <summary>
/// Store all data for ai enemies
/// </summary>
[ExecuteInEditMode]
public class AIEnemyStorage : MonoBehaviour
{
    #region Variables
    private bool isStarted;

    public AIEnemyArray[] aiEnemies;
    #endregion

    #region Functions
    private void Awake()
    {
        // DontDestroyOnLoad is called only in play mode, because Awake also runs in the editor
        // here.
        if (Application.isPlaying)
        {
            DontDestroyOnLoad(this);
        }
    }

    private void Start()
    {
        if (!isStarted)
        {
            MyStart();
        }
    }

    private void MyStart()
    {
        isStarted = true;
    }

    /// <summary>
    /// Appends aiEnemyArray and rebuilds every element as a fresh deep copy. The first round copies
    /// the old entries into an array one longer, the new entry goes into the last slot by
    /// reference, and the second round deep-copies the whole array again, so the stored entry no
    /// longer shares arrays with the caller's object. Requires aiEnemies and the sprite, pivot,
    /// eye-lid pivot and animation arrays of every element to be non-null.
    /// </summary>
    public void ExpandArrayWith(AIEnemyArray aiEnemyArray)
    {
        AIEnemyArray[] tempAiEnemies = new AIEnemyArray[aiEnemies.Length];

        DeepCopyArray(aiEnemies, tempAiEnemies);

        aiEnemies = new AIEnemyArray[aiEnemies.Length + 1];

        DeepCopyArray(tempAiEnemies, aiEnemies);

        aiEnemies[aiEnemies.Length - 1] = aiEnemyArray;

        tempAiEnemies = new AIEnemyArray[aiEnemies.Length];

        DeepCopyArray(aiEnemies, tempAiEnemies);

        aiEnemies = new AIEnemyArray[aiEnemies.Length];

        DeepCopyArray(tempAiEnemies, aiEnemies);
    }

    /// <summary>
    /// Copies original.Length elements, so copyTo must be at least that long; extra slots keep
    /// their values, which is how the last slot of the longer array stays null until
    /// ExpandArrayWith fills it.
    /// </summary>
    private void DeepCopyArray(AIEnemyArray[] original, AIEnemyArray[] copyTo)
    {
        for (int i = 0; i < original.Length; i++)
        {
            DeepCopyArrayElement(original[i], ref copyTo[i]);
        }
    }

    /// <summary>
    /// Replaces copyTo with a new object whose arrays are new but hold the same values; Sprite
    /// entries stay references to the same objects. Each nested AnimationsArray is a class, so a
    /// new instance is built per element.
    /// </summary>
    public void DeepCopyArrayElement(AIEnemyArray original, ref AIEnemyArray copyTo)
    {
        copyTo = new AIEnemyArray();

        copyTo.helper = original.helper;
        copyTo.aiEnemyType = original.aiEnemyType;
        copyTo.uiSprite = original.uiSprite;

        copyTo.sprites = new Sprite[original.sprites.Length];
        for (int j = 0; j < original.sprites.Length; j++)
        {
            copyTo.sprites[j] = original.sprites[j];
        }

        copyTo.pivots = new Vector2[original.pivots.Length];
        for (int j = 0; j < original.pivots.Length; j++)
        {
            copyTo.pivots[j] = original.pivots[j];
        }

        copyTo.offset = original.offset;
        copyTo.defaultSpriteIndex = original.defaultSpriteIndex;
        copyTo.eyeLidsSprite = original.eyeLidsSprite;

        copyTo.eyeLidsPivots = new Vector2[original.eyeLidsPivots.Length];
        for (int j = 0; j < original.eyeLidsPivots.Length; j++)
        {
            copyTo.eyeLidsPivots[j] = original.eyeLidsPivots[j];
        }

        copyTo.defaultEyeLidsSpriteIndex = original.defaultEyeLidsSpriteIndex;

        copyTo.animations = new AnimationsArray[original.animations.Length];
        for (int j = 0; j < original.animations.Length; j++)
        {
            copyTo.animations[j] = new AnimationsArray();
            copyTo.animations[j].helper = original.animations[j].helper;
            copyTo.animations[j].animation = original.animations[j].animation;
            copyTo.animations[j].nextAnimation = original.animations[j].nextAnimation;
            copyTo.animations[j].loop = original.animations[j].loop;
            copyTo.animations[j].maxLoopCount = original.animations[j].maxLoopCount;
            copyTo.animations[j].playToEnd = original.animations[j].playToEnd;
            copyTo.animations[j].frameRate = original.animations[j].frameRate;
            copyTo.animations[j].useEyeLidsBlink = original.animations[j].useEyeLidsBlink;

            copyTo.animations[j].spriteIndex = new int[original.animations[j].spriteIndex.Length];
            for (int k = 0; k < original.animations[j].spriteIndex.Length; k++)
            {
                copyTo.animations[j].spriteIndex[k] = original.animations[j].spriteIndex[k];
            }

            copyTo.animations[j].frameCount = new int[original.animations[j].frameCount.Length];
            for (int k = 0; k < original.animations[j].frameCount.Length; k++)
            {
                copyTo.animations[j].frameCount[k] = original.animations[j].frameCount[k];
            }

            copyTo.animations[j].soundType = new AudioManager.SoundType[original.animations[j].soundType.Length];
            for (int k = 0; k < original.animations[j].soundType.Length; k++)
            {
                copyTo.animations[j].soundType[k] = original.animations[j].soundType[k];
            }
        }
    }
    #endregion

    #region Serializable
    /// <summary>
    /// A class, so DeepCopyArrayElement must create each entry anew rather than copy it by
    /// assignment.
    /// </summary>
    [Serializable]
    public class AIEnemyArray
    {
        #region Helpers
        public string helper = string.Empty;
        #endregion

        #region General
        public AIEnemyType aiEnemyType;

        public Sprite uiSprite;
        #endregion

        #region Body sprites
        public Sprite[] sprites;
        public Vector2[] pivots;
        public Vector2 offset;
        public int defaultSpriteIndex;
        #endregion

        #region Eye lids sprites
        public Sprite eyeLidsSprite;
        public Vector2[] eyeLidsPivots;
        public int defaultEyeLidsSpriteIndex;
        #endregion

        #region Animations
        public AnimationsArray[] animations;
        #endregion
    }

    /// <summary>
    /// Editable settings for one animation of an enemy type; unlike the animator's struct of the
    /// same name, this is a class, and DeepCopyArrayElement builds each one anew.
    /// </summary>
    [Serializable]
    public class AnimationsArray
    {
        #region Helpers
        public string helper = string.Empty;
        #endregion

        #region General
        public AIEnemyAnimationAnimationNames animation;
        public AIEnemyAnimationAnimationNames nextAnimation;
        public bool loop;
        public int maxLoopCount;
        public bool playToEnd;
        public int frameRate;

        public bool useEyeLidsBlink;
        #endregion

        #region Frames
        public int[] spriteIndex;
        public int[] frameCount;
        #endregion

        #region Sounds
        public AudioManager.SoundType[] soundType;
        #endregion
    }
    #endregion
}
