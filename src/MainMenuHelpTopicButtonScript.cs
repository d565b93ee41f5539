/*
 * Fills one help-topic button in the main menu from a MainMenuHelpTopic entry and wires its click
 * to open the HelpPopupUI with that topic's title, full description, large image and arrow
 * settings. Awake finds the scene's MainMenuLogic and the child Image, Title and Description
 * components. Init uses them, so it must run after Awake.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class MainMenuHelpTopicButtonScript : MonoBehaviour {

	private const string prefix 		= "HELPMENU_";
	private const string titlePostFix 	= "_TITLE";
	private const string briefPostFix 	= "_BRIEF";
	private const string descPostFix		= "_DESCRIPTION";

	public GameObject group;

	// object references
	private MainMenuLogic mainMenu;
	private Button button;
	private TextMeshProUGUI textmeshLabelTitle, textmeshLabelBrief;
	public Image smallImage;

	private void Awake() {
		GameObject goMainMenuLogic = GameObject.Find("MainMenuLogic");
		// The child lookups only happen when an object named MainMenuLogic is found, so otherwise
		// the button and labels stay unassigned.
		if ( goMainMenuLogic != null ) {
			mainMenu = goMainMenuLogic.GetComponent<MainMenuLogic>();
			button   = this.transform.GetComponent<Button>();

			smallImage = this.transform.Find("Image").GetComponent<Image>();
			textmeshLabelTitle   = this.transform.Find("Title").GetComponent<TextMeshProUGUI>();
			textmeshLabelBrief   = this.transform.Find("Description").GetComponent<TextMeshProUGUI>();
		}
	}

	public void Init(MainMenuWorldsSubMenuHelp.MainMenuHelpTopic info) {
		smallImage.sprite = info.topicImage;

		// Text keys are built as HELPMENU_ + topic + suffix; for example, topic X gives
		// HELPMENU_X_TITLE. A literal backslash-n in the localized text becomes a real line break.
		string title =  TextManager.GetText(MainMenuHelpTopicButtonScript.prefix + info.topic + MainMenuHelpTopicButtonScript.titlePostFix).Replace("\\n", System.Environment.NewLine);
		string brief = TextManager.GetText(MainMenuHelpTopicButtonScript.prefix + info.topic + briefPostFix).Replace("\\n", System.Environment.NewLine);
		string description =  TextManager.GetText(MainMenuHelpTopicButtonScript.prefix + info.topic + descPostFix).Replace("\\n", System.Environment.NewLine);

		textmeshLabelTitle.text = title;
		textmeshLabelBrief.text = brief;

		Sprite popupImage = info.fullImage;

		HelpPopupUI.ArrowInfo arrow = new HelpPopupUI.ArrowInfo();
		arrow.arrowPosition = info.arrowPosition;
		arrow.direction = info.direction;
		arrow.type = info.type;

		// Clearing listeners first lets Init run again on a reused button without one click
		// opening several popups. The lambda captures the strings and arrow built above.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => {
			mainMenu.GetUIElementOfType<HelpPopupUI>().SetupAndShow(title, description, popupImage, arrow);
		});
	}
}
