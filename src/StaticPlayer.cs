/// <summary>
/// Keeps the current player's session state in static fields shared across the game: a name, an
/// email string, a network-ok flag that starts true, and the player data. Assigning non-null player
/// data notifies every listener registered through the add method, then reports the gem amount;
/// assigning null notifies nobody. ClearStaticPlayer resets only the name and the backing field. It
/// raises no notification and leaves the listeners, email and theRealPlayername unchanged.
/// </summary>
public delegate void PlayerDataChanged();

public static class StaticPlayer
{
    public static string playerName = "DEFAULT";
    static bool adminWantsToGoThroughDoors = false;

    private static bool IsNetworkConnectionOK = true;

    public static void SetNetworkConnectionState(bool isOK) { IsNetworkConnectionOK = isOK; }

    public static bool NetworkIsOk() { return IsNetworkConnectionOK; }

    private static event PlayerDataChanged dataChanged;
    private static PlayerData _playerData = null;
    public static string email = string.Empty;
    public static string theRealPlayername = string.Empty;
    public static string reportToKeep = string.Empty; // the admin's open report list, kept while warping to a report
    public static PlayerData playerData
    {
        get { return _playerData; }
        set
        {
            _playerData = value;
            if (_playerData != null)
            {
                CallPlayerDataChanged();
                DeltaDNAHelper.Instance.SendLoginGems(_playerData.GetGemAmount());
            }
        }
    }

    public static void AddListernerForPlayerDataChanged(PlayerDataChanged  listenerToAdd)
    {
        dataChanged += listenerToAdd;
    }
    public static void RemoveListernerFromPlayerDataChanged(PlayerDataChanged  listenerToRemove)
    {
        dataChanged -= listenerToRemove;
    }
    public static void CallPlayerDataChanged()
    {
        dataChanged?.Invoke();
    }

    public static void ClearStaticPlayer()
    {
        playerName = "DEFAULT";
        _playerData = null;
    }
}
