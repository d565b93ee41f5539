using UnityEngine;

/// <summary>
/// Jump styles a player can use, with Normal at 0.
/// </summary>
public enum PlayerJumpMode
{
    Normal,
    Double,
    LongJump,
    Parachute,
    Rocket,
    ContinuousJumping
}
