// Stand-in for PolyAndCode's Recyclable Scroll Rect (PolyAndCode.UI). The game's only reference is a
// `using PolyAndCode.UI;` line in a script that calls nothing of it, so this declares the namespace with the
// library's cell marker interface.
namespace PolyAndCode.UI
{
    public interface ICell { }
}
