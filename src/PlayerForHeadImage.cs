/*
 * Builds the head-only picture of a player on a custom head animator and its sprite renderers:
 * animation hot spots, gender-specific eyelids, tinted colors, the face animation and pupil
 * positions. PlayHeadAnimation is the main entry. It runs Init once to find the wrapper and head
 * animator children and to cache the pupil and eyelid renderers, then applies everything in turn.
 * The four color setters all write through the shared tempMaterialPropertyBlock, which
 * UpdateSkinColor or PlayHeadAnimation creates first. SetPlayerRenderOrder, SetPupils and
 * SetAnimationHotSpot read fields that Init fills, so they rely on PlayHeadAnimation having run
 * once.
 */
using UnityEngine;

public class PlayerForHeadImage:MonoBehaviour
{
    GameObject myGameObject;
    Transform myTransform;

    GameObject wrapper;

    public Transform pupilLeft;
    public Transform pupilRight;
    /// <summary>
    /// Local positions captured in Init; SetPupils adds the offsets to these each time, so offsets
    /// replace each other instead of piling up.
    /// </summary>
    Vector2 pupilLeftOriginalPosition;
    Vector2 pupilRightOriginalPosition;
    /// <summary>
    /// Filled by Player.SetPupilOffset through ref parameters on each SetPupils call.
    /// </summary>
    Vector2 pupilLeftOffset;
    Vector2 pupilRightOffset;
    /// <summary>
    /// Set by either SetPupilsDirection overload and used only on the next SetPupils call.
    /// </summary>
    public Player.Direction pupilLeftDirection;
    public Player.Direction pupilRightDirection;
    SpriteRenderer pupilLeftSpriteRenderer;
    SpriteRenderer pupilRightSpriteRenderer;

    PlayerData.Gender gender;

    public GameObject eyeLashes;
    public GameObject eyeLids;
    SpriteRenderer eyeLidsSpriteRendererMale;
    SpriteRenderer eyeLidsSpriteRendererFemale;

    public SpriteRenderer eyebrowsHueSatBrightSpriteRenderer;
    public SpriteRenderer[] skinHueSatBrightSpriteRenderers;
    public SpriteRenderer eyeballsHueSatBrightSpriteRenderer;
    public SpriteRenderer[] otherHueSatBrightSpriteRenderers;

    /// <summary>
    /// Last value applied to each renderer group; every setter compares the incoming value with its
    /// cached one and skips all renderer writes when they are equal.
    /// </summary>
    HueSaturationBrightnessTint currentEyebrowsHueSaturationBrightness = new HueSaturationBrightnessTint(-666, -666, -666);
    HueSaturationBrightnessTint currentSkinHueSaturationBrightness = new HueSaturationBrightnessTint(-666, -666, -666);
    HueSaturationBrightnessTint currentEyeballsHueSaturationBrightness = new HueSaturationBrightnessTint(-666, -666, -666);
    HueSaturationBrightnessTint currentOtherHueSaturationBrightness = new HueSaturationBrightnessTint(-666, -666, -666);

    public MaterialPropertyBlock tempMaterialPropertyBlock;

    /// <summary>
    /// Base orders that SetPlayerRenderOrder shifts per level.
    /// </summary>
    int pupilsOriginalOrderInLayer = 54;
    int eyeLidsOriginalOrderInLayer = 63;

    bool isInited = false;

    /// <summary>
    /// Raised by SetPlayerRenderOrder; this class never clears it.
    /// </summary>
    public bool setPlayerRenderOrderFlag = false;

    AnimatorJalvovik playerHeadAnimator;

