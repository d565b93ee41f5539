using UnityEngine;

/// <summary>
/// Contract for a reserved spot holding a closed flag, a player-present flag, a player ID and an
/// alternate-sprite flag.
/// </summary>
public interface IReservedPosition
{
    /// <summary>
    /// Each state has a paired setter and getter; the contract does not link the flags to one
    /// another.
    /// </summary>
    void SetIsClosed(bool newValue);
    bool GetIsClosed();
    void SetIsPlayerIn(bool newValue);
    bool GetIsPlayerIn();
    void SetPlayerId(string newValue);
    string GetPlayerId();
    void SetUseAnotherSprite(bool newValue);
    bool GetUseAnotherSprite();
}
