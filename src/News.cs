/// <summary>
/// Kinds of news entry, with fixed values from Link at 0 to Flip at 2.
/// </summary>
public enum News {
    Link    = 0,
    Popup   = 1,
    Flip    = 2
}
