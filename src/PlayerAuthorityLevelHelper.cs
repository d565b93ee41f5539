/// <summary>
/// Gives WorldOwner to the player whose id matches the lock world's owner, and Basic otherwise or
/// when no lock world is given.
/// </summary>
public static class PlayerAuthorityLevelHelper {

	public static PlayerAuthorityLevel GetAuthorityLevelForNormalPlayer(string playerId, ILockWorld lockWorld) {
		PlayerAuthorityLevel authority = PlayerAuthorityLevel.Basic;
		if (lockWorld != null && lockWorld.GetPlayerWhoOwnsLockId () == playerId) {
			authority = PlayerAuthorityLevel.WorldOwner;
		}

		return authority;
	}
}
