/// <summary>
/// Byte-sized verbs for what is done to an item, from Store at 0 to Move at 5.
/// </summary>
public enum ItemActionVerb : byte {
    Store,
    Pick,
    Trade,
    Trash,
    Drop,
    Move
}
