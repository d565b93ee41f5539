/*
 * Runs the login screen. Awake wires the three buttons and the two input fields found under
 * groupLogin, hides the helper bubbles and removes any leftover object tagged NetworkClient. Log
 * In checks the fields and passes the name and password to UserIdent. UserIdent's static success
 * and failure events, subscribed only while this component is enabled, then either load the title
 * scene or hide the loading screen and show an error bubble. Start New Game calls
 * UserIdent.ForceNewCognitoId and loads the title scene, and the third button opens the
 * lost-password page in the browser.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;
using UnityEngine.EventSystems;

public class MainMenuLogin : MonoBehaviour
{
	private readonly static Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	internal readonly static string lostPasswordUrl = "https://login.example/lostPassword.html";

	public GameObject groupLogin;
	public Button buttonLogIn;
	public Button buttonStartNewGame;
	public Button buttonForgotInfo;

	private GameObject contents;
	private MainMenuLogic ourMainMenuLogic;
	private ITween<Vector3> mainMenuLoginUITween;
	private TMP_InputField fieldUserName;
	private TMP_InputField fieldUserPassword;
	private GameObject bubbleUserName;
	private GameObject bubblePassword;
	/// <summary>
	/// Overwritten in Awake and again in SetOurMainMenuLogic with the display-dependent scale for
	/// the login contents.
	/// </summary>
	private Vector3 visibleScale = Vector3.one;

	/// <summary>
	/// Subscribes to the static UserIdent events here and removes the handlers in OnDisable, so a
	/// disabled or destroyed screen is never called back.
	/// </summary>
	private void OnEnable()
	{
		UserIdent.OnUserLoggedIn += OnUserLoginSuccess;
		UserIdent.OnUserLogInFailed += OnUserLogInFailed;
	}

	private void OnDisable()
	{
		UserIdent.OnUserLoggedIn -= OnUserLoginSuccess;
		UserIdent.OnUserLogInFailed -= OnUserLogInFailed;
	}

	private void Awake()
	{
		if (this.buttonLogIn != null)
		{
			this.buttonLogIn.onClick.AddListener(() =>
			{
				this.LogInClicked();
			});
		}

		if(this.buttonStartNewGame != null)
		{
			this.buttonStartNewGame.onClick.AddListener(() =>
			{
				this.StartNewGameClicked();
			});
		}

		if (this.buttonForgotInfo != null)
		{
			this.buttonForgotInfo.onClick.AddListener(() =>
			{
				this.ForgotMyInfoClicked();
			});
		}

		// The fields are looked up by exact child name under groupLogin. Finishing an edit in
		// either field clears the error bubbles through onEndEdit.
		if (this.groupLogin != null)
		{
			this.fieldUserName = this.groupLogin.transform.Find("Input TextField Name").GetComponent<TMP_InputField>();
            if (this.fieldUserName != null)
			{
				fieldUserName.onEndEdit.AddListener((string val) =>
				{
					this.OnUserNameChanged(val);
				});
			}
			else
			{
				Debug.Log("- this.fieldUserName = null");
			}
			this.fieldUserPassword = this.groupLogin.transform.Find("Input TextField Password").GetComponent<TMP_InputField>();
			if (this.fieldUserPassword != null)
			{
				fieldUserPassword.onEndEdit.AddListener((string val) =>
				{
					OnUserPasswordChanged(val);
				});
			}
			else
			{
				Debug.Log("- this.fieldUserName = null");
			}
		}
		else
		{
			Debug.Log("this.groupLogin = null");
		}

		// The bubbles are found by name anywhere in the scene, so they need not be children of
		// this object. They are hidden at start so no old error shows.
		this.contents = this.transform.Find("Contents").gameObject;
		this.contents.SetActive(true);
		this.bubbleUserName = GameObject.Find("Helper Bubble Username");
		this.bubblePassword = GameObject.Find("Helper Bubble Password");
		this.HideHelperBubbles();

		// The flag is switched off before the tagged NetworkClient object is destroyed, so the
		// destroy happens with it already cleared.
		NetworkClient.restartGameIfNetworkClientIsRemoved = false;
		GameObject networkClient = GameObject.FindGameObjectWithTag("NetworkClient");
		if (networkClient != null)
		{
			Destroy(networkClient);
		}

		this.visibleScale = DisplayMetricsUtil.GetScale(UIElement.LoginContents);
		this.contents.transform.localScale = this.visibleScale;
	}

	private void OnUserLoginSuccess(string id)
	{
		SceneLoader.LoadTitleScene();
	}

	/// <summary>
	/// Reached through UserIdent.OnUserLogInFailed. The error text is ignored, and a fixed message
	/// is placed one unit right of the right-middle point of the username field.
	/// </summary>
	private void OnUserLogInFailed(string _error)
	{
		LoadingScreenController.HideLoading();
		RectTransform name = this.fieldUserName.GetComponent<RectTransform>();
		Vector2 namePivot = MainMenuLogic.GetRectPivot(name, Pivot.RightMiddle);
		this.ShowHelperBubbleUserName("Log in failed! Please try again.", new Vector3(namePivot.x + 1.0f, namePivot.y));
	}

	private void OnUserNameChanged(string newUsernameInput)
	{
		this.HideHelperBubbles();
	}

    private void OnUserPasswordChanged(string newPasswordInput)
    {
		this.HideHelperBubbles();
    }

	/// <summary>
	/// Relies on contents having been assigned in Awake, and recomputes the visible scale before
	/// applying it.
	/// </summary>
	public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
	{
		this.ourMainMenuLogic = newMainMenuLogic;
		this.visibleScale = DisplayMetricsUtil.GetScale(UIElement.LoginContents);
		this.contents.transform.localScale = this.visibleScale;
	}

	private void HideHelperBubbles()
	{
		this.bubbleUserName.SetActive(false);
		this.bubblePassword.SetActive(false);
	}

	/// <summary>
	/// Both fields are checked independently, so when both are empty both bubbles appear. Only a
	/// string exactly equal to empty fails, so spaces pass. When both pass, the login request is
	/// sent and the loading screen shown, and the result arrives later through OnUserLoginSuccess
	/// or OnUserLogInFailed.
	/// </summary>
	public void LogInClicked()
	{
		Debug.Log("LogInClicked 1");
		if (ShouldLoginHandleButtonPress() == false)
		{
			return;
		}
		Debug.Log("LogInClicked 2");
		ControllerHelper.audioManager.PlayButtonClick();
		this.HideHelperBubbles();

		if (this.fieldUserName == null)
		{
			Debug.Log("fieldUserName = null");
		}

		if (this.fieldUserPassword == null)
		{
			Debug.Log("fieldUserPassword = null");
		}
		Debug.Log("LogInClicked 3: " + this.fieldUserName + ", " + this.fieldUserPassword);
		if (this.fieldUserName != null && this.fieldUserPassword != null)
		{
			Debug.Log("LogInClicked 3.0");
			bool failedValidation = false;

			if (this.fieldUserName.text.Equals(string.Empty))
			{
				Debug.Log("LogInClicked 3.1");
				failedValidation = true;
				RectTransform name = this.fieldUserName.GetComponent<RectTransform>();
				Vector2 namePivot = MainMenuLogic.GetRectPivot(name, Pivot.RightMiddle);
				Debug.Log("LogInClicked 3.3");
				this.ShowHelperBubbleUserName(PasswordChecker.GetErrorMessage(NameValidity.IsNull), new Vector3(namePivot.x + 1.0f, namePivot.y));
				Debug.Log("LogInClicked 3.4");
			}
			Debug.Log("LogInClicked 4");
			if (this.fieldUserPassword.text == string.Empty)
			{
				failedValidation = true;
				RectTransform password = this.fieldUserPassword.GetComponent<RectTransform>();
				Vector2 passwordPivot = MainMenuLogic.GetRectPivot(password, Pivot.RightMiddle);
				this.ShowHelperBubblePassword(PasswordChecker.GetErrorMessage(NameValidity.IsNull), new Vector3(passwordPivot.x + 1.0f, passwordPivot.y));
			}

			if (!failedValidation)
			{
				this.HideHelperBubbles();
				UserIdent.LoginWithUsernameAndPassword(this.fieldUserName.text, this.fieldUserPassword.text, false);
				LoadingScreenController.ShowLoading(TextManager.GetText("Login"), false, string.Empty, 0f, true);
			}
		}
	}

	/// <summary>
	/// First a new identity is forced, then the tagged UserIdent object is destroyed, then the
	/// title scene loads. No name or password is read.
	/// </summary>
	public void StartNewGameClicked()
	{
		if (ShouldLoginHandleButtonPress() == false)
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		UserIdent.ForceNewCognitoId();
		GameObject userId = GameObject.FindGameObjectWithTag("UserIdent");
		if (userId != null)
		{
			Destroy(userId);
		}
		SceneLoader.LoadTitleScene();
	}

	public void ForgotMyInfoClicked()
	{
		if (ShouldLoginHandleButtonPress() == false)
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		Application.OpenURL(MainMenuLogin.lostPasswordUrl);
	}

	/// <summary>
	/// Every button handler returns early when this is false. It returns true, so every press is
	/// handled.
	/// </summary>
	private bool ShouldLoginHandleButtonPress()
	{
		return true;
	}

	private void ShowHelperBubbleUserName(string _text, Vector3 _position)
	{
		this.bubbleUserName.SetActive(true);
		MainMenuLogic.ModifyBubble(this.bubbleUserName, this.bubbleUserName.transform.parent, _text, _position);
	}

	private void ShowHelperBubblePassword(string _text, Vector3 _position)
	{
		this.bubblePassword.SetActive(true);
		MainMenuLogic.ModifyBubble(this.bubblePassword, this.bubbleUserName.transform.parent, _text, _position);
	}
}
