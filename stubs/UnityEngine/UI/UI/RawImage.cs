// Stand-in for Unity's RawImage (UnityEngine.UI): the game only sets its colour (Graphic).
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
    }
}
