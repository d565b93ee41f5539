/*
 * Builds the bonus grand prize object on one map cell, lists the block types that let hits pass
 * through, and delays the loading screen shown when heading to another world.
 * InstantiateBonusGrandPrize loads a prefab and registers it in blockGameObjects and
 * blockSpriteTransforms at the cell. It then fills either the seed sprite or the block sprite from
 * the VipItem5 daily bonus reward, and places the object at the cell's world point. The show and
 * cancel methods start and stop one coroutine by its string name, so the loading screen appears
 * only if no cancel comes within 0.3 seconds.
 */
using UnityEngine;
using BasicTypes;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kernys.Bson;

public partial class WorldController : MonoBehaviour {
    //In x/y order to match BlockType i.e. LockBorders32Top is 32
    private enum LockEffectiveAreaType
    {
        /// <summary>
        /// Members take implicit values from 0 upward, so inserting or reordering one shifts every
        /// later value; END_OF_ENUM equals the number of border kinds before it, 44.
        /// </summary>
        LockBorders22Top,
        LockBorders22Right,
        LockBorders22Bottom,
        LockBorders22Left,
        LockBorders25TopRight,
        LockBorders25TopLeft,
        LockBorders25RightBottom,
        LockBorders25RightTop,
        LockBorders25BottomLeft,
        LockBorders25BottomRight,
        LockBorders25LeftTop,
        LockBorders25LeftBottom,
        LockBorders27TopRight,
        LockBorders27TopLeft,
        LockBorders27RightBottom,
        LockBorders27RightTop,
        LockBorders27BottomLeft,
        LockBorders27BottomRight,
        LockBorders27LeftTop,
        LockBorders27LeftBottom,
        LockBorders28Top,
        LockBorders28Right,
        LockBorders28Bottom,
        LockBorders28Left,
        LockBorders30TopRight,
        LockBorders30TopLeft,
        LockBorders30RightBottom,
        LockBorders30RightTop,
        LockBorders30BottomLeft,
        LockBorders30BottomRight,
        LockBorders30LeftTop,
        LockBorders30LeftBottom,
        LockBorders32Top,
        LockBorders32Right,
        LockBorders32Bottom,
        LockBorders32Left,
        LockBordersCornerInRightTop,
        LockBordersCornerInRightBottom,
        LockBordersCornerInLeftBottom,
        LockBordersCornerInLeftTop,
        LockBordersCornerOutRightTop,
        LockBordersCornerOutRightBottom,
        LockBordersCornerOutLeftBottom,
        LockBordersCornerOutLeftTop,
        END_OF_ENUM
    }


    // ----------------------------------------------------------------------------
    // ----------------------------------------------------------------------------
    // ----------------------------------------------------------------------------
    // ----------------------------------------------------------------------------

