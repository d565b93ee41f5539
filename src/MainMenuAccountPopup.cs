/*
 * A pooled menu pop-up that shows one of four account forms (log in, send recovery info, choose a
 * name with a password, set a recovery email) and scales its panel in and out. Awake caches the
 * child fields and wires the buttons, SetOurMainMenuLogic supplies the menu logic every handler
 * calls, and Setup then picks which form is active. Leaving a field gives live feedback through
 * indicator icons and helper bubbles. The positive button validates the active form and either
 * asks for confirmation before a server rename or calls UserIdent directly. UserIdent results
 * arrive through events subscribed while enabled; they either close the pop-up and raise this
 * class's static update events, or show an error bubble. Hiding tweens the panel to the hidden
 * scale, then removes it from the menu logic and returns it to the pool.
 */
using System;
using UnityEngine;
using TMPro;
using Prime31.ZestKit;
using Kernys.Bson;
using System.Collections;

public class MainMenuAccountPopup : BaseMenuUI
{
	/// <summary>
	/// Raised with the new name once UserIdent reports a successful registration, so other menu
	/// parts can refresh.
	/// </summary>
	public delegate void UserNameUpdated( string _value );
	public static event UserNameUpdated OnUserNameUpdated;

	/// <summary>
	/// Raised with the email once UserIdent reports that the recovery email was registered.
	/// </summary>
	public delegate void UserRecoveryEmailUpdated( string _value );
	public static event UserRecoveryEmailUpdated OnUserRecoveryEmailUpdated;

	private Popup popupType;
	private MainMenuLogic ourMainMenuLogic;
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	/// <summary>
	/// Setup replaces this with the display-dependent pop-up scale; the show animation grows the
	/// panel to it.
	/// </summary>
	private Vector3 visibleScale = Vector3.one;

	private GameObject background;
	private RectTransform recttransformBackground;

	private GameObject popup;
	private RectTransform recttransformPopup;
	public TextMeshProUGUI labelTitle;

	// Popup content groupings
	public GameObject groupSetName;
	/// <summary>
	/// Each helperBubble field holds the bubble obtained from the menu logic for one input. When it
	/// is non-null a bubble is showing, and it must be handed back to MainMenuPoolManager before it
	/// is replaced or dropped.
	/// </summary>
	private TMP_InputField fieldUserName;
	private GameObject helperBubbleUserName;
	private TMP_InputField fieldUserPassword;
	private MainMenuIndicator indicatorScriptUserPassword;
	private GameObject helperBubbleUserPassword;
	private TMP_InputField fieldUserPasswordAgain;
	private MainMenuIndicator indicatorScriptUserPasswordAgain;
	private GameObject helperBubbleUserPasswordAgain;

	public GameObject groupSetRecoveryEmail;
	private TMP_InputField fieldRecoveryEmail;
	private MainMenuIndicator indicatorScriptRecoveryEmail;
	private GameObject helperBubbleRecoveryEmail;
	private TMP_InputField fieldRecoveryEmailAgain;
	private MainMenuIndicator indicatorScriptRecoveryEmailAgain;
	private GameObject helperBubbleRecoveryEmailAgain;

	public GameObject groupLogin;
	private TMP_InputField fieldLoginName;
	private GameObject helperBubbleLoginName;
	private TMP_InputField fieldLoginPassword;
	private GameObject helperBubbleLoginPassword;

	public GameObject groupSendRecovery;
	private TMP_InputField fieldSendRecoveryEmail;
	private GameObject helperBubbleSendRecoveryEmail;

	// Bottom Buttons
	public GameObject buttonPositive;
	/// <summary>
	/// Invoked at the end of every handled positive click, whatever the form or validation result.
	/// Unlike the negative action it is kept afterwards.
	/// </summary>
	private MainMenuPopupEvent buttonPositiveAction;
	private TextMeshProUGUI labelButtonPositive;

	public GameObject buttonNegative;
	private MainMenuPopupEvent buttonNegativeAction;

