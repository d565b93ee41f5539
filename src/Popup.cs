/*
 * Names each popup kind, from currency and space warnings to account and purchase dialogs.
 */
using UnityEngine;

public enum Popup
{
    NotEnoughDiamonds,
    NotEnoughSpace,
    BuyPack,
    RandomPack,
    Message,
    PersonalSelectName,
    PersonalSetRecoveryEmail,
    PersonalLogin,
    PersonalSendRecovery,
    ButtonPopup,
    BuyVIP,
    // Names other screens use for the not-enough-gems popup
    BuyGems = NotEnoughDiamonds,
    NotEnoughGems = NotEnoughDiamonds
}