    void Init ()
    {
        myGameObject = gameObject;
        myTransform = transform;

        // Transform.Find returns null for a missing path, so both lookups need these children to
        // exist or Init throws.
        wrapper = myTransform.Find (ConfigData.playerWrapper).gameObject;

        playerHeadAnimator = myTransform.Find (ConfigData.playerHead).GetComponent <AnimatorJalvovik> ();

        // Pupils are optional; when either is unassigned nothing pupil-related is cached and
        // SetPupils skips moving them.
        if (pupilLeft != null && pupilRight != null) {
            pupilLeftSpriteRenderer = pupilLeft.GetComponent <SpriteRenderer> ();
            pupilRightSpriteRenderer = pupilRight.GetComponent <SpriteRenderer> ();
            pupilLeftOriginalPosition = pupilLeft.localPosition;
            pupilRightOriginalPosition = pupilRight.localPosition;
            // Initial order comes from Player's static value, not from this class's own base
            // field.
            pupilLeftSpriteRenderer.sortingOrder = Player.pupilsOriginalOrderInLayer;
            pupilRightSpriteRenderer.sortingOrder = Player.pupilsOriginalOrderInLayer;
        }

        // Both Male and Female children are required; otherwise the eyelid renderers stay null and
        // SetGender leaves eyelids alone.
        if (eyeLids != null && eyeLids.transform.Find ("Male") != null && eyeLids.transform.Find ("Female") != null) {
            eyeLidsSpriteRendererMale = eyeLids.transform.Find ("Male").GetComponent <SpriteRenderer> ();
            eyeLidsSpriteRendererFemale = eyeLids.transform.Find ("Female").GetComponent <SpriteRenderer> ();
            eyeLidsSpriteRendererMale.sortingOrder = Player.eyeLidsOriginalOrderInLayer;
            eyeLidsSpriteRendererFemale.sortingOrder = Player.eyeLidsOriginalOrderInLayer;
        }

        isInited = true;
    }

    public void UpdateSkinColor (PlayerData playerData)
    {   
        if (playerData != null) {
            
            // A fresh block is made before the setters, which all read into and write from it.
            tempMaterialPropertyBlock = new MaterialPropertyBlock ();
            SetPlayerSkinHueSatBright (ConfigData.GetSkinColor (playerData.skinColorIndex));
            SetPlayerEyebrowsHueSatBright (ConfigData.GetEyebrowsColor (playerData.skinColorIndex));

            // Eyeballs and other parts always get the fixed normal colors, whatever the skin
            // index.
            SetPlayerEyeballsHueSatBright (ConfigData.playerNormalEyeballsHueSatBright);
            SetPlayerOtherHueSatBright (ConfigData.playerNormalOtherHueSatBright);
        }
    }

    /// <summary>
    /// Each array index is cast to an AnimationHotSpots value, so hotSpotsBlockTypes must be
    /// ordered like the enum: entry 2 goes to (AnimationHotSpots)2.
    /// </summary>
    public void SetAnimationHotSpots (PlayerData playerData)
    {
        if (playerData != null) {
            bool setHotSpot = false;
            for (int i = 0; i < playerData.hotSpotsBlockTypes.Length; i++)
            {
                if (!ControllerHelper.networkClient.isActiveAndEnabled)
                {
                    setHotSpot = true;
                }
                else
                {
                    setHotSpot = true;
                }

                if (setHotSpot)
                {
                    SetAnimationHotSpot((AnimationHotSpots)i, playerData.hotSpotsBlockTypes[i]);
                }
            }
        }
    }

    public void SetPlayerRenderOrder (int level)
    {
        // Example: level 2 with an add of 10 moves pupils from 54 to 74 and eyelids from 63 to 83;
        // level 0 restores the base orders.
        pupilLeftSpriteRenderer.sortingOrder = pupilsOriginalOrderInLayer + level * ConfigData.playerSortingOrderLevelAdd;
        pupilRightSpriteRenderer.sortingOrder = pupilsOriginalOrderInLayer + level * ConfigData.playerSortingOrderLevelAdd;
        eyeLidsSpriteRendererMale.sortingOrder = eyeLidsOriginalOrderInLayer + level * ConfigData.playerSortingOrderLevelAdd;
        eyeLidsSpriteRendererFemale.sortingOrder = eyeLidsOriginalOrderInLayer + level * ConfigData.playerSortingOrderLevelAdd;
        // The animator shifts its own sprites by the same level.
        playerHeadAnimator.SetSortingLayerOrder (level);
        setPlayerRenderOrderFlag = true;
    }

