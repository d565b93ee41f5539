/// <summary>
/// Byte IDs for the tool a player holds: none at 0 or the wrench at 1.
/// </summary>
public enum PlayerTool : byte {
    NoTool        = 0,
    WrenchTool  = 1
}
