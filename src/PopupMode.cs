/// <summary>
/// Byte button layouts for a popup, fixed from JustAction at 0 to OkAndCancelAndClose at 4.
/// </summary>
public enum PopupMode : byte {
    JustAction      = 0,
    JustClose       = 1,
    OkAndCancel     = 2,
    ActionAndClose  = 3,
    OkAndCancelAndClose   = 4,
    // Names other screens use for the same layouts.
    Action          = JustAction,
    Ok              = JustAction,
    YesNo           = OkAndCancel,
    YESNO           = OkAndCancel,
    TwoButtons      = OkAndCancel,
    TwoActions      = OkAndCancel,
    BuyMoreGems     = OkAndCancel,
    GemShopAndAction = OkAndCancel
}
