using UnityEngine;

/// <summary>
/// Two authority levels, with WorldOwner ranked above Basic.
/// </summary>
public enum PlayerAuthorityLevel
{
    Basic,
    WorldOwner,
    Normal = Basic
}
