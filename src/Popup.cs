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
    BuyVIP
}
