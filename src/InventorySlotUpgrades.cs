/*
 * Keeps a static list of slot-count tiers and their gem prices in the order they were added. For a
 * current slot count, it answers whether a larger tier exists, what that tier is and what it
 * costs. All three lookups take the first entry whose slot count is greater than the current one,
 * so tiers must be added in ascending order for that entry to be the next tier.
 */
using System.Collections.Generic;

public static class InventorySlotUpgrades {

    private static List<KeyValuePair<short, int>> upgradesList = new List<KeyValuePair<short, int>>();


    public static void AddUpgradeItem(short slotAmount, int priceInGems) {
        upgradesList.Add(new KeyValuePair<short, int>(slotAmount, priceInGems));
    }

	public static void ClearSlotUpgrades() {
		upgradesList.Clear();
	}

    /// <summary>
    /// returns true if there are more upgrades available based on given currentSlotCount
    /// </summary>
    public static bool IsThereUpgradeLevelAvailable(short currentSlotCount) {
        bool upgradeIsPossible = false;
        for (int i = 0; i < upgradesList.Count; i++) {
            if (upgradesList[i].Key > currentSlotCount) {
                upgradeIsPossible = true;
                break;
            }
        }
        return upgradeIsPossible;
    }

    /// <summary>
    /// returns next level slot count after upgrade based on given currentSlotCount
    /// </summary>
    public static short GetNewSlotCountAfterUpgrade(short currentSlotCount) {
        short newSlotCount = 0;
        for (int i = 0; i < upgradesList.Count; i++) {
            // With tiers (10,0), (20,100) and (30,250) and a current count of 20, the loop stops
            // at 30. At 30 or more, no entry qualifies and the method returns 0.
            if (upgradesList[i].Key > currentSlotCount) {
                newSlotCount = upgradesList[i].Key;
                break;
            }
        }
        return newSlotCount;
    }

    /// <summary>
    ///  returns price of the next upgrade based on given currentSlotCount
    /// </summary>
    public static int GetUpgradePriceInGems(short currentSlotCount) {
        int priceInGems = 0;
        for (int i = 0; i < upgradesList.Count; i++) {
            if (upgradesList[i].Key > currentSlotCount) {
                // Returns 0 when no larger tier exists, which is the same as a free tier, so call
                // IsThereUpgradeLevelAvailable first.
                priceInGems = upgradesList[i].Value;
                break;
            }
        }
        return priceInGems;
    }

    public static short GetSlotCountAtStart() {
        if (upgradesList.Count > 0) {
            return upgradesList[0].Key;
        }
        // Falls back to 10 slots when no tiers are loaded; otherwise the first tier added is the
        // starting count.
        return 10;
    }
}
