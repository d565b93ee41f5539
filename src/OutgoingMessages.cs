/*
 * Queues client-to-server requests as BSON documents and packs them into one byte payload on
 * demand. Each request method builds a document whose "ID" field names the request and hands it to
 * one of three private helpers, all of which touch the shared queue under messagesLock; a caller
 * later runs TurnMessagesToBytesAndConsumeThem, which numbers the queued documents, serializes
 * them and empties the queue. A queued player position is replaced rather than duplicated, a few
 * requests are deduplicated by ID, and visited map points collect in a second list under their own
 * lock until AddMapPointsListToFrontAndClearIt folds them into one document at the head of the
 * queue.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;

public static class OutgoingMessages
{
	/// <summary>
	/// Guards messagesToSend. Every read or write of that list in this class, including packing and
	/// the map-point flush, takes this lock, so threads queueing requests cannot interleave with a
	/// packing step.
	/// </summary>
	static readonly object messagesLock = new object();
	/// <summary>
	/// Pending outgoing documents in send order. A document's position here becomes its "m" index
	/// in the packed payload; only AddMapPointsListToFrontAndClearIt inserts anywhere but the end.
	/// </summary>
	static List<BSONObject> messagesToSend = new List<BSONObject>();
	/// <summary>
	/// One Ping document shared by every SendPing call. Its ID is set once in the static
	/// constructor and nothing here changes it later, so the same instance can be queued again
	/// after each flush.
	/// </summary>
	static BSONObject pingMessage = new BSONObject();
	/// <summary>
	/// Grid points gathered between flushes. They sit behind mapPointsLock rather than
	/// messagesLock, so point tracking contends with message queueing only during the flush, which
	/// takes both locks.
	/// </summary>
	static List<BasicTypes.Vector2i> recentMapPoints = new List<BasicTypes.Vector2i>();
	static object mapPointsLock = new object();

	/// <summary>
	/// Runs once before the class is first used, so pingMessage already carries its ID by the time
	/// SendPing can queue it.
	/// </summary>
	static OutgoingMessages()
	{
		pingMessage[ "ID" ] = "Ping";
	}

	/// <summary>
	/// Drops the first queued document whose ID is "MyPos". SendPlayerPosition calls this before
	/// every add, and the queue is private, so as long as callers pass documents with that ID at
	/// most one position update waits at a time and the newest one wins.
	/// </summary>
	static void RemovePlayerPositionMessageIfExists()
	{
		lock ( messagesLock )
		{
			// -1 marks "not found", so the removal below is skipped when no position update is
			// pending, including when the queue is empty.
			int indexOfMyPos = -1;
			for ( int i = 0; i < messagesToSend.Count; i++ )
			{
				// Reads the "ID" entry of each queued document directly; every document built in
				// this class sets one.
				if ( messagesToSend[ i ][ "ID" ].stringValue == "MyPos" )
				{
					indexOfMyPos = i;
					break;
				}
			}
			if ( indexOfMyPos >= 0 )
			{
				messagesToSend.RemoveAt( indexOfMyPos );
			}
		}
	}

	/// <summary>
	/// A plain append under the lock. Most request methods use it, so their documents go out in the
	/// order they were queued, duplicates included.
	/// </summary>
	static void AddOneMessageToList( BSONObject toAdd )
	{
		lock ( messagesLock )
		{
			messagesToSend.Add( toAdd );
		}
	}

	/// <summary>
	/// Appends only when no queued document has the same ID. Only the ID is compared, so a later
	/// copy with different fields is dropped and the earlier one is sent. For example, two
	/// UpdateFreeItemPackAdTimer calls before a flush yield one document. Once a flush empties the
	/// queue, the same ID can be queued again.
	/// </summary>
	static void AddIfDoesNotContain( BSONObject toAdd )
	{
		lock ( messagesLock )
		{
			bool contains = false;
			for ( int i = 0; i < messagesToSend.Count; i++ )
			{
				if ( messagesToSend[ i ][ "ID" ].stringValue == toAdd[ "ID" ].stringValue )
				{
					contains = true;
					break;
				}
			}

			// The scan above stops at the first match, so a single queued copy is enough to block
			// this add.
			if ( !contains )
			{
				messagesToSend.Add( toAdd );
			}
		}
	}

	/// <summary>
	/// Copies and empties the queue in one locked step, then serializes outside the lock. Queued
	/// documents become fields "m0", "m1" and so on of a wrapper, plus a count under
	/// NetStrings.messageCount. With Ping, MyPos and SetBlock queued, the wrapper holds m0=Ping,
	/// m1=MyPos, m2=SetBlock and a count of 3, and the queue is left empty. With nothing queued,
	/// the wrapper holds only a count of 0.
	/// </summary>
	public static byte[] TurnMessagesToBytesAndConsumeThem()
	{
		BSONObject pack = new BSONObject();
		lock ( messagesLock )
		{
			for ( int i = 0; i < messagesToSend.Count; i++ )
			{
				pack[ "m" + i ] = messagesToSend[ i ];
			}
			// The count is written under the same lock as the copy, so it matches the number of
			// m-fields even while other threads are queueing.
			pack[ NetStrings.messageCount ] = messagesToSend.Count;
			// Clearing inside the lock means a document queued after this point waits for the next
			// payload; it is neither lost nor packed twice.
			messagesToSend.Clear();
		}

		// Dump runs after the lock is released, so serialization does not block threads queueing
		// new requests. pack holds only documents that have already left the queue.
		return SimpleBSON.Dump( pack );
	}

	/// <summary>
	/// Counts queued documents only. Points waiting in recentMapPoints do not count until
	/// AddMapPointsListToFrontAndClearIt has turned them into a document.
	/// </summary>
	public static bool AreThereAnyMessages()
	{
		lock ( messagesLock )
		{
			return messagesToSend.Count > 0;
		}
	}

	/// <summary>
	/// Discards pending documents without sending them. recentMapPoints is a separate list and
	/// stays as it is.
	/// </summary>
	public static void ClearMessages()
	{
		lock ( messagesLock )
		{
			messagesToSend.Clear();
		}
	}

	#region Add Message Functions

	/// <summary>
	/// Replacing and then appending keeps at most one position update pending and moves it to the
	/// end of the queue, behind everything queued earlier.
	/// </summary>
	public static void SendPlayerPosition( BSONObject playerPosMessage )
	{
		RemovePlayerPositionMessageIfExists();
		AddOneMessageToList( playerPosMessage );
	}

	/// <summary>
	/// Deduplicated by ID, so repeated pings between two flushes send a single Ping.
	/// </summary>
	public static void SendPing()
	{
		AddIfDoesNotContain( pingMessage );
	}

	/// <summary>
	/// Also deduplicated: several time-sync requests before a flush collapse into one SyncTime
	/// document.
	/// </summary>
	public static void RequestServerTime()
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "SyncTime";
		AddIfDoesNotContain( myMessage );
	}

	/// <summary>
	/// Deduplicated, so repeated calls before a flush queue a single BuyInventorySlots request.
	/// </summary>
	public static void SendBuyInventorySlots()
	{
		BSONObject msg = new BSONObject();
		msg[ "ID" ] = "BuyInventorySlots";
		AddIfDoesNotContain( msg );
	}

	/// <summary>
	/// Not deduplicated. Each call queues its own BuyProductID with its own receipt, so two
	/// purchases flushed together both travel in the same payload.
	/// </summary>
	public static void SendBuyProductID( string productID, string category, string receipt, string platform )
	{
		BSONObject msg = new BSONObject();
		msg[ "ID" ] = "BuyProductID";
		msg[ NetStrings.Product ] = productID;
		msg[ NetStrings.receipt ] = receipt;
		msg[ NetStrings.IAPCategory ] = category;
		msg[ NetStrings.Platform ] = platform;
		AddOneMessageToList( msg );
	}

	/// <summary>
	/// Carries the OS name from BuildHelper; CsvCheck and CsvDownload below attach the same field
	/// under the same key.
	/// </summary>
	public static void SendGetGameVersionMessage()
	{
		BSONObject msg = new BSONObject();
		msg[ "ID" ] = "VersionCheck";
		msg[ NetStrings.OsNameKey ] = BuildHelper.GetOsName();
		AddOneMessageToList( msg );
	}

	/// <summary>
	/// The key bytes go into the document exactly as passed; nothing here checks their length.
	/// </summary>
	public static void SendGetPublicEncryptionKey( byte[] publicKey )
	{
		BSONObject msg = new BSONObject();
		msg[ "ID" ] = "SharePublicKey";
		msg[ NetStrings.PublicRSAKey ] = publicKey;
		AddOneMessageToList( msg );
	}

	public static void SendGetCsvVersionsMessage()
	{
		BSONObject msg = new BSONObject();
		msg[ "ID" ] = "CsvCheck";
		msg[ NetStrings.OsNameKey ] = BuildHelper.GetOsName();
		AddOneMessageToList( msg );
	}

	/// <summary>
	/// The id array is stored as given, and an empty array still queues a download request.
	/// </summary>
	public static void SendCsvDownloadRequest( byte[] requestedFileIds )
	{
		BSONObject msg = new BSONObject();
		msg[ "ID" ] = "CsvDownload";
		msg[ NetStrings.OsNameKey ] = BuildHelper.GetOsName();
		msg[ NetStrings.RequestedCSVFiles ] = requestedFileIds;
		AddOneMessageToList( msg );
	}

	public static void NewsNotified()
	{
		BSONObject msg = new BSONObject();
		msg[ "ID" ] = "NewsNotified";
		AddOneMessageToList( msg );
	}

	/// <summary>
	/// Queues GetPlayerData. When UserIdent.sendAttachedPlayersList is set, it also queues the
	/// used-names list directly behind that request and clears the flag. The list therefore goes
	/// out only with the first player-data request after the flag is raised.
	/// </summary>
	public static void SendGetPlayerDataMessage( string cognitoID )
	{
		BSONObject getPlayerMessage = new BSONObject();
		getPlayerMessage[ "ID" ] = "GetPlayerData";
		getPlayerMessage[ "CognitoID" ] = cognitoID;
		AddOneMessageToList( getPlayerMessage );

		if ( UserIdent.sendAttachedPlayersList )
		{
			SendListOfUsedPlayerNames( UserIdent.attachedPlayersList );
			UserIdent.sendAttachedPlayersList = false;
		}
	}

	public static void SendTryToJoinMessage( string worldName )
	{
		BSONObject tryToJoinMessage = new BSONObject();
		tryToJoinMessage[ "ID" ] = "TryToJoinToWorld";
		// The world name is upper-cased before sending, so "myWorld" and "MyWorld" both go out as
		// "MYWORLD". A null name throws here, before anything is queued.
		tryToJoinMessage[ NetStrings.WorldKey ] = worldName.ToUpper();
		AddOneMessageToList( tryToJoinMessage );
	}

	/// <summary>
	/// The entrance id defaults to an empty string and the layout to Basic. The world name is
	/// upper-cased as in SendTryToJoinMessage.
	/// </summary>
	public static void SendGetWorldMessage( string worldName, string entrancePortalId = "",
	                                        World.WorldLayoutType wantedWorldLayoutTypeForNewWorld = World.WorldLayoutType.Basic )
	{
		BSONObject getWorldMsg = new BSONObject();
		getWorldMsg[ "ID" ] = "GetWorld";
		getWorldMsg[ NetStrings.EntranceId ] = entrancePortalId;
		getWorldMsg[ NetStrings.WorldKey ] = worldName.ToUpper();
		// The layout goes out as its enum integer, so renumbering World.WorldLayoutType members
		// would change the value the receiver sees.
		getWorldMsg[ NetStrings.WorldLayoutType ] = ( int )wantedWorldLayoutTypeForNewWorld;
		AddOneMessageToList( getWorldMsg );
	}

	public static void SendChangeBackgroundMessage( World.LayerBackgroundType backgroundType )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "ChangeBackground";
		// The background type is written by EnumTools rather than as a plain field, so its key and
		// encoding live in that helper.
		EnumTools.StoreBackgroundTypeToBSON( backgroundType, m );
		AddOneMessageToList( m );
	}

	public static void ClaimDailyBonusGiveAway()
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "DailyBonusGiveAway";

		AddOneMessageToList( m );
	}

	//Messeges with snapshot time
	public static void SendHitBlockWaterMessage( BasicTypes.Vector2i mapPoint, DateTime hitTime, World.BlockType topArmBlockType )
	{
		// The hit time goes out as DateTime.Ticks, in 100-nanosecond units: a hit one second later
		// reads 10,000,000 higher. The DateTime's Kind is not sent, so local and UTC times look
		// the same on arrival.
		BSONObject m = new BSONObject();
		m[ "ID" ] = "HitBlockWater";
		mapPoint.StoreToBSON( m );
		EnumTools.StoreTopArmBlockTypeToBSON( topArmBlockType, m );
		m[ NetStrings.Timestamp ] = hitTime.Ticks;
		AddOneMessageToList( m );
	}

	public static void SendHitBlockMessage( BasicTypes.Vector2i mapPoint, DateTime hitTime, World.BlockType topArmBlockType )
	{
		// Same layout as the water and background hits: map point, arm block type and ticks. Only
		// the ID differs.
		BSONObject m = new BSONObject();
		m[ "ID" ] = "HitBlock";
		mapPoint.StoreToBSON( m );
		EnumTools.StoreTopArmBlockTypeToBSON( topArmBlockType, m );
		m[ NetStrings.Timestamp ] = hitTime.Ticks;
		AddOneMessageToList( m );
	}

	public static void SendHitBlockBackgroundMessage( BasicTypes.Vector2i mapPoint, DateTime hitTime, World.BlockType topArmBlockType )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "HitBlockBackground";
		mapPoint.StoreToBSON( m );
		EnumTools.StoreTopArmBlockTypeToBSON( topArmBlockType, m );
		m[ NetStrings.Timestamp ] = hitTime.Ticks;
		AddOneMessageToList( m );
	}

	/// <summary>
	/// Unlike the block hits, HitAir carries no timestamp.
	/// </summary>
	public static void SendHitAirMessage( BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "HitAir";
		mapPoint.StoreToBSON( m );
		EnumTools.StoreTopArmBlockTypeToBSON( topArmBlockType, m );
		AddOneMessageToList( m );
	}

	public static void SendHitOtherPlayerMessage( BasicTypes.Vector2i mapPoint, string targetPlayerId, World.BlockType topArmBlockType )
	{
		// Carries the map point, the struck player's id and the arm block type.
		BSONObject m = new BSONObject();
		m[ "ID" ] = "HitOtherPlayer";
		mapPoint.StoreToBSON( m );
		m[ "TargetUserID" ] = targetPlayerId;
		EnumTools.StoreTopArmBlockTypeToBSON( topArmBlockType, m );
		AddOneMessageToList( m );
	}

	public static void SendGotHitOtherPlayerMessage( string strikerId )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "GotHitOtherPlayer";
		// The striker's id travels under the same "TargetUserID" key that HitOtherPlayer uses for
		// the struck player.
		m[ "TargetUserID" ] = strikerId;
		AddOneMessageToList( m );
	}

	/// <summary>
	/// The tool defaults to WrenchTool and is written by EnumTools after the music index.
	/// </summary>
	public static void SendChangeWorldMusicMessage( BasicTypes.Vector2i mapPoint, int musicIndex, PlayerTool pt = PlayerTool.WrenchTool )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "ChangeWorldMusic";
		mapPoint.StoreToBSON( m );
		m[ "musicIndex" ] = musicIndex;
		EnumTools.StorePlayerToolTypeToBSON( pt, m );
		AddOneMessageToList( m );
	}

	public static void SendSetBlockBackgroundMessage( BasicTypes.Vector2i mapPoint, World.BlockType blockType )
	{
		// SetBlockBackground, SetBlock, SetSeed and SetBlockWater share one layout (map point plus
		// block type) and differ only in ID.
		BSONObject m = new BSONObject();
		m[ "ID" ] = "SetBlockBackground";
		mapPoint.StoreToBSON( m );
		EnumTools.StoreBlockTypeToBSON( blockType, m );
		AddOneMessageToList( m );
	}

	public static void SendSetBlockMessage( BasicTypes.Vector2i mapPoint, World.BlockType blockType )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "SetBlock";
		mapPoint.StoreToBSON( m );
		EnumTools.StoreBlockTypeToBSON( blockType, m );
		AddOneMessageToList( m );
	}

	public static void SendTutorialStateMessage( PlayerData.TutorialState tutorialState )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "TutorialState";
		EnumTools.StoreTutorialStateToBSON( tutorialState, m );
		AddOneMessageToList( m );
	}

	public static void SendCharacterCreatedMessage( PlayerData.Gender gender, int countryCode, int skinColorIndex )
	{
		// Gender goes through EnumTools, while the country code and skin colour index are stored
		// as plain ints.
		BSONObject m = new BSONObject();
		m[ "ID" ] = "CharacterCreated";
		EnumTools.StoreGenderToBSON( gender, m );
		m [NetStrings.PlayerInfoCountryCodeKey] = countryCode;
		m [NetStrings.SkinColorIndex] = skinColorIndex;
		AddOneMessageToList( m );
	}

	public static void SendChangeCameraZoomLevelMessage( CameraZoomLevel cameraZoomLevel )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "CameraZoomLevel";
		EnumTools.StoreCameraZoomLevelToBSON( cameraZoomLevel, m );
		AddOneMessageToList( m );
	}

	public static void SendChangeDefaultFaceMessage( AnimationNames animation )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "ChangeDefaultFace";
		EnumTools.StoreAnimationNamesToBSON( animation, m );
		AddOneMessageToList( m );
	}

	public static void SendShowFaceAnimationMessage( AnimationNames animation )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "ShowFaceAnimation";
		EnumTools.StoreAnimationNamesToBSON( animation, m );
		AddOneMessageToList( m );
	}

	public static void SendSetSeedMessage( BasicTypes.Vector2i mapPoint, World.BlockType blockType )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "SetSeed";
		mapPoint.StoreToBSON( m );
		EnumTools.StoreBlockTypeToBSON( blockType, m );
		AddOneMessageToList( m );
	}

	public static void SendSetBlockWaterMessage( BasicTypes.Vector2i mapPoint, World.BlockType blockType )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "SetBlockWater";
		mapPoint.StoreToBSON( m );
		EnumTools.StoreBlockTypeToBSON( blockType, m );
		AddOneMessageToList( m );
	}

	public static void SendCollectCollectableMessage( int id )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "CollectedCollectable";
		// The collectable id is written by a CollectableData helper, so its key is defined there.
		CollectableData.StoreCollectableIdToBSON( id, m );
		AddOneMessageToList( m );
	}

	public static void SendPlayPlayerAudioMessage( int audioType, int audioBlockType )
	{
		// PlayerBsonHelper builds the whole document, and it is queued unchanged.
		BSONObject m = PlayerBsonHelper.GetPlayPlayerAudioAsBSON( audioType, audioBlockType );
		AddOneMessageToList( m );
	}

	public static void SendWearableChange( int hotSpotIndex, World.BlockType blockType )
	{
		BSONObject bsonObject = PlayerBsonHelper.GetWearableChangeAsBSON( hotSpotIndex, blockType );
		AddOneMessageToList( bsonObject );
	}

	public static void SendWeaponChange( int hotSpotIndex, World.BlockType blockType )
	{
		BSONObject bsonObject = PlayerBsonHelper.GetWeaponChangeAsBSON( hotSpotIndex, blockType );
		AddOneMessageToList( bsonObject );
	}

	//Messeges with snapshot time
	public static void SendDeathByColliderMessage( DateTime clientTimestamp, BasicTypes.Vector2i mapPoint )
	{
		// Death ticks and the collider's map point travel together in one document.
		BSONObject m = new BSONObject();
		m[ "ID" ] = "PlayerDeathByCollider";
		m[ NetStrings.Timestamp ] = clientTimestamp.Ticks;
		mapPoint.StoreToBSON(m);
		AddOneMessageToList( m );
	}

	public static void SendRespawn( DateTime clientTimestamp )
	{
		// Respawn carries only the client's ticks and no position.
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "RespawnPlayer";
		myMessage[ NetStrings.Timestamp ] = clientTimestamp.Ticks;
		AddOneMessageToList( myMessage );
	}

	public static void SendResurrect( DateTime clientTimestamp, BasicTypes.Vector2i mapPoint )
	{
		// Resurrect carries both the client's ticks and a map point.
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "Resurrect";
		myMessage[ NetStrings.Timestamp ] = clientTimestamp.Ticks;
		mapPoint.StoreToBSON( myMessage );
		AddOneMessageToList( myMessage );
	}

	public static void SendPlayerActivateOutPortal( BasicTypes.Vector2i mapPoint )
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "PlayerActivateOutPortal";
		mapPoint.StoreToBSON( myMessage );
		AddOneMessageToList( myMessage );
	}

	public static void SendPlayerActivateInPortal( BasicTypes.Vector2i mapPoint )
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "PlayerActivateInPortal";
		mapPoint.StoreToBSON( myMessage );
		AddOneMessageToList( myMessage );
	}

	public static void SendCheckpoint( BasicTypes.Vector2i checkPointPosition )
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "CheckPointUpdate";
		// The checkpoint position is stored with the same Vector2i helper as the other map-point
		// messages, so its fields use the same keys.
		checkPointPosition.StoreToBSON( myMessage );
		AddOneMessageToList( myMessage );
	}

	public static void TryToSecureWorldItemForEditing( BasicTypes.Vector2i worldItemPosition )
	{
		// ReleaseWorldItem below carries no position of its own, unlike this request.
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "TryToSecureWorldItem";
		worldItemPosition.StoreToBSON( myMessage );
		AddOneMessageToList( myMessage );
	}

	public static void ReleaseWorldItem()
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "ReleaseWorldItem";
		AddOneMessageToList( myMessage );
	}

	#region World interaction messages
	public static void ReadyToPlay()
	{
		// ReadyToPlay, RequestOtherPlayers and LeaveWorld carry nothing beyond their ID.
		BSONObject message = new BSONObject();
		message[ "ID" ] = "ReadyToPlay";
		AddOneMessageToList( message );
	}

	public static void RequestOtherPlayersFromWorld()
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "RequestOtherPlayers";
		AddOneMessageToList( message );
	}

	public static void LeaveWorld()
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "LeaveWorld";
		AddOneMessageToList( message );
	}

	public static void KickPlayer( string kickTargetId )
	{
		// The moderation requests here (kick, warn, ban, kill, summon) put their target in the
		// literal "UserID" key.
		BSONObject message = new BSONObject();
		message[ "ID" ] = "KickPlayer";
		message[ "UserID" ] = kickTargetId;
		AddOneMessageToList( message );
	}

	public static void WarnPlayer( string warnTargetId, string reasonForWarning )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "WarnPlayer";
		message[ "UserID" ] = warnTargetId;
		message[ NetStrings.ReasonForWarning ] = reasonForWarning;
		AddOneMessageToList( message );
	}

	public static void LockWorld()
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "LockWorld";
		AddOneMessageToList( message );
	}

	public static void UnlockWorld()
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "UnlockWorld";
		AddOneMessageToList( message );
	}

	public static void SetEditWorldByAdmin( bool value )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "SetEditWorldByAdmin ";
		// The flag is stored as a BSON boolean under its own NetStrings key.
		message[ NetStrings.SetEditWorldByAdminValue ] = value;
		AddOneMessageToList( message );
	}

	public static void SetGoThroughDoorsByAdmin( bool value )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "SetGoThroughDoorsByAdmin";
		message[ NetStrings.SetGoThroughDoorsByAdminValue ] = value;
		AddOneMessageToList( message );
	}

	public static void SetAdminWantsToBeSummoned( bool value )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "SetAdminWantsToBeSummoned";
		message[ NetStrings.SetAdminWantsToBeSummonedValue ] = value;
		AddOneMessageToList( message );
	}

	public static void SaveItemHasSeen( int key )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "SaveItemHasSeen";
		// The key is an int that the caller has already converted.
		message[ NetStrings.InventoryKey ] = key;
		AddOneMessageToList( message );
	}

	public static void BanAndKickPlayer( string banAndkickTargetId )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "BanPlayer";
		message[ "UserID" ] = banAndkickTargetId;
		AddOneMessageToList( message );
	}


	/// <summary>
	/// The duration is in whole seconds as an int, and the reason is free text.
	/// </summary>
	public static void BanAndKickPlayerFromGame( string banAndkickTargetId, string reasonForBan, int durationSeconds )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "BanPlayerFromGame";
		message[ "UserID" ] = banAndkickTargetId;
		message [NetStrings.BanFromGameReasonValue] = reasonForBan;
		message [NetStrings.BanFromGameDurationValue] = durationSeconds;
		AddOneMessageToList( message );
	}

	public static void KillPlayer( string killTargetId )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "AdminKillPlayer";
		message[ "UserID" ] = killTargetId;
		AddOneMessageToList( message );
	}

	public static void SummonPlayerToLocation(string warpedPlayerId, float playersPosX, float playersPosY)
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "WarpPlayer";
		message[ "UserID" ] = warpedPlayerId;
		// The floats are widened to double because BSON has a 64-bit double but no 32-bit float
		// type; the widening is exact.
		message[ "PlayerPosX"] = (double)playersPosX;
		message[ "PlayerPosY"] = (double)playersPosY;
		AddOneMessageToList( message );
	}

	public static void IsFavoriteWorld(string worldID)
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "IsFavoriteWorld";
		// IsFavoriteWorld names a world, while SetFavoriteWorld and RemoveFavoriteWorld below
		// carry no world field.
		message[ NetStrings.WorldKey ] = worldID;
		AddOneMessageToList( message );
	}
	public static void SetFavoriteWorld()
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "SetFavoriteWorld";
		AddOneMessageToList( message );
	}

	public static void RemoveFromFavoriteWorld()
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "RemoveFavoriteWorld";
		AddOneMessageToList( message );
	}

	public static void PlayerInfoUpdated(PlayerData.Gender gender, short countryCode, int skinColor)
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "PlayerInfoUpdate";
		// Gender is cast straight to int here, unlike CharacterCreated, which writes it through
		// EnumTools. The short country code is widened to int.
		message[ NetStrings.PlayerInfoGenderKey ] = (int)gender;
		message[ NetStrings.PlayerInfoCountryCodeKey ] = (int)countryCode;
		message[NetStrings.SkinColorIndex] = skinColor;
		AddOneMessageToList( message );
	}

	public static void SendLocationStatusUpdate(string location)
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "UpdateLocationStatus";
		// The location text is sent as given.
		message[ NetStrings.LocationStatus ] = location;
		AddOneMessageToList( message );
	}

	public static void SetShowLocation(bool showLoc)
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "SetShowLocation";
		message[ NetStrings.ShowLocationState ] = showLoc;
		AddOneMessageToList( message );
	}

	public static void SetShowOnlineStatus( bool showOnline )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "SetShowOnlineStatus";
		message[ NetStrings.ShowOnlineStatusState ] = showOnline;
		AddOneMessageToList( message );
	}


	public static void GetFriendsList()
	{
		BSONObject message = new BSONObject();
		// Friend-list requests carry no payload beyond their ID.
		message[ "ID" ] = "GetFrendlist";
		AddOneMessageToList( message );
	}

	public static void AddFriend( string friendToBeAddedID )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "AddFriend";
		message[ "UserID" ] = friendToBeAddedID;
		AddOneMessageToList( message );

		// Recorded when the request is queued, before anything is sent or answered.
		DeltaDNAHelper.Instance.RecordFriendAction( "Add" );
	}

	public static void ConfirmFriendRequest( string friendToBeAddedID )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "ConfirmFriendRequest";
		message[ "UserID" ] = friendToBeAddedID;
		AddOneMessageToList( message );

		// Records "Accepted" at queue time; CancelFriendRequest and RemoveFriend record nothing.
		DeltaDNAHelper.Instance.RecordFriendAction( "Accepted" );
	}

	public static void CancelFriendRequest( string friendToBeIgnoredID )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "CancelFriendRequest";
		message[ "UserID" ] = friendToBeIgnoredID;
		AddOneMessageToList( message );
	}

	public static void RemoveFriend( string friendToBeRemovedID )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "RemoveFriend";
		message[ "UserID" ] = friendToBeRemovedID;
		AddOneMessageToList( message );
	}

	public static void UpdateBeltItem(PlayerData.InventoryKey latestSelectedInventoryKey)
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "BeltUpdate";
		// InventoryKeyToInt packs the key into a single int, the same encoding used by the other
		// inventory-key fields in this class.
		message[ NetStrings.BeltItem ] = PlayerData.InventoryKey.InventoryKeyToInt( latestSelectedInventoryKey );
		AddOneMessageToList( message );
	}

	public static void SendDropItemMessage( BasicTypes.Vector2i mapPoint, PlayerData.InventoryKey inventoryKey, short amount)
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "DropItem";
		mapPoint.StoreToBSON( m );
		// A CollectableData is built from the key's block and item types plus the amount, and its
		// BSON is nested under NetStrings.droppedItem.
		CollectableData droppedItem = new CollectableData(inventoryKey.blockType, amount, inventoryKey.itemType);
		m[ NetStrings.droppedItem ] = droppedItem.GetAsBSON();
		AddOneMessageToList( m );
	}

	public static void SendTrashItemMessage( PlayerData.InventoryKey inventoryKey, short amount)
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "RemoveItemsFromInventory";
		// Trashing uses the same nested item and the same droppedItem key as dropping, but has no
		// map point.
		CollectableData trashedItem = new CollectableData(inventoryKey.blockType, amount, inventoryKey.itemType);
		m[ NetStrings.droppedItem ] = trashedItem.GetAsBSON();
		AddOneMessageToList( m );
	}

	public static void SendWorldItemUpdateMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerTool pt = PlayerTool.WrenchTool )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "WorldItemUpdate";
		// The world item's full state is serialized into the document alongside the point and the
		// tool.
		m[ NetStrings.WorldItemBase ] = wib.GetAsBSON();
		mapPoint.StoreToBSON( m );
		EnumTools.StorePlayerToolTypeToBSON( pt, m );
		AddOneMessageToList( m );
	}

	/// <summary>
	/// Both directions build the same AdjustStorageAndInventory document. Nothing in it marks the
	/// direction, so any difference is carried by the contents of wib.
	/// </summary>
	public static void SendMoveFromInventoryToStorageMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerTool pt = PlayerTool.WrenchTool )
	{
		SendAdjustStorageAndInventoryMessage( mapPoint, wib, pt );
	}

	public static void SendMoveFromStorageToInventoryMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerTool pt = PlayerTool.WrenchTool )
	{
		SendAdjustStorageAndInventoryMessage( mapPoint, wib, pt );
	}

	/// <summary>
	/// The shared builder behind the storage and gift-box moves.
	/// </summary>
	private static void SendAdjustStorageAndInventoryMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerTool pt = PlayerTool.WrenchTool )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "AdjustStorageAndInventory";
		m[ NetStrings.WorldItemBase ] = wib.GetAsBSON();
		mapPoint.StoreToBSON( m );
		EnumTools.StorePlayerToolTypeToBSON( pt, m );
		AddOneMessageToList( m );
	}

	#endregion


	public static void SubmitGlobalChatMessage( ChatMessage message )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "GlobalMessage";
		// The chat message is serialized to BSON and then to Base64 text, so it travels as a
		// string field rather than a nested document. Every 3 bytes become 4 characters, so 300
		// bytes become 400 characters.
		string packedMessage = Convert.ToBase64String( SimpleBSON.Dump( message.GetAsBSON() ));
		m[ NetStrings.message ] = packedMessage;
		AddOneMessageToList( m );
	}

	public static void HitDamageBlock( World.BlockType blocktype, DateTime clientTimestamp )
	{
		// The damaging block type goes out as an int together with the client's ticks.
		BSONObject m = new BSONObject();
		m[ "ID" ] = "TakeDamage";
		m[ "DamageBlock" ] = (int)blocktype;
		m[ NetStrings.Timestamp ] = clientTimestamp.Ticks;
		AddOneMessageToList( m );
	}

	public static void ForceKillPlayerByBlockHit( World.BlockType blocktype, DateTime clientTimestamp )
	{
		// Same layout as TakeDamage under a different ID.
		BSONObject m = new BSONObject();
		m[ "ID" ] = "ForceKillPlayerByBlockHit";
		m[ "DamageBlock" ] = (int)blocktype;
		m[ NetStrings.Timestamp ] = clientTimestamp.Ticks;
		AddOneMessageToList( m );
	}

	public static void CancelTrade( string traderPartnerId )
	{
		// All trade requests share the ID "Trade" and differ by NetStrings.TradeCommand. Because
		// AddIfDoesNotContain compares only the ID, they use the plain append, which keeps every
		// step.
		BSONObject message = new BSONObject();
		message[ "ID" ] = "Trade";
		message[ NetStrings.TradeCommand ] = NetStrings.CancelTrade;
		message[ NetStrings.TradePartner ] = traderPartnerId;
		AddOneMessageToList( message );
	}

	public static void AskTrade( string traderPartnerId )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "Trade";
		message[ NetStrings.TradeCommand ] = NetStrings.AskTrade;
		message[ NetStrings.TradePartner ] = traderPartnerId;
		AddOneMessageToList( message );
	}

	public static void AskWorldTrade( string traderPartnerId )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "Trade";
		message[ NetStrings.TradeCommand ] = NetStrings.AskWorldTrade;
		message[ NetStrings.TradePartner ] = traderPartnerId;
		AddOneMessageToList( message );
	}

	public static void SendTradeRequestReply( string traderPartnerId, bool availableForTrading )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "Trade";
		message[ NetStrings.TradeCommand ] = NetStrings.TradeRequestReply;
		message[ NetStrings.TradePartner ] = traderPartnerId;
		// The reply's boolean says whether this player is available for trading.
		message[ NetStrings.TradeRequestReplyValue] = availableForTrading;
		AddOneMessageToList( message );
	}

	public static void AcceptTradeRequest( string traderPartnerId )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "Trade";
		message[ NetStrings.TradeCommand ] = NetStrings.AcceptTradeRequest;
		message[ NetStrings.TradePartner ] = traderPartnerId;
		AddOneMessageToList( message );
	}

	/// <summary>
	/// The two arrays are read in parallel: position i of amounts goes with position i of iks. Both
	/// are copied into lists and sent as given.
	/// </summary>
	public static void UpdateMyTradeItems( PlayerData.InventoryKey[] iks, int[] amounts )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "Trade";
		message[ NetStrings.TradeCommand ] = NetStrings.UpdateTradeItems;
		message[ NetStrings.MyTradeItems ] = PlayerData.InventoryKey.GetInventoryKeysAsIntList( new List<PlayerData.InventoryKey>( iks ) );
		message[ NetStrings.Amount ] = new List<int>( amounts );
		AddOneMessageToList( message );
	}

	public static void LockTradeItems()
	{
		// Lock and commit carry no partner id, unlike the ask, accept and cancel requests.
		BSONObject message = new BSONObject();
		message[ "ID" ] = "Trade";
		message[ NetStrings.TradeCommand ] = NetStrings.LockTradeItems;
		AddOneMessageToList( message );
	}

	public static void CommitTrade()
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "Trade";
		message[ NetStrings.TradeCommand ] = NetStrings.CommitTrade;
		AddOneMessageToList( message );
	}

	public static void RequestDailyBonusRoll( bool regularRoll, bool adSponsoredRoll )
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "RollDailyBonus";
		// Both roll flags are sent as given; nothing here checks that only one is set.
		message[ NetStrings.RegularRoll ] = regularRoll;
		message[ NetStrings.AdSponsoredRoll ] = adSponsoredRoll;
		AddOneMessageToList( message );
	}

	public static void AdWatchedFromShop()
	{
		BSONObject message = new BSONObject();
		message[ "ID" ] = "AdWatchedFromShop";
		AddOneMessageToList( message );
	}

	public static void MenuWorldLoadInfo( string worldName)
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "MenuWorldLoadInfo";
		// The world name goes under WorldNameKey, not under the WorldKey used by the join and
		// get-world requests.
		myMessage[NetStrings.WorldNameKey] = worldName;
		AddOneMessageToList( myMessage );
	}

	public static void MenuRecentWorlds()
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "GetRecentWorlds";
		AddOneMessageToList( myMessage );
	}

	public static void MenuFavoriteWorlds()
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "GetFavoriteWorlds";
		AddOneMessageToList( myMessage );
	}

	public static void MenuActiveWorlds()
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "GetActiveWorlds";
		AddOneMessageToList( myMessage );
	}

	public static void SendInstructionStateCompleted( PlayerData.InstructionEventsCompleted iec )
	{
		BSONObject myMessage = new BSONObject();
		myMessage[ "ID" ] = "InstructionEventCompleted";
		// The instruction event is written by EnumTools.
		EnumTools.StoreInstructionEventToBSON( iec, myMessage );
		AddOneMessageToList( myMessage );
	}

	public static void SendEvaluateAchievementState( PlayerData.Achievement achievement )
	{
		BSONObject msgToServer = new BSONObject();
		msgToServer[ "ID" ] = "Achievement";
		// The achievement is sent as its enum integer.
		msgToServer[ NetStrings.AchievementEvaluateState ] = ( int )achievement;
		AddOneMessageToList( msgToServer );
	}

	public static void SendClaimAchievementReward( PlayerData.Achievement achievement, int level )
	{
		BSONObject msgToServer = new BSONObject();
		msgToServer[ "ID" ] = "Achievement";
		// The achievement and level travel as a two-element int list: achievement value 5 at level
		// 2 becomes [5, 2].
		msgToServer[ NetStrings.AchievementRewardClaimed ] = new List<int>( new int[] { ( int ) achievement, level } );
		AddOneMessageToList( msgToServer );
	}

	public static void SendClientTriggerAchievement( PlayerData.Achievement achievement, int level )
	{
		BSONObject msgToServer = new BSONObject();
		msgToServer[ "ID" ] = "Achievement";
		// Same pair layout as the reward claim, under the client-trigger key.
		msgToServer[ NetStrings.AchievementClientTrigger ] = new List<int>( new int[] { ( int ) achievement, level } );
		AddOneMessageToList( msgToServer );
	}

	public static void RenamePlayer( string newName )
	{
		BSONObject msgToServer = new BSONObject();
		msgToServer[ "ID" ] = "RenamePlayer";
		msgToServer[ NetStrings.Username ] = newName;
		AddOneMessageToList( msgToServer );
	}

	public static void SetStatusIcon( string playerID, PlayerNamesManager.StatusIconType statusIcon )
	{
		BSONObject msgToServer = new BSONObject();
		msgToServer[ "ID" ] = "PlayerStatusIconUpdate";
		// The status icon goes out as its enum integer.
		msgToServer[ NetStrings.StatusIcon ] = ( int ) statusIcon;
		AddOneMessageToList( msgToServer );
	}

	public static void BuyItemPack( string itemPackId )
	{
		BSONObject messageToServer = new BSONObject();
		messageToServer[ "ID" ] = "BuyItemPack";
		messageToServer[ NetStrings.ItemPackId ] = itemPackId;
		AddOneMessageToList( messageToServer );
	}

	public static void QueryPlayerInfo( string userId )
	{
		BSONObject messageToServer = new BSONObject();
		messageToServer[ "ID" ] = "QueryPlayerInfo";
		messageToServer[ "UserID" ] = userId;
		AddOneMessageToList( messageToServer );
	}

	public static void GetLockRightsPlayerDatas( List<string> userIds )
	{
		BSONObject messageToServer = new BSONObject();
		messageToServer[ "ID" ] = "GetLockRightsListPlayerDatas";
		// The id list is stored under a literal key whose name repeats the request ID.
		messageToServer[ "GetLockRightsListPlayerDatasUsers" ] = userIds;
		AddOneMessageToList( messageToServer );
	}

	public static void ChatReport( string userId, string targetId, string msg, string place, string reason, string additionalInfo )
	{
		BSONObject messageToServer = new BSONObject();
		messageToServer[ "ID" ] = "ChatReport";
		messageToServer[ "UserID" ] = userId;
		messageToServer[ "TargetUserID" ] = targetId;
		messageToServer[ NetStrings.message ] = msg;
		// The place of the report goes under WorldNameKey.
		messageToServer[ NetStrings.WorldNameKey ] = place;
		messageToServer[ "ReportReason" ] = reason;
		messageToServer[ "ReportAdditionalInfo" ] = additionalInfo;
		AddOneMessageToList( messageToServer );
	}

	public static void MarkReportAsResolvedByAdmin( string reportKey, string reportTime )
	{
		BSONObject messageToServer = new BSONObject();
		messageToServer[ "ID" ] = "MarkReportAsResolvedByAdmin";
		// ReportTime carries a string here, while QueryReportsByAdmin stores an int number of
		// minutes under the same key.
		messageToServer[ "ReportKey" ] = reportKey;
		messageToServer[ "ReportTime" ] = reportTime;
		AddOneMessageToList( messageToServer );
	}

	public static void QueryReportsByAdmin( int minutes, string reasons )
	{
		BSONObject messageToServer = new BSONObject();
		messageToServer[ "ID" ] = "QueryReportsByAdmin";
		messageToServer[ "ReportTime" ] = minutes;
		messageToServer[ NetStrings.ReportReason ] = reasons;
		AddOneMessageToList( messageToServer );
	}

	public static void QueryPlayerLocationByAdmin( string userId )
	{
		BSONObject messageToServer = new BSONObject();
		messageToServer[ "ID" ] = "QueryPlayerLocationByAdmin";
		messageToServer[ "UserID" ] = userId;
		AddOneMessageToList( messageToServer );
	}

	public static void SubmitMessageAtFrequency( int frequency, string message )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "FrequencyMessage";
		// The frequency is a plain int next to the message text.
		m[ "Frequency" ] = frequency;
		m[ NetStrings.message ] = message;
		AddOneMessageToList( m );
	}

	public static void SendWorldRating( int rating )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "WorldRating";
		m[ "Rating" ] = rating;
		AddOneMessageToList( m );
	}

	public static void GetScoreBoardData()
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "GetScoreBoardData";
		AddOneMessageToList( m );
	}

	public static void GetBattleScoreBoardData()
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "GetBattleScoreBoardData";
		AddOneMessageToList( m );
	}

	public static void SendWorldResetScoresMessage( BasicTypes.Vector2i mapPoint )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "ResetScores";
		// The map point locates the scoreboard whose scores are reset; the battle variant below
		// uses the same layout.
		mapPoint.StoreToBSON( m );
		AddOneMessageToList( m );
	}

	public static void SendWorldResetBattleScoresMessage( BasicTypes.Vector2i mapPoint )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "ResetBattleScores";
		mapPoint.StoreToBSON( m );
		AddOneMessageToList( m );
	}

	public static void SendRemoveSingleScoreBoardScore( BasicTypes.Vector2i mapPoint, string userId )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "RemoveSingleScoreBoardScore";
		mapPoint.StoreToBSON( m );
		m[ "UserID" ] = userId;
		AddOneMessageToList( m );
	}

	public static void SendUpdateDeathCounterMessage( BasicTypes.Vector2i mapPoint, int deathCount )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "UpdateDeathCounter";
		mapPoint.StoreToBSON( m );
		// The death count is sent as given, alongside the counter's map point.
		m[ "DeathCount" ] = deathCount;
		AddOneMessageToList( m );
	}

	public static void SendHitAIEnemyMessage( BasicTypes.Vector2i mapPoint, int aiEnemyId )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "HitAIEnemy";
		mapPoint.StoreToBSON( m );
		// The enemy id and the map point are sent together.
		m[ "AIEnemyID" ] = aiEnemyId;
		AddOneMessageToList( m );
	}

	public static void QueryAllActiveWorldRandomEvents()
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "QueryAllActiveWorldRandomEvents";
		AddOneMessageToList( m );
	}

	// Gift boxes keep their items like a storage, so they go the storage's way
	public static void SendMoveFromInventoryToGiftBoxMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerTool pt = PlayerTool.WrenchTool )
	{
		// Routed through the same builder as the storage moves.
		SendAdjustStorageAndInventoryMessage( mapPoint, wib, pt );
	}

	public static void SendMoveFromGiftBoxToInventoryMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerTool pt = PlayerTool.WrenchTool )
	{
		SendAdjustStorageAndInventoryMessage( mapPoint, wib, pt );
	}

	public static void SendSetGiftBoxTakeAmountMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerTool pt = PlayerTool.WrenchTool )
	{
		// Setting the take amount reuses the WorldItemUpdate document, with the amount carried
		// inside wib.
		SendWorldItemUpdateMessage( mapPoint, wib, pt );
	}

	#region Inventory item conversions
	/// <summary>
	/// Builds an ID plus a packed inventory key. The six wrappers below differ only in the ID they
	/// pass.
	/// </summary>
	static void SendInventoryKeyMessage( string id, PlayerData.InventoryKey inventoryKey )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = id;
		m[ NetStrings.InventoryKey ] = PlayerData.InventoryKey.InventoryKeyToInt( inventoryKey );
		AddOneMessageToList( m );
	}

	public static void CraftBlueprint( PlayerData.InventoryKey blueprintKey )
	{
		SendInventoryKeyMessage( "CraftBlueprint", blueprintKey );
	}

	public static void ConvertItems( PlayerData.InventoryKey inventoryKey )
	{
		SendInventoryKeyMessage( "ConvertItems", inventoryKey );
	}

	public static void ConvertShards( PlayerData.InventoryKey shardKey )
	{
		SendInventoryKeyMessage( "ConvertShards", shardKey );
	}

	public static void CompressWorldLock( PlayerData.InventoryKey resultKey )
	{
		SendInventoryKeyMessage( "CompressWorldLock", resultKey );
	}

	public static void DeCompressWorldLock( PlayerData.InventoryKey resultKey )
	{
		SendInventoryKeyMessage( "DeCompressWorldLock", resultKey );
	}

	public static void SendGetInventoryDataMessage( PlayerData.InventoryKey inventoryKey )
	{
		SendInventoryKeyMessage( "GetInventoryData", inventoryKey );
	}
	#endregion

	#region Familiars and their machines
	/// <summary>
	/// Returns the document without queueing it, so callers can add fields first, as
	/// StartFamiliarEvolve does.
	/// </summary>
	static BSONObject GetWorldItemMessage( string id, BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerData.InventoryKey inventoryKey )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = id;
		m[ NetStrings.WorldItemBase ] = wib.GetAsBSON();
		mapPoint.StoreToBSON( m );
		m[ NetStrings.InventoryKey ] = PlayerData.InventoryKey.InventoryKeyToInt( inventoryKey );
		return m;
	}

	public static void SendCraftFAMFoodMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerData.InventoryKey foodKey )
	{
		AddOneMessageToList( GetWorldItemMessage( "CraftFAMFood", mapPoint, wib, foodKey ) );
	}

	public static void SendCollectFAMFoodMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerData.InventoryKey foodKey )
	{
		AddOneMessageToList( GetWorldItemMessage( "CollectFAMFood", mapPoint, wib, foodKey ) );
	}

	public static void SendInstantBuyFAMFoodMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerData.InventoryKey foodKey )
	{
		AddOneMessageToList( GetWorldItemMessage( "InstantBuyFAMFood", mapPoint, wib, foodKey ) );
	}

	public static void SendSkipWaitingTimeMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerData.InventoryKey inventoryKey )
	{
		AddOneMessageToList( GetWorldItemMessage( "SkipWaitingTime", mapPoint, wib, inventoryKey ) );
	}

	public static void SendCollectFamiliarFromEvolveratorMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerData.InventoryKey familiarKey )
	{
		AddOneMessageToList( GetWorldItemMessage( "CollectFamiliarFromEvolverator", mapPoint, wib, familiarKey ) );
	}

	public static void SendStartFamiliarEvolveMessage( BasicTypes.Vector2i mapPoint, WorldItemBase wib, PlayerData.InventoryKey oldFamiliarKey, InventoryItemBase oldFamiliarData, PlayerData.InventoryKey newFamiliarKey )
	{
		// Extends the base document with the old familiar's serialized data and the packed key of
		// the familiar it becomes.
		BSONObject m = GetWorldItemMessage( "StartFamiliarEvolve", mapPoint, wib, oldFamiliarKey );
		m[ NetStrings.InventoryDataKey ] = oldFamiliarData.GetAsBSON();
		m[ "NewFamiliar" ] = PlayerData.InventoryKey.InventoryKeyToInt( newFamiliarKey );
		AddOneMessageToList( m );
	}

	public static void SendFamiliarFeed( PlayerData.InventoryKey foodKey, PlayerData.InventoryKey familiarKey, InventoryIFamiliar familiarData )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "FamiliarFeed";
		m[ NetStrings.InventoryKey ] = PlayerData.InventoryKey.InventoryKeyToInt( familiarKey );
		// familiarData is cast to InventoryItemBase in order to serialize it; an object that is
		// not one throws InvalidCastException before anything is queued.
		m[ NetStrings.InventoryDataKey ] = ( ( InventoryItemBase )familiarData ).GetAsBSON();
		m[ "Food" ] = PlayerData.InventoryKey.InventoryKeyToInt( foodKey );
		AddOneMessageToList( m );
	}

	public static void SendFamiliarRename( PlayerData.InventoryKey familiarKey, InventoryIFamiliar familiarData, string newName )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "FamiliarRename";
		m[ NetStrings.InventoryKey ] = PlayerData.InventoryKey.InventoryKeyToInt( familiarKey );
		// Rename uses the same key and data fields as feeding, plus the new name.
		m[ NetStrings.InventoryDataKey ] = ( ( InventoryItemBase )familiarData ).GetAsBSON();
		m[ "Name" ] = newName;
		AddOneMessageToList( m );
	}
	#endregion

	#region Mini games
	public static void SendStartArchaeologyGameMessage( PlayerData.InventoryKey fossilKey )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "StartMiniGame";
		// The mini-game type is sent as its enum integer; the action and stop requests below carry
		// it the same way.
		m[ "MiniGameType" ] = ( int )MiniGameType.Archaeology;
		m[ NetStrings.InventoryKey ] = PlayerData.InventoryKey.InventoryKeyToInt( fossilKey );
		AddOneMessageToList( m );
	}

	public static void SendArchaeologyGameActionMessage( int index )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "MiniGameAction";
		m[ "MiniGameType" ] = ( int )MiniGameType.Archaeology;
		// The action index is sent under NetStrings.MiniGameData.
		m[ NetStrings.MiniGameData ] = index;
		AddOneMessageToList( m );
	}

	public static void SendStopMiniGameMessage( MiniGameType miniGameType )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "StopMiniGame";
		m[ "MiniGameType" ] = ( int )miniGameType;
		AddOneMessageToList( m );
	}
	#endregion

	#region Quests
	public static void SendQuestStarted( string questId )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "QuestStarted";
		m[ "QuestID" ] = questId;
		AddOneMessageToList( m );
	}

	public static void CompleteQuestPhase( string questId, short phase )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "CompleteQuestPhase";
		m[ "QuestID" ] = questId;
		// The short phase is widened to int for BSON.
		m[ NetStrings.QuestPhaseKey ] = ( int )phase;
		AddOneMessageToList( m );
	}

	public static void GetDailyQuest( int questIndex )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "GetDailyQuest";
		// Daily quests are addressed by index, both when fetching and when discarding.
		m[ "DailyQuestIndex" ] = questIndex;
		AddOneMessageToList( m );
	}

	public static void DiscardDailyQuest( int questIndex )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "DiscardDailyQuest";
		m[ "DailyQuestIndex" ] = questIndex;
		AddOneMessageToList( m );
	}

	// A daily or tutorial quest's progress (its SaveToBson fields), which the server keeps with the quest.
	public static void SaveDailyQuestProgress( DailyQuest quest )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "SaveDailyQuestProgress";
		m[ "QuestID" ] = quest.GetID();
		// A fresh sub-document is filled by the quest's SaveToBson and nested under "DailyQuest",
		// next to the quest's id.
		BSONObject progress = new BSONObject();
		quest.SaveToBson( progress );
		m[ "DailyQuest" ] = progress;
		AddOneMessageToList( m );
	}
	#endregion

	#region Expressions
	public static void BuyExpression( AnimationNames expression )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "BuyExpression";
		m[ "Expression" ] = ( int )expression;
		AddOneMessageToList( m );
	}

	public static void SendExpressionList()
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "ExpressionList";
		// The expression list is read from StaticPlayer.playerData when this method runs.
		m[ "ExpressionList" ] = StaticPlayer.playerData.GetExpressionList();
		AddOneMessageToList( m );
	}

	public static void SaveNotifyList( List<int> notifyList )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "SaveExpressionNotifyList";
		// The notify list is stored as passed.
		m[ "ExpressionNotifyList" ] = notifyList;
		AddOneMessageToList( m );
	}
	#endregion

	#region Shop, ads and Steam
	public static void GiveItemPackExtraItems()
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "GiveItemPackExtraItems";
		AddOneMessageToList( m );
	}

	public static void UpdateFreeItemPackAdTimer()
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "UpdateFreeItemPackAdTimer";
		// Deduplicated by ID, so repeated timer updates before a flush queue one document.
		AddIfDoesNotContain( m );
	}

	public static void SendCanBuyLimitedTimeOffer( LimitedOfferType offerType )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "CanBuyLimitedTimeOffer";
		// The offer type is sent as its enum integer.
		m[ "LimitedOfferType" ] = ( int )offerType;
		AddOneMessageToList( m );
	}

	public static void SendSteamInAppRequest( ulong steamId, string language, int itemId )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "SteamInAppRequest";
		// In the default unchecked context, casting ulong to long keeps all 64 bits: an id above
		// long.MaxValue appears negative and converts back exactly.
		m[ "SteamID" ] = ( long )steamId;
		m[ "Language" ] = language;
		m[ "ItemId" ] = itemId;
		AddOneMessageToList( m );
	}

	public static void SendSteamPurchaseConfirmation( ulong steamId, ulong orderId )
	{
		BSONObject m = new BSONObject();
		m[ "ID" ] = "SteamPurchaseConfirmation";
		m[ "SteamID" ] = ( long )steamId;
		// The order id is cast the same way as the Steam id.
		m[ "OrderID" ] = ( long )orderId;
		AddOneMessageToList( m );
	}
	#endregion

	#endregion

	#region Not true message functions
//These functions does not send a message directly to the server, but rather modify the messages or states before sending.
	public static void AddMapPoint( BasicTypes.Vector2i mapPoint )
	{
		// Appends unconditionally, so repeated points are all kept.
		lock ( mapPointsLock )
		{
			recentMapPoints.Add(mapPoint);
		}
	}

	/// <summary>
	/// Skips a point only when it equals the last one, as decided by Vector2i's != operator. A then
	/// A keeps one A, while A, B, A keeps all three.
	/// </summary>
	public static void AddMapPointIfNotLastAlready( BasicTypes.Vector2i mapPoint )
	{
		lock ( mapPointsLock )
		{
			if(recentMapPoints.Count == 0)
			{
				recentMapPoints.Add(mapPoint);
			}
			else if(recentMapPoints[ recentMapPoints.Count - 1 ] != mapPoint)
			{
				recentMapPoints.Add(mapPoint);
			}
		}
	}

	/// <summary>
	/// Queues a document even though it sits in this region. SendGetPlayerDataMessage calls it, and
	/// the list is stored under a key equal to the ID.
	/// </summary>
	public static void SendListOfUsedPlayerNames( string list )
	{
		BSONObject messageToServer = new BSONObject();
		messageToServer[ "ID" ] = "ListOfUsedPlayerNamesMessage";
		messageToServer[ "ListOfUsedPlayerNamesMessage" ] = list;
		AddOneMessageToList( messageToServer );
	}

	/// <summary>
	/// Takes messagesLock before mapPointsLock. AddMapPoint takes only mapPointsLock, so no code
	/// here acquires the two in the opposite order. For the points to appear in a payload, this
	/// must run before TurnMessagesToBytesAndConsumeThem.
	/// </summary>
	public static void AddMapPointsListToFrontAndClearIt()
	{
		lock ( messagesLock )
		{
			lock ( mapPointsLock )
			{
				// An empty list produces no document, but the list is still replaced below.
				if ( recentMapPoints != null && recentMapPoints.Count > 0 ) //No need for empty list
				{
					BSONObject bsonObject = new BSONObject();
					bsonObject[ "ID" ] = "NewMapPointsMessage";
					bsonObject[ "NewMapPointsCountId" ] = recentMapPoints.Count;
					for ( int i = 0; i < recentMapPoints.Count; i++ )
					{
						// Each point becomes two numbered fields. Points (3,4) and (5,6) give a
						// count of 2 with SingleMapPointId0x=3, SingleMapPointId0y=4,
						// SingleMapPointId1x=5 and SingleMapPointId1y=6.
						bsonObject[ "SingleMapPointId" + i.ToString() + "x" ] = recentMapPoints[ i ].x;
						bsonObject[ "SingleMapPointId" + i.ToString() + "y" ] = recentMapPoints[ i ].y;
					}	

					//Inserted to messages at the zeroth index ( worldmessagesasbson + mapPointsBson + more other io )
					messagesToSend.Insert( 0, bsonObject );
				}
				// Replaced with a new instance under the lock, so points added after this call
				// start a fresh batch.
				recentMapPoints = new List<BasicTypes.Vector2i>();
			}

		}

	}

	/// <summary>
	/// Reports whether a position update is still queued. Unlike the removal scan, it checks
	/// ContainsKey before reading "ID", so a document without one is skipped.
	/// </summary>
	public static bool IsPlayerPosAdded()
	{
		lock ( messagesLock )
		{
			for ( int i = 0; i < messagesToSend.Count; i++ )
			{
				if( messagesToSend[ i ].ContainsKey( "ID" ) && 
				    messagesToSend[ i ][ "ID" ].stringValue == "MyPos" )
				{
					return true;
				}
			}
		}
		return false;
	}



	#endregion

}
