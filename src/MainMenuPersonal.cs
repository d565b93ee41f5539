/*
 * Shows the profile panel. OnEnable fills the name, email and player ID labels from StaticPlayer,
 * sets which buttons can be used, and subscribes to the account popup's name and email events
 * while the panel is enabled. The buttons open the rename popup, the recovery-email popup or a
 * logout confirmation through MainMenuLogic. Show and hide scale the root between the hidden scale
 * and full size, instantly or by a ZestKit tween. Either completion clears MainMenuLogic's
 * menu-animating flag, and hiding also deactivates the contents.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuPersonal : BaseMenuUI
{
	private readonly static Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

	public TextMeshProUGUI instructionsLabel;
	public TextMeshProUGUI playerNameLabel;
	public TextMeshProUGUI playerEmailLabel;
    public TextMeshProUGUI playerIdLabel;
	public Image playerImage;
    public GameObject buttonSelectName;
    public GameObject buttonSetEmail;

    private GameObject contents;
	private MainMenuLogic ourMainMenuLogic;
	private ITween<Vector3> mainMenuPersonalUITween;
	/// <summary>
	/// Green used for a name or email that has been set.
	/// </summary>
	private Color32 colorPositive = new Color32(129, 242, 56, 255);

	private void OnEnable()
	{
		MainMenuAccountPopup.OnUserNameUpdated += OnUserNameUpdated;
		MainMenuAccountPopup.OnUserRecoveryEmailUpdated += OnUserRecoveryEmailUpdated;
		playerNameLabel.text = StaticPlayer.theRealPlayername;

		// The email label and instruction text change only when an email exists. Otherwise they
		// keep whatever the scene or an earlier enable left there.
		if (StaticPlayer.email != null && StaticPlayer.email != string.Empty)
		{
			playerEmailLabel.color = colorPositive;
			playerEmailLabel.text = StaticPlayer.email;
			instructionsLabel.text = "Email set successfully!";
		}

		if (StaticPlayer.playerData != null)
		{
			playerIdLabel.text = string.Format("<#59D4FF>Player ID: </color><#81f238>{0}</color>", StaticPlayer.playerData.playerId);
		}
		// Renaming is locked once nameChangeCounter reaches ConfigData.maxNameChangeCount. The
		// email button stays off when there is no player data or until at least one name change is
		// recorded. Neither button is re-enabled here, so a disabled state from an earlier enable
		// persists.
		if (StaticPlayer.playerData != null && StaticPlayer.playerData.nameChangeCounter >= ConfigData.maxNameChangeCount)
		{
			this.buttonSelectName.GetComponent<Button>().interactable = false;
		}
		if (StaticPlayer.playerData == null || StaticPlayer.playerData.nameChangeCounter == 0)
		{
			this.buttonSetEmail.GetComponent<Button>().interactable = false;
		}
	}

	private void OnDisable()
	{
		MainMenuAccountPopup.OnUserNameUpdated -= OnUserNameUpdated;
		MainMenuAccountPopup.OnUserRecoveryEmailUpdated -= OnUserRecoveryEmailUpdated;
	}

	/// <summary>
	/// Increments the counter on the shared StaticPlayer.playerData, so a panel opened later sees
	/// the new count. After a rename the name button stays on only while the counter is below
	/// maxNameChangeCount, and the email button turns on.
	/// </summary>
	private void OnUserNameUpdated(string _value)
	{
		this.playerNameLabel.text = _value;
        this.playerNameLabel.color = colorPositive;
        Debug.Log("Setting name change counter");
        StaticPlayer.playerData.nameChangeCounter++;
        if (this.buttonSelectName != null)
        {
            this.buttonSelectName.GetComponent<Button>().interactable = StaticPlayer.playerData.nameChangeCounter < ConfigData.maxNameChangeCount;
            this.buttonSetEmail.GetComponent<Button>().interactable = true;
        }
    }

	private void OnUserRecoveryEmailUpdated(string _value)
	{
		this.playerEmailLabel.text = _value;
		this.playerEmailLabel.color = colorPositive;
		instructionsLabel.text = "Email set successfully!";
	}

    protected override void FindOwnComponents()
	{
		this.contents = this.transform.Find("Contents").gameObject;
	}

	protected override void SetupMenu(int width, int height)
	{
		tweenState = MenuTweenState.Visible;
	}

	public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
	{
		this.ourMainMenuLogic = newMainMenuLogic;
	}

	/// <summary>
	/// Starts the root at the hidden scale, gives the contents the display-dependent menu scale and
	/// activates them, so a following show animation grows the panel from hidden.
	/// </summary>
	public override void DoVisualRefresh()
	{
		this.transform.localScale = hiddenScale;
		this.contents.transform.localScale = DisplayMetricsUtil.GetScale(UIElement.MenuContents);
		this.contents.SetActive(true);
	}

	/// <summary>
	/// An instant hide is applied before the one-frame yield, and a tweened hide starts after it.
	/// The completion handler gets the panel back from the tween context.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			MainMenuPersonalUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
		}

		yield return null;

		if (!doInstant)
		{
			Action<ITween<Vector3>> tweenCompletedDelegate = (tween) =>
			{
				MainMenuPersonal instance = (MainMenuPersonal)tween.context;
				instance.HideCompleted();
			};
			MainMenuPersonalUIAnimation(hiddenScale, MenuTweenState.Hidden, false, tweenCompletedDelegate);
		}
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		if (doInstant)
		{
			MainMenuPersonalUIAnimation(Vector3.one, MenuTweenState.Visible, true, null);
		}
		yield return null;
		if (!doInstant)
		{
			Action<ITween<Vector3>> tweenCompletedDelegate = (tween) =>
			{
				MainMenuPersonal instance = (MainMenuPersonal)tween.context;
				instance.ShowCompleted();
			};

			MainMenuPersonalUIAnimation(Vector3.one, MenuTweenState.Visible, false, tweenCompletedDelegate);
		}
	}

	/// <summary>
	/// When forced, any running tween is stopped and the matching completion method runs at once.
	/// Otherwise the state is Tweening until the tween's handler calls that method.
	/// </summary>
	private void MainMenuPersonalUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			this.tweenState = newState;
			if (this.mainMenuPersonalUITween != null)
			{
				this.mainMenuPersonalUITween.stop(true);
			}
			this.transform.localScale = newLocalScale;
			if (this.tweenState == MenuTweenState.Hidden)
			{
				HideCompleted();
			}
			else if (this.tweenState == MenuTweenState.Visible)
			{
				ShowCompleted();
			}
		}
		else
		{
			//set the tween instance:
			this.tweenState = MenuTweenState.Tweening;
			this.mainMenuPersonalUITween = this.transform.ZKlocalScaleTo(newLocalScale, this.ourMainMenuLogic.timeMenuTransition)
					.setEaseType(this.ourMainMenuLogic.animMenuTransition)
					.setContext(this)
					.setCompletionHandler(doAfterTween);
			this.mainMenuPersonalUITween.start();
		}
	}

	private void HideCompleted()
	{
		this.tweenState = MenuTweenState.Hidden;
        ourMainMenuLogic.SetMenuAnimating(false);
		this.contents.SetActive(false);
	}

	private void ShowCompleted()
	{
		this.tweenState = MenuTweenState.Visible;
		this.ourMainMenuLogic.SetMenuAnimating(false);
	}

	public void SelectNameButtonClicked()
	{
		if (this.ShouldWeHandleButtonPress() == false)
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		this.ourMainMenuLogic.CreatePopup(Popup.PersonalSelectName, null, string.Empty, string.Empty, null, null, string.Empty, null, string.Empty);
	}

	public void SetEmailButtonClicked()
	{
		if (this.ShouldWeHandleButtonPress() == false)
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		this.ourMainMenuLogic.CreatePopup(Popup.PersonalSetRecoveryEmail, null, string.Empty, string.Empty, null, null, string.Empty, null, string.Empty);
	}

	/// <summary>
	/// Picks the warning text and blockerTimer in this order. nameChangeCounter of 0 gives the
	/// no-username warning and 5. Otherwise a null or empty email gives the recovery-email warning
	/// and 3. Otherwise the plain question and 0 are used, so a renamed player without an email
	/// gets 3. MainMenuLogic.LogOut runs only from the confirm action.
	/// </summary>
	public void LogoutButtonClicked()
	{
		if (this.ShouldWeHandleButtonPress() == false)
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();

		string title = TextManager.GetText("Confirm Log Out");
		string message = TextManager.GetText("Are you sure you want to log out?");
        string confirmString = TextManager.GetText("Log Out");
		string cancelString = TextManager.GetText("Cancel");
		float blockerTimer = 0f;

        if (StaticPlayer.playerData == null || StaticPlayer.playerData.nameChangeCounter == 0)
        {
            message = TextManager.GetText("Please note that you will not be able to log into this account again if you haven't set a username. \n\nAre you sure you want to log out?");
            blockerTimer = 5f;
        }
        else if (StaticPlayer.email == null || StaticPlayer.email.Equals(string.Empty))
        {
            message = TextManager.GetText("Please note that you will not be able to use a password recovery feature before setting up a recovery email. \n\nAre you sure you want to log out?");
            blockerTimer = 3f;
        }

		this.ourMainMenuLogic.ShowGeneralPopup(this.transform, title, message, confirmString, cancelString, PopupMode.OkAndCancelAndClose, new PopupEvent(
			() =>
			{
				this.ourMainMenuLogic.LogOut();
			})
						, null, blockerTimer);
	}
}
