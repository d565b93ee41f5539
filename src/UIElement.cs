/// <summary>
/// Names user interface element kinds, grouped as popups and menus, planet and world pieces, login
/// and social content, and shop entries.
/// </summary>
public enum UIElement
{
    Popup,
    MenuContents,
    HelperBubble,

    ButtonOrange,

    PlanetButton,
    EnterWorldGroup,
    WorldDetails,
    PlanetSmall,

    LoginContents,
    SocialContents,

    ShopMainCategory,
    ShopItem,
    ShopSubItem
}