	/// <summary>
	/// Kept so that a forced (instant) animation can stop a tween that is still running.
	/// </summary>
	private ITween< Vector3 > popupTween;
	/// <summary>
	/// The completion callback casts tween.context back to this class, which works because
	/// PopupAnimation calls setContext(this).
	/// </summary>
	private Action< ITween< Vector3 > > popupTweenAction;
	private string tempUserName = string.Empty;
	private string tempPassword = string.Empty;

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means a pooled, disabled pop-up receives no
	/// UserIdent results. It also stops the static events from holding references to inactive
	/// instances.
	/// </summary>
	void OnEnable()
	{
		UserIdent.OnUserEmailRegistered += OnUserEmailRegistered;
		UserIdent.OnUserEmailRegistrationFailed += OnUserEmailRegistrationFailed;
		UserIdent.OnUserRegistered += OnUserRegistered;
		UserIdent.OnUserRegistrationFailed += OnUserRegistrationFailed;
	}

	void OnDisable()
	{
		UserIdent.OnUserEmailRegistered -= OnUserEmailRegistered;
		UserIdent.OnUserEmailRegistrationFailed -= OnUserEmailRegistrationFailed;
		UserIdent.OnUserRegistered -= OnUserRegistered;
		UserIdent.OnUserRegistrationFailed -= OnUserRegistrationFailed;
	}

	void Awake()
	{
		// The children are found by the names "Background" and "Popup", so the prefab hierarchy
		// must keep those names.
		background = transform.Find( "Background" ).gameObject;
		if( background != null )
		{
			recttransformBackground = background.GetComponent< RectTransform >();
		}

		popup = transform.Find( "Popup" ).gameObject;
		if( popup != null )
		{
			recttransformPopup = popup.GetComponent< RectTransform >();
		}

		if( buttonPositive != null )
		{
			var button = buttonPositive.GetComponent< UnityEngine.UI.Button >();
			if( button != null )
			{
				button.onClick.AddListener(
					() => { PositiveButtonClicked(); }
				);
			}

			// Setup writes the positive button's caption through this "Image/Label" child, so the
			// label must exist.
			var labelTransform = buttonPositive.transform.Find( "Image/Label" );
			if( labelTransform != null )
			{
				labelButtonPositive = labelTransform.GetComponent< TextMeshProUGUI >();
			}
		}

		if( buttonNegative != null )
		{
			var button = buttonNegative.GetComponent< UnityEngine.UI.Button >();
			if( button != null )
			{
				button.onClick.AddListener(
					() => { NegativeButtonClicked(); }
				);
			}
		}


		// The login and send-recovery fields get no end-edit listeners. The send-recovery email is
		// only checked when the positive button is pressed.
		if( groupLogin != null )
		{
			fieldLoginName = groupLogin.transform.Find( "Input TextField Name" ).GetComponent< TMP_InputField >();
			fieldLoginPassword = groupLogin.transform.Find( "Input TextField Password" ).GetComponent< TMP_InputField >();
		}

		if( groupSendRecovery != null )
		{
			fieldSendRecoveryEmail = groupSendRecovery.transform.Find( "Input TextField Email" ).GetComponent< TMP_InputField >();
		}

		// In the name form, each field validates when editing ends, giving per-field feedback
		// before the Done press repeats the checks.
		if( groupSetName != null )
		{
			fieldUserName = groupSetName.transform.Find( "Input TextField Name" ).GetComponent< TMP_InputField >();
			if( fieldUserName != null )
			{
				fieldUserName.onEndEdit.AddListener( ( string val ) => { OnUserNameChanged( val ); } );
			}

			fieldUserPassword = groupSetName.transform.Find( "Input TextField Password" ).GetComponent< TMP_InputField >();
			if( fieldUserPassword != null )
			{
				fieldUserPassword.onEndEdit.AddListener( ( string val ) => { OnUserPasswordChanged( val ); } );
			}

			fieldUserPasswordAgain = groupSetName.transform.Find( "Input TextField Password 2" ).GetComponent< TMP_InputField >();
			if( fieldUserPasswordAgain != null )
			{
				fieldUserPasswordAgain.onEndEdit.AddListener( ( string val ) => { OnUserPasswordAgainChanged( val ); } );
			}

			indicatorScriptUserPassword = groupSetName.transform.Find( "Password Indicator" ).GetComponent< MainMenuIndicator >();
			indicatorScriptUserPasswordAgain = groupSetName.transform.Find( "Password 2 Indicator" ).GetComponent< MainMenuIndicator >();
		}

		if( groupSetRecoveryEmail != null )
		{
			fieldRecoveryEmail = groupSetRecoveryEmail.transform.Find( "Input TextField Email" ).GetComponent< TMP_InputField >();
			if( fieldRecoveryEmail != null )
			{
				fieldRecoveryEmail.onEndEdit.AddListener( ( string val ) => { OnRecoveryEmailChanged( val ); } );
			}

			fieldRecoveryEmailAgain = groupSetRecoveryEmail.transform.Find( "Input TextField Email 2" ).GetComponent< TMP_InputField >();
			if( fieldRecoveryEmailAgain != null )
			{
				fieldRecoveryEmailAgain.onEndEdit.AddListener( ( string val ) => { OnRecoveryEmailAgainChanged( val ); } );
			}

			indicatorScriptRecoveryEmail = groupSetRecoveryEmail.transform.Find( "Email Indicator" ).GetComponent< MainMenuIndicator >();
			indicatorScriptRecoveryEmailAgain = groupSetRecoveryEmail.transform.Find( "Email 2 Indicator" ).GetComponent< MainMenuIndicator >();
		}
	}

