/// <summary>
/// Pairs a player's id with that player's display name as a plain record.
/// </summary>
public class PlayerIdName
{
	public string playerId;
	public string playerName;

	public PlayerIdName (string id, string name) {
		playerId = id;
		playerName = name;
	}
}
