/*
 * Holds, as fixed strings, the names that tag each network message and the keys that label the
 * fields inside a message's data, so the sender and the receiver compare against one spelling. The
 * class runs no logic. Code that builds a message reads a NetStrings member, and the code that
 * receives it matches the incoming name or key against the same member. Members mix const and
 * static readonly fields, which behave differently when a value changes and when used in a switch.
 * A value often differs from its member's name, and only the value is sent.
 */
using UnityEngine;
using System;


/// <summary>
/// Being static, the class cannot be instantiated, and every member is reached as NetStrings.Name.
/// Renaming a member affects only this codebase. Editing a string changes what the other side
/// receives, so the edit must be made on client and server together or their names stop matching.
/// </summary>
public static class NetStrings
{
	/// <summary>
	/// A static readonly field is read from this class at run time, so callers see a new value
	/// without being recompiled. It cannot be used as a case label in a switch statement.
	/// </summary>
	public static readonly string AcceptTradeRequest =  "AcceptTradeRequest";
	/// <summary>
	/// A const is copied into each caller when compiled, so a changed value reaches another
	/// assembly only after that assembly is rebuilt. In return, it can serve as a switch case
	/// label.
	/// </summary>
	public const string Achievement = "Achievement";
	public static readonly string AchievementLevelComplete =  "AchievementLevelComplete";
	public static readonly string AchievementRewardClaimed =  "AchievementRewardClaimed";
	public static readonly string AchievementProgressUpdate =  "AchievementProgressUpdate";
	public static readonly string AchievementEvaluateState =  "AchievementEvaluateState";
	public static readonly string AchievementClientTrigger =  "AchievementClientTrigger";
	public static readonly string AchievementFailure = "AchievementFailure";
	public const string AddFriend = "AddFriend";
	public const string AddNetworkPlayer = "AddNetworkPlayer";
	public const string AdjustStorageAndInventory = "AdjustStorageAndInventory";
	// An AI enemy's packet (AIPacketCreator's bytes under AIEnemyData).
	public const string AI = "AI";
	public static readonly string AIEnemyData = "AIEnemyData";
	public static readonly string AIEnemyID = "AIEnemyID";
	/// <summary>
	/// String equality with == is ordinal and case-sensitive, so this lowercase value and a
	/// capitalised "AdminAddItem" would be two different names. The same holds for adminRemoveItem
	/// below.
	/// </summary>
	public static readonly string adminAddItem = "adminAddItem";
	public const string AdminGive = "AdminGive";
	public const string BanPlayer = "BanPlayer";
	public const string BanPlayerUniversalReason ="BanPlayerUniversalReason";
	public const string NewsVersion = "NewsVersion";
	public const string UserNewsVersion = "UserNewsVersion";
	public const string AdminRemove = "AdminRemove";
	public static readonly string adminRemoveItem = "adminRemoveItem";
	public const string BanPlayerFromGame= "BanPlayerFromGame";
	public const string WarpPlayer= "WarpPlayer";
	public const string PlayerPosX= "PlayerPosX";
	public const string PlayerPosY= "PlayerPosY";
	public const string AdWatchedFromShop = "AdWatchedFromShop";
	/// <summary>
	/// The member name has an Error suffix that the value lacks, so the peer sees only
	/// "AlreadyConnected".
	/// </summary>
	public const string AlreadyConnectedError = "AlreadyConnected";
	public static readonly string AdSponsoredRoll =  "AdSponsoredRoll";
	public static readonly string AESBytes =  "AESBytes";
	public static readonly string Amount =  "Amount";
	public static readonly string AskTrade =  "AskTrade";
	public static readonly string AskWorldTrade =  "AskWorldTrade";
	public const string BeltUpdate = "BeltUpdate";
	// A battle score board's kills and deaths, in the order of its ScoreBoardIDs.
	public static readonly string BattleDeaths = "Deaths";
	public static readonly string BattleKills = "Kills";
	public static readonly string BeltItem =  "BeltItem";
	public const string BuyInventorySlots = "BuyInventorySlots";
	public const string BuyItemPack = "BuyItemPack";
	public static readonly string CancelTrade =  "CancelTrade";
	public const string BuyProductID = "BuyProductID";
	public const string CancelFriendRequest = "CancelFriendRequest";
	public const string CancelPlayerReservedPositionAnimation= "CancelPlayerReservedPositionAnimation";
	public const string ChangeBackground = "ChangeBackground";
	/// <summary>
	/// The value drops the Change prefix and is "CameraZoomLevel". A lookup by string must use that
	/// spelling, not the member name.
	/// </summary>
	public const string ChangeCameraZoomLevel = "CameraZoomLevel";
	public const string ChangeDefaultFace= "ChangeDefaultFace";
	public const string ChangeWorldMusic = "ChangeWorldMusic";
	public const string CharacterCreated = "CharacterCreated";	
	public const string Chat = "Chat";
	public const string ChatReport = "ChatReport";
	public const string CheckEncryption = "CheckEncryption";
	public const string CheckPointUpdate = "CheckPointUpdate";
	public const string CognitoID = "CognitoID";
	public const string CollectedCollectable = "CollectedCollectable";
	public static readonly string CommitTrade=  "CommitTrade";
	public const string ConfirmFriendRequest = "ConfirmFriendRequest";
	public static readonly string CompletedTrade = "CompletedTrade";
	public static readonly string Count = "Count";
	public const string CountryUpdate = "CountryUpdate";
	public const string CsvCheck = "CsvCheck";
	/// <summary>
	/// The Key suffix is not part of the value. The field is labelled just "Csv", which differs
	/// from the "CsvCheck" and "CsvDownload" names beside it.
	/// </summary>
	public static readonly string CsvKey = "Csv";
	public const string CsvDownload = "CsvDownload";
	public const string DamageBlock= "DamageBlock";		
	/// <summary>
	/// Inside NetStrings the simple name DateTime binds to this field, not to System.DateTime from
	/// the using directive. Any code added to this class that needs the date type must write
	/// System.DateTime in full.
	/// </summary>
	public const string DateTime = "DateTime";
	public static readonly string droppedItem =  "droppedItem";
	public const string DoDisconnect = "DoDisconnect";
	public const string DoReconnect = "DoReconnect";
	public const string DropItem = "DropItem";
	public static readonly string EntranceId = "EntranceId";
	public static readonly string ErrorReason =  "ErrorReason";
	public const string Experience = "Experience";
	public const string OtherPlayerExperienceLevelUpdate = "OtherPlayerExperienceLevelUpdate";
	public const string ForcePos= "ForcePos";
	public static readonly string ForceEncryption = "ForceEncryption";
	public static readonly string FriendConfirmResult = "FriendConfirmResult";
	public const string FriendConfirmed = "FriendConfirmed";
	public const string FriendRequested = "FriendRequested";
	public static readonly string friendIDs =  "friendIDs";
	public static readonly string FriendLocations =  "FriendLocations";
	public static readonly string FriendRequestNames =  "FriendRequestNames";
	public static readonly string FriendRequests =  "FriendRequests";
	/// <summary>
	/// Unlike friendIDs above, whose value is lowercase like its member, this member is lowercase
	/// but its value is capitalised as "FriendPlayerDatas". friendRequestPlayerDatas follows the
	/// same pattern.
	/// </summary>
	public static readonly string friendPlayerDatas =  "FriendPlayerDatas";
	public static readonly string friendRequestPlayerDatas =  "FriendRequestPlayerDatas";
	public static readonly string FriendRequestResult = "FriendRequestResult";
	public static readonly string friends = "friends";
	public const string GenderUpdate = "GenderUpdate";
	public const string GetActiveWorlds = "GetActiveWorlds";
	public const string GetBattleScoreBoardData = "GetBattleScoreBoardData";
	/// <summary>
	/// The member name is singular but the value is the plural "GetFavoriteWorlds".
	/// RemoveFavoriteWorlds further down does the reverse and holds the singular
	/// "RemoveFavoriteWorld".
	/// </summary>
	public const string GetFavoriteWorld = "GetFavoriteWorlds";
	/// <summary>
	/// The value is spelled "GetFrendlist", which matches neither the member name nor the Friend
	/// spelling used elsewhere. Both ends must use this exact string.
	/// </summary>
	public const string GetFriendList = "GetFrendlist";
	public const string GetPlayerData = "GetPlayerData";
	public const string GetRecentWorlds = "GetRecentWorlds";
	public const string GetScoreBoardData = "GetScoreBoardData";
	public const string GetWorld = "GetWorld";
	public const string GetWorldCompressed = "GetWorldCompressed";
	public const string GiveGems = "GiveGems";
	/// <summary>
	/// The value is the shortened "GlobMsgResult", so searching for the full member name will not
	/// find it in received data.
	/// </summary>
	public static readonly string GlobalMessageSendResult = "GlobMsgResult";
	public const string GlobalMessage = "GlobalMessage";
	public const string GotHitOtherPlayer = "GotHitOtherPlayer";
	public const string HitAIEnemy = "HitAIEnemy";
	public const string HitAir = "HitAir";
	public const string HitBlock = "HitBlock";
	public const string HitBlockBackground = "HitBlockBackground";
	public const string HitBlockWater= "HitBlockWater";
	public const string HitOtherPlayer = "HitOtherPlayer";
	public const string HitOtherPlayerConfirmed="HitOtherPlayerConfirmed";
	/// <summary>
	/// This value, "category", is lowercase, as are "internalIAPID" and "receipt" further on.
	/// Because comparison is case-sensitive, they must be written exactly so.
	/// </summary>
	public static readonly string IAPCategory =  "category";
	/// <summary>
	/// These two values match by wording with the login names below. "FastLoginFail" goes with
	/// "LoginFast", the user ID and secret key form, and "SlowLoginFail" goes with "LoginSlow", the
	/// username and password form.
	/// </summary>
	public const string IncorrectUserIdAndSecretKey = "FastLoginFail";
	public const string IncorrectUsernameAndPassword = "SlowLoginFail";
	public static readonly string InternalIAPID = "internalIAPID";
	public const string InstructionEventCompleted= "InstructionEventCompleted";
	public static readonly string InvalidAmount =  "InvalidAmount";
	public static readonly string InventoryKey =  "InventoryKey";
	public static readonly string InventoryDataKey =  "InventoryData";
	public static readonly string InventoryFULL =  "InventoryFULL";
	public static readonly string InventoryStackFULL =  "InventoryStackFull";
	public static readonly string IsVIP =  "IsVIP";
	public const string IsFavoriteWorld ="IsFavoriteWorld";
	public const string KickPlayer = "KickPlayer";
	public const string WarnPlayer = "WarnPlayer";
	public const string LockWorld = "LockWorld";
	public const string UnlockWorld = "UnlockWorld";
	public const string SetEditWorldByAdmin = "SetEditWorldByAdmin ";
	public const string SetGoThroughDoorsByAdmin = "SetGoThroughDoorsByAdmin";
	public const string SetAdminWantsToBeSummoned = "SetAdminWantsToBeSummoned";
	public const string SetAdminWantsToGoGhostMode = "SetAdminWantsToGoGhostMode";
	public const string TryingToMessWithAnAdmin = "TryingToMessWithAnAdmin";
	public static readonly string ItemPackId =  "ItemPackId";
	public static readonly string ItemPackRolls =  "ItemPackRolls";
	public static readonly string ItemPackRolls2 =  "ItemPackRolls2";
	public static readonly string JoinResponse =  "JoinResponse";
	public const string IsPunchingAllowed ="IsPunchingAllowed";
	public const string LeaveWorld = "LeaveWorld";
	/// <summary>
	/// The values are the short "LoginFast" and "LoginSlow", not the long member names. Only these
	/// short strings travel.
	/// </summary>
	public const string LogInWithUserIdAndSecretKey = "LoginFast";
	public const string LogInWithUsernameAndPassword = "LoginSlow";
	/// <summary>
	/// LocationCurrentWorld holds the plain word "currentWorld", while the menu, none, shop and
	/// watchad values all start with '#'. LocationStatus, between them, has no '#' and follows the
	/// key naming pattern instead.
	/// </summary>
	public static readonly string LocationCurrentWorld = "currentWorld";
	public static readonly string LocationMenu =  "#menu";
	public static readonly string LocationNone =  "#none";
	public static readonly string LocationShop =  "#shop";
	public static readonly string LocationStatus = "LocationStatus";
	public static readonly string LocationWatchAd =  "#watchad";
	public const string Logout = "Logout";
	public static readonly string LockTradeItems =  "LockTradeItems";
	public const string MaintenanceBreak = "MaintenanceBreak";
	public const string MaintenanceBreakOnConnect="MaintenanceBreakOnConnect";
	public const string MenuWorldLoadInfo = "MenuWorldLoadInfo";
	public static readonly string message = "message";
	public static readonly string messageCount =  "messageCount";
	/// <summary>
	/// The value is just "ID", which shares nothing with the member name. Tracing where this key is
	/// read means searching for the member, not for the text messageId.
	/// </summary>
	public const string messageId = "ID";
	public const string musicIndex = "musicIndex";
	public const string MyPos = "MyPos";
	public static readonly string MyTradeItems =  "MyTradeItems";
	public const string MaxAmountCollectablesInWorld = "MaxAmountCollectablesInWorld";
	public const string MaxAmountCollectablesInMapPoint = "MaxAmountCollectablesInMapPoint";
	public const string MiniGameAction = "MiniGameAction";
	public static readonly string MiniGameData =  "MiniGameData";
	public const string StartMiniGame = "StartMiniGame";
	public const string StopMiniGame = "StopMiniGame";
	public const string NewCollectable = "NewCollectable";
	public static readonly string NotEnoughMoney =  "NotEnoughMoney";
	public static readonly string NoUpgradesAvailable =  "NoUpgradesAvailable";
	public static readonly string NotAvailable =  "NotAvailable";
	public static readonly string OsNameKey =  "OperatingSystem";
	public const string OtherOwnerIP = "OtherOwnerIP";
	public static readonly string OwnerIPKey =  "OwnerIP";
	public static readonly string Password =  "Password";
	public static readonly string PaymentError =  "PaymentError";
	public static readonly string PaymentSuccessfull =  "PaymentSuccessfull";
	public const string Ping = "Ping";
	public static readonly string Platform =  "Platform";
	public static readonly string PlayerDataKey =  "playerData";
	public const string PlayerActivateInPortal = "PlayerActivateInPortal";
	public const string PlayerActivateOutPortal = "PlayerActivateOutPortal";
	/// <summary>
	/// The member names end in Error, but the values end in Fail: "PlayerCreationFail" and
	/// "PlayerDataLoadFail".
	/// </summary>
	public const string PlayerCreationError = "PlayerCreationFail";
	public const string PlayerDataLoadError = "PlayerDataLoadFail";
	public const string PlayerDeathByCollider = "PlayerDeathByCollider";
	public const string PlayerInfoUpdate = "PlayerInfoUpdate";
	/// <summary>
	/// The values drop both the PlayerInfo prefix and the Key suffix, leaving "CountryCode" and
	/// "Gender". They sit apart from the "CountryUpdate" and "GenderUpdate" message names.
	/// </summary>
	public static readonly string PlayerInfoCountryCodeKey =  "CountryCode";
	public static readonly string PlayerInfoGenderKey =  "Gender";
	public const string PlayerLeft = "PlayerLeft";
	public const string PlayerStatusIconUpdate ="PlayerStatusIconUpdate";
	public const string PlayPlayerAudio= "PlayPlayerAudio";
	public static readonly string Product =  "Product";
	public static readonly string PublicRSAKey =  "PublicRSAKey";
	public const string QueryAllActiveWorldRandomEvents = "QueryAllActiveWorldRandomEvents";
	// The answer's list of the WorldRandomEventType numbers running now.
	public static readonly string ActiveWorldRandomEvents = "ActiveWorldRandomEvents";
	public const string QueryPlayerInfo = "QueryPlayerInfo";
	public static readonly string QuestPhaseKey =  "QuestPhase";
	public static readonly string QuestPrizeAmount =  "QuestPrizeAmount";
	public static readonly string QuestPrizeItem =  "QuestPrizeItem";
	/// <summary>
	/// These are five distinct keys: the unnumbered "QueryResult" plus four numbered ones. Each is
	/// a separate field name, not an index into one field.
	/// </summary>
	public static readonly string QueryResult =  "QueryResult";
	public static readonly string QueryResult1 =  "QueryResult1";
	public static readonly string QueryResult2 =  "QueryResult2";
	public static readonly string QueryResult3 =  "QueryResult3";
	public static readonly string QueryResult4 =  "QueryResult4";
	public const string ReadyToPlay = "ReadyToPlay";
	public static readonly string receipt =  "receipt";
	public const string ReleaseWorldItem = "ReleaseWorldItem";
	public static readonly string RegularRoll =  "RegularRoll";
	public const string ReportReason =  "ReportReason";
	public const string ReportAdditionalInfo =  "ReportAdditionalInfo";
	public static readonly string removeItem =  "removeItem";
	public const string RemoveCollectable = "RemoveCollectable";
	/// <summary>
	/// The member is plural but the value is the singular "RemoveFavoriteWorld", the reverse of
	/// GetFavoriteWorld above.
	/// </summary>
	public const string RemoveFavoriteWorlds ="RemoveFavoriteWorld";
	public const string RemoveFriend = "RemoveFriend";
	public const string RemoveGems = "RemoveGems";
	public const string RemoveItemsFromInventory = "RemoveItemsFromInventory";
	public static readonly string RequestedCSVFiles =  "RequestedCSVFiles";
	public const string RenamePlayer = "RenamePlayer";
	public const string RequestOtherPlayers ="RequestOtherPlayers";
	public const string RespawnPlayer = "RespawnPlayer";
	/// <summary>
	/// The value is the single word "Resurrect", without the Player part of the member name.
	/// </summary>
	public const string ResurrectPlayer= "Resurrect";
	public const string RollbackCollectedCollectable= "RollbackCollectedCollectable";
	public const string RollbackSetBlock= "RollbackSetBlock";
	public const string RollbackSetSeed= "RollbackSetSeed";
	public const string RollDailyBonus = "RollDailyBonus";
	public static readonly string RolledBonus = "RolledBonus";
	// The players on a score board (user ids) and their names.
	public static readonly string ScoreBoardIDs = "ScoreBoardIDs";
	public static readonly string ScoreBoardNames = "ScoreBoardNames";
	public const string SecretKeyError = "SecretKeyError";
	public const string SetBlock = "SetBlock";
	public const string SetBlockBackground = "SetBlockBackground";
	public const string SetBlockWater = "SetBlockWater";
	public const string SetFavoriteWorld = "SetFavoriteWorld";
	public const string SetSeed = "SetSeed";
	public const string SetShowLocation = "SetShowLocation";
	public const string SetShowOnlineStatus = "SetShowOnlineStatus";
	public static readonly string ShowLocationState =  "ShowLocationState";
	public const string SharePublicKey = "SharePublicKey";
	public const string ShowFaceAnimation= "ShowFaceAnimation";
	public static readonly string ShowOnlineStatusState =  "ShowOnlineStatusState";
	public const string SkinColorUpdate = "SkinColorUpdate";
	public static readonly string SkinColorIndex =  "SkinColorIndex";
	public const string SpawnPoint = "SpawnPoint";
	public static readonly string StartTrade =  "StartTrade";
	public static readonly string StatusIcon =  "StatusIcon";
	public static readonly string Success =  "Success";
	public const string SyncTime= "SyncTime";
	public const string TakeDamage = "TakeDamage";
	public const string ForceKillPlayerByBlockHit= "ForceKillPlayerByBlockHit";
	public const string TargetUserID= "TargetUserID";
	/// <summary>
	/// The value is "Time". It is distinct from the "DateTime" key and from the "SyncTime" name, so
	/// the three never match one another.
	/// </summary>
	public static readonly string Timestamp = "Time" ;
	public const string Trade = "Trade";
	public static readonly string TradeCommand =  "TradeCommand";
	public static readonly string TradeHasFinalizedItems =  "TradeHasFinalizedItems";
	public static readonly string TradeInvalidItemsForPartner =  "TradeInvalidItemsForPartner";
	public static readonly string TradeInvalidItemsForStarter =  "TradeInvalidItemsForStarter";
	public static readonly string TradeInvalidReason =  "TradeInvalidReason";
	public static readonly string TradeInventoriesWouldBeInvalid =  "TradeInventoriesWouldBeInvalid";
	public static readonly string TradeItemsAccepted =  "TradeItemsAccepted";
	public static readonly string TradePartner =  "TradePartner";
	public const string TradeVisualCompleted = "TradeVisualCompleted";
	public const string TryToJoinToWorld= "TryToJoinToWorld";
	public static readonly string TradeRequestReply =  "TradeRequestReply";
	public static readonly string TradeRequestReplyValue =  "TradeRequestReplyValue";
	/// <summary>
	/// The value stops at "TryToSecureWorldItem". The ForEditing part of the member name is not
	/// sent.
	/// </summary>
	public const string TryToSecureWorldItemForEditing= "TryToSecureWorldItem";
	public static readonly string TradeStatusUpdate =  "TradeStatusUpdate";

