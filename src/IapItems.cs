/*
 * Holds the in-app purchase catalogue in one static dictionary that maps each category name to its
 * items, in the order they were added. Items are added one at a time, read back as a whole, per
 * category or by store ID within a category, and removed all together by ClearItems.
 */
using System.Collections.Generic;

public static class IapItems {

    private static Dictionary<string, List<IapItem>> items = new Dictionary<string, List<IapItem>>();


    public struct IapItem {
        public iapId id;
        public int buyAmount;
        public int getExtra;
        public string storeID;
        public string category;

        public IapItem(iapId iapid, string storeID, string category, int amount, int extra) {
            id = iapid;
            buyAmount = amount;
            getExtra = extra;
            this.storeID = storeID;
            this.category = category;
        }
    }

    public static void AddNewItem(iapId iapid, string storeID, string category, int amount, int extra) {
        if (items.ContainsKey(category)) {
            // The first item of a new category creates its list. There is no duplicate check, so
            // adding the same store ID twice keeps both entries and lookups return the earlier
            // one.
            items[category].Add(new IapItem(iapid, storeID, category, amount, extra));
        } else {
            items.Add(category, new List<IapItem>());
            items[category].Add(new IapItem(iapid, storeID, category, amount, extra));
        }
    }

    public static void ClearItems()
    {
        items.Clear();
    }
    public static Dictionary<string, List<IapItem>> GetFullIAPList() {
        // Returns the live dictionary, not a copy, so changes made through it change the catalogue
        // itself.
        return items;
    }

    public static List<IapItem> GetIAPCategoryList(string category) {
        // Indexes the dictionary directly, so a category that was never added throws
        // KeyNotFoundException.
        return items[category];
    }

    public static IapItem GetIAPFromCategory(string category, string productID) {
        if (items.ContainsKey(category)) {
            for (int i = 0; i < items[category].Count; i++) {
                if (items[category][i].storeID.CompareTo(productID)==0) {
                    return items[category][i];
                }
            }
        }
        // This is the not-found result: an empty storeID, -1 amounts and AdReward01 as the id.
        // Test storeID or buyAmount, not id, to detect it.
        return new IapItem(iapId.AdReward01, string.Empty, string.Empty, -1, -1);
    }
}
