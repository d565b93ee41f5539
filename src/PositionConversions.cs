/*
 * World position to map point. Block (x, y) is centred on world (x * tileSizeX, y * tileSizeY), so
 * a world point belongs to the tile whose centre is within half a tile of it. A player's position is
 * at its feet, which stand on the bottom edge of the tile the player is in (the inverse of
 * WorldController.ConvertPlayerMapPointToWorldPoint). AI enemies and collectables are placed like
 * blocks; collectable positions are kept in tile units.
 */
using BasicTypes;

public static class PositionConversions
{
	/// <summary>
	/// Lift, as a share of a tile (under an art pixel), so feet lying on a tile edge count as inside
	/// the tile above it even after float rounding far from the origin.
	/// </summary>
	private const float feetLiftInTiles = 0.01f;

	public static Vector2i ConvertWorldPointToMapPoint(float x, float y)
	{
		return new Vector2i((int)((x + ConfigData.tileSizeX * 0.5f) / ConfigData.tileSizeX),
		                    (int)((y + ConfigData.tileSizeY * 0.5f) / ConfigData.tileSizeY));
	}

	/// <summary>
	/// The tile the player's lower half is in (the point half a tile above the feet).
	/// </summary>
	public static Vector2i ConvertPlayersWorldPointToMapPoint(float x, float y)
	{
		return ConvertWorldPointToMapPoint(x, y + ConfigData.tileSizeY * 0.5f);
	}

	/// <summary>
	/// The tile the player's feet are in, as the server counts it.
	/// </summary>
	public static Vector2i ConvertPlayersWorldPointToMapPointFromFeet(float x, float y)
	{
		return ConvertWorldPointToMapPoint(x, y + ConfigData.tileSizeY * feetLiftInTiles);
	}

	/// <summary>
	/// The player's position in tile units, unrounded: x * tileSizeX and y * tileSizeY - half a tile
	/// give the feet back.
	/// </summary>
	public static void ConvertPlayersWorldPointToAccurateMapPointFromFeet(float x, float y, out float mapX, out float mapY)
	{
		mapX = x / ConfigData.tileSizeX;
		mapY = (y + ConfigData.tileSizeY * 0.5f) / ConfigData.tileSizeY;
	}

	public static Vector2i ConvertAIEnemyWorldPointToMapPoint(float x, float y)
	{
		return ConvertWorldPointToMapPoint(x, y);
	}

	public static Vector2i ConvertCollectablePosToMapPoint(float posX, float posY)
	{
		return ConvertWorldPointToMapPoint(posX * ConfigData.tileSizeX, posY * ConfigData.tileSizeY);
	}
}
