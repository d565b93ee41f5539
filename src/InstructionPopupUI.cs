/*
 * Shows a modal tutorial popup that scales in from the shared hidden scale and closes on tap. The
 * static SetInfo stores the topic, body, sprite and arrow key for every instance. DoVisualRefresh
 * copies them into the widgets, sizes the window and starts a 2-second wait before the
 * tap-to-continue text appears and taps are accepted. Update then runs screenTappedEvent:
 * ScreenTapped in game, or ClosePopupInMainMenu once SetupForMainMenu has run. HideCompleted
 * unloads the sprite and deactivates the object.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class InstructionPopupUI : BaseMenuUI
{
	static string topic = string.Empty;
	static string body = string.Empty;

	static Sprite instructionSprite = null;
	static string instructionName = string.Empty;
	static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

	/// <summary>
	/// Static, so SetupMenu and SetupForMainMenu overwrite each other's value for every instance.
	/// </summary>
	static Vector3 visibleScale = Vector3.one;
	static float scaleFactor = 1.0f;

	ITween<Vector3> popupTween;

	System.Action screenTappedEvent = null;

	RectTransform window;
	TextMeshProUGUI topicText;
	TextMeshProUGUI bodyText;
	TextMeshProUGUI tapToContinueText;
	Image instructionImage;
	RectTransform arrowPositionMarker;
	Image basicArrow;
	Image arcArrow;

	const float windowMargin = 40f;
	const float tapScreenWaitTime = 2f;

	float tapScreenTimer = 0;

	public ArrowInfo[] arrowData;
    [Serializable]
    public class ArrowInfo
    {
        public string spriteName;
        public Vector3 arrowPosition;
        /// <summary>
        /// Enum order gives Up=0, Right=1, Down=2, Left=3, and SetArrow uses these values for
        /// rotation.
        /// </summary>
        public enum ArrowDirection {Up, Right, Down, Left}
        public ArrowDirection direction;
        public enum ArrowType { None, Basic, Arc}
        public ArrowType type;
    }

	protected override void FindOwnComponents()
	{
		
		window = FindComponent<RectTransform>("MessageBG");
		topicText = FindComponent<TextMeshProUGUI>("MessageBG/HeaderText");
		bodyText = FindComponent<TextMeshProUGUI>("MessageBG/BodyText");
		instructionImage = FindComponent<Image>("MessageBG/InstructionImage");
		tapToContinueText = FindComponent<TextMeshProUGUI>("MessageBG/TapText");
		arrowPositionMarker = FindComponent<RectTransform>("MessageBG/ArrowPosition");
		basicArrow = FindComponent<Image>("MessageBG/ArrowPosition/BasicArrow");
		arcArrow = FindComponent<Image>("MessageBG/ArrowPosition/ArcArrow");
	}

	protected override void SetupMenu(int width, int height)
	{
		scaleFactor = BaseMenuUI.globalScaleFactor;

		visibleScale = new Vector3(scaleFactor, scaleFactor, 1);
		transform.localScale = hiddenScale;

		screenTappedEvent = new System.Action(ScreenTapped);
	}

	public void SetupForMainMenu()
	{
		visibleScale = Vector2.one / BaseMenuUI.globalScaleFactor;
		transform.localScale = hiddenScale;
		transform.localPosition = Vector3.zero;
        screenTappedEvent = new System.Action(ClosePopupInMainMenu);
		this.gameObject.SetActive(false);
	}


	public override void DoVisualRefresh()
	{
		transform.localScale = hiddenScale;
		topicText.text = topic;
		bodyText.text = body;
		SetArrow(instructionName);
		if (instructionSprite != null)
		{
			instructionImage.sprite = instructionSprite;
			instructionImage.SetNativeSize();
		}
		else
		{
			// Without a sprite, the image height drops to zero so it adds nothing to the window
			// height.
			instructionImage.rectTransform.sizeDelta = new Vector2(instructionImage.rectTransform.sizeDelta.x, 0f);
		}
		// The window height is the body height, plus the scaled image height, plus a 40 margin on
		// each side; for example, 200 + 150×1 + 80 = 430.
		window.sizeDelta = new Vector2(window.sizeDelta.x, bodyText.rectTransform.sizeDelta.y + instructionImage.rectTransform.sizeDelta.y * instructionImage.rectTransform.localScale.y + windowMargin * 2f);
		tapScreenTimer = tapScreenWaitTime;
		tapToContinueText.gameObject.SetActive(false);
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		Action<ITween<Vector3>> doAfterTween = delegate (ITween<Vector3> tween) {
			InstructionPopupUI itself = (InstructionPopupUI)tween.context;
			itself.HideCompleted();
		};
		PopupAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ActivateBlock, World.BlockType.TutorialBot);
		Action<ITween<Vector3>> doAfterTween = delegate (ITween<Vector3> tween) {
			InstructionPopupUI itself = (InstructionPopupUI)tween.context;
			itself.ShowCompleted();
		};
		PopupAnimation(visibleScale, MenuTweenState.Visible, false, doAfterTween);
	}

	void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (popupTween != null)
			{
				popupTween.stop(true);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			popupTween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			popupTween.start();
		}
	}

	void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		instructionImage.sprite = null;
		// The image reference is cleared before the sprite asset is unloaded.
		Resources.UnloadAsset(instructionSprite);
		this.gameObject.SetActive(false);
	}

	void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	public static void SetupAndShow(string topicText, string bodyText, string instructionImageName = "")
	{
		SetInfo(topicText, bodyText, instructionImageName);
		ControllerHelper.rootUI.OnOrOffMenu(typeof(InstructionPopupUI));
	}

	public static void SetInfo(string topicText, string bodyText, string instructionImageName = "")
	{
		instructionName = instructionImageName;
		instructionSprite = null;
		// Resources.Load returns null for a missing path, so an unknown name leaves no sprite.
		if (!instructionImageName.Equals(string.Empty))
		{
            string imagePath = "Textures/"+ instructionImageName;
            Sprite loadedSprite = Resources.Load<Sprite>(imagePath);
            instructionSprite = loadedSprite;
		}
		topic = topicText;
		body = bodyText;
	}
    

	void SetArrow(string name)
	{
		ArrowInfo arrow = null;
		for (int i = 0; i <arrowData.Length; i++)
		{
			// The first entry whose spriteName matches wins. With no match, both arrows are hidden
			// and the marker keeps its old position.
			if (arrowData[i].spriteName.Equals(name))
			{
				arrow = arrowData[i];
				break;
			}
		}
		if (arrow == null)
		{
			basicArrow.gameObject.SetActive(false);
			arcArrow.gameObject.SetActive(false);
		}
		else
		{
			if (arrow.type == ArrowInfo.ArrowType.Basic)
			{
				basicArrow.gameObject.SetActive(true);
				// 180 - 90×direction turns the basic arrow to 180° for Up, 90° for Right, 0° for
				// Down and -90° for Left.
				basicArrow.rectTransform.localEulerAngles = new Vector3(0, 0, 180 - 90 * (int)arrow.direction);
				arcArrow.gameObject.SetActive(false);
			}
			else if (arrow.type == ArrowInfo.ArrowType.Arc)
			{
				arcArrow.gameObject.SetActive(true);
				// The arc arrow uses 90 - 90×direction: 90° for Up, 0° for Right, -90° for Down
				// and -180° for Left.
				arcArrow.rectTransform.localEulerAngles = new Vector3(0, 0, 90 - 90 * (int)arrow.direction);
				basicArrow.gameObject.SetActive(false);
			}
			else if (arrow.type == ArrowInfo.ArrowType.None)
			{
				basicArrow.gameObject.SetActive(false);
				arcArrow.gameObject.SetActive(false);
			}
			// The marker moves even for ArrowType.None, which hides both arrows.
			arrowPositionMarker.localPosition = arrow.arrowPosition;
		}
	}

	public void ForceArrowLocalPosition(Vector3 forcedLocalPosition)
    {
        arrowPositionMarker.localPosition = forcedLocalPosition;
    }

	void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(InstructionPopupUI));
	}

    public void ClosePopupInMainMenu()
    {
        HideMenu(false);
        MainMenuLogic mainMenu = GameObject.Find("MainMenuLogic").GetComponent<MainMenuLogic>();
        mainMenu.HideBlackVeil(false);
    }

	void Update()
	{
		if (tapScreenTimer <= 0)
		{
			// Once the wait has run out, the tap text is shown a single time and the timer is
			// clamped to zero.
			if (!tapToContinueText.gameObject.activeSelf)
			{
				tapToContinueText.gameObject.SetActive(true);
				tapScreenTimer = 0;
			}

			// Taps count only while fully Visible, so a press during the scale tween is ignored.
			if (Input.GetMouseButtonDown(0) && tweenState == MenuTweenState.Visible)
			{
				screenTappedEvent();
			}
		}
		else
		{
			tapScreenTimer -= Time.deltaTime;
		}
	}

	public override void HardwareBackButtonPressed()
	{
        // The back button runs the same close action as a tap, without waiting for the timer.
        if (screenTappedEvent != null)
		{
			screenTappedEvent();
		}
	}

	public void ScreenTapped()
	{
		if (!ShouldWeHandleButtonPress())
			return;

		ClosePopup();
	}
}
