// Stand-in for Demigiant DOTween (DG.Tweening). The game's only reference is a `using DG.Tweening;` line in a script
// that calls nothing of it, so this declares the namespace and its central class, with no members.
namespace DG.Tweening
{
    public static class DOTween { }
}
