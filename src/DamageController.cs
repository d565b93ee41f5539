/*
 * Pools two kinds of overlay objects and places them on block transforms: damage markers built
 * from damagePrefab and shake copies built from shakePrefab. Each kind lives in a fixed-size array
 * used as a ring. A new request takes the next slot, and once the ring has wrapped it recycles
 * that slot's object by hiding it and reparenting it under the new block. A block that already has
 * a child with the pool's name reuses that child instead of taking a slot. Start must run before
 * either Show method, because it allocates the arrays they index.
 */
using UnityEngine;

public class DamageController : MonoBehaviour
{

    /// <summary>
    /// Template cloned the first time each damage slot is needed; it must carry a BlockDamage
    /// component, which is fetched right after cloning.
    /// </summary>
    public GameObject damagePrefab;
    
    /// <summary>
    /// Damage ring; a null entry means that slot has not been instantiated yet.
    /// </summary>
    private Transform[] damageTransform;

    /// <summary>
    /// Parallel to damageTransform: entry i is the BlockDamage on the object at damageTransform[i].
    /// </summary>
    private BlockDamage[] blockDamages;
    
    /// <summary>
    /// Next ring slot for a block that has no damage marker yet; it wraps from 99 back to 0.
    /// </summary>
    private int damageIndex;
    
    /// <summary>
    /// Scratch state for one ShowDamage call: the slot in use, and whether it came fresh from the
    /// ring, in which case damageIndex advances afterwards.
    /// </summary>
    private int useThisDamageIndex;
    
    private bool increaseDamageIndex;
    
    /// <summary>
    /// Ring length is fixed by this value when Start allocates the arrays.
    /// </summary>
    private int maxDamageGameObjectAmount = 100;
    
    /// <summary>
    /// Local offset applied to both damage markers and shake copies after they are reparented under
    /// a block.
    /// </summary>
    private Vector3 damageLocalPosition = new Vector3(-0.16f, -0.16f, 0.0f);

    /// <summary>
    /// Template for shake copies; it must contain children named like the block's sprite, effect,
    /// light, shadow and portal-background children, because they are looked up by name and
    /// dereferenced without null checks.
    /// </summary>
    public GameObject shakePrefab;
    
    private Transform[] shakeTransform;

    private int shakeIndex;
    
    /// <summary>
    /// Shake copy being configured by the current call; ShakeSpriteHelper reads it, so it only
    /// holds meaning while ShowCopyOfForShakeWithoutDamage runs.
    /// </summary>
    private Transform useThisShakeTransform;
    
    private bool increaseShakeIndex;
    
    /// <summary>
    /// With 10 slots, the 11th block that asks for a fresh shake copy takes slot 0 again.
    /// </summary>
    private int maxShakeGameObjectAmount = 10;

    // Use this for initialization
    void Start()
    {
        // Both Show methods index these arrays, so calling either before Start throws.
        damageTransform = new Transform[maxDamageGameObjectAmount];
        
        blockDamages = new BlockDamage[maxDamageGameObjectAmount];
        
        shakeTransform = new Transform[maxShakeGameObjectAmount];
    }

