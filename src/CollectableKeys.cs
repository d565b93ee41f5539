/// <summary>
/// Byte keys naming the fields of a collectable, such as ID, block type, amount, position and gem
/// data; ENDVALUE equals 8, the field count.
/// </summary>
public enum CollectableKeys : byte {
    CollectableIDKey,
    BlockTypeKey,
    AmountKey,
    InventoryTypeKey,
    PosXKey,
    PosYKey,
    IsGemKey,
    GemType,
    ENDVALUE
}
