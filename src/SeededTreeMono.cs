/*
 * Drives a planted tree through timed growth stages. StartOrContinueGrowth stores the seed data
 * and runs CheckAndDoTreeGrowth. That method works out the stage from the current time against the
 * growth end time and duration. It then refreshes the stage sprites, coloring and shadows, and
 * publishes the tree's label to WorldItemTextStorage. While the tree is not ready, a coroutine
 * waits until the next quarter boundary and calls CheckAndDoTreeGrowth again, so the chain ends
 * only at ReadyForHarvesting. At that point the block images are shown and the label switches to
 * the harvest prompt.
 */
using UnityEngine;
using System;
using System.Collections;

public class SeededTreeMono : MonoBehaviour
{
    Transform myTransform;
    /// <summary>
    /// The underlying values 0 to 4 are also the stage index passed to the sprite, offset and
    /// leaf-animation lookups.
    /// </summary>
    public enum TreeGrowthSteps : byte { FirstStep = 0, SecondStep = 1, ThirdStep = 2, FourthStep = 3, ReadyForHarvesting = 4 }
    public SpriteRenderer spriteRendererTop;
    public SpriteRenderer spriteRendererBot;
    public SpriteRenderer spriteShadowCenter;
    public SpriteRenderer spriteShadowRight;
    public SpriteRenderer spriteShadowBottom;
    public SpriteRenderer spriteShadowCorner;
    public SpriteRenderer blockImageBackgroundSpriteRenderer;
    public SpriteRenderer blockImageSpriteRenderer;
    /// <summary>
    /// Set by StartOrContinueGrowth or SetSeedData. Every stage, label and map-position calculation
    /// reads it, so it must be set before growth starts.
    /// </summary>
    SeedData seedData;
    TreeGrowthSteps currentStep;
    /// <summary>
    /// Added to the background position when placing the block icon; the per-sprite centering
    /// offset from SetBlockImages is added on top.
    /// </summary>
    Vector3 blockImageOffsetFromBackground = new Vector3(0.021f, 0.021f, 0f);
    Vector3 blockImageOffsetCorrection = new Vector3(0.16f, 0.16f, 0f);
    /// <summary>
    /// Map-cell offsets of the right, lower and lower-right neighbours; the background at each
    /// decides whether the matching shadow piece shows. The bottom check against y &gt;= 0 in
    /// EnableShadows shows that y decreases downward.
    /// </summary>
    BasicTypes.Vector2i rightCheckOffset = new BasicTypes.Vector2i(1, 0);
    BasicTypes.Vector2i bottomCheckOffset = new BasicTypes.Vector2i(0, -1);
    BasicTypes.Vector2i cornerCheckOffset = new BasicTypes.Vector2i(1, -1);
    /// <summary>
    /// Scratch cell reused by EnableShadows for each neighbour lookup; it is always assigned before
    /// it is read, so its starting value never matters.
    /// </summary>
    BasicTypes.Vector2i checkPoint = new BasicTypes.Vector2i(1, -1);
    void Awake()
    {
        myTransform = transform;
    }
    /// <summary>
    /// Must be given the seed data before anything else, since every later step reads
    /// this.seedData. The flag applies only to this first pass; stages reached later through the
    /// coroutine always play the leaf animation.
    /// </summary>
    public void StartOrContinueGrowth(SeedData seedData, bool showTreeLeafsAnimation)
    {
        this.seedData = seedData;
        CheckAndDoTreeGrowth(showTreeLeafsAnimation);
    }
    /// <summary>
    /// The wait length is computed as soon as StartCoroutine runs the body, so it uses the step
    /// that CalculateCurrentStep has just set.
    /// </summary>
    IEnumerator WaitAndGrowInSteps(bool showTreeLeafsAnimation)
    {
        yield return new WaitForSeconds(CalculateWaitTimeInSecondsForNextGrowthStep());
        CheckAndDoTreeGrowth(showTreeLeafsAnimation);
    }
    /// <summary>
    /// Order matters: the step must be computed before the sprites are chosen and before the
    /// coroutine starts, because both read currentStep. A growing tree is listed with its end time
    /// and a ready tree with the harvest prompt. The text box and free-space refresh run in both
    /// cases.
    /// </summary>
    void CheckAndDoTreeGrowth(bool showTreeLeafsAnimation)
    {
        CalculateCurrentStep();
        UpdateTreeSprites(seedData.blockType, showTreeLeafsAnimation); 
        if (currentStep != TreeGrowthSteps.ReadyForHarvesting)
        {
            StartCoroutine(WaitAndGrowInSteps(true));
            WorldItemTextStorage.AddOrUpdateItem(seedData.position, TreeText(), seedData.growthEndTime);
        }
        else
        {
            WorldItemTextStorage.AddOrUpdateItem(seedData.position, TreeText(), PunchToHarvestText());
        }
        if (ControllerHelper.showWorldItemTextUI != null)
        {
            ControllerHelper.showWorldItemTextUI.ForceTextBoxUpdate(seedData.position);
        }
        ControllerHelper.freeSpaceController.ForceUpdate();
    }
    /// <summary>
    /// Worked example: for a 400 second growth, 150 seconds after its start gives 150 / 400 =
    /// 0.375, which lies in [0.25, 0.50) and gives SecondStep. Any time after the end is
    /// ReadyForHarvesting, and a time before the start counts as FirstStep.
    /// </summary>
    void CalculateCurrentStep()
    {
        DateTime now = JalvovikTime.Get();
        if (now > seedData.growthEndTime)
        {
            currentStep = TreeGrowthSteps.ReadyForHarvesting;
            return;
        }
        DateTime growthStart = seedData.growthEndTime.AddSeconds(-seedData.growthDurationInSeconds);
        if (now < growthStart)
        {
            currentStep = TreeGrowthSteps.FirstStep;
            return;
        }
        // The tick difference is cast to double so the ratio is a fraction and not an integer
        // division.
        double percentOfTimeElapsed = (now.Ticks - growthStart.Ticks) / (double)(seedData.growthEndTime.Ticks - growthStart.Ticks);
        if (percentOfTimeElapsed < 0.25)
        {
            currentStep = TreeGrowthSteps.FirstStep;
        }
        else if (percentOfTimeElapsed < 0.50)
        {
            currentStep = TreeGrowthSteps.SecondStep;
        }
        else if (percentOfTimeElapsed < 0.75)
        {
            currentStep = TreeGrowthSteps.ThirdStep;
        }
        else
        {
            currentStep = TreeGrowthSteps.FourthStep;
        }
    }
    /// <summary>
    /// Returns the whole seconds until the current stage's upper boundary: the start plus 25%, 50%
    /// or 75% of the duration, or the end time for FourthStep. For 400 seconds in SecondStep the
    /// boundary is start + 200 s, so at start + 150.3 s the wait is 49.7, rounded up to 50.
    /// Rounding up keeps the timer from firing before the boundary. ReadyForHarvesting leaves the
    /// offset at 0, but the coroutine is never started in that state.
    /// </summary>
    int CalculateWaitTimeInSecondsForNextGrowthStep()
    {
        DateTime growthStart = seedData.growthEndTime.AddSeconds(-seedData.growthDurationInSeconds);
        double secondsPast = 0;
        if (currentStep == TreeGrowthSteps.FirstStep) { secondsPast = 0.25 * seedData.growthDurationInSeconds; }
        else if (currentStep == TreeGrowthSteps.SecondStep) { secondsPast = 0.50 * seedData.growthDurationInSeconds; }
        else if (currentStep == TreeGrowthSteps.ThirdStep) { secondsPast = 0.75 * seedData.growthDurationInSeconds; }
        else if (currentStep == TreeGrowthSteps.FourthStep) { secondsPast = seedData.growthDurationInSeconds; }
        DateTime nextGrowthTime = growthStart.AddSeconds(secondsPast);
        return (int)Math.Ceiling((nextGrowthTime - JalvovikTime.Get()).TotalSeconds);
    }
    void UpdateTreeSprites(World.BlockType blockType, bool showTreeLeafsAnimation)
    {
        // The step cast to int indexes the per-type tables in genericStorage. The top part is
        // always set; the bottom part is optional.
        spriteRendererTop.sprite = ControllerHelper.genericStorage.GetTreeTop(blockType, (int)currentStep);
        spriteRendererTop.transform.localPosition = ControllerHelper.genericStorage.GetTreeTopOffset(blockType, (int)currentStep);

        // Expects a TreeColoring component on the same object. Its hue, saturation and lightness
        // fields are filled by reference from ConfigData and then applied.
        TreeColoring treeColoring = GetComponent<TreeColoring>();
        ConfigData.GetTreeHSLViaRef(blockType, ref treeColoring.hue, ref treeColoring.saturation, ref treeColoring.lightness);
        treeColoring.ChangeHSL();
        // A null bottom sprite for this stage disables the bottom renderer instead of leaving an
        // old sprite showing.
        if (ControllerHelper.genericStorage.GetTreeBot(blockType, (int)currentStep) != null)
        {
            spriteRendererBot.enabled = true;
            spriteRendererBot.sprite = ControllerHelper.genericStorage.GetTreeBot(blockType, (int)currentStep);
            spriteRendererBot.transform.localPosition = ControllerHelper.genericStorage.GetTreeBotOffset(blockType, (int)currentStep);
        }
        else
        {
            spriteRendererBot.enabled = false;
        }
        // With shadows on, each present shadow renderer gets its stage sprite and offset, and
        // EnableShadows then decides visibility. With shadows off the shadow objects are
        // destroyed, and the null checks make later passes skip them.
        if (ConfigData.useShadows)
        {
            if (spriteShadowCenter != null)
            {
                spriteShadowCenter.sprite = ControllerHelper.genericStorage.GetTreeShadowCenterSprite(blockType, (int)currentStep);
                spriteShadowCenter.transform.localPosition = ControllerHelper.genericStorage.GetTreeShadowCenterOffset(blockType, (int)currentStep);
            }
            if (spriteShadowRight != null)
            {
                spriteShadowRight.sprite = ControllerHelper.genericStorage.GetTreeShadowRightSprite(blockType, (int)currentStep);
                spriteShadowRight.transform.localPosition = ControllerHelper.genericStorage.GetTreeShadowRightOffset(blockType, (int)currentStep);
            }
            if (spriteShadowBottom != null)
            {
                spriteShadowBottom.sprite = ControllerHelper.genericStorage.GetTreeShadowBottomSprite(blockType, (int)currentStep);
                spriteShadowBottom.transform.localPosition = ControllerHelper.genericStorage.GetTreeShadowBottomOffset(blockType, (int)currentStep);
            }
            if (spriteShadowCorner != null)
            {
                spriteShadowCorner.sprite = ControllerHelper.genericStorage.GetTreeShadowCornerSprite(blockType, (int)currentStep);
                spriteShadowCorner.transform.localPosition = ControllerHelper.genericStorage.GetTreeShadowCornerOffset(blockType, (int)currentStep);
            }

            EnableShadows();
        }
        else
        {
            if (spriteShadowCenter != null) { Destroy(spriteShadowCenter.gameObject); }
            if (spriteShadowRight != null) { Destroy(spriteShadowRight.gameObject); }
            if (spriteShadowBottom != null) { Destroy(spriteShadowBottom.gameObject); }
            if (spriteShadowCorner != null) { Destroy(spriteShadowCorner.gameObject); }
        }
        if (showTreeLeafsAnimation)
        {
            // Receives the stage as its byte value, 0 to 4.
            ControllerHelper.particleManager.DoTreeLeafsAnimation(myTransform, (byte)currentStep); 
        }
        if (currentStep == TreeGrowthSteps.ReadyForHarvesting)
        {
            SetBlockImages();
        }
    }
    /// <summary>
    /// Each shadow piece shows only when it has a sprite and its cell has a background block. The
    /// cells are the tree's own cell for the center, x + 1 for the right, y - 1 for the bottom, and
    /// both for the corner. Neighbours past the right world edge or below row 0 count as having no
    /// background. It is public so visibility can be re-checked without redoing the sprites.
    /// </summary>
    public void EnableShadows()
    {
        if (ConfigData.useShadows)
        {
            if (spriteShadowCenter != null)
            {
                if (spriteShadowCenter.sprite == null)
                {
                    spriteShadowCenter.enabled = false;
                }
                else
                {
                    if (ControllerHelper.worldController.world.GetBlockBackgroundType(ControllerHelper.worldController.world.GetSeedMapPosition(seedData)) != World.BlockBackgroundType.None)
                    {
                        spriteShadowCenter.enabled = true;
                    }
                    else
                    {
                        spriteShadowCenter.enabled = false;
                    }
                }
            }
            if (spriteShadowRight != null)
            {
                if (spriteShadowRight.sprite == null)
                {
                    spriteShadowRight.enabled = false;
                }
                else
                {
                    checkPoint = ControllerHelper.worldController.world.GetSeedMapPosition(seedData) + rightCheckOffset;
                    if (checkPoint.x < ControllerHelper.worldController.world.worldSizeX && ControllerHelper.worldController.world.GetBlockBackgroundType(checkPoint) != World.BlockBackgroundType.None)
                    {
                        spriteShadowRight.enabled = true;
                    }
                    else
                    {
                        spriteShadowRight.enabled = false;
                    }
                }
            }
            if (spriteShadowBottom != null)
            {
                if (spriteShadowBottom.sprite == null)
                {
                    spriteShadowBottom.enabled = false;
                }
                else
                {
                    checkPoint = ControllerHelper.worldController.world.GetSeedMapPosition(seedData) + bottomCheckOffset;
                    if (checkPoint.y >= 0 && ControllerHelper.worldController.world.GetBlockBackgroundType(checkPoint) != World.BlockBackgroundType.None)
                    {
                        spriteShadowBottom.enabled = true;
                    }
                    else
                    {
                        spriteShadowBottom.enabled = false;
                    }
                }
            }
            if (spriteShadowCorner != null)
            {
                if (spriteShadowCorner.sprite == null)
                {
                    spriteShadowCorner.enabled = false;
                }
                else
                {
                    checkPoint = ControllerHelper.worldController.world.GetSeedMapPosition(seedData) + cornerCheckOffset;
                    if ((checkPoint.x < ControllerHelper.worldController.world.worldSizeX) && (checkPoint.y >= 0) && ControllerHelper.worldController.world.GetBlockBackgroundType(checkPoint) != World.BlockBackgroundType.None)
                    {
                        spriteShadowCorner.enabled = true;
                    }
                    else
                    {
                        spriteShadowCorner.enabled = false;
                    }
                }
            }
        }

    }
    /// <summary>
    /// Runs only once the tree is ready. Shows the block's icon over a background chosen by its
    /// inventory item type, and gives sprites with alpha their own sorting layer.
    /// </summary>
    void SetBlockImages()
    {
        blockImageBackgroundSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockImageBackground(ConfigData.GetBlockTypeInventoryItemType(seedData.blockType));
        blockImageSpriteRenderer.sprite = ControllerHelper.genericStorage.GetSpriteForUI(new PlayerData.InventoryKey(seedData.blockType, ConfigData.GetBlockTypeInventoryItemType(seedData.blockType)), BlockDirection.None);
        blockImageBackgroundSpriteRenderer.sortingLayerName = BlockSortingLayerType.TreeBlockImageBackground.ToString();
        if (ConfigData.GetSpriteContainsAlpha(seedData.blockType))
        {
            blockImageSpriteRenderer.sortingLayerName = BlockSortingLayerType.TreeBlockImageWithAlpha.ToString();
        }
        else
        {
            blockImageSpriteRenderer.sortingLayerName = BlockSortingLayerType.TreeBlockImage.ToString();
        }
        blockImageBackgroundSpriteRenderer.gameObject.SetActive(true);
        blockImageSpriteRenderer.gameObject.SetActive(true);

        // Centers the icon on a 32-pixel box, where 16 is half of 32. A 20-pixel-wide sprite gives
        // xOffset 16 - 10 = 6, which becomes 6 * 0.01 * 0.35 = 0.021 units; a 32-pixel sprite
        // gives 0. A missing sprite leaves both offsets at 0.
        blockImageBackgroundSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetTreeBlockImagePosition(ConfigData.GetBlockTreeSpriteIndex(seedData.blockType));
        int xOffset = 0;
        int yOffset = 0;
        if (blockImageSpriteRenderer.sprite != null)
        {
            xOffset = 16 - (int)(blockImageSpriteRenderer.sprite.rect.width / 2);
        }
        if (blockImageSpriteRenderer.sprite != null)
        {
            yOffset = 16 - (int)(blockImageSpriteRenderer.sprite.rect.height / 2);
        }
        blockImageSpriteRenderer.transform.localPosition = blockImageBackgroundSpriteRenderer.transform.localPosition + blockImageOffsetFromBackground + (new Vector3(xOffset * 0.01f, yOffset * 0.01f, 0f) * 0.35f);
    }

    public SeedData GetSeedData() { return seedData; }
    /// <summary>
    /// Replaces the data without recomputing the step or the sprites.
    /// </summary>
    public void SetSeedData(SeedData seedData) { this.seedData = seedData; }
    /// <summary>
    /// Label used for the tree in WorldItemTextStorage at every stage.
    /// </summary>
    string TreeText()
    {
        return TextManager.GetBlockTypeName(seedData.blockType) + " Tree";
    }
    string PunchToHarvestText()
    {
        return TextManager.GetText("Punch to harvest");
    }
}
