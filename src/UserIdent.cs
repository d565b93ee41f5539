/*
 * The player's identity with the sign-in service. On the first start an anonymous identity is made
 * and kept in PlayerPrefs; the game server keys the player's data by it (GetPlayerData). Registering
 * gives the identity a user name and password, so a later LoginWithUsernameAndPassword on any device
 * gets the same identity back. LogOut forgets the identity until the next log in or
 * ForceNewCognitoId. Results come back through the static events the menus subscribe to.
 */
using System;
using UnityEngine;
using SignIn;

public class UserIdent : MonoBehaviour
{
	public static event Action<string> OnUserLoggedIn;
	public static event Action<string> OnUserLogInFailed;
	public static event Action<string> OnUserRegistered;
	public static event Action<string> OnUserRegistrationFailed;
	public static event Action<string> OnUserEmailRegistered;
	public static event Action<string> OnUserEmailRegistrationFailed;
	public static event Action<bool, string> OnUserPasswordChange;

	// Names logged in on this device, sent to the server with the next GetPlayerData.
	public static string attachedPlayersList = string.Empty;
	public static bool sendAttachedPlayersList = false;

	private const string cognitoIdSaveKey = "CognitoID";
	private const string loggedOutSaveKey = "UserLoggedOut";
	private const string usedPlayerNamesSaveKey = "UsedPlayerNames";

	private static UserIdentState state = UserIdentState.Nothing;
	private static string cognitoId = string.Empty;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);

		if (state == UserIdentState.Nothing)
		{
			LoadIdentity();
		}
	}

	private static void LoadIdentity()
	{
		if (PlayerPrefs.GetInt(loggedOutSaveKey, 0) == 1)
		{
			state = UserIdentState.LoggedOut;
			return;
		}

		cognitoId = PlayerPrefs.GetString(cognitoIdSaveKey, string.Empty);
		if (cognitoId == string.Empty)
		{
			ForceNewCognitoId();
		}
		else
		{
			state = UserIdentState.Success;
		}
	}

	public static UserIdentState IsIdReady()
	{
		return state;
	}

	public static string GetCognitoId()
	{
		return cognitoId;
	}

	public static void ForceNewCognitoId()
	{
		state = UserIdentState.Nothing;
		SignInService.GetNewIdentity(newId =>
		{
			SetIdentity(newId);
			Debug.Log("New identity " + newId);
		});
	}

	private static void SetIdentity(string newId)
	{
		cognitoId = newId;
		PlayerPrefs.SetString(cognitoIdSaveKey, newId);
		PlayerPrefs.SetInt(loggedOutSaveKey, 0);
		PlayerPrefs.Save();
		state = UserIdentState.Success;
	}

	// silent: a log in the player did not ask for, so a failure raises no event.
	public static void LoginWithUsernameAndPassword(string username, string password, bool silent)
	{
		SignInService.LogIn(username, password, (identityId, error) =>
		{
			if (identityId == null)
			{
				Debug.Log("Log in failed: " + error);
				if (!silent && OnUserLogInFailed != null)
				{
					OnUserLogInFailed(error);
				}
				return;
			}

			SetIdentity(identityId);
			AttachPlayerName(username);
			Debug.Log("Logged in as " + username);
			if (OnUserLoggedIn != null)
			{
				OnUserLoggedIn(identityId);
			}
		});
	}

	private static void AttachPlayerName(string username)
	{
		string used = PlayerPrefs.GetString(usedPlayerNamesSaveKey, string.Empty);
		if (Array.IndexOf(used.Split(','), username) < 0)
		{
			used = used == string.Empty ? username : used + "," + username;
			PlayerPrefs.SetString(usedPlayerNamesSaveKey, used);
		}
		attachedPlayersList = used;
		sendAttachedPlayersList = true;
	}

	public static void RegisterUser(string username, string password)
	{
		SignInService.Register(cognitoId, username, password, (ok, result) =>
		{
			if (!ok)
			{
				if (OnUserRegistrationFailed != null)
				{
					OnUserRegistrationFailed(result);
				}
				return;
			}

			AttachPlayerName(username);
			if (OnUserRegistered != null)
			{
				OnUserRegistered(username);
			}
		});
	}

	public static void RegisterEmail(string username, string email)
	{
		SignInService.RegisterEmail(username, email, ReportEmailResult);
	}

	// The answer comes through the e-mail events, as for RegisterEmail.
	public static void RecoverUsernameOrPassword(string email)
	{
		SignInService.Recover(email, ReportEmailResult);
	}

	private static void ReportEmailResult(bool ok, string result)
	{
		if (ok)
		{
			if (OnUserEmailRegistered != null)
			{
				OnUserEmailRegistered(result);
			}
		}
		else if (OnUserEmailRegistrationFailed != null)
		{
			OnUserEmailRegistrationFailed(result);
		}
	}

	public static void ChangePassword(string username, string oldPassword, string newPassword)
	{
		SignInService.ChangePassword(username, oldPassword, newPassword, (ok, result) =>
		{
			if (OnUserPasswordChange != null)
			{
				OnUserPasswordChange(ok, result);
			}
		});
	}

	public static void LogOut()
	{
		cognitoId = string.Empty;
		PlayerPrefs.SetString(cognitoIdSaveKey, string.Empty);
		PlayerPrefs.SetInt(loggedOutSaveKey, 1);
		PlayerPrefs.Save();
		state = UserIdentState.LoggedOut;
	}
}
