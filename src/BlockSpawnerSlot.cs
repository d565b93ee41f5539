/*
 * Holds one row of a block-type list, with an on/off toggle and a whole number taken from an input
 * field, bound to a prefab instance through SetUIElement. SetUIElement must be given an element
 * first, because SetData rebinds to the current element and writes to the toggle and text found
 * there. ClearData resets the values and hides the row; RefreshUI shows it, sets its order and
 * writes the label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BlockSpawnerSlot : MonoBehaviour
{
	private RectTransform baseObject;
	private TextMeshProUGUI blockTypeLabel;

	private World.BlockType blockType;
	private string blockTypeString;

	private Button toggleButton;
	private bool toggleState;

	private TMP_InputField textField;
	private TextMeshProUGUI textComponent;

	/// <summary>
	/// Starts at 1, and ClearData puts it back to 1.
	/// </summary>
	private int shuffleBagValue = 1;

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Looks up the children of the current element again, then stores the values and shows the
	/// toggle icon and number; the label only changes on RefreshUI.
	/// </summary>
	public void SetData(World.BlockType blockType, bool isSelected, int newShuffleBagValue, System.Action<AIEnemyType> buttonAction = null)
	{
		SetUIElement(baseObject);
		this.blockType = blockType;
		this.blockTypeString = blockType.ToString();
		toggleState = isSelected;
		toggleButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(toggleState);
		shuffleBagValue = newShuffleBagValue;
		textComponent.text = shuffleBagValue.ToString();
	}

	public void ClearData()
	{
		SetData(World.BlockType.None, false, 1, null);
		if (baseObject != null)
		{
			baseObject.gameObject.SetActive(false);
		}
	}

	public void RefreshUI(int siblingIndex = -1)
	{
		if (baseObject != null)
		{
			baseObject.gameObject.SetActive(true);

			// A negative index leaves the row where it is in the sibling order.
			if (siblingIndex >= 0)
			{
				baseObject.SetSiblingIndex(siblingIndex);
			}
			blockTypeLabel.text = blockTypeString;
		}
	}

	public bool HasUIElement()
	{
		return baseObject != null;
	}
	public void SetUIElement(RectTransform baseObject)
	{
		this.baseObject = baseObject;

		if (this.baseObject != null)
		{
			blockTypeLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(this.baseObject, "BlockTypeText");
			toggleButton = BaseMenuUI.FindComponent<Button>(this.baseObject, "Wrapper/ToggleButton");
			textField = BaseMenuUI.FindComponent<TMP_InputField>(this.baseObject, "Wrapper/InputField");
			textComponent = BaseMenuUI.FindComponent<TextMeshProUGUI>(this.baseObject, "Wrapper/InputField/Text");
		}
	}
	public RectTransform GetUIElement()
	{
		return baseObject;
	}
	
	public World.BlockType GetBlockType()
	{
		return blockType;
	}
	
	public bool GetToggleState()
	{
		return toggleState;
	}

	public int GetShuffleBagValue()
	{
		return shuffleBagValue;
	}

	/// <summary>
	/// Flips the stored state and swaps the icon to match, playing a click sound.
	/// </summary>
	public void ChangeToggleState()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		toggleState = !toggleState;
		toggleButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(toggleState);
	}

	/// <summary>
	/// Parses the field's text with StringHelper.GetInt and writes the stored number back, so the
	/// display shows the parsed value rather than the raw input.
	/// </summary>
	public void ParseShuffleBagValueAndSetText()
	{
		shuffleBagValue = StringHelper.GetInt(textField.text);
		textComponent.text = shuffleBagValue.ToString();
	}
}
