using UnityEngine;

/// <summary> What the player asks of the open minimap in one frame: zoom in (1), out (-1) or not (0), and pan </summary>
public class MiniMapInput
{
    public readonly int zoom;
    public readonly Vector2 pan;

    public MiniMapInput(PlayerActionKey keys)
    {
        if (keys == null)
            return;
        if (keys.zoomIn != null && keys.zoomIn.WasPressed)
            zoom = 1;
        else if (keys.zoomOut != null && keys.zoomOut.WasPressed)
            zoom = -1;
        if (keys.move != null)
            pan = keys.move.Value;
    }
}

// Scripts of the map screens (UnitPlayer names it)
namespace UI.Map
{
}