    public void SetPupilsDirection (Player.Direction directionLeft, Player.Direction directionRight)
    {
        pupilLeftDirection = directionLeft;
        pupilRightDirection = directionRight;
    }

    public void SetPupilsDirection (Player.Direction direction)
    {
        pupilLeftDirection = direction;
        pupilRightDirection = direction;
    }

    /// <summary>
    /// While the animator reports its not-near-enough face animation, pupils keep their last
    /// positions.
    /// </summary>
    public void SetPupils (PlayerData playerData)
    {
        if (!playerHeadAnimator.GetNotNearEnoughFaceAnimationIsOn ()) {
            // Offsets depend on the current animation, the block on the FunctionalHead hot spot
            // (None when playerData is null) and both directions.
            Player.SetPupilOffset (playerHeadAnimator.GetCurrentAnimation (), playerData != null?playerData.GetPlayerHotSpot ((int)AnimationHotSpots.FunctionalHead):World.BlockType.None, pupilLeftDirection, pupilRightDirection, ref pupilLeftOffset, ref pupilRightOffset);

            if (pupilLeft != null && pupilRight != null) {
                pupilLeft.localPosition = pupilLeftOriginalPosition + pupilLeftOffset;
                pupilRight.localPosition = pupilRightOriginalPosition + pupilRightOffset;
            }
        }
    }

    /// <summary>
    /// Hot spots, gender and colors are applied before Play, and pupils last so their offsets use
    /// the animation just started.
    /// </summary>
    public void PlayHeadAnimation (PlayerData playerData)
    {
        if (!isInited) {
            Init ();
        }
        SetAnimationHotSpots (playerData);
        SetGender (playerData);
        UpdateSkinColor (playerData);

        if (playerData != null) {
            tempMaterialPropertyBlock = new MaterialPropertyBlock();
            SetPlayerSkinHueSatBright (ConfigData.GetSkinColor (playerData.skinColorIndex));
            SetPlayerEyebrowsHueSatBright (ConfigData.GetEyebrowsColor (playerData.skinColorIndex));

            SetPlayerEyeballsHueSatBright (ConfigData.playerNormalEyeballsHueSatBright);
            SetPlayerOtherHueSatBright (ConfigData.playerNormalOtherHueSatBright);
        }

        // The stored default face animation is used only when the Mask hot spot block allows it;
        // null data or any other mask falls back to the fixed head animation.
        if (playerData != null && ConfigData.ShouldChangeHeadAnimationByMask (playerData.GetPlayerHotSpot ((int)AnimationHotSpots.Mask))) {
            playerHeadAnimator.Play (ConfigData.GetFaceAnimation (playerData.defaultFaceAnimationIndex), 0f, 0f, 0f, 0);
        } else {
            playerHeadAnimator.Play (ConfigData.playerHeadAnimationWhenMaskShouldNotChangeIt, 0f, 0f, 0f, 0);
        }
        SetPupils (playerData);
    }

    public void SetAnimationHotSpot (AnimationHotSpots animationHotSpot, World.BlockType blockType)
    {
            SetAnimationHotSpotHelper (playerHeadAnimator, animationHotSpot, blockType);
    }

    /// <summary>
    /// Every animator slot tagged with the given hot spot is retyped, so duplicate tags all change
    /// and an absent tag changes nothing.
    /// </summary>
    void SetAnimationHotSpotHelper (AnimatorJalvovik animatorJalvovik, AnimationHotSpots animationHotSpot, World.BlockType blockType)
    {
        for (int i = 0; i < animatorJalvovik.animationHotSpots.Length; i++) {
            if (animatorJalvovik.animationHotSpots [i] == animationHotSpot) {
                animatorJalvovik.ChangeHotSpotBlockType (i, blockType);
            }
        }
    }