    /// <summary>
    /// Attaches a damage marker to parentTransform, forwards all rendering inputs to
    /// BlockDamage.SetDamage, and returns the marker's transform. Returns null when the block type
    /// is excluded or there is no parent.
    /// </summary>
    public Transform ShowDamage(Transform parentTransform, float damagePercent, World.BlockType blockType, BasicTypes.Vector2i mapPoint, bool isSprite, GameObject renderingGameObject, SpriteRenderer shadowCenterSpriteRenderer, SpriteRenderer shadowRightSpriteRenderer, SpriteRenderer shadowBottomSpriteRenderer, SpriteRenderer shadowCornerSpriteRenderer, bool isTouchingBlock)
    {
        // These two block types never receive a damage marker.
        if (blockType == World.BlockType.TutorialBot || blockType == World.BlockType.BonusGrandPrize)
        {
            return null;
        }

        isTouchingBlock = true;
        
        if (parentTransform != null)
        {
            // A block that already has a marker keeps that marker's slot, read back from its
            // BlockDamage, so repeated hits update one object instead of using up new slots.
            if (parentTransform.Find(ConfigData.blockDamageName) != null)
            {
                useThisDamageIndex = parentTransform.Find(ConfigData.blockDamageName).GetComponent<BlockDamage>().GetDamageControllerDamageIndex();
                increaseDamageIndex = false;
            }
            else
            {
                // Otherwise the next ring slot is taken: after 100 fresh markers damageIndex has
                // wrapped to 0, so the 101st block takes slot 0.
                useThisDamageIndex = damageIndex;
                increaseDamageIndex = true;
            }
            
            if (increaseDamageIndex)
            {
                // Slots are instantiated on first use; the name set here is what the Find calls
                // above and in HideDamage look for.
                if (damageTransform[useThisDamageIndex] == null)
                {
                    GameObject instantiatedObject = GameObject.Instantiate(damagePrefab, Vector3.zero, damagePrefab.transform.rotation) as GameObject;
                    instantiatedObject.transform.name = ConfigData.blockDamageName;
                    
                    damageTransform[useThisDamageIndex] = instantiatedObject.transform;
                    
                    blockDamages[useThisDamageIndex] = instantiatedObject.GetComponent<BlockDamage>();
                }
                else if (damageTransform[useThisDamageIndex].gameObject.activeSelf == true)
                {
                    // If a recycled slot is still showing on an older block, it is hidden first,
                    // so that block loses its marker when the object moves here.
                    blockDamages[useThisDamageIndex].HideDamage();
                }
            }
            
            
            // Runs on both paths; for a marker already under this parent, it only reapplies the
            // same parent and offset.
            damageTransform[useThisDamageIndex].SetParent(parentTransform);
            
            damageTransform[useThisDamageIndex].localPosition = damageLocalPosition;
            
            // The slot index is passed in together with the rendering inputs.
            blockDamages[useThisDamageIndex].SetDamage(useThisDamageIndex, damagePercent, blockType, mapPoint, isSprite, renderingGameObject, shadowCenterSpriteRenderer, shadowRightSpriteRenderer, shadowBottomSpriteRenderer, shadowCornerSpriteRenderer, isTouchingBlock);


            if (increaseDamageIndex)
            {
                // Only fresh slots advance the ring: damageIndex 99 becomes 100, reaches the bound
                // and resets to 0.
                damageIndex++;
                
                if (damageIndex >= maxDamageGameObjectAmount)
                {
                    damageIndex = 0;
                }
            }
            
            return damageTransform[useThisDamageIndex];
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// Does nothing when the parent is null or has no marker. No slot is released, so damageIndex
    /// is unaffected.
    /// </summary>
    public void HideDamage(Transform parentTransform)
    {
        if (parentTransform != null && parentTransform.Find(ConfigData.blockDamageName) != null)
        {
            parentTransform.Find(ConfigData.blockDamageName).GetComponent<BlockDamage>().HideDamage();
        }
    }
    
    /// <summary>
    /// Places a shake copy on parentTransform that reproduces the block's current look without
    /// damage, activates it and returns it. Returns null when there is no parent.
    /// </summary>
    public Transform ShowCopyOfForShakeWithoutDamage(Transform parentTransform, World.BlockType blockType, BasicTypes.Vector2i mapPoint, bool isSprite, GameObject renderingGameObject)
    {
        if (parentTransform != null)
        {
            // An existing copy under this parent is reused and does not take a ring slot.
            if (parentTransform.Find(ConfigData.blockShakeWithoutDamageName) != null)
            {
                useThisShakeTransform = parentTransform.Find(ConfigData.blockShakeWithoutDamageName);
                increaseShakeIndex = false;
            }
            else
            {
                useThisShakeTransform = null;
                increaseShakeIndex = true;
            }
            
            if (increaseShakeIndex)
            {
                // Slots are created on first use and named so the Find above can discover them
                // later.
                if (shakeTransform[shakeIndex] == null)
                {
                    GameObject instantiatedObject = GameObject.Instantiate(shakePrefab, Vector3.zero, shakePrefab.transform.rotation) as GameObject;
                    instantiatedObject.transform.name = ConfigData.blockShakeWithoutDamageName;
                    
                    shakeTransform[shakeIndex] = instantiatedObject.transform;
                }
                else if (shakeTransform[shakeIndex].gameObject.activeSelf == true)
                {
                    // A recycled copy still active on another block is switched off before it is
                    // moved; it is reactivated at the end of this method.
                    shakeTransform[shakeIndex].gameObject.SetActive(false);
                }
                
                useThisShakeTransform = shakeTransform[shakeIndex];
            }
            
            
            useThisShakeTransform.SetParent(parentTransform);
            
            // When the child lookup below succeeds, the world position set there overrides this
            // offset.
            useThisShakeTransform.localPosition = damageLocalPosition;
            
            
            
            if (increaseShakeIndex)
            {
                // Only fresh copies advance shakeIndex, which wraps from 9 to 0.
                shakeIndex++;
                
                if (shakeIndex >= maxShakeGameObjectAmount)
                {
                    shakeIndex = 0;
                }
            }
            
            // Visuals are refreshed only when the copy has a child named like the parent;
            // otherwise the copy is just placed and activated, showing whatever it last showed.
            if (useThisShakeTransform.Find(parentTransform.name) != null)
            {
                // Parent is the block's sprite child itself, so its renderer is copied directly.
                if (parentTransform.name == ConfigData.blockChildSpriteName)
                {
                    useThisShakeTransform.Find(parentTransform.name).GetComponent<SpriteRenderer>().sprite = parentTransform.GetComponent<SpriteRenderer>().sprite;
                    
                    useThisShakeTransform.Find(parentTransform.name).GetComponent<SpriteRenderer>().sortingLayerName = parentTransform.GetComponent<SpriteRenderer>().sortingLayerName;
                    // Drawing 10 orders above the original puts the copy on top of it; for
                    // example, order 5 becomes 15.
                    useThisShakeTransform.Find(parentTransform.name).GetComponent<SpriteRenderer>().sortingOrder = parentTransform.GetComponent<SpriteRenderer>().sortingOrder + 10;
                    
                    // The copy is centred on the block's map cell in world space rather than on
                    // its parent.
                    useThisShakeTransform.position = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint);
                    
                    // The sprite offset depends on the block's direction and falls back to
                    // BlockDirection.None when the cell has no item data.
                    useThisShakeTransform.Find(parentTransform.name).localPosition = ControllerHelper.genericStorage.GetBlockSpriteOffset(blockType, (ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y] != null ? ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None));
                    
                    useThisShakeTransform.Find(parentTransform.name).gameObject.SetActive(true);
                    
                    // Each optional child is mirrored when the original shows it and hidden on the
                    // copy otherwise, so leftovers from a previous block never appear. Effect,
                    // light and portal are tested by active state, shadows by whether their
                    // renderer is enabled.
                    if (parentTransform.Find(ConfigData.blockChildEffectName) != null && parentTransform.Find(ConfigData.blockChildEffectName).gameObject.activeSelf == true)
                    {
                        ShakeSpriteHelper(ConfigData.blockChildEffectName, parentTransform);
                    }
                    else
                    {
                        useThisShakeTransform.Find(ConfigData.blockChildEffectName).gameObject.SetActive(false);
                    }
                    
                    if (parentTransform.Find(ConfigData.blockChildLightName) != null && parentTransform.Find(ConfigData.blockChildLightName).gameObject.activeSelf == true)
                    {
                        ShakeSpriteHelper(ConfigData.blockChildLightName, parentTransform);
                    }
                    else
                    {
                        useThisShakeTransform.Find(ConfigData.blockChildLightName).gameObject.SetActive(false);
                    }
                    
                    if (parentTransform.Find(ConfigData.blockChildShadowCenterName) != null && parentTransform.Find(ConfigData.blockChildShadowCenterName).GetComponent<SpriteRenderer>().enabled == true)
                    {
                        ShakeSpriteHelper(ConfigData.blockChildShadowCenterName, parentTransform);
                    }
                    else
                    {
                        useThisShakeTransform.Find(ConfigData.blockChildShadowCenterName).gameObject.SetActive(false);
                    }
                    
                    if (parentTransform.Find(ConfigData.blockChildShadowRightName) != null && parentTransform.Find(ConfigData.blockChildShadowRightName).GetComponent<SpriteRenderer>().enabled == true)
                    {
                        ShakeSpriteHelper(ConfigData.blockChildShadowRightName, parentTransform);
                    }
                    else
                    {
                        useThisShakeTransform.Find(ConfigData.blockChildShadowRightName).gameObject.SetActive(false);
                    }
                    
                    if (parentTransform.Find(ConfigData.blockChildShadowBottomName) != null && parentTransform.Find(ConfigData.blockChildShadowBottomName).GetComponent<SpriteRenderer>().enabled == true)
                    {
                        ShakeSpriteHelper(ConfigData.blockChildShadowBottomName, parentTransform);
                    }
                    else
                    {
                        useThisShakeTransform.Find(ConfigData.blockChildShadowBottomName).gameObject.SetActive(false);
                    }
                    
                    if (parentTransform.Find(ConfigData.blockChildShadowCornerName) != null && parentTransform.Find(ConfigData.blockChildShadowCornerName).GetComponent<SpriteRenderer>().enabled == true)
                    {
                        ShakeSpriteHelper(ConfigData.blockChildShadowCornerName, parentTransform);
                    }
                    else
                    {
                        useThisShakeTransform.Find(ConfigData.blockChildShadowCornerName).gameObject.SetActive(false);
                    }

                    if (parentTransform.Find(ConfigData.blockEntrancePortalBackgroundSpriteName) != null && parentTransform.Find(ConfigData.blockEntrancePortalBackgroundSpriteName).gameObject.activeSelf == true)
                    {
                        ShakeSpriteHelper(ConfigData.blockEntrancePortalBackgroundSpriteName, parentTransform);
                    }
                    else
                    {
                        useThisShakeTransform.Find(ConfigData.blockEntrancePortalBackgroundSpriteName).gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Otherwise the sprite is fetched from storage for the block type instead of
                    // being copied from a renderer; the alternative quad gets the alternative
                    // sprite.
                    if (parentTransform.name.Equals(ConfigData.blockQuadAlternativeName))
                    {
                        useThisShakeTransform.Find(ConfigData.blockChildSpriteName).GetComponent<SpriteRenderer>().sprite = ControllerHelper.genericStorage.GetBlockAlternativeSprite(blockType, 0);
                    }
                    else
                    {
                        useThisShakeTransform.Find(ConfigData.blockChildSpriteName).GetComponent<SpriteRenderer>().sprite = ControllerHelper.genericStorage.GetBlockSprite(blockType, BlockDirection.None, 0);
                    }
                    
                    // Sorting comes from SetSortingOrder when present, again 10 orders higher;
                    // without it, the copy keeps its previous sorting.
                    if (parentTransform.GetComponent<SetSortingOrder>() != null)
                    {
                        useThisShakeTransform.Find(ConfigData.blockChildSpriteName).GetComponent<SpriteRenderer>().sortingLayerName = parentTransform.GetComponent<SetSortingOrder>().GetLayerName();
                        useThisShakeTransform.Find(ConfigData.blockChildSpriteName).GetComponent<SpriteRenderer>().sortingOrder = parentTransform.GetComponent<SetSortingOrder>().GetOrderInLayer() + 10;
                    }
                    
                    useThisShakeTransform.position = ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint);
                    
                    useThisShakeTransform.Find(ConfigData.blockChildSpriteName).localPosition = ControllerHelper.genericStorage.GetBlockSpriteOffset(blockType, (ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y] != null ? ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y].blockDirection : BlockDirection.None));
                    
                    useThisShakeTransform.Find(ConfigData.blockChildSpriteName).gameObject.SetActive(true);
                }
            }
            
