/*
 * Sorts inventory keys by item type first, in reverse of the enum's natural order. Keys of the
 * same type are then ordered by block type name. Block entries get an extra split before the name:
 * whether ConfigData reports a collider for the block type.
 */
using System.Collections.Generic;

public class MyInventoryKeyOrderingClass : IComparer<PlayerData.InventoryKey> {

    public MyInventoryKeyOrderingClass() {
    }

    public int Compare(PlayerData.InventoryKey x, PlayerData.InventoryKey y) {

        // Negating CompareTo reverses the order, so the item type with the larger enum value sorts
        // first.
        int compareResult = -x.itemType.CompareTo(y.itemType);
        if (compareResult == 0) {
            if (x.itemType == PlayerData.InventoryItemType.Block) {
                
                // bool.CompareTo puts false before true, so blocks that have no collider come
                // before blocks that do.
                int compareResult2 = ConfigData.DoesBlockHaveCollider(x.blockType).CompareTo(ConfigData.DoesBlockHaveCollider(y.blockType));
                if (compareResult2 == 0) {
                    // string.CompareTo uses a culture-sensitive comparison of the enum names, not
                    // their numeric values.
                    return x.blockType.ToString().CompareTo(y.blockType.ToString());
                } else {
                    return compareResult2;
                }
            } else {
                return x.blockType.ToString().CompareTo(y.blockType.ToString());
            }
        } else {
            return compareResult;
        }
    }
}
