/*
 * Keeps the registry of remote players in the current world as a static list of NetworkPlayer
 * entries keyed by client id, and routes incoming network events to each entry's Player component
 * or its SimpleRemoteInterpolation component. A BSON payload enters through AddNewNetworkPlayer,
 * which instantiates the prefab, registers a name tag, builds a PlayerData and appends the entry.
 * PlayerLeft destroys the entry's object and removes it. Most handlers search the list linearly by
 * client id, act on the first match, and do nothing when no id matches. The hit-targeting methods
 * pick a list index through static scratch fields that each search resets at its start and its
 * callers read straight after.
 */
using UnityEngine;
using System.Collections.Generic;
using Kernys.Bson;

public static class NetworkPlayers {

    /// <summary>
    /// Entries stay in insertion order. Indexes held in the scratch fields point into this list, so
    /// they are only meaningful until the next add or remove. The public AddNewNetworkPlayer
    /// overload skips ids already present, so through that path a client id appears at most once.
    /// </summary>
    static List<NetworkPlayer> otherPlayers = new List<NetworkPlayer>();

    #region properties

    /// <summary>
    /// Reused per candidate inside SetNearEnoughtPlayerIndexFromTouchPosition to hold that player's
    /// center point, nudged upward before measuring.
    /// </summary>
    private static Vector3 tempNearEnoughtOtherPlayerCenterPoint;
    /// <summary>
    /// Result of HitOtherPlayerByButton: -1 means no target was found, otherwise the list index of
    /// the chosen player.
    /// </summary>
    static int hitOtherPlayerByButtonOtherPlayerIndex = 0;
    /// <summary>
    /// X of the currently chosen button-hit target. It is compared against each new candidate, so
    /// it only has meaning while the index above is not -1.
    /// </summary>
    static float hitOtherPlayerByButtonOtherPlayerPositionX = 0f;
    static float tempHitOtherPlayerByButtonOtherPlayerPositionX = 0f;
    /// <summary>
    /// Result of SetNearEnoughtPlayerIndexFromTouchPosition, read by HitOtherPlayer and
    /// GetNearEnoughPlayerIdFromTouchPosition right after they call it. -1 means no player
    /// qualified.
    /// </summary>
    static int nearEnoughtOtherPlayerIndex = 0;
    /// <summary>
    /// Distance of the current best touch candidate. The search starts it at -1 to mean "nothing
    /// accepted yet", because real distances are never negative.
    /// </summary>
    static float nearEnoughtOtherPlayerDistance = 0f;
    static float tempNearEnoughtOtherPlayerDistance = 0f;

    #endregion

    /// <summary>
    /// Only empties the list and does not destroy the players' GameObjects, unlike PlayerLeft,
    /// which calls Object.Destroy for each leaving player.
    /// </summary>
    public static void ResetOtherPlayers()
    {
        otherPlayers.Clear();
    }

    public static int GetNetworkPlayersCount()
    {
        return otherPlayers.Count;
    }

    /// <summary>
    /// Also returns true for the local player's own id, so AddNewNetworkPlayer never builds a
    /// remote copy of the local player. The comparison is string.Equals, which is ordinal and
    /// case-sensitive.
    /// </summary>
    public static bool IsPlayerInWorld(string otherPlayerId)
    {
        if (StaticPlayer.playerData.playerId.Equals(otherPlayerId))
        {
            return true;
        }
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Asks the local player first, then each remote player, and returns false at the first veto.
    /// The result is true only when every player allows the block, so with no remote players only
    /// the local player decides.
    /// </summary>
    public static bool IfAnyPlayerIsInMapPointCanBlockBeThere(BasicTypes.Vector2i mapPoint, World.BlockType blockType)
    {
        if (!ControllerHelper.worldController.player.IfPlayerIsInMapPointCanBlockBeThere(mapPoint, blockType))
        {
            return false;
        }
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (!otherPlayers[i].playerScript.IfPlayerIsInMapPointCanBlockBeThere(mapPoint, blockType))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks the local player before the remote list. An unknown id yields World.BlockType.None
    /// rather than an error.
    /// </summary>
    public static World.BlockType GetMyOrOtherPlayerHotSpot(string playerId, int hotSpotIndex)
    {
        if (StaticPlayer.playerData.playerId.Equals(playerId))
        {
            return StaticPlayer.playerData.GetPlayerHotSpot(hotSpotIndex);
        }
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(playerId))
            {
                return otherPlayers[i].playerScript.myPlayerData.GetPlayerHotSpot(hotSpotIndex);
            }
        }
        return World.BlockType.None;
    }

