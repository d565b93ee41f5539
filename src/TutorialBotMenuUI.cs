/*
 * Edits one tutorial bot placed in the world. OpenMenu binds the panel to an item and its map
 * point, then copies the item's fields into the controls. Each control handler writes its change
 * straight into that item, so OK and Cancel only hide the panel and nothing is rolled back. The
 * three int fields mirror the item's cycled values, so the step buttons continue from what is
 * stored. Start finds the controls by child name, wires their events and registers the panel in
 * ControllerHelper.
 */
using UnityEngine;
using UnityEngine.UI;
using BasicTypes;

public class TutorialBotMenuUI : MonoBehaviour
{
    public GameObject menuParent;
    public InputField signTextInputField;
    public InputField deltaKeyInputField;
    public Text bodyAnimationText;
    public Toggle playFaceAnimationToggle;
    public Text faceAnimationText;
    public Text directionText;
    public InputField customDataInputField;

    private WorldItemBase worldItemBase;
    private Vector2i mapPoint;
    private int bodyAnimationInt;
    private int faceAnimationInt;
    private int directionInt;

    void Start()
    {
        // The lookups, the listeners and the ControllerHelper registration all happen only when
        // menuParent is left unassigned. With an assigned parent, Start just hides the panel, so
        // those references must then come from the inspector.
        if (menuParent == null)
        {
            menuParent = gameObject;

            signTextInputField = transform.Find("SignTextInputField").GetComponent<InputField>();
            deltaKeyInputField = transform.Find("DeltaKeyInputField").GetComponent<InputField>();
            bodyAnimationText = transform.Find("BodyAnimationText").GetComponent<Text>();
            playFaceAnimationToggle = transform.Find("TogglePlayFaceAnimation").GetComponent<Toggle>();
            faceAnimationText = transform.Find("FaceAnimationText").GetComponent<Text>();
            directionText = transform.Find("DirectionText").GetComponent<Text>();
            customDataInputField = transform.Find("CustomDataInputField").GetComponent<InputField>();

            transform.Find("ButtonOk").GetComponent<Button>().onClick.AddListener(() => OkButtonClicked());
            transform.Find("ButtonCancel").GetComponent<Button>().onClick.AddListener(() => CancelButtonClicked());
            transform.Find("SignTextInputField").GetComponent<InputField>().onEndEdit.AddListener((string value) => SignTextChanged(value));
            transform.Find("DeltaKeyInputField").GetComponent<InputField>().onEndEdit.AddListener((string value) => DeltaKeyChanged(value));
            transform.Find("ButtonBodyAnimation").GetComponent<Button>().onClick.AddListener(() => BodyAnimationChanged());
            transform.Find("TogglePlayFaceAnimation").GetComponent<Toggle>().onValueChanged.AddListener((bool value) => PlayFaceAnimationChanged(value));
            transform.Find("ButtonFaceAnimation").GetComponent<Button>().onClick.AddListener(() => FaceAnimationChanged());
            transform.Find("ButtonDirection").GetComponent<Button>().onClick.AddListener(() => DirectionChanged());
            // Text that does not parse as an int is ignored. The item keeps its old customData
            // while the field still shows the typed text.
            customDataInputField.onEndEdit.AddListener((string value) =>
            {
                int parsedValue;
                if (int.TryParse(value, out parsedValue))
                {
                    CustomDataChanged(parsedValue);
                }
            });

            ControllerHelper.tutorialBotMenuUI = this;
        }
        // The panel stays hidden until OpenMenu shows it.
        CloseMenu();
    }

    void Update()
    {

    }

    public void SignTextChanged(string value)
    {
        ((ISign)worldItemBase).SetText(value);
    }

    public void DeltaKeyChanged(string value)
    {
        ((TutorialBotData)worldItemBase).deltaKey = value;
    }

    public void BodyAnimationChanged()
    {
        // Steps through six values and wraps: from 5 the value becomes 6, which resets to 0. The
        // label shows the enum name for that number.
        this.bodyAnimationInt++;
        if (this.bodyAnimationInt >= 6)
        {
            this.bodyAnimationInt = 0;
        }
        ((TutorialBotData)worldItemBase).bodyAnimation = this.bodyAnimationInt;
        this.bodyAnimationText.text = ((TutorialBot.TutorialBotBodyAnimationType)this.bodyAnimationInt).ToString();
    }

    public void PlayFaceAnimationChanged(bool value)
    {
        ((TutorialBotData)worldItemBase).playFaceAnimation = value;
    }

    public void FaceAnimationChanged()
    {
        // Same cycle with eight values, so 7 wraps to 0.
        this.faceAnimationInt++;
        if (this.faceAnimationInt >= 8)
        {
            this.faceAnimationInt = 0;
        }
        ((TutorialBotData)worldItemBase).faceAnimation = this.faceAnimationInt;
        this.faceAnimationText.text = ((TutorialBot.TutorialBotFaceAnimationType)this.faceAnimationInt).ToString();
    }

    public void DirectionChanged()
    {
        // Toggles between Left and Right, and any stored value other than Left goes to Left. The
        // item's block direction and its data direction are both set before the world controller
        // is asked to update the bot at the remembered map point.
        if (this.directionInt == (int)Player.Direction.Left)
        {
            this.directionInt = (int)Player.Direction.Right;
            worldItemBase.blockDirection = BlockDirection.Right;
        }
        else
        {
            this.directionInt = (int)Player.Direction.Left;
            worldItemBase.blockDirection = BlockDirection.Left;
        }
        ((TutorialBotData)worldItemBase).direction = this.directionInt;
        this.directionText.text = ((Player.Direction)this.directionInt).ToString();
        ControllerHelper.worldController.ChangeTutorialBotDirection(this.mapPoint);
    }

    public void CustomDataChanged(int value)
    {
        ((TutorialBotData)worldItemBase).customData = value;
    }

    public void OkButtonClicked()
    {
        // The handlers already wrote every edit into the item, so closing is all that is left.
        CloseMenu();
    }

    public void CancelButtonClicked()
    {
        // Changes made while the panel was open stay in the item; this only hides the panel.
        CloseMenu();
    }

    /// <summary>
    /// Must run before any change handler, because they all cast worldItemBase. The item passed
    /// here must be both a TutorialBotData and an ISign.
    /// </summary>
    public void OpenMenu(WorldItemBase td, Vector2i mapPoint)
    {
        this.mapPoint = mapPoint;
        menuParent.SetActive(true);
        worldItemBase = td;
        this.bodyAnimationInt = ((TutorialBotData)worldItemBase).bodyAnimation;
        this.faceAnimationInt = ((TutorialBotData)worldItemBase).faceAnimation;
        this.directionInt = ((TutorialBotData)worldItemBase).direction;
        signTextInputField.text = ((ISign)worldItemBase).GetText();
        deltaKeyInputField.text = ((TutorialBotData)worldItemBase).deltaKey;
        bodyAnimationText.text = ((TutorialBot.TutorialBotBodyAnimationType)this.bodyAnimationInt).ToString();
        // The item is assigned above before isOn is set. Setting isOn raises onValueChanged, whose
        // handler writes the same value back into this item.
        playFaceAnimationToggle.isOn = ((TutorialBotData)worldItemBase).playFaceAnimation;
        faceAnimationText.text = ((TutorialBot.TutorialBotFaceAnimationType)this.faceAnimationInt).ToString();
        directionText.text = ((Player.Direction)this.directionInt).ToString();
        customDataInputField.text = ((TutorialBotData)worldItemBase).customData.ToString();
    }

    public void CloseMenu()
    {
        menuParent.SetActive(false);
    }
}
