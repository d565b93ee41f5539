/*
 * Keeps one enemy type's spawn settings (an on/off toggle, a shuffle-bag value and a direction)
 * and mirrors them into a UI row whose controls are found by child path. SetUIElement binds the
 * row's controls, and SetData fills the fields and writes them into those controls. RefreshUI then
 * shows the row and writes its label. The row's callbacks write user edits back into the fields,
 * which the getters return. SetUIElement must be given a row before SetData or ClearData, because
 * both write straight into the bound controls.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class AIEnemySpawnerSlot : MonoBehaviour
{
	private RectTransform baseObject = null;
	
	private TextMeshProUGUI aiEnemyTypeLabel = null;

	//data part
	private AIEnemyType aiEnemyType;
	private string aiEnemyTypeString = null;

	private Button toggleButton = null;
	private bool toggleState = false;

    private int shuffleBagValue = 1;

	private int aiEnemyDirection = 0;
	private int[] supportedDirections;

	private TMP_InputField textField = null;
	private TextMeshProUGUI textComponent = null;

	private TMP_Dropdown dropDown = null;

	void Start ()
	{

	}

	public void SetData(AIEnemyType aiEnemyType, bool isSelected
	                    , int newShuffleBagValue, int newAIEnemyDirection
	                    , int[] newSupportedAIEnemyDirections
	                    , System.Action<AIEnemyType> buttonAction = null)
	{

		// Re-resolves the controls from the row already held, so a row must have been bound
		// earlier through SetUIElement.
		SetUIElement(baseObject);

		this.aiEnemyType = aiEnemyType;
		// Cached for RefreshUI; the label itself is only rewritten there, not here.
		aiEnemyTypeString = aiEnemyType.ToString();

		toggleState = isSelected;
		toggleButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(toggleState);

        shuffleBagValue = newShuffleBagValue;
        textComponent.text = shuffleBagValue.ToString();

		// The requested direction is kept only if it appears in the supported list; otherwise the
		// type's default is used. Example: supported {0, 2} with request 1 falls back to the
		// default.
		bool isNewCurrentDirectionSet = false;

		for (int i=0; i < newSupportedAIEnemyDirections.Length; i++)
		{
			if (newSupportedAIEnemyDirections[i] == newAIEnemyDirection)
			{
				isNewCurrentDirectionSet = true;
				break;
			}
		}

		if (isNewCurrentDirectionSet == true)
		{
			aiEnemyDirection = newAIEnemyDirection;
		}
		else
		{
			aiEnemyDirection = (int) AIEnemyConfigData.GetAIEnemyDefaultDirection(this.aiEnemyType);
		}

		// The dropdown is shown only when there is a choice. With one or zero supported directions
		// it is hidden, but the array is still stored.
		if (newSupportedAIEnemyDirections.Length > 1)
		{
			supportedDirections = newSupportedAIEnemyDirections;

			List<TMP_Dropdown.OptionData> dropDownList = new List<TMP_Dropdown.OptionData>();
			
			// Stays 0 when no supported entry matches the current direction, so the first option
			// is then selected.
			int foundDropDownIndexToset = 0;
			for (int i=0; i < supportedDirections.Length; i++)
			{
				TMP_Dropdown.OptionData temp = new TMP_Dropdown.OptionData();
				// Option i is built from supportedDirections[i], and AIEnemyDirectionChanged
				// relies on that same order.
				temp.text = ((AIEnemyDirection)supportedDirections[i]).ToString();
				dropDownList.Add(temp);
				if (supportedDirections[i] == aiEnemyDirection)
				{
					foundDropDownIndexToset = i;
				}
			}

			dropDown.options = dropDownList;
			dropDown.value = foundDropDownIndexToset;

			dropDown.gameObject.SetActive(true);
		}
		else
		{
			supportedDirections = newSupportedAIEnemyDirections;

			dropDown.gameObject.SetActive(false);
		}
	}

	public void ClearData()
	{
		// Resets to type None with shuffle value 1 and None's default and supported directions,
		// then hides the row.
		SetData(AIEnemyType.None, false, 1, (int) AIEnemyConfigData.GetAIEnemyDefaultDirection(AIEnemyType.None)
		        , AIEnemyConfigData.GetSupportedAIEnemyDirectionsIntArray(AIEnemyType.None));
		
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

			// The default of -1, or any negative value, leaves the row's position among its
			// siblings unchanged.
			if(siblingIndex >= 0)
			{
				baseObject.SetSiblingIndex(siblingIndex);
			}

			aiEnemyTypeLabel.text = aiEnemyTypeString;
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
			// Paths are relative to the row. A null row leaves the previously found controls in
			// place.
			aiEnemyTypeLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(this.baseObject, "AIEnemyTypeText");
			
			toggleButton = BaseMenuUI.FindComponent<Button>(this.baseObject, "Wrapper/ToggleButton");

			textField = BaseMenuUI.FindComponent<TMP_InputField>(this.baseObject, "Wrapper/InputField");
			textComponent = BaseMenuUI.FindComponent<TextMeshProUGUI>(this.baseObject, "Wrapper/InputField/Text");

			dropDown = BaseMenuUI.FindComponent<TMP_Dropdown>(this.baseObject, "Wrapper/Dropdown");
		}
	}

	public RectTransform GetUIElement()
	{
		return baseObject;
	}

	public AIEnemyType GetAIEnemyType()
	{
		return aiEnemyType;
	}

	public bool GetToggleState()
	{
		return toggleState;
	}

	public int GetShuffleBagValue()
	{
		return shuffleBagValue;
	}

	public int GetAIEnemyDirection()
	{
		return aiEnemyDirection;
	}

	public void ChangeToggleState()
	{
		ControllerHelper.audioManager.PlayButtonClick();

		toggleState = !toggleState;
		toggleButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(toggleState);
	}

	public void ParseShuffleBagValueAndSetText()
	{
		// Parses the typed text through StringHelper.GetInt and writes the resulting number back,
		// so the display shows the stored value.
		shuffleBagValue = StringHelper.GetInt(textField.text);
		textComponent.text = shuffleBagValue.ToString();
	}

	public void AIEnemyDirectionChanged()
	{
		// The dropdown value is an index into supportedDirections, in the order SetData used to
		// build the options.
		aiEnemyDirection = supportedDirections[dropDown.value];
	}
}
