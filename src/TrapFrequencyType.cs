using UnityEngine;


/// <summary>
/// Byte trap speeds from ExtraFast at 0 to ExtraSlow at 4; END_OF_ENUM equals 5.
/// </summary>
public enum TrapFrequencyType : byte {
    ExtraFast,
    Fast,
    Normal,
    Slow,
    ExtraSlow,
    END_OF_ENUM,
    Medium = Normal
}
