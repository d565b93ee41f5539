/*
 * Packs a player's id and name into one string "id;name" (used in object names and lock access
 * lists, so it holds no space) and splits it again. An entry without ';' is a bare id.
 */
public static class PlayerIdNameHelper
{
	public const char separator = ';';

	public static string CombineIdAndName(string playerId, string playerName)
	{
		return playerId + separator + playerName;
	}

	public static string[] SplitCombined(string combined)
	{
		return combined.Split(separator);
	}

	public static string GetPlayerIdFromCombined(string combined)
	{
		int index = combined.IndexOf(separator);
		return index < 0 ? combined : combined.Substring(0, index);
	}
}
