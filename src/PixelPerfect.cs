/*
 * The art's pixel grid: 100 sprite pixels make one world unit, so a 32 pixel block is the 0.32
 * unit tile and one art pixel is 0.01 units.
 */
public static class PixelPerfect
{
	public const float pixelsPerUnit = 100f;
	public const float worldPixelSize = 1f / pixelsPerUnit;
}
