/*
 * Moves the game between its scenes: title, login, main menu and world. Going from one world to
 * another first asks the server whether the target world can be joined (TryToJoinToWorld); only a
 * yes leaves the current world and loads the new one, a no goes to the caller's fail action.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Prime31.ZestKit;

public static class SceneLoader
{
	public const string titleSceneName = "TitleScreen";
	public const string loginSceneName = "Login";
	public const string mainMenuSceneName = "MainMenu";
	public const string worldSceneName = "World";

	// Set while a world to world join waits for the server's answer; null when nothing waits.
	public static Action<WorldJoinResult> potentialNewTargetFailAction = null;
	private static Action<WorldJoinResult> potentialNewTargetSuccessAction = null;
	private static string potentialNewTargetWorldId = string.Empty;
	private static string potentialNewTargetEntryPointId = string.Empty;

	public static void AllowZestKitAnimationsClear()
	{
		// The babysitter stops the tweens whose targets the scene change destroys.
		ZestKit.enableBabysitter = true;
	}

	public static void LoadTitleScene()
	{
		// The title scene makes a fresh network client; the old one must not restart the game again.
		NetworkClient.restartGameIfNetworkClientIsRemoved = false;
		LoadScene(titleSceneName);
	}

	public static void GoToLoginMenu()
	{
		LoadScene(loginSceneName);
	}

	public static void GoFromMainMenuToWorld(string worldName)
	{
		NetworkClient.currentWorld = worldName.ToUpper();
		NetworkClient.currentWorldEntryPointID = string.Empty;
		LoadScene(worldSceneName);
	}

	public static void GoFromWorldToMainMenu()
	{
		LeaveCurrentWorld();
		NetworkClient.currentWorld = string.Empty;
		NetworkClient.currentWorldEntryPointID = string.Empty;
		LoadScene(mainMenuSceneName);
	}

	public static void ReloadWorld()
	{
		LeaveCurrentWorld();
		LoadScene(worldSceneName);
	}

	public static string GetPotentialNewTargetWorldId()
	{
		return potentialNewTargetWorldId;
	}

	public static void CheckIfWeCanGoFromWorldToWorld(string worldId, string entryPointId, Action<WorldJoinResult> failAction,
		bool showLoading = true, Action<WorldJoinResult> successAction = null)
	{
		if (potentialNewTargetFailAction != null || ControllerHelper.networkClient == null)
		{
			return;
		}

		potentialNewTargetWorldId = worldId.ToUpper();
		potentialNewTargetEntryPointId = entryPointId;
		potentialNewTargetFailAction = failAction;
		potentialNewTargetSuccessAction = successAction;

		if (showLoading && ControllerHelper.worldController != null)
		{
			ControllerHelper.worldController.ShowLoadingWhenTryToGoAnotherWorld();
		}

		ControllerHelper.networkClient.tryToJoinSuccess = GoFromWorldToWorld;
		ControllerHelper.networkClient.tryToJoinFailed = GoFromWorldToWorldFailed;
		OutgoingMessages.SendTryToJoinMessage(potentialNewTargetWorldId);
	}

	private static void GoFromWorldToWorld(WorldJoinResult worldJoinResult)
	{
		Action<WorldJoinResult> successAction = potentialNewTargetSuccessAction;
		ClearPotentialNewTarget();

		if (successAction != null)
		{
			successAction(worldJoinResult);
		}

		LeaveCurrentWorld();
		NetworkClient.currentWorld = potentialNewTargetWorldId;
		NetworkClient.currentWorldEntryPointID = potentialNewTargetEntryPointId;
		LoadingScreenController.ShowLoading("Entering world " + potentialNewTargetWorldId, true, potentialNewTargetWorldId);
		LoadScene(worldSceneName);
	}

	private static void GoFromWorldToWorldFailed(WorldJoinResult worldJoinResult)
	{
		Action<WorldJoinResult> failAction = potentialNewTargetFailAction;
		ClearPotentialNewTarget();

		if (ControllerHelper.worldController != null)
		{
			ControllerHelper.worldController.CancelShowLoadingWhenTryToGoAnotherWorld();
		}

		if (failAction != null)
		{
			failAction(worldJoinResult);
		}
	}

	private static void ClearPotentialNewTarget()
	{
		potentialNewTargetFailAction = null;
		potentialNewTargetSuccessAction = null;
		if (ControllerHelper.networkClient != null)
		{
			ControllerHelper.networkClient.tryToJoinSuccess = null;
			ControllerHelper.networkClient.tryToJoinFailed = null;
		}
	}

	// The server takes the player out of the world; the next world scene asks for its world anew.
	private static void LeaveCurrentWorld()
	{
		OutgoingMessages.LeaveWorld();
		NetworkPlayers.ResetOtherPlayers();
		if (ControllerHelper.networkClient != null)
		{
			ControllerHelper.networkClient.playerConnectionStatus = PlayerConnectionStatus.InMenus;
		}
	}

	private static void LoadScene(string sceneName)
	{
		Debug.Log("Loading scene " + sceneName);
		AllowZestKitAnimationsClear();
		SceneManager.LoadScene(sceneName);
	}
}
