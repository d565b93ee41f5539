/*
 * Outcomes of checking whether an item pack fits a player's inventory.
 */
using UnityEngine;

public enum ItemPackFitResult
{
    Ok,
    NotEnoughSpace,
    WouldHaveTooMuch,
    ItemNotAllowed,
    FITS = Ok
}
