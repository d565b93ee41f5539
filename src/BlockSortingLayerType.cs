/*
 * Lists rendering layers for blocks, props, collectables, the player and front elements, stored as
 * a byte. Values follow declaration order from Default at 0 to TrapProjectiles at 30.
 */
using UnityEngine;

public enum BlockSortingLayerType : byte
{
    Default,
    Background,

    BlockBackground,

    BlockBackgroundAlpha,

    PropsShadow,
    PropsShadowWithAlpha,

    Props,
    PropsWithAlpha,

    TreeTops,

    BlockShadow,
    BlockShadowWithAlpha,

    PropsWithLight,

    Block,
    BlockWithAlpha,
    TreeBlockImageBackground,
    TreeBlockImage,
    TreeBlockImageWithAlpha,

    FreeSpace,

    Collectable,
    CollectableWithAlpha,
    CollectableClothes,
    CollectableSeeds,
    CollectableGems,

    Player,

    BlockWater,

    FrontShadow,
    FrontShadowWithAlpha,

    Front,
    FrontWithAlpha,

    // Lock is always in the front of other things
    LockBorders,

    TrapProjectiles,

    /// <summary>
    /// Equals 31, the count of real layers, so it can size arrays or bound loops; inserting a layer
    /// above shifts every later value.
    /// </summary>
    END_OF_ENUM
};