    /// <summary>
    /// Null playerData changes nothing; a gender outside the two cases updates the animator but
    /// leaves both eyelid renderers as they were.
    /// </summary>
    public void SetGender (PlayerData playerData)
    {
        if (playerData != null) {
            gender = playerData.gender;
            if (playerHeadAnimator != null) {
                playerHeadAnimator.SetGender (playerData.gender);
            }
            if (eyeLids != null && eyeLidsSpriteRendererMale != null && eyeLidsSpriteRendererFemale != null) {
                switch (playerData.gender) {
                case PlayerData.Gender.Male:
                    eyeLidsSpriteRendererMale.enabled = true;
                    eyeLidsSpriteRendererFemale.enabled = false;
                    break;
                case PlayerData.Gender.Female:
                    eyeLidsSpriteRendererMale.enabled = false;
                    eyeLidsSpriteRendererFemale.enabled = true;
                    break;
                }
            }
        }
    }

    public void SetPlayerEyebrowsHueSatBright (HueSaturationBrightnessTint hueSaturationBrightness)
    {
        if (currentEyebrowsHueSaturationBrightness != hueSaturationBrightness) {
            // The renderer's current block is read first so its other properties survive; the tint
            // goes to the shader as _Color while the renderer color gets the HSL-converted value.
            eyebrowsHueSatBrightSpriteRenderer.GetPropertyBlock (tempMaterialPropertyBlock);
            tempMaterialPropertyBlock.SetColor ("_Color", hueSaturationBrightness.tintColor);
            eyebrowsHueSatBrightSpriteRenderer.SetPropertyBlock (tempMaterialPropertyBlock);
            eyebrowsHueSatBrightSpriteRenderer.color = Functions.HSLToColor (hueSaturationBrightness.hue, hueSaturationBrightness.saturation, hueSaturationBrightness.brightness);
            currentEyebrowsHueSaturationBrightness = hueSaturationBrightness;
        }
    }

    public void SetPlayerSkinHueSatBright (HueSaturationBrightnessTint hueSaturationBrightness)
    {
        // Every skin renderer gets the same tint and color, and the cache updates once after the
        // loop; an empty array still updates the cache.
        if (currentSkinHueSaturationBrightness != hueSaturationBrightness) {
            for (int i = 0; i < skinHueSatBrightSpriteRenderers.Length; i++) {
                skinHueSatBrightSpriteRenderers [i].GetPropertyBlock (tempMaterialPropertyBlock);
                tempMaterialPropertyBlock.SetColor ("_Color", hueSaturationBrightness.tintColor);
                skinHueSatBrightSpriteRenderers [i].SetPropertyBlock (tempMaterialPropertyBlock);
                skinHueSatBrightSpriteRenderers [i].color = Functions.HSLToColor (hueSaturationBrightness.hue, hueSaturationBrightness.saturation, hueSaturationBrightness.brightness);
            }
            currentSkinHueSaturationBrightness = hueSaturationBrightness;
        }
    }

    public void SetPlayerEyeballsHueSatBright (HueSaturationBrightnessTint hueSaturationBrightness)
    {
        if (currentEyeballsHueSaturationBrightness != hueSaturationBrightness) {
            eyeballsHueSatBrightSpriteRenderer.GetPropertyBlock (tempMaterialPropertyBlock);
            tempMaterialPropertyBlock.SetColor ("_Color", hueSaturationBrightness.tintColor);
            eyeballsHueSatBrightSpriteRenderer.SetPropertyBlock (tempMaterialPropertyBlock);
            eyeballsHueSatBrightSpriteRenderer.color = Functions.HSLToColor (hueSaturationBrightness.hue, hueSaturationBrightness.saturation, hueSaturationBrightness.brightness);
            currentEyeballsHueSaturationBrightness = hueSaturationBrightness;
        }
    }

    public void SetPlayerOtherHueSatBright (HueSaturationBrightnessTint hueSaturationBrightness)
    {
        if (currentOtherHueSaturationBrightness != hueSaturationBrightness) {
            for (int i = 0; i < otherHueSatBrightSpriteRenderers.Length; i++) {
                // Unlike the other groups, these renderers get the tint only as their plain color,
                // with no property block.
                otherHueSatBrightSpriteRenderers [i].color = hueSaturationBrightness.tintColor;
            }
            currentOtherHueSaturationBrightness = hueSaturationBrightness;
        }
    }
}
