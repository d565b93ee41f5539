/*
 * Lists the outcomes of checking whether a finished trade leaves either trader without enough
 * inventory space or holding too much.
 */
using UnityEngine;

public enum AfterTradeIllegalState
{
    NoProblem,
    StarterHasNotEnoughSpace,
    PartnerHasNotEnoughSpace,
    BothPlayersNotEnoughSpace,
    StarterWouldHaveTooMuch,
    PartnerWouldHaveTooMuch,
    BothPlayersWouldHaveTooMuch
}
