// Stand-in for the game server's message handling: each client message by its ID, answered with a
// message of the same ID (or passed on to the others in the world with the sender's UserID).
using System;
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        private const int JoinOk = 0;
        private const int JoinNotValidWorldName = 4;
        private const int NameValidityReservedName = 7;
        private const int GlobalMessageNoGems = 6;
        private const int GlobalMessageSuccess = 7;
        private const int GlobalMessageCost = 1000;
        // FriendRequestResult and FriendConfirmResult numbers.
        private const int FriendRequestUnknownFailure = 0;
        private const int FriendRequestAlreadyFriends = 1;
        private const int FriendRequestAlreadyRequested = 2;
        private const int FriendRequestSuccess = 6;
        private const int FriendConfirmRequestNotFound = 1;
        private const int FriendConfirmSuccess = 4;

        private void HandleMessage(BSONObject m)
        {
            string id = m["ID"].stringValue;
            switch (id)
            {
                // Handshake
                case "VersionCheck":
                    Send(new BSONObject { ["ID"] = id, ["VersionNumber"] = server.gameVersion });
                    break;
                case "SyncTime":
                    Send(new BSONObject { ["ID"] = id, ["Time"] = DateTime.UtcNow.Ticks });
                    break;
                case "Ping":
                    Send(new BSONObject { ["ID"] = id });
                    break;
                case "SharePublicKey":
                    ShareKey(m["PublicRSAKey"].binaryValue);
                    break;
                case "CsvCheck":
                    Send(new BSONObject { ["ID"] = id, ["Csv"] = server.csvFiles.GetCheckList() });
                    break;
                case "CsvDownload":
                    Send(new BSONObject { ["ID"] = id, ["Csv"] = server.csvFiles.GetFiles(m["RequestedCSVFiles"].binaryValue) });
                    break;
                case "GetPlayerData":
                    HandleGetPlayerData(m["CognitoID"].stringValue);
                    break;
                case "ListOfUsedPlayerNamesMessage":
                    break;

                // Player state
                case "CharacterCreated":
                    player.gender = m["Gender"].int32Value;
                    player.countryCode = m["CountryCode"].int32Value;
                    player.skinColorIndex = m["SkinColorIndex"].int32Value;
                    break;
                case "TutorialState":
                    player.tutorialState = m["TutState"].int32Value;
                    break;
                case "PlayerInfoUpdate":
                    player.gender = m["Gender"].int32Value;
                    player.countryCode = m["CountryCode"].int32Value;
                    player.skinColorIndex = m["SkinColorIndex"].int32Value;
                    PassOn(m);
                    break;
                case "CameraZoomLevel":
                    player.cameraZoomLevel = m["CameraZoomLevel"].int32Value;
                    break;
                case "BeltUpdate":
                    player.beltItem = m["BeltItem"].int32Value;
                    break;
                case "UpdateLocationStatus":
                    player.location = m["LocationStatus"].stringValue;
                    break;
                case "RenamePlayer":
                    HandleRenamePlayer(m["Username"].stringValue);
                    break;
                case "RemoveItemsFromInventory":
                    RemoveDroppedItem((BSONObject)m["droppedItem"]);
                    // The trashed items are gone: the client takes them out of its inventory.
                    Send(new BSONObject { ["ID"] = id, ["droppedItem"] = m["droppedItem"] });
                    break;

                // Main menu
                case "MenuWorldLoadInfo":
                    HandleWorldLoadInfo(m["WorldName"].stringValue);
                    break;
                case "GetActiveWorlds":
                    HandleActiveWorlds();
                    break;
                case "GetRecentWorlds":
                    Send(new BSONObject { ["ID"] = id, ["World"] = new List<string>(player.recentWorlds), ["WorldName"] = new List<string>(player.recentWorlds), ["Count"] = GetPlayerCounts(player.recentWorlds) });
                    break;
                case "BuyItemPack":
                    HandleBuyItemPack(m["ItemPackId"].stringValue);
                    break;
                case "BuyInventorySlots":
                    HandleBuyInventorySlots();
                    break;
                case "GetFavoriteWorlds":
                    Send(new BSONObject { ["ID"] = id, ["World"] = new List<string>(player.favoriteWorlds), ["Count"] = GetPlayerCounts(player.favoriteWorlds) });
                    break;
                case "SetFavoriteWorld":
                    if (player.world != null && !player.favoriteWorlds.Contains(player.world.name))
                    {
                        player.favoriteWorlds.Add(player.world.name);
                    }
                    break;
                case "RemoveFavoriteWorld":
                    if (player.world != null)
                    {
                        player.favoriteWorlds.Remove(player.world.name);
                    }
                    break;
                case "GlobalMessage":
                    // The chat line (base64 of the ChatMessage's BSON) goes to every other player online,
                    // for the gems it costs.
                    if (player.gems < GlobalMessageCost)
                    {
                        Send(new BSONObject { ["ID"] = id, ["GlobMsgResult"] = GlobalMessageNoGems });
                        break;
                    }
                    player.gems -= GlobalMessageCost;
                    Send(new BSONObject { ["ID"] = "RemoveGems", ["Amount"] = GlobalMessageCost });
                    Send(new BSONObject { ["ID"] = id, ["GlobMsgResult"] = GlobalMessageSuccess });
                    foreach (ClientSession other in server.sessions)
                    {
                        if (other != this && other.player != null)
                        {
                            other.Send(new BSONObject { ["ID"] = id, ["message"] = m["message"].stringValue, ["UserID"] = player.userId });
                        }
                    }
                    break;

                // Friends
                case "GetFrendlist":
                    SendFriendList();
                    break;
                case "AddFriend":
                    HandleAddFriend(m["UserID"].stringValue);
                    break;
                case "ConfirmFriendRequest":
                    HandleConfirmFriend(m["UserID"].stringValue);
                    break;
                case "CancelFriendRequest":
                    player.friendRequestIds.Remove(m["UserID"].stringValue);
                    SendFriendList();
                    break;
                case "RemoveFriend":
                    HandleRemoveFriend(m["UserID"].stringValue);
                    break;

                // Achievements and the daily bonus (ClientSession.Social.cs)
                case "Achievement":
                    HandleAchievement(m);
                    break;
                case "RollDailyBonus":
                    HandleRollDailyBonus(m["RegularRoll"].boolValue);
                    break;
                case "QueryAllActiveWorldRandomEvents":
                    Send(new BSONObject { ["ID"] = id, ["ActiveWorldRandomEvents"] = new List<int>(server.activeWorldRandomEvents) });
                    break;

                // Worlds
                case "TryToJoinToWorld":
                    HandleTryToJoin(m["World"].stringValue);
                    break;
                case "GetWorld":
                    HandleGetWorld(m["World"].stringValue);
                    break;
                case "RequestOtherPlayers":
                    HandleRequestOtherPlayers();
                    break;
                case "ReadyToPlay":
                    server.SendToWorld(player.world, player.GetAsNetworkPlayer(true), player);
                    server.EnemiesForNewPlayer(player.world, this);
                    ArrivedInWorld();
                    break;
                case "LeaveWorld":
                    server.LeaveWorld(this);
                    break;
                case "MyPos":
                    player.posX = m["x"].doubleValue;
                    player.posY = m["y"].doubleValue;
                    if (m.ContainsKey("anim")) player.animation = m["anim"].int32Value;
                    if (m.ContainsKey("direction")) player.direction = m["direction"].int32Value;
                    PassOn(m);
                    RaceStep();
                    break;
                case "WearableChange":
                case "WeaponChange":
                    player.hotSpots[m["hIndex"].int32Value] = m["hBlock"].int32Value;
                    PassOn(m);
                    break;
                case "ChangeDefaultFace":
                    player.defaultFaceAnimationIndex = m["AnimationNames"].int32Value;
                    PassOn(m);
                    break;
                case "PlayerStatusIconUpdate":
                    player.statusIcon = m["StatusIcon"].int32Value;
                    PassOn(m);
                    break;
                case "ShowFaceAnimation":
                    player.faceAnimation = m["AnimationNames"].int32Value;
                    PassOn(m);
                    break;
                case "PlayPlayerAudio":
                case "PlayerActivateOutPortal":
                case "PlayerActivateInPortal":
                    PassOn(m);
                    break;
                case "Resurrect":
                    PassOn(m);
                    respawnCell = m["x"].int32Value * ServerWorld.Height + m["y"].int32Value;
                    break;
                case "HitOtherPlayer":
                    HandleHitOtherPlayer(m);
                    break;
                case "GotHitOtherPlayer":
                    HandleGotHitOtherPlayer(m);
                    break;
                case "PlayerDeathByCollider":
                    PassOn(m);
                    PlayerDied();
                    AllowRespawn();
                    break;
                case "ForceKillPlayerByBlockHit":
                    PlayerDied();
                    AllowRespawn();
                    break;
                case "RespawnPlayer":
                    AllowRespawn();
                    break;
                case "CheckPointUpdate":
                    SetCheckPoint(m["x"].int32Value, m["y"].int32Value);
                    break;
                case "ChangeBackground":
                    if (player.world != null)
                    {
                        player.world.backgroundType = m["BackgroundType"].int32Value;
                        SendToWorldWithSender(m);
                    }
                    break;

                // Blocks, collectables, world items
                case "SetBlock":
                case "SetBlockBackground":
                case "SetBlockWater":
                case "SetSeed":
                    HandleSetBlock(id, m);
                    break;
                case "HitBlock":
                case "HitBlockBackground":
                case "HitBlockWater":
                    HandleHitBlock(id, m);
                    break;
                case "HitAir":
                    // A punch in the air while a world random event runs: everyone there sees what it hits.
                    if (player.world != null && server.worldEvents.ContainsKey(player.world))
                    {
                        SendToWorldWithSender(m);
                    }
                    break;
                case "CollectedCollectable":
                    HandleCollect(m["CollectableIDKey"].int32Value);
                    break;
                case "DropItem":
                    HandleDrop(m);
                    break;
                case "TryToSecureWorldItem":
                    Send(new BSONObject { ["ID"] = id, ["Success"] = true });
                    break;
                case "ReleaseWorldItem":
                    break;
                case "WorldItemUpdate":
                    HandleWorldItemUpdate(m);
                    break;

                // Crafting, familiars and quests (ClientSession.Crafting.cs, .Familiars.cs, .Quests.cs)
                case "CraftBlueprint":
                    HandleCraftBlueprint(m);
                    break;
                case "ConvertItems":
                case "ConvertShards":
                    HandleConvert(id, m);
                    break;
                case "GetInventoryData":
                    HandleGetInventoryData(m);
                    break;
                case "CraftFAMFood":
                    HandleCraftFAMFood(m);
                    break;
                case "CollectFAMFood":
                    HandleCollectFAMFood(m);
                    break;
                case "InstantBuyFAMFood":
                    HandleInstantBuyFAMFood(m);
                    break;
                case "SkipWaitingTime":
                    HandleSkipWaitingTime(m);
                    break;
                case "StartFamiliarEvolve":
                    HandleStartFamiliarEvolve(m);
                    break;
                case "CollectFamiliarFromEvolverator":
                    HandleCollectFamiliarFromEvolverator(m);
                    break;
                case "FamiliarFeed":
                    HandleFamiliarFeed(m);
                    break;
                case "FamiliarRename":
                    HandleFamiliarRename(m);
                    break;
                case "QuestStarted":
                    HandleQuestStarted(m);
                    break;
                case "CompleteQuestPhase":
                    HandleCompleteQuestPhase(m);
                    break;
                case "GetDailyQuest":
                    HandleGetDailyQuest(m);
                    break;
                case "DiscardDailyQuest":
                    HandleDiscardDailyQuest(m);
                    break;
                case "SaveDailyQuestProgress":
                    HandleSaveDailyQuestProgress(m);
                    break;

                // World item settings and locks (ClientSession.Wrench.cs)
                case "AdjustStorageAndInventory":
                    HandleAdjustStorageAndInventory(m);
                    break;
                case "CompressWorldLock":
                case "DeCompressWorldLock":
                    HandleCompressWorldLock(id, m);
                    break;
                case "ChangeWorldMusic":
                case "UpdateDeathCounter":
                case "WorldRating":
                case "ResetScores":
                case "ResetBattleScores":
                    HandleWorldSetting(id, m);
                    break;
                case "GetLockRightsListPlayerDatas":
                    HandleLockRightsPlayerDatas(m);
                    break;
                case "HitAIEnemy":
                    HandleHitAIEnemy(m);
                    break;

                // Mini-games and score boards (ClientSession.MiniGames.cs)
                case "StartMiniGame":
                    HandleStartMiniGame(m);
                    break;
                case "MiniGameAction":
                    HandleMiniGameAction(m);
                    break;
                case "StopMiniGame":
                    if (puzzle != null)
                    {
                        StopPuzzle(MiniGameCancelled);
                    }
                    break;
                case "GetScoreBoardData":
                    SendScoreBoardData();
                    break;
                case "GetBattleScoreBoardData":
                    SendBattleScoreBoardData();
                    break;

                // Other players: trades, info cards, reports (ClientSession.Trade.cs, ClientSession.Players.cs)
                case "Trade":
                    server.HandleTrade(player, m);
                    break;
                case "QueryPlayerInfo":
                    HandleQueryPlayerInfo(m["UserID"].stringValue);
                    break;
                case "ChatReport":
                    HandleChatReport(m);
                    break;

                // Admin and moderator tools (ClientSession.Admin.cs); a world lock's owner kicks and
                // bans from the world too (ClientSession.Wrench.cs)
                case "KickPlayer":
                case "BanPlayer":
                    if (!HandleKickFromWorld(id, m))
                    {
                        HandleAdminTool(id, m);
                    }
                    break;
                case "BanPlayerFromGame":
                case "WarnPlayer":
                case "AdminKillPlayer":
                case "WarpPlayer":
                case "LockWorld":
                case "UnlockWorld":
                case "SetEditWorldByAdmin ":
                case "SetGoThroughDoorsByAdmin":
                case "QueryReportsByAdmin":
                case "MarkReportAsResolvedByAdmin":
                case "QueryPlayerLocationByAdmin":
                    HandleAdminTool(id, m);
                    break;

                // Expressions (ClientSession.Expressions.cs)
                case "BuyExpression":
                    HandleBuyExpression(m["Expression"].int32Value);
                    break;
                case "ExpressionList":
                    player.expressions = m["ExpressionList"].int32ListValue;
                    break;
                case "SaveExpressionNotifyList":
                    player.expressionNotifyList = m["ExpressionNotifyList"].int32ListValue;
                    break;

                default:
                    break;
            }
        }

        // Passes the message on to the others in the sender's world, with the sender's UserID.
        private void PassOn(BSONObject m)
        {
            if (player.world != null)
            {
                m["UserID"] = player.userId;
                server.SendToWorld(player.world, m, player);
            }
        }

        private void SendToWorldWithSender(BSONObject m)
        {
            m["UserID"] = player.userId;
            server.SendToWorld(player.world, m, null);
        }

        private void HandleGetPlayerData(string cognitoId)
        {
            if (server.maintenanceBreak)
            {
                Send(new BSONObject { ["ID"] = "MaintenanceBreakOnConnect" });
                return;
            }
            ServerPlayer found = server.GetOrCreatePlayer(cognitoId);
            if ((found.session != null && found.session != this) || found.connectedElsewhere)
            {
                Send(new BSONObject { ["ID"] = "AlreadyConnected" });
                return;
            }
            player = found;
            player.session = this;
            player.location = "#menu";
            Send(new BSONObject
            {
                ["ID"] = "GetPlayerData",
                ["playerData"] = player.GetPlayerDataBytes(),
                ["UserID"] = player.userId,
                ["Username"] = player.name,
                ["RealUsername"] = player.realName,
                ["Email"] = SignIn.SignInService.GetEmail(player.cognitoId)
            });
            GameServer.Log(player.name + " (" + player.userId + ") connected, tutorial state " + player.tutorialState);
        }

        private void HandleRenamePlayer(string newName)
        {
            ServerPlayer other = server.FindPlayerByName(newName);
            if (other != null && other != player)
            {
                Send(new BSONObject { ["ID"] = "RenamePlayer", ["Success"] = false, ["ErrorReason"] = NameValidityReservedName });
                return;
            }
            player.name = newName;
            player.realName = newName;
            player.nameChangeCount++;
            Send(new BSONObject { ["ID"] = "RenamePlayer", ["Success"] = true, ["Username"] = newName });
        }

        private List<int> GetPlayerCounts(List<string> worldNames)
        {
            List<int> counts = new List<int>();
            foreach (string worldName in worldNames)
            {
                ServerWorld world;
                counts.Add(server.worlds.TryGetValue(worldName, out world) ? world.players.Count : 0);
            }
            return counts;
        }

        // Visitors now, or -2 for a world that does not exist yet (the menu shows "New world").
        private void HandleWorldLoadInfo(string worldName)
        {
            ServerWorld world;
            int count = server.worlds.TryGetValue(worldName.ToUpperInvariant(), out world) ? world.players.Count : -2;
            Send(new BSONObject { ["ID"] = "MenuWorldLoadInfo", ["WorldName"] = worldName, ["Count"] = count });
        }

        private void HandleActiveWorlds()
        {
            List<string> names = new List<string>();
            foreach (ServerWorld world in server.worlds.Values)
            {
                if (world.players.Count > 0)
                {
                    names.Add(world.name);
                }
            }
            Send(new BSONObject { ["ID"] = "GetActiveWorlds", ["World"] = names, ["WorldName"] = new List<string>(names), ["Count"] = GetPlayerCounts(names) });
        }

        #region Friends

        private void SendFriendList()
        {
            List<string> requestNames = new List<string>();
            List<BSONValue> requestDatas = new List<BSONValue>();
            foreach (string requestId in player.friendRequestIds)
            {
                ServerPlayer other = server.FindPlayerById(requestId);
                requestNames.Add(other != null ? other.name : requestId);
            }
            List<string> friendNames = new List<string>();
            List<string> locations = new List<string>();
            foreach (string friendId in player.friendIds)
            {
                ServerPlayer other = server.FindPlayerById(friendId);
                friendNames.Add(other != null ? other.name : friendId);
                locations.Add(other != null && (other.session != null || other.connectedElsewhere || other.world != null) ? other.location : "#none");
            }
            Send(new BSONObject
            {
                ["ID"] = "GetFrendlist",
                ["FriendRequestNames"] = requestNames,
                ["FriendRequests"] = new List<string>(player.friendRequestIds),
                ["friends"] = friendNames,
                ["friendIDs"] = new List<string>(player.friendIds),
                ["FriendLocations"] = locations,
                ["FriendRequestPlayerDatas"] = GetPlayerDatas(player.friendRequestIds),
                ["FriendPlayerDatas"] = GetPlayerDatas(player.friendIds)
            });
        }

        private BSONArray GetPlayerDatas(List<string> userIds)
        {
            BSONArray datas = new BSONArray();
            foreach (string userId in userIds)
            {
                ServerPlayer other = server.FindPlayerById(userId);
                datas.Add(other != null ? other.GetPlayerDataBytes() : new ServerPlayer(string.Empty, userId, userId).GetPlayerDataBytes());
            }
            return datas;
        }

        private void HandleAddFriend(string userId)
        {
            ServerPlayer other = server.FindPlayerById(userId);
            if (other == null || other == player || other.friendIds.Contains(player.userId))
            {
                Send(new BSONObject { ["ID"] = "AddFriend", ["FriendRequestResult"] = other == null || other == player ? FriendRequestUnknownFailure : FriendRequestAlreadyFriends });
                return;
            }
            if (player.friendRequestIds.Contains(userId))
            {
                HandleConfirmFriend(userId);
                return;
            }
            if (other.friendRequestIds.Contains(player.userId))
            {
                Send(new BSONObject { ["ID"] = "AddFriend", ["FriendRequestResult"] = FriendRequestAlreadyRequested });
                return;
            }
            other.friendRequestIds.Add(player.userId);
            Send(new BSONObject { ["ID"] = "AddFriend", ["FriendRequestResult"] = FriendRequestSuccess });
            if (other.session != null)
            {
                other.session.Send(new BSONObject { ["ID"] = "FriendRequested", ["UserID"] = player.userId, ["Username"] = player.name });
            }
        }

        private void HandleConfirmFriend(string userId)
        {
            ServerPlayer other = server.FindPlayerById(userId);
            if (other == null || !player.friendRequestIds.Remove(userId))
            {
                Send(new BSONObject { ["ID"] = "ConfirmFriendRequest", ["FriendConfirmResult"] = FriendConfirmRequestNotFound });
                return;
            }
            player.friendIds.Add(userId);
            other.friendIds.Add(player.userId);
            Send(new BSONObject { ["ID"] = "ConfirmFriendRequest", ["FriendConfirmResult"] = FriendConfirmSuccess });
            SendFriendList();
            if (other.session != null)
            {
                other.session.Send(new BSONObject { ["ID"] = "FriendConfirmed", ["UserID"] = player.userId, ["Username"] = player.name });
            }
        }

        private void HandleRemoveFriend(string userId)
        {
            player.friendIds.Remove(userId);
            ServerPlayer other = server.FindPlayerById(userId);
            if (other != null)
            {
                other.friendIds.Remove(player.userId);
            }
            SendFriendList();
        }

        #endregion

        #region Worlds

        private static bool IsValidWorldName(string worldName)
        {
            if (worldName.Length < 1 || worldName.Length > 24)
            {
                return false;
            }
            foreach (char c in worldName)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return false;
                }
            }
            return true;
        }

        private void HandleTryToJoin(string worldName)
        {
            worldName = worldName.ToUpperInvariant();
            int result = IsValidWorldName(worldName) ? JoinOk : JoinNotValidWorldName;
            if (result == JoinOk)
            {
                result = server.GetAdminJoinRefusal(player, worldName);
            }
            Send(new BSONObject { ["ID"] = "TryToJoinToWorld", ["World"] = worldName, ["JoinResponse"] = result });
        }

        private void HandleGetWorld(string worldName)
        {
            worldName = worldName.ToUpperInvariant();
            server.LeaveWorld(this);
            ServerWorld world = server.GetOrCreateWorld(worldName);
            world.players.Add(player);
            player.world = world;
            player.location = worldName;
            player.recentWorlds.Remove(worldName);
            player.recentWorlds.Insert(0, worldName);

            Send(new BSONObject { ["ID"] = "GetWorld", ["World"] = SimpleBSON.Dump(WorldBson.GetWorldAsBSON(world)) });
            GameServer.Log(player.name + " joined world " + worldName + " (" + world.players.Count + " players)");
        }

        // Everyone already in the world, then the same ID to say that was all.
        private void HandleRequestOtherPlayers()
        {
            if (player.world == null)
            {
                return;
            }
            foreach (ServerPlayer other in player.world.players)
            {
                if (other != player)
                {
                    Send(other.GetAsNetworkPlayer(false));
                }
            }
            Send(new BSONObject { ["ID"] = "RequestOtherPlayers" });
        }

        private void HandleSetBlock(string id, BSONObject m)
        {
            ServerWorld world = player.world;
            int x = m["x"].int32Value;
            int y = m["y"].int32Value;
            int blockType = m["BlockType"].int32Value;
            if (world == null || !world.IsInWorld(x, y))
            {
                return;
            }

            switch (id)
            {
                case "SetBlockBackground":
                    world.backgrounds[x, y] = blockType;
                    world.backgroundHitsLeft[x, y] = server.csvFiles.GetHitsRequired(blockType);
                    break;
                case "SetBlockWater":
                    world.water[x, y] = blockType;
                    world.waterHitsLeft[x, y] = server.csvFiles.GetHitsRequired(blockType);
                    break;
                case "SetSeed":
                    PlantSeed(world, x, y, blockType, m);
                    break;
                default:
                    world.SetBlock(x, y, blockType);
                    world.blockHitsLeft[x, y] = server.csvFiles.GetHitsRequired(blockType);
                    break;
            }
            // The item placed: the seed, else the block of the layer's kind.
            player.AddItem(blockType | ((id == "SetSeed" ? SeedInventoryItemType : server.csvFiles.GetInventoryItemType(blockType)) << 24), -1);
            SendToWorldWithSender(m);
            if (id == "SetBlock")
            {
                SetLockOwner(world, x, y, blockType);
            }
        }

        // The hit goes to the others to show; a block whose hits run out is gone and drops itself.
        private void HandleHitBlock(string id, BSONObject m)
        {
            ServerWorld world = player.world;
            int x = m["x"].int32Value;
            int y = m["y"].int32Value;
            if (world == null || !world.IsInWorld(x, y))
            {
                return;
            }

            int[,] layer = id == "HitBlockBackground" ? world.backgrounds : id == "HitBlockWater" ? world.water : world.blocks;
            int[,] hitsLeft = id == "HitBlockBackground" ? world.backgroundHitsLeft : id == "HitBlockWater" ? world.waterHitsLeft : world.blockHitsLeft;
            int blockType = layer[x, y];
            if (blockType == ServerWorld.None || server.csvFiles.GetHitsRequired(blockType) < 0 || (layer == world.blocks && OpenEventGiftBox(world, x, y)))
            {
                return;
            }
            // A block given back is not broken without room for it in the breaker's inventory (its stack
            // not full, else a free slot), as the client checks.
            int key = blockType | (server.csvFiles.GetInventoryItemType(blockType) << 24);
            if (server.csvFiles.ShouldGiveBlockBackIntoInventory(blockType) && (player.inventory.TryGetValue(key, out short count) ? count >= GameServer.MaxItemsPerSlot : player.inventory.Count >= player.inventorySlots))
            {
                return;
            }

            // A block left alone heals to full, as on the client.
            int cell = (id == "HitBlockBackground" ? 1 : id == "HitBlockWater" ? 2 : 0) * ServerWorld.Width * ServerWorld.Height + x * ServerWorld.Height + y;
            DateTime lastHit;
            if (hitsLeft[x, y] <= 0 || !world.lastHitTimes.TryGetValue(cell, out lastHit) || (DateTime.UtcNow - lastHit).TotalSeconds > ServerWorld.BlockReviveTimeInSeconds)
            {
                hitsLeft[x, y] = server.csvFiles.GetHitsRequired(blockType);
            }
            world.lastHitTimes[cell] = DateTime.UtcNow;
            hitsLeft[x, y]--;
            PassOn(m);

            if (hitsLeft[x, y] <= 0)
            {
                layer[x, y] = ServerWorld.None;
                SendDestroyBlock(world, x, y, blockType);
                DropBrokenBlock(world, layer == world.blocks, x, y, blockType);
            }
        }

        private void HandleCollect(int collectableId)
        {
            ServerWorld world = player.world;
            BSONObject collectable = world != null ? world.TakeCollectable(collectableId) : null;
            if (collectable == null)
            {
                return;
            }
            if (!collectable["IsGemKey"].boolValue)
            {
                int key = collectable["BlockTypeKey"].int32Value | (collectable["InventoryTypeKey"].int32Value << 24);
                player.AddItem(key, collectable["AmountKey"].int32Value);
            }
            else
            {
                player.gems += collectable["AmountKey"].int32Value * server.csvFiles.GetGemValue(collectable["GemType"].int32Value);
            }
            NetherCollected(world, collectable);

            BSONObject collected = new BSONObject { ["ID"] = "CollectedCollectable", ["UserID"] = player.userId };
            foreach (KeyValuePair<string, BSONValue> field in collectable)
            {
                collected[field.Key] = field.Value;
            }
            Send(collected);
            server.SendToWorld(world, new BSONObject { ["ID"] = "RemoveCollectable", ["UserID"] = player.userId, ["CollectableIDKey"] = collectableId }, player);
        }

        private void HandleDrop(BSONObject m)
        {
            ServerWorld world = player.world;
            BSONObject item = (BSONObject)m["droppedItem"];
            if (world == null)
            {
                return;
            }
            RemoveDroppedItem(item);
            Send(new BSONObject { ["ID"] = "DropItem", ["droppedItem"] = item });
            BSONObject drop = world.AddCollectable(item["BlockTypeKey"].int32Value, item["AmountKey"].int32Value,
                item["InventoryTypeKey"].int32Value, m["x"].int32Value + 0.5, m["y"].int32Value + 0.25);
            BSONObject newCollectable = new BSONObject { ["ID"] = "NewCollectable" };
            foreach (KeyValuePair<string, BSONValue> field in drop)
            {
                newCollectable[field.Key] = field.Value;
            }
            server.SendToWorld(world, newCollectable, null);
        }

        private void RemoveDroppedItem(BSONObject item)
        {
            int key = item["BlockTypeKey"].int32Value | (item["InventoryTypeKey"].int32Value << 24);
            player.AddItem(key, -item["AmountKey"].int32Value);
        }

        private void HandleWorldItemUpdate(BSONObject m)
        {
            ServerWorld world = player.world;
            int x = m["x"].int32Value;
            int y = m["y"].int32Value;
            if (world == null || !world.IsInWorld(x, y))
            {
                return;
            }
            world.worldItems[x * ServerWorld.Height + y] = (BSONObject)m["WorldItemBase"];
            PassOn(m);
        }

        #endregion
    }
}