    /// <summary>
    /// An unknown id returns Vector2i.GetZero(), so callers cannot tell a missing player apart from
    /// one standing on that point.
    /// </summary>
    public static BasicTypes.Vector2i GetOtherPlayerMapPoint(string otherPlayerId)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                return otherPlayers[i].playerScript.currentPlayerMapPoint;
            }
        }
        return BasicTypes.Vector2i.GetZero();
    }

    /// <summary>
    /// Forwards to the first matching player's interpolation component. The break stops the search
    /// once that player is handled.
    /// </summary>
    public static void DoHitAnimation(string otherPlayerId, BasicTypes.Vector2i hitPosition)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.DoHitAnimation(hitPosition);
                break;
            }
        }
    }

    /// <summary>
    /// The striker id and velocity flag pass through unchanged to the target player's interpolation
    /// component.
    /// </summary>
    public static void DoTakeHitFromOtherPlayer(string otherPlayerId, string strikerId, bool doVelocityChange)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.DoTakeHitFromOtherPlayerAnimation(strikerId, doVelocityChange);
                break;
            }
        }
    }

    /// <summary>
    /// Unpacks a full player BSON object and forwards every field to the private overload. UserID,
    /// Username, country code, IsVIP, cameFromPortal and StatusIcon are read and cast directly.
    /// Admin status, admin edit mode and XP level are optional and default to AdminStatus_None,
    /// false and 1 when their keys are absent.
    /// </summary>
    public static void AddNewNetworkPlayer(BSONObject networkPlayerData, GameObject playerPrefab)
    {
        string otherPlayerClientId = (string) networkPlayerData["UserID"];
        // check if player's already exist
        if (IsPlayerInWorld(otherPlayerClientId))
        {
            Debug.Log("Client already has network player for player ID: " + otherPlayerClientId);
            return;
        }

        Vector3 newPos = PlayerBsonHelper.ParseVector3PosFromPlayerBSON(networkPlayerData);
        AnimationNames animationNames = PlayerBsonHelper.GetAnimationFromPlayerBSON(networkPlayerData);
        Player.Direction direction = PlayerBsonHelper.GetDirectionFromPlayerBSON(networkPlayerData);

        List<int> hotSpots = PlayerBsonHelper.GetHotSpotsFromFullPlayerBSON(networkPlayerData);
        PlayerData.Gender gender = EnumTools.GetGenderFromBSON(networkPlayerData);
        int skinColorIndex = PlayerData.LoadSkinColorFromBSON(networkPlayerData);

        int defaultFaceAnimationIndex = PlayerData.LoadDefaultFaceAnimationIndexFromBSON(networkPlayerData);
        string userName = (string) networkPlayerData[NetStrings.Username];
		// The stored value is read as int and then narrowed to short. Under C#'s default unchecked
		// conversion, a value outside the short range wraps rather than throws.
		short countryCode = (short) (int) networkPlayerData[NetStrings.PlayerInfoCountryCodeKey];
		bool isVIP = (bool)networkPlayerData[NetStrings.IsVIP];
		bool cameFromPortal = (bool) networkPlayerData[PlayerBsonHelper.cameFromPortal];
        int overHeadStatusIcon = (int)networkPlayerData[NetStrings.StatusIcon];

        PlayerData.AdminStatus playerAdminStatus = PlayerData.AdminStatus.AdminStatus_None;
        if(networkPlayerData.ContainsKey(NetStrings.PlayerAdminStatusKey))
            playerAdminStatus = (PlayerData.AdminStatus)networkPlayerData[NetStrings.PlayerAdminStatusKey].int32Value;

		bool playerAdminEditMode = false;
		if(networkPlayerData.ContainsKey(NetStrings.PlayerAdminEditModeKey))
			playerAdminEditMode = networkPlayerData[NetStrings.PlayerAdminEditModeKey].boolValue;


        int xpLevel = 1;
        if(networkPlayerData.ContainsKey(NetStrings.XPLevelIDKey))
            xpLevel = (int)networkPlayerData[NetStrings.XPLevelIDKey];

        AddNewNetworkPlayer(otherPlayerClientId, 
                            newPos, 
                            animationNames,
                            direction,
                            playerPrefab,
                            hotSpots,
                            gender,
                            skinColorIndex,
                            defaultFaceAnimationIndex,
							countryCode,
							isVIP,
							userName,
							cameFromPortal,
                            overHeadStatusIcon,
                            playerAdminStatus,
							playerAdminEditMode,
                            xpLevel);
    }

    /// <summary>
    /// Builds the scene object in this order: name tag, then interpolation component, then
    /// PlayerData, then MyStart and the first animations, then the optional portal effect, and
    /// finally the list entry. Because the entry is appended last, an exception in any earlier step
    /// leaves the instantiated object outside the list.
    /// </summary>
    static void AddNewNetworkPlayer(string otherPlayerClientId, Vector3 newPos, AnimationNames animationNames, Player.Direction direction, GameObject playerPrefab,
                                    List<int> hotSpots, PlayerData.Gender gender, 
                                    int skinColorIndex, int defaultFaceAnimationIndex, 
                                    short countryCode, bool isVIP, string userName, bool cameFromPortal, int overHeadStatusIcon,
                                    PlayerData.AdminStatus playerAdminStatus,
                                    bool playerAdminEditMode,
                                    int xpLevel)
    {
        // The join message goes to chat only while the local connection status is InRoom. Under
        // any other status, players are added silently.
        if (ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom)
        {
            ChatUI.SendLogMessage(userName + TextManager.GetText(" has entered the world"));
        }

		// The admin, moderator and influencer flags all come from one enum value, so at most one
		// of the three is true. They are passed to the name tag below.
		bool isAdmin = false;
		if (playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin)
			isAdmin = true;

		bool isModerator = false;
		if (playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator)
			isModerator = true;

        bool isInfluencer = false;
        if (playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Influencer)
            isInfluencer = true;

        // The object is placed at the parsed world position with no rotation.
        GameObject newPlayer = (GameObject) Object.Instantiate(playerPrefab, newPos, Quaternion.identity);

        ControllerHelper.playerNamesManager.AddNewPlayerNameEntry(otherPlayerClientId, newPlayer, isVIP);
		// The literal strings passed here go to the name tag as they stand. The real name, flag,
		// VIP and role values follow them.
		ControllerHelper.playerNamesManager.UpdatePlayerEntryValues(otherPlayerClientId, userName, "zzz", "FF0FF", countryCode, isVIP, isAdmin, isModerator, isInfluencer);
        ControllerHelper.playerNamesManager.UpdateStatusIcon(otherPlayerClientId, overHeadStatusIcon);

        // userID is set before the first SetTransform call. Passing false as the second argument
        // is what HandlePositionMessage passes for a teleport, so the first placement snaps to the
        // spawn position.
        newPlayer.AddComponent<Multiplayer.SimpleRemoteInterpolation>();
        newPlayer.GetComponent<Multiplayer.SimpleRemoteInterpolation>().userID = otherPlayerClientId;
        newPlayer.GetComponent<Multiplayer.SimpleRemoteInterpolation>().SetTransform(newPlayer.transform.position, false, animationNames, direction);

        // This PlayerData belongs to the remote player's Player component. It is filled in and
        // assigned before MyStart runs, so it is already in place during initialization.
        PlayerData myPlayerData = new PlayerData();
        myPlayerData.SetHotSpotsViaIntList(hotSpots);
        myPlayerData.gender = gender;
        myPlayerData.skinColorIndex = skinColorIndex;
        myPlayerData.countryCode = countryCode;
        myPlayerData.defaultFaceAnimationIndex = defaultFaceAnimationIndex;
        myPlayerData.playerId = otherPlayerClientId;

        myPlayerData.playerAdminStatus = playerAdminStatus;
		myPlayerData.SetAdminWantsToEditWorld(playerAdminEditMode);

        myPlayerData.experienceLevel = xpLevel;

        newPlayer.GetComponent<Player>().myPlayerData = myPlayerData;

        
        newPlayer.GetComponent<Player>().MyStart();
        // Move is played and then Idle, with zero arguments both times, so the player ends up in
        // Idle.
        newPlayer.GetComponent<Player>().PlayMainAnimation(AnimationNames.Move, 0.0f, 0.0f, 0.0f);
        newPlayer.GetComponent<Player>().PlayMainAnimation(AnimationNames.Idle, 0.0f, 0.0f, 0.0f);
        // Brings the newcomer in line with the shared wrench visibility that ShowWrenches and
        // HideWrenches apply to the existing players.
        if (ControllerHelper.playerNamesManager.areWrenchesVisible)
        {
            newPlayer.GetComponent<Player>().ShowWrench();
        }

        // For a portal arrival, the spawn position plus ConfigData's helper offset is converted to
        // a map tile. The teleport-in effect is started with that tile's block type, and the
        // entrance portal animation plays only if the tile holds an EntrancePortal.
        if (cameFromPortal)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.OtherPlayerEnterWorld);
            BasicTypes.Vector2i playerMapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(newPos + ConfigData.convertWorldPointToMapPointPlayerPositionHelper);
            ControllerHelper.teleportController.ActivateIn(newPlayer, ControllerHelper.worldController.world.GetBlockType(playerMapPoint));
            if (ControllerHelper.worldController.world.GetBlockType(playerMapPoint) == World.BlockType.EntrancePortal)
            {
                ControllerHelper.worldController.ActivateEntrancePortalAnimation(playerMapPoint);
            }
        }

        // Registered last, with the same client id and user name used for the name tag. Later
        // lookups by id go through this entry.
        otherPlayers.Add(new NetworkPlayer(newPlayer, newPlayer.GetComponent<Player>(), newPlayer.GetComponent<Multiplayer.SimpleRemoteInterpolation>(), otherPlayerClientId, userName));
    }

    /// <summary>
    /// The teleport flag is inverted: teleport true passes false, which snaps the player, while
    /// false lets the interpolation component move smoothly.
    /// </summary>
    public static void HandlePositionMessage(string otherPlayerClientId, Vector3 newPos, AnimationNames animationNames, Player.Direction direction, bool teleport)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerClientId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.SetTransform(newPos, !teleport, animationNames, direction);
                break;
            }
        }
    }

    public static void HandleAudioMessage(string otherPlayerClientId, int audioTypeInt, int audioBlockTypeInt)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerClientId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.PlayAudio(audioTypeInt, audioBlockTypeInt);
                break;
            }
        }
    }

    /// <summary>
    /// Resets the matched player's interpolation component to the given map point.
    /// </summary>
    public static void ResurrectPlayer(string otherPlayerId, BasicTypes.Vector2i mapPoint)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.Reset(mapPoint);
                break;
            }
        }
    }

    /// <summary>
    /// Starts the outgoing portal effect at the given map point on the matched player's
    /// interpolation component.
    /// </summary>
    public static void ActivateOutPortal(string otherPlayerId, BasicTypes.Vector2i mapPoint)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.ActivateOutPortal(mapPoint);
                break;
            }
        }
    }

    /// <summary>
    /// Performs the same Reset(mapPoint) call as ResurrectPlayer on the matched player.
    /// </summary>
    public static void ActivateInPortal(string otherPlayerId, BasicTypes.Vector2i mapPoint)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.Reset(mapPoint);
                break;
            }
        }
    }

    /// <summary>
    /// Applies only to remote players. New arrivals read areWrenchesVisible in AddNewNetworkPlayer
    /// to pick the same state.
    /// </summary>
    public static void ShowWrenches()
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            otherPlayers[i].playerScript.ShowWrench();
        }
    }

    public static void HideWrenches()
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            otherPlayers[i].playerScript.HideWrench();
        }
    }

    /// <summary>
    /// Any trade with the leaving player is cancelled first, even when the id is not in the list.
    /// If the player stands on a portal, the object is snapped to that tile's world point minus
    /// half a tile height and the teleport-out effect plays. If the player stands on a door, the
    /// door animation is closed. The object is then destroyed.
    /// </summary>
    public static void PlayerLeft(string otherPlayerId)
    {
        TradeUIUtility.PlayerCancelledTrade(otherPlayerId);
        NetworkPlayer playerToDelete = null;
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                if (ConfigData.IsBlockPortal(otherPlayers[i].playerScript.currentPlayerPositionBlockType))
                {
                    otherPlayers[i].gameObject.transform.position = ControllerHelper.worldController.ConvertMapPointToWorldPoint(otherPlayers[i].playerScript.currentPlayerMapPoint) - new Vector3(0.0f, ConfigData.tileSizeY * 0.5f, 0.0f);
                    ControllerHelper.teleportController.ActivateOut(otherPlayers[i].gameObject, otherPlayers[i].playerScript.currentPlayerPositionBlockType, false);
                }
                else if (ConfigData.IsAnyDoor(otherPlayers[i].playerScript.currentPlayerPositionBlockType))
                {
                    ControllerHelper.worldController.CheckDoorAnimationDeactivate(otherPlayers[i].playerScript.currentPlayerMapPoint, false, otherPlayers[i].playerScript.myPlayerData);
                }
                ChatUI.SendLogMessage(otherPlayers[i].name + TextManager.GetText(" has left the world"));
                Object.Destroy(otherPlayers[i].gameObject);
                // The entry is only remembered here and removed after the loop. The exit sound
                // therefore plays only when a matching player was actually found.
                playerToDelete = otherPlayers[i];
                break;
            }
        }

        if(playerToDelete != null)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.OtherPlayerExitWorld);
            otherPlayers.Remove(playerToDelete);
        }

    }

    /// <summary>
    /// Returns false whenever the player has no right to pass the door. Otherwise it reports
    /// whether anyone other than that player occupies the tile.
    /// </summary>
    public static bool IsAnyOtherPlayerInDoorPoint(BasicTypes.Vector2i mapPoint, PlayerData playerData)
    {
        if (ControllerHelper.worldController.DoesPlayerHaveRightToGoDoor(mapPoint, playerData))
        {
            return IsAnyOtherPlayerInMapPoint(mapPoint, playerData.playerId);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Every player whose id equals myPlayerId is excluded, so a caller can pass its own id to
    /// ignore itself. Remote players are matched on myPlayerData.playerId, which
    /// AddNewNetworkPlayer sets to the client id. The local player is checked last.
    /// </summary>
    public static bool IsAnyOtherPlayerInMapPoint(BasicTypes.Vector2i mapPoint, string myPlayerId)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].playerScript.currentPlayerMapPoint == mapPoint
                && !otherPlayers[i].playerScript.myPlayerData.playerId.Equals(myPlayerId))
            {
                return true;
            }
        }
        //check my player
        if (ControllerHelper.worldController.player.currentPlayerMapPoint == mapPoint
            && !StaticPlayer.playerData.playerId.Equals(myPlayerId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The block type that dealt the fatal hit is passed to the dying animation of the matched
    /// player.
    /// </summary>
    public static void PlayerDied(string otherPlayerId, World.BlockType hitFromBlockBlockType)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.DoDyingAnimation(hitFromBlockBlockType);
                break;
            }
        }
    }

	/// <summary>
	/// Unlike most handlers, this one skips a matching entry whose Player component or PlayerData
	/// is null, and keeps searching instead of throwing.
	/// </summary>
	public static void AdminEditModeChanged(string otherPlayerId, bool editModeValue)
	{
		for (int i = 0; i < otherPlayers.Count; i++)
		{
			if (otherPlayers[i].clientId.Equals(otherPlayerId) && otherPlayers[i].playerScript != null && otherPlayers[i].playerScript.myPlayerData != null)
			{
				otherPlayers[i].playerScript.myPlayerData.SetAdminWantsToEditWorld(editModeValue);
				break;
			}
		}
	}

    /// <summary>
    /// Uses the same null guards as AdminEditModeChanged, but sets the go-through-doors wish
    /// instead.
    /// </summary>
    public static void AdminGoThroughDoorsModeChanged(string otherPlayerId, bool goThroughDoorsModeValue)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId) && otherPlayers[i].playerScript != null && otherPlayers[i].playerScript.myPlayerData != null)
            {
                otherPlayers[i].playerScript.myPlayerData.SetAdminWantsToGoThroughDoors(goThroughDoorsModeValue);
                break;
            }
        }
    }

    public static void DoChangeBackgroundAnimation(string otherPlayerId, World.LayerBackgroundType backgroundType)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.DoChangeBackgroundAnimation(backgroundType);
                break;
            }
        }
    }

    /// <summary>
    /// The wearable is applied through the matched player's Player component, not its interpolation
    /// component.
    /// </summary>
    public static void PlayerChangedWearable(string otherPlayerId, AnimationHotSpots animationHotSpot, World.BlockType blockType)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].playerScript.ChangeWearableRemote(animationHotSpot, blockType);
                break;
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as PlayerChangedWearable, but calls the weapon variant on the
    /// Player component.
    /// </summary>
    public static void PlayerChangedWeapon(string otherPlayerId, AnimationHotSpots animationHotSpot, World.BlockType blockType)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].playerScript.ChangeWeaponRemote(animationHotSpot, blockType);
                break;
            }
        }
    }

    /// <summary>
    /// Only updates the stored level. Nothing visual is refreshed here.
    /// </summary>
    public static void UpdateExperienceLevel(string otherPlayerId, int experienceLevel)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].playerScript.myPlayerData.experienceLevel = experienceLevel;
                break;
            }
        }
    }

    /// <summary>
    /// The animation name is stored as its ConfigData index, the same form loaded from BSON, and
    /// the interpolation component then shows the new face.
    /// </summary>
    public static void DefaultFaceChange(string otherPlayerId, AnimationNames animationNames)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].playerScript.myPlayerData.defaultFaceAnimationIndex = ConfigData.GetIndexOfFaceAnimation(animationNames);
                otherPlayers[i].simpleRemoteInterpolationScript.ShowDefaultFaceAnimation(animationNames);
                break;
            }
        }
    }

    /// <summary>
    /// Plays a face animation without changing the stored default face index.
    /// </summary>
    public static void ShowFaceAnimation(string otherPlayerId, AnimationNames animationNames)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.ShowFaceAnimation(animationNames);
                break;
            }
        }
    }

    /// <summary>
    /// The gender is stored first, because SetGender is called afterward to apply it to the player.
    /// </summary>
    public static void ChangeGender(string otherPlayerId, PlayerData.Gender newGender)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].playerScript.myPlayerData.gender = newGender;
                otherPlayers[i].playerScript.SetGender();
                break;
            }
        }
    }

    /// <summary>
    /// Only the stored index changes. Unlike ChangeGender, no refresh call follows.
    /// </summary>
    public static void ChangeSkinColorIndex(string otherPlayerId, int newSkinColorIndex)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].playerScript.myPlayerData.skinColorIndex = newSkinColorIndex;
                break;
            }
        }
    }

    /// <summary>
    /// Updates both the stored code and the name tag flag. The name tag is looked up by id and the
    /// entry's name.
    /// </summary>
    public static void ChangeCountryCode(string otherPlayerId, short newCountryCode)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                otherPlayers[i].playerScript.myPlayerData.countryCode = newCountryCode;
                ControllerHelper.playerNamesManager.UpdateFlag(otherPlayerId, otherPlayers[i].name, newCountryCode);
                break;
            }
        }
    }

    /// <summary>
    /// The name tag's status icon changes only when the id belongs to a player in the list.
    /// </summary>
    public static void ChangeStatusIcon(string otherPlayerId, int newStatusIcon)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(otherPlayerId))
            {
                ControllerHelper.playerNamesManager.UpdateStatusIcon(otherPlayerId, newStatusIcon);
                break;
            }
        }
    }

    /// <summary>
    /// Returns a new list on each call, so callers get a snapshot that later joins and leaves do
    /// not alter.
    /// </summary>
    public static List<PlayerIdName> GetPlayerIdAndNameOfOtherPlayers()
    {
        List<PlayerIdName> playerIdAndNames = new List<PlayerIdName>();
        if (otherPlayers.Count < 1)
        {
            return playerIdAndNames;
        }
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            playerIdAndNames.Add(new PlayerIdName(otherPlayers[i].clientId, otherPlayers[i].name));
        }
        return playerIdAndNames;
    }

    /// <summary>
    /// Ids in ignoreTheseIds are skipped. The set must be non-null whenever the list has any
    /// players, because Contains is called on it.
    /// </summary>
    public static List<PlayerIdName> GetPlayerIdAndNameOfOtherPlayers(HashSet<string> ignoreTheseIds)
    {
        List<PlayerIdName> playerIdAndNames = new List<PlayerIdName>();
        if (otherPlayers.Count < 1)
        {
            return playerIdAndNames;
        }
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (ignoreTheseIds.Contains(otherPlayers[i].clientId))
            {
                continue;
            }
            playerIdAndNames.Add(new PlayerIdName(otherPlayers[i].clientId, otherPlayers[i].name));
        }
        return playerIdAndNames;
    }

    /// <summary>
    /// Returns null when no player has this id.
    /// </summary>
    public static GameObject GetOtherPlayerGameObject(string userID)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(userID))
            {
                return otherPlayers[i].gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the remote player's own PlayerData, not a copy, so changes made by the caller affect
    /// that player. Returns null when the id is unknown.
    /// </summary>
    public static PlayerData GetNetworkPlayerData(string userID)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(userID))
            {
                return otherPlayers[i].playerScript.myPlayerData;
            }
        }
        return null;
    }

	/// <summary>
	/// Logs an error instead of throwing when the list or the matched player's Player component is
	/// null. The search stops at the first id match either way.
	/// </summary>
	public static void ShowSpeechBubbleFor(string userID, string message)
    {
        if (otherPlayers != null)
        {
            for (int i = 0; i < otherPlayers.Count; i++)
            {
                if (otherPlayers[i].clientId.Equals(userID))
                {
                    if (otherPlayers[i].playerScript != null)
                    {
                        otherPlayers[i].playerScript.ShowSpeechBubble(message);
                    }
                    else
                    {
                        Debug.LogError("Tried to show a speech bubble for a null player. Had the world been loaded?");
                    }
                    break;
                }
            }
        }
        else
        {
            Debug.LogError("Tried to show a speech bubble for a player but there is no list of network players.");
        }
	}

    /// <summary>
    /// The tool, block type and target tile pass through to the matched player's throw animation.
    /// </summary>
    public static void ThrowBlock(string userID, WorldController.SelectedTool selectedTool, World.BlockType blockType, BasicTypes.Vector2i mapPoint)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(userID))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.DoThrowBlockAnimation(selectedTool, blockType, mapPoint);
                break;
            }
        }
    }

    /// <summary>
    /// Chooses the target by touch distance through SetNearEnoughtPlayerIndexFromTouchPosition,
    /// then reads the index it stored. On a hit, the take-hit effect plays locally right away and
    /// the hit message is sent with the target's id. Returns false when no player is close enough.
    /// </summary>
    public static bool HitOtherPlayer(float timeToWait, bool doTouchBlockIndicatorEffect, Vector3 touchPoint, BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType, string playerId, bool isTouchingBlock)
    {
        SetNearEnoughtPlayerIndexFromTouchPosition(touchPoint, mapPoint);
        if (nearEnoughtOtherPlayerIndex >= 0)
        {
            otherPlayers[nearEnoughtOtherPlayerIndex].playerScript.DoTakeHitEffect();
            OutgoingMessages.SendHitOtherPlayerMessage(mapPoint, otherPlayers[nearEnoughtOtherPlayerIndex].clientId, topArmBlockType);
            return true;
        }
        return false;
    }

    public static bool HitOtherPlayerByButton(float timeToWait, bool doTouchBlockIndicatorEffect, Player.Direction direction, Vector3 hitterPoint,
        Vector3 touchPoint, BasicTypes.Vector2i hitterMapPoint, BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType, string playerId, bool isTouchingBlock)
    {
        // All three scratch fields are reset so that a previous search cannot leak into this one.
        hitOtherPlayerByButtonOtherPlayerIndex = -1;
        hitOtherPlayerByButtonOtherPlayerPositionX = 0f;
        tempHitOtherPlayerByButtonOtherPlayerPositionX = 0f;
        // When the hitter stands on the target tile, only players ahead of the hitter's center x
        // in the facing direction count, and the closest one ahead wins. Example: facing Right
        // with hitter x 1.0 and players at 0.8, 1.3 and 1.6, the player at 0.8 is behind, and 1.3
        // beats 1.6.
        if (hitterMapPoint == mapPoint)
        {
            for (int i = 0; i < otherPlayers.Count; i++)
            {
                if (otherPlayers[i].playerScript.currentPlayerMapPoint == mapPoint)
                {
                    tempHitOtherPlayerByButtonOtherPlayerPositionX = otherPlayers[i].playerScript.GetPlayerCenterPoint().x;
                    if (direction == Player.Direction.Right)
                    {
                        if (tempHitOtherPlayerByButtonOtherPlayerPositionX > hitterPoint.x)
                        {
                            if (hitOtherPlayerByButtonOtherPlayerIndex == -1
                                || tempHitOtherPlayerByButtonOtherPlayerPositionX < hitOtherPlayerByButtonOtherPlayerPositionX)
                            {
                                hitOtherPlayerByButtonOtherPlayerPositionX = tempHitOtherPlayerByButtonOtherPlayerPositionX;
                                hitOtherPlayerByButtonOtherPlayerIndex = i;
                            }
                        }
                    }
                    else
                    {
                        if (tempHitOtherPlayerByButtonOtherPlayerPositionX < hitterPoint.x)
                        {
                            if (hitOtherPlayerByButtonOtherPlayerIndex == -1
                                || tempHitOtherPlayerByButtonOtherPlayerPositionX > hitOtherPlayerByButtonOtherPlayerPositionX)
                            {
                                hitOtherPlayerByButtonOtherPlayerPositionX = tempHitOtherPlayerByButtonOtherPlayerPositionX;
                                hitOtherPlayerByButtonOtherPlayerIndex = i;
                            }                            
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < otherPlayers.Count; i++)
            {
                if (otherPlayers[i].playerScript.currentPlayerMapPoint == mapPoint)
                {
                    tempHitOtherPlayerByButtonOtherPlayerPositionX = otherPlayers[i].playerScript.GetPlayerCenterPoint().x;
                    if (direction == Player.Direction.Right)
                    {
                        if (hitOtherPlayerByButtonOtherPlayerIndex == -1
                            || tempHitOtherPlayerByButtonOtherPlayerPositionX < hitOtherPlayerByButtonOtherPlayerPositionX)
                        {
                            hitOtherPlayerByButtonOtherPlayerPositionX = tempHitOtherPlayerByButtonOtherPlayerPositionX;
                            hitOtherPlayerByButtonOtherPlayerIndex = i;
                        }
                    }
                    else
                    {
                        if (hitOtherPlayerByButtonOtherPlayerIndex == -1
                            || tempHitOtherPlayerByButtonOtherPlayerPositionX > hitOtherPlayerByButtonOtherPlayerPositionX)
                        {
                            hitOtherPlayerByButtonOtherPlayerPositionX = tempHitOtherPlayerByButtonOtherPlayerPositionX;
                            hitOtherPlayerByButtonOtherPlayerIndex = i;
                        }
                    }
                }
            }
        }
        
        // On a hit, the effect and message work as in HitOtherPlayer, using the index chosen
        // above.
        if (hitOtherPlayerByButtonOtherPlayerIndex >= 0)
        {
            otherPlayers[hitOtherPlayerByButtonOtherPlayerIndex].playerScript.DoTakeHitEffect();
            OutgoingMessages.SendHitOtherPlayerMessage(mapPoint, otherPlayers[hitOtherPlayerByButtonOtherPlayerIndex].clientId, topArmBlockType);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays the got-hit reaction on the matched player's interpolation component.
    /// </summary>
    public static void DoGotHitFromOtherPlayer(string userID)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId.Equals(userID))
            {
                otherPlayers[i].simpleRemoteInterpolationScript.GotHitFromOtherPlayer();
                break;
            }
        }
    }

    /// <summary>
    /// Only players inside the 3x3 tile block centered on mapPoint are candidates. The winner must
    /// be the closest of those that also pass both thresholds: total distance at most
    /// playerMaxTouchDistance and horizontal gap at most playerMaxTouchXAxelDistance. The result is
    /// stored in nearEnoughtOtherPlayerIndex as well as returned.
    /// </summary>
    static int SetNearEnoughtPlayerIndexFromTouchPosition(Vector3 touchPoint, BasicTypes.Vector2i mapPoint)
    {
        nearEnoughtOtherPlayerIndex = -1;
        nearEnoughtOtherPlayerDistance = -1f;
        tempNearEnoughtOtherPlayerDistance = 0f;
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].playerScript.currentPlayerMapPoint.x >= mapPoint.x - 1
                && otherPlayers[i].playerScript.currentPlayerMapPoint.x <= mapPoint.x + 1
                && otherPlayers[i].playerScript.currentPlayerMapPoint.y >= mapPoint.y - 1
                && otherPlayers[i].playerScript.currentPlayerMapPoint.y <= mapPoint.y + 1)
            {
                tempNearEnoughtOtherPlayerCenterPoint = otherPlayers[i].playerScript.GetPlayerCenterPoint();
                // The center is nudged 0.02 upward before measuring, so the distance is taken to a
                // point slightly above the player's center.
                tempNearEnoughtOtherPlayerCenterPoint.y += 0.02f;
                // Setting the touch z to the candidate's z removes depth from the distance.
                // touchPoint is a Vector3 struct parameter, so the caller's value is unchanged.
                touchPoint.z = tempNearEnoughtOtherPlayerCenterPoint.z;
                tempNearEnoughtOtherPlayerDistance = Vector3.Distance(tempNearEnoughtOtherPlayerCenterPoint, touchPoint);
                if (nearEnoughtOtherPlayerDistance == -1f
                    || tempNearEnoughtOtherPlayerDistance < nearEnoughtOtherPlayerDistance)
                {
                    // The thresholds are checked only after the candidate beats the current best.
                    // A rejected candidate never lowers the bar for the players after it.
                    if (tempNearEnoughtOtherPlayerDistance <= ConfigData.playerMaxTouchDistance
                        && Mathf.Abs(tempNearEnoughtOtherPlayerCenterPoint.x - touchPoint.x) <= ConfigData.playerMaxTouchXAxelDistance)
                    {
                        nearEnoughtOtherPlayerDistance = tempNearEnoughtOtherPlayerDistance;
                        nearEnoughtOtherPlayerIndex = i;
                    }
                }
            }
        }
        return nearEnoughtOtherPlayerIndex;
    }

    /// <summary>
    /// Returns the id of the player a touch would hit, or string.Empty when none qualifies.
    /// </summary>
    public static string GetNearEnoughPlayerIdFromTouchPosition(Vector3 touchPoint, BasicTypes.Vector2i mapPoint)
    {
        SetNearEnoughtPlayerIndexFromTouchPosition(touchPoint, mapPoint);
        if(nearEnoughtOtherPlayerIndex >= 0)
        {
            return otherPlayers[nearEnoughtOtherPlayerIndex].clientId;
        }
        else
        {
            return string.Empty;
        }        
    }

    /// <summary>
    /// Only the exact tile counts, unlike the 3x3 area used for touch targeting. The local player
    /// is not checked.
    /// </summary>
    public static bool CheckIfAnyOtherPlayerIsAtMapPoint(BasicTypes.Vector2i mapPoint)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].playerScript.currentPlayerMapPoint == mapPoint)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// When several players share the tile, the earliest-added one is returned. Returns
    /// string.Empty when the tile is empty.
    /// </summary>
    public static string GetFirstOtherPlayerIdAtMapPoint(BasicTypes.Vector2i mapPoint)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].playerScript.currentPlayerMapPoint == mapPoint)
            {
                return otherPlayers[i].clientId;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Falls back to the literal "Default" when the id is unknown. String == compares ordinally,
    /// just like Equals.
    /// </summary>
    public static string GetNameWithId(string playerId)
    {
        string playerName = "Default";

        for(int i = 0; i < otherPlayers.Count; i++)
        {
            if(otherPlayers[i].clientId == playerId)
            {
                playerName = otherPlayers[i].name;
                break;
            }
        }

        return playerName;
    }

    /// <summary>
    /// status is "VIP" or "Regular", from IsPlayerCurrentlyVIP. accountAge is the number of days
    /// from the stored creation time to JalvovikTime.Get(), rounded to the nearest whole day, so
    /// 2.6 days gives 3. Returns null when the id is unknown.
    /// </summary>
    public static NetworkPlayer.PlayerInfo GetPlayerInfo(string playerId)
    {
        for (int i = 0; i < otherPlayers.Count; i++)
        {
            if (otherPlayers[i].clientId == playerId)
            {
                NetworkPlayer.PlayerInfo info = new NetworkPlayer.PlayerInfo();
                info.name = otherPlayers[i].name;
                info.id = playerId;
                info.status = otherPlayers[i].playerScript.myPlayerData.IsPlayerCurrentlyVIP() ? "VIP" : "Regular";

                System.DateTime createTime = otherPlayers[i].playerScript.myPlayerData.accountAge;
                System.DateTime now = JalvovikTime.Get();
                info.accountAge = Mathf.RoundToInt((float)(now - createTime).TotalDays);
                return info;
            }
        }

        return null;
    }

    /// <summary>
    /// UnityEngine.Random.Range with int arguments excludes the upper bound, so the index is
    /// between 0 and Count - 1. Returns "Default" when no remote players exist.
    /// </summary>
    public static string GetRandomPlayerId()
    {
        string playerId = "Default";
        if (otherPlayers.Count > 0)
        {
            int id = UnityEngine.Random.Range(0, otherPlayers.Count);
            return otherPlayers[id].clientId;
        }
        else
        {
            return playerId;
        }      
    }
}
