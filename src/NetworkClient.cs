/*
 * The game's link to the game server, living on the object tagged NetworkClient across scenes.
 * Init connects through AsynchronousClient and starts the handshake: game version, key exchange
 * (the server's AES key comes back encrypted with our RSA public key), CSV versions and downloads,
 * then the player data for the signed-in identity. Each frame it sends what OutgoingMessages has
 * queued (pinging when nothing was sent for a while) and hands each received message, by its ID, to
 * the code that waits for it (NetworkClient.Messages.cs). A lost connection restarts the game from
 * the title scene when restartGameIfNetworkClientIsRemoved is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Kernys.Bson;
using UnityEngine;

public partial class NetworkClient : MonoBehaviour
{
	public static string currentWorld = string.Empty;
	public static string currentWorldEntryPointID = string.Empty;
	// A world named on start; the title scene joins it right after the player data.
	public static string joinWorldOnConnect = null;
	// Set once connected; removing this object (or losing the server) then reloads the title scene.
	public static bool restartGameIfNetworkClientIsRemoved = false;

	public GameObject playerPrefab;

	public PlayerConnectionStatus playerConnectionStatus = PlayerConnectionStatus.NotConnected;
	public bool clientUpdateIsRequired = false;
	public bool clientIsNewerThanServer = false;
	public ChatClient currentChatClient;

	public Action actionShowMaintenanceBreak;
	public Action actionAlreadyConnected;
	public Action<WorldJoinResult> tryToJoinSuccess;
	public Action<WorldJoinResult> tryToJoinFailed;
	public Action<BSONObject> actionMainMenuActiveWorlds;
	public Action<BSONObject> actionMainMenuFavoritedWorlds;
	public Action<BSONObject> actionMainMenuRecentlyVisitedWorlds;
	public Action<BSONObject> actionMainMenuUpdateLoadWorldInfo;
	public Action<BSONObject> actionMainMenuRenameSucceed;
	public Action<BSONObject> actionBuyInventorySpace;
	public Action<BSONObject> actionOnItemPackBought;
	public Action<BSONObject> actionGiveExtraItemsComplete;
	public Action<BSONObject> actionShardsConverted;
	public Action<BSONObject> actionBlueprintItemCrafted;
	public Action<BSONObject> OnExpressionBuy;
	public Action<BSONObject> OnWorldLockCompressMessage;
	public Action<BSONObject> OnWorldLockDeCompressMessage;
	public Action<BSONObject> onQuestCompletedMessage;
	public Action<bool> actionManagedToLockWorldItemForEditing;
	public Action<GlobalMessageResult> actionGlobalMessageSent;
	public Action<WorldRandomEventType[]> actionGotActiveWorldRandomEvents;
	public Action<string[], string[], string[], string[], string[], PlayerData[], PlayerData[]> actionGetFriendList;
	public Action<string[], PlayerData[]> actionGetOfflineLockPlayerDatas;
	public Action<string[], string[], PlayerData[]> actionGetScoreBoardPlayerDatas;
	public Action<string[], int[], int[]> actionGetBattleScoreBoardPlayerDatas;
	public Action<List<List<string>>> playerInfoUpdate;
	public Action<string> playerLocationUpdate;
	public Action<string> playerReportsUpdate;

	// Keys of one file's entry in the CsvCheck and CsvDownload replies.
	private static readonly string csvFileNameKey = "FileName";
	private static readonly string csvCheckSumKey = "CheckSum";
	private static readonly string csvFileContentKey = "File";

	private const float pingInterval = 5f;
	private const float serverTimeSyncInterval = 60f;
	private const float serverTimeout = 30f;

	private AsynchronousClient asynchronousClient;
	private byte[] rsaPrivateKey;
	private bool waitingForIdentity = false;
	private float lastReceiveTime;
	private float lastPingTime;
	private float lastServerTimeSync;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public bool Init()
	{
		if (asynchronousClient != null)
		{
			asynchronousClient.Close();
		}

		OutgoingMessages.ClearMessages();
		clientUpdateIsRequired = false;
		clientIsNewerThanServer = false;
		waitingForIdentity = false;

		asynchronousClient = new AsynchronousClient();
		if (!asynchronousClient.StartClient())
		{
			asynchronousClient = null;
			playerConnectionStatus = PlayerConnectionStatus.ConnectionFailed;
			return false;
		}

		StaticPlayer.SetNetworkConnectionState(true);
		restartGameIfNetworkClientIsRemoved = true;
		lastReceiveTime = Time.realtimeSinceStartup;
		lastServerTimeSync = Time.realtimeSinceStartup;

		playerConnectionStatus = PlayerConnectionStatus.CheckingGameVersion;
		OutgoingMessages.SendGetGameVersionMessage();
		OutgoingMessages.RequestServerTime();
		return true;
	}

	private void Update()
	{
		if (asynchronousClient == null)
		{
			return;
		}

		ReadIncomingMessages();

		if (asynchronousClient == null)
		{
			return;
		}

		if (!asynchronousClient.IsConnected())
		{
			ConnectionLost();
			return;
		}

		if (waitingForIdentity && UserIdent.IsIdReady() == UserIdentState.Success)
		{
			waitingForIdentity = false;
			OutgoingMessages.SendGetPlayerDataMessage(UserIdent.GetCognitoId());
		}

		// Once in, the server answers our pings; a server that stays silent is gone.
		if (playerConnectionStatus >= PlayerConnectionStatus.InMenus)
		{
			float now = Time.realtimeSinceStartup;
			if (now - lastReceiveTime > serverTimeout)
			{
				ConnectionLost();
				return;
			}
			if (now - lastReceiveTime > pingInterval && now - lastPingTime > pingInterval)
			{
				lastPingTime = now;
				OutgoingMessages.SendPing();
			}
			if (now - lastServerTimeSync > serverTimeSyncInterval)
			{
				lastServerTimeSync = now;
				OutgoingMessages.RequestServerTime();
			}
		}

		OutgoingMessages.AddMapPointsListToFrontAndClearIt();
		if (OutgoingMessages.AreThereAnyMessages())
		{
			asynchronousClient.Send(OutgoingMessages.TurnMessagesToBytesAndConsumeThem());
		}
	}

	private void ReadIncomingMessages()
	{
		byte[] packet;
		while (asynchronousClient != null && (packet = asynchronousClient.GetNextPacket()) != null)
		{
			lastReceiveTime = Time.realtimeSinceStartup;
			BSONObject pack = SimpleBSON.Load(packet);
			int messageCount = pack[NetStrings.messageCount].int32Value;
			for (int i = 0; i < messageCount; i++)
			{
				BSONObject message = (BSONObject)pack["m" + i];
				try
				{
					HandleMessage(message);
				}
				catch (Exception e)
				{
					Debug.LogError("Handling message " + message[NetStrings.messageId].stringValue + " failed: " + e);
				}
			}
		}
	}

	#region Handshake

	private void HandleVersionCheck(BSONObject message)
	{
		int serverVersion = message[NetStrings.VersionNumberKey].int32Value;
		Debug.Log("Server version " + serverVersion + ", client version " + BuildHelper.versionNumber);

		if (serverVersion > BuildHelper.versionNumber)
		{
			clientUpdateIsRequired = true;
			playerConnectionStatus = PlayerConnectionStatus.Connected;
			return;
		}
		if (serverVersion < BuildHelper.versionNumber)
		{
			clientIsNewerThanServer = true;
			playerConnectionStatus = PlayerConnectionStatus.Connected;
			return;
		}

		byte[] publicKey;
		CryptoFunctions.GenerateRSAKeys(out publicKey, out rsaPrivateKey);
		playerConnectionStatus = PlayerConnectionStatus.Encryption;
		OutgoingMessages.SendGetPublicEncryptionKey(publicKey);
	}

	// The AES key and IV come as one array, encrypted with our public key; from the next packet on
	// both ways are AES encrypted.
	private void HandleSharePublicKey(BSONObject message)
	{
		byte[] keyAndIV = CryptoFunctions.RSADecryptWithPrivateKey(message[NetStrings.AESBytes].binaryValue, rsaPrivateKey);
		asynchronousClient.SetEncryptionKey(CryptoFunctions.GetFirstHalfOf(keyAndIV), CryptoFunctions.GetSecondHalfOf(keyAndIV));
		rsaPrivateKey = null;

		playerConnectionStatus = PlayerConnectionStatus.CheckingCsvVersions;
		OutgoingMessages.SendGetCsvVersionsMessage();
	}

	// The server lists its CSV files by id: name (as EnumTools.GetOcsvResourceFolderPath names them)
	// and checksum. A file is asked for when neither the downloaded copy nor the shipped one matches.
	private void HandleCsvCheck(BSONObject message)
	{
		BSONObject files = (BSONObject)message[NetStrings.CsvKey];
		List<byte> requestedFileIds = new List<byte>();

		foreach (string fileId in files.Keys)
		{
			BSONObject file = (BSONObject)files[fileId];
			CSVType csvType;
			if (!TryGetCsvType(file[csvFileNameKey].stringValue, out csvType))
			{
				continue;
			}

			string checkSum = file[csvCheckSumKey].stringValue;
			if (FileVersionHelper.CompareFileToCheckSum(EnumTools.GetOcsvFilePath(csvType), checkSum))
			{
				oCsvParser.ParseOCSV(csvType, File.ReadAllText(EnumTools.GetOcsvFilePath(csvType)));
			}
			else if (!IsShippedCsvUpToDate(csvType, checkSum))
			{
				requestedFileIds.Add(byte.Parse(fileId));
			}
		}

		if (requestedFileIds.Count > 0)
		{
			Debug.Log("Downloading " + requestedFileIds.Count + " CSV files");
			OutgoingMessages.SendCsvDownloadRequest(requestedFileIds.ToArray());
		}
		else
		{
			StartAuthentication();
		}
	}

	private void HandleCsvDownload(BSONObject message)
	{
		BSONObject files = (BSONObject)message[NetStrings.CsvKey];

		foreach (string fileId in files.Keys)
		{
			BSONObject file = (BSONObject)files[fileId];
			CSVType csvType;
			if (!TryGetCsvType(file[csvFileNameKey].stringValue, out csvType))
			{
				continue;
			}

			byte[] content = file[csvFileContentKey].binaryValue;
			File.WriteAllBytes(EnumTools.GetOcsvFilePath(csvType), content);
			oCsvParser.ParseOCSV(csvType, System.Text.Encoding.UTF8.GetString(content));
		}

		StartAuthentication();
	}

	private static bool TryGetCsvType(string fileName, out CSVType csvType)
	{
		foreach (CSVType type in Enum.GetValues(typeof(CSVType)))
		{
			if (Path.GetFileName(EnumTools.GetOcsvResourceFolderPath(type)) == fileName)
			{
				csvType = type;
				return true;
			}
		}
		csvType = default(CSVType);
		return false;
	}

	private static bool IsShippedCsvUpToDate(CSVType csvType, string checkSum)
	{
		TextAsset shipped = Resources.Load<TextAsset>(EnumTools.GetOcsvResourceFolderPath(csvType));
		return shipped != null && FileVersionHelper.Md5Sum(shipped.bytes) == checkSum;
	}

	// The player data is asked for as soon as the sign-in identity is ready. A logged out player
	// gets none: the title scene sends them to the login menu.
	private void StartAuthentication()
	{
		playerConnectionStatus = PlayerConnectionStatus.Authentication;
		waitingForIdentity = true;
	}

	private void HandleGetPlayerData(BSONObject message)
	{
		PlayerData playerData = new PlayerData(message[NetStrings.PlayerDataKey].binaryValue);
		playerData.playerId = message[NetStrings.UserID].stringValue;

		StaticPlayer.playerName = message[NetStrings.Username].stringValue;
		StaticPlayer.theRealPlayername = message[NetStrings.RealUsernameKey].stringValue;
		if (message.ContainsKey(NetStrings.EmailKey))
		{
			StaticPlayer.email = message[NetStrings.EmailKey].stringValue;
		}

		playerConnectionStatus = PlayerConnectionStatus.InMenus;
		Debug.Log("Player data received for " + playerData.playerId + " (" + StaticPlayer.playerName + "), tutorial state " + playerData.GetTutorialState());
		// Analytics and ads start once the player is known (a second call does nothing).
		DeltaDNAHelper.Instance.Init(playerData.playerId);
		StaticPlayer.playerData = playerData;
	}

	#endregion

	#region Connection end

	private void CloseConnection()
	{
		if (asynchronousClient != null)
		{
			asynchronousClient.Close();
			asynchronousClient = null;
		}
	}

	// The server refused us at the door (maintenance, already connected, no player data): the title
	// screen offers a retry, which calls Init again.
	private void ConnectionRefused()
	{
		CloseConnection();
		playerConnectionStatus = PlayerConnectionStatus.ConnectionFailed;
	}

	private void ConnectionLost()
	{
		Debug.Log("Connection to the server lost.");
		CloseConnection();
		StaticPlayer.SetNetworkConnectionState(false);
		playerConnectionStatus = PlayerConnectionStatus.ConnectionFailed;

		if (restartGameIfNetworkClientIsRemoved)
		{
			Destroy(gameObject);
		}
	}

	private void OnApplicationQuit()
	{
		restartGameIfNetworkClientIsRemoved = false;
	}

	private void OnDestroy()
	{
		CloseConnection();

		if (restartGameIfNetworkClientIsRemoved)
		{
			Debug.Log("Network client removed, restarting from the title scene.");
			SceneLoader.LoadTitleScene();
		}
	}

	#endregion

	#region Popups

	public void ShowUniversalBanMessage()
	{
		MainMenuLogic mainMenuLogic = FindObjectOfType<MainMenuLogic>();
		if (mainMenuLogic != null)
		{
			mainMenuLogic.ShowGeneralPopupForBans(mainMenuLogic.transform, "Banned", StaticPlayer.playerData.banUniversalReason);
		}
	}

	public void ShowWorldBanMessageAfterTryingToJoinWorld(MainMenuLogic mainMenuLogic)
	{
		mainMenuLogic.ShowGeneralPopup(mainMenuLogic.transform, TextManager.GetText("Banned"),
			TextManager.GetText("You have been banned from this world. Please try again later."), "Ok", string.Empty, PopupMode.JustClose, null);
	}

	public void ShowWarningMessageAfterTryingToJoinWorld(MainMenuLogic mainMenuLogic)
	{
		mainMenuLogic.ShowGeneralPopupForWarnings(mainMenuLogic.transform, StaticPlayer.playerData.reasonForWarning);
	}

	#endregion
}
