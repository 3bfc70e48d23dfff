using System.Collections.Generic;

/// <summary> A tile of a room map (room coordinates) and what lies on it. Removed contents leave null slots. </summary>
public class RoomTile
{
    private static readonly TileContent[] NoContent = new TileContent[0];

    public readonly int x;
    public readonly int y;
    public TileContent[] content;

    public RoomTile(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public void AddContent(TileContent tc)
    {
        content = ArrayHelper.Add(content, tc);
    }

    /// <summary> The first content whose type is in the mask, or null </summary>
    public TileContent GetContentOfType(TileContentType typeMask)
    {
        if (content == null)
            return null;
        foreach (TileContent tc in content)
        {
            if (tc != null && (tc.type & typeMask) != 0)
                return tc;
        }
        return null;
    }

    /// <summary> Every content whose type is in the mask (an empty array if none) </summary>
    public TileContent[] GetAllContentOfType(TileContentType typeMask)
    {
        if (content == null)
            return NoContent;
        List<TileContent> found = null;
        foreach (TileContent tc in content)
        {
            if (tc == null || (tc.type & typeMask) == 0)
                continue;
            if (found == null)
                found = new List<TileContent>();
            found.Add(tc);
        }
        return found == null ? NoContent : found.ToArray();
    }

    public bool IsContentOfType(TileContentType typeMask)
    {
        return GetContentOfType(typeMask) != null;
    }

    /// <summary> Whether the lowest row of a back wall stands on the tile </summary>
    public bool isBackBaseWall
    {
        get
        {
            TileContent wall = GetContentOfType(TileContentType.BackWall);
            return wall != null && wall.isBase;
        }
    }
}