            // Activated on every non-null path, including the case where no child matched the
            // parent's name.
            useThisShakeTransform.gameObject.SetActive(true);
            return useThisShakeTransform;
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// Mirrors one named child of the parent onto the current shake copy: sprite, sorting (+10),
    /// colour, world position and scale. Both transforms must contain childName.
    /// </summary>
    private void ShakeSpriteHelper(string childName, Transform parentTransform)
    {
        useThisShakeTransform.Find(childName).GetComponent<SpriteRenderer>().sprite = parentTransform.Find(childName).GetComponent<SpriteRenderer>().sprite;
        
        useThisShakeTransform.Find(childName).GetComponent<SpriteRenderer>().sortingLayerName = parentTransform.Find(childName).GetComponent<SpriteRenderer>().sortingLayerName;
        useThisShakeTransform.Find(childName).GetComponent<SpriteRenderer>().sortingOrder = parentTransform.Find(childName).GetComponent<SpriteRenderer>().sortingOrder + 10;
        
        useThisShakeTransform.Find(childName).GetComponent<SpriteRenderer>().color = parentTransform.Find(childName).GetComponent<SpriteRenderer>().color;
        
        // World position is copied, so the child lines up with the original even though the copy's
        // root sits at the map cell.
        useThisShakeTransform.Find(childName).position = parentTransform.Find(childName).position;
        useThisShakeTransform.Find(childName).localScale = parentTransform.Find(childName).localScale;
        
        useThisShakeTransform.Find(childName).gameObject.SetActive(true);
    }
    
}
