/*
 * Keeps an inspector-edited table of familiar definitions, each holding sprites, pivots, offsets
 * and per-animation frame data, and keeps the object alive across scene loads while playing.
 * ExpandArrayWith appends one entry by rebuilding the familiars array. It goes through
 * DeepCopyArray, which calls DeepCopyArrayElement for every slot, so each entry and its nested
 * arrays become new objects instead of shared references. ExecuteInEditMode makes Awake and Start
 * run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FamiliarStorage : MonoBehaviour
{
    /// <summary>
    /// Serializable so the inspector can edit and save each entry. DeepCopyArrayElement copies
    /// these fields one by one, so a field added here without a matching copy line there is lost
    /// when the array is expanded.
    /// </summary>
    [System.Serializable]
    public class FamiliarArray
    {
        public string helper = "";
        public FamiliarType familiarType;
        public Sprite uiSprite;
        public Sprite[] sprites;
        public Vector2[] pivots;
        public Vector2 offset;
        public int defaultSpriteIndex;
        public Sprite eyeLidsSprite;
        public Vector2[] eyeLidsPivots;
        public int defaultEyeLidsSpriteIndex;
        public AnimationsArray[] animations;
    }

    [System.Serializable]
    public class AnimationsArray
    {
        public string helper = "";
        public FamiliarAnimationNames animation;
        public FamiliarAnimationNames nextAnimation;
        public bool loop;
        public int maxLoopCount; // num of times to loop before going to the next animation
        public bool playToEnd; // means it will not stop where a move is defined for the animation
        public int frameRate;
        public bool useEyeLidsBlink;
        /// <summary>
        /// DeepCopyArrayElement copies spriteIndex and frameCount separately, each at its own
        /// length, so nothing in this class forces them to the same length.
        /// </summary>
        public int[] spriteIndex;
        public int[] frameCount;
    }

    /// <summary>
    /// Set only by MyStart, which Start calls while this is still false.
    /// </summary>
    private bool isStarted;

    public FamiliarArray[] familiars;

    void Awake()
    {
        // Under ExecuteInEditMode, Awake also runs outside play mode, so DontDestroyOnLoad is
        // limited to play mode.
        if(Application.isPlaying == true)
        {
            DontDestroyOnLoad(this);
        }    
    }

    void Start()
    {
        if(isStarted == false)
        {
            MyStart();
        }
    }

    private void MyStart()
    {
        isStarted = true;
    }

    /// <summary>
    /// Appends familiarArray as the new last entry. Example with 3 entries: they are copied into
    /// temp, familiars becomes length 4, slots 0 to 2 get fresh copies from temp, and slot 3 gets
    /// the argument itself. The whole array is then copied once more, so slot 3 also ends up as a
    /// copy. A null familiars array, or any entry with a null nested array, throws, because the
    /// copies read .Length.
    /// </summary>
    public void ExpandArrayWith(FamiliarArray familiarArray)
    {
        FamiliarArray[] temp = new FamiliarArray[familiars.Length];

        DeepCopyArray(familiars, temp);
        familiars = new FamiliarArray[familiars.Length + 1];

        DeepCopyArray(temp, familiars);
        familiars[familiars.Length - 1] = familiarArray;

        temp = new FamiliarArray[familiars.Length];
        DeepCopyArray(familiars, temp);
        familiars = new FamiliarArray[familiars.Length];

        DeepCopyArray(temp, familiars);
    }

    /// <summary>
    /// Copies up to original.Length, so copyTo must be at least that long. Any extra slots in
    /// copyTo stay null.
    /// </summary>
    private void DeepCopyArray(FamiliarArray[] original, FamiliarArray[] copyTo)
    {
        for(int i = 0; i < original.Length; i++)
        {
            DeepCopyArrayElement(original[i], ref copyTo[i]);
        }
    }

    /// <summary>
    /// ref is needed because the method replaces copyTo with a new instance. Without it, the
    /// caller's array slot would keep its old value.
    /// </summary>
    public void DeepCopyArrayElement(FamiliarArray original, ref FamiliarArray copyTo)
    {
        copyTo = new FamiliarArray();

        copyTo.helper = original.helper;

        copyTo.familiarType = original.familiarType;
        copyTo.uiSprite = original.uiSprite;

        // The arrays are new, so resizing the copy's arrays leaves the original's alone. The
        // Sprite elements are the same object references, while Vector2 values are copied.
        copyTo.sprites = new Sprite[original.sprites.Length];
        for(int i = 0; i < original.sprites.Length; i++)
        {
            copyTo.sprites[i] = original.sprites[i];
        }

        copyTo.pivots = new Vector2[original.pivots.Length];
        for(int i = 0; i < original.pivots.Length; i++)
        {
            copyTo.pivots[i] = original.pivots[i];
        }

        copyTo.offset = original.offset;

        copyTo.defaultSpriteIndex = original.defaultSpriteIndex;
        copyTo.eyeLidsSprite = original.eyeLidsSprite;

        copyTo.eyeLidsPivots = new Vector2[original.eyeLidsPivots.Length];
        for(int i = 0; i < original.eyeLidsPivots.Length; i++)
        {
            copyTo.eyeLidsPivots[i] = original.eyeLidsPivots[i];
        }

        copyTo.defaultEyeLidsSpriteIndex = original.defaultEyeLidsSpriteIndex;

        copyTo.animations = new AnimationsArray[original.animations.Length];

        for(int i = 0; i < original.animations.Length; i++)
        {
            copyTo.animations[i] = new AnimationsArray();

            copyTo.animations[i].helper = original.animations[i].helper;
            copyTo.animations[i].animation = original.animations[i].animation;
            copyTo.animations[i].nextAnimation = original.animations[i].nextAnimation;
            copyTo.animations[i].loop = original.animations[i].loop;
            copyTo.animations[i].maxLoopCount = original.animations[i].maxLoopCount;
            copyTo.animations[i].playToEnd = original.animations[i].playToEnd;
            copyTo.animations[i].frameRate = original.animations[i].frameRate;
            copyTo.animations[i].useEyeLidsBlink = original.animations[i].useEyeLidsBlink;

            copyTo.animations[i].spriteIndex = new int[original.animations[i].spriteIndex.Length];
            for(int j = 0; j < original.animations[i].spriteIndex.Length; j++)
            {
                copyTo.animations[i].spriteIndex[j] = original.animations[i].spriteIndex[j];
            }

            copyTo.animations[i].frameCount = new int[original.animations[i].frameCount.Length];
            for(int j = 0; j < original.animations[i].frameCount.Length; j++)
            {
                copyTo.animations[i].frameCount[j] = original.animations[i].frameCount[j];
            }
        }
    }
}
