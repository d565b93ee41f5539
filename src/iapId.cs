/// <summary>
/// Byte IDs of purchasable products, fixed at 0 to 10: one ad reward, five gem packs and five VIP
/// packs.
/// </summary>
public enum iapId : byte {
    AdReward01  = 0, //Ad Reward
    Gems01      = 1,
    Gems02      = 2,
    Gems03      = 3,
    Gems04      = 4,
    Gems05      = 5,
    Vip01       = 6,
    Vip02       = 7,
    Vip03       = 8,
    Vip04       = 9,
    Vip05       = 10,
    StarterPack = 11,
    VipTime24hPack   = Vip01,
    VipTime1yearPack = Vip05
}
