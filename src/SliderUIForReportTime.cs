/*
 * Shows a popup for choosing a report time with a slider, in minutes (1–60) or hours (1–24).
 * SetReportSliderValues stores the calling menu and veil layer in statics before the popup opens.
 * The slider can be dragged, scrolled, stepped with the arrow keys or moved by the next and
 * previous buttons. Each of these ends in NewSliderValueSet, which writes the rounded value into
 * the handle label. The confirm button reads that label, and the hours button's sprite, to pass
 * the value and its unit to the caller. Show and hide scale the panel with a ZestKit tween, whose
 * completion handler settles tweenState.
 */
using UnityEngine;
using System.Collections;
using Prime31.ZestKit;
using UnityEngine.UI;
using TMPro;

public class SliderUIForReportTime : BaseMenuUI
{
	private static string topic = "SET REPORT TIME";

	/// <summary>
	/// These bounds are static, so SetNewMax changes them for every instance until ClearValues
	/// restores 1–60.
	/// </summary>
	private static int maxAmount = 60;
	private static int minAmount = 1;
	private static int initialAmount = 5;

	private static string recommentedTimeTextValue = "Recommended time < 15 min";

	private TextMeshProUGUI recommentedTimeText = null;
	private Slider numberSlider = null;
	private TextMeshProUGUI topicText = null;
	private TextMeshProUGUI maxAmountText = null;
	private TextMeshProUGUI minAmountText = null;
	private TextMeshProUGUI sliderFloatAmountText = null;

	private ITween<Vector3> sliderUITween = null;
	
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private static Vector3 visibleScale = new Vector3(1f, 1f, 1f);
	
	private float basicScaleFactor = 0.0f;

	private static GameObject callerMenu = null;

    private static int blackVeilLayer = 0;

	public Sprite[] hoursAndMinutesButtonImages;
	private Button switchToHoursButton = null;
	private Button switchToMinutesButton = null;
	
	protected override void FindOwnComponents()
	{
		topicText = FindComponent<TextMeshProUGUI>("TopItems/HeaderText");
		
		recommentedTimeText = FindComponent<TextMeshProUGUI>("RecommentedTimeText");

		switchToMinutesButton = FindComponent<Button>("SliderItems/MinutesButton");
		switchToHoursButton = FindComponent<Button>("SliderItems/HoursButton");

		numberSlider = FindComponent<Slider>("SliderItems/Slider");
		maxAmountText = FindComponent<TextMeshProUGUI>("SliderItems/MaxAmountText");
		minAmountText = FindComponent<TextMeshProUGUI>("SliderItems/MinAmountText");

		sliderFloatAmountText = FindComponent<TextMeshProUGUI>("SliderItems/Slider/Handle Slide Area/Handle/FloatingAmountText");
	}
	
	protected override void SetupMenu(int width, int height)
	{
		// The size is divided by the scale factor so that, once shown at visibleScale, the panel
		// covers width×height. Example: width 1080 with factor 2 gives a sizeDelta of 540, shown
		// at scale 2.
		basicScaleFactor = globalScaleFactorForMenus;
		visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);
		
		RectTransform ownRect = GetComponent<RectTransform>();
		ownRect.sizeDelta = new Vector2((float)width / basicScaleFactor, (float)height / basicScaleFactor);
		
		RectTransform sliderItems = FindComponent<RectTransform>("SliderItems");
		RectTransform bottomItems = FindComponent<RectTransform>("BottomItems");

		// The divide and multiply together scale each group by dpiFactor alone. Example: a scale
		// of 1 with factor 2 and dpi 1.5 becomes 0.5 and then 1.5.
		sliderItems.localScale /= basicScaleFactor;
		sliderItems.localScale *= basicScaleFactor * dpiFactor;

