/// <summary>
/// Byte results of asking to join a world, fixed from Ok at 0 to UserHasWarning at 7. Any nonzero
/// value means the join was refused.
/// </summary>
public enum WorldJoinResult : byte {
    Ok                       = 0,
    TooManyPlayersInServer   = 1,
    TooManyPlayersInWorld    = 2,
    MaintenanceStarting      = 3,
    NotValidWorldName        = 4,
    UserIsBanned             = 5,
    AdminLockedWorld         = 6,
    UserHasWarning           = 7
}
