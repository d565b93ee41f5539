// Stand-in for DOTween (DG.Tweening): MainMenuDailyBonusButton only names the namespace in a using directive and calls nothing from it.
namespace DG.Tweening
{
    public static class DOTween { }
}
