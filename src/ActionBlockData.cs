/*
 * Stores a block type, tool and item type on the component; GetAsInventoryKey pairs the block and
 * item types and leaves out the tool.
 */
using UnityEngine;

public class ActionBlockData : MonoBehaviour
{
    public World.BlockType blockType;

    public WorldController.SelectedTool tool;

    public PlayerData.InventoryItemType inventoryItemType;

    public PlayerData.InventoryKey GetAsInventoryKey()
    {
        return new PlayerData.InventoryKey(this.blockType, this.inventoryItemType);
    }
}
