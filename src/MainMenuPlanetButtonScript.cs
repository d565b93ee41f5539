/*
 * Drives one planet button in the main menu's world list. InitPlanet fills in the world name and a
 * visitor count with a colored planet icon and material, and a click joins the named world through
 * MainMenuLogic. After Activate, Update rescales the button every frame from its horizontal
 * position via GetPlanetScaleForPosition until Deactivate. InitPlanet must have supplied a
 * MainMenuLogic before Activate or a click, since both use it.
 */
using Kernys.Bson;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuPlanetButtonScript : MonoBehaviour {
	private string planetName = string.Empty;

    /// <summary>
    /// The two halves wrap a color name into a TextMeshPro rich-text tag that selects a per-color
    /// material. For example, Green gives the material "Font-Icons SDF - Green Planet Text" around
    /// the glyph i.
    /// </summary>
    private string iconTextStart = "<font=\"Font-Icons SDF\" material=\"Font-Icons SDF - ";
    private string iconTextEnd = " Planet Text\">i</font>";

    private MainMenuLogic ourMainMenuLogic;
	public Transform planetGroup;

	private Image spritePlanet;
	private TextMeshProUGUI textmeshLabelTitle;
	private TextMeshProUGUI textmeshLabelCount;

    public int visitorCount;

	public float animationDelay;
	public float animationDuration;
	public float percentFromEdgeInPixels;

	private Vector3 startPos = Vector3.zero;

    private bool active = false;
    private float lastPosX;

	void Awake () {
		planetGroup = this.transform.Find("Group");
		spritePlanet = this.transform.Find("Group/Planet").GetComponent<Image>();
		textmeshLabelTitle = this.transform.Find("Group/Text Title").GetComponent<TextMeshProUGUI>();
		textmeshLabelCount = this.transform.Find("Group/Text Count").GetComponent<TextMeshProUGUI>();

		Button button = this.transform.GetComponent<Button>();
		if(button != null) {
			button.onClick.AddListener(() => {
				this.ButtonOnClick();
			});
		}
	}

    public void Activate() {
        active = true;
    }

    public void Deactivate() {
        active = false;
    }

    void Update() {
        if (active) {
            float scale = ourMainMenuLogic.GetPlanetScaleForPosition(this.transform.position.x);
            this.transform.localScale = new Vector3(scale, scale, 1f);
        }
    }

	public void InitPlanet(MainMenuLogic mainmenuLogic = null, string planetName = "", PlanetColor planetColor = PlanetColor.Blue, Material planetMaterial = null, int planetCounter = 0) {
        lastPosX = this.transform.position.x;

		this.planetName = planetName;

		if (mainmenuLogic != null) {
			ourMainMenuLogic = mainmenuLogic;
		}

        planetGroup.localScale = Vector3.one;
        // On small screens the inner group is enlarged: 1.25x for counts up to
        // GetSmallPlanetLimit() and 1.2x above that. Elsewhere it stays at 1x.
        if (DisplayMetricsUtil.IsSmallScreen()) {
            if (planetCounter <= ourMainMenuLogic.GetSmallPlanetLimit()) {
                planetGroup.localScale = new Vector3(1.25f, 1.25f, 1f);
            } else {
                planetGroup.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
        }

        string iconText = iconTextStart;
        // Colors without a case fall to default and use Blue.
        switch (planetColor) {
            default:
            case PlanetColor.Blue:
                iconText += "Blue";
                break;

            case PlanetColor.Green:
                iconText += "Green";
                break;

            case PlanetColor.Orange:
                iconText += "Orange";
                break;

            case PlanetColor.Purple:
                iconText += "Purple";
                break;

            case PlanetColor.Red:
                iconText += "Red";
                break;
        }
        iconText += iconTextEnd;

        visitorCount = planetCounter;
		// A count of 0 or more is shown as the number followed by the icon; for example, 12 with
		// Red gives "12" and then the red icon. Negative counts show three icons instead.
		if (planetCounter >= 0) {
			textmeshLabelCount.text = planetCounter + iconText;
		} else {
			textmeshLabelCount.text = iconText + iconText + iconText; //three times planet icon
		}

		textmeshLabelTitle.text = planetName;

		textmeshLabelCount.fontMaterial = ourMainMenuLogic.GetPlanetTextMaterial(planetColor);

		if (planetMaterial != null) {
			this.spritePlanet.material = planetMaterial;
		}
	}

	private void ButtonOnClick()
    {
		ControllerHelper.audioManager.PlayButtonClick();
		// Buttons initialised without a name ignore clicks apart from playing the click sound.
		if (planetName != string.Empty)
		{
			ourMainMenuLogic.ClickJoinWorldFromMainMenu(this.planetName, string.Empty);
		}
	}
}
