/*
 * Builds a padded tile grid for one room and derives, from the floor shape, the wall, border,
 * corner, collider, shadow, frame and black-fill content placed on each tile. The grid covers the
 * floor rectangle plus margin tiles on every side, and each RoomTile keeps room-local coordinates
 * where the floor starts at (0, 0); GetTile and the Set and Delete methods turn those into array
 * indices by adding margin. FindFloor has to come before most other Find methods, because IsEmpty
 * counts a tile as solid only when it holds Floor content, or an extra type the caller names. Some
 * passes also read what earlier ones wrote: FindFrontWalls, and FindBorders and FindCorners with
 * the Default purpose, look for BackWall content, and FindBlackTiles looks for Lower borders. The
 * Delete methods null out slots in a tile's content array instead of shrinking it, so the loops
 * here that walk a content array skip null entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Enumerating a RoomMap yields every tile of the padded grid, margin included, column by column.
/// </summary>
public class RoomMap : System.Collections.Generic.IEnumerable<RoomTile>
{
    /// <summary>
    /// Padding tiles on each side of the floor. It sizes the array in the constructor and is added
    /// to every room-local coordinate before indexing map, so with 24 the local tile (0, 0) sits at
    /// map[24, 24].
    /// </summary>
    public int margin = 24;

    /// <summary>
    /// Floor rectangle size in tiles. GetFloorTexPixels and GetFloorTiles scan only this area.
    /// </summary>
    private int _floorWidth;
    private int _floorHeight;

    /// <summary>
    /// Array dimensions: floor size plus margin on both sides, e.g. a 10 by 8 floor with margin 24
    /// gives 58 by 56.
    /// </summary>
    private int _fullWidth;
    private int _fullHeight;

    /// <summary>
    /// Indexed [x, y] in array space. Every element is created in the constructor, so no entry is
    /// null.
    /// </summary>
    private RoomTile[,] map;

    public RoomMap(Rect roomRect)
    {
        // The cast truncates, so a rect width of 10.9 gives 10 floor columns.
        _floorWidth = (int)roomRect.width;
        _floorHeight = (int)roomRect.height;

        _fullWidth = _floorWidth + margin * 2;
        _fullHeight = _floorHeight + margin * 2;
        
        map = new RoomTile[_fullWidth, _fullHeight];

        // Each tile stores local coordinates, so array column 0 holds local x = -24 and the
        // floor's first column is local x = 0.
        for(int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
                map[x, y] = new RoomTile(x - margin, y - margin);
    }

    /// <summary>
    /// Puts Border content on each non-solid tile for every side that touches a solid neighbor.
    /// With the Default purpose, BackWall tiles count as solid as well as Floor tiles, so borders
    /// wrap both; any other purpose sees only floor. Lower, Right and Left borders carry the
    /// BackWall entry of the neighbor they face, while Upper borders never carry one. A tile can
    /// collect up to four borders.
    /// </summary>
    public void FindBorders(ContentPurpose purpose)
    {
        var checkContent = TileContentType.None;
        if (purpose == ContentPurpose.Default)
            checkContent = TileContentType.BackWall;

        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                // Skips solid tiles, so only the ring of open tiles around the solid area is
                // marked.
                if (!IsEmpty(x, y, checkContent)) continue;

                var tile = map[x, y];
                // A solid tile at y - 1 puts the border on this tile's lower side.
                if (!IsEmpty(x, y - 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Border(RoomBorderOrientation.Lower, purpose, GetWall(x, y-1)));
                }
                 
                if (!IsEmpty(x, y + 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Border(RoomBorderOrientation.Upper, purpose, null));
                }

                if (!IsEmpty(x + 1, y, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Border(RoomBorderOrientation.Right, purpose, GetWall(x + 1, y)));
                }

                if (!IsEmpty(x - 1, y, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Border(RoomBorderOrientation.Left, purpose, GetWall(x - 1, y)));
                }
            }
    }

    /// <summary>
    /// Marks an L of BackWall tiles without looking at floor content. It runs along the row one
    /// past the floor's top edge, from array column 0 to the column one past the right edge, then
    /// down that column to array row 0. Both runs include the left and bottom margin, and the tile
    /// where they meet gets both a Left and a Right back wall.
    /// </summary>
    public void FindBackWalls(bool basement = false)
    {
        // Array index of local x = floor width; for a 10-wide floor with margin 24 that is 34.
        var xMax = _fullWidth - margin;
        var yMax = _fullHeight - margin;
        for (int x = xMax; x >= 0; x--)
        {
            // The first argument is the array row index yMax, not a local y.
            map[x, yMax].AddContent(TileContent.BackWall(yMax, RoomBorderOrientation.Left));
            if(basement)
                map[x, yMax].AddContent(TileContent.Basement(RoomBorderOrientation.Upper));
        }

        for (int y = yMax; y >= 0; y--)
        {
            map[xMax, y].AddContent(TileContent.BackWall(y, RoomBorderOrientation.Right));
            if (basement)
                map[xMax, y].AddContent(TileContent.Basement(RoomBorderOrientation.Right));
        }
    }

    /// <summary>
    /// Adds FrontWall content where a floor tile meets a tile that is neither floor nor back wall.
    /// When the floor lies above or to the right, the entry goes on that floor tile, as Lower or
    /// Left, and basement content goes with it. When the floor lies below or to the left, the entry
    /// goes on the non-floor tile itself, as Upper or Right, with no basement content. Each entry
    /// receives the non-floor tile's array row y.
    /// </summary>
    public void FindFrontWalls(bool basement = false)
    {
        for (int x = 0; x < _fullWidth; x++)
        {
            for (int y = 0; y < _fullHeight; y++)
            {
                // Floor and BackWall tiles are skipped, so the back wall L from FindBackWalls gets
                // no front walls and has to exist before this runs.
                if (!IsEmpty(x, y, TileContentType.BackWall)) continue;
                
                // IsEmpty reports out-of-range cells as empty, so a neighbor that is not empty
                // always lies inside the array and map[x, y + 1] cannot go out of bounds.
                if (!IsEmpty(x, y+1))
                {
                    map[x, y + 1].AddContent(TileContent.FrontWall(y, RoomBorderOrientation.Lower));
                    if(basement)
                        map[x, y + 1].AddContent(TileContent.Basement(RoomBorderOrientation.Lower));
                }

                if (!IsEmpty(x, y - 1))
                {
                    map[x, y].AddContent(TileContent.FrontWall(y, RoomBorderOrientation.Upper));
                }

                if (!IsEmpty(x-1, y))
                {
                    map[x, y].AddContent(TileContent.FrontWall(y, RoomBorderOrientation.Right));
                }

                if (!IsEmpty(x + 1, y))
                {
                    map[x + 1, y].AddContent(TileContent.FrontWall(y, RoomBorderOrientation.Left));
                    if (basement)
                        map[x + 1, y].AddContent(TileContent.Basement(RoomBorderOrientation.Left));
                }

            }
        }
    }

    /// <summary>
    /// Builds floor colliders in two passes over non-floor tiles. The first adds Down when floor
    /// lies above, Up when floor lies below, and Corner when the tile touches floor only
    /// diagonally. The second adds Left or Right for floor to the right or left, but skips tiles
    /// that already hold Collider content. So a wall tile with floor both above and to its right
    /// keeps only Down.
    /// </summary>
    public void FindColliders(bool isTrigger)
    {
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                if (!IsEmpty(x, y)) continue;

                var tile = map[x, y];
                if (!IsEmpty(x, y + 1))
                {
                    tile.AddContent(TileContent.Collider(FloorColliderOrientation.Down));
                }

                if (!IsEmpty(x, y - 1))
                {
                    tile.AddContent(TileContent.Collider(FloorColliderOrientation.Up));
                }

                // Each line tests one diagonal. For example, with the right and upper tiles not
                // floor but the upper-right one floor, this tile meets the floor only at that
                // corner. && binds tighter than ||, so each line is a separate case.
                if (IsEmpty(x + 1, y) && !IsEmpty(x + 1, y+1) && IsEmpty(x, y + 1) ||
                    IsEmpty(x - 1, y) && !IsEmpty(x - 1, y + 1) && IsEmpty(x, y + 1) ||

                    IsEmpty(x + 1, y) && !IsEmpty(x + 1, y -1) && IsEmpty(x, y - 1) ||
                    IsEmpty(x - 1, y) && !IsEmpty(x - 1, y - 1) && IsEmpty(x, y - 1))
                {
                    tile.AddContent(TileContent.Collider(FloorColliderOrientation.Corner));
                }
            }

        // Runs after the first pass has finished, so the Collider test below sees all of its
        // results.
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                if (!IsEmpty(x, y, TileContentType.Collider)) continue;

                var tile = map[x, y];
                if (!IsEmpty(x + 1, y))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Collider(FloorColliderOrientation.Left));
                }

                if (!IsEmpty(x - 1, y))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Collider(FloorColliderOrientation.Right));
                }
            }
    }

    /// <summary>
    /// Puts shadow content on floor tiles next to non-floor tiles, corners first and straight edges
    /// second. In the first pass, a non-floor tile that touches floor only diagonally below gives
    /// that floor tile a concave corner. Where its side, lower and diagonal tiles are all floor,
    /// the diagonal gets a convex corner. The lower convex cases test the tiles above instead and
    /// mark the side neighbor. The second pass adds strips on floor below, right of or left of a
    /// non-floor tile; floor above one gets none.
    /// </summary>
    public void FindShadowTiles()
    {
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                if (!IsEmpty(x, y)) continue;

                // Example: with (4, 9), (5, 9) and (4, 8) not floor and (5, 8) floor, the tile at
                // (5, 8) has non-floor above and to its left and gets the concave UpperLeft
                // corner.
                if (IsEmpty(x + 1, y) && IsEmpty(x, y - 1) && !IsEmpty(x + 1, y - 1))
                {
                    //Upper Left Concave
                    var tile = map[x + 1, y - 1];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.ShadowFloorCorner(RoomCornerType.Concave, RoomCornerOrientation.UpperLeft));
                }

                if (IsEmpty(x - 1, y) && IsEmpty(x, y - 1) && !IsEmpty(x - 1, y - 1))
                {
                    //Upper Right Concave
                    var tile = map[x - 1, y - 1];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.ShadowFloorCorner(RoomCornerType.Concave, RoomCornerOrientation.UpperRight));
                }

                if (!IsEmpty(x + 1, y) && !IsEmpty(x, y - 1) && !IsEmpty(x + 1, y - 1))
                {
                    //Upper Left Convex
                    var tile = map[x + 1, y - 1];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.ShadowFloorCorner(RoomCornerType.Convex, RoomCornerOrientation.UpperLeft));
                }

                if (!IsEmpty(x - 1, y) && !IsEmpty(x, y - 1) && !IsEmpty(x - 1, y - 1))
                {
                    //Upper Right Convex
                    var tile = map[x - 1, y - 1];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.ShadowFloorCorner(RoomCornerType.Convex, RoomCornerOrientation.UpperRight));
                }

                if(!IsEmpty(x + 1, y) && !IsEmpty(x, y + 1) && !IsEmpty(x + 1, y + 1))
                {
                    //Lower Left Convex
                    var tile = map[x + 1, y];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.ShadowFloorCorner(RoomCornerType.Convex, RoomCornerOrientation.LowerLeft));
                }

                if (!IsEmpty(x - 1, y) && !IsEmpty(x, y + 1) && !IsEmpty(x - 1, y + 1))
                {
                    //Lower Right Convex
                    var tile = map[x - 1, y];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.ShadowFloorCorner(RoomCornerType.Convex, RoomCornerOrientation.LowerRight));
                }
            }

        // A separate pass, so the corner tests below see every corner from the first pass.
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                if (!IsEmpty(x, y)) continue;

                if (!IsEmpty(x, y - 1))
                {
                    var tile = map[x, y - 1];
                    // Any shadow corner on the tile, concave or convex, suppresses the Upper
                    // strip.
                    if (!tile.IsContentOfType(TileContentType.FloorShadowCorner))
                    {
                        tile.content = ArrayHelper.Add(tile.content, TileContent.ShadowFloor(RoomBorderOrientation.Upper));
                    }
                }

                if (!IsEmpty(x + 1, y))
                {
                    var tile = map[x + 1, y];
                    var corners = tile.GetAllContentOfType(TileContentType.FloorShadowCorner);
                    var validSides = true;
                    // The Left strip is dropped if the tile has a concave corner of any
                    // orientation or a convex corner on its left side.
                    foreach (var corner in corners)
                    {
                        if (corner.cornerType == RoomCornerType.Concave)
                        {
                            validSides = false;
                        }   else if (corner.cornerOrientation == RoomCornerOrientation.UpperLeft || corner.cornerOrientation == RoomCornerOrientation.LowerLeft)
                        {
                            validSides = false;
                        }
                    }

                    if(validSides)
                    {
                        tile.content = ArrayHelper.Add(tile.content, TileContent.ShadowFloor(RoomBorderOrientation.Left));
                    }
                }

                if (!IsEmpty(x - 1, y))
                {
                    var tile = map[x - 1, y];
                    var corners = tile.GetAllContentOfType(TileContentType.FloorShadowCorner);
                    var validSides = true;
                    foreach (var corner in corners)
                    {
                        if (corner.cornerType == RoomCornerType.Concave)
                        {
                            validSides = false;
                        }
                        else if (corner.cornerOrientation == RoomCornerOrientation.UpperRight || corner.cornerOrientation == RoomCornerOrientation.LowerRight)
                        {
                            validSides = false;
                        }
                    }

                    if (validSides)
                    {
                        tile.content = ArrayHelper.Add(tile.content, TileContent.ShadowFloor(RoomBorderOrientation.Right));
                    }
                }

            }
    }

    /// <summary>
    /// Gives side shadows to non-floor tiles that sit directly on top of floor: Left when the tile
    /// below and to the left is not floor, Right when the tile below and to the right is not. A
    /// one-tile-wide floor column under a wall gets both.
    /// </summary>
    public void FindWallShadowTiles()
    {
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                // Continues unless this tile is not floor and the tile below it is floor.
                if (!IsEmpty(x, y) || IsEmpty(x, y - 1)) continue;
                
                var tile = map[x, y];
                if(IsEmpty(x - 1, y - 1))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.WallSideShadow(RoomBorderOrientation.Left));
                }

                if (IsEmpty(x + 1, y - 1))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.WallSideShadow(RoomBorderOrientation.Right));
                }
            }
    }

    /// <summary>
    /// Adds FloorBorder frame pieces to floor tiles along the outline, inner corners in a first
    /// pass and straight sides in a second. The corner pass only handles a non-floor tile whose two
    /// orthogonal neighbors on one side are also non-floor but whose diagonal is floor, and it does
    /// this for all four diagonals.
    /// </summary>
    public void FindFloorFrame()
    {
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                if (!IsEmpty(x, y)) continue;

                if (IsEmpty(x + 1, y) && IsEmpty(x, y - 1) && !IsEmpty(x + 1, y - 1))
                {
                    //Upper Left
                    var tile = map[x + 1, y - 1];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.FloorBorder(RoomBorderOrientation.UpperLeft));
                }

                if (IsEmpty(x - 1, y) && IsEmpty(x, y - 1) && !IsEmpty(x - 1, y - 1))
                {
                    //Upper Right
                    var tile = map[x - 1, y - 1];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.FloorBorder(RoomBorderOrientation.UpperRight));
                }

                if (IsEmpty(x + 1, y) && IsEmpty(x, y + 1) && !IsEmpty(x + 1, y + 1))
                {
                    //Lower Left
                    var tile = map[x + 1, y + 1];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.FloorBorder(RoomBorderOrientation.LowerLeft));
                }

                if (IsEmpty(x - 1, y) && IsEmpty(x, y + 1) && !IsEmpty(x - 1, y + 1))
                {
                    //Lower Right
                    var tile = map[x - 1, y + 1];
                    tile.content = ArrayHelper.Add(tile.content, TileContent.FloorBorder(RoomBorderOrientation.LowerRight));
                }
            }

        // The side tests read FloorBorder entries added earlier in this same pass as well as
        // corners, so results follow scan order: x outer, y inner, both ascending. Example: for a
        // floor tile with non-floor to its left and above, the left neighbor is visited first and
        // adds Left, so the later Upper test finds a FloorBorder and adds nothing.
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                if (!IsEmpty(x, y)) continue;

                if (!IsEmpty(x, y - 1))
                {
                    var tile = map[x, y - 1];
                    if (!tile.IsContentOfType(TileContentType.FloorBorder))
                    {
                        tile.content = ArrayHelper.Add(tile.content, TileContent.FloorBorder(RoomBorderOrientation.Upper));
                    }
                }

                if (!IsEmpty(x, y + 1))
                {
                    var tile = map[x, y + 1];
                    if (!tile.IsContentOfType(TileContentType.FloorBorder))
                    {
                        tile.content = ArrayHelper.Add(tile.content, TileContent.FloorBorder(RoomBorderOrientation.Lower));
                    }
                }

                if (!IsEmpty(x + 1, y))
                {
                    var tile = map[x + 1, y];
                    var borders = tile.GetAllContentOfType(TileContentType.FloorBorder);
                    var validSides = true;
                    // Only a LowerLeft or LowerRight piece blocks a side piece; UpperLeft and
                    // UpperRight corners do not.
                    foreach (var border in borders)
                    {
                         if (border.borderOrientation == RoomBorderOrientation.LowerRight || border.borderOrientation == RoomBorderOrientation.LowerLeft)
                        {
                            validSides = false;
                        }
                    }

                    if(validSides)
                    {
                        tile.content = ArrayHelper.Add(tile.content, TileContent.FloorBorder(RoomBorderOrientation.Left));
                    }
                }

                if (!IsEmpty(x - 1, y))
                {
                    var tile = map[x - 1, y];
                    var borders = tile.GetAllContentOfType(TileContentType.FloorBorder);
                    var validSides = true;
                    foreach (var border in borders)
                    {
                        if (border.borderOrientation == RoomBorderOrientation.LowerRight || border.borderOrientation == RoomBorderOrientation.LowerLeft)
                        {
                            validSides = false;
                        }
                    }

                    if (validSides)
                    {
                        tile.content = ArrayHelper.Add(tile.content, TileContent.FloorBorder(RoomBorderOrientation.Right));
                    }
                }

            }
    }

    /// <summary>
    /// Adds BlackTile content to tiles that are not floor and do not match the combined BackWall |
    /// FrontWall type. A tile qualifies when it sits beside floor, touches floor only at a
    /// diagonal, or carries a Lower Border of any purpose. Each condition that holds adds its own
    /// BlackTile, so one tile can get several. The border test only finds something after
    /// FindBorders has run.
    /// </summary>
    public void FindBlackTiles()
    {
        var checkContent = TileContentType.BackWall | TileContentType.FrontWall;

        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                if (!IsEmpty(x, y, checkContent)) continue;

                var tile = map[x, y];
                if (!IsEmpty(x + 1, y))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.BlackTile());
                }

                if (!IsEmpty(x - 1, y))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.BlackTile());
                }

                if (IsEmpty(x+1, y) && !IsEmpty(x + 1, y -1) && IsEmpty(x, y - 1))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.BlackTile());
                }

                if (IsEmpty(x-1, y) && !IsEmpty(x - 1, y -1) && IsEmpty(x, y - 1))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.BlackTile());
                }

                if (IsEmpty(x + 1, y) && !IsEmpty(x + 1, y + 1) && IsEmpty(x, y + 1))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.BlackTile());
                }

                if (IsEmpty(x - 1, y) && !IsEmpty(x - 1, y + 1) && IsEmpty(x, y + 1))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.BlackTile());
                }

                if(tile.content != null)
                {
                    //Check if cell is a cover wall
                    foreach (var content in tile.content)
                    {
                        if (content == null || content.type != TileContentType.Border || content.borderOrientation != RoomBorderOrientation.Lower) continue;
                        // tile.content is reassigned inside the loop, but foreach keeps walking
                        // the array it started with, so the appended entry is not revisited and
                        // each Lower border adds one BlackTile.
                        tile.content = ArrayHelper.Add(tile.content, TileContent.BlackTile());
                    }
                }
            }
    }

    /// <summary>
    /// Marks corner pieces on non-solid tiles by checking each diagonal and the two tiles beside
    /// it. Solid means Floor, plus BackWall for the Default purpose, as in FindBorders. If both
    /// orthogonal neighbors are open and the diagonal is solid, the tile gets a convex corner; if
    /// all three are solid, a concave corner. Only the two lower convex corners carry wall content,
    /// taken from the solid diagonal. A tile can collect several corners.
    /// </summary>
    public void FindCorners(ContentPurpose purpose)
    {
        var checkContent = TileContentType.None;
        if (purpose == ContentPurpose.Default)
            checkContent = TileContentType.BackWall;

        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                if (!IsEmpty(x, y, checkContent)) continue;

                var tile = map[x, y];
                // Example: tile (3, 6) with (4, 6) and (3, 5) open and (4, 5) solid gets a convex
                // LowerRight corner holding the back wall found at (4, 5).
                if (IsEmpty(x + 1, y, checkContent) && !IsEmpty(x + 1, y - 1, checkContent) && IsEmpty(x, y - 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Corner(RoomCornerType.Convex, RoomCornerOrientation.LowerRight, purpose, GetWall(x+1, y-1)));
                }

                if (IsEmpty(x - 1, y, checkContent) && !IsEmpty(x - 1, y - 1, checkContent) && IsEmpty(x, y - 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Corner(RoomCornerType.Convex, RoomCornerOrientation.LowerLeft, purpose, GetWall(x - 1, y - 1)));
                }

                if (IsEmpty(x + 1, y, checkContent) && !IsEmpty(x + 1, y + 1, checkContent) && IsEmpty(x, y + 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Corner(RoomCornerType.Convex, RoomCornerOrientation.UpperRight, purpose, null));
                }

                 if (IsEmpty(x - 1, y, checkContent) && !IsEmpty(x - 1, y + 1, checkContent) && IsEmpty(x, y + 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Corner(RoomCornerType.Convex, RoomCornerOrientation.UpperLeft, purpose, null));
                }

                if (!IsEmpty(x + 1, y, checkContent) && !IsEmpty(x + 1, y - 1, checkContent) && !IsEmpty(x, y - 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Corner(RoomCornerType.Concave, RoomCornerOrientation.LowerRight, purpose, null));
                }

                if (!IsEmpty(x - 1, y, checkContent) && !IsEmpty(x - 1, y - 1, checkContent) && !IsEmpty(x, y - 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Corner(RoomCornerType.Concave, RoomCornerOrientation.LowerLeft, purpose, null));
                }

                if (!IsEmpty(x + 1, y, checkContent) && !IsEmpty(x + 1, y + 1, checkContent) && !IsEmpty(x, y + 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Corner(RoomCornerType.Concave, RoomCornerOrientation.UpperRight, purpose, null));
                }

                if (!IsEmpty(x - 1, y, checkContent) && !IsEmpty(x - 1, y + 1, checkContent) && !IsEmpty(x, y + 1, checkContent))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Corner(RoomCornerType.Concave, RoomCornerOrientation.UpperLeft, purpose, null));
                }
            }
    }

    /// <summary>
    /// Adds Floor content to every tile, margin included, whose center lies inside the floor
    /// polygon. floorVerts are compared in the tiles' local coordinates, so local tile (0, 0) is
    /// tested at (0.5, 0.5). Most other Find methods read this content through IsEmpty, so they
    /// find no floor until this has run.
    /// </summary>
    public void FindFloor(Vector2[] floorVerts)
    {
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                var tile = map[x, y];
                
                if(LineHelper.PolyContainsPoint(floorVerts, new Vector2(tile.x + 0.5f, tile.y + 0.5f)))
                {
                    tile.content = ArrayHelper.Add(tile.content, TileContent.Floor());
                }
            }
    }

    /// <summary>
    /// Size of the floor rectangle in tiles, without margin.
    /// </summary>
    public int floorHeight { get { return _floorHeight; } }
    public int floorWidth { get { return _floorWidth; } }

    /// <summary>
    /// Returns tiles flagged isBackBaseWall, in column-major order across the whole padded grid.
    /// </summary>
    public RoomTile[] GetBackBaseWallTiles()
    {
        var baseTiles = new List<RoomTile>();
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                var tile = map[x, y];
                if (tile.isBackBaseWall)
                {
                    baseTiles.Add(tile);
                }
            }
        return baseTiles.ToArray();
    }

    /// <summary>
    /// Builds a mask with one byte per floor-rectangle tile, row by row from local y = 0: 255 where
    /// the tile holds Floor, 0 elsewhere. Margin tiles are left out even if FindFloor marked them.
    /// Example: on a 10-wide floor, local tile (3, 2) is byte 2 * 10 + 3 = 23.
    /// </summary>
    public byte[] GetFloorTexPixels()
    {
        var pixels = new byte[_floorWidth * _floorHeight];
        for (int x = 0; x < _floorWidth; x++)
            for (int y = 0; y < _floorHeight; y++)
            {
                // Local coordinates inside the floor rectangle always map into the array, so
                // GetTile does not return null here.
                var tile = GetTile(x, y);

                if(tile.IsContentOfType(TileContentType.Floor))
                {
                    pixels[y * _floorWidth + x] = 255;
                }
            }

        return pixels;
    }

    /// <summary>
    /// Same scan as GetFloorTexPixels, returning the Floor tiles themselves in column-major order.
    /// </summary>
    public RoomTile[] GetFloorTiles()
    {
        var tiles = new List<RoomTile>();
        for (int x = 0; x < _floorWidth; x++)
            for (int y = 0; y < _floorHeight; y++)
            {
                var tile = GetTile(x, y);

                if (tile.IsContentOfType(TileContentType.Floor))
                {
                    tiles.Add(tile);
                }
            }

        return tiles.ToArray();
    }

    /// <summary>
    /// Converts room-local coordinates to array indices and returns null outside the padded grid.
    /// With margin 24, GetTile(-24, 0) is map[0, 24] and GetTile(-25, 0) is null.
    /// </summary>
    public RoomTile GetTile(int x, int y)
    {
        x += margin;
        y += margin;

        if (x < 0 || x >= map.GetLength(0)) return null;
        if (y < 0 || y >= map.GetLength(1)) return null;

        return map[x, y];
    }

    /// <summary>
    /// Adds a Door entry holding the given object to each listed tile. Coordinates outside the grid
    /// are skipped without error. DeleteRoomContent never removes these entries and logs a warning
    /// instead.
    /// </summary>
    public void SetDoor(RoomCoord[] coords, GameObject gameObject, ContentPurpose purpose)
    {
        foreach (var coord in coords)
        {
            int x = coord.x + margin;
            int y = coord.y + margin;

            if(x >= 0 && x < map.GetLength(0) && y >= 0 && y < map.GetLength(1))
            {
                var tile = map[x, y];
                tile.AddContent(new TileContent { type = TileContentType.Door, gameObject = gameObject, purpose = purpose });
            }
        }
    }

    /// <summary>
    /// Reuses the tile's existing BackWall entry, so one created by FindBackWalls keeps its other
    /// data and only gains the object. A new entry is added only when there is none, and
    /// out-of-range coordinates are ignored.
    /// </summary>
    public void SetBackWall(int x, int y, GameObject gameObject)
    {
        x += margin;
        y += margin;

        if (x < 0 || x >= map.GetLength(0)) return;
        if (y < 0 || y >= map.GetLength(1)) return;

        var tile = map[x, y];
        var wall = tile.GetContentOfType(TileContentType.BackWall);
        if(wall != null)
        {
            wall.gameObject = gameObject;
        } else
        {
            tile.AddContent(new TileContent { type = TileContentType.BackWall, gameObject = gameObject });
        }
    }

    /// <summary>
    /// Adds a CustomObj entry on every call, so several objects can share one tile;
    /// DeleteCustomObjs collects them.
    /// </summary>
    public void SetCustomObj(RoomCoord c, GameObject gameObject)
    {
        int x = c.x + margin;
        int y = c.y + margin;

        if (x < 0 || x >= map.GetLength(0)) return;
        if (y < 0 || y >= map.GetLength(1)) return;

        var tile = map[x, y];
        tile.AddContent(new TileContent { type = TileContentType.CustomObj, gameObject = gameObject });
    }

    /// <summary>
    /// z == 0 sets both isBase and isLower on a new FrontWall entry. When the tile already has one,
    /// only its object is replaced, and z and yBase are not applied.
    /// </summary>
    public void SetFrontWall(int x, int y, int z, int yBase, GameObject gameObject)
    {
        x += margin;
        y += margin;

        if (x < 0 || x >= map.GetLength(0)) return;
        if (y < 0 || y >= map.GetLength(1)) return;

        var tile = map[x, y];
        var wall = tile.GetContentOfType(TileContentType.FrontWall);
        if(wall != null)
        {
            wall.gameObject = gameObject;
        }   else
        {
            tile.AddContent(new TileContent { type = TileContentType.FrontWall, gameObject = gameObject, isBase = z == 0, isLower = z == 0, yBase = yBase });
        }
        
    }

    /// <summary>
    /// Bounds of the floor rectangle in local coordinates. xMax and yMax equal the floor size, one
    /// past the last floor column and row.
    /// </summary>
    public int xMin { get { return 0; } }
    public int xMax { get { return _floorWidth; } }
    public int yMin { get { return 0; } }
    public int yMax { get { return _floorHeight; } }

    /// <summary>
    /// Clears MiniMap borders on the given tiles where a door cuts the outline. A Top or Bottom
    /// door removes Upper and Lower borders, and a Left or Right door removes Left and Right ones.
    /// Default-purpose borders are left alone.
    /// </summary>
    public void DeleteBordersFromMiniMap(RoomCoord[] coords, DoorOrientation doorOrientation)
    {
        foreach (var coord in coords)
        {
            int x = coord.x + margin;
            int y = coord.y + margin;

            if (x >= 0 && x < map.GetLength(0) && y >= 0 && y < map.GetLength(1))
            {
                var tile = map[x, y];
                if (tile.content != null)
                {
                    for (int i = 0; i < tile.content.Length; i++)
                    {
                        var content = tile.content[i];
                        if (content is null || content.type != TileContentType.Border || content.purpose != ContentPurpose.MiniMap) continue;
                        if ((doorOrientation == DoorOrientation.Bottom || doorOrientation == DoorOrientation.Top) && (content.borderOrientation == RoomBorderOrientation.Lower || content.borderOrientation == RoomBorderOrientation.Upper) ||
                            (doorOrientation == DoorOrientation.Left || doorOrientation == DoorOrientation.Right) && (content.borderOrientation == RoomBorderOrientation.Left || content.borderOrientation == RoomBorderOrientation.Right))
                        {
                            // The slot is nulled rather than removed, so the array keeps its
                            // length and the loop index stays valid.
                            tile.content[i] = null;
                        }
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Returns the objects of Default-purpose CustomObj entries on the given tiles. Entries are
    /// nulled only while the application is playing; outside play mode the objects are returned but
    /// stay in the map.
    /// </summary>
    public GameObject[] DeleteCustomObjs(RoomCoord[] coords)
    {
        var gameObjects = new List<GameObject>();

        foreach (var coord in coords)
        {
            int x = coord.x + margin;
            int y = coord.y + margin;

            if (x >= 0 && x < map.GetLength(0) && y >= 0 && y < map.GetLength(1))
            {
                var tile = map[x, y];
                if (tile.content != null)
                {
                    for (int i = 0; i < tile.content.Length; i++)
                    {
                        var content = tile.content[i];
                        if (content is null) continue;
                        if (content.purpose != ContentPurpose.Default) continue;
                        if (content.type != TileContentType.CustomObj) continue;

                        gameObjects.Add(content.gameObject);
                        if(Application.isPlaying)
                            tile.content[i] = null;
                    }
                }

            }
        }

        return gameObjects.ToArray();
    }
    /// <summary>
    /// Removes Default-purpose entries on the given tiles whose type is covered by typeMask and
    /// whose border orientation is covered by orientationMask, and returns their objects. Blackness
    /// entries are never touched, and Door entries are kept with a warning naming whoIsDeleting.
    /// </summary>
    public GameObject[] DeleteRoomContent(RoomCoord[] coords, string whoIsDeleting, TileContentType typeMask, RoomBorderOrientation orientationMask)
    {
        var gameObjects = new List<GameObject>();

        foreach (var coord in coords)
        {
            int x = coord.x + margin;
            int y = coord.y + margin;

            if (x >= 0 && x < map.GetLength(0) && y >= 0 && y < map.GetLength(1))
            {
                var tile = map[x, y];
                if (tile.content != null)
                {
                    for (int i = 0; i < tile.content.Length; i++)
                    {
                        var content = tile.content[i];
                        if (content is null) continue;
                        if (content.purpose != ContentPurpose.Default) continue;
                        if (content.type == TileContentType.Blackness) continue;
                        if (content.type == TileContentType.Door)
                        {
                            Debug.LogWarning(whoIsDeleting + " overlaps the door " + content.gameObject.name);
                            continue;
                        }

                        // HasFlag is true when every bit of content.type is set in typeMask; for
                        // example, a FrontWall entry passes a BackWall | FrontWall mask.
                        if (!typeMask.HasFlag(content.type)) continue;
                        // Entries with a negative borderOrientation skip the orientation test and
                        // are removed on type alone.
                        if (content.borderOrientation >= 0 && !orientationMask.HasFlag(content.borderOrientation)) continue;
                       
                        gameObjects.Add(content.gameObject);
                        tile.content[i] = null;
                    }
                }
                
            }
        }

        return gameObjects.ToArray();
    }

    /// <summary>
    /// Removes and returns the objects of Default-purpose Blackness entries on the given tiles, the
    /// entries that DeleteRoomContent skips.
    /// </summary>
    public GameObject[] DeleteBlackTiles(RoomCoord[] coords)
    {
        var gameObjects = new List<GameObject>();

        foreach (var coord in coords)
        {
            int x = coord.x + margin;
            int y = coord.y + margin;

            if (x >= 0 && x < map.GetLength(0) && y >= 0 && y < map.GetLength(1))
            {
                var tile = map[x, y];
                if (tile.content != null)
                {
                    for (int i = 0; i < tile.content.Length; i++)
                    {
                        var content = tile.content[i];
                        if (content is null) continue;
                        if (content.purpose != ContentPurpose.Default) continue;
                        if (content.type != TileContentType.Blackness) continue;

                        gameObjects.Add(content.gameObject);
                        tile.content[i] = null;
                    }
                }
            }
        }

        return gameObjects.ToArray();
    }

    public IEnumerator<RoomTile> GetEnumerator()
    {
        for (int x = 0; x < _fullWidth; x++)
            for (int y = 0; y < _fullHeight; y++)
            {
                yield return map[x, y];
            }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Reports whether array cell (x, y) counts as open space for the neighbor scans; it takes
    /// array indices, not local ones. Out-of-range cells and tiles with no content are empty. A
    /// tile is solid when it holds Floor or, when notIgnoredContentType is not None, content
    /// matching that type. With the default argument, walls, borders and all other content leave a
    /// tile empty.
    /// </summary>
    private bool IsEmpty(int x, int y, TileContentType notIgnoredContentType = TileContentType.None)
    {
        if (x < 0 || x >= map.GetLength(0)) return true;
        if (y < 0 || y >= map.GetLength(1)) return true;

        var tile = map[x, y];
        
        if (tile.content == null) return true;
        if (tile.IsContentOfType(TileContentType.Floor) || notIgnoredContentType != TileContentType.None && tile.IsContentOfType(notIgnoredContentType))
            return false;

        return true;
    }

    /// <summary>
    /// Looks up the BackWall entry at array cell (x, y) for FindBorders and FindCorners to attach
    /// to their pieces, and returns null when the cell is outside the grid.
    /// </summary>
    private TileContent GetWall(int x, int y)
    {
        if (x < 0 || x >= map.GetLength(0)) return null;
        if (y < 0 || y >= map.GetLength(1)) return null;

        var tile = map[x, y];

        return tile.GetContentOfType(TileContentType.BackWall);
    }
}
