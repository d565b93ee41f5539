using UnityEngine;
using Multiplayer;
public class NetworkPlayer
{
    /// <summary>
    /// Holds per-player details whose defaults are empty name and id, zero account age and a
    /// "Regular" status until assigned.
    /// </summary>
    public class PlayerInfo
    {
        public string name = string.Empty;
        public string id = string.Empty;
        public int accountAge = 0;
        public string status = "Regular";
    }

	 public GameObject gameObject;
     public Player playerScript;
     public SimpleRemoteInterpolation simpleRemoteInterpolationScript;
     public string clientId;
     public string name;
     /// <summary>
     /// The constructor does not set clan or countryCode, so they stay null and 0 until assigned
     /// elsewhere.
     /// </summary>
     public string clan;
     public short countryCode;

    /// <summary>
    /// Stores the given references and strings without checking them for null.
    /// </summary>
    public NetworkPlayer (GameObject newPlayer, Player newPlayerScript, SimpleRemoteInterpolation newSimpleRemoteInterpolation, string playerUserId, string playerName)
    {
        gameObject = newPlayer;
        playerScript = newPlayerScript;
        simpleRemoteInterpolationScript = newSimpleRemoteInterpolation;
		clientId = playerUserId;
        name = playerName;
    }
}
