/*
 * Maps each wearable block type, by its integer value, to the hot-spot numbers that type covers,
 * and answers two yes-or-no questions from that mapping. Every DoesWearableContainHotSpot overload
 * converts its enum arguments to ints and ends in one core method, which indexes the static table
 * by block type and scans the chosen list. Block type 0 skips the table and takes its answer from
 * the CanBlockTypeBeNoneInHotSpot rule. That rule's overloads convert to enums and end in a single
 * switch, which never reads the table. No method here writes to the table after its initializer
 * runs, so queries need no setup and can be made in any order.
 */
using UnityEngine;

/// <summary>
/// Static holder with no instances: every answer depends only on the two arguments and the table,
/// so callers can query it from anywhere without creating or initializing anything first.
/// </summary>
public static class WearableHotSpotsValidity
{

    /// <summary>
    /// An entry's position is the block type's integer value: entry k holds the list for block type
    /// k. Adding, removing or reordering an entry shifts every later mapping, and the null
    /// placeholders only keep later entries at their positions. A null entry means the type covers
    /// no hot spot. Example: the first 38 entries are null, so index 38 holds {1};
    /// DoesWearableContainHotSpot(38, 1) is true and DoesWearableContainHotSpot(38, 2) is false.
    /// Each number is compared with an (int)AnimationHotSpots value, so it must equal that enum's
    /// underlying value.
    /// </summary>
    private static WearableHotSpots[] wearableHotSpots = 
        {
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 1 }),
        new WearableHotSpots(new int[] { 2 }),
        new WearableHotSpots(new int[] { 3 }),
        null,
        new WearableHotSpots(new int[] { 5 }),
        new WearableHotSpots(new int[] { 9 }),
        new WearableHotSpots(new int[] { 6 }),
        new WearableHotSpots(new int[] { 7 }),
        new WearableHotSpots(new int[] { 8 }),
        new WearableHotSpots(new int[] { 31 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null,
        new WearableHotSpots(new int[] { 21, 22, 25, 23, 26, 20 }),
        new WearableHotSpots(new int[] { 17, 14, 11, 10, 12 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 17, 14, 11, 10, 12 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 17, 14, 11, 10, 12 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 17, 14, 11, 10, 12 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 17, 14, 11, 10, 12, 16 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 32 }),
        new WearableHotSpots(new int[] { 33 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 10, 11, 14, 17 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 17 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 14 }),
        new WearableHotSpots(new int[] { 10, 14 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 16, 17, 10 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 16, 17 }),
        new WearableHotSpots(new int[] { 10, 17, 11, 12, 14, 16 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 32 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18 }),
        null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 10 }),
        null, null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 20 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 23 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 21, 22 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 28, 10, 11, 14, 17 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 18 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null,
        new WearableHotSpots(new int[] { 21, 22, 25, 18, 19 }),
        null,
        new WearableHotSpots(new int[] { 32, 21 }),
        null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 21, 22, 25, 18, 19 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        null, null, null, null, null, null, null, null, null, null,
        null,
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 17, 16, 10, 12, 11, 14 }),
        new WearableHotSpots(new int[] { 17, 16, 10, 12, 11, 14 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 21, 22 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21 }),
        new WearableHotSpots(new int[] { 21 }),
        new WearableHotSpots(new int[] { 32 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 10, 11 }),
        new WearableHotSpots(new int[] { 10, 14 }),
        new WearableHotSpots(new int[] { 10, 14 }),
        null, null, null,
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 14 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 28 }),
        null, null, null, null,
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 17 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 10, 14 }),
        null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 12 }),
        null, null, null,
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 10, 17, 11, 16, 12, 14 }),
        new WearableHotSpots(new int[] { 10, 17, 11, 16, 12, 14 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        null, null, null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 10 }),
        null, null,
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 28, 20 }),
        new WearableHotSpots(new int[] { 28, 20 }),
        new WearableHotSpots(new int[] { 10, 14 }),
        null,
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 28, 10, 11, 14, 20, 17 }),
        null, null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 21, 22, 25, 10, 11, 14, 17 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 28, 20 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 21, 22, 23, 25, 26, 18, 30, 13, 3, 17, 20, 9, 10, 11, 12, 14, 15, 16, 19, 32, 33, 7, 8, 2, 1, 31, 5, 6, 4, 29 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 17, 12 }),
        new WearableHotSpots(new int[] { 21, 22 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 17, 16, 10, 12, 11, 14 }),
        new WearableHotSpots(new int[] { 17, 16, 10, 12, 11, 14 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 11 }),
        null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 11 }),
        null,
        new WearableHotSpots(new int[] { 18, 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 20, 13, 3, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 14 }),
        new WearableHotSpots(new int[] { 10, 16, 17, 12, 11, 1 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 10, 11 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 10, 11, 14, 17 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 28 }),
        null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 16, 17 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null,
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 32 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 28, 20 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 24 }),
        null,
        new WearableHotSpots(new int[] { 10 }),
        null, null,
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 17, 12 }),
        new WearableHotSpots(new int[] { 20 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 16 }),
        null,
        new WearableHotSpots(new int[] { 10, 17, 11, 16, 12, 14 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 33 }),
        new WearableHotSpots(new int[] { 17 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 19 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null,
        new WearableHotSpots(new int[] { 10, 17, 11, 16, 12, 14 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 28, 10, 11, 14, 20, 17 }),
        new WearableHotSpots(new int[] { 17, 16, 10, 12, 11, 14 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 10, 16, 17, 12, 14 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 20 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 10, 11, 14, 17 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 28 }),
        null,
        new WearableHotSpots(new int[] { 10, 16, 17, 11 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 23, 26, 20, 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 17, 16, 10, 12, 11, 14 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 10, 14, 11, 17 }),
        new WearableHotSpots(new int[] { 10, 16, 17 }),
        new WearableHotSpots(new int[] { 10, 11, 14, 17 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 11, 10, 17 }),
        new WearableHotSpots(new int[] { 11, 10, 17 }),
        new WearableHotSpots(new int[] { 11, 10, 17 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 23 }),
        new WearableHotSpots(new int[] { 23 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 17, 16, 10, 12, 11, 14, 1, 31 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null,
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 17, 16 }),
        new WearableHotSpots(new int[] { 17, 16 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 10, 11, 16, 17, 14 }),
        new WearableHotSpots(new int[] { 10, 11, 16, 17, 14 }),
        new WearableHotSpots(new int[] { 17, 14, 11, 10, 16 }),
        new WearableHotSpots(new int[] { 21, 22 }),
        new WearableHotSpots(new int[] { 21, 22 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 10, 11, 14, 17 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 33 }),
        new WearableHotSpots(new int[] { 10 }),
        null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 28, 20 }),
        null,
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 10, 11, 14, 17 }),
        null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 21 }),
        new WearableHotSpots(new int[] { 21 }),
        new WearableHotSpots(new int[] { 21 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 20 }),
        new WearableHotSpots(new int[] { 20 }),
        new WearableHotSpots(new int[] { 20 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 17, 12 }),
        new WearableHotSpots(new int[] { 17, 12 }),
        new WearableHotSpots(new int[] { 17, 12 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        null, null, null, null,
        new WearableHotSpots(new int[] { 21 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 11 }),
        null, null, null,
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 21 }),
        new WearableHotSpots(new int[] { 12 }),
        new WearableHotSpots(new int[] { 23 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 32, 18, 19 }),
        new WearableHotSpots(new int[] { 28 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 17, 14, 11, 10, 12 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 10, 17, 11, 16, 12, 14 }),
        new WearableHotSpots(new int[] { 23, 26 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 10, 17, 11, 16, 12, 14 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18, 19 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 10, 14, 12, 17, 11 }),
        new WearableHotSpots(new int[] { 10, 17, 12 }),
        new WearableHotSpots(new int[] { 10, 14, 12, 17 }),
        new WearableHotSpots(new int[] { 10, 14, 12, 17 }),
        new WearableHotSpots(new int[] { 10, 14, 12, 17, 11 }),
        new WearableHotSpots(new int[] { 10, 17, 12 }),
        new WearableHotSpots(new int[] { 10, 14, 12, 17, 11 }),
        new WearableHotSpots(new int[] { 10, 17, 11, 16, 14 }),
        new WearableHotSpots(new int[] { 10, 17, 11, 16, 14 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 28, 10, 11, 14, 12, 17 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 10, 12, 14, 17 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18, 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 10, 16, 17, 11 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 11, 14, 17, 16 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 27 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 5 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 27 }),
        new WearableHotSpots(new int[] { 27 }),
        null,
        new WearableHotSpots(new int[] { 24 }),
        null,
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 23 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10, 11 }),
        new WearableHotSpots(new int[] { 17, 16 }),
        new WearableHotSpots(new int[] { 17, 16, 10, 12, 11, 14, 1 }),
        new WearableHotSpots(new int[] { 28, 14, 20, 16 }),
        new WearableHotSpots(new int[] { 21, 18 }),
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 23 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 1, 2, 5 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 1, 2, 5 }),
        new WearableHotSpots(new int[] { 1, 2 }),
        null, null, null, null,
        new WearableHotSpots(new int[] { 17, 16, 10, 12, 11, 14, 1 }),
        new WearableHotSpots(new int[] { 1, 2, 5, 13, 30, 3, 31, 11 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18 }),
        new WearableHotSpots(new int[] { 16 }),
        null,
        new WearableHotSpots(new int[] { 21, 22, 23, 25, 26, 18, 30, 13, 3, 17, 20, 9, 10, 11, 12, 14, 15, 16, 19, 32, 33, 7, 8, 2, 1, 31, 5, 6, 27, 24, 28, 29, 4 }),
        new WearableHotSpots(new int[] { 17, 12 }),
        new WearableHotSpots(new int[] { 10, 16, 17, 11, 1, 2 }),
        new WearableHotSpots(new int[] { 1, 2, 5, 10, 11 }),
        new WearableHotSpots(new int[] { 1, 2, 5, 31, 17, 11 }),
        new WearableHotSpots(new int[] { 1, 2, 5, 31, 11, 16 }),
        new WearableHotSpots(new int[] { 10, 16, 17, 1, 11, 12 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 2, 16, 10, 1, 11, 5, 3, 4, 29, 13, 30, 17 }),
        new WearableHotSpots(new int[] { 13, 30, 4, 29, 3 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null,
        new WearableHotSpots(new int[] { 28, 10, 11, 17, 14 }),
        new WearableHotSpots(new int[] { 28 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null,
        null, null, null, null,
        new WearableHotSpots(new int[] { 21, 22, 25, 18, 19 }),
        new WearableHotSpots(new int[] { 28 }),
        new WearableHotSpots(new int[] { 28 }),
        null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 10 }),
        new WearableHotSpots(new int[] { 10 }),
        null, null, null, null, null,
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 10, 11, 16, 17, 14 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 33 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 27 }),
        null, null, null,
        new WearableHotSpots(new int[] { 28 }),
        null, null, null, null, null, null, null, null, null, null,
        null, null,
        new WearableHotSpots(new int[] { 17, 16, 10, 1, 11, 14 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 18, 19, 9, 7, 8, 23, 26 }),
        new WearableHotSpots(new int[] { 11 }),
        new WearableHotSpots(new int[] { 16 }),
        new WearableHotSpots(new int[] { 24 }),
        new WearableHotSpots(new int[] { 18 }),
        new WearableHotSpots(new int[] { 10, 14, 12, 17, 11 }),
        new WearableHotSpots(new int[] { 10, 14, 12, 17, 11 }),
        new WearableHotSpots(new int[] { 10, 14, 12, 17, 11 }),
        new WearableHotSpots(new int[] { 19 }),
        new WearableHotSpots(new int[] { 21, 22, 25, 10, 11, 14, 17 }),
        new WearableHotSpots(new int[] { 20 }),
        new WearableHotSpots(new int[] { 20 }),
        new WearableHotSpots(new int[] { 21, 22, 25 }),
        new WearableHotSpots(new int[] { 27 }),
        null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 19 }),
        null, null, null, null, null, null, null, null, null,
        new WearableHotSpots(new int[] { 24 })

        };

    /// <summary>
    /// Wraps one block type's hot-spot list so the table can hold null for types without a list. A
    /// null slot and an instance with an empty list give the same answer, false, for every hot
    /// spot. The only exception is block type 0, which never reaches the table.
    /// </summary>
    public class WearableHotSpots
    {
        /// <summary>
        /// Hot-spot numbers this type covers. Order is not required and duplicates are harmless,
        /// because the lookup only tests membership and stops at the first match. The field is
        /// public and writable, so any change to it alters the answers for that block type from
        /// then on.
        /// </summary>
        public int[] hotSpots;

        /// <summary>
        /// Stores a copy of the caller's array instead of keeping the reference, so the caller can
        /// reuse or change its array afterwards without affecting the stored list. A null argument
        /// fails at the Length read with a NullReferenceException. An empty array gives an empty
        /// list that matches no hot spot.
        /// </summary>
        public WearableHotSpots(int[] newHotSpots)
        {
            // The destination is sized to the source, so the loop below fills every slot; a
            // three-number source gives a three-slot list.
            hotSpots = new int[newHotSpots.Length];
            // Copies element by element. The elements are ints, so the new array shares nothing
            // with the source once the loop ends.
            for (int i = 0; i < newHotSpots.Length; i++)
            {
                // Keeps each number at the same position as in the source. Position does not
                // affect the membership answer, only how early the scan finds a match.
                hotSpots[i] = newHotSpots[i];
            }
        }
    }

    /// <summary>
    /// Entry point for callers holding both values as enums. Both are cast to int and handed to the
    /// core int-pair method, so this overload adds no rules of its own. A match needs the hot
    /// spot's underlying enum value to equal a number stored in the block type's table entry.
    /// </summary>
    public static bool DoesWearableContainHotSpot(World.BlockType wearableBlockType, AnimationHotSpots animationHotSpot)
    {
        // Casting to int keeps the enum's underlying value unchanged, so for the table this call
        // is the same as passing those integers directly.
        return DoesWearableContainHotSpot((int)wearableBlockType, (int)animationHotSpot);
    }

    /// <summary>
    /// Overload for callers that already hold a raw hot-spot number, for example one read from
    /// another entry's list. Only the block type needs converting to reach the core method.
    /// </summary>
    public static bool DoesWearableContainHotSpot(World.BlockType wearableBlockType, int hotSpotIndex)
    {
        // Any BlockType value converts; values past the end of the table are handled by the core
        // method's length check and give false.
        return DoesWearableContainHotSpot((int)wearableBlockType, hotSpotIndex);
    }

    /// <summary>
    /// Overload for callers that hold the block type as a plain index into the table but name the
    /// hot spot with the enum.
    /// </summary>
    public static bool DoesWearableContainHotSpot(int wearableBlockTypeIndex, AnimationHotSpots animationHotSpot)
    {
        // Only the hot spot is converted, to its underlying int, before going to the core method.
        return DoesWearableContainHotSpot(wearableBlockTypeIndex, (int)animationHotSpot);
    }

    /// <summary>
    /// Core membership test that every other DoesWearableContainHotSpot overload reaches. It
    /// returns true when the block type's table entry lists hotSpotIndex. It returns false for an
    /// index past the end of the table, for a null entry, or for a list without that number. Block
    /// type 0 is the exception: its answer comes from CanBlockTypeBeNoneInHotSpot and not from the
    /// table.
    /// </summary>
    public static bool DoesWearableContainHotSpot(int wearableBlockTypeIndex, int hotSpotIndex)
    {
        // Type 0 is handled before the table is read, so table entry 0 has no effect on any
        // answer. The result is the none-rule: false for the eight hot spots in
        // CanBlockTypeBeNoneInHotSpot's switch and true for every other number. For example, type
        // 0 with a hot spot outside those eight returns true even though entry 0 is null.
        if (wearableBlockTypeIndex == 0)
        {
            // The int pair goes to the int overload of CanBlockTypeBeNoneInHotSpot, which casts
            // both values back to enums before the switch decides. Since the type is known to be 0
            // here, only the hot spot affects the result.
            return CanBlockTypeBeNoneInHotSpot(wearableBlockTypeIndex, hotSpotIndex);
        }
        // The length test turns indexes past the end into false instead of an exception, so block
        // type values beyond the table size cover nothing. Block type values must be non-negative:
        // a negative one satisfies this comparison, and the indexing below throws
        // IndexOutOfRangeException.
        if (wearableHotSpots != null && wearableHotSpots.Length > wearableBlockTypeIndex)
        {
            // Null entries are the table's placeholders for types without hot spots; this check
            // turns them into false instead of a NullReferenceException. The second check covers a
            // hotSpots field set to null after construction. The constructor itself always assigns
            // an array or throws.
            if (wearableHotSpots[wearableBlockTypeIndex] != null && wearableHotSpots[wearableBlockTypeIndex].hotSpots != null)
            {
                // Linear scan of the chosen list. Lists in the table are short: most hold one
                // number and the longest names each of 1 through 33 once, so a call costs at most
                // a few dozen comparisons.
                for (int i = 0; i < wearableHotSpots[wearableBlockTypeIndex].hotSpots.Length; i++)
                {
                    // Exact integer equality with no ranges or wildcards. Example: for entry {21,
                    // 22, 25} and hotSpotIndex 22, the first comparison fails and the second
                    // matches, returning true. With hotSpotIndex 23 all three fail and the method
                    // ends with false.
                    if (wearableHotSpots[wearableBlockTypeIndex].hotSpots[i] == hotSpotIndex)
                    {
                        // Returns on the first match, so a number listed twice in one entry gives
                        // the same answer as if it were listed once.
                        return true;
                    }
                }
            }
        }
        // Reached for out-of-range indexes, null entries and lists without the number. All three
        // mean the type does not cover that hot spot.
        return false;
    }

	/// <summary>
	/// Core rule that the other CanBlockTypeBeNoneInHotSpot overloads reach, and that
	/// DoesWearableContainHotSpot uses for block type 0. It returns false only when the block
	/// type's integer value is 0 and the hot spot is one of the eight cases below; every other
	/// combination returns true. It never reads the wearable table, so what a type lists there does
	/// not change this answer.
	/// </summary>
	public static bool CanBlockTypeBeNoneInHotSpot(World.BlockType wearableBlockType, AnimationHotSpots animationHotSpot)
    {
        // The block type is compared by its integer value. For every non-zero type the switch is
        // skipped and the method returns true for any hot spot, including numbers that no
        // AnimationHotSpots member has.
        if ((int)wearableBlockType == 0)
        {
            // An int cast to AnimationHotSpots that matches no named member still reaches this
            // switch. It matches no label and goes to default, so it is treated like any other hot
            // spot outside the eight.
            switch (animationHotSpot)
            {
                // These eight labels share one return. Adding or removing a label changes which
                // hot spots give false for type 0. It also flips DoesWearableContainHotSpot's
                // answer for type 0 on that hot spot, because that method reuses this result.
                case AnimationHotSpots.Face:
                case AnimationHotSpots.Eyebrows:
                case AnimationHotSpots.Eyeballs:
                case AnimationHotSpots.Mouth:
                case AnimationHotSpots.Torso:
                case AnimationHotSpots.TopArm:
                case AnimationHotSpots.BottomArm:
                case AnimationHotSpots.Legs:
                    // Example: type 0 with Torso reaches this return and gives false. Type 0 with
                    // a hot spot not named in these cases goes to default and ends at the final
                    // return with true.
                    return false;
                // Default leaves the switch without returning, so the method's last line decides
                // the result for all unlisted hot spots.
                default:
                    break;
            }
        }
		// Shared exit for every non-zero block type, and for type 0 with any hot spot outside the
		// eight cases.
		return true;
	}

	/// <summary>
	/// Converts only the block type and calls the int-pair overload. That overload casts both
	/// values to enums and calls the core rule, so this takes two calls and never comes back into
	/// this method.
	/// </summary>
	public static bool CanBlockTypeBeNoneInHotSpot(World.BlockType wearableBlockType, int hotSpotIndex)
	{
		// The int produced here is the same value the cast back to BlockType restores, so no
		// information is lost across the two conversions.
		return CanBlockTypeBeNoneInHotSpot((int)wearableBlockType, hotSpotIndex);
	}

	/// <summary>
	/// Accepts a plain block type index with an enum hot spot. The hot spot is changed to its
	/// underlying int so the int-pair overload can take both.
	/// </summary>
	public static bool CanBlockTypeBeNoneInHotSpot(int wearableBlockTypeIndex, AnimationHotSpots animationHotSpot)
	{
        // Goes to the int-pair overload and not straight to the core rule. That overload casts
        // both values back to enums, so the result equals calling the core rule with the original
        // enum.
        return CanBlockTypeBeNoneInHotSpot(wearableBlockTypeIndex, (int)animationHotSpot);
		
	}

	/// <summary>
	/// Int-pair entry point, and the one DoesWearableContainHotSpot calls for block type 0. It
	/// casts both numbers to their enums. C# allows casting any int to an enum, so out-of-range
	/// values do not throw here and miss every case label.
	/// </summary>
	public static bool CanBlockTypeBeNoneInHotSpot(int wearableBlockTypeIndex, int hotSpotIndex)
	{
        // Only this overload calls the enum-pair rule directly, so every int-based path ends in
        // the same switch. The enum-pair method does not call any overload, which keeps this chain
        // of calls from looping.
        return CanBlockTypeBeNoneInHotSpot((World.BlockType)wearableBlockTypeIndex, (AnimationHotSpots)hotSpotIndex);
	}


}
