/*
 * Fills one settings row that has a label and a slot for an input button, a toggle or a dropdown.
 * Each control is found by child path the first time one of its setters runs. That setter then
 * shows the control and hides whichever of the other two have already been found. Action setters
 * clear earlier listeners first, so a reused row fires only its latest callback.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettingSlotPC : MonoBehaviour
{
    TextMeshProUGUI settingLabel;

    Button inputButton;
    TextMeshProUGUI inputButtonLabel;

    Button toggleButton;
    TextMeshProUGUI toggleLabel;

    TMP_Dropdown dropdown;

    /// <summary>
    /// Returns false until a dropdown setter has run, because the dropdown is looked up only then.
    /// </summary>
    public bool IsDropDownExpanded()
    {
        if(dropdown != null)
        {
            return dropdown.IsExpanded;
        }
        return false;
    }

    public void SetSettingName(string newName)
    {
        if (settingLabel == null)
        {
            // Looked up once and cached, so later calls only change the text.
            settingLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "SettingLabel");
        }
        settingLabel.text = newName;
    }

    public void SetInputButtonAction(UnityAction action)
    {
        ActivateInputButton();
        inputButton.onClick.RemoveAllListeners();
        inputButton.onClick.AddListener(action);
    }

    public void SetInputButtonText(string newText)
    {
        ActivateInputButton();
        if (inputButtonLabel == null)
        {
            inputButtonLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "SettingItem/Input/CurrentSettingLabel");
        }
        inputButtonLabel.text = newText;
    }

    public void SetToggleButtonAction(UnityAction action)
    {
        ActivateToggle();
        toggleButton.onClick.RemoveAllListeners();
        toggleButton.onClick.AddListener(action);
    }

    public void SetToggleState(bool enabled)
    {
        ActivateToggle();
        if (toggleLabel == null)
        {
            toggleLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "SettingItem/Toggle/ToggleLabel");
        }
        // The label is cached, but the indicator image is looked up on every call and gets the
        // sprite matching enabled.
        toggleLabel.text = enabled ? "enabled" : "disabled";
        BaseMenuUI.FindComponent<Image>(toggleButton.transform, "ToggleIndicatorBG/ToggleIndicator").sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(enabled);
    }

    public void SetDropdownSettings(List<TMP_Dropdown.OptionData> options)
    {
        ActivateDropdown();
        dropdown.options = options;
    }

    public void SetDropdownSelection(int selection)
    {
        ActivateDropdown();
        dropdown.value = selection;
    }

    public void SetDropdownSelectionAction(UnityAction<int> action)
    {
        ActivateDropdown();
        dropdown.onValueChanged.RemoveAllListeners();
        dropdown.onValueChanged.AddListener(action);
    }

    private void ActivateInputButton()
    {
        if (inputButton == null)
        {
            inputButton = BaseMenuUI.FindComponent<Button>(transform, "SettingItem/Input");
        }
        inputButton.gameObject.SetActive(true);
        // Other controls are hidden only once they have been found; a control never looked up
        // keeps the state it has in the row's hierarchy.
        if(toggleButton != null)
        {
            toggleButton.gameObject.SetActive(false);
        }
        if (dropdown != null)
        {
            dropdown.gameObject.SetActive(false);
        }
    }

    private void ActivateDropdown()
    {
        if (dropdown == null)
        {
            dropdown = BaseMenuUI.FindComponent<TMP_Dropdown>(transform, "SettingItem/Dropdown");
        }
        dropdown.gameObject.SetActive(true);
        if (toggleButton != null)
        {
            toggleButton.gameObject.SetActive(false);
        }
        if (inputButton != null)
        {
            inputButton.gameObject.SetActive(false);
        }
    }

    private void ActivateToggle()
    {
        if (toggleButton == null)
        {
            toggleButton = BaseMenuUI.FindComponent<Button>(transform, "SettingItem/Toggle");
        }
        toggleButton.gameObject.SetActive(true);
        if (dropdown != null)
        {
            dropdown.gameObject.SetActive(false);
        }
        if (inputButton != null)
        {
            inputButton.gameObject.SetActive(false);
        }
    }
}
