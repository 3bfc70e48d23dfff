/*
 * Keeps the sprites assigned to room tiles of one content type, at most one entry per tile
 * coordinate. SetSpritesFromEditor adds, replaces or clears entries from the editor. Update prunes
 * entries that no longer match the game room map. The tiles property copies the list in and out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class SpritedTile
{
    public int x;
    public int y;
    public Sprite sprite;
}

public class RoomSpriteMap
{
    private List<SpritedTile> _tiles = new List<SpritedTile>();
    private TileContentType typeMask;

    public RoomSpriteMap(TileContentType typeMask)
    {
        this.typeMask = typeMask;
    }

    /// <summary>
    /// Both accessors copy, so callers cannot change the internal list through the array they get
    /// or give; null sets an empty list.
    /// </summary>
    public SpritedTile[] tiles
    {
        get => _tiles.ToArray();
        set
        {
            if (value == null)
                _tiles = new List<SpritedTile>();
            else
                _tiles = new List<SpritedTile>(value);
        }
    }

    /// <summary>
    /// A non-null sprite replaces the sprite at each tile's coordinate or adds a new entry, keeping
    /// one entry per coordinate. A null sprite removes the entry if one exists.
    /// </summary>
    public void SetSpritesFromEditor(EditorTile[] listTilesToSet, Sprite sprite)
    {
        foreach (EditorTile tile in listTilesToSet)
        {
            SpritedTile spriteTile = GetTile(tile.x, tile.y);
            
            if(sprite != null) // add
            {
                if (spriteTile != null) // если уже есть тайл, меняем для него спрайт
                    spriteTile.sprite = sprite;
                else // добавляем
                    _tiles.Add(new SpritedTile {x = tile.x, y = tile.y, sprite = sprite});
            }
            else // remove
            {
                if(spriteTile != null)
                    _tiles.Remove(spriteTile);
            }
           
        }
    }

    /// <summary>
    /// Обновить данные по спрайтам тайлов, с учетом игровых данных,
    /// обр - для стен пересчитывается флаг нижнего расположения
    /// </summary>
    /// <param name="map"></param>
    public void Update(RoomMap map)
    {
        // An entry survives only when the room map has a tile at its coordinate that holds content
        // of this map's type.
        const TileContentType isWallMask = TileContentType.BackWall | TileContentType.FrontWall;
        var newTiles = new List<SpritedTile>();
        foreach (var tile in _tiles)
        {
            RoomTile roomTile = map.GetTile(tile.x, tile.y);
            if (roomTile != null)
            {
                TileContent roomTileContent = roomTile.GetContentOfType(typeMask);
                if (roomTileContent != null)
                {
                    // Non-wall maps keep every such entry, and walls keep only lower ones.
                    // Example: a FrontWall map over FrontWall content with isLower false drops the
                    // tile, while the same content with isLower true keeps it.
                    if ((typeMask & isWallMask) == 0 || (typeMask & roomTileContent.type) == 0 || roomTileContent.isLower)
                    {
                        newTiles.Add(tile);
                    }
                }
            }
        }

        // The filtered list replaces the old one, so dropped sprites are lost.
        _tiles = newTiles;
    }

    private SpritedTile GetTile(int x, int y)
    {
        foreach (SpritedTile tile in _tiles)
        {
            if (tile.x == x && tile.y == y)
                return tile;
        }

        return null;
    }
}
