// Stand-in for Unity's CanvasScaler (UnityEngine.UI): the game only looks it up to find the canvas root; it holds
// no settings here.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : EventSystems.UIBehaviour
    {
    }
}