    void InstantiateBonusGrandPrize(int x, int y) {
        GameObject go;        
        GameObject blockSpriteParent;
        GameObject seedSpriteParent;
        SpriteRenderer blockSpriteRenderer;
        SpriteRenderer blockSpriteShadowRenderer;
        SpriteRenderer seedSpriteRenderer;
        SpriteRenderer seedSpriteShadowRenderer;
        float rewardSpriteScaleWithoutSeed = 0.7f;
        Vector3 rewardSeedSpritePosition = new Vector3(0.4f, 0.05f, 0.0f);
        Vector3 rewardSpritePosition = new Vector3(0.48f, 0.12f, 0.0f);
        Vector3 shadowSpritePosition = new Vector3(0.01f, -0.01f, 0.0f);

        // The object is created at the origin and is moved to its cell only at the end, after its
        // sprites are arranged.
        go = Instantiate(Resources.Load("Prefabs/BonusGrandPrize") as GameObject, Vector3.zero, Quaternion.identity) as GameObject; 
        go.name = ConfigData.bonusGrandPrizeName;
        go.transform.SetParent(blockLayer.transform);
        // Writing into the per-cell arrays replaces whatever reference was stored at [x, y]; the
        // final positioning step reads the transform back from blockSpriteTransforms.
        blockGameObjects[x, y] = go;
        blockSpriteTransforms[x, y] = go.transform;

        {
            // The reward shown is the one for the VipItem5 roll, not anything passed in; its
            // itemType picks the seed branch or the block branch below.
            var config = RollDailyBonus.GetRewardInventoryKey(DailyBonusRollId.VipItem5);
            blockSpriteParent = go.transform.Find("BlockSprite").gameObject;
            seedSpriteParent = go.transform.Find("SeedSprite").gameObject;

            blockSpriteRenderer = blockSpriteParent.GetComponent<SpriteRenderer>();
            blockSpriteShadowRenderer = blockSpriteParent.transform.Find("Shadow").GetComponent<SpriteRenderer>();
            seedSpriteRenderer = seedSpriteParent.GetComponent<SpriteRenderer>();
            seedSpriteShadowRenderer = seedSpriteParent.transform.Find("Shadow").GetComponent<SpriteRenderer>();

            // For seeds only the seed child is active, tinted by the HSL values ConfigData gives
            // for the block type; the shadow reuses the same sprite and sorting layer but keeps
            // its own small offset.
            if (config.itemType == PlayerData.InventoryItemType.Seed)
            {
                blockSpriteParent.SetActive(false);
                seedSpriteParent.SetActive(true);

                seedSpriteRenderer.sprite = ControllerHelper.genericStorage.GetSeedSprite(config.blockType);
                seedSpriteShadowRenderer.sprite = seedSpriteRenderer.sprite;

                int h = 0;
                int s = 0;
                int l = 0;
                ConfigData.GetSeedHSLViaRef(config.blockType, ref h, ref s, ref l);
                seedSpriteRenderer.color = Functions.HSLToColor(h, s, l);

                seedSpriteRenderer.transform.localPosition = rewardSeedSpritePosition;
                seedSpriteShadowRenderer.transform.localPosition = shadowSpritePosition;

                seedSpriteRenderer.sortingLayerName = BlockSortingLayerType.BlockWithAlpha.ToString();
                seedSpriteShadowRenderer.sortingLayerName = seedSpriteRenderer.sortingLayerName;
            }
            else
            {
                blockSpriteParent.SetActive(true);
                seedSpriteParent.SetActive(false);

                blockSpriteRenderer.sprite = ControllerHelper.genericStorage.GetSpriteForUI(new PlayerData.InventoryKey(config.blockType, config.itemType));
                blockSpriteShadowRenderer.sprite = blockSpriteRenderer.sprite;

                // The shift moves the sprite left and down by half its pixel size, at 0.01 units
                // per pixel times the scale; for example, a 32x32 sprite at scale 0.7 moves by
                // -0.112 on each axis.
                int shiftX = 0;
                int shiftY = 0;
                if (blockSpriteRenderer.sprite != null)
                {
                    shiftX = -((int)blockSpriteRenderer.sprite.rect.width / 2);
                    shiftY = -((int)blockSpriteRenderer.sprite.rect.height / 2);
                }

                if (blockSpriteRenderer.sprite != null) { // Set scale so about 32 fits in the reward image.
                    // Sprites 32 pixels high or taller keep scale 0.7, and shorter ones grow
                    // toward 2.0; for example, 16 pixels gives heightFactor 0.5 and scale 1.35.
                    // With no sprite, localScale is left as the prefab set it and the shift stays
                    // zero.
                    float heightFactor = 1.0f - Mathf.Min(1.0f, blockSpriteRenderer.sprite.rect.height / 32.0f);
                    rewardSpriteScaleWithoutSeed = Mathf.Lerp(0.7f, 2.0f, heightFactor);
                    blockSpriteRenderer.transform.localScale = new Vector3(rewardSpriteScaleWithoutSeed, rewardSpriteScaleWithoutSeed, 0.0f);
                }

                blockSpriteRenderer.transform.localPosition = rewardSpritePosition + new Vector3(shiftX * 0.01f * rewardSpriteScaleWithoutSeed, shiftY * 0.01f * rewardSpriteScaleWithoutSeed, 0.0f);
                blockSpriteShadowRenderer.transform.localPosition = shadowSpritePosition;

                // Sprites with alpha go on the BlockWithAlpha layer and others on Block; the
                // shadow then copies whichever layer was chosen.
                if (!ConfigData.GetSpriteContainsAlpha(config.blockType))
                {
                    blockSpriteRenderer.sortingLayerName = BlockSortingLayerType.Block.ToString();
                }
                else
                {
                    blockSpriteRenderer.sortingLayerName = BlockSortingLayerType.BlockWithAlpha.ToString();
                }
                blockSpriteShadowRenderer.sortingLayerName = blockSpriteRenderer.sortingLayerName;
            }
        }

        // Done last so that the cell's world point replaces the origin used at instantiation.
        blockSpriteTransforms[x, y].localPosition = ConvertMapPointToWorldPoint(new BasicTypes.Vector2i(x, y));
    }



    // ----------------------------------------------------------------------------
    // ----------------------------------------------------------------------------
    // ----------------------------------------------------------------------------
    // ----------------------------------------------------------------------------

    bool ShouldHitThrough(World.BlockType blockType) {
        switch (blockType)
        {
            case World.BlockType.TutorialBot:
            case World.BlockType.BonusGrandPrize:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// We want to stop showing loading so we can see the new crate open if we have one
    /// </summary>
    public void ShowLoadingWhenTryToGoAnotherWorld()
    {
        // The coroutine is started by its method name as a string, and the cancel method stops it
        // with the same string, so both strings must keep matching the method name.
        StartCoroutine("WaitToShowLoadingWhenTryToGoAnotherWorld");
    }

    public void CancelShowLoadingWhenTryToGoAnotherWorld()
    {
        StopCoroutine("WaitToShowLoadingWhenTryToGoAnotherWorld");
    }

    /// <summary>
    /// We want to stop showing loading so we can see the new crate open if we have one
    /// </summary>
    IEnumerator WaitToShowLoadingWhenTryToGoAnotherWorld()
    {
        // A cancel during this wait means ShowLoading is never reached, so nothing covers the
        // screen.
        yield return new WaitForSeconds(0.3f);
        // The caption uses the world id that SceneLoader reports as the potential target when the
        // wait ends, not when it began.
        LoadingScreenController.ShowLoading("Entering world " + SceneLoader.GetPotentialNewTargetWorldId());
    }
}
