/*
 * Byte outcomes of using an item amount: not enough, invalid amount, or success.
 */
using UnityEngine;

public enum UseResult : byte
{
    NotEnough,
    InvalidAmount,
    Success,
    NotSuffiecientGems = NotEnough
}
