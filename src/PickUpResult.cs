/// <summary>
/// Byte outcomes of picking up an item, from full stack or no space to partial, all, or not
/// allowed.
/// </summary>
public enum PickUpResult : byte
{
    StackFull,
    NoSpace,
    Partial,
    All,
    NotAllowed,
    None,
    NotEnough
}
