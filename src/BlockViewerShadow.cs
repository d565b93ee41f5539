/*
 * Shows one block and one tree in a Unity scene so their sprite, effect, light and four shadow
 * pieces (center, right, bottom, corner) can be inspected and their offsets tried out. Start
 * creates the block's child objects from prefabs, caches every renderer and fills the block type
 * and direction dropdowns, and a coroutine then draws both objects two frames later. UI handlers
 * change the selected type, direction, frame or tree and call UpdateBlock or UpdateTree. Those
 * read sprites and offsets from ControllerHelper.genericStorage and copy each offset into its
 * controls, both as whole pixels and as units. The slider and input field handlers move a renderer
 * and keep its paired controls in step but write nothing back to storage, so the next UpdateBlock
 * or UpdateTree replaces those edits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static World;

public class BlockViewerShadow : MonoBehaviour
{
    /// <summary>
    /// Frame number read by UpdateBlock and UpdateBlockAnimalAnimation. Every block type change
    /// resets it to "0", and text that is not an integer makes both methods skip their refresh.
    /// </summary>
    public InputField frameIndexInputField;
    /// <summary>
    /// When on, UpdateBlock takes the main sprite from the alternate-state getter with the
    /// direction forced to None, and it passes the flag on to all four shadow getters.
    /// </summary>
    public Toggle useAnotherStateToggle;
    /// <summary>
    /// InitDropDownLists fills the options in the same order as blockTypes, so the selected option
    /// index doubles as the index into that list.
    /// </summary>
    public Dropdown blockTypeDropDownList;
    /// <summary>
    /// Holds the numeric enum value of the current block type, not its list index.
    /// UpdateBlockTypeByInputField maps the value back to an index.
    /// </summary>
    public InputField blockTypeInputField;
    /// <summary>
    /// BlockDirectionDropDownSelected casts the selected option index straight to BlockDirection.
    /// </summary>
    public Dropdown blockDirectionTypeDropDownList;
    /// <summary>
    /// The selected option index is passed unchanged as the tree index to every tree getter in
    /// UpdateTree. The options are not filled in this file.
    /// </summary>
    public Dropdown treeIndexDropDownList;
    /// <summary>
    /// The selected option index is passed unchanged as the step argument, next to the tree index,
    /// to every tree getter.
    /// </summary>
    public Dropdown treeStepDropDownList;
    
    /// <summary>
    /// Every offset below has the same six controls. Two sliders and two input fields hold the
    /// offset in whole pixels (units times pixelSize), and two result fields show the raw value in
    /// units. Slider edits go through UpdateHelperWithSlider and pixel field edits through
    /// UpdateHelperWithInputField.
    /// </summary>
    public Slider blockSpriteOffsetXSlider;
    public Slider blockSpriteOffsetYSlider;
    
    public InputField blockSpriteOffsetXInputField;
    public InputField blockSpriteOffsetYInputField;
    
    /// <summary>
    /// These result fields show units without blockSpriteCorrection, which is only added to the
    /// block renderer's position.
    /// </summary>
    public InputField blockSpriteOffsetResultXInputField;
    public InputField blockSpriteOffsetResultYInputField;
    
    /// <summary>
    /// Effect offset controls. Edits move the effect child that Start creates, even while that
    /// child is deactivated.
    /// </summary>
    public Slider blockEffectOffsetXSlider;
    public Slider blockEffectOffsetYSlider;

    public InputField blockEffectOffsetXInputField;
    public InputField blockEffectOffsetYInputField;

    public InputField blockEffectOffsetResultXInputField;
    public InputField blockEffectOffsetResultYInputField;

    /// <summary>
    /// Light offset controls. Edits change only the light child's position, not the scale that
    /// UpdateBlock set.
    /// </summary>
    public Slider blockLightOffsetXSlider;
    public Slider blockLightOffsetYSlider;

    public InputField blockLightOffsetXInputField;
    public InputField blockLightOffsetYInputField;

    public InputField blockLightOffsetResultXInputField;
    public InputField blockLightOffsetResultYInputField;
    
    /// <summary>
    /// Center shadow controls. This group and the next three are always re-applied together by
    /// UpdateBlockShadowWithInputField and UpdateBlockShadowWithSlider.
    /// </summary>
    public Slider blockShadowCenterOffsetXSlider;
    public Slider blockShadowCenterOffsetYSlider;

    public InputField blockShadowCenterOffsetXInputField;
    public InputField blockShadowCenterOffsetYInputField;

    public InputField blockShadowCenterOffsetResultXInputField;
    public InputField blockShadowCenterOffsetResultYInputField;
    
    public Slider blockShadowRightOffsetXSlider;
    public Slider blockShadowRightOffsetYSlider;

    public InputField blockShadowRightOffsetXInputField;
    public InputField blockShadowRightOffsetYInputField;

    public InputField blockShadowRightOffsetResultXInputField;
    public InputField blockShadowRightOffsetResultYInputField;
    
    public Slider blockShadowBottomOffsetXSlider;
    public Slider blockShadowBottomOffsetYSlider;

    public InputField blockShadowBottomOffsetXInputField;
    public InputField blockShadowBottomOffsetYInputField;

    public InputField blockShadowBottomOffsetResultXInputField;
    public InputField blockShadowBottomOffsetResultYInputField;
    
    public Slider blockShadowCornerOffsetXSlider;
    public Slider blockShadowCornerOffsetYSlider;

    public InputField blockShadowCornerOffsetXInputField;
    public InputField blockShadowCornerOffsetYInputField;

    public InputField blockShadowCornerOffsetResultXInputField;
    public InputField blockShadowCornerOffsetResultYInputField;
    
    /// <summary>
    /// Tree top controls. They are edited together with the bottom group, and no correction is
    /// added to either.
    /// </summary>
    public Slider treeSpriteTopOffsetXSlider;
    public Slider treeSpriteTopOffsetYSlider;

    public InputField treeSpriteTopOffsetXInputField;
    public InputField treeSpriteTopOffsetYInputField;
    
    public InputField treeSpriteTopOffsetResultXInputField;
    public InputField treeSpriteTopOffsetResultYInputField;
    
    public Slider treeSpriteBottomOffsetXSlider;
    public Slider treeSpriteBottomOffsetYSlider;

    public InputField treeSpriteBottomOffsetXInputField;
    public InputField treeSpriteBottomOffsetYInputField;
    
    public InputField treeSpriteBottomOffsetResultXInputField;
    public InputField treeSpriteBottomOffsetResultYInputField;
    
    /// <summary>
    /// Tree shadow controls. This group and the next three are re-applied together by
    /// UpdateTreeShadowsWithInputField and UpdateTreeShadowsWithSlider.
    /// </summary>
    public Slider treeShadowCenterOffsetXSlider;
    public Slider treeShadowCenterOffsetYSlider;

    public InputField treeShadowCenterOffsetXInputField;
    public InputField treeShadowCenterOffsetYInputField;

    public InputField treeShadowCenterOffsetResultXInputField;
    public InputField treeShadowCenterOffsetResultYInputField;
    
    public Slider treeShadowRightOffsetXSlider;
    public Slider treeShadowRightOffsetYSlider;

    public InputField treeShadowRightOffsetXInputField;
    public InputField treeShadowRightOffsetYInputField;

    public InputField treeShadowRightOffsetResultXInputField;
    public InputField treeShadowRightOffsetResultYInputField;
    
    public Slider treeShadowBottomOffsetXSlider;
    public Slider treeShadowBottomOffsetYSlider;

    public InputField treeShadowBottomOffsetXInputField;
    public InputField treeShadowBottomOffsetYInputField;

    public InputField treeShadowBottomOffsetResultXInputField;
    public InputField treeShadowBottomOffsetResultYInputField;
    
    public Slider treeShadowCornerOffsetXSlider;
    public Slider treeShadowCornerOffsetYSlider;

    public InputField treeShadowCornerOffsetXInputField;
    public InputField treeShadowCornerOffsetYInputField;

    public InputField treeShadowCornerOffsetResultXInputField;
    public InputField treeShadowCornerOffsetResultYInputField;
    
    /// <summary>
    /// The block's own SpriteRenderer shows the main sprite. Start parents the spawned children to
    /// this transform and then finds them by their ConfigData names.
    /// </summary>
    public Transform block;
    
    /// <summary>
    /// Must already hold top, bottom and shadow children named by ConfigData. Start reaches the
    /// four shadow pieces through a path of the form shadow child name, "/", piece name.
    /// </summary>
    public Transform tree;

    /// <summary>
    /// Each of these prefabs is cloned in Start, the shadow prefab four times.
    /// </summary>
    public GameObject lightPrefab;

    public GameObject effectPrefab;

    public GameObject shadowPrefab;
    
    /// <summary>
    /// Set once in Start. All later updates write through these cached references instead of
    /// looking the children up again.
    /// </summary>
    private SpriteRenderer blockSpriteRenderer;

    private SpriteRenderer blockEffectSpriteRenderer;
    
    private SpriteRenderer blockLightSpriteRenderer;
    
    private SpriteRenderer blockShadowCenterSpriteRenderer;
    private SpriteRenderer blockShadowRightSpriteRenderer;
    private SpriteRenderer blockShadowBottomSpriteRenderer;
    private SpriteRenderer blockShadowCornerSpriteRenderer;
    
    private SpriteRenderer treeTopSpriteRenderer;
    private SpriteRenderer treeBottomSpriteRenderer;
    private SpriteRenderer treeShadowCenterSpriteRenderer;
    private SpriteRenderer treeShadowRightSpriteRenderer;
    private SpriteRenderer treeShadowBottomSpriteRenderer;
    private SpriteRenderer treeShadowCornerSpriteRenderer;

    /// <summary>
    /// Block types offered in the dropdown, built in InitDropDownLists. currentBlockTypesIndex
    /// points into this list, and the previous and next handlers wrap it at both ends.
    /// </summary>
    private List<BlockType> blockTypes;
    private int currentBlockTypesIndex = 0;
    
    /// <summary>
    /// Keeps the enum member with value 0 until a selection handler runs, so the coroutine's first
    /// UpdateBlock draws that type, which need not be the first dropdown entry.
    /// </summary>
    private BlockType currentBlockType;
    
    private List<BlockDirection> blockDirectionTypes;

    /// <summary>
    /// Units-to-pixels factor: an offset of 0.16 units shows as 16 in the pixel fields and sliders,
    /// and a typed 25 becomes 0.25 units.
    /// </summary>
    private int pixelSize = 100;

    /// <summary>
    /// Added to the block sprite's position in UpdateBlock and in the block sprite edit paths,
    /// never to the values shown. With an offset of (0.10, 0.05), the renderer sits at (0.26, 0.21)
    /// while the controls read 10 and 5.
    /// </summary>
    private Vector2 blockSpriteCorrection = new Vector2(0.16f, 0.16f);

    /// <summary>
    /// Reset to None on every block type change. UpdateBlock uses it for the sprite, every offset,
    /// the effect rotation and the shadow lookups.
    /// </summary>
    private BlockDirection currentBlockDirectionType = BlockDirection.None;

    // Use this for initialization
    void Start ()
    {
        // Both Init calls must come first, because everything after them reads ConfigData names
        // and ControllerHelper.genericStorage.
        ControllerHelper.Init();
        ConfigData.Init();

        // Each child is created at the origin and then parented. SetParent keeps the world
        // position by default, so localPosition is reset to zero to put the child on the block's
        // origin. The name set here is what the Find calls below search for.
        GameObject light = Instantiate(lightPrefab, Vector3.zero, lightPrefab.transform.rotation);
        light.name = ConfigData.blockChildLightName;
        light.transform.SetParent(block.transform);
        light.transform.localPosition = Vector3.zero;
        
        GameObject effect = Instantiate(effectPrefab, Vector3.zero, effectPrefab.transform.rotation);
        effect.name = ConfigData.blockChildEffectName;
        effect.transform.SetParent(block.transform);
        effect.transform.localPosition = Vector3.zero;
        
        // The shadow prefab is cloned four times and only the names differ, which is why one
        // variable is reused for every clone.
        GameObject shadow = Instantiate(shadowPrefab, Vector3.zero, shadowPrefab.transform.rotation);
        shadow.name = ConfigData.blockChildShadowCenterName;
        shadow.transform.SetParent(block.transform);
        shadow.transform.localPosition = Vector3.zero;
        
        shadow = Instantiate(shadowPrefab, Vector3.zero, shadowPrefab.transform.rotation);
        shadow.name = ConfigData.blockChildShadowRightName;
        shadow.transform.SetParent(block.transform);
        shadow.transform.localPosition = Vector3.zero;
        
        shadow = Instantiate(shadowPrefab, Vector3.zero, shadowPrefab.transform.rotation);
        shadow.name = ConfigData.blockChildShadowBottomName;
        shadow.transform.SetParent(block.transform);
        shadow.transform.localPosition = Vector3.zero;
        
        shadow = Instantiate(shadowPrefab, Vector3.zero, shadowPrefab.transform.rotation);
        shadow.name = ConfigData.blockChildShadowCornerName;
        shadow.transform.SetParent(block.transform);
        shadow.transform.localPosition = Vector3.zero;
        
        // Renderers are fetched only after every child exists. The effect and light lookups go
        // through the block renderer's transform, which is the block transform itself.
        blockSpriteRenderer = block.GetComponent<SpriteRenderer>();
        blockEffectSpriteRenderer = blockSpriteRenderer.transform.Find(ConfigData.blockChildEffectName).GetComponent<SpriteRenderer>();
        blockLightSpriteRenderer = blockSpriteRenderer.transform.Find(ConfigData.blockChildLightName).GetComponent<SpriteRenderer>();
        blockShadowCenterSpriteRenderer = block.Find(ConfigData.blockChildShadowCenterName).GetComponent<SpriteRenderer>();
        blockShadowRightSpriteRenderer = block.Find(ConfigData.blockChildShadowRightName).GetComponent<SpriteRenderer>();
        blockShadowBottomSpriteRenderer = block.Find(ConfigData.blockChildShadowBottomName).GetComponent<SpriteRenderer>();
        blockShadowCornerSpriteRenderer = block.Find(ConfigData.blockChildShadowCornerName).GetComponent<SpriteRenderer>();
        
        // The tree's children are not created here. If a name is missing, Find returns null and
        // the GetComponent call on it throws.
        treeTopSpriteRenderer = tree.Find(ConfigData.treeChildSpriteTopName).GetComponent<SpriteRenderer>();
        treeBottomSpriteRenderer = tree.Find(ConfigData.treeChildSpriteBotName).GetComponent<SpriteRenderer>();
        treeShadowCenterSpriteRenderer = tree.Find(ConfigData.treeChildShadowName + "/" + ConfigData.blockChildShadowCenterName).GetComponent<SpriteRenderer>();
        treeShadowRightSpriteRenderer = tree.Find(ConfigData.treeChildShadowName + "/" + ConfigData.blockChildShadowRightName).GetComponent<SpriteRenderer>();
        treeShadowBottomSpriteRenderer = tree.Find(ConfigData.treeChildShadowName + "/" + ConfigData.blockChildShadowBottomName).GetComponent<SpriteRenderer>();
        treeShadowCornerSpriteRenderer = tree.Find(ConfigData.treeChildShadowName + "/" + ConfigData.blockChildShadowCornerName).GetComponent<SpriteRenderer>();
        
        InitDropDownLists();
        // The first draw of block and tree does not happen in Start but in this coroutine.
        StartCoroutine(WaitForStartsToFinish());
    }
    
    /// <summary>
    /// Yields twice, so the first UpdateBlock and UpdateTree run two frames after Start. Every
    /// later refresh comes from the UI handlers.
    /// </summary>
    IEnumerator WaitForStartsToFinish()
    {
        yield return null;
        yield return null;
        
        UpdateBlock();
        UpdateTree();
    }

    // Update is called once per frame
    void Update () {

    }
    
    /// <summary>
    /// Builds both dropdowns from Enum.GetValues, which lists enum members sorted by value.
    /// </summary>
    private void InitDropDownLists()
    {
        List<Dropdown.OptionData> dropList = new List<Dropdown.OptionData>();
        blockTypes = new List<BlockType>();

        foreach (BlockType value in System.Enum.GetValues(typeof(BlockType)))
        {
            // Only types whose inventory item kind is Block are kept, minus Tree and
            // END_OF_THE_ENUM. Each option shows its direction-None, frame-0 sprite, and
            // blockTypes receives the same values in the same order.
            if (value != BlockType.END_OF_THE_ENUM && ConfigData.GetBlockTypeInventoryItemType(value) == PlayerData.InventoryItemType.Block
                && value != BlockType.Tree)
            {
                if (value == BlockType.END_OF_THE_ENUM)
                {
                    continue;
                }

                dropList.Add(new Dropdown.OptionData(value.ToString(), ControllerHelper.genericStorage.GetBlockSprite(value, BlockDirection.None, 0)));
                blockTypes.Add(value);
            }
        }
        // Assigning options replaces whatever options the dropdown had in the scene.
        blockTypeDropDownList.options = dropList;

        dropList = new List<Dropdown.OptionData>();
        blockDirectionTypes = new List<BlockDirection>();
        
        // Direction options are text only. END_OF_ENUM is skipped, and blockDirectionTypes mirrors
        // the options one to one.
        foreach (BlockDirection value in System.Enum.GetValues(typeof(BlockDirection)))
        {
            if (value == BlockDirection.END_OF_ENUM)
            {
                continue;
            }
            
            dropList.Add(new Dropdown.OptionData(value.ToString(), null));

            blockDirectionTypes.Add(value);
        }
        blockDirectionTypeDropDownList.options = dropList;
    }
    
    /// <summary>
    /// Handler for the block dropdown. It copies the option index into currentBlockTypesIndex and
    /// writes the type's numeric value into the type field; for example, option 3 holding a type of
    /// value 12 writes "12". It resets direction and puts the direction dropdown back on its first
    /// option before redrawing.
    /// </summary>
    public void BlockDropDownSelected()
    {
        // The frame and toggle are reset before UpdateBlock runs, so it draws frame 0 in the
        // normal state.
        frameIndexInputField.text = "0";
        useAnotherStateToggle.isOn = false;
        
        currentBlockTypesIndex = blockTypeDropDownList.value;
        currentBlockType = blockTypes[currentBlockTypesIndex];
        blockTypeInputField.text = ((int) blockTypes[currentBlockTypesIndex]).ToString();
        
        currentBlockDirectionType = BlockDirection.None;
        blockDirectionTypeDropDownList.value = 0;

        UpdateBlock();
    }
    
    /// <summary>
    /// Looks up the typed enum value in blockTypes and, if it is found, switches to that type like
    /// the other handlers, syncing both dropdowns after the redraw. Text that does not parse leaves
    /// searchValue at 0, because TryParse sets it, so the search looks for the member with value 0.
    /// </summary>
    public void UpdateBlockTypeByInputField()
    {
        bool blockFound = false;
        
        int searchValue = 0;
        int.TryParse(blockTypeInputField.text, out searchValue);

        // searchValue holds the typed value until a match and then the matching list index; typing
        // "12" when blockTypes[3] has value 12 leaves 3. With no match nothing changes, and the
        // field keeps the typed text.
        for (int i = 0; i < blockTypes.Count; i++)
        {
            if (searchValue == (int) blockTypes[i])
            {
                blockFound = true;
                searchValue = i;
                break;
            }
        }

        if (blockFound)
        {
            frameIndexInputField.text = "0";
            useAnotherStateToggle.isOn = false;
        
            currentBlockTypesIndex = searchValue;
            currentBlockType = blockTypes[currentBlockTypesIndex];;

            currentBlockDirectionType = BlockDirection.None;

            UpdateBlock();
            
            blockTypeDropDownList.value = currentBlockTypesIndex;
            blockDirectionTypeDropDownList.value = 0;
        }
    }
    
    /// <summary>
    /// Keeps the frame and toggle. The cast relies on option i being the member with value i, which
    /// InitDropDownLists' order gives when the enum values run from 0 without gaps.
    /// </summary>
    public void BlockDirectionDropDownSelected()
    {
        currentBlockDirectionType = (BlockDirection) blockDirectionTypeDropDownList.value;

        UpdateBlock();
    }

    public void BlockUseAnotherStateToggleChanged()
    {
        UpdateBlock();
    }
    
    /// <summary>
    /// Either tree dropdown redraws the whole tree from storage, so the tree controls are
    /// overwritten and any slider or field edits are dropped.
    /// </summary>
    public void TreeIndexDropDownSelected()
    {
        UpdateTree();
    }
    
    public void TreeStepDropDownSelected()
    {
        UpdateTree();
    }

    /// <summary>
    /// Steps one entry back through blockTypes, wrapping from the first to the last (index 0 of 5
    /// becomes 4), and resets frame, toggle and direction. With an empty list the index becomes -1
    /// and the list lookup throws.
    /// </summary>
    public void BlockPreviousClicked()
    {
        frameIndexInputField.text = "0";
        useAnotherStateToggle.isOn = false;
        
        currentBlockTypesIndex--;
        if (currentBlockTypesIndex < 0)
        {
            currentBlockTypesIndex = blockTypes.Count - 1;
        }

        currentBlockType = blockTypes[currentBlockTypesIndex];
        
        currentBlockDirectionType = BlockDirection.None;

        blockTypeInputField.text = ((int) blockTypes[currentBlockTypesIndex]).ToString();

        UpdateBlock();
        
        // Unlike BlockDropDownSelected, the dropdown values are set after UpdateBlock, so the
        // block is already drawn when they change.
        blockTypeDropDownList.value = currentBlockTypesIndex;
        blockDirectionTypeDropDownList.value = 0;
    }
    
    /// <summary>
    /// Mirror of BlockPreviousClicked: index 4 of 5 wraps to 0. With an empty list the index
    /// becomes 0 and the lookup throws.
    /// </summary>
    public void BlockNextClicked()
    {
        frameIndexInputField.text = "0";
        useAnotherStateToggle.isOn = false;
        
        currentBlockTypesIndex++;
        if (currentBlockTypesIndex >= blockTypes.Count)
        {
            currentBlockTypesIndex = 0;
        }

        currentBlockType = blockTypes[currentBlockTypesIndex];
        
        currentBlockDirectionType = BlockDirection.None;

        blockTypeInputField.text = ((int) blockTypes[currentBlockTypesIndex]).ToString();

        UpdateBlock();
        
        blockTypeDropDownList.value = currentBlockTypesIndex;
        blockDirectionTypeDropDownList.value = 0;
    }

    /// <summary>
    /// Handler for frame field edits. UpdateBlock itself ignores text that is not an integer.
    /// </summary>
    public void UpdateFrameIndex()
    {
        UpdateBlock();
    }

    /// <summary>
    /// Redraws the block for the current type, direction, frame and toggle, and copies each storage
    /// offset into its controls, overwriting slider and field edits. Types flagged for animal
    /// animation take UpdateBlockAnimalAnimation instead, and the frame check is skipped for them
    /// here.
    /// </summary>
    private void UpdateBlock()
    {
        if (ConfigData.GetShouldBlockUseAnimalAnimation(currentBlockType) == true)
        {
            UpdateBlockAnimalAnimation();
            return;
        }
        
        int frameIndex;
        // A non-integer frame leaves every renderer and control as it was. Later calls parse the
        // same text again. Negative numbers reach the storage getters unchecked.
        if (int.TryParse(frameIndexInputField.text, out frameIndex) == false)
        {
            return;
        }
        
        /// Do not forget block correction !!!!
        blockSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockSpriteOffset(currentBlockType, currentBlockDirectionType) + blockSpriteCorrection;

        // The alternate state always uses direction None, while the shadow getters below still
        // receive the current direction.
        if (useAnotherStateToggle.isOn == true)
        {
            blockSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockAnotherStateSprite(currentBlockType, BlockDirection.None, int.Parse(frameIndexInputField.text));
        }
        else
        {
            blockSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockSprite(currentBlockType, currentBlockDirectionType, int.Parse(frameIndexInputField.text));
        }

        // The controls show the storage offset without blockSpriteCorrection, although the
        // renderer above was placed with it.
        UpdateHelper(ControllerHelper.genericStorage.GetBlockSpriteOffset(currentBlockType, currentBlockDirectionType),
                     blockSpriteOffsetXInputField, blockSpriteOffsetYInputField, blockSpriteOffsetResultXInputField, blockSpriteOffsetResultYInputField,
                     blockSpriteOffsetXSlider, blockSpriteOffsetYSlider);
        
        blockEffectSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockEffectOffset(currentBlockType, currentBlockDirectionType);
        // The effect always uses frame 0, whatever the frame field says. A null sprite deactivates
        // the child's GameObject, but its position and rotation are still set.
        blockEffectSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockEffectSprite(currentBlockType, 0);

        if (blockEffectSpriteRenderer.sprite != null)
        {
            blockEffectSpriteRenderer.gameObject.SetActive(true);
        }
        else
        {
            blockEffectSpriteRenderer.gameObject.SetActive(false);
        }
        
        // When the type does not rotate its effect, the None-direction angles are applied, which
        // clears any rotation left by an earlier type or direction.
        if (ControllerHelper.genericStorage.GetRotateEffectByDirection(currentBlockType) == true)
        {
            blockEffectSpriteRenderer.transform.eulerAngles = ConfigData.GetBlockEffectEulerAnglesByDirection(currentBlockDirectionType);
        }
        else
        {
            blockEffectSpriteRenderer.transform.eulerAngles = ConfigData.GetBlockEffectEulerAnglesByDirection(BlockDirection.None);
        }
        
        UpdateHelper(ControllerHelper.genericStorage.GetBlockEffectOffset(currentBlockType, currentBlockDirectionType),
                     blockEffectOffsetXInputField, blockEffectOffsetYInputField, blockEffectOffsetResultXInputField, blockEffectOffsetResultYInputField,
                     blockEffectOffsetXSlider, blockEffectOffsetYSlider);

        blockLightSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockLightOffset(currentBlockType, currentBlockDirectionType);
        // Uniform scale from the type's factor, so a factor of 1.5 gives (1.5, 1.5, 1.5). A null
        // light sprite deactivates the child as with the effect.
        blockLightSpriteRenderer.transform.localScale = Vector3.one * ControllerHelper.genericStorage.GetBlockLightScaleFactor(currentBlockType);
        blockLightSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockLightSprite(currentBlockType);

        if (blockLightSpriteRenderer.sprite != null)
        {
            blockLightSpriteRenderer.gameObject.SetActive(true);
        }
        else
        {
            blockLightSpriteRenderer.gameObject.SetActive(false);
        }

        UpdateHelper(ControllerHelper.genericStorage.GetBlockLightOffset(currentBlockType, currentBlockDirectionType),
                     blockLightOffsetXInputField, blockLightOffsetYInputField, blockLightOffsetResultXInputField, blockLightOffsetResultYInputField,
                     blockLightOffsetXSlider, blockLightOffsetYSlider);

        // All four shadow sprites and offsets depend on type, direction, toggle and frame. Unlike
        // the effect and light, the shadow objects are never deactivated here, so a null sprite
        // simply draws nothing.
        blockShadowCenterSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockShadowCenterSprite(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text));
        blockShadowRightSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockShadowRightSprite(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text));
        blockShadowBottomSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockShadowBottomSprite(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text));
        blockShadowCornerSpriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockShadowCornerSprite(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text));
        
        blockShadowCenterSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockShadowCenterOffset(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text));
        blockShadowRightSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockShadowRightOffset(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text));
        blockShadowBottomSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockShadowBottomOffset(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text));
        blockShadowCornerSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockShadowCornerOffset(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text));

        UpdateHelper(ControllerHelper.genericStorage.GetBlockShadowCenterOffset(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text)),
                     blockShadowCenterOffsetXInputField, blockShadowCenterOffsetYInputField, blockShadowCenterOffsetResultXInputField, blockShadowCenterOffsetResultYInputField, blockShadowCenterOffsetXSlider, blockShadowCenterOffsetYSlider);
        
        UpdateHelper(ControllerHelper.genericStorage.GetBlockShadowRightOffset(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text)),
                     blockShadowRightOffsetXInputField, blockShadowRightOffsetYInputField, blockShadowRightOffsetResultXInputField, blockShadowRightOffsetResultYInputField, blockShadowRightOffsetXSlider, blockShadowRightOffsetYSlider);

        UpdateHelper(ControllerHelper.genericStorage.GetBlockShadowBottomOffset(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text)),
                     blockShadowBottomOffsetXInputField, blockShadowBottomOffsetYInputField, blockShadowBottomOffsetResultXInputField, blockShadowBottomOffsetResultYInputField, blockShadowBottomOffsetXSlider, blockShadowBottomOffsetYSlider);
        
        UpdateHelper(ControllerHelper.genericStorage.GetBlockShadowCornerOffset(currentBlockType, currentBlockDirectionType, useAnotherStateToggle.isOn, int.Parse(frameIndexInputField.text)),
                     blockShadowCornerOffsetXInputField, blockShadowCornerOffsetYInputField, blockShadowCornerOffsetResultXInputField, blockShadowCornerOffsetResultYInputField, blockShadowCornerOffsetXSlider, blockShadowCornerOffsetYSlider);
    }
    
    /// <summary>
    /// The frame field indexes the type's animalSprites array. A non-integer, or an index outside 0
    /// to Length-1, leaves everything unchanged; with 4 entries, "4" or "-1" does nothing. The
    /// sprite is placed at the raw offset without blockSpriteCorrection. The effect and light
    /// controls are refreshed, but their renderers keep whatever the previous type set.
    /// </summary>
    private void UpdateBlockAnimalAnimation()
    {
        SpriteStorage.AnimalAnimations animalAnimations = ControllerHelper.genericStorage.GetBlockAnimalAnimations(currentBlockType);

        SpriteStorage.AnimalSpritesArray[] sprites = animalAnimations.animalSprites;
        int currentIndex = 0;
        
        if (int.TryParse(frameIndexInputField.text, out currentIndex) && currentIndex >= 0 && sprites.Length > currentIndex)
        {
            blockSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetBlockSpriteOffset(currentBlockType, currentBlockDirectionType);
            blockSpriteRenderer.sprite = sprites[currentIndex].sprite;

            UpdateHelper(ControllerHelper.genericStorage.GetBlockSpriteOffset(currentBlockType, currentBlockDirectionType),
                blockSpriteOffsetXInputField, blockSpriteOffsetYInputField, blockSpriteOffsetResultXInputField, blockSpriteOffsetResultYInputField,
                blockSpriteOffsetXSlider, blockSpriteOffsetYSlider);
            
            UpdateHelper(ControllerHelper.genericStorage.GetBlockEffectOffset(currentBlockType, currentBlockDirectionType),
                         blockEffectOffsetXInputField, blockEffectOffsetYInputField, blockEffectOffsetResultXInputField, blockEffectOffsetResultYInputField,
                         blockEffectOffsetXSlider, blockEffectOffsetYSlider);

            UpdateHelper(ControllerHelper.genericStorage.GetBlockLightOffset(currentBlockType, currentBlockDirectionType),
                         blockLightOffsetXInputField, blockLightOffsetYInputField, blockLightOffsetResultXInputField, blockLightOffsetResultYInputField,
                         blockLightOffsetXSlider, blockLightOffsetYSlider);
            
            // The shadow sprites and offsets come from the frame entry itself rather than from the
            // storage getters used by UpdateBlock, so the toggle and the direction play no part
            // here.
            blockShadowCenterSpriteRenderer.sprite = sprites[currentIndex].centerShadowSprite;
            blockShadowRightSpriteRenderer.sprite = sprites[currentIndex].rightShadowSprite;
            blockShadowBottomSpriteRenderer.sprite = sprites[currentIndex].bottomShadowSprite;
            blockShadowCornerSpriteRenderer.sprite = sprites[currentIndex].cornerShadowSprite;
            
            blockShadowCenterSpriteRenderer.transform.localPosition = sprites[currentIndex].centerShadowOffset;
            blockShadowRightSpriteRenderer.transform.localPosition = sprites[currentIndex].rightShadowOffset;
            blockShadowBottomSpriteRenderer.transform.localPosition = sprites[currentIndex].bottomShadowOffset;
            blockShadowCornerSpriteRenderer.transform.localPosition = sprites[currentIndex].cornerShadowOffset;
            
            UpdateHelper(sprites[currentIndex].centerShadowOffset,
                         blockShadowCenterOffsetXInputField, blockShadowCenterOffsetYInputField, blockShadowCenterOffsetResultXInputField, blockShadowCenterOffsetResultYInputField, blockShadowCenterOffsetXSlider, blockShadowCenterOffsetYSlider);
        
            UpdateHelper(sprites[currentIndex].rightShadowOffset,
                         blockShadowRightOffsetXInputField, blockShadowRightOffsetYInputField, blockShadowRightOffsetResultXInputField, blockShadowRightOffsetResultYInputField, blockShadowRightOffsetXSlider, blockShadowRightOffsetYSlider);

            UpdateHelper(sprites[currentIndex].bottomShadowOffset,
                         blockShadowBottomOffsetXInputField, blockShadowBottomOffsetYInputField, blockShadowBottomOffsetResultXInputField, blockShadowBottomOffsetResultYInputField, blockShadowBottomOffsetXSlider, blockShadowBottomOffsetYSlider);
        
            UpdateHelper(sprites[currentIndex].cornerShadowOffset,
                         blockShadowCornerOffsetXInputField, blockShadowCornerOffsetYInputField, blockShadowCornerOffsetResultXInputField, blockShadowCornerOffsetResultYInputField, blockShadowCornerOffsetXSlider, blockShadowCornerOffsetYSlider);
        }
    }

    private string GetPixelString(float value)
    {
        return GetPixelInt(value).ToString();
    }

    /// <summary>
    /// Converts units to whole pixels, rounding half away from zero: ±0.005 is added before
    /// scaling, and the cast truncates toward zero. So 0.159 gives 16.4, which becomes 16, and
    /// -0.234 gives -23.9, which becomes -23. The 0.005 equals half a pixel only while pixelSize is
    /// 100.
    /// </summary>
    private int GetPixelInt(float value)
    {
        return (int)((value + (value >= 0 ? 0.005f : -0.005f)) * pixelSize);
    }

    /// <summary>
    /// Same as the overload below, except that both unit values go into one result field as "x y".
    /// </summary>
    private void UpdateHelper(Vector2 offset, InputField inputFieldX, InputField inputFieldY, InputField inputFieldResult, Slider sliderX, Slider sliderY)
    {
        inputFieldX.text = GetPixelString(offset.x);
        inputFieldY.text = GetPixelString(offset.y);
        inputFieldResult.text = offset.x + " " + offset.y;
        sliderX.value = GetPixelInt(offset.x);
        sliderY.value = GetPixelInt(offset.y);
    }
    
    /// <summary>
    /// Pushes a stored offset into one group's controls. The pixel fields and sliders get the
    /// rounded pixel value and the result fields get the raw float; 0.159 shows 16 in the field and
    /// slider but "0.159" as the result. The renderer is not moved here; callers set its position
    /// themselves.
    /// </summary>
    private void UpdateHelper(Vector2 offset, InputField inputFieldX, InputField inputFieldY, InputField inputFieldResultX, InputField inputFieldResultY, Slider sliderX, Slider sliderY)
    {
        inputFieldX.text = GetPixelString(offset.x);
        inputFieldY.text = GetPixelString(offset.y);
        inputFieldResultX.text = "" + offset.x;
        inputFieldResultY.text = "" + offset.y;
        sliderX.value = GetPixelInt(offset.x);
        sliderY.value = GetPixelInt(offset.y);
    }
    
    /// <summary>
    /// Reads the pixel fields, where unparsable or empty text counts as 0 and snaps that axis to 0.
    /// Typing "25" and "-7" places the renderer at (0.25, -0.07). Slider.value clamps to the
    /// slider's range, so a typed value beyond it moves the renderer further than the slider shows.
    /// </summary>
    private void UpdateHelperWithInputField(SpriteRenderer spriteRenderer, InputField inputFieldX, InputField inputFieldY, InputField inputFieldResult, Slider sliderX, Slider sliderY)
    {
        int newX = 0;
        int.TryParse(inputFieldX.text, out newX);
        
        int newY = 0;
        int.TryParse(inputFieldY.text, out newY);

        spriteRenderer.transform.localPosition = new Vector2((float)newX / pixelSize, (float)newY / pixelSize);
        sliderX.value = newX;
        sliderY.value = newY;
        inputFieldResult.text = "" + ((float)newX / pixelSize) + " " + ((float)newY / pixelSize);
    }
    
    /// <summary>
    /// Same as above with separate result fields. When isBlockSprite is true, blockSpriteCorrection
    /// is added to the position only, so typing 10 and 10 places the renderer at (0.26, 0.26) while
    /// the results read 0.1.
    /// </summary>
    private void UpdateHelperWithInputField(SpriteRenderer spriteRenderer, InputField inputFieldX, InputField inputFieldY, InputField inputFieldResultX, InputField inputFieldResultY, Slider sliderX, Slider sliderY, bool isBlockSprite)
    {
        int newX = 0;
        int.TryParse(inputFieldX.text, out newX);
        
        int newY = 0;
        int.TryParse(inputFieldY.text, out newY);

        spriteRenderer.transform.localPosition = new Vector2((float)newX / pixelSize, (float)newY / pixelSize) + 
                                                 (isBlockSprite ? blockSpriteCorrection : Vector2.zero);
        
        sliderX.value = newX;
        sliderY.value = newY;
        inputFieldResultX.text = "" + ((float)newX / pixelSize);
        inputFieldResultY.text = "" + ((float)newY / pixelSize);
    }
    
    /// <summary>
    /// The int cast truncates toward zero (12.7 becomes 12, -3.6 becomes -3), so the position and
    /// fields always use whole pixels, even if a slider allows fractional values.
    /// </summary>
    private void UpdateHelperWithSlider(SpriteRenderer spriteRenderer, InputField inputFieldX, InputField inputFieldY, InputField inputFieldResult, Slider sliderX, Slider sliderY)
    {
        float newX = (int) sliderX.value;
        float newY = (int) sliderY.value;
        
        spriteRenderer.transform.localPosition = new Vector2(newX / pixelSize, newY / pixelSize);
        inputFieldX.text = "" + (int) newX;
        inputFieldY.text = "" + (int) newY;
        inputFieldResult.text = "" + (newX / pixelSize) + " " + (newY / pixelSize);
    }
    
    /// <summary>
    /// Same as above with separate result fields, and the correction is added only when
    /// isBlockSprite is true. The pixel fields are overwritten with the truncated slider values.
    /// </summary>
    private void UpdateHelperWithSlider(SpriteRenderer spriteRenderer, InputField inputFieldX, InputField inputFieldY, InputField inputFieldResultX, InputField inputFieldResultY, Slider sliderX, Slider sliderY, bool isBlockSprite)
    {
        float newX = (int) sliderX.value;
        float newY = (int) sliderY.value;
        
        spriteRenderer.transform.localPosition = new Vector2(newX / pixelSize, newY / pixelSize) + 
                                                 (isBlockSprite ? blockSpriteCorrection : Vector2.zero);;
        
        inputFieldX.text = "" + (int) newX;
        inputFieldY.text = "" + (int) newY;
        inputFieldResultX.text = "" + (newX / pixelSize);
        inputFieldResultY.text = "" + (newY / pixelSize);
    }

    /// <summary>
    /// All four block shadow pieces are re-read in one call, so editing any field re-applies the
    /// other three, and a blank or invalid field puts its piece back at 0.
    /// </summary>
    public void UpdateBlockShadowWithInputField()
    {
        UpdateHelperWithInputField(blockShadowCenterSpriteRenderer, blockShadowCenterOffsetXInputField, blockShadowCenterOffsetYInputField, blockShadowCenterOffsetResultXInputField, blockShadowCenterOffsetResultYInputField, blockShadowCenterOffsetXSlider, blockShadowCenterOffsetYSlider, false);
        UpdateHelperWithInputField(blockShadowRightSpriteRenderer, blockShadowRightOffsetXInputField, blockShadowRightOffsetYInputField, blockShadowRightOffsetResultXInputField, blockShadowRightOffsetResultYInputField, blockShadowRightOffsetXSlider, blockShadowRightOffsetYSlider, false);
        UpdateHelperWithInputField(blockShadowBottomSpriteRenderer, blockShadowBottomOffsetXInputField, blockShadowBottomOffsetYInputField, blockShadowBottomOffsetResultXInputField, blockShadowBottomOffsetResultYInputField, blockShadowBottomOffsetXSlider, blockShadowBottomOffsetYSlider, false);
        UpdateHelperWithInputField(blockShadowCornerSpriteRenderer, blockShadowCornerOffsetXInputField, blockShadowCornerOffsetYInputField, blockShadowCornerOffsetResultXInputField, blockShadowCornerOffsetResultYInputField, blockShadowCornerOffsetXSlider, blockShadowCornerOffsetYSlider, false);
    }

    /// <summary>
    /// Slider counterpart of the above: moving any one shadow slider re-applies all four pieces
    /// from their sliders.
    /// </summary>
    public void UpdateBlockShadowWithSlider()
    {
        UpdateHelperWithSlider(blockShadowCenterSpriteRenderer, blockShadowCenterOffsetXInputField, blockShadowCenterOffsetYInputField, blockShadowCenterOffsetResultXInputField, blockShadowCenterOffsetResultYInputField, blockShadowCenterOffsetXSlider, blockShadowCenterOffsetYSlider, false);
        UpdateHelperWithSlider(blockShadowRightSpriteRenderer, blockShadowRightOffsetXInputField, blockShadowRightOffsetYInputField, blockShadowRightOffsetResultXInputField, blockShadowRightOffsetResultYInputField, blockShadowRightOffsetXSlider, blockShadowRightOffsetYSlider, false);
        UpdateHelperWithSlider(blockShadowBottomSpriteRenderer, blockShadowBottomOffsetXInputField, blockShadowBottomOffsetYInputField, blockShadowBottomOffsetResultXInputField, blockShadowBottomOffsetResultYInputField, blockShadowBottomOffsetXSlider, blockShadowBottomOffsetYSlider, false);
        UpdateHelperWithSlider(blockShadowCornerSpriteRenderer, blockShadowCornerOffsetXInputField, blockShadowCornerOffsetYInputField, blockShadowCornerOffsetResultXInputField, blockShadowCornerOffsetResultYInputField, blockShadowCornerOffsetXSlider, blockShadowCornerOffsetYSlider, false);
    }
    
    /// <summary>
    /// Only the block sprite paths pass true, so only the block sprite keeps the correction that
    /// UpdateBlock applied.
    /// </summary>
    public void UpdateBlockSpriteWithInputField()
    {
        UpdateHelperWithInputField(blockSpriteRenderer, blockSpriteOffsetXInputField, blockSpriteOffsetYInputField, blockSpriteOffsetResultXInputField, blockSpriteOffsetResultYInputField, blockSpriteOffsetXSlider, blockSpriteOffsetYSlider, true);
    }

    public void UpdateBlockSpriteWithSlider()
    {
        UpdateHelperWithSlider(blockSpriteRenderer, blockSpriteOffsetXInputField, blockSpriteOffsetYInputField, blockSpriteOffsetResultXInputField, blockSpriteOffsetResultYInputField, blockSpriteOffsetXSlider, blockSpriteOffsetYSlider, true);
    }
    
    /// <summary>
    /// Moves the effect child even when its GameObject was deactivated for lack of a sprite.
    /// </summary>
    public void UpdateBlockEffectWithInputField()
    {
        UpdateHelperWithInputField(blockEffectSpriteRenderer, blockEffectOffsetXInputField, blockEffectOffsetYInputField, blockEffectOffsetResultXInputField, blockEffectOffsetResultYInputField, blockEffectOffsetXSlider, blockEffectOffsetYSlider, false);
    }

    public void UpdateBlockEffectWithSlider()
    {
        UpdateHelperWithSlider(blockEffectSpriteRenderer, blockEffectOffsetXInputField, blockEffectOffsetYInputField, blockEffectOffsetResultXInputField, blockEffectOffsetResultYInputField, blockEffectOffsetXSlider, blockEffectOffsetYSlider, false);
    }
    
    public void UpdateBlockLightWithInputField()
    {
        UpdateHelperWithInputField(blockLightSpriteRenderer, blockLightOffsetXInputField, blockLightOffsetYInputField, blockLightOffsetResultXInputField, blockLightOffsetResultYInputField, blockLightOffsetXSlider, blockLightOffsetYSlider, false);
    }

    public void UpdateBlockLightWithSlider()
    {
        UpdateHelperWithSlider(blockLightSpriteRenderer, blockLightOffsetXInputField, blockLightOffsetYInputField, blockLightOffsetResultXInputField, blockLightOffsetResultYInputField, blockLightOffsetXSlider, blockLightOffsetYSlider, false);
    }
    
    /// <summary>
    /// Redraws the tree from storage for both dropdown indices. The top sprite is assigned without
    /// a null check. The bottom and each shadow renderer are disabled when their getter returns
    /// null, and their position and controls are then skipped, so those controls keep the values of
    /// the previously shown tree.
    /// </summary>
    private void UpdateTree()
    {
        treeTopSpriteRenderer.sprite = ControllerHelper.genericStorage.GetTreeTop(treeIndexDropDownList.value, treeStepDropDownList.value);
        treeTopSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetTreeTopOffset(treeIndexDropDownList.value, treeStepDropDownList.value);

        UpdateHelper(ControllerHelper.genericStorage.GetTreeTopOffset(treeIndexDropDownList.value, treeStepDropDownList.value), treeSpriteTopOffsetXInputField, treeSpriteTopOffsetYInputField, treeSpriteTopOffsetResultXInputField, treeSpriteTopOffsetResultYInputField, treeSpriteTopOffsetXSlider, treeSpriteTopOffsetYSlider);
        
        // The tree bottom is hidden by disabling its renderer, not by deactivating its GameObject
        // as the block's effect and light are.
        if (ControllerHelper.genericStorage.GetTreeBot(treeIndexDropDownList.value, treeStepDropDownList.value) != null)
        {
            treeBottomSpriteRenderer.enabled = true;
            treeBottomSpriteRenderer.sprite = ControllerHelper.genericStorage.GetTreeBot(treeIndexDropDownList.value, treeStepDropDownList.value);
            treeBottomSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetTreeBotOffset(treeIndexDropDownList.value, treeStepDropDownList.value);
            
            UpdateHelper(ControllerHelper.genericStorage.GetTreeBotOffset(treeIndexDropDownList.value, treeStepDropDownList.value), treeSpriteBottomOffsetXInputField, treeSpriteBottomOffsetYInputField, treeSpriteBottomOffsetResultXInputField, treeSpriteBottomOffsetResultYInputField, treeSpriteBottomOffsetXSlider, treeSpriteBottomOffsetYSlider);
        }
        else
        {
            treeBottomSpriteRenderer.enabled = false;
        }

        
        // Each shadow piece is checked on its own, so any subset of the four can be visible for a
        // given tree and step.
        treeShadowCenterSpriteRenderer.sprite = ControllerHelper.genericStorage.GetTreeShadowCenterSprite(treeIndexDropDownList.value, treeStepDropDownList.value);
        if (treeShadowCenterSpriteRenderer.sprite == null)
        {
            treeShadowCenterSpriteRenderer.enabled = false;
        }
        else
        {
            treeShadowCenterSpriteRenderer.enabled = true;
            treeShadowCenterSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetTreeShadowCenterOffset(treeIndexDropDownList.value, treeStepDropDownList.value);
            
            UpdateHelper(ControllerHelper.genericStorage.GetTreeShadowCenterOffset(treeIndexDropDownList.value, treeStepDropDownList.value), treeShadowCenterOffsetXInputField, treeShadowCenterOffsetYInputField, treeShadowCenterOffsetResultXInputField, treeShadowCenterOffsetResultYInputField, treeShadowCenterOffsetXSlider, treeShadowCenterOffsetYSlider);   
        }
        
        treeShadowRightSpriteRenderer.sprite = ControllerHelper.genericStorage.GetTreeShadowRightSprite(treeIndexDropDownList.value, treeStepDropDownList.value);
        if (treeShadowRightSpriteRenderer.sprite == null)
        {
            treeShadowRightSpriteRenderer.enabled = false;
        }
        else
        {
            treeShadowRightSpriteRenderer.enabled = true;
            treeShadowRightSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetTreeShadowRightOffset(treeIndexDropDownList.value, treeStepDropDownList.value);

            UpdateHelper(ControllerHelper.genericStorage.GetTreeShadowRightOffset(treeIndexDropDownList.value, treeStepDropDownList.value), treeShadowRightOffsetXInputField, treeShadowRightOffsetYInputField, treeShadowRightOffsetResultXInputField, treeShadowRightOffsetResultYInputField, treeShadowRightOffsetXSlider, treeShadowRightOffsetYSlider);   
        }
        
        treeShadowBottomSpriteRenderer.sprite = ControllerHelper.genericStorage.GetTreeShadowBottomSprite(treeIndexDropDownList.value, treeStepDropDownList.value);
        if (treeShadowBottomSpriteRenderer.sprite == null)
        {
            treeShadowBottomSpriteRenderer.enabled = false;
        }
        else
        {
            treeShadowBottomSpriteRenderer.enabled = true;
            treeShadowBottomSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetTreeShadowBottomOffset(treeIndexDropDownList.value, treeStepDropDownList.value);

            UpdateHelper(ControllerHelper.genericStorage.GetTreeShadowBottomOffset(treeIndexDropDownList.value, treeStepDropDownList.value), treeShadowBottomOffsetXInputField, treeShadowBottomOffsetYInputField, treeShadowBottomOffsetResultXInputField, treeShadowBottomOffsetResultYInputField, treeShadowBottomOffsetXSlider, treeShadowBottomOffsetYSlider);   
        }
        
        treeShadowCornerSpriteRenderer.sprite = ControllerHelper.genericStorage.GetTreeShadowCornerSprite(treeIndexDropDownList.value, treeStepDropDownList.value);
        if (treeShadowCornerSpriteRenderer.sprite == null)
        {
            treeShadowCornerSpriteRenderer.enabled = false;
        }
        else
        {
            treeShadowCornerSpriteRenderer.enabled = true;
            treeShadowCornerSpriteRenderer.transform.localPosition = ControllerHelper.genericStorage.GetTreeShadowCornerOffset(treeIndexDropDownList.value, treeStepDropDownList.value);

            UpdateHelper(ControllerHelper.genericStorage.GetTreeShadowCornerOffset(treeIndexDropDownList.value, treeStepDropDownList.value), treeShadowCornerOffsetXInputField, treeShadowCornerOffsetYInputField, treeShadowCornerOffsetResultXInputField, treeShadowCornerOffsetResultYInputField, treeShadowCornerOffsetXSlider, treeShadowCornerOffsetYSlider);   
        }
    }
    
    /// <summary>
    /// Like the block shadow handler: all four pieces are re-applied together, including renderers
    /// that UpdateTree disabled.
    /// </summary>
    public void UpdateTreeShadowsWithInputField()
    {
        UpdateHelperWithInputField(treeShadowCenterSpriteRenderer, treeShadowCenterOffsetXInputField, treeShadowCenterOffsetYInputField, treeShadowCenterOffsetResultXInputField, treeShadowCenterOffsetResultYInputField, treeShadowCenterOffsetXSlider, treeShadowCenterOffsetYSlider, false);
        UpdateHelperWithInputField(treeShadowRightSpriteRenderer, treeShadowRightOffsetXInputField, treeShadowRightOffsetYInputField, treeShadowRightOffsetResultXInputField, treeShadowRightOffsetResultYInputField, treeShadowRightOffsetXSlider, treeShadowRightOffsetYSlider, false);
        UpdateHelperWithInputField(treeShadowBottomSpriteRenderer, treeShadowBottomOffsetXInputField, treeShadowBottomOffsetYInputField, treeShadowBottomOffsetResultXInputField, treeShadowBottomOffsetResultYInputField, treeShadowBottomOffsetXSlider, treeShadowBottomOffsetYSlider, false);
        UpdateHelperWithInputField(treeShadowCornerSpriteRenderer, treeShadowCornerOffsetXInputField, treeShadowCornerOffsetYInputField, treeShadowCornerOffsetResultXInputField, treeShadowCornerOffsetResultYInputField, treeShadowCornerOffsetXSlider, treeShadowCornerOffsetYSlider, false);
    }
    
    public void UpdateTreeShadowsWithSlider()
    {
        UpdateHelperWithSlider(treeShadowCenterSpriteRenderer, treeShadowCenterOffsetXInputField, treeShadowCenterOffsetYInputField, treeShadowCenterOffsetResultXInputField, treeShadowCenterOffsetResultYInputField, treeShadowCenterOffsetXSlider, treeShadowCenterOffsetYSlider, false);
        UpdateHelperWithSlider(treeShadowRightSpriteRenderer, treeShadowRightOffsetXInputField, treeShadowRightOffsetYInputField, treeShadowRightOffsetResultXInputField, treeShadowRightOffsetResultYInputField, treeShadowRightOffsetXSlider, treeShadowRightOffsetYSlider, false);
        UpdateHelperWithSlider(treeShadowBottomSpriteRenderer, treeShadowBottomOffsetXInputField, treeShadowBottomOffsetYInputField, treeShadowBottomOffsetResultXInputField, treeShadowBottomOffsetResultYInputField, treeShadowBottomOffsetXSlider, treeShadowBottomOffsetYSlider, false);
        UpdateHelperWithSlider(treeShadowCornerSpriteRenderer, treeShadowCornerOffsetXInputField, treeShadowCornerOffsetYInputField, treeShadowCornerOffsetResultXInputField, treeShadowCornerOffsetResultYInputField, treeShadowCornerOffsetXSlider, treeShadowCornerOffsetYSlider, false);
    }
    
    /// <summary>
    /// Both tree sprites pass false, so no correction applies. The bottom renderer is moved even
    /// when it is disabled because this tree has no bottom sprite.
    /// </summary>
    public void UpdateTreeSpritesWithInputField()
    {
        UpdateHelperWithInputField(treeTopSpriteRenderer, treeSpriteTopOffsetXInputField, treeSpriteTopOffsetYInputField, treeSpriteTopOffsetResultXInputField, treeSpriteTopOffsetResultYInputField, treeSpriteTopOffsetXSlider, treeSpriteTopOffsetYSlider, false);
        UpdateHelperWithInputField(treeBottomSpriteRenderer, treeSpriteBottomOffsetXInputField, treeSpriteBottomOffsetYInputField, treeSpriteBottomOffsetResultXInputField, treeSpriteBottomOffsetResultYInputField, treeSpriteBottomOffsetXSlider, treeSpriteBottomOffsetYSlider, false);
    }

    /// <summary>
    /// Slider counterpart: moving either tree sprite slider re-applies both top and bottom from
    /// their sliders.
    /// </summary>
    public void UpdateTreeSpritesWithSlider()
    {
        UpdateHelperWithSlider(treeTopSpriteRenderer, treeSpriteTopOffsetXInputField, treeSpriteTopOffsetYInputField, treeSpriteTopOffsetResultXInputField, treeSpriteTopOffsetResultYInputField, treeSpriteTopOffsetXSlider, treeSpriteTopOffsetYSlider, false);
        UpdateHelperWithSlider(treeBottomSpriteRenderer, treeSpriteBottomOffsetXInputField, treeSpriteBottomOffsetYInputField, treeSpriteBottomOffsetResultXInputField, treeSpriteBottomOffsetResultYInputField, treeSpriteBottomOffsetXSlider, treeSpriteBottomOffsetYSlider, false);
    }
}