	public const string TutorialState = "TutorialState";
	/// <summary>
	/// The value is the shorter "UpdateTrade", while the neighbouring trade members mostly send
	/// their full names.
	/// </summary>
	public static readonly string UpdateTradeItems =  "UpdateTrade";
	public const string UpdateLocationStatus = "UpdateLocationStatus";
	public const string UserDead= "UserDead";
	public const string UserID= "UserID";
	public static readonly string Username =  "Username";
	/// <summary>
	/// "RealUsername" and "Username" are separate keys, so the two fields never overwrite each
	/// other by name.
	/// </summary>
	public static readonly string RealUsernameKey =  "RealUsername";
	public static readonly string VersionNumberKey =  "VersionNumber";
	public const string UseSeed= "UseSeed";
	public const string VIPEndTime =  "VIPEndTime";
	public const string VersionCheck = "VersionCheck";
	public const string WeaponChange = "WeaponChange";
	public static readonly string WorldItemBase =  "WorldItemBase";
	/// <summary>
	/// The Key suffix is dropped, leaving "World", which differs from the "WorldName" key two lines
	/// down.
	/// </summary>
	public static readonly string WorldKey =  "World";
	public static readonly string WorldLayoutType =  "WorldLayoutType";
	public static readonly string WorldNameKey =  "WorldName";
	public const string WearableChange = "WearableChange";
	public const string WorldItemUpdate= "WorldItemUpdate";
	public const string DailyBonusGiveAway= "DailyBonusGiveAway";
	public const string BlockCheckNewBlockType = "BlockCheckNewBlockType";
	public const string BlockCheckLayer = "BlockCheckLayer";
	public const string BlockCheckHitsLeft = "BlockCheckHitsLeft";
	public const string BlockCheckHitBufferLeft = "BlockCheckHitBufferLeft";
	/// <summary>
	/// The Key suffix is dropped, so the value is "DestroyBlock". The two keys after it extend that
	/// same base.
	/// </summary>
	public const string DestroyBlockKey = "DestroyBlock";
	public const string DestroyBlockBlockType = "DestroyBlockBlockType";
	/// <summary>
	/// The member has a capital L in BLock, but the value is "DestroyBlockIsLocal". References must
	/// use the member name exactly as written, while the peer sees the value.
	/// </summary>
	public const string DestroyBLockIsLocal = "DestroyBlockIsLocal";
	/// <summary>
	/// The member starts lowercase, but the value is capitalised as "NewMapPointsMessage".
	/// newMapPointsCountId does the same.
	/// </summary>
	public const string newMapPointsMessage = "NewMapPointsMessage";
	public const string newMapPointsCountId = "NewMapPointsCountId";
	public const string SingleMapPointId = "SingleMapPointId";
	public const string SaveItemHasSeen = "SaveItemHasSeen";
	public const string RollbackSetBlockNoRightToModify = "RollbackSetBlockNoRightToModify";
	/// <summary>
	/// Each AdminSet…Mode name is followed by a key of the same name plus Value. The three pairs
	/// run through the next five lines.
	/// </summary>
	public const string AdminSetEditMode = "AdminSetEditMode";
	public const string AdminSetEditModeValue = "AdminSetEditModeValue";
	public const string AdminSetGoThroughDoorsMode = "AdminSetGoThroughDoorsMode";
	public const string AdminSetGoThroughDoorsModeValue = "AdminSetGoThroughDoorsModeValue";
	public const string AdminSetGhostMode = "AdminSetGhostMode";
	public const string AdminSetGhostModeValue = "AdminSetGhostModeValue";
	public const string AdminKillPlayer = "AdminKillPlayer";
	public const string VIPEndTimeChanged = "VIPEndTimeChanged";
	/// <summary>
	/// Both this member and ListOfUsedPlayerNames hold "ListOfUsedPlayerNamesMessage". Because both
	/// are const, putting both as case labels in one switch would not compile, since the labels
	/// would repeat.
	/// </summary>
	public const string ListOfUsedPlayerNamesMessage = "ListOfUsedPlayerNamesMessage";
	public const string ListOfUsedPlayerNames = "ListOfUsedPlayerNamesMessage";
	public const string GetLockRightsListPlayerDatas = "GetLockRightsListPlayerDatas";
	public const string GetLockRightsListPlayerDatasUsers = "GetLockRightsListPlayerDatasUsers";
	public const string NewsNotified = "NewsNotified";
	/// <summary>
	/// The message name and its Type and Value keys share one base string. The two keys are told
	/// apart only by their suffixes.
	/// </summary>
	public const string StatisticsUpdateMessage = "StatisticsUpdateMessage";
	public const string StatisticsUpdateMessageType = "StatisticsUpdateMessageType";
	public const string StatisticsUpdateMessageValue = "StatisticsUpdateMessageValue";
	public static readonly string EmailKey =  "Email";
	public static readonly string ProductIDKey =  "ProductIDKey";
	/// <summary>
	/// The value is "XPLevel". Neither ID nor Key from the member name is part of it.
	/// </summary>
	public static readonly string XPLevelIDKey =  "XPLevel";
	public static readonly string BanState =  "BanState";
	public static readonly string AccountAge =  "AccountAge";
	public static readonly string VIPEndTimeAge =  "VIPEndTimeAge";
	public static readonly string GemAmount =  "GemAmount";
	public static readonly string ReasonForWarning = "ReasonForWarning";
	public static readonly string AdminNameForWarning = "AdminNameForWarning";
	/// <summary>
	/// These four keys each add Value to the string of a Set…ByAdmin or SetAdminWants… member
	/// above. SetEditWorldByAdminValue has no space before Value.
	/// </summary>
	public static readonly string SetEditWorldByAdminValue = "SetEditWorldByAdminValue";
	public static readonly string SetGoThroughDoorsByAdminValue = "SetGoThroughDoorsByAdminValue";
	public static readonly string SetAdminWantsToBeSummonedValue = "SetAdminWantsToBeSummonedValue";
	public static readonly string SetAdminWantsToGoGhostModeValue = "SetAdminWantsToGoGhostModeValue";
	public static readonly string BanFromGameReasonValue = "BanFromGameReasonValue";
	public static readonly string BanFromGameDurationValue = "BanFromGameDurationValue";
	/// <summary>
	/// The values drop the Key suffix, leaving "PlayerAdminStatus" and "PlayerAdminEditMode".
	/// </summary>
	public static readonly string PlayerAdminStatusKey = "PlayerAdminStatus";
	public static readonly string PlayerAdminEditModeKey = "PlayerAdminEditMode";

}
