/*
 * A list entry for one shared world, either as a top-rated world or as a world of the week.
 * SetButtonGroupType picks which info group is shown. SetInfo fills in the name, owner, tag,
 * alternating background and either the rating or the week number. Clicking the entry joins the
 * world under the name it shows.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TopRatedWorldButton : MonoBehaviour {

    public enum ButtonGroupType
    {
    		WORLD_OF_THE_WEEK,
    		TOP_RATED_WORLD
    }

	public GameObject topRatedInfoGroup;
    public GameObject worldOfTheWeekInfoGroup;

    public Image worldTagImage;
    public TextMeshProUGUI orderNumber;
    public TextMeshProUGUI worldName;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI weekInfoText;
    public TextMeshProUGUI howmanyRatings;
    public TextMeshProUGUI ratingsAVG;

    public Sprite lightBackground;
    public Sprite darkBackground;

    private Image targetImage;
	/// <summary>
	/// Defaults to top-rated, so SetInfo fills the rating fields unless SetButtonGroupType is
	/// called first.
	/// </summary>
	private ButtonGroupType myGroupType = ButtonGroupType.TOP_RATED_WORLD;

    // Use this for initialization
    void Start () {

        // Join the World when you hit the button!
        GetComponent<Button>().onClick.AddListener(HandleClick);

		targetImage = GetComponent<Image>();
    }
	
	void HandleClick()
	{
        ControllerHelper.audioManager.PlayButtonClick();

        // Joins by the displayed name text, so SetInfo must have run before the entry is clicked.
        MainMenuLogic.GetInstance().ClickJoinWorldFromMainMenu(worldName.text, String.Empty);
    }

	public void SetButtonGroupType(ButtonGroupType t)
	{
		if (t == ButtonGroupType.WORLD_OF_THE_WEEK)
		{
			worldOfTheWeekInfoGroup.SetActive(true);
			topRatedInfoGroup.SetActive(false);
		}
		else
		{
			worldOfTheWeekInfoGroup.SetActive(false);
			topRatedInfoGroup.SetActive(true);
		}

		this.myGroupType = t;
	}


    /// <summary>
    /// A null worldInfo leaves the button as it is.
    /// </summary>
    public void SetInfo(World.WorldBasicInfo worldInfo, int iOrderNumber)
    {
        if (worldInfo != null)
        {
            int iRemainder = iOrderNumber % 2;

            // SetInfo can run before Start, so the Image is fetched here if it is not set yet.
            if (null == this.targetImage)
            {
                this.targetImage = this.GetComponent<Image>();
            }

            // Backgrounds alternate by order number: 1 is light, 2 is dark, 3 is light again.
            if (iRemainder == 0)
            {
                this.targetImage.sprite = this.darkBackground;
            }
            else
            {
                this.targetImage.sprite = this.lightBackground;
            }

            this.worldName.text = worldInfo.worldName;
            this.playerName.text = worldInfo.worldOwnerName;
            this.orderNumber.text = iOrderNumber.ToString();

            if (worldInfo.worldTag == WorldTag.None)
            {
                this.worldTagImage.gameObject.SetActive(false);
            }
            else
            {
                this.worldTagImage.gameObject.SetActive(true);
                this.worldTagImage.sprite = ControllerHelper.uiSpriteStorage.GetTagSprite(worldInfo.worldTag);
            }
            this.worldTagImage.SetNativeSize();

            // The groups are switched again here from the stored type, so SetButtonGroupType has
            // to be called before SetInfo.
            if (this.myGroupType == ButtonGroupType.TOP_RATED_WORLD)
            {
                this.topRatedInfoGroup.gameObject.SetActive(true);
                this.worldOfTheWeekInfoGroup.gameObject.SetActive(false);

                this.howmanyRatings.text = worldInfo.ratingCount.ToString() + " ratings";
                // One decimal place, so 4.26 is shown as 4.3.
                this.ratingsAVG.text = worldInfo.ratingAverage.ToString("0.0");
            }
            else
            {
                this.topRatedInfoGroup.gameObject.SetActive(false);
                this.worldOfTheWeekInfoGroup.gameObject.SetActive(true);

                DateTime dateTime = worldInfo.worldOfTheWeekDate;

                DateTimeFormatInfo dateTimeFormat = System.Globalization.DateTimeFormatInfo.CurrentInfo;
                Calendar calendar = dateTimeFormat.Calendar;

                // The week number follows the current culture's calendar rule and first day of the
                // week. The text reads as the week, a slash and the four-digit year of the date.
                int weekNumber = calendar.GetWeekOfYear(dateTime, dateTimeFormat.CalendarWeekRule, dateTimeFormat.FirstDayOfWeek);

                this.weekInfoText.text = weekNumber.ToString() + "/" + dateTime.ToString("yyyy");

            }
        }
    }
}
