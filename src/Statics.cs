/*
 * Shared numeric constants used in hot paths instead of repeating literals.
 */
public static class Statics
{
	public const float halfVal = 0.5f;
}