	/// <summary>
	/// Success path for email registration. It raises the update event, records the analytics
	/// event, clears the send-recovery field, hides the loading overlay, and then hides the pop-up.
	/// </summary>
	void OnUserEmailRegistered(string _email)
	{
		if( OnUserRecoveryEmailUpdated != null )
		{
			OnUserRecoveryEmailUpdated.Invoke( _email );
		}

		DeltaDNAHelper.Instance.RecordRegisterComplete();
		fieldSendRecoveryEmail.text = string.Empty;
		ourMainMenuLogic.HideLoading();
		HideMenu();
	}

	/// <summary>
	/// The error text is shown in a bubble placed 5 units to the right of the middle of the email
	/// indicator's right edge.
	/// </summary>
	void OnUserEmailRegistrationFailed(string _error)
	{
		ourMainMenuLogic.HideLoading();

		RectTransform rect = indicatorScriptRecoveryEmail.GetComponent< RectTransform >();
		Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );
		helperBubbleRecoveryEmail = ourMainMenuLogic.GetHelperBubble( _error, new Vector3( offset.x + 5, offset.y, 0 ) );	

		DeltaDNAHelper.Instance.RecordRegisterFailed();
	}

	/// <summary>
	/// Success path for name registration. It notifies listeners, removes the loading overlay shown
	/// by StartNameChange, and closes the pop-up.
	/// </summary>
	void OnUserRegistered(string _username)
	{
		if( OnUserNameUpdated != null )
		{
			OnUserNameUpdated.Invoke( _username );
		}

		ourMainMenuLogic.HideLoading();
		HideMenu();
	}

	/// <summary>
	/// Used both for UserIdent failures and for server rename errors from RegisterUser. The bubble
	/// is anchored to the name field's right edge.
	/// </summary>
	void OnUserRegistrationFailed(string _error)
	{
		ourMainMenuLogic.HideLoading();

		RectTransform rect = fieldUserName.GetComponent< RectTransform >();
		Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );
		helperBubbleUserName = ourMainMenuLogic.GetHelperBubble( _error, new Vector3( offset.x + 5, offset.y, 0 ) );
	}

	/// <summary>
	/// All four groups are deactivated before only the chosen one is activated. A value with no
	/// case of its own falls to the login form through default. Panel heights differ per form: 725
	/// for login, 545 for send-recovery, 900 for set-name and 725 for recovery email. Every branch
	/// dereferences its cached fields, so Awake must have found them.
	/// </summary>
	public void Setup( Popup type = Popup.PersonalLogin )
	{
		popupType = type;

		// Get our scale
		visibleScale = DisplayMetricsUtil.GetScale( UIElement.Popup );

		groupLogin.SetActive( false );
		groupSendRecovery.SetActive( false );
		groupSetName.SetActive( false );
		groupSetRecoveryEmail.SetActive( false );
		helperBubbleUserName = null;
		helperBubbleUserPassword = null;
		helperBubbleUserPasswordAgain = null;

		switch( type )
		{
		default:
		case Popup.PersonalLogin:
			labelTitle.text = "Log in";
			labelButtonPositive.text = "Login";
			fieldLoginName.text = fieldLoginPassword.text = string.Empty;
			groupLogin.SetActive( true );
			recttransformPopup.sizeDelta = new Vector2(
				recttransformPopup.sizeDelta.x,
				725f
			);
			break;

		case Popup.PersonalSendRecovery:
			labelTitle.text = "Send recovery info";
			labelButtonPositive.text = "Send";
			fieldSendRecoveryEmail.text = string.Empty;
			groupSendRecovery.SetActive( true );
			recttransformPopup.sizeDelta = new Vector2(
				recttransformPopup.sizeDelta.x,
				545f
			);
			break;

		case Popup.PersonalSelectName:
			labelTitle.text = "Set Your Name";
			labelButtonPositive.text = "Done";
			fieldUserName.text = fieldUserPasswordAgain.text = fieldUserPassword.text = string.Empty;
			indicatorScriptUserPassword.SetAsEmpty();
			indicatorScriptUserPasswordAgain.SetAsEmpty();
			groupSetName.SetActive( true );
			recttransformPopup.sizeDelta = new Vector2(
				recttransformPopup.sizeDelta.x,
				900f
			);
			break;

		case Popup.PersonalSetRecoveryEmail:
			labelTitle.text = "Set Recovery Email";
			labelButtonPositive.text = "Done";
			fieldRecoveryEmail.text = fieldRecoveryEmailAgain.text = string.Empty;
			indicatorScriptRecoveryEmail.SetAsEmpty();
			indicatorScriptRecoveryEmailAgain.SetAsEmpty();
			groupSetRecoveryEmail.SetActive( true );
			recttransformPopup.sizeDelta = new Vector2(
				recttransformPopup.sizeDelta.x,
				725f
			);
			break;
		}
	}

	public void SetOurMainMenuLogic( MainMenuLogic newMainMenuLogic )
	{
		ourMainMenuLogic = newMainMenuLogic;
	}

	/// <summary>
	/// Handles the server's reply to the rename request. The hook is cleared first so a later reply
	/// does not run this again. On success it registers the user with the name and password as they
	/// stand in the fields at reply time.
	/// </summary>
	void RegisterUser( BSONObject message )
	{
		ControllerHelper.networkClient.actionMainMenuRenameSucceed = null;

		if(message.ContainsKey(NetStrings.Success) && (bool)message[NetStrings.Success] )
		{
			UserIdent.RegisterUser(fieldUserName.text, fieldUserPassword.text);

		}
		else if(message.ContainsKey(NetStrings.ErrorReason))
		{
			//show error.
			switch((NameValidity)(byte)(int)message[NetStrings.ErrorReason])
			{
			// The error reason arrives boxed as an int and is narrowed through byte to
			// NameValidity. Only NotValid and ReservedName map to a message here.
			case NameValidity.NotValid:
				OnUserRegistrationFailed(TextManager.GetText("User name is not valid!"));
				break;
			case NameValidity.ReservedName:
				OnUserRegistrationFailed(TextManager.GetText("User name already taken!"));
				break;
			}


		}

	}

	/// <summary>
	/// Runs when Ok is chosen in the confirmation pop-up. The reply hook is set before the rename
	/// is sent so that the reply finds it.
	/// </summary>
	void StartNameChange()
	{
		ourMainMenuLogic.ShowLoading("Saving to server", false, string.Empty, true);
		ControllerHelper.networkClient.actionMainMenuRenameSucceed = RegisterUser;

		OutgoingMessages.RenamePlayer(fieldUserName.text);
	}

	void CancelNameChange()
	{
		// Nothing to do, but leave this here, this way we have more control
		// over the flow as to why we are ignoring this event when we do in the future.
	}

	/// <summary>
	/// The base-class guard decides whether a press counts. All of this form's bubbles are then
	/// cleared, so only errors from this press are shown.
	/// </summary>
	void PositiveButtonClicked()
	{
		if( !ShouldWeHandleButtonPress() )
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		ClearHelperBubbles();

		if( popupType == Popup.PersonalSelectName )
		{
			// Both password fields must pass PasswordChecker and be equal, and the name must pass
			// PlayerNameChecker, before the irreversible-name warning appears.
			bool passwordsMatch = fieldUserPassword.text == fieldUserPasswordAgain.text;
			bool isPasswordValid = ( PasswordChecker.Validate( fieldUserPassword.text ) == NameValidity.Ok &&
									 PasswordChecker.Validate( fieldUserPasswordAgain.text ) == NameValidity.Ok );
			bool isNameValid = PlayerNameChecker.Validate( fieldUserName.text ) == NameValidity.Ok;

			if( isPasswordValid && passwordsMatch && isNameValid )
			{
				ourMainMenuLogic.ShowGeneralPopup( transform, TextManager.GetText( "Warning" ), TextManager.GetText( "Are You Sure?\n\nPlease note that you can never change your name again, so choose carefully!" ), TextManager.GetText( "Ok" ), TextManager.GetText( "Cancel" ), PopupMode.OkAndCancel, StartNameChange, CancelNameChange, 0.0f );
			}
			else
			{
				RectTransform rect = fieldUserName.GetComponent< RectTransform >();
				Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );

				// Name Check
				if( !isNameValid )
				{
					// Validation is repeated to get the specific reason. Reasons not listed below
					// leave error null, and then no bubble is shown.
					NameValidity validity = PlayerNameChecker.Validate( fieldUserName.text );

					string error = null;

					switch( validity )
					{
					case NameValidity.TooLong: error = "Username is too Long!";break;
					case NameValidity.TooShort: error = "Username is too short!"; break;
					case NameValidity.ContainsIllegalChars: error = "Username contains illegal characters!"; break;
					case NameValidity.IsNull: error = "User name is empty"; break;
					}

					if( error != null )
					{
						helperBubbleUserName = ourMainMenuLogic.GetHelperBubble( error, new Vector3( offset.x + 5, offset.y, 0 ) );
					}
				}
			}
		}
		else if( popupType == Popup.PersonalSetRecoveryEmail )
		{
			// Both emails must be valid and identical. If not, nothing happens here, and feedback
			// comes from the indicators set when editing ended. The email is registered against
			// StaticPlayer.theRealPlayername.
			if(EmailChecker.IsValidEmail(fieldRecoveryEmail.text)   &&
				EmailChecker.IsValidEmail(fieldRecoveryEmailAgain.text) &&
				fieldRecoveryEmail.text == fieldRecoveryEmailAgain.text)
			{
				ourMainMenuLogic.ShowLoading("Saving to server", false, string.Empty, true);
				UserIdent.RegisterEmail(StaticPlayer.theRealPlayername, fieldRecoveryEmail.text);


			}
		}
		else if( popupType == Popup.PersonalSendRecovery ) 
		{
			if( helperBubbleSendRecoveryEmail != null )
			{
				MainMenuPoolManager.ReturnHelperBubble( helperBubbleSendRecoveryEmail );
				helperBubbleSendRecoveryEmail = null;
			}

			if( EmailChecker.IsValidEmail( fieldSendRecoveryEmail.text ) )
			{
				ourMainMenuLogic.ShowLoading( "Sending email to \n" + fieldSendRecoveryEmail.text, false, string.Empty, true );
				UserIdent.RecoverUsernameOrPassword( fieldSendRecoveryEmail.text );

			}
			else
			{
				RectTransform rect = fieldSendRecoveryEmail.GetComponent<RectTransform>();
				Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );
				// This bubble sits 1 unit right of the field's edge rather than the 5 used
				// elsewhere.
				helperBubbleRecoveryEmail = ourMainMenuLogic.GetHelperBubble( "Email is not valid", new Vector3( offset.x + 1, offset.y, 0 ) );
			}
		}

		// Invoke Additional Event.
		if( buttonPositiveAction != null )
		{
			buttonPositiveAction();
		}
	}

	/// <summary>
	/// The pop-up is hidden before the extra action runs. The action is then cleared, so it fires
	/// at most once per assignment.
	/// </summary>
	void NegativeButtonClicked()
	{
		if( !ShouldWeHandleButtonPress() )
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		ClearHelperBubbles();
		HideMenu();

		if( buttonNegativeAction != null )
		{
			buttonNegativeAction();
			buttonNegativeAction = null;
		}
	}

	/// <summary>
	/// Resets the transform, stretches the dimmed background to the canvas size, and parks the
	/// panel at the hidden scale, so the first show grows from hidden.
	/// </summary>
	override protected void SetupMenu( int width, int height )
	{
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;

		// Resize background
		if( recttransformBackground != null )
		{
			recttransformBackground.sizeDelta = MainMenuLogic.recttransformCanvas.sizeDelta;
		}

		// Hide Popup
		popup.transform.localScale = hiddenScale;

		// Set State
		tweenState = MenuTweenState.Hidden;
	}

	/// <summary>
	/// Re-fits the background after a display change and collapses the panel. The tween state is
	/// left untouched.
	/// </summary>
	public override void DoVisualRefresh()
	{
		recttransformBackground.sizeDelta = MainMenuLogic.recttransformCanvas.sizeDelta;
		popup.transform.localScale = hiddenScale;
	}

	/// <summary>
	/// The instant path snaps to hidden and returns the object to the pool straight away, without
	/// calling RemovePopup, unlike HideCompleted. Both paths wait one frame, and only the animated
	/// path continues after it.
	/// </summary>
	override protected IEnumerator DoHideAnimation( bool doInstant = false )
	{
		if( doInstant )
		{
			PopupAnimation( hiddenScale, MenuTweenState.Hidden, true );

			MainMenuPoolManager.ReturnPopupAccount( gameObject );
		}

		// Waits a tick of the engine before checking if we need to execute below.
		yield return null;

		if( !doInstant )
		{
			popupTweenAction = ( tween ) =>
			{
				( (MainMenuAccountPopup)tween.context ).HideCompleted();
			};

			PopupAnimation( hiddenScale, MenuTweenState.Hidden, false, popupTweenAction );
		}
	}

	/// <summary>
	/// As with hiding: the instant path snaps to the visible scale, and the animated path starts
	/// its tween one frame later.
	/// </summary>
	override protected IEnumerator DoShowAnimation( bool doInstant = false )
	{
		if( doInstant )
		{
			PopupAnimation( visibleScale, MenuTweenState.Visible, true );
		}

		// Waits a tick of the engine before checking if we need to execute below.
		yield return null;

		if( !doInstant )
		{
			popupTweenAction = ( tween ) =>
			{
				( (MainMenuAccountPopup)tween.context ).ShowCompleted();
			};

			PopupAnimation( visibleScale, MenuTweenState.Visible, false, popupTweenAction );
		}
	}

	/// <summary>
	/// A forced call sets the final state at once, stops any running tween, re-fits the background
	/// and sets the scale directly. Otherwise the state stays Tweening until the 0.25 s scale
	/// tween's completion handler sets it. setRecycleTween(false) keeps the tween object out of
	/// ZestKit's pool, so the stored reference stays usable for a later stop.
	/// </summary>
	void PopupAnimation( Vector3 newLocalScale, MenuTweenState newState, bool forced, Action< ITween< Vector3 > > doAfterTween = null )
	{
		if( forced )
		{
			tweenState = newState;

			if( popupTween != null )
			{
				popupTween.stop( true );
			}

			// Max size background.
			recttransformBackground.sizeDelta = MainMenuLogic.recttransformCanvas.sizeDelta;

			// Set new popup size.
			popup.transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;

			popupTween = popup.transform.ZKlocalScaleTo( newLocalScale, 0.25f ).setContext( this ).setRecycleTween(false).setCompletionHandler( doAfterTween );
			popupTween.start();
		}
	}

	/// <summary>
	/// Order matters here: the menu logic drops its reference before the object goes back to the
	/// pool for reuse.
	/// </summary>
	void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		ourMainMenuLogic.RemovePopup( gameObject );

		// Remove from stage and recycle
		MainMenuPoolManager.ReturnPopupAccount( gameObject );
	}

	void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// Any earlier bubble is returned first, so repeated edits never stack bubbles. Because the
	/// name has no indicator, the bubble anchors to the field itself.
	/// </summary>
	private void OnUserNameChanged( string _value )
	{
		if( helperBubbleUserName != null )
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleUserName );
			helperBubbleUserName = null;
		}

		// Name Check
		NameValidity validity = PlayerNameChecker.Validate( _value );

		if( validity != NameValidity.Ok )
		{
			RectTransform rect = fieldUserName.GetComponent< RectTransform >();
			Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );
			helperBubbleUserName = ourMainMenuLogic.GetHelperBubble( PlayerNameChecker.GetErrorMessage( validity ), new Vector3( offset.x + 5, offset.y, 0 ) );
		}
	}

	/// <summary>
	/// Empty input resets the indicator to neutral without a bubble. Otherwise the indicator turns
	/// positive or negative, and a negative result adds PasswordChecker's message beside it.
	/// </summary>
	private void OnUserPasswordChanged( string _value )
	{
		if( helperBubbleUserPassword != null )
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleUserPassword );
			helperBubbleUserPassword = null;
		}

		if( _value == string.Empty )
		{
			indicatorScriptUserPassword.SetAsEmpty();
		}
		else
		{
			NameValidity validity = PasswordChecker.Validate( _value );

			if( validity == NameValidity.Ok )
			{
				indicatorScriptUserPassword.SetAsPositive();
			}
			else
			{
				indicatorScriptUserPassword.SetAsNegative();

				RectTransform rect = indicatorScriptUserPassword.GetComponent<RectTransform>();
				Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );
				helperBubbleUserPassword = ourMainMenuLogic.GetHelperBubble( PasswordChecker.GetErrorMessage( validity ), new Vector3( offset.x + 5, offset.y, 0 ) );
			}
		}
	}

	/// <summary>
	/// Covers the five validation bubbles of the set-name and recovery-email forms. The login and
	/// send-recovery bubble fields are not touched.
	/// </summary>
	void ClearHelperBubbles()
	{
		if( helperBubbleUserName != null )
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleUserName );
			helperBubbleUserName = null;
		}

		if( helperBubbleUserPassword != null )
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleUserPassword );
			helperBubbleUserPassword = null;
		}

		if( helperBubbleUserPasswordAgain != null )
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleUserPasswordAgain );
			helperBubbleUserPasswordAgain = null;
		}

		if( helperBubbleRecoveryEmail != null )
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleRecoveryEmail );
			helperBubbleRecoveryEmail = null;
		}

		if( helperBubbleRecoveryEmailAgain != null )
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleRecoveryEmailAgain );
			helperBubbleRecoveryEmailAgain = null;
		}
	}

	/// <summary>
	/// The repeat is first validated on its own and then compared with the first password's current
	/// text. For example, "abc123" against "abc124" passes validation but shows "Passwords do not
	/// match."
	/// </summary>
	private void OnUserPasswordAgainChanged( string _value )
	{
		if( helperBubbleUserPasswordAgain != null )
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleUserPasswordAgain );
			helperBubbleUserPasswordAgain = null;
		}

		if( _value == string.Empty )
		{
			indicatorScriptUserPasswordAgain.SetAsEmpty();
		}
		else
		{
			NameValidity validity = PasswordChecker.Validate( _value );

			if( validity == NameValidity.Ok )
			{
				if( _value == fieldUserPassword.text )
				{
					indicatorScriptUserPasswordAgain.SetAsPositive();
				}
				else
				{
					indicatorScriptUserPasswordAgain.SetAsNegative();

					RectTransform rect = indicatorScriptUserPasswordAgain.GetComponent<RectTransform>();
					Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );
					helperBubbleUserPasswordAgain = ourMainMenuLogic.GetHelperBubble( "Passwords do not match.", new Vector3( offset.x + 5, offset.y, 0 ) );
				}
			}
			else
			{
				indicatorScriptUserPasswordAgain.SetAsNegative();

				RectTransform rect = indicatorScriptUserPasswordAgain.GetComponent<RectTransform>();
				Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );
	
				helperBubbleUserPasswordAgain = ourMainMenuLogic.GetHelperBubble( PasswordChecker.GetErrorMessage( validity ), new Vector3( offset.x + 5, offset.y, 0 ) );
			}
		}
	}

	/// <summary>
	/// Empty input resets the indicator. A valid address turns it positive, and anything else turns
	/// it negative and adds an "Email is not valid" bubble.
	/// </summary>
	private void OnRecoveryEmailChanged( string _value )
	{
		if(helperBubbleRecoveryEmail != null)
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleRecoveryEmail );
			helperBubbleRecoveryEmail = null;
		}

		if( _value == string.Empty )
		{
			indicatorScriptRecoveryEmail.SetAsEmpty();
		}
		else if( EmailChecker.IsValidEmail( _value ) )
		{
			indicatorScriptRecoveryEmail.SetAsPositive();
		}
		else
		{
			indicatorScriptRecoveryEmail.SetAsNegative();

			RectTransform rect = indicatorScriptRecoveryEmail.GetComponent<RectTransform>();
			Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );
			helperBubbleRecoveryEmail = ourMainMenuLogic.GetHelperBubble( "Email is not valid", new Vector3( offset.x + 5, offset.y, 0 ) );	
		}
	}

	/// <summary>
	/// The repeat must be valid and equal to the first email field. A mismatch and an invalid
	/// address both produce the same "Email is not valid" bubble.
	/// </summary>
	private void OnRecoveryEmailAgainChanged( string _value )
	{
		if( helperBubbleRecoveryEmailAgain != null )
		{
			MainMenuPoolManager.ReturnHelperBubble( helperBubbleRecoveryEmailAgain );
			helperBubbleRecoveryEmailAgain = null;
		}

		if( _value == string.Empty )
		{
			indicatorScriptRecoveryEmailAgain.SetAsEmpty();
		}
		else if( EmailChecker.IsValidEmail( _value ) && _value == fieldRecoveryEmail.text )
		{
			indicatorScriptRecoveryEmailAgain.SetAsPositive();
		}
		else
		{
			indicatorScriptRecoveryEmailAgain.SetAsNegative();

			RectTransform rect = indicatorScriptRecoveryEmailAgain.GetComponent<RectTransform>();
			Vector2 offset = MainMenuLogic.GetRectPivot( rect, Pivot.RightMiddle );
			helperBubbleRecoveryEmailAgain = ourMainMenuLogic.GetHelperBubble( "Email is not valid", new Vector3( offset.x + 5, offset.y, 0 ) );	
		}
	}
}
