/// <summary>
/// Byte steps of a player's connection, in order from TCP open through version, encryption and
/// authentication checks to menus and rooms.
/// </summary>
public enum PlayerConnectionStatus : byte
{
    NotConnected,
    ConnectionFailed,
    TcpConnectionOpened,
    CheckingGameVersion,
    Encryption,
    CheckingCsvVersions,
    Authentication,
    InMenus,
    JoiningRoom,
    InRoom,
    InLimbo,
    Connected = TcpConnectionOpened
}
