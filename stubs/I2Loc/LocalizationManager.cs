// Stand-in for I2 Localization (I2.Loc): SimpleBubble only names the namespace in a using directive and calls nothing from it.
namespace I2.Loc
{
    public static class LocalizationManager { }
}
