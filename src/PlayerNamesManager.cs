/*
 * Keeps a TextMeshPro name label for each player id and rewrites its rich text and colour. The
 * text is a country-flag sprite, then the name, then an optional status-icon sprite, and the
 * colour is set by role. A label must be registered with AddNewPlayerNameEntry first; the update
 * methods ignore ids they do not know. UpdateFlag and UpdatePlayerEntryValues overwrite the whole
 * text, so each player's last status is kept in a second dictionary and appended again afterwards.
 * Wrench visibility is switched for the local player and for all network players together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerNamesManager : MonoBehaviour
{	
	public Color vipStatusColor;
	public Color adminStatusColor;
	public Color modStatusColor;
	public Color influencerStatusColor;
	/// <summary>
	/// Mirrors the last ShowAllWrenches or HideAllWrenches call; Start hides the wrenches, so this
	/// begins false.
	/// </summary>
	public bool areWrenchesVisible;

	private Dictionary<string, TMPro.TextMeshPro> playerNameEntries = new Dictionary<string, TMPro.TextMeshPro>();
	/// <summary>
	/// Keyed exactly like playerNameEntries, because both are filled and removed together; this
	/// lets UpdateStatusIcon index it once it has found the label key.
	/// </summary>
	private Dictionary<string, StatusIconType> playerStatuses = new Dictionary<string, StatusIconType>();

	private readonly string UIWrapperGOName = "UIWrapper";
	private readonly string playerNameText = "PlayerName";
	private readonly string wrenchString = "<sprite=\"FlagAtlas\" name=\"wrench\">";
	private readonly string flagString = "<sprite=\"FlagAtlas\" name=\"{0}\">";
	private readonly string clanTagString = "<#{0}>{1}";
	/// <summary>
	/// Status icon markup at size 26; the leading newline puts the icon on its own line below the
	/// name.
	/// </summary>
	private readonly string statusIconString = "<size=26>\n<sprite=\"FlagAtlas\" name=\"{0}\"></size>";
	/// <summary>
	/// Indexed by the StatusIconType value, so InMenus (1) shows the "busy" sprite and Typing (2)
	/// shows "typing".
	/// </summary>
	private readonly string[] statusIconNames = { string.Empty, "busy", "typing" };

	public enum StatusIconType
	{
		None = 0,
		InMenus = 1,
		Typing = 2,
		Empty = None,
		Reading = InMenus,
		Trade = InMenus
	}

	// Use this for initialization
	void Start ()
	{
		HideAllWrenches();
	}
	
	public void AddNewPlayerNameEntry( string playerId, GameObject playerGO, bool isVIP = false )
	{
		if( playerGO != null )
		{
			// Registering an id again replaces its label and resets its status to None; without
			// isVIP the label keeps whatever colour it already had.
			playerNameEntries[playerId] = playerGO.transform.Find( UIWrapperGOName + "/" + playerNameText ).GetComponent<TMPro.TextMeshPro>();
			playerStatuses[playerId] = StatusIconType.None;
			if( isVIP ) 	playerNameEntries[playerId].color = vipStatusColor;
		}
		else
		{
			Debug.Log( "Warning: tried to access player but the gameobject was null." );
		}
	}

	public void UpdateMyStatusIcon( StatusIconType icon )
	{
		// The local label changes at once, but the change is sent out only while connected to a
		// room.
		UpdateStatusIcon( StaticPlayer.playerData.playerId, (int)icon );
		if( ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom )
		{
			OutgoingMessages.SetStatusIcon( StaticPlayer.playerData.playerId, icon );
		}
	}

	/// <summary>
	/// statusIcon is a StatusIconType value passed as an int. The new status is stored even if the
	/// label component is gone, so a later AddStatusIcon still shows it. Markup for the old icon is
	/// replaced in place when present; otherwise the new markup is appended only if it is absent,
	/// so repeated calls never stack icons. For example, Typing to InMenus swaps the "typing"
	/// sprite for "busy", and InMenus to None deletes it.
	/// </summary>
	public void UpdateStatusIcon( string playerID, int statusIcon )
	{
		if( playerNameEntries.ContainsKey( playerID ) )
		{
			TMPro.TextMeshPro textMesh = playerNameEntries[playerID];
			StatusIconType currentIcon = playerStatuses[playerID];
			
			// check
			if( (int)currentIcon == statusIcon ) 	return;

			playerStatuses[playerID] = (StatusIconType) statusIcon;

			if( textMesh != null )
			{
				string currentIconAsString = string.Format( statusIconString, statusIconNames[(int)currentIcon] );
				
				if( (int)playerStatuses[playerID] == 0 )
				{
					// Remove Icon if it exists
					if( textMesh.text.Contains( currentIconAsString ) )
					{
						textMesh.text = textMesh.text.Replace( currentIconAsString, string.Empty );
					}
				}
				else if( (int)playerStatuses[playerID] > 0 )
				{
					string newIconAsString = string.Format( statusIconString, statusIconNames[(int)playerStatuses[playerID]] );
					
					// replace it if icon is already there
					if( textMesh.text.Contains( currentIconAsString ) )
					{
						textMesh.text = textMesh.text.Replace( currentIconAsString, newIconAsString );
					}
					// add it if doesn't already contain icon
					else if( !textMesh.text.Contains( newIconAsString ) )
					{
						textMesh.text += newIconAsString;
					}
				}
			}
		}
	}

	/// <summary>
	/// Appends the stored icon to text that was just rebuilt without one, which is how the flag and
	/// name setters restore the icon after overwriting the text.
	/// </summary>
	void AddStatusIcon( string playerID, TMPro.TextMeshPro textMesh ) 
	{
		StatusIconType statusIcon = playerStatuses[playerID];
		if( statusIcon != StatusIconType.None )
		{
			textMesh.text += string.Format( statusIconString, statusIconNames[(int)playerStatuses[playerID]] );
		}
	}

	public void UpdateFlag( string playerID, string userName, short countryCode )
	{
		if( playerNameEntries.ContainsKey( playerID ) )
		{
			TMPro.TextMeshPro textMesh = playerNameEntries[playerID];
			if( textMesh )
			{
				// D3 pads the code to three digits, so country code 36 selects the sprite named
				// "036".
				string text = string.Format( flagString, countryCode.ToString("D3") ) + userName;
				textMesh.text = text;
				AddStatusIcon( playerID, textMesh );
			}
		}
	}

	public void RemovePlayerNameEntry( string playerId )
	{
		if( playerNameEntries.ContainsKey( playerId ) )
		{
			playerNameEntries.Remove( playerId );
			playerStatuses.Remove( playerId );
		}
	}
	
	/// <summary>
	/// Rewrites the flag and name, then picks the colour. Later checks overwrite earlier ones, so
	/// precedence is admin, then mod, then influencer, then VIP, then white; a VIP moderator gets
	/// modStatusColor.
	/// </summary>
	public void UpdatePlayerEntryValues( string playerId, string name, string clanTag, string clanColor, short iso3166_1Code, bool isVIP = false, bool isAdmin = false, bool isMod = false, bool isInfluencer = false )
	{
		if( playerNameEntries.ContainsKey( playerId ) )
		{
			string flagAndName = string.Format( flagString, iso3166_1Code.ToString("D3") ) + name;
			playerNameEntries[playerId].text = flagAndName;
			if( isVIP ) 	playerNameEntries[playerId].color = vipStatusColor;
			else playerNameEntries[playerId].color = Color.white;
			if( isInfluencer ) playerNameEntries[playerId].color = influencerStatusColor;
			if( isMod ) 	playerNameEntries[playerId].color = modStatusColor;
			if( isAdmin ) 	playerNameEntries[playerId].color = adminStatusColor;

			AddStatusIcon( playerId, playerNameEntries[playerId] );
		}
	}

	public void SetVIPColorInName( string playerID )
	{
		if( playerNameEntries.ContainsKey( playerID ) )
		{
			if( playerNameEntries[playerID].color != vipStatusColor )
			{
				playerNameEntries[playerID].color = vipStatusColor;
			}
		}
	}

	/// <summary>
	/// Unlike UpdatePlayerEntryValues, this ignores the admin, mod and influencer roles, so passing
	/// false sets any role colour back to white.
	/// </summary>
	public Color GetVipStatusColor()
	{
		return vipStatusColor;
	}

	public void SetVIPStatus( string playerID, bool isVIP )
	{
		if( playerNameEntries.ContainsKey( playerID ) )
		{
			if( isVIP ) 	playerNameEntries[playerID].color = vipStatusColor;
			else playerNameEntries[playerID].color = Color.white;
		}
	}

	public void ShowAllWrenches()
	{
		// The local player is reached only when both the world controller and its player exist;
		// network players are always told.
		if( ControllerHelper.worldController != null && ControllerHelper.worldController.player != null )
		{
			ControllerHelper.worldController.player.ShowWrench();
		}
		NetworkPlayers.ShowWrenches();
		areWrenchesVisible = true;
	}

	public void HideAllWrenches()
	{
		if( ControllerHelper.worldController != null && ControllerHelper.worldController.player != null )
		{
			ControllerHelper.worldController.player.HideWrench();
		}
		NetworkPlayers.HideWrenches();
		areWrenchesVisible = false;
	}
}