		bottomItems.localScale /= basicScaleFactor;
		bottomItems.localScale *= basicScaleFactor*dpiFactor;
	}

	private void Update()
	{
		float scrollDelta = 0.0f;
		
		// The wheel takes priority, and the arrow keys count only on release when the wheel is
		// idle. Only the sign matters, so each frame moves the slider at most one step.
		scrollDelta = Input.GetAxis(ConfigData.mouseScrollWheelName);
		
		if(scrollDelta == 0.0f)
		{
			if(Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.LeftArrow))
			{
				scrollDelta-=1.0f;
			}
			else if(Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.RightArrow))
			{
				scrollDelta+=1.0f;
			}
		}
		
		if(scrollDelta != 0.0f)
		{
			if(scrollDelta > 0.0f)
			{
				// Steps stay within minAmount..maxAmount, the bounds that SetNewMax and
				// ClearValues also give the slider.
				if(numberSlider.value < maxAmount)
				{
					numberSlider.value++;
				}
			}
			else
			{
				if(numberSlider.value > minAmount)
				{
					numberSlider.value--;
				}
			}
			
			NewSliderValueSet();
		}
	}
	
	public override void DoVisualRefresh()
	{
		// Starts at the hidden scale, so the show tween grows from it.
		transform.localScale = hiddenScale;
		
		topicText.text = topic;
		recommentedTimeText.text = recommentedTimeTextValue;
		NewSliderValueSet();
	}
	
	public static void SetReportSliderValues(GameObject caller, int blackVeilLayer = 1)
	{
		callerMenu = caller;
        SliderUIForReportTime.blackVeilLayer = blackVeilLayer;
	}
	
	private void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUIForReportTime));
	}

	public void ClearValues()
	{
		recommentedTimeTextValue = "Recommended time < 15 min";
		maxAmount = 60;
		minAmount = 1;
		numberSlider.minValue = minAmount;
		numberSlider.maxValue = maxAmount;
		maxAmountText.text = maxAmount.ToString();
		minAmountText.text = minAmount.ToString();

		// Minutes mode gives image 1 to the minutes button. Hours mode gives it to the hours
		// button, which PositiveButtonClicked tests to pick the unit.
		SwitchButtonImagesForMinutesAndHours(1, 0);

		numberSlider.value = initialAmount;
		sliderFloatAmountText.text = initialAmount.ToString();

		NewSliderValueSet();
	}

	public override void HardwareBackButtonPressed()
	{
		NegativeButtonClicked();
	}
	
	public void PositiveButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{
			return;
		}

		// Confirming is refused while the slider is above the current maximum.
		if (CheckAndSetStateForPositiveButton() == false)
		{
			return;
		}
		
		if(callerMenu != null)
		{
			// Reads the label rather than the slider, so the rounded whole number last written by
			// NewSliderValueSet or SetNewMax is used.
			int finalReportTime = System.Convert.ToInt32(sliderFloatAmountText.text);
			bool valueIsInMinutes = true;
			if (DoesButtonEqualsIndex(switchToHoursButton.image.sprite, 1))
			{
				valueIsInMinutes = false;
			}
			
			// The caller must carry an AdminToolsReportsDisplaySystemUI component.
			callerMenu.GetComponent<AdminToolsReportsDisplaySystemUI>().GetTimeFromSlider(finalReportTime, valueIsInMinutes);
		}
		
		// The popup closes even when no caller was registered.
		ClosePopup();
	}
	
	public void NegativeButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{
			return;
		}
		
		ClosePopup();
	}

	public void SwitchToHoursButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{
			return;
		}

		// Switching units resets the value to initialAmount (5) and relabels the bounds.
		SetNewMax(24);

		SwitchButtonImagesForMinutesAndHours(0, 1);
	}
	
	public void SwitchToMinutesButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{
			return;
		}

		SetNewMax(60);

		SwitchButtonImagesForMinutesAndHours(1, 0);
	}

	private void SwitchButtonImagesForMinutesAndHours(int index1, int index2)
	{
		switchToMinutesButton.image.sprite = hoursAndMinutesButtonImages[index1];
		switchToHoursButton.image.sprite = hoursAndMinutesButtonImages[index2];
	}
	
	private bool DoesButtonEqualsIndex(Sprite spriteToTest, int index)
	{
		if (spriteToTest == hoursAndMinutesButtonImages[index])
		{
			return true;
		}
		
		return false;
	}

	private bool CheckAndSetStateForPositiveButton()
	{
		if (numberSlider.value > maxAmount)
		{
			return false;
		}
		
		return true;
	}

	private void SetNewMax(int newMax)
	{
		maxAmount = newMax;
		numberSlider.minValue = minAmount;
		numberSlider.maxValue = newMax;
		numberSlider.value = initialAmount;
		sliderFloatAmountText.text = initialAmount.ToString();
		maxAmountText.text = newMax.ToString();
		minAmountText.text = minAmount.ToString();
	}

	public void NewSliderValueSet()
	{
		// The slider may hold fractions while dragged. For example, 7.6 is shown as 8.
		int wholeNumberToSet = Mathf.RoundToInt(numberSlider.value);

		sliderFloatAmountText.text = wholeNumberToSet.ToString();
	}

	public void NextButtonPressed()
	{
		if(numberSlider.value < maxAmount)
		{
			numberSlider.value++;
		}
		
		NewSliderValueSet();
	}
	
	public void PrevButtonPressed()
	{
		if(numberSlider.value > minAmount)
		{
			numberSlider.value--;
		}
		
		NewSliderValueSet();
	}
	
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		// Waits one frame before starting the tween.
		yield return null;
		
		System.Action<ITween<Vector3>> completionHandler = delegate(ITween<Vector3> obj)
		{
			// The menu comes from the tween context set by setContext(this) in SliderUIAnimation.
			SliderUIForReportTime retreivedMenu = (SliderUIForReportTime) obj.context;
			retreivedMenu.HideCompleted();
		};

		SliderUIAnimation(hiddenScale, MenuTweenState.Hidden, false, completionHandler);
	}
	
	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		
		System.Action<ITween<Vector3>> completionHandler = delegate(ITween<Vector3> obj)
		{
			SliderUIForReportTime retreivedMenu = (SliderUIForReportTime) obj.context;
			retreivedMenu.ShowCompleted();
		};
		
		SliderUIAnimation(visibleScale, MenuTweenState.Visible, false, completionHandler);
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	public override int GetBlackVeilLayer()
	{
		// The layer is set by SetReportSliderValues, whose parameter defaults to 1; until that is
		// called the layer is 0.
		return blackVeilLayer;
	}
	
	private void SliderUIAnimation(Vector3 newLocalScale, MenuTweenState newState
	                     , bool forced, System.Action<ITween<Vector3>> doAfterTween)
	{
		// Both callers in this class pass false, so only the tween branch runs from here.
		if(forced)
		{
			tweenState = newState;
			if(sliderUITween != null)
			{
				sliderUITween.stop(true, false);
			}
			
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			// tweenState stays Tweening for the 0.25-second tween until HideCompleted or
			// ShowCompleted sets the final state.
			sliderUITween = transform.ZKlocalScaleTo(newLocalScale, .25f).setContext(this)
					.setCompletionHandler(doAfterTween); 
			sliderUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// The object is deactivated only after the hide tween has finished shrinking it.
		gameObject.SetActive(false);
	}
	
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}
}
