/*
 * Names each daily bonus roll slot as a byte, in a regular group and a VIP group.
 */
using UnityEngine;

public enum DailyBonusRollId : byte
{
    RegularGems1,
    RegularGems2,
    RegularGems3,
    RegularGems4,
    RegularItem1,
    RegularItem2,
    RegularItem3,
    RegularItem4,
    RegularItem5,
    VipGems1,
    VipGems2,
    VipGems3,
    VipGems4,
    VipItem1,
    VipItem2,
    VipItem3,
    VipItem4,
    VipItem5,
    /// <summary>
    /// Equals 18. Regular entries take 0 to 8 and VIP entries 9 to 17, so each VIP slot is its
    /// regular counterpart plus 9.
    /// </summary>
    LAST_ENUM
};
